using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Lean.Touch;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Welvalin.App.Server.Managers;
using Welvalin.App.Server.Teldevel.Abstracts;
using Welvalin.EventSystem;
using Welvalin.Host.Scenes;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Panels;
using Object = UnityEngine.Object;

namespace Welvalin.Host
{
    // Does Unity's part: folders, scenes, prefabs, clip events, layers, the frame loop and the player's input.
    public static class GameHost
    {
        public static bool DisableServerRequests { get; private set; }

        // Starts the game in this process: the build's first scene "Start", then frames until start-up settles.
        public static void Start(string dataDir = null, string saveDir = null, string apiEndPoint = null, bool disableServerRequests = false, bool debugInfo = false)
        {
            if (MessagingSystem.Instance != null)
            {
                // The previous run ends as an app does: its objects go while the game is loaded (their OnDisable see it), then its statics.
                foreach (var root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t != MessagingSystem.Instance.transform))
                {
                    Object.DestroyImmediate(root.gameObject);
                }
                Game.Reset();
            }
            Engine.Reset();
            Engine.Configure(dataDir, saveDir);
            Debug.Log("[Host] save folder " + Application.persistentDataPath);
            DisableServerRequests = disableServerRequests;
            if (apiEndPoint != null)
            {
                var server = new JSONObject(JSONObject.Type.OBJECT);
                server.AddField("ApiEndPoint", apiEndPoint);
                server.AddField("ApiKey", Game.Config.ApiKey);
                Engine.RegisterAsset("Data/Settings/Server", new TextAsset(server.ToString()));
            }
            if (debugInfo)
            {
                Engine.RegisterAsset("Data/Settings/Debug", new TextAsset("{\"IsDebugInfoEnabled\": true}"));
            }
            Wiring.RegisterEngineTables();
            QuestsWiring.RegisterClipEvents();
            StartSceneBuilder.Register();
            MapSceneBuilder.Register();
            LevelSceneBuilder.Register();
            Engine.LoadScene(StartSceneBuilder.Name);
            Run(10f);
        }

        // Runs game time; while a server request is on its way the frame waits for it, as a device would.
        public static void Run(float seconds)
        {
            var frames = (int)Math.Ceiling(seconds / Engine.FrameTime - 1e-6);
            for (var i = 0; i < frames && !Engine.QuitRequested; i++)
            {
                WaitForRequests();
                Engine.Step();
            }
        }

        private static void WaitForRequests()
        {
            while (Object.FindObjectsOfType<AbstractRequest>().Any(r => r.Request != null && r.Request.State < BestHTTP.HTTPRequestStates.Finished))
            {
                Thread.Sleep(1);
            }
        }

        public static string RunCommand(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return "";
            }
            float F(int i) => float.Parse(parts[i], CultureInfo.InvariantCulture);
            bool Numbers(params int[] at) => at.All(i => float.TryParse(parts[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _));
            switch (parts[0])
            {
                case "wait" when parts.Length == 2 && Numbers(1):
                    Run(F(1));
                    return "";
                case "tap" when parts.Length == 3 && Numbers(1, 2):
                    var icon = MapParts.IconAt(F(1), F(2));
                    return After(icon != null ? icon.Press() : LeanTouch.SimulateTap(F(1), F(2)), "tap");
                case "drag" when parts.Length == 5 && Numbers(1, 2, 3, 4):
                    return After(LeanTouch.SimulateDrag(F(1), F(2), F(3), F(4)), "drag");
                case "click" when parts.Length >= 2:
                    var name = string.Join(" ", parts.Skip(1));
                    var tapped = Find(name);
                    return After(Press(name) || Engine.PressGuiButton(name) || tapped != null && ExecuteEvents.Tap(tapped), "click " + name);
                case "key" when parts.Length == 2 && Enum.TryParse<KeyCode>(parts[1], true, out var key):
                    Engine.PressKey(key);
                    return After(true, "key");
                case "hold" when parts.Length == 3 && Numbers(2):
                    var target = Find(parts[1]);
                    var held = target != null && ExecuteEvents.PointerDown(target);
                    Run(F(2));
                    ExecuteEvents.PointerUp(target);
                    return After(held, "hold " + parts[1]);
                case "pause":
                    Engine.ApplicationPause(true);
                    return "";
                case "resume":
                    Engine.ApplicationPause(false);
                    return "";
                case "show":
                    return Show();
                case "quit":
                    Application.Quit();
                    return "";
                default:
                    return "commands: wait SECONDS | tap X Z | drag X1 Z1 X2 Z2 | click NAME[#N] | key NAME | hold NAME SECONDS | pause | resume | show | quit";
            }
        }

