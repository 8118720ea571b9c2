using System;
using System.Linq;

using TalraFen.Api.Models;
using TalraFen.Api.Notifications;
using TalraFen.Api.WebService;

using PushNotification.Plugin;

namespace Core
{
    /// <summary>
    /// Carries what a screen needs to open for a notification; Model is whatever the matching
    /// lookup returned and may be null.
    /// </summary>
    public class NotificationEventArgs : EventArgs
	{
		public NotificationEventArgs(ScreenType screen, NotificationModel notification, object model, string title, string message)
		{
			ForScreen = screen;
			Model = model;
			Title = title;
			Message = message;
			Notification = notification;
		}

		public string Title { get; }

		public string Message { get; }

		public ScreenType ForScreen { get; }

		public object Model { get; }

		public NotificationModel Notification { get; }
	}

	/// <summary>
	/// Manejador de las notificaciones
	/// </summary>
	public class NotificationManager : IDisposable
	{
		#region Atributos

		/// <summary>
		/// Lazy creates the single instance on first access to Instance, and that creation is
		/// thread-safe by default.
		/// </summary>
		private static readonly Lazy<NotificationManager> LazyInstance = new Lazy<NotificationManager>(() => new NotificationManager());

		private readonly NotificationService Service = new NotificationService(Net.NetworkConfig.Default.ApiUrl);

		private bool _isDisposed;

		private bool _isLisening;

		#endregion

		#region Propiedades

		/// <summary>
		/// Obtiene el escuchador de notificaciones
		/// </summary>
		private NotificationListener NotificationListener
		{
			get { return AppConfig.NotificationCenter; }
		}

		/// <summary>
		/// The notifications received, kept on the device
		/// </summary>
		private TalraFen.ContentManager.NotificationManager Store
		{
			get { return TalraFen.ContentManager.NotificationManager.Instance; }
		}

		/// <summary>
		/// Obtiene el <seealso cref="MainApp"/>
		/// </summary>
		private MainApp MainApp
		{
			get { return MainApp.Instance; }
		}

		/// <summary>
		/// Obtiene la instancia del <seealso cref="NotificationManager"/>
		/// </summary>
		public static NotificationManager Instance
		{
			get { return LazyInstance.Value; }
		}

		#endregion

		/// <summary>
		/// Marks the stored notification with the same id as read, on the device and on the server;
		/// a null notification is ignored and no callback is passed.
		/// </summary>
		public void ReadNotification(NotificationModel notification)
		{
			if (notification == null)
			{
				return;
			}
			Store.Read(Store.AllNotifications.First(e => e.Equals(notification)));
			Store.Save();
			Service.ReadNotification(notification, null);
		}

		/// <summary>
		/// Se abre la escucha de nuevas notificaciones
		/// </summary>
		public void StartLisening()
		{
			// Guards against subscribing twice, which would raise each push twice and register the
			// device again.
			if (_isLisening)
			{
				return;
			}

			_isLisening = true;

			// Handlers are attached before registering so an early message is not missed.
			NotificationListener.OnMessage += OnMessage;

			NotificationListener.OnChat += OnChat;

			RegisterNotification();
		}

		/// <summary>
		/// Cierra la escucha de nuevas notificaciones
		/// </summary>
		public void StopLisening()
		{
			if (!_isLisening)
			{
				return;
			}

			_isLisening = false;

			NotificationListener.OnMessage -= OnMessage;

			NotificationListener.OnChat -= OnChat;

			UnregisterNotification();
		}

		/// <summary>
		/// Ocurre cuando se añade una notificación
		/// </summary>
		public event EventHandler<NotificationEventArgs> OnNotification;

		/// <summary>
		/// Only OnMessage is detached here; use StopLisening to detach OnChat and unregister the
		/// device.
		/// </summary>
		public void Dispose()
		{
			if (_isDisposed)
			{
				return;
			}

			_isDisposed = true;

			NotificationListener.OnMessage -= OnMessage;
		}

