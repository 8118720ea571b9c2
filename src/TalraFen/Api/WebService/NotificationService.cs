/*
 * Tells the server that a notification was delivered or read. Both public calls serialize a
 * timestamp body and post it to the same edit endpoint for the notification's id. The callback
 * gets the success flag from the JSON reply, or false with the error.
 */
using System;

namespace TalraFen.Api.WebService
{
	public class NotificationService : BaseService
	{
		/// <summary>
		/// Property names become the JSON keys, so a delivery posts dateDelivered and a read posts
		/// dateRead.
		/// </summary>
		private class NotificationAckInput
		{
			public DateTime dateDelivered{ get; set; }
		}

		private class NotificationReadRequest
		{
			public DateTime dateRead
			{
				get;
				set;
			}
		}

		private readonly string BaseUrl;
		private const string AckEndpoint = "api/notification/edit/{0}";

		protected class NotificationAckOutput
		{
			public bool success{ get; set; }
		}

		public NotificationService (string baserUrl)
		{
			BaseUrl = baserUrl;
		}

		public void AckNotification(Models.NotificationModel notification, ServiceCallback<bool> callback)
		{
			var input = new NotificationAckInput
			{
				dateDelivered = DateTime.Now
			};

			AckNotificationInternal(input.ToJSON(), notification.Id, callback);
		}

		public void ReadNotification(Models.NotificationModel notification, ServiceCallback<bool> callback)
		{
			var input = new NotificationReadRequest
			{
				dateRead = DateTime.Now
			};

			AckNotificationInternal(input.ToJSON(), notification.Id, callback);
		}

		protected void AckNotificationInternal(string json, int id, ServiceCallback<bool> callback)
		{
			var config = new HttpConfig(MethodType.Post, ContentType.Json);
			// id 42 gives base + "api/notification/edit/42"; baseUrl must end with a slash.
			var url = BaseUrl + string.Format(AckEndpoint, id);
			var request = CreateRequest(url, config);

			RequestCallback c = (response, err) =>
			{
				if(err != null)
				{
					callback?.Invoke(false, err);
					return;
				}

				// A reply without a success field deserializes it as false.
				var result = response.GetObject<NotificationAckOutput>();
				callback?.Invoke(result.success, null);
			};

			RunRequest(request, c, json);
		}
	}
}
