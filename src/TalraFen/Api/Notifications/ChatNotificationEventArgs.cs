/*
 * Carries a chat push's request id and text from NotificationListener to OnChat subscribers.
 */
using System;
namespace TalraFen.Api.Notifications
{
	public class ChatNotificationEventArgs : EventArgs
	{
		public ChatNotificationEventArgs(int requestId, string message)
		{
			RequestId = requestId;
			Message = message;
		}

		public int RequestId
		{
			get;
		}

		public string Message
		{
			get;
		}
	}
}
