using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Welvalin.Shared.Utils;
using Object = UnityEngine.Object;

namespace Welvalin.Host
{
    // What an editor scene and its prefabs would hold: objects, serialized fields, blank placeholders for missing art.
    public static class Wiring
    {
        public const int MapLevelLayer = 8;
        public const int RaycastLayer = 9;
        public const string PanelController = "Panel";
        public const string SplashController = "Splash";
        public const float ClipLength = 0.25f;

        // Serialized fields the game's code expects to stay null (Type.field).
        public static readonly HashSet<string> KeepNull = new HashSet<string> { "Paddle._ball" };

        private static readonly Assembly GameAssembly = typeof(Welvalin.Shared.Scripts.Game).Assembly;

        public static void RegisterEngineTables()
        {
            Engine.SetLayer(MapLevelLayer, "MapLevel");
            Engine.SetLayer(RaycastLayer, "Raycast");
            Engine.RegisterClipEvent(SplashController, "Open", "OnOpen", ClipLength);
            Engine.RegisterClipEvent(SplashController, "Close", "OnClose", ClipLength);
            Engine.RegisterClipEvent(PanelController, "Open", "OnOpened", ClipLength);
            Engine.RegisterClipEvent(PanelController, "Close", "OnClosed", ClipLength);
        }

        // A scene's builder; the log says when the scene loads.
        public static void Scene(string name, Action build) => Engine.RegisterScene(name, () =>
        {
            Debug.Log("[Host] scene " + name);
            build();
        });

        // A GameObject; under a UI parent it gets a RectTransform, as UI objects have.
        public static GameObject Node(string name, Transform parent = null, Vector3? position = null, bool active = true)
        {
            var go = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                go.transform.position = position.Value;
            }
            go.SetActive(active);
            return go;
        }

        // A scene object with a game component, its fields set by `set`, then the rest filled with placeholders.
        public static T Make<T>(string name, Transform parent = null, Action<T> set = null) where T : Component =>
            Add(Node(name, parent), set);

        public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
        {
            var component = go.GetComponent<T>() ?? go.AddComponent<T>();
            set?.Invoke(component);
            Fill(component);
            return component;
        }

        // A MonoSingleton that lives on in DontDestroyOnLoad, as the ones the "Start" scene holds.
        public static T Persistent<T>(Action<T> set = null) where T : MonoSingleton<T> =>
            Make<T>(typeof(T).Name, null, c =>
            {
                Set(c, "_isDontDestroyOnLoad", true);
                set?.Invoke(c);
            });

        // A prefab (asset): no lifecycle, copied by Instantiate.
        public static T Template<T>(string name, Action<T> set = null) where T : Component =>
            Engine.Prefab(() => Make(name, null, set));

        public static Canvas Canvas(string name) => new GameObject(name, typeof(RectTransform)).AddComponent<Canvas>();

        public static Button Button(string name, Transform parent, bool active = true) => Node(name, parent, null, active).AddComponent<Button>();

        // A button whose onClick the editor wired to `click`.
        public static Button Button(string name, Transform parent, UnityAction click)
        {
            var button = Button(name, parent);
            UnityEventTools.AddPersistentListener(button.onClick, click);
            return button;
        }

        // The object's Animator, playing the clip-event table of that controller.
        public static Animator Clips(GameObject go, string controller)
        {
            var animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController(controller);
            return animator;
        }

        public static TextMeshProUGUI Text(string name, Transform parent, bool active = true) => Node(name, parent, null, active).AddComponent<TextMeshProUGUI>();

        public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        // An editor list whose element type the host cannot name: one element per key, made from that type.
        public static void Table<TKey>(object target, string field, IEnumerable<TKey> keys, Func<Type, TKey, object> make)
        {
            var info = FindField(target.GetType(), field);
            var type = info.FieldType.GetElementType();
            var items = keys.Select(k => make(type, k)).ToArray();
            var table = Array.CreateInstance(type, items.Length);
            Array.Copy(items, table, items.Length);
            info.SetValue(target, table);
        }

        // A serialized object of that type with these fields.
        public static object Data(Type type, params (string Field, object Value)[] fields)
        {
            var data = Activator.CreateInstance(type, true);
            foreach (var (field, value) in fields)
            {
                Set(data, field, value);
            }
            return data;
        }

        public static void Set(object target, string field, object value) => FindField(target.GetType(), field).SetValue(target, value);

        public static T Get<T>(object target, string field) => (T)FindField(target.GetType(), field).GetValue(target);

        private static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            throw new MissingFieldException(type.Name, name);
        }

        #region Placeholders

        public static void Fill(Component component, Transform owner = null) => FillFields(component, owner ?? component.transform, 0);

        private static void FillFields(object target, Transform owner, int depth)
        {
            for (var t = target.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || KeepNull.Contains(t.Name + "." + f.Name))
                    {
                        continue;
                    }
                    var value = f.GetValue(target);
                    if (value == null || value is Object o && !o)
                    {
                        value = f.IsDefined(typeof(FMODUnity.EventRefAttribute), false)
                            ? "event:/" + t.Name + "/" + f.Name.TrimStart('_')
                            : Placeholder(f.FieldType, f.Name.TrimStart('_'), owner, depth);
                        if (value != null)
                        {
                            f.SetValue(target, value);
                        }
                    }
                    else if (depth < 3 && IsSerializableData(f.FieldType))
                    {
                        FillFields(value, owner, depth + 1);
                        f.SetValue(target, value);
                    }
                }
            }
        }

        private static bool IsSerializableData(Type type) =>
            type.Assembly == GameAssembly && !type.IsEnum && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);

        private static object Placeholder(Type type, string name, Transform owner, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsAbstract || depth > 3)
            {
                return null;
            }
            if (type == typeof(GameObject))
            {
                return Node(name, owner);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return Blank(type, name, owner, depth);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = Engine.Prefab(() => ScriptableObject.CreateInstance(type));
                FillFields(asset, owner, depth + 1);
                return asset;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                try
                {
                    return Activator.CreateInstance(type, true);
                }
                catch (MissingMethodException)
                {
                    return null;
                }
            }
            if (IsSerializableData(type))
            {
                var data = Activator.CreateInstance(type, true);
                FillFields(data, owner, depth + 1);
                return data;
            }
            return null;
        }

        // A child holding a blank component of the field's type; a field named as a prefab gets an asset instead.
        private static Component Blank(Type type, string name, Transform owner, int depth)
        {
            Component Build(Transform parent)
            {
                var go = type == typeof(RectTransform) || owner is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
                if (parent != null)
                {
                    go.transform.SetParent(parent, false);
                }
                var component = type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
                FillFields(component, go.transform, depth + 1);
                return component;
            }

            return name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? Engine.Prefab(() => Build(null)) : Build(owner);
        }

        #endregion
    }
}
