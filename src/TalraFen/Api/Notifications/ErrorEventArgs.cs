/*
 * Carries the push plugin's error message to NotificationListener.OnError subscribers.
 */
using System;
namespace TalraFen.Api.Notifications
{
	public class ErrorEventArgs : EventArgs
	{
		public ErrorEventArgs(string message)
		{
			Message = message;
		}

		public string Message
		{
			get;
		}
	}
}
