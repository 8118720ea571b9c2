/*
 * Turns milliseconds since the Unix epoch into a UTC DateTime; 1000 yields one second past it.
 */
using System;

namespace TalraFen.Api
{
	public static class DateTimeExtensions
	{
		public static DateTime FromMillisecondsSinceUnixEpoch(this Int64 milliseconds)
		{
			var jan1st1970 = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return jan1st1970 + TimeSpan.FromMilliseconds (milliseconds);
		}
	}
}
