// Stand-in for the Unity engine: the host-facing side (configuration, scene builders, prefabs, clip events, layers, the frame loop, keys, IMGUI buttons).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        public static float FrameTime => Runtime.FrameTime;

        public static bool QuitRequested => Application.isQuitRequested;

        public static void Configure(string dataFolder, string persistentDataPath)
        {
            if (dataFolder != null)
            {
                Runtime.DataFolder = dataFolder;
                Resources.Forget();
            }
            if (persistentDataPath != null)
            {
                Runtime.PersistentDataPath = persistentDataPath;
                PlayerPrefs.Forget();
            }
        }

        public static void RegisterScene(string name, Action builder) => Runtime.Builders[name] = builder;

        public static T Prefab<T>(Func<T> build) where T : Object => Runtime.Asset(build);

        public static void RegisterPrefab(string path, GameObject prefab)
        {
            Runtime.MarkAsset(prefab);
            Runtime.Assets[path] = prefab;
        }

        public static void RegisterAsset(string path, Object asset) => Runtime.Assets[path] = asset;

        public static void RegisterClipEvent(string controller, string triggerOrState, string method, float delay)
        {
            if (!Animator.ClipEvents.TryGetValue(controller, out var table))
            {
                Animator.ClipEvents[controller] = table = new Dictionary<string, List<(string, float)>>();
            }
            if (!table.TryGetValue(triggerOrState, out var events))
            {
                table[triggerOrState] = events = new List<(string, float)>();
            }
            events.Add((method, delay));
        }

        public static void RegisterClip(string controller, string triggerBoolOrState, string clipName, float length)
        {
            if (!Animator.Clips.TryGetValue(controller, out var clips))
            {
                Animator.Clips[controller] = clips = new Dictionary<string, AnimationClip>();
            }
            clips[triggerBoolOrState] = clips.Values.FirstOrDefault(c => c.name == clipName && c.length == length) ?? new AnimationClip { name = clipName, length = length };
        }

        public static void SetLayer(int layer, string name)
        {
            foreach (var pair in new Dictionary<string, int>(Runtime.Layers))
            {
                if (pair.Value == layer)
                {
                    Runtime.Layers.Remove(pair.Key);
                }
            }
            Runtime.Layers[name] = layer;
        }

        public static void LoadScene(string name) => Runtime.LoadNow(name, LoadSceneMode.Single);

        public static void Step() => Runtime.Step();

        public static void RunSeconds(float seconds)
        {
            for (var i = 0; i < Math.Ceiling(seconds / FrameTime - 1e-6) && !QuitRequested; i++)
            {
                Runtime.Step();
            }
        }

        public static void ApplicationPause(bool paused) => Runtime.Broadcast("OnApplicationPause", paused);

        public static void PressKey(KeyCode key) => Input.Queued.Add(key);

        public static IReadOnlyList<string> GuiTexts => ImmediateGui.Last;

        public static bool PressGuiButton(string text)
        {
            ImmediateGui.Pressed = ImmediateGui.Last.Contains("[" + text + "]") ? text : null;
            return ImmediateGui.Pressed != null;
        }

        public static void Reset() => Runtime.Reset();
    }
}
