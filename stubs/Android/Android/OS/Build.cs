// Stand-in for Android.OS.Build: the device this runs on.
namespace Android.OS
{
    public static class Build
    {
        public static string Manufacturer => "Mono";

        public static string Model => System.Environment.OSVersion.Platform.ToString();

        public static class VERSION
        {
            /// <summary>
            /// This is fixed at N, whereas a device reports its own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.N;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
    }
}
