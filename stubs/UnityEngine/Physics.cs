// Stand-in for the Unity engine: colliders, rigidbodies, contact messages, overlap queries and layer names.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        static int nextLayer = 8;

        // Built-in names keep Unity's numbers; any other name gets the next free number from 8 up (-1 past 31).
        public static int NameToLayer(string layerName)
        {
            if (layerName == null) return -1;
            lock (layers)
            {
                int layer;
                if (layers.TryGetValue(layerName, out layer)) return layer;
                if (nextLayer > 31) return -1;
                layers[layerName] = nextLayer;
                return nextLayer++;
            }
        }
    }

    public struct ContactPoint
    {
        readonly Vector3 _point, _normal;
        internal ContactPoint(Vector3 point, Vector3 normal) { _point = point; _normal = normal; }
        public Vector3 point { get { return _point; } }
        // Points from the other collider toward the object that receives the Collision.
        public Vector3 normal { get { return _normal; } }
    }

    public class Collision
    {
        readonly Collider other;
        readonly ContactPoint[] points;
        internal Collision(Collider other, ContactPoint[] points) { this.other = other; this.points = points; }
        public Collider collider { get { return other; } }
        public GameObject gameObject { get { return other.gameObject; } }
        public Transform transform { get { Rigidbody rb = other.attachedRigidbody; return rb != null ? rb.transform : other.transform; } }
        public ContactPoint[] contacts { get { return points; } }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }

        // Mass 1, no rotation: an impulse changes the velocity by the force, wherever it is applied.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            if (mode == ForceMode.Impulse) velocity = velocity + force;
            else velocity = velocity + force * Time.fixedDeltaTime;
        }
    }

    public class Collider : Component
    {
        bool on = true;
        // Collider is a Component, not a Behaviour, but has its own switch: a disabled collider takes no part in physics.
        public bool enabled { get { return on; } set { on = value; } }
        public bool isTrigger { get; set; }

        // The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal virtual Physics.Shape GetShape() { return Physics.Shape.Of(this, false, Vector3.zero, Vector3.zero, 0f); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Physics.Shape GetShape() { return Physics.Shape.Of(this, false, center, Vector3.zero, radius); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Physics.Shape GetShape() { return Physics.Shape.Of(this, true, center, size, 0f); }
    }

    public class Physics
    {
        // A collider in world space: a sphere (c, r) or an oriented box (c, axes ax/ay/az, half sizes h).
        internal struct Shape
        {
            public bool box;
            public Vector3 c, ax, ay, az, h;
            public float r;

            public static Shape Of(Component comp, bool box, Vector3 center, Vector3 size, float radius)
            {
                Transform t = comp.transform;
                Vector3 s = t.lossyScale;
                Shape sh = new Shape();
                sh.box = box; sh.ax = t.right; sh.ay = t.up; sh.az = t.forward;
                sh.c = t.position + sh.ax * (center.x * s.x) + sh.ay * (center.y * s.y) + sh.az * (center.z * s.z);
                sh.h = new Vector3(Abs(size.x * s.x) * 0.5f, Abs(size.y * s.y) * 0.5f, Abs(size.z * s.z) * 0.5f);
                sh.r = Abs(radius) * System.Math.Max(Abs(s.x), System.Math.Max(Abs(s.y), Abs(s.z)));
                return sh;
            }

            public Vector3 ToLocal(Vector3 p) { Vector3 d = p - c; return new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az)); }
            public Vector3 ToWorld(Vector3 l) { return c + ax * l.x + ay * l.y + az * l.z; }
            public Vector3 Axis(int i) { return i == 0 ? ax : i == 1 ? ay : az; }
            public float Half(int i) { return i == 0 ? h.x : i == 1 ? h.y : h.z; }

            // Closest point of the box (or the sphere's centre) to p.
            public Vector3 Closest(Vector3 p)
            {
                if (!box) return c;
                Vector3 l = ToLocal(p);
                return ToWorld(new Vector3(Clamp(l.x, h.x), Clamp(l.y, h.y), Clamp(l.z, h.z)));
            }

            // Distance from p to the shape (0 inside).
            public float Distance(Vector3 p)
            {
                if (!box) return System.Math.Max(0f, (p - c).magnitude - r);
                return (p - Closest(p)).magnitude;
            }
        }

        static float Abs(float f) { return System.Math.Abs(f); }
        static float Clamp(float v, float h) { return v < -h ? -h : v > h ? h : v; }
        static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

        // Overlap test; normal points from b toward a, point lies between the two surfaces.
        internal static bool Overlap(Shape a, Shape b, out Vector3 normal, out Vector3 point)
        {
            if (!a.box && !b.box)
            {
                Vector3 d = a.c - b.c;
                float dist = d.magnitude;
                normal = dist > 1e-6f ? d / dist : Vector3.up;
                point = (a.c - normal * a.r + b.c + normal * b.r) * 0.5f;
                return dist < a.r + b.r;
            }
            if (!a.box) return SphereBox(a, b, out normal, out point);
            if (!b.box)
            {
                bool hit = SphereBox(b, a, out normal, out point);
                normal = -normal;
                return hit;
            }
            return BoxBox(a, b, out normal, out point);
        }

        // Sphere s against box b; normal from the box toward the sphere.
        static bool SphereBox(Shape s, Shape b, out Vector3 normal, out Vector3 point)
        {
            Vector3 l = b.ToLocal(s.c);
            Vector3 q = new Vector3(Clamp(l.x, b.h.x), Clamp(l.y, b.h.y), Clamp(l.z, b.h.z));
            Vector3 d = l - q;
            float dist = d.magnitude;
            if (dist > 1e-6f)
            {
                normal = b.ax * (d.x / dist) + b.ay * (d.y / dist) + b.az * (d.z / dist);
                point = b.ToWorld(q);
                return dist < s.r;
            }
            // Centre inside the box: push out through the nearest face.
            int best = 0; float depth = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float li = i == 0 ? l.x : i == 1 ? l.y : l.z;
                float di = b.Half(i) - Abs(li);
                if (di < depth) { depth = di; best = i; }
            }
            float sign = (best == 0 ? l.x : best == 1 ? l.y : l.z) < 0 ? -1f : 1f;
            normal = b.Axis(best) * sign;
            point = s.c + normal * depth;
            return true;
        }

        // Separating-axis test of two oriented boxes; the normal is the axis of least penetration.
        static bool BoxBox(Shape a, Shape b, out Vector3 normal, out Vector3 point)
        {
            normal = Vector3.up;
            point = (a.Closest(b.c) + b.Closest(a.c)) * 0.5f;
            Vector3 between = a.c - b.c;
            float least = float.MaxValue;
            for (int k = 0; k < 15; k++)
            {
                Vector3 axis = k < 3 ? a.Axis(k) : k < 6 ? b.Axis(k - 3) : Cross(a.Axis((k - 6) / 3), b.Axis((k - 6) % 3));
                float len = axis.magnitude;
                if (len < 1e-5f) continue;
                axis = axis / len;
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++)
                {
                    ra += a.Half(i) * Abs(Vector3.Dot(a.Axis(i), axis));
                    rb += b.Half(i) * Abs(Vector3.Dot(b.Axis(i), axis));
                }
                float proj = Vector3.Dot(between, axis);
                float overlap = ra + rb - Abs(proj);
                if (overlap <= 0) return false;
                if (overlap < least - 1e-5f) { least = overlap; normal = proj < 0 ? -axis : axis; }
            }
            return true;
        }

        // Distance from the segment p0-p1 to a shape: the point-to-shape distance is convex along the segment.
        static float SegmentDistance(Shape s, Vector3 p0, Vector3 p1)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 60 && hi - lo > 1e-6f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (s.Distance(p0 + (p1 - p0) * m1) <= s.Distance(p0 + (p1 - p0) * m2)) hi = m2; else lo = m1;
            }
            float t = (lo + hi) * 0.5f;
            return System.Math.Min(s.Distance(p0 + (p1 - p0) * t), System.Math.Min(s.Distance(p0), s.Distance(p1)));
        }

        static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c != null && c.enabled) list.Add(c);
            return list;
        }

        // Any enabled collider (triggers included) on a layer in the mask that the capsule overlaps.
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layermask)
        {
            foreach (Collider c in LiveColliders())
            {
                int layer = c.gameObject.layer;
                if (layer < 0 || layer > 31 || (layermask & (1 << layer)) == 0) continue;
                if (SegmentDistance(c.GetShape(), start, end) < radius) return true;
            }
            return false;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            return CheckCapsule(position, position, radius, layerMask);
        }

        // --- The simulation step ---

        sealed class Pair
        {
            public Collider a, b;
            public bool trigger;
            public Vector3 normal, point;
            public long Key { get { long i = a.GetInstanceID(), j = b.GetInstanceID(); return i < j ? (i << 32) | j : (j << 32) | i; } }
        }

        static List<Pair> touching = new List<Pair>();

        // 0: no contact possible, 1: trigger pair (one side has a Rigidbody), 2: collision pair (one side is a moving body).
        static int Kind(Collider a, Collider b, Rigidbody ra, Rigidbody rb)
        {
            if (ra == null && rb == null) return 0;
            if (ra != null && ReferenceEquals(ra, rb)) return 0;
            if (a.isTrigger || b.isTrigger) return 1;
            bool movingA = ra != null && !ra.isKinematic, movingB = rb != null && !rb.isKinematic;
            return movingA || movingB ? 2 : 0;
        }

        static bool Alive(Collider c)
        {
            return c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy;
        }

        // Sends to the collider's object, and to its body's object when that is another one.
        static void Send(Collider self, string message, object arg)
        {
            if (self == null || self.gameObject == null) return;
            GameObject go = self.gameObject;
            go.SendEngineMessage(message, arg);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != null && !ReferenceEquals(rb.gameObject, go)) rb.gameObject.SendEngineMessage(message, arg);
        }

        static void Notify(Pair p, string phase, bool withContacts)
        {
            if (p.a == null || p.b == null) return;
            if (p.trigger)
            {
                Send(p.a, "OnTrigger" + phase, p.b);
                if (p.a != null && p.b != null) Send(p.b, "OnTrigger" + phase, p.a);
                return;
            }
            ContactPoint[] ca = withContacts ? new[] { new ContactPoint(p.point, p.normal) } : new ContactPoint[0];
            ContactPoint[] cb = withContacts ? new[] { new ContactPoint(p.point, -p.normal) } : new ContactPoint[0];
            Send(p.a, "OnCollision" + phase, new Collision(p.b, ca));
            if (p.a != null && p.b != null) Send(p.b, "OnCollision" + phase, new Collision(p.a, cb));
        }

        // Called by the frame loop after FixedUpdate: moves the bodies, then reports contacts that began, go on or ended.
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                if (body != null && !body.isKinematic && Vector3.Dot(body.velocity, body.velocity) > 0f)
                    body.transform.position = body.transform.position + body.velocity * dt;

            List<Collider> all = LiveColliders();
            int n = all.Count;
            Rigidbody[] bodies = new Rigidbody[n];
            Shape[] shapes = new Shape[n];
            for (int i = 0; i < n; i++) { bodies[i] = all[i].attachedRigidbody; shapes[i] = all[i].GetShape(); }

            List<Pair> now = new List<Pair>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    int kind = Kind(all[i], all[j], bodies[i], bodies[j]);
                    if (kind == 0) continue;
                    Vector3 normal, point;
                    if (!Overlap(shapes[i], shapes[j], out normal, out point)) continue;
                    now.Add(new Pair { a = all[i], b = all[j], trigger = kind == 1, normal = normal, point = point });
                }

            HashSet<long> before = new HashSet<long>(), after = new HashSet<long>();
            foreach (Pair p in touching) before.Add(p.Key);
            foreach (Pair p in now) after.Add(p.Key);
            List<Pair> old = touching;
            touching = now;

            foreach (Pair p in now)
            {
                if (!before.Contains(p.Key)) Notify(p, "Enter", true);
                else if (!p.trigger) Notify(p, "Stay", true);
            }
            // Pairs whose colliders simply moved apart end with Exit; a destroyed or disabled collider, or a lost
            // Rigidbody, ends them silently, as Unity does for triggers.
            foreach (Pair p in old)
            {
                if (after.Contains(p.Key) || !Alive(p.a) || !Alive(p.b)) continue;
                if (Kind(p.a, p.b, p.a.attachedRigidbody, p.b.attachedRigidbody) != (p.trigger ? 1 : 2)) continue;
                Notify(p, "Exit", false);
            }
        }
    }
}
