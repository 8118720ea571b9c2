// Stand-in for Android.OS.Build: the device this runs on.
namespace Android.OS
{
    public static class Build
    {
        public static string Manufacturer => "Mono";

        public static string Model => System.Environment.OSVersion.Platform.ToString();
    }
}
