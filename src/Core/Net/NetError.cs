/*
 * Carries the outcome of a failed request: whether the server failed, whether an internet check
 * succeeded, and any exception raised.
 */
using System;
namespace Core.Net
{
    public class NetError
    {
        public NetError(bool serverFailed, bool haveInternet)
        {
            HaveInternet = haveInternet;
            ServerFailed = serverFailed;
        }

        /// <summary>
        /// ServerFailed stays false here, so a set Exception marks this kind of error.
        /// </summary>
        public NetError(Exception ex, bool haveInternet)
        {
            Exception = ex;
            HaveInternet = haveInternet;
            ServerFailed = false;
        }

        public bool HaveInternet { get; set; }

        public bool ServerFailed { get; set; }

        public Exception Exception { get; set; }
    }
}
