using System;
using System.Net;
using System.Threading;
using Android.OS;
using TalraFen.Api;

namespace TalraFen.Api.WebService
{
	/// <summary>
	/// Runs HTTP requests on a pool thread with limited retries and reports every outcome back on
	/// the Android main thread.
	/// </summary>
	public abstract class BaseService
	{
		/// <summary>
		/// Number of trys before a server is consider offline.
		/// </summary>
		/// <value></value>
		public int Trys {get;set;} = 3;

		/// <summary>
		/// Sleep time in milliseconds between fails trys
		/// </summary>
		/// <value></value>
		public int SleepBetweenFails {get; set;} = 100;

		#region Dalegates
		/// <summary>
		/// Request callback.
		/// </summary>
		/// <param name="response">Response.</param>
		/// <param name="err">Error, or <c>null</c> on success.</param>
		public delegate void RequestCallback(HttpWebResponse response, ServiceError err);
		public delegate void RunOnUIThread(Action action);
		public delegate void ServiceCallback(ServiceError error);
		public delegate void ServiceCallback<T>(T result, ServiceError error);
		#endregion

		/// <summary>
		/// Server error output
		/// </summary>
		protected class ErrorOutput
		{
			/// <summary>
			/// Gets or sets the code.
			/// </summary>
			/// <value>The code.</value>
			public int code {get;set;}

			/// <summary>
			/// Gets or sets the message.
			/// </summary>
			/// <value>The message.</value>
			public string message {get;set;}
		}

		
		/// <summary>
		/// Starts the request.
		/// </summary>
		/// <param name="httpRequest">Http request.</param>
		/// <param name="callback">Callback.</param>
		public void RunRequest(HttpWebRequest httpRequest, RequestCallback callback, string bodyContent = "")
		{
			if(httpRequest == null)
				throw new ArgumentNullException("httpRequest");

			// The request runs on a pool thread because GetResponse blocks; only the callback is
			// posted to the main looper.
			ThreadPool.QueueUserWorkItem (p =>
			{
				int trys = 0;
				HttpWebResponse resp; 

				// The body is written once, before the loop, so a retry reuses the request that
				// already carries it. Writing it connects, so a failure here is reported as the
				// loop reports one it does not retry.
				if(!string.IsNullOrWhiteSpace(bodyContent))
				{
					try
					{
						httpRequest.SetBody(bodyContent);
					}
					catch(Exception ex)
					{
						CheckForInternet(callback, ex);
						return;
					}
				}

				while(true)
				{
					try
					{
						resp = httpRequest.GetResponse() as HttpWebResponse;
						InvokeOnMainThread(() => callback?.Invoke(resp, null));
						break;
					}
					catch(WebException ex)
					{
						// Only receive, connect and keep-alive failures are retried; any other
						// WebException ends the loop after a connectivity check.
						if(!IsRetryable(ex))
						{
							CheckForInternet(callback, ex);
							break;
						}

						// With the default Trys of 3, the third retryable failure ends the loop,
						// so there are at most three attempts, SleepBetweenFails apart.
						trys++;

						if(trys == Trys)
						{
							// Once the attempts run out, the error is marked as a server failure
							// and carries the result of a fresh connectivity check, made here on
							// the worker as it blocks.
							var error = CheckIfHaveInternet();
							InvokeOnMainThread(() => callback?.Invoke(null, error));
							break;
						}

						Thread.Sleep(SleepBetweenFails);
					}
					catch(Exception ex)
					{
						// A non-web exception is not retried and is reported without the
						// ServerFailed flag.
						CheckForInternet(callback, ex);
						break;
					}
				}
			});
		}

		/// <summary>
		/// Creates the web request using defaults.
		/// </summary>
		/// <returns>The request.</returns>
		/// <param name="endPoint">End point.</param>
		public HttpWebRequest CreateRequest(string endPoint)
		{
			// Uses a new default config each call, which is a JSON content type with the method
			// left at its default value.
			return CreateRequest(endPoint, HttpConfig.Default);
		}

		private static RunOnUIThread _MainThreadHandler;
		public static RunOnUIThread MainThreadHandler
		{
			get{
				return _MainThreadHandler;
			}
		}

		/// <summary>
		/// Creates the web request using the sended config.
		/// </summary>
		/// <returns>The request.</returns>
		/// <param name="endPoint">End point.</param>
		/// <param name="config">Config.</param>
		public virtual HttpWebRequest CreateRequest(string endPoint, HttpConfig config)
		{
			var result = WebRequest.CreateHttp(new Uri(endPoint));
			// The method name is the enum name upper-cased, so MethodType.Post becomes "POST".
			result.Method = config.Method.ToString().ToUpper();

			if(config.ContentHeader.HaveValue)
				result.ContentType = config.ContentHeader.Value;

			foreach(var h in config.Headers)
			{
				// Headers with an empty or null value are skipped, not sent empty.
				if(h.HaveValue)
					result.Headers.Add(h.Name, h.Value);
			}

			return result;
		}

		protected void InvokeOnMainThread(Action action)
		{
			// A new Handler is made on each call; posting to the main looper only queues the
			// action, so the callback runs after this method returns.
			new Handler(Looper.MainLooper).Post(action);
		}

		/// <summary>
		/// The connectivity check blocks the calling thread, so it runs on the worker before
		/// anything is posted to the main thread.
		/// </summary>
		private void CheckForInternet(RequestCallback callback, Exception ex)
		{
			var haveInternet = HaveInternet();
			InvokeOnMainThread(() => callback?.Invoke(null, new ServiceError(ex, haveInternet)));
		}

		/// <summary>
		/// Tries each host three times, for nine attempts in all, with a 500 ms timeout and a 200
		/// ms pause after each failure. The worst case is about 9 × 700 ms ≈ 6.3 s.
		/// </summary>
		private bool HaveInternet()
		{ 
			var counter = 0;
			var hostId = 0;
			var hosts = new string[]
			{
				"http://google.com",
				"http://www.facebook.com",
				"http://twitter.com"
			};

			while(true)
			{
				try
				{
					var request = WebRequest.Create (hosts[hostId]);
					request.Timeout = 500; 
					request.Method = "HEAD";
					using(var webResponse = request.GetResponse())
						return true;

				}
				catch 
				{
					Console.WriteLine ("Ping Failed:{0}", counter);

					counter++;

					Thread.Sleep (200);

					// Counter 9 is checked before the host switch, so hostId stops at 2 and stays
					// inside the three-entry array.
					if (counter == 9)
						return false;

					if (counter % 3 == 0) 
						hostId++; 
				} 
			}
		}

		/// <summary>
		/// Checks if the have internet.
		/// </summary>
		/// <returns>The if have internet.</returns>
		private ServiceError CheckIfHaveInternet()
		{
			return new ServiceError(true, HaveInternet());
		}

		/// <summary>
		/// Determines whether this instance is retryable.
		/// </summary>
		/// <returns><c>true</c> if this instance is retryable; otherwise, <c>false</c>.</returns>
		/// <param name="ex">Ex.</param>
		private bool IsRetryable(WebException ex)
		{
			return ex.Status == WebExceptionStatus.ReceiveFailure ||
				ex.Status == WebExceptionStatus.ConnectFailure ||
				ex.Status == WebExceptionStatus.KeepAliveFailure;
		}
	}
}
