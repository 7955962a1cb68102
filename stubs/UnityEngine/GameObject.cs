// Stand-in for the Unity engine: GameObject (activation, components, tags, layers, find).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _asset;
        internal SceneData _scene;
        private Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Runtime.Register(this);
            foreach (var type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Scene scene => new Scene(_transform.root.gameObject._scene);

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed)
            {
                return;
            }
            var was = activeInHierarchy;
            _activeSelf = value;
            Runtime.ActiveChanged(this, was);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Runtime.AddComponent(this, componentType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => Components(type).FirstOrDefault();

        public T[] GetComponents<T>() => Components(typeof(T)).Cast<T>().ToArray();

        internal IEnumerable<Component> Components(Type type) => _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToList();

        public T GetComponentInChildren<T>() => InChildren(typeof(T), false).Cast<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(_transform, type, includeInactive, list);
            return list;
        }

        private static void Collect(Transform t, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !t._gameObject.activeInHierarchy)
            {
                return;
            }
            list.AddRange(t._gameObject.Components(type));
            foreach (var child in t._children.ToList())
            {
                Collect(child, type, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>() => InParents(typeof(T), false).Cast<T>().FirstOrDefault();

        internal IEnumerable<Component> InParents(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            for (var t = _transform; t != null; t = t._parent)
            {
                if (includeInactive || t._gameObject.activeInHierarchy)
                {
                    list.AddRange(t._gameObject.Components(type));
                }
            }
            return list;
        }

        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString(), typeof(MeshRenderer), typeof(BoxCollider));

        public static GameObject Find(string name)
        {
            var path = name.TrimStart('/');
            var parts = path.Split(new[] { '/' }, 2);
            foreach (var go in Runtime.LiveObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (name.StartsWith("/") && go._transform._parent != null))
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    return go;
                }
                var found = go._transform.Find(parts[1]);
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Runtime.LiveObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
    }
}
