// Stand-in for the Unity engine: 3D physics (colliders, rigidbodies, contacts and their messages, casts, layers).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8
    }

    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static int NameToLayer(string layerName) => Runtime.Layers.TryGetValue(layerName ?? "", out var l) ? l : -1;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => (Rigidbody)gameObject.InParents(typeof(Rigidbody), true).FirstOrDefault();

        public Bounds bounds
        {
            get
            {
                var s = Shape;
                return new Bounds(s.C, s.Extents * 2f);
            }
        }

        internal virtual Shape Shape => default;

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        internal static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape Shape
        {
            get
            {
                var t = transform;
                var h = Vector3.Scale(Abs(t.lossyScale), size) * 0.5f;
                var r = t.rotation;
                var e = Abs(r * new Vector3(h.x, 0f, 0f)) + Abs(r * new Vector3(0f, h.y, 0f)) + Abs(r * new Vector3(0f, 0f, h.z));
                return Shape.Box(t.position + r * Vector3.Scale(t.lossyScale, center), e);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape Shape
        {
            get
            {
                var t = transform;
                return Shape.Sphere(t.position + t.rotation * Vector3.Scale(t.lossyScale, center), radius * MaxAbs(t.lossyScale));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public RigidbodyConstraints constraints { get; set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider == null ? null : rigidbody != null ? rigidbody.transform : collider.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static void IgnoreCollision(Collider collider1, Collider collider2) => PhysicsWorld.Ignore(collider1, collider2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            First(PhysicsWorld.Cast(ray.origin, ray.direction, 0, 0f, Vector3.zero, maxDistance, layerMask), out hitInfo);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            First(PhysicsWorld.Cast(origin, direction, 1, radius, Vector3.zero, maxDistance, DefaultRaycastLayers), out hitInfo);

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo) =>
            First(BoxCastAll(center, halfExtents, direction, Quaternion.identity, Mathf.Infinity, DefaultRaycastLayers), out hitInfo);

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
        {
            var e = Collider.Abs(orientation * new Vector3(halfExtents.x, 0f, 0f)) + Collider.Abs(orientation * new Vector3(0f, halfExtents.y, 0f))
                + Collider.Abs(orientation * new Vector3(0f, 0f, halfExtents.z));
            return PhysicsWorld.Cast(center, direction, 2, 0f, e, maxDistance, layerMask).ToArray();
        }

        private static bool First(IEnumerable<RaycastHit> hits, out RaycastHit hit)
        {
            var list = hits as IList<RaycastHit> ?? hits.ToList();
            hit = list.Count > 0 ? list[0] : default;
            return list.Count > 0;
        }
    }
}
