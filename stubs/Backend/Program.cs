// Stands in for the app's backend server (the api, backend and content hosts the TalraFen client
// talks to), replaced here by Backend.Server. Usage: mono Backend.exe DATA.json PORT
using System;
using System.Threading;

namespace Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[1], out var port))
            {
                Console.Error.WriteLine("usage: Backend.exe DATA.json PORT");
                return 2;
            }

            var server = new Server(args[0], port) { Log = Console.Out };
            server.Start();
            Console.WriteLine("Backend listening on " + server.BaseUrl);

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
