using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.GameServer;
using Welvalin.Host;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welvalin.Tests
{
    // Shared set-up: folders, the server stand-in, a start of the host's "Start" scene in this process.
    public static class Play
    {
        public const string NoServer = "http://127.0.0.1:1/api-gw";

        public static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "welvalin-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static Server Server()
        {
            var server = new Server(NewDir());
            server.Start(0);
            return server;
        }

        public static void Start(string apiEndPoint, string save, string device = "device-1", bool disableServerRequests = false, bool debugInfo = false)
        {
            SystemInfo.deviceUniqueIdentifier = device;
            GameHost.Start(null, save, apiEndPoint, disableServerRequests, debugInfo);
        }

        // A start without the server (the game's DisableServerRequests switch); returns the save folder.
        public static string Offline(string save = null, bool debugInfo = false)
        {
            save ??= NewDir();
            Start(NoServer, save, disableServerRequests: true, debugInfo: debugInfo);
            return save;
        }

        // A start without the server with its opening dialogs read.
        public static string Ready(string save = null, bool debugInfo = false)
        {
            save = Offline(save, debugInfo);
            SkipDialogs();
            return save;
        }

        // The app goes to the background (it saves) and starts again.
        public static void Restart(string save, bool debugInfo = false)
        {
            GameHost.RunCommand("pause");
            Offline(save, debugInfo);
        }

        public static string Click(string name) => GameHost.RunCommand("click " + name);

        public static void SkipDialogs()
        {
            for (var i = 0; i < 30 && UnityEngine.Object.FindObjectOfType<DialogBehaviour>() != null; i++)
            {
                GameHost.RunCommand("click Dialog");
            }
        }

        public static void Send(params IMessage[] messages)
        {
            foreach (var message in messages)
            {
                MessagingSystem.Instance.EnqueueMessage(message);
            }
            GameHost.Run(1f);
        }

        // The houses won as their levels report it, one after the other, without play.
        public static void Won(params int[] houses)
        {
            foreach (var house in houses)
            {
                Send(new LevelCompleteMessage(house, 250));
            }
        }

        public static List<T> Listen<T>(MessageType type, Func<IMessage, T> what)
        {
            var seen = new List<T>();
            MessagingSystem.Instance.AddListener(type, m =>
            {
                seen.Add(what(m));
                return false;
            });
            return seen;
        }

        // The game's log while `act` runs.
        public static List<string> Log(Action act)
        {
            var lines = new List<string>();
            Application.LogCallback log = (text, stack, type) => lines.Add(text);
            Application.logMessageReceived += log;
            try
            {
                act();
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            return lines;
        }

        // House 1 won through its level (LevelPlay), then the app is paused: save and upload, whose answer the next frames take.
        public static void WinHouse1AndPause()
        {
            LevelPlay.WinHouse1();
            GameHost.RunCommand("pause");
            GameHost.Run(1f);
        }

        // The object, enabled by its quest, is built from its icon on the map through the repair modal (its price given first).
        public static void Build(InteractionObjectAlias alias)
        {
            foreach (var price in Game.MapManager.GetInteractionObjectByAlias(alias).Settings.RepairPrice.Resources)
            {
                Game.Player.AddResources(price.Resource, price.Count);
            }
            var icon = Game.MapManager.FindInteractionObjectBaseControllerByAlias(alias).IconAnchor.position;
            GameHost.RunCommand($"tap {icon.x} {icon.z}");
            Click("buildButton");
            GameHost.Run(1f);
        }

        public static JSONObject Read(string save, string file) => new JSONObject(File.ReadAllText(Path.Combine(save, file)));

        public static bool OnMap(int episode) =>
            SceneManager.GetActiveScene().name == "EpisodeGui" && UnityEngine.Object.FindObjectOfType<EpisodeSceneController>()?.EpisodeId == episode;
    }

    // An endpoint that records what the game sends (path, signature header, cookie) and answers from Answer.
    public sealed class Recorder : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly List<(string Path, string Signature, string Cookie)> Seen = new List<(string, string, string)>();
        public Func<string, (string Body, string SetCookie)> Answer = path => ("{}", null);

        public Recorder()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/api-gw";
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    var path = context.Request.Url.AbsolutePath;
                    lock (Seen)
                    {
                        Seen.Add((path, context.Request.Headers["X-Req-Struct-Signature"], context.Request.Headers["Cookie"]));
                    }
                    var (text, setCookie) = Answer(path);
                    if (setCookie != null)
                    {
                        context.Response.Headers.Add("Set-Cookie", setCookie);
                    }
                    var body = System.Text.Encoding.UTF8.GetBytes(text);
                    await context.Response.OutputStream.WriteAsync(body);
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public void Dispose() => _listener.Close();
    }
}
