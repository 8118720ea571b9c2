/*
 * Serializes any object to JSON text with Newtonsoft.Json's default settings.
 */
using Newtonsoft.Json;

namespace TalraFen.Api
{
	public static class ObjectExtensions
	{
		public static string ToJSON(this object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}
	}
}
