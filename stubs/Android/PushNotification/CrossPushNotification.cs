// Stand-in for the push notification plugin (PushNotification.Plugin): registration hands out a token to the
// listener; the host delivers messages to it.
using System;
using PushNotification.Plugin.Abstractions;

namespace PushNotification.Plugin
{
    public static class CrossPushNotification
    {
        public static PushNotificationImplementation Current { get; } = new PushNotificationImplementation();
    }

    public class PushNotificationImplementation
    {
        public void Register()
        {
        }

        public void Unregister()
        {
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
