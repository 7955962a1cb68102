// Stand-in for the Unity engine: UnityEngine.Object (fake null, Instantiate, Destroy, Find).
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2
    }

    public enum PrimitiveType
    {
        Cube = 3
    }

    public class Object
    {
        private static int _nextId;
        private readonly int _id = --_nextId;
        private string _name = "";
        internal bool _destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value ?? "";
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => _id;

        internal static bool Alive(Object o) => !(o is null) && !o._destroyed;

        public static implicit operator bool(Object exists) => Alive(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xa = Alive(x), ya = Alive(y);
            if (!xa || !ya)
            {
                return !xa && !ya;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);

        public override int GetHashCode() => _id;

        public override string ToString() => _name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Runtime.Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Runtime.Clone(original, parent, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Runtime.Clone(original, null, position, rotation);

        public static void Destroy(Object obj) => Runtime.Destroy(obj, 0f);

        public static void Destroy(Object obj, float t) => Runtime.Destroy(obj, t);

        public static void DestroyImmediate(Object obj) => Runtime.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target) => Runtime.DontDestroyOnLoad(target);

        public static T FindObjectOfType<T>() where T : Object => (T)Runtime.FindObjects(typeof(T), false).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Runtime.FindObjects(typeof(T), false).Cast<T>().ToArray();
    }
}