        private static string After(bool done, string what)
        {
            Run(0.5f);
            return done ? "" : what + ": nothing to take it";
        }

        // The active button of that name (or path end), "NAME#2" the second of them.
        private static bool Press(string name)
        {
            var at = name.LastIndexOf('#');
            if (!(at > 0 && int.TryParse(name.Substring(at + 1), out var nth)))
            {
                nth = 1;
                at = name.Length;
            }
            name = name.Substring(0, at);
            var button = ActiveButtons().Where(b => Named(b.transform, name)).Skip(nth - 1).FirstOrDefault();
            return button != null && button.Press();
        }

        // The active UI object of that name (or path end), a copy of a prefab too (e.g. the dialog bubble "Dialog").
        private static GameObject Find(string name) =>
            Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.gameObject.activeInHierarchy && (Named(t, name) || t.name == name + "(Clone)"))?.gameObject;

        private static bool Named(Transform t, string name) => t.name == name || Path(t).EndsWith("/" + name);

        public static Button[] ActiveButtons() => Object.FindObjectsOfType<Button>().Where(b => b.isActiveAndEnabled && b.interactable).ToArray();

        private static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        // What the screen would show: scenes, the open panels with their texts and buttons, the map's houses and objects.
        public static string Show()
        {
            var text = new StringBuilder();
            var scenes = string.Join(" + ", Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject.scene.name).Distinct());
            text.AppendLine("scene: " + SceneManager.GetActiveScene().name + " (loaded: " + scenes + ")");
            var splash = SplashScreen.SplashScreen.Instance;
            if (splash != null)
            {
                text.AppendLine("splash: " + (splash.IsOpen ? "open" : "closed") + (splash.StopLoading ? ", loading stopped" : ""));
            }
            var requests = RequestsManager.Instance;
            if (requests != null)
            {
                var local = requests.LocalDataManager;
                text.AppendLine("account: " + (local.IsRegisteredUser() ? "auth id " + local.GetAuthId() + ", support id " + local.GetSupportId() : "not registered"));
            }
            if (Game.Player != null)
            {
                text.AppendLine($"player: coins {Game.Player.Coin}, crystals {Game.Player.Crystal}, elixir {Game.Player.Elixir}, wood {Game.Player.Wood}");
            }
            foreach (var panel in Object.FindObjectsOfType<PanelBase>())
            {
                text.AppendLine("panel " + panel.GetType().Name + " (" + panel.PanelState + ")" + Contents(panel.transform));
            }
            foreach (var owner in ActiveButtons().Select(b => Owner(b.transform)).Where(o => o != null && !(o is PanelBase)).Distinct())
            {
                text.AppendLine(owner.GetType().Name + Contents(owner.transform) + Strings(owner));
            }
            foreach (var level in Object.FindObjectsOfType<LevelController>().OrderBy(l => l.Id))
            {
                var p = level.transform.position;
                text.AppendLine($"house {level.Id}: {level.HouseModel?.Status}, level {level.HouseModel?.Level}{MapParts.House(level.HouseModel)}, tap {p.x} {p.z}");
            }
            foreach (var io in Object.FindObjectsOfType<InteractionObjectBaseController>())
            {
                var p = io.transform.position;
                var model = Game.MapManager?.GetInteractionObjectByAlias(io.Alias);
                text.AppendLine($"object {io.Alias}: {model?.Status}{MapParts.Object(model)}, tap {p.x} {p.z}{MapParts.Icon(io)}");
            }
            text.Append(LevelSceneBuilder.Describe());
            text.Append(MapParts.Status());
            text.Append(QuestsWiring.Status());
            text.Append(AppWiring.Show());
            return text.ToString();
        }

        private static MonoBehaviour Owner(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var owner = t.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().Assembly == typeof(Game).Assembly);
                if (owner != null)
                {
                    return owner;
                }
            }
            return null;
        }

        private static string Contents(Transform root)
        {
            var texts = root.GetComponentsInChildren<TMP_Text>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t));
            var buttons = root.GetComponentsInChildren<Button>().Where(b => b.isActiveAndEnabled && b.interactable).Select(b => Path(b.transform));
            return (texts.Any() ? "\n  texts: " + string.Join(" | ", texts) : "") + (buttons.Any() ? "\n  buttons: " + string.Join(", ", buttons) : "");
        }

        private static string Strings(MonoBehaviour owner) => string.Concat(owner.GetType()
            .GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
            .Where(f => f.FieldType == typeof(string) && !string.IsNullOrEmpty((string)f.GetValue(owner)))
            .Select(f => "\n  " + f.Name + ": " + f.GetValue(owner)));
    }
}
