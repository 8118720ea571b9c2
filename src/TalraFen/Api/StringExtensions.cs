/*
 * String helpers: upper-casing a first letter, and JSON parsing that yields default(T) instead of
 * throwing.
 */
using Newtonsoft.Json;

namespace TalraFen.Api
{
	public static class StringExtensions
	{
		public static string Capitalize(this string str)
		{
			if(string.IsNullOrEmpty(str))
				return str;

			var first = str[0];

			if(char.IsUpper(first))
				return str;

			// Only the first character changes, so "abc" becomes "Abc".
			return char.ToUpper(first) + str.Substring(1);
		}

		public static T TryParseJson<T>(this string json)
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(json);
			}
			catch
			{
			}

			return default(T);
		}
	}
}
