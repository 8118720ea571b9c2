// Stand-in for Android.Content.PM.PackageManager: the installed package's info, read from the app's assembly.
using System;
using System.IO;
using System.Reflection;

namespace Android.Content.PM
{
    public class PackageManager
    {
        /// <summary>
        /// Both arguments are ignored; install time and version come from the app's assembly.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var installed = new DateTimeOffset(File.GetCreationTimeUtc(assembly.Location));
            return new PackageInfo { FirstInstallTime = installed.ToUnixTimeMilliseconds(), VersionName = assembly.GetName().Version.ToString() };
        }
    }

    public class PackageInfo
    {
        public long FirstInstallTime { get; set; }

        public string VersionName { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }
}
