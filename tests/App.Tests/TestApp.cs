using System;
using System.IO;
using Android.OS;
using Core;
using Core.Net;
using Core.Services;
using Core.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// One app per test run, as on a phone: its files folder (HOME, set by test.runsettings) emptied, and the
    /// Backend started in-process with the sample data before anything of the app is touched. The test thread
    /// runs the main queue, as the host does.
    /// </summary>
    static class TestApp
    {
        public static string Home { get; } = Environment.GetEnvironmentVariable("HOME");

        public static Backend.Server Server { get; }

        static TestApp()
        {
            if (Directory.Exists(Home)) Directory.Delete(Home, true);
            Directory.CreateDirectory(Home);
            var data = Path.Combine(Home, "data");
            CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), data);
            Server = new Backend.Server(Path.Combine(data, "sample.json"), 0);
            Server.Start();
            foreach (var name in new[] { "API_URL", "BACKEND_URL", "CONTENT_URL" })
                Environment.SetEnvironmentVariable(name, Server.BaseUrl);
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var dir in Directory.GetDirectories(from)) CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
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

        /// <summary>Calls a service and runs the main queue until its callback comes.</summary>
        public static (T Result, NetError Error) Call<T>(Action<ServiceCallback<T>> call)
        {
            var done = false;
            (T, NetError) answer = default;
            call((result, error) => { answer = (result, error); done = true; });
            RunUntil(() => done);
            return answer;
        }

        /// <summary>Starts the app on the Phone's host, at its launcher.</summary>
        public static Phone.Host StartPhone()
        {
            var phone = new Phone.Host();
            phone.Start();
            return phone;
        }

        /// <summary>Starts the app and signs in as the sample user, to home.</summary>
        public static Phone.Host StartAtHome()
        {
            var phone = StartPhone();
            phone.Type("editEmail", "mario.rossi@example.com");
            phone.Type("editPassword", "password1");
            phone.Tap("btnLogin");
            Assert.Contains("== HomeActivity ==", phone.Screen());
            return phone;
        }

        public static UserModel Mario => new UserModel { Email = "mario.rossi@example.com", Password = "password1" };

        public static void Login(UserModel user, bool remember = false)
        {
            var (ok, error) = Call<bool>(cb => MainApp.Instance.UserService.Login(user, remember, cb));
            Assert.True(ok, error?.Exception?.ToString());
        }
    }
}
