// Stand-in for Android.OS.Handler: posts actions to a looper's queue.
using System;

namespace Android.OS
{
    public class Handler
    {
        readonly Looper _looper;

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public bool Post(Action action)
        {
            _looper.Post(action);
            return true;
        }
    }
}
