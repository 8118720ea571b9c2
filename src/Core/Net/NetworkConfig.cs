/*
 * Holds request settings in one shared default: the number of tries, the pause in milliseconds
 * between failed tries, and API, backend and content base URLs.
 */
namespace Core.Net
{
    public class NetworkConfig
    {
        public static NetworkConfig Default { get; } = new NetworkConfig();

        public int Trys { get; set; } = 3;

        public int SleepBetweenFails { get; set; } = 250;

        /// <summary>
        /// Each URL reads its environment variable; only a missing (null) variable falls back to
        /// the literal, while an empty one is kept as it is.
        /// </summary>
        public string ApiUrl { get; set; } = System.Environment.GetEnvironmentVariable("API_URL") ?? "http://api.example/";

        public string BackendUrl { get; set; } = System.Environment.GetEnvironmentVariable("BACKEND_URL") ?? "https://backend.example/";

        public string ContentUrl { get; set; } = System.Environment.GetEnvironmentVariable("CONTENT_URL") ?? "http://content.example/";
    }
}
