using System;
using System.IO;
using Android.OS;

namespace App.Tests
{
    /// <summary>
    /// Empties the app's files folder (HOME, set by test.runsettings) before anything of it is touched, and runs the main queue
    /// as the host does.
    /// </summary>
    static class TestApp
    {
        public static string Home { get; } = Environment.GetEnvironmentVariable("HOME");

        static TestApp()
        {
            if (Directory.Exists(Home)) Directory.Delete(Home, true);
            Directory.CreateDirectory(Home);
        }

        public static void RunUntil(Func<bool> done, int seconds = 30)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException();
                Looper.MainLooper.RunOne(TimeSpan.FromMilliseconds(50));
            }
        }
    }
}
