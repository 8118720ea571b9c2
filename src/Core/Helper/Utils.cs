using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Core.Helper
{
    public static class Utils
    {
        /// <summary>
        /// The downloaded content's client module of the given type, or null when there is none.
        /// </summary>
        public static JToken GetModuleJson(string moduleType)
        {
            var modules = MainApp.Instance.ContentManager.ContentValues.JsonObject?["client_modules"];
            return modules?.FirstOrDefault(m => (string)m["type"] == moduleType);
        }

        public static void writeToDeviceLog(Exception e)
        {
            Console.Error.WriteLine(e);
        }
    }
}
