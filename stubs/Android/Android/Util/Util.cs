// Stand-in for Android.Util (Mono.Android): display metrics and the runtime's exception.
using System;

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>Pixels per dp. The stand-in screen is an xhdpi phone.</summary>
        public float Density { get; set; } = 2f;

        public float ScaledDensity { get; set; } = 2f;

        public int WidthPixels { get; set; } = 720;

        public int HeightPixels { get; set; } = 1280;
    }

    public class AndroidRuntimeException : Exception
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }
}
