/*
 * Reads HTTP response bodies as UTF-8 text or as JSON decoded with Newtonsoft.Json, writes request
 * bodies, and checks response status.
 */
using System.IO;
using System.Net;
using System.Text;

namespace TalraFen.Api
{
	public static class HttpWebExtensions
	{
		public static T GetObject<T>(this HttpWebResponse response)
		{
			var content = GetString(response);
			return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(content);
		}

		public static string GetString(this HttpWebResponse response)
		{
			// Reads the whole body as UTF-8 and disposes the response stream afterwards.
			using(var resStream = response.GetResponseStream())
			{
				var reader = new StreamReader(resStream, Encoding.UTF8);
				return reader.ReadToEnd();
			}
		}

		public static string GetJSON(this HttpWebResponse response)
		{
			using(var resStream = response.GetResponseStream())
			{
				var reader = new StreamReader(resStream, Encoding.UTF8);
				return reader.ReadToEnd();
			}
		}

		internal static void SetBody(this HttpWebRequest request, string body)
		{
			// Opening the request stream fixes the headers, so the method and content type must be
			// set before this call.
			using(var stream = request.GetRequestStream())
			using(var sw = new StreamWriter(stream))
				sw.Write(body);
		}

		/// <summary>
		/// Only 200 OK counts as valid; every other status, other 2xx codes included, gives false.
		/// </summary>
		public static bool IsValid(this HttpWebResponse response)
		{
			var statusCode = response.StatusCode;

			switch (statusCode) 
			{
				case System.Net.HttpStatusCode.OK:
					return true;
			}

			return false;
		}
	}
}
