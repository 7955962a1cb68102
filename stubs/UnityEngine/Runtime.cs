// Stand-in for the Unity engine: the object registry, lifecycle messages, Instantiate, Destroy and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    internal sealed class SceneData
    {
        public SceneData(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (Cache.TryGetValue((type, name), out var found))
            {
                return found;
            }
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
                if (found != null)
                {
                    break;
                }
            }
            return Cache[(type, name)] = found;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static bool Invoke(object target, string name, object arg, bool hasArg)
        {
            var method = Find(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            var ps = method.GetParameters();
            var args = ps.Length == 0 ? null : new[] { hasArg ? arg : ps[0].HasDefaultValue ? ps[0].DefaultValue : null };
            try
            {
                if (method.Invoke(target, args) is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static void Send(MonoBehaviour target, string name) => Invoke(target, name, null, false);

        internal static Action Delegate(MonoBehaviour target, string name)
        {
            var method = Find(target.GetType(), name);
            if (method == null)
            {
                return null;
            }
            if (method.ReturnType == typeof(void) && method.GetParameters().Length == 0)
            {
                return (Action)method.CreateDelegate(typeof(Action), target);
            }
            return () => Invoke(target, name, null, false);
        }

        internal static bool SendToAll(GameObject go, string name, object arg)
        {
            var any = false;
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && Object.Alive(mb) && mb._awoken && Object.Alive(go) && go.activeInHierarchy)
                {
                    any |= Invoke(mb, name, arg, true);
                }
            }
            return any;
        }
    }

    internal static class Runtime
    {
        internal const string DefaultLayers = "Default,TransparentFX,Ignore Raycast,,Water,UI,,";

        private static readonly List<GameObject> All = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> Starting = new List<MonoBehaviour>();
        private static readonly List<Object> Doomed = new List<Object>();
        private static readonly List<(Object, double)> DoomedLater = new List<(Object, double)>();
        private static readonly List<(string, LoadSceneMode, AsyncOperation)> Loads = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, int> Layers = new Dictionary<string, int>();

        private static SceneData _active;
        private static SceneData _dontDestroy;
        private static SceneData _target;
        private static List<GameObject> _deferred;
        private static int _suspended;
        private static int _assetMode;
        private static double _fixedAccumulator;

        internal static string DataFolder;
        internal static string PersistentDataPath;
        internal const float FrameTime = 0.0167f; // about 60 fps; like a device's frames, not an exact divisor of the game's delays

        static Runtime()
        {
            Reset();
        }

        internal static SceneData ActiveScene => _active;

        internal static void Reset()
        {
            foreach (var go in All.ToList())
            {
                if (Object.Alive(go) && go.transform._parent == null)
                {
                    Messages.Guard(() => DestroyNow(go));
                }
            }
            All.Clear();
            Behaviours.Clear();
            Starting.Clear();
            Doomed.Clear();
            DoomedLater.Clear();
            Loads.Clear();
            Builders.Clear();
            Assets.Clear();
            Coroutines.Clear();
            PhysicsWorld.Clear();
            Animator.ResetAll();
            ImmediateGui.Reset();
            Layers.Clear();
            var names = DefaultLayers.Split(',');
            for (var i = 0; i < names.Length; i++)
            {
                if (names[i].Length > 0)
                {
                    Layers[names[i]] = i;
                }
            }
            _active = new SceneData("");
            _dontDestroy = new SceneData("DontDestroyOnLoad");
            _target = null;
            _deferred = null;
            _suspended = 0;
            _assetMode = 0;
            _fixedAccumulator = 0;
            DataFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
            PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UnityStandIn", "persistent");
            Time.Reset();
            Facebook.Unity.FB.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            Input.Down.Clear();
            Input.Queued.Clear();
            Application.isQuitRequested = false;
            PlayerPrefs.Forget();
            Resources.Forget();
            Random.Reset();
            Social.Active = new SocialPlatforms.Local();
        }

        #region Registry

        internal static void Register(GameObject go)
        {
            All.Add(go);
            go._asset = _assetMode > 0;
            go._scene = go._asset ? null : _target ?? _active;
            if (_deferred != null && !go._asset)
            {
                _deferred.Add(go);
            }
        }

        internal static List<GameObject> LiveObjects() => All.Where(go => !go._destroyed && !go._asset).ToList();

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactiveAndAssets)
        {
            var result = new List<Object>();
            foreach (var go in All.ToArray())
            {
                if (go._destroyed || (!includeInactiveAndAssets && (go._asset || !go.activeInHierarchy)))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (var c in go._components)
                {
                    if (!c._destroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        internal static T Asset<T>(Func<T> build)
        {
            _assetMode++;
            try
            {
                return build();
            }
            finally
            {
                _assetMode--;
            }
        }

        internal static void MarkAsset(GameObject go)
        {
            foreach (var t in Tree(go.transform))
            {
                t.gameObject._asset = true;
                t.gameObject._scene = null;
            }
            if (go.transform._parent != null)
            {
                go.transform._parent._children.Remove(go.transform);
                go.transform._parent = null;
            }
        }

        internal static List<Transform> Tree(Transform root)
        {
            var list = new List<Transform> { root };
            for (var i = 0; i < list.Count; i++)
            {
                list.AddRange(list[i]._children);
            }
            return list;
        }

        internal static void SetScene(Transform root, SceneData scene)
        {
            foreach (var t in Tree(root))
            {
                t.gameObject._scene = scene;
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!Object.Alive(go) || go._asset)
            {
                return;
            }
            if (go.transform._parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SetScene(go.transform, _dontDestroy);
        }

        #endregion

        #region Lifecycle

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var r in new[] { req.m_Type0, req.m_Type1 })
                {
                    if (r != null && !r.IsAbstract && go.GetComponent(r) == null)
                    {
                        AddComponent(go, r);
                    }
                }
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            c._gameObject = go;
            go._components.Add(c);
            Track(c);
            if (c is Behaviour b && !go._asset && _suspended == 0 && go.activeInHierarchy)
            {
                if (_deferred != null)
                {
                    _deferred.Add(go);
                }
                else
                {
                    Wake(b);
                }
            }
            return c;
        }

        private static void Track(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb._update = Messages.Delegate(mb, "Update");
                mb._lateUpdate = Messages.Delegate(mb, "LateUpdate");
                mb._fixedUpdate = Messages.Delegate(mb, "FixedUpdate");
                mb._onGUI = Messages.Delegate(mb, "OnGUI");
                Behaviours.Add(mb);
            }
        }

        private static void Wake(Behaviour b)
        {
            if (!b._awoken)
            {
                b._awoken = true;
                b.EngineAwake();
            }
            if (Object.Alive(b) && b.enabled && !b._enabledCalled && b.gameObject.activeInHierarchy)
            {
                b._enabledCalled = true;
                b.EngineEnable();
            }
        }

        private static void ActivateObject(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (!Object.Alive(go) || !go.activeInHierarchy)
                {
                    return;
                }
                if (c is Behaviour b && Object.Alive(b))
                {
                    Wake(b);
                }
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (go._asset || _suspended > 0)
            {
                return;
            }
            var tree = Tree(go.transform).Select(t => t.gameObject).ToList();
            if (_deferred != null)
            {
                _deferred.AddRange(tree);
                return;
            }
            foreach (var g in tree)
            {
                if (Object.Alive(g) && g.activeInHierarchy)
                {
                    ActivateObject(g);
                }
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (!was && go.activeInHierarchy)
            {
                ActivateTree(go);
            }
            else if (was && !go.activeInHierarchy)
            {
                DeactivateTree(go);
            }
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (var t in Tree(go.transform))
            {
                foreach (var c in t.gameObject._components.ToArray())
                {
                    if (c is Behaviour b && b._enabledCalled && !b.gameObject.activeInHierarchy)
                    {
                        b._enabledCalled = false;
                        b.EngineDisable();
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var go = b._gameObject;
            if (!Object.Alive(b) || go == null || go._asset || _suspended > 0)
            {
                return;
            }
            if (b.enabled && b._awoken && !b._enabledCalled && go.activeInHierarchy)
            {
                if (_deferred != null)
                {
                    _deferred.Add(go);
                    return;
                }
                b._enabledCalled = true;
                b.EngineEnable();
            }
            else if (!b.enabled && b._enabledCalled)
            {
                b._enabledCalled = false;
                b.EngineDisable();
            }
        }

        internal static void PendingStart(MonoBehaviour mb) => Starting.Add(mb);

        private static void RunStarts()
        {
            while (Starting.Count > 0)
            {
                var list = Starting.ToArray();
                Starting.Clear();
                foreach (var mb in list)
                {
                    if (Object.Alive(mb) && !mb._started && mb._enabledCalled)
                    {
                        mb._started = true;
                        Messages.Send(mb, "Start");
                    }
                }
            }
        }

        private static void RunUpdates(Func<MonoBehaviour, Action> pick)
        {
            foreach (var mb in Behaviours.ToArray())
            {
                var action = pick(mb);
                if (action != null && mb._started && mb._enabledCalled && !mb._destroyed && !mb._gameObject._asset)
                {
                    Messages.Guard(action);
                }
            }
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (var mb in Behaviours.ToArray())
            {
                if (!mb._destroyed && mb._awoken && mb.gameObject.activeInHierarchy)
                {
                    Messages.Invoke(mb, message, arg, true);
                }
            }
        }

        #endregion

        #region Destroy

        internal static void Destroy(Object obj, float t)
        {
            if (!Object.Alive(obj))
            {
                return;
            }
            if (t > 0f)
            {
                DoomedLater.Add((obj, Time.timeAsDouble + t));
            }
            else if (!Doomed.Contains(obj))
            {
                Doomed.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            for (var i = DoomedLater.Count - 1; i >= 0; i--)
            {
                if (DoomedLater[i].Item2 <= Time.timeAsDouble + 1e-6)
                {
                    Doomed.Add(DoomedLater[i].Item1);
                    DoomedLater.RemoveAt(i);
                }
            }
            while (Doomed.Count > 0)
            {
                var list = Doomed.ToArray();
                Doomed.Clear();
                foreach (var o in list)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj))
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                {
                    var tree = Tree(go.transform).Select(t => t.gameObject).ToList();
                    if (go.activeInHierarchy)
                    {
                        go._activeSelf = false;
                        DeactivateTree(go);
                        go._activeSelf = true;
                    }
                    foreach (var g in tree)
                    {
                        foreach (var c in g._components.ToArray())
                        {
                            DestroyComponent(c);
                        }
                    }
                    foreach (var g in tree)
                    {
                        g._destroyed = true;
                        All.Remove(g);
                    }
                    go.transform._parent?._children.Remove(go.transform);
                    break;
                }
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is Behaviour b && b._enabledCalled)
                    {
                        b._enabledCalled = false;
                        b.EngineDisable();
                    }
                    DestroyComponent(c);
                    c._gameObject?._components.Remove(c);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Behaviours.Remove(mb);
            }
            if (c is Behaviour b && b._awoken)
            {
                Messages.Guard(b.EngineDestroy);
            }
            c._destroyed = true;
        }

        #endregion

        #region Instantiate

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = original is Material m ? new Material(m) : (Object)Activator.CreateInstance(original.GetType(), true);
                if (!(original is Material))
                {
                    CopyFields(original, copy, new Dictionary<object, Object>(ReferenceEqualityComparer.Instance), 0);
                }
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            _suspended++;
            try
            {
                root = CopyTree(source, map);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component src && !(src is Transform))
                    {
                        CopyFields(src, pair.Value, map, 0);
                    }
                }
                root.name = source.name + "(Clone)";
                if (parent != null)
                {
                    root.transform._parent = parent;
                    parent._children.Add(root.transform);
                    SetScene(root.transform, parent.gameObject._scene);
                }
                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                    root.transform.rotation = rotation.Value;
                }
                else if (parent == null)
                {
                    root.transform.position = source.transform.position;
                    root.transform.rotation = source.transform.rotation;
                }
            }
            finally
            {
                _suspended--;
            }
            if (root.activeInHierarchy && !root._asset)
            {
                ActivateTree(root);
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, Object> map)
        {
            var go = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.hideFlags = source.hideFlags;
            go._activeSelf = source._activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            CopyFields(source.transform, go.transform, map, 0);
            foreach (var c in source._components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabled = b.enabled;
                }
                Track(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform._children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform._parent = go.transform;
                go.transform._children.Add(childCopy.transform);
            }
            return go;
        }

        private static bool EngineBase(Type t) =>
            t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject);

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized)
            {
                return false;
            }
            var backing = f.Name.EndsWith("k__BackingField") && f.DeclaringType.Assembly == typeof(Object).Assembly;
            return (f.IsPublic || backing || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);
        }

        private static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return SerializableType(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition || t.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            return t.IsSerializable || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        private static void CopyFields(object src, object dst, Dictionary<object, Object> map, int depth)
        {
            for (var t = src.GetType(); !EngineBase(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                {
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                    }
                    return copy;
                }
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        copy.Add(CopyValue(item, map, depth));
                    }
                    return copy;
                }
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && type.Namespace == "UnityEngine"))
            {
                return value;
            }
            if (depth > 10)
            {
                return null;
            }
            object result;
            if (type.IsValueType)
            {
                result = value;
            }
            else
            {
                result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
            }
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        #endregion

        #region Scenes

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode, bool async)
        {
            if (!Builders.ContainsKey(name ?? ""))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = async ? new AsyncOperation() : null;
            if (async)
            {
                Loads.Add((name, mode, op));
            }
            else
            {
                Loads.Insert(Loads.Count(l => l.Item3 == null), (name, mode, null));
            }
            return op;
        }

        private static void ProcessLoads()
        {
            while (Loads.Count > 0 && Loads[0].Item3 == null)
            {
                var (name, mode, _) = Loads[0];
                Loads.RemoveAt(0);
                LoadNow(name, mode);
            }
            if (Loads.Count == 0)
            {
                return;
            }
            var (n, m, op) = Loads[0];
            if (op.progress < 0.9f)
            {
                op.progress = 0.9f;
            }
            else if (op.allowSceneActivation)
            {
                Loads.RemoveAt(0);
                LoadNow(n, m);
                op.Complete();
            }
        }

        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in LiveObjects())
                {
                    if (go.transform._parent == null && go._scene != _dontDestroy)
                    {
                        DestroyNow(go);
                    }
                }
            }
            var scene = new SceneData(name);
            if (mode == LoadSceneMode.Single)
            {
                _active = scene;
            }
            var previousTarget = _target;
            var previousDeferred = _deferred;
            _target = scene;
            _deferred = new List<GameObject>();
            List<GameObject> created;
            try
            {
                Builders[name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                created = _deferred;
                _target = previousTarget;
                _deferred = previousDeferred;
            }
            foreach (var go in created.Distinct().ToList())
            {
                if (Object.Alive(go) && !go._asset && go.activeInHierarchy)
                {
                    ActivateObject(go);
                }
            }
        }

        #endregion

        #region Frame

        internal static void Step()
        {
            var dt = FrameTime;
            Time.frameCount++;
            Time._unscaledDeltaTime = dt;
            Time._deltaTime = dt * Time.timeScale;
            Time._time += Time._deltaTime;
            Input.Down.Clear();
            Input.Down.UnionWith(Input.Queued);
            Input.Queued.Clear();

            ProcessLoads();
            RunStarts();

            _fixedAccumulator += Time._deltaTime;
            while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime - 1e-7)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time._inFixedStep = true;
                try
                {
                    RunUpdates(mb => mb._fixedUpdate);
                    PhysicsWorld.Simulate(Time.fixedDeltaTime);
                }
                finally
                {
                    Time._inFixedStep = false;
                }
            }

            RunUpdates(mb => mb._update);
            Coroutines.Run(false);
            Animator.Tick();
            RunUpdates(mb => mb._lateUpdate);
            ImmediateGui.Pass(() => RunUpdates(mb => mb._onGUI));
            ProcessDestroys();
            Coroutines.Run(true);
            ProcessDestroys();
        }

        #endregion
    }
}
