// Stand-in for the Unity engine: IMGUI (OnGUI each frame; nothing is drawn, the labels and buttons of the last pass are kept and the host presses a button by its text) and AndroidJavaObject/Class (plain, logged).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
            fixedWidth = other.fixedWidth;
        }

        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public float fixedWidth { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
        public GUIStyleState active { get; } = new GUIStyleState();
        public GUIStyleState focused { get; } = new GUIStyleState();

        public static implicit operator GUIStyle(string str) => new GUIStyle();
    }

    public sealed class GUISkin
    {
        public GUIStyle verticalScrollbar { get; } = new GUIStyle();
        public GUIStyle verticalScrollbarThumb { get; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();

        public static bool Button(Rect position, string text, GUIStyle style) => ImmediateGui.Button(text);

        public static void Box(Rect position, string text)
        {
        }
    }

    internal static class ImmediateGui
    {
        internal static List<string> Drawn = new List<string>();
        internal static List<string> Last = new List<string>();
        internal static string Pressed;

        internal static bool Button(string text)
        {
            Drawn.Add("[" + text + "]");
            if (Pressed != text)
            {
                return false;
            }
            Pressed = null;
            return true;
        }

        internal static void Pass(Action onGui)
        {
            Drawn = new List<string>();
            onGui();
            Last = Drawn;
            Pressed = null;
        }

        internal static void Reset()
        {
            Drawn = new List<string>();
            Last = new List<string>();
            Pressed = null;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static GUILayoutOption Height(float height) => new GUILayoutOption();

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => ImmediateGui.Button(text);

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => ImmediateGui.Drawn.Add(text);

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }
    }

    public class AndroidJavaObject
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        public void Call(string methodName, params object[] args) => Debug.Log("AndroidJavaObject " + _className + "." + methodName + "(" + string.Join(", ", args) + ")");

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : default;
        }

        public T GetStatic<T>(string fieldName) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(_className + "." + fieldName) : typeof(T) == typeof(string) ? (T)(object)(_className + "." + fieldName) : default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