		#region Events

		private void OnChat(object sender, ChatNotificationEventArgs e)
		{
			// Passes -1 as the content id; only the request id from the push selects the chat.
			MainApp.ChatService.GetChats(-1, e.RequestId, (result, error) =>
			{
				if (error != null)
					return;

				OnNotification?.Invoke(this, new NotificationEventArgs(ScreenType.Chat, null, result, string.Empty, Lang.Screens.TChat.NewChatMessage));
			});
		}

		private void OnMessage(object sender, MessageEventArgs e)
		{
			// Messages flagged not to show are neither acknowledged nor forwarded.
			if (!e.ShowNotification)
			{
				return;
			}

			// keep the notification and send its ack
			Store.Add(e.Notification);
			Store.Ack(e.Notification);
			Store.Save();

			// Content is refreshed first so the event or news lookup below sees current data; on
			// error nothing is raised.
			MainApp.ContentService.GetContent(null, (result, error) =>
			{
                if (error != null)
                    return;

                GetEventForNotification(e.Notification, InvokeNotification);
			});
		}

		#endregion

		#region Notification register

		private void RegisterNotification()
		{
			// The handler removes itself on first call, so the token is sent once per Register
			// call.
			EventHandler<RegisterEventArgs> handler = null;

			handler = (sender, e) =>
			{
				NotificationListener.OnRegister -= handler;

				MainApp.UserService.RegisterNotification(e.Token, null);
			};

			NotificationListener.OnRegister += handler;

			CrossPushNotification.Current.Register();
		}

		private void UnregisterNotification()
		{
			CrossPushNotification.Current.Unregister();
		}

		#endregion

		/// <summary>
		/// ModuleId is cast straight to ScreenType; zero means None and returns without calling the
		/// callback. An unknown module calls the callback with null.
		/// </summary>
		public void GetEventForNotification(NotificationModel notification, Action<NotificationEventArgs> callback)
		{
			var module = (ScreenType)notification.ModuleId;
			if (module == ScreenType.None)
			{
				return;
			}

			var subModule = notification.SubModuleId;

			switch (module)
			{
				case ScreenType.Event:
                    // Model is null when the push names no event or no event has that id.
                        MainApp.EventAndSpeakersService.GetEvents((result, error) =>
                        {
                            var model = result.FirstOrDefault(e => e.Id == subModule);

                            callback?.Invoke(new NotificationEventArgs(module, notification, model, notification.Title, notification.Message));
                        });
					break;

				case ScreenType.Home:
                    callback?.Invoke(new NotificationEventArgs(module, notification, null, notification.Title, notification.Message));
                    break;

				case ScreenType.Chat:
					// Raises OnNotification directly instead of the callback and passes no
					// notification model; a push that names no request comes with no chat, so
					// nothing opens, as for an event or news push without its item.
					MainApp.ChatService.GetChats(-1, subModule ?? -1, (result, error) =>
					{
						if (error != null)
							return;

						OnNotification?.Invoke(this, new NotificationEventArgs(ScreenType.Chat, null, subModule.HasValue ? result : null, Lang.Screens.TChat.NewChatMessage, string.Empty));
					});
					break;

				case ScreenType.News:
                        MainApp.NewsService.GetNews((result, error) =>
                        {
                            var model = result.FirstOrDefault(e => e.Id == subModule);

                            callback?.Invoke(new NotificationEventArgs(module, notification, model, notification.Title, notification.Message));
                        });
					break;

                default:
					// Callers receive null here and must check for it.
					callback?.Invoke(null);
					break;
			}
		}

		/// <summary>
		/// Raises the event on the main thread so handlers can touch the UI.
		/// </summary>
		private void InvokeNotification(NotificationEventArgs e)
		{
			MainApp.MainThreadHandler(() => OnNotification?.Invoke(this, e));
		}
	}
}
