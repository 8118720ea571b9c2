/*
 * Wraps a decoded notification for OnMessage subscribers, with a flag saying whether to show it
 * and the local time the args were created.
 */
using System;
using TalraFen.Api.Models;

namespace TalraFen.Api.Notifications
{
	public class MessageEventArgs : EventArgs
	{
		public DateTime Date { get; } = DateTime.Now;

		public MessageEventArgs(NotificationModel notification, bool showNotification)
		{
			Notification = notification;
			ShowNotification = showNotification;
		}

		public NotificationModel Notification { get; }

		public bool ShowNotification { get; }
	}
}
