// Stands in for the game's server: starts the stand-in from the command line (--port, --data, --packages, --version, --store-link, --api-key).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Welvalin.GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (var i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--") || i + 1 >= args.Length)
                {
                    Console.Error.WriteLine("Usage: GameServer [--port N] [--data DIR] [--packages DIR] [--version X.Y.Z] [--store-link URL] [--api-key KEY]");
                    return 1;
                }
                options[args[i].Substring(2)] = args[++i];
            }
            var server = new Server(options.GetValueOrDefault("data", "server-data"), options.GetValueOrDefault("packages"), options.GetValueOrDefault("api-key"));
            server.BuildVersion = options.GetValueOrDefault("version");
            server.StoreLink = options.GetValueOrDefault("store-link");
            server.Start(int.Parse(options.GetValueOrDefault("port", Server.DefaultPort.ToString())));
            Console.WriteLine("GameServer listening on " + server.BaseUrl);

            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => server.Stop();
            done.Wait();
            server.Stop();
            return 0;
        }
    }
}
