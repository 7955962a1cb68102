// Stand-in for the Unity engine: the physics step (sub-stepped bodies, bouncy frictionless contacts, collision and trigger messages) and casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal struct Shape
    {
        public int Kind;
        public Vector3 C;
        public Vector3 H;
        public float R;

        public static Shape Box(Vector3 c, Vector3 h) => new Shape { Kind = 0, C = c, H = h };

        public static Shape Sphere(Vector3 c, float r) => new Shape { Kind = 1, C = c, R = r };

        public Vector3 Extents => Kind == 0 ? H : new Vector3(R, R, R);

        public float Thickness => Kind == 0 ? Math.Min(H.x, Math.Min(H.y, H.z)) : R;
    }

    internal static class PhysicsWorld
    {
        private const float Skin = 0.001f;
        private const float ContactOffset = 0.01f;
        private static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

        private static readonly HashSet<(Collider, Collider)> Ignored = new HashSet<(Collider, Collider)>();
        private static Dictionary<(Collider, Collider), Vector3?> _previous = new Dictionary<(Collider, Collider), Vector3?>();

        internal static void Clear()
        {
            Ignored.Clear();
            _previous = new Dictionary<(Collider, Collider), Vector3?>();
        }

        private static (Collider, Collider) Pair(Collider a, Collider b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        internal static void Ignore(Collider a, Collider b) => Ignored.Add(Pair(a, b));

        private static bool IsIgnored(Collider a, Collider b) => Ignored.Contains(Pair(a, b));

        private static List<Collider> LiveColliders() =>
            Runtime.FindObjects(typeof(Collider), false).Cast<Collider>().Where(c => c.enabled).ToList();

        private static bool Dynamic(Rigidbody rb) => rb != null && !rb.isKinematic;

        internal static void Simulate(float dt)
        {
            var colliders = LiveColliders();
            var bodyOf = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var fixedShapes = colliders.Where(c => !Dynamic(bodyOf[c])).ToDictionary(c => c, c => c.Shape);
            var touching = new Dictionary<(Collider, Collider), Vector3?>();
            foreach (var body in bodyOf.Values.Where(Dynamic).Distinct().ToList())
            {
                if (!Object.Alive(body))
                {
                    continue;
                }
                if (body.useGravity)
                {
                    body.velocity += Gravity * dt;
                }
                body.velocity = Constrain(body, body.velocity);
                var own = colliders.Where(c => bodyOf[c] == body && !c.isTrigger).ToList();
                var size = own.Count == 0 ? 1f : Math.Max(0.01f, own.Min(c => c.Shape.Thickness));
                var steps = (int)Math.Min(1000, Math.Max(1, Math.Ceiling(body.velocity.magnitude * dt / (0.5f * size))));
                for (var i = 0; i < steps && Object.Alive(body); i++)
                {
                    body.transform.position += Constrain(body, body.velocity * (dt / steps));
                    foreach (var c in own)
                    {
                        foreach (var o in colliders)
                        {
                            var ob = bodyOf[o];
                            if (o.isTrigger || ob == body || !Object.Alive(o) || !Object.Alive(c) || IsIgnored(c, o)
                                || !Overlap(c.Shape, fixedShapes.TryGetValue(o, out var os) ? os : o.Shape, 0f, out var n, out var depth, out var point) || depth <= 0f)
                            {
                                continue;
                            }
                            if (Dynamic(ob))
                            {
                                body.transform.position += Constrain(body, n * (depth * 0.5f + Skin));
                                ob.transform.position -= Constrain(ob, n * (depth * 0.5f + Skin));
                                var approach = Vector3.Dot(body.velocity - ob.velocity, n);
                                if (approach < 0f)
                                {
                                    var total = body.mass + ob.mass;
                                    body.velocity = Constrain(body, body.velocity - n * (2f * ob.mass / total * approach));
                                    ob.velocity = Constrain(ob, ob.velocity + n * (2f * body.mass / total * approach));
                                }
                            }
                            else
                            {
                                body.transform.position += Constrain(body, n * (depth + Skin));
                                if (Vector3.Dot(body.velocity, n) < 0f)
                                {
                                    body.velocity = Constrain(body, Vector3.Reflect(body.velocity, n));
                                }
                            }
                            touching[Pair(c, o)] = point;
                        }
                    }
                }
            }

            var current = new Dictionary<(Collider, Collider), Vector3?>();
            var shapes = colliders.Where(Object.Alive).ToDictionary(c => c, c => c.Shape);
            var withBody = colliders.Where(c => bodyOf[c] != null).ToList();
            foreach (var c in withBody)
            {
                foreach (var o in colliders)
                {
                    if (ReferenceEquals(o, c) || ReferenceEquals(bodyOf[o], bodyOf[c]) || !shapes.ContainsKey(o) || !shapes.ContainsKey(c) || IsIgnored(c, o))
                    {
                        continue;
                    }
                    var key = Pair(c, o);
                    var trigger = c.isTrigger || o.isTrigger;
                    if (current.ContainsKey(key) || (!trigger && !Dynamic(bodyOf[c]) && !Dynamic(bodyOf[o])))
                    {
                        continue;
                    }
                    if (!trigger && touching.TryGetValue(key, out var hit))
                    {
                        current[key] = hit;
                    }
                    else if (Overlap(shapes[key.Item1], shapes[key.Item2], trigger ? 0f : ContactOffset, out _, out _, out var point))
                    {
                        current[key] = trigger ? (Vector3?)null : point;
                    }
                }
            }

            var previous = _previous;
            _previous = current;
            foreach (var pair in current)
            {
                Notify(pair.Key, pair.Value, previous.ContainsKey(pair.Key) ? "Stay" : "Enter");
            }
            foreach (var pair in previous)
            {
                if (!current.ContainsKey(pair.Key) && Object.Alive(pair.Key.Item1) && Object.Alive(pair.Key.Item2))
                {
                    Notify(pair.Key, pair.Value, "Exit");
                }
            }
        }

        private static Vector3 Constrain(Rigidbody rb, Vector3 v)
        {
            var c = rb.constraints;
            return new Vector3((c & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : v.x,
                (c & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : v.y,
                (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : v.z);
        }

        private static void Notify((Collider, Collider) pair, Vector3? point, string phase)
        {
            var (a, b) = pair;
            if (point == null)
            {
                Deliver(a, "OnTrigger" + phase, b);
                Deliver(b, "OnTrigger" + phase, a);
                return;
            }
            Deliver(a, "OnCollision" + phase, MakeCollision(b, point.Value));
            Deliver(b, "OnCollision" + phase, MakeCollision(a, point.Value));
        }

        private static Collision MakeCollision(Collider other, Vector3 point) =>
            new Collision
            {
                collider = other,
                rigidbody = Object.Alive(other) ? other.attachedRigidbody : null,
                contacts = new[] { new ContactPoint { point = point } }
            };

        private static void Deliver(Collider target, string message, object arg)
        {
            if (!Object.Alive(target))
            {
                return;
            }
            var go = target.gameObject;
            Messages.SendToAll(go, message, arg);
            var rb = target.attachedRigidbody;
            if (rb != null && rb.gameObject != go)
            {
                Messages.SendToAll(rb.gameObject, message, arg);
            }
        }

        private static Vector3 ClosestInBox(Shape box, Vector3 p) => Vector3.Min(Vector3.Max(p, box.C - box.H), box.C + box.H);

        internal static bool Overlap(Shape s, Shape o, float margin, out Vector3 normal, out float depth, out Vector3 point)
        {
            normal = Vector3.up;
            depth = 0f;
            point = s.C;
            if (s.Kind == 0 && o.Kind != 0)
            {
                var hit = Overlap(o, s, margin, out normal, out depth, out point);
                normal = -normal;
                return hit;
            }
            if (s.Kind == 0)
            {
                var d = s.C - o.C;
                var overlap = s.H + o.H - Collider.Abs(d);
                if (overlap.x < -margin || overlap.y < -margin || overlap.z < -margin)
                {
                    return false;
                }
                var axis = overlap.x <= overlap.y && overlap.x <= overlap.z ? 0 : overlap.y <= overlap.z ? 1 : 2;
                normal = Vector3.zero;
                normal[axis] = d[axis] >= 0f ? 1f : -1f;
                depth = overlap[axis];
                point = (Vector3.Max(s.C - s.H, o.C - o.H) + Vector3.Min(s.C + s.H, o.C + o.H)) * 0.5f;
                return true;
            }
            var p = s.C;
            if (o.Kind == 0)
            {
                var q = ClosestInBox(o, p);
                var d = p - q;
                var dist = d.magnitude;
                if (dist > 1e-6f)
                {
                    if (dist > s.R + margin)
                    {
                        return false;
                    }
                    normal = d / dist;
                    depth = s.R - dist;
                    point = q;
                    return true;
                }
                var inside = o.H - Collider.Abs(p - o.C);
                var axis = inside.x <= inside.y && inside.x <= inside.z ? 0 : inside.y <= inside.z ? 1 : 2;
                normal = Vector3.zero;
                normal[axis] = p[axis] >= o.C[axis] ? 1f : -1f;
                depth = s.R + inside[axis];
                point = p;
                point[axis] = o.C[axis] + normal[axis] * o.H[axis];
                return true;
            }
            var dd = p - o.C;
            var dl = dd.magnitude;
            if (dl > s.R + o.R + margin)
            {
                return false;
            }
            normal = dl > 1e-6f ? dd / dl : Vector3.up;
            depth = s.R + o.R - dl;
            point = o.C + normal * o.R;
            return true;
        }

        internal static IEnumerable<RaycastHit> Cast(Vector3 origin, Vector3 direction, int kind, float radius, Vector3 halfExtents,
            float maxDistance, int layerMask)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit>();
            if (dir == Vector3.zero)
            {
                return hits;
            }
            foreach (var c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                var s = c.Shape;
                if (kind == 1)
                {
                    s = s.Kind == 0 ? Shape.Box(s.C, s.H + new Vector3(radius, radius, radius)) : Shape.Sphere(s.C, s.R + radius);
                }
                else if (kind == 2)
                {
                    s = s.Kind == 1 ? Shape.Sphere(s.C, s.R + halfExtents.magnitude) : Shape.Box(s.C, s.Extents + halfExtents);
                }
                if (!RayShape(origin, dir, s, out var t, out var n) || t > maxDistance)
                {
                    continue;
                }
                var at = origin + dir * t;
                var point = kind == 0 ? at : kind == 1 ? at - n * radius : at - Vector3.Scale(n, halfExtents);
                hits.Add(new RaycastHit { point = point, normal = n, distance = t, collider = c });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        private static bool RayShape(Vector3 o, Vector3 d, Shape s, out float t, out Vector3 n) =>
            s.Kind == 0 ? RayBox(o, d, s.C, s.H, out t, out n) : RaySphere(o, d, s.C, s.R, out t, out n);

        private static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 n)
        {
            t = 0f;
            n = Vector3.up;
            var m = o - c;
            if (m.magnitude < r - 1e-4f)
            {
                return false;
            }
            var b = Vector3.Dot(m, d);
            var cc = Vector3.Dot(m, m) - r * r;
            if (cc > 0f && b > 0f)
            {
                return false;
            }
            var disc = b * b - cc;
            if (disc < 0f)
            {
                return false;
            }
            t = Math.Max(0f, -b - (float)Math.Sqrt(disc));
            n = (o + d * t - c).normalized;
            return true;
        }

        private static bool RayBox(Vector3 o, Vector3 d, Vector3 c, Vector3 h, out float t, out Vector3 n)
        {
            t = 0f;
            n = Vector3.up;
            var rel = Collider.Abs(o - c);
            if (rel.x < h.x - 1e-4f && rel.y < h.y - 1e-4f && rel.z < h.z - 1e-4f)
            {
                return false;
            }
            var tmin = float.MinValue;
            var tmax = float.MaxValue;
            var axis = -1;
            for (var i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < c[i] - h[i] - 1e-4f || o[i] > c[i] + h[i] + 1e-4f)
                    {
                        return false;
                    }
                    continue;
                }
                var t1 = (c[i] - h[i] - o[i]) / d[i];
                var t2 = (c[i] + h[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    axis = i;
                }
                tmax = Math.Min(tmax, t2);
            }
            if (axis < 0 || tmin > tmax || tmax < 0f || tmin < -1e-3f)
            {
                return false;
            }
            t = Math.Max(0f, tmin);
            n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            return true;
        }
    }
}
