// The Phone command: phone [DATA_DIR]; reads one command a line and prints the screen after each.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Phone
{
    /// <summary>Runs the app with HOME set to DATA_DIR (default ./phone-data), prints the screen, then reads commands
    /// from standard input.</summary>
    public static class Program
    {
        const string Usage = "commands: tap ID | item ID N | type ID TEXT | page ID N | back | pick FILE | push JSON | screen | quit";

        public static int Main(string[] args)
        {
            string dataDir = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--help" || args[i] == "-h")
                {
                    Console.WriteLine("usage: phone [DATA_DIR]\n" + Usage);
                    return 0;
                }
                else dataDir = args[i];
            }
            dataDir = Path.GetFullPath(dataDir ?? Path.Combine(Environment.CurrentDirectory, "phone-data"));
            Directory.CreateDirectory(dataDir);

            // The app keeps its files under the Personal folder, which Mono reads from HOME once, at start: so HOME is set
            // by running this program again with it, before anything of the app is loaded.
            if (Environment.GetFolderPath(Environment.SpecialFolder.Personal).TrimEnd('/') != dataDir.TrimEnd('/'))
            {
                if (Environment.GetEnvironmentVariable("PHONE_RESTARTED") == "1")
                {
                    Console.Error.WriteLine($"phone: cannot set HOME to {dataDir}");
                    return 2;
                }
                return Restart(args, dataDir);
            }
            return Run();
        }

        static int Restart(string[] args, string dataDir)
        {
            var start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName)
            {
                UseShellExecute = false,
                Arguments = string.Join(" ", new[] { "--debug", Assembly.GetEntryAssembly().Location }.Concat(args).Select(Quote)),
            };
            start.EnvironmentVariables["HOME"] = dataDir;
            start.EnvironmentVariables["PHONE_RESTARTED"] = "1";
            using (var child = Process.Start(start))
            {
                child.WaitForExit();
                return child.ExitCode;
            }
        }

        static string Quote(string arg) => "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        [MethodImpl(MethodImplOptions.NoInlining)]
        static int Run()
        {
            var host = new Host();
            try
            {
                host.Start();
            }
            catch (HostException e)
            {
                Console.WriteLine("error: " + e.Message);
                return 1;
            }
            Print(host);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var parts = line.Split(new[] { ' ' }, 2);
                var command = parts[0];
                var rest = parts.Length > 1 ? parts[1] : string.Empty;
                if (command == "quit" || command == "exit") break;
                try
                {
                    if (!Execute(host, command, rest))
                    {
                        Console.WriteLine("error: unknown command '" + command + "'; " + Usage);
                        Console.WriteLine();
                        continue;
                    }
                }
                catch (HostException e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
                Print(host);
            }
            return 0;
        }

        static bool Execute(Host host, string command, string rest)
        {
            string[] Words(int count)
            {
                var words = rest.Split(new[] { ' ' }, count, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < count) throw new HostException($"'{command}' needs {count} argument(s); {Usage}");
                return words;
            }
            int Number(string word) => int.TryParse(word, out var n) ? n : throw new HostException($"'{word}' is not a number");

            switch (command)
            {
                case "tap": host.Tap(Words(1)[0]); return true;
                case "item": { var w = Words(2); host.Item(w[0], Number(w[1])); return true; }
                case "page": { var w = Words(2); host.Page(w[0], Number(w[1])); return true; }
                case "type":
                {
                    var w = rest.Split(new[] { ' ' }, 2);
                    if (w[0].Length == 0) throw new HostException("'type' needs an ID; " + Usage);
                    host.Type(w[0], w.Length > 1 ? w[1] : string.Empty);
                    return true;
                }
                case "back": host.Back(); return true;
                case "pick": host.Pick(rest); return true;
                case "push": host.Push(rest); return true;
                case "screen": host.RunUntilIdle(); return true;
                default: return false;
            }
        }

        static void Print(Host host)
        {
            Console.WriteLine(host.Screen());
            Console.WriteLine();
            Console.Out.Flush();
        }
    }
}
