// Stand-in for the game's REST server: the console entry point.
//   dotnet run --project stubs/GameServer -- [port] [data folder]     (defaults 5080 and the shipped data/)
// Point the scripts at it with GAME_SERVER_URL=http://127.0.0.1:<port>.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string data = args.Length > 1 ? args[1] : StubServer.ShippedDataFolder;
            if (!System.IO.Directory.Exists(data)) { Console.Error.WriteLine("No data folder: " + data); return 1; }
            using var server = new StubServer(data, port);
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            server.Start();
            Console.WriteLine($"Game server stand-in on {server.Url}, data {server.DataFolder} (Ctrl+C ends)");
            done.Wait();
            return 0;
        }
    }
}
