// Stand-in for the Unity engine: Time, Debug, Input, Application, SystemInfo, Screen, QualitySettings.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;
        internal static float _deltaTime, _unscaledDeltaTime;
        internal static bool _inFixedStep;
        private static float _timeScale = 1f;

        public static float time => (float)_time;
        public static double timeAsDouble => _time;
        public static float deltaTime => _inFixedStep ? fixedDeltaTime : _deltaTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = Math.Max(0f, value);
        }

        internal static void Reset()
        {
            _time = 0;
            _deltaTime = _unscaledDeltaTime = 0f;
            _inFixedStep = false;
            _timeScale = 1f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        internal static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            var prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type + ": ";
            Console.Out.WriteLine(prefix + text);
            Application.Report(text, type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Home = 278
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Queued = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static bool GetKey(KeyCode key) => Down.Contains(key);
    }

    public enum SystemLanguage
    {
        English = 10
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Report(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

        public static string persistentDataPath => Runtime.PersistentDataPath;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static string identifier => "com.garrono.welvalin";
        internal static bool isQuitRequested { get; set; }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            isQuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "StandIn";
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int processorFrequency => 2000;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
