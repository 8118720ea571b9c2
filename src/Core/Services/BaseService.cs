/*
 * Lets service subclasses run blocking work off the UI thread and report back on it. RunRequest
 * queues the work on the thread pool, where DidFailed retries it while it throws WebException, up
 * to the configured number of tries. On success the callback gets the result and a null error;
 * otherwise HaveInternet probes a few public sites, so the NetError can say whether the device
 * seemed online. Every callback, for success or failure, is posted to the main thread through
 * MainApp's handler, and the non-generic RunRequest wraps an action into the generic path.
 */
using Android.OS;
using Core.Net;
using System;
using System.Net;
using System.Threading;

namespace Core.Services 
{
    public abstract class BaseService
    {
        private readonly NetworkConfig _config;

        protected BaseService() : this(NetworkConfig.Default) { }

        protected BaseService(NetworkConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Static, so one value is shared by all services.
        /// </summary>
        protected static string Token { get; set; }

        protected virtual void RunRequest(Action action, ServiceCallback callback)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            // Wraps the action as a function returning 0, so the retry and threading logic lives
            // only in the generic overload; the callback sees just the error.
            RunRequest(() =>
            {
                action();
                return 0;
            }, (result, error) => 
            {
                callback(error);
            });
        }

        protected virtual void RunRequest<T>(Func<T> action, ServiceCallback<T> callback)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            // Returns at once; the work and any internet probe run on a pool thread, so the
            // callback always arrives later, on the main thread.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                T res = default(T);
                try
                {
                    // Only WebException is retried; any other exception escapes DidFailed and
                    // lands in the catch below, as a NetError carrying that exception with res
                    // still default.
                    var failed = DidFailed(action, out res);
                    if (!failed)
                    {
                        InvokeOnMainThread(() => callback(res, null));
                        return;
                    }

                    var haveInternet = HaveInternet();
                    // failed is true on this path, so the error reports a server failure, and res
                    // is the default value DidFailed set.
                    InvokeOnMainThread(() => callback(res, new NetError(failed, haveInternet)));
                }
                catch (Exception ex)
                {
                    var haveInternet = HaveInternet();
                    InvokeOnMainThread(() => callback(res, new NetError(ex, haveInternet)));
                }
            });
        }

        /// <summary>
        /// Tries each of three sites up to three times with a 500 ms HEAD request, pausing 200 ms
        /// after every failure; any response that comes back without throwing means online. Trace:
        /// failures 1 and 2 keep index 0, the third moves to index 1, the sixth to index 2, and the
        /// ninth returns false, so the worst case is nine attempts.
        /// </summary>
        protected virtual bool HaveInternet()
        {
            var count = 0;
            var requestIndex = 0;

            var requests = new string[]
            {
                "http://google.com",
                "http://www.facebook.com",
                "http://twitter.com"
            };

            while (true)
            {
                try
                {
                    var request = WebRequest.Create(requests[requestIndex]);
                    request.Timeout = 500;
                    request.Method = "HEAD";

                    using (var response = request.GetResponse())
                    {
                        return true;
                    }
                }
                catch
                {
                    System.Console.WriteLine($"Ping Failed:{count}");
                    count++;

                    Thread.Sleep(200);
                    if (count == 9)
                    {
                        return false;
                    }

                    if (count % 3 == 0)
                    {
                        requestIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the action until it finishes without a WebException, giving up after Trys failures.
        /// With the defaults of 3 and 250 ms: fail, sleep, fail, sleep, fail, return true, which is
        /// three calls and two pauses. Other exceptions pass straight through, and a null action
        /// counts as success.
        /// </summary>
        protected virtual bool DidFailed(Action action)
        {
            var errors = 0;
            while (true)
            {
                try
                {
                    action?.Invoke();
                    return false;
                }
                catch (WebException)
                {

                    errors++;

                    if (errors == _config.Trys)
                        break;

                    Thread.Sleep(_config.SleepBetweenFails);
                }
            }

            return true;
        }

        /// <summary>
        /// Same retry rule as the action form, but hands back the function's value; after the last
        /// failure res is set to default.
        /// </summary>
        protected virtual bool DidFailed<T>(Func<T> action, out T res)
        {
            var errors = 0;
            while (true)
            {
                try
                {
                    res = action();
                    return false;
                }
                catch (WebException)
                {
                    errors++;

                    if (errors == _config.Trys)
                        break;

                    Thread.Sleep(_config.SleepBetweenFails);
                }
            }

            res = default(T);
            return true;
        }

        /// <summary>
        /// Goes through the static handler, so the action runs later on the Android main looper,
        /// not inside this call.
        /// </summary>
        protected void InvokeOnMainThread(Action action) => MainApp.MainThreadHandler(action);

        public delegate void RunOnMainThread();
    }
}
