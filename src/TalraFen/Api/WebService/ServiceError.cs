/*
 * Describes a failed web request: whether the device seemed online, whether the server failed
 * after retries, and the exception, if any.
 */
using System;

namespace TalraFen.Api.WebService
{
	public class ServiceError
	{
		public ServiceError(Exception ex)
		{
			HaveInternet = true;
			ServerFailed = false;
			Exception = ex;
		}

		public ServiceError(bool serverFailed, bool haveInternet)
		{
			HaveInternet = haveInternet;
			ServerFailed = serverFailed;
		}

		/// <summary>
		/// ServerFailed stays false with this constructor.
		/// </summary>
		public ServiceError(Exception ex, bool haveInternet)
		{
			Exception = ex;
			HaveInternet = haveInternet;
		}

		public bool HaveInternet
		{
			get;
			private set;
		}

		public bool ServerFailed
		{
			get;
			private set;
		}

		public Exception Exception
		{
			get;
			private set;
		}
	}
}
