/*
 * Receives push plugin callbacks and turns them into .NET events. A message push carries JSON text
 * under its "message" key. That text is parsed into a NotificationModel, and Notification raises
 * OnChat or OnMessage depending on the module and sub-module ids. Registration stores the token in
 * DeviceInfo before raising OnRegister. Each event fires only when it has subscribers.
 */
using System;
using Newtonsoft.Json;
using TalraFen.Api.Models;
using PushNotification.Plugin;
using PushNotification.Plugin.Abstractions;

namespace TalraFen.Api.Notifications
{
	public class NotificationListener : IPushNotificationListener
	{
		/// <summary>
		/// Shape of the JSON inside a push; Notification and Module are not nullable, so absent
		/// keys leave them 0.
		/// </summary>
		protected class NotificationOutput
		{
			[JsonProperty("news")]
			public int? News { get; set; }

			[JsonProperty("notification")]
			public int Notification { get; set; }

			[JsonProperty("image")]
			public int? Image { get; set; }

			[JsonProperty("product")]
			public int? Product { get; set; }

			[JsonProperty("module")]
			public int Module { get; set; }

			[JsonProperty("product_order")]
			public int? ProductOrder { get; set; }

			[JsonProperty("poi")]
			public int? Poi { get; set; }

			[JsonProperty("title")]
			public string Title { get; set; }

			[JsonProperty("body")]
			public string Body { get; set; }

			[JsonProperty("event")]
			public int? Event { get; set; }

			public string message { get; set; }

			public int? request_id { get; set; }

			/// <summary>
			/// Returns the first id with a value in the order News, Image, Product, ProductOrder,
			/// Poi, Event; news 4 with poi 9 yields 4, and none yields null.
			/// </summary>
			public int? GetSubModule()
			{
				if (News.HasValue)
					return News;

				if (Image.HasValue)
					return Image;

				if (Product.HasValue)
					return Product;

				if (ProductOrder.HasValue)
					return ProductOrder;

				if (Poi.HasValue)
					return Poi;

				if (Event.HasValue)
					return Event;

				return null;
			}
		}

		public const int ChatModule = 1;

		public event EventHandler<RegisterEventArgs> OnRegister;
		public event EventHandler<ErrorEventArgs> OnError;
		public event EventHandler<MessageEventArgs> OnMessage;
		public event EventHandler<ChatNotificationEventArgs> OnChat;
		public event EventHandler OnUnregistered;

		public NotificationListener()
		{
		}

		void IPushNotificationListener.OnError(string message, PushNotification.Plugin.Abstractions.DeviceType deviceType)
		{
			System.Diagnostics.Debug.WriteLine($"Push notification error - {message}");
			OnError?.Invoke(this, new ErrorEventArgs(message));
		}

		void IPushNotificationListener.OnMessage(Newtonsoft.Json.Linq.JObject values, PushNotification.Plugin.Abstractions.DeviceType deviceType)
		{
			// An absent key leaves msg null; CreateFromJson then returns null and no event is
			// raised.
			var msg = values["message"]?.ToString();

			Console.WriteLine("**** Notification ****");
			Console.WriteLine(msg);

			Notification(msg);
		}

		void IPushNotificationListener.OnRegistered(string token, PushNotification.Plugin.Abstractions.DeviceType deviceType)
		{
			Console.WriteLine($"Push Notification - Device Registered - Token : {token}");
			// Stored before the event, so OnRegister handlers can already read the token from
			// DeviceInfo.
			DeviceInfo.NotificationToken = token;
			OnRegister?.Invoke(this, new RegisterEventArgs(token));
		}

		void IPushNotificationListener.OnUnregistered(PushNotification.Plugin.Abstractions.DeviceType deviceType)
		{
			System.Diagnostics.Debug.WriteLine("Push Notification - Device Unnregistered");
			OnUnregistered?.Invoke(this, EventArgs.Empty);
		}

		protected static NotificationModel Convert(NotificationOutput input)
		{
			return new NotificationModel
			{
				Id = input.Notification,
				ModuleId = input.Module,
				Title = input.Title,
				Message = input.Body,
				SubModuleId = input.GetSubModule()
			};
		}

		/// <summary>
		/// Blank text or JSON that fails to parse gives null, because TryParseJson swallows the
		/// exception.
		/// </summary>
		public static NotificationModel CreateFromJson(string json)
		{
			if (string.IsNullOrWhiteSpace(json))
				return null;

			var output = json.TryParseJson<NotificationOutput>();

			if (output == null)
				return null;

			// A request_id takes precedence over every other field: the model gets ChatModule as
			// its module, the request id as SubModuleId and message as its text, with Id left 0.
			if(output.request_id.HasValue)
			{
				return new NotificationModel
				{
					Message = output.message,
					ModuleId = ChatModule,
					SubModuleId = output.request_id
				};
			}

			// Other payloads go through Convert; one with module 1 and news 5 still reaches OnChat
			// with request id 5.
			return Convert(output);
		}

		private void Notification(string json)
		{
			var result = CreateFromJson(json);

			if (result == null)
				return;

			// A model whose ModuleId is 1 counts as chat when it has a sub-module id (the request);
			// without one it is raised as a message.
			if (result.ModuleId == ChatModule && result.SubModuleId.HasValue)
				OnChat?.Invoke(this, new ChatNotificationEventArgs(result.SubModuleId.Value, result.Message));
			else
				OnMessage?.Invoke(this, new MessageEventArgs(result, true));
		}
	}
}
