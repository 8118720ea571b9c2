/*
 * Fetches content from the web service through BaseService. Each call builds a URL from the base
 * address, queues the request with RunRequest, and passes the caller either the response body as a
 * string or an empty string with the error.
 */
namespace TalraFen.Api.WebService
{
	public class ContentService : BaseService
	{
		/// <summary>
		/// Content input
		/// </summary>
		protected class UpdateInput
		{
			/// <summary>
			/// Gets or sets the last update.
			/// </summary>
			/// <value>The last update.</value>
			public int lastUpdate{get; set;}
		}

		private readonly string BaseUrl;
		private readonly int ClientId;
		private readonly int UserId;
		/// <summary>
		/// The second placeholder receives UserId, so client 7 and user 3 give base +
		/// "api/client/7/modules/3".
		/// </summary>
		string ContentEndPoint = "api/client/{0}/modules/{1}";
		string UpdateEndPoint = "api/get-updates/";

		/// <summary>
		/// baseUrl is joined to the endpoints as-is, so it must end with a slash.
		/// </summary>
		public ContentService(string baseUrl, int clientId, int userId)
		{
			BaseUrl = baseUrl;
			ClientId = clientId;
			UserId = userId;
		}

		public void GetContent(ServiceCallback<string> callback)
		{
			var url = BaseUrl + string.Format(ContentEndPoint, ClientId, UserId);
			var request = CreateRequest(url);

			// RunRequest posts this to the main thread, so the body is read there.
			RequestCallback requestCallback = (response, err) => 
			{
				if(err != null)
				{
					callback?.Invoke(string.Empty, err);
					return;
				}

				var c = response.GetString();
				callback?.Invoke(c, null);
			};

			RunRequest(request, requestCallback);
		}

		public void GetUpdate(int lastUpdate, ServiceCallback<string> callback)
		{
			// UserId follows the trailing slash directly, and lastUpdate travels as a JSON POST
			// body, such as {"lastUpdate":123}.
			var url = BaseUrl + UpdateEndPoint + UserId;
			var config = new HttpConfig(MethodType.Post, ContentType.Json);
			var input = new UpdateInput
			{
				lastUpdate = lastUpdate
			};

			var json = input.ToJSON();
			var request = CreateRequest(url, config);

			RequestCallback requestCallback = (response, err) => 
			{
				if(err != null)
				{
					callback?.Invoke(string.Empty, err);
					return;
				}

				var c = response.GetString();
				callback?.Invoke(c, null);
			};

			RunRequest(request, requestCallback, json);
		}
	}
}
