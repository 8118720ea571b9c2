// Stand-in for the push notification plugin (PushNotification.Plugin): token on Register, messages from the host.
using System;
using System.Threading;
using Newtonsoft.Json.Linq;
using PushNotification.Plugin.Abstractions;

namespace PushNotification.Plugin
{
    public static class CrossPushNotification
    {
        public static PushNotificationImplementation Current { get; } = new PushNotificationImplementation();

        public static string SenderId { get; private set; }

        internal static IPushNotificationListener Listener { get; private set; }

        public static bool IsInitialized => Listener != null;

        public static void Initialize<T>(T listener, string senderId) where T : IPushNotificationListener
        {
            Listener = listener;
            SenderId = senderId;
        }
    }

    public class PushNotificationImplementation
    {
        /// <summary>Stand-in only: the token that Register hands out (the host may set it).</summary>
        public string Token { get; set; } = "mono-" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// Register answers at once, on a pool thread, with the local token; the plugin gets its
        /// token from the push service, and OnError is never called here.
        /// </summary>
        public void Register() => Deliver(l => l.OnRegistered(Token, DeviceType.Android));

        public void Unregister() => Deliver(l => l.OnUnregistered(DeviceType.Android));

        /// <summary>Stand-in only: a push message arriving (the host's "push JSON").</summary>
        public void Receive(JObject values) => Deliver(l => l.OnMessage(values, DeviceType.Android));

        static void Deliver(Action<IPushNotificationListener> call)
        {
            var listener = CrossPushNotification.Listener
                ?? throw new InvalidOperationException("CrossPushNotification.Initialize was not called");
            ThreadPool.QueueUserWorkItem(_ => call(listener));
        }
    }
}

namespace PushNotification.Plugin.Abstractions
{
    public enum DeviceType
    {
        Android,
        iOS
    }

    public interface IPushNotificationListener
    {
        void OnError(string message, DeviceType deviceType);

        void OnMessage(Newtonsoft.Json.Linq.JObject values, DeviceType deviceType);

        void OnRegistered(string token, DeviceType deviceType);

        void OnUnregistered(DeviceType deviceType);
    }
}
