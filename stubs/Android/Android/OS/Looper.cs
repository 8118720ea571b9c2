// Stand-in for Android.OS.Looper: the main thread's message queue. The host (stubs/Phone or a test) runs it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public static Looper MainLooper { get; } = new Looper();

        /// <summary>The thread that runs the queue: the first one that ran it.</summary>
        public Thread Thread { get; private set; }

        public bool IsCurrentThread => Thread == null || Thread == System.Threading.Thread.CurrentThread;

        public int Pending => _queue.Count;

        internal void Post(Action action) => _queue.Add(action);

        /// <summary>Host side: makes the calling thread the one that runs the queue (a host or test that starts the app
        /// again on another thread).</summary>
        public void Prepare() => Thread = System.Threading.Thread.CurrentThread;

        /// <summary>Host side: runs the next queued action, waiting for one up to <paramref name="wait"/>.</summary>
        public bool RunOne(TimeSpan wait)
        {
            if (Thread == null) Thread = System.Threading.Thread.CurrentThread;
            if (!_queue.TryTake(out var action, wait)) return false;
            action();
            return true;
        }
    }
}
