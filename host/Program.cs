using System;
using UnityEngine.StandIn;

namespace Welvalin.Host
{
    // dotnet run --project host [-- --save DIR] [--device ID] [--server URL] [--no-server] [--data DIR] [--debug]
    // Then one command a line on standard input; the game's log goes to standard output.
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Arg(string name)
            {
                var i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
            }

            UnityEngine.SystemInfo.deviceUniqueIdentifier = Arg("--device") ?? UnityEngine.SystemInfo.deviceUniqueIdentifier;
            GameHost.Start(Arg("--data"), Arg("--save"), Arg("--server"), Array.IndexOf(args, "--no-server") >= 0, Array.IndexOf(args, "--debug") >= 0);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                var output = GameHost.RunCommand(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output.TrimEnd());
                }
            }
        }
    }
}
