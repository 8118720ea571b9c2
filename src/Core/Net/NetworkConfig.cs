namespace Core.Net
{
    public class NetworkConfig
    {
        public static NetworkConfig Default { get; } = new NetworkConfig();

        public int Trys { get; set; } = 3;

        public int SleepBetweenFails { get; set; } = 250;
    }
}
