/*
 * Carries the push registration token to NotificationListener.OnRegister subscribers.
 */
using System;
namespace TalraFen.Api.Notifications
{
	public class RegisterEventArgs : EventArgs
	{
		public RegisterEventArgs(string token)
		{
			Token = token;
		}

		public string Token
		{
			get;
		}
	}
}
