// Plain stand-in for Unity's physics (colliders, rigidbodies, raycasts, triggers), written for
// this project; not Unity's code. Colliders are boxes (a capsule is tested as its bounding box).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        internal static Bounds FromMinMax(Vector3 min, Vector3 max)
        {
            return new Bounds((min + max) * 0.5f, max - min);
        }

        public void Encapsulate(Vector3 p)
        {
            Vector3 a = min, b = max;
            this = FromMinMax(new Vector3(Mathf.Min(a.x, p.x), Mathf.Min(a.y, p.y), Mathf.Min(a.z, p.z)),
                new Vector3(Mathf.Max(b.x, p.x), Mathf.Max(b.y, p.y), Mathf.Max(b.z, p.z)));
        }

        public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }

        public bool Contains(Vector3 p)
        {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
        }

        // strict overlap: boxes that only touch do not intersect
        public bool Intersects(Bounds o)
        {
            Vector3 a = min, b = max, c = o.min, d = o.max;
            // Unity's Bounds.Intersects uses inclusive comparisons, so there boxes whose faces
            // only touch do count as intersecting.
            return a.x < d.x && b.x > c.x && a.y < d.y && b.y > c.y && a.z < d.z && b.z > c.z;
        }

        public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody;
        public Transform transform
        {
            get { return rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null; }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        public Vector3 center;

        internal virtual Vector3 LocalSize { get { return Vector3.zero; } }

        // world axis-aligned box around the collider's (rotated, scaled) local box
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 h = LocalSize * 0.5f;
                Bounds b = new Bounds(t.TransformPoint(center - h), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    b.Encapsulate(t.TransformPoint(center + new Vector3(
                        (i & 1) != 0 ? -h.x : h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
                }
                return b;
            }
        }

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

        // slab test in local space; dist is in world units along the normalized world dir
        internal bool Intersect(Vector3 origin, Vector3 dir, out float dist, out Vector3 normal)
        {
            dist = 0f;
            normal = Vector3.zero;
            Transform tr = transform;
            Vector3 o = tr.InverseTransformPoint(origin);
            Vector3 d = tr.InverseTransformPoint(origin + dir) - o;
            if (float.IsNaN(o.x + o.y + o.z + d.x + d.y + d.z)) return false;
            Vector3 h = LocalSize * 0.5f, lo = center - h, hi = center + h;
            if (new Bounds(center, LocalSize).Contains(o)) return false;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0f;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = Axis(o, i), di = Axis(d, i), l = Axis(lo, i), u = Axis(hi, i);
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < l || oi > u) return false;
                    continue;
                }
                float t1 = (l - oi) / di, t2 = (u - oi) / di, s = -1f;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f) return false;
            dist = tmin;
            Vector3 n = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
            normal = (tr.rotation * n).normalized;
            return true;
        }

        static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;   // 0 = x, 1 = y, 2 = z

        internal override Vector3 LocalSize
        {
            get
            {
                float d = 2f * radius, l = Mathf.Max(height, d);
                return direction == 0 ? new Vector3(l, d, d) : direction == 2 ? new Vector3(d, d, l) : new Vector3(d, l, d);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        Vector3 accel;          // Force/Acceleration waiting for the next step
        Vector3 lastPos;
        bool hasLast, moved;
        int lastFrame = -1;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float m = mass > 0f ? mass : 1f;
            if (mode == ForceMode.Impulse) velocity += force / m;
            else if (mode == ForceMode.VelocityChange) velocity += force;
            else if (mode == ForceMode.Acceleration) accel += force;
            else accel += force / m;
        }

        /// <summary>
        /// A body counts as asleep here as soon as it has not moved this frame and its velocity is
        /// near zero, with no sleep threshold or settling delay as Unity uses.
        /// </summary>
        public bool IsSleeping() { return !moved && velocity.sqrMagnitude < 1e-8f; }

        protected internal override void OnCloned(Component original)
        {
            accel = Vector3.zero;
            hasLast = moved = false;
            lastFrame = -1;
        }

        // one fixed step: gravity while airborne, integration, rest on the highest collider top
        // below (within StepUp of the feet and overlapping in x/z)
        internal void Step(World w, float dt, List<Collider> all, Rigidbody[] owner, Bounds[] box)
        {
            Transform tr = transform;
            Vector3 pos = tr.position;
            bool now = hasLast && (pos - lastPos).sqrMagnitude > 1e-10f;
            if (!isKinematic)
            {
                velocity += accel * dt;
                accel = Vector3.zero;
                Bounds own = new Bounds(pos, Vector3.zero);
                bool any = false;
                for (int i = 0; i < all.Count; i++)
                {
                    if (!ReferenceEquals(owner[i], this) || all[i].isTrigger) continue;
                    if (any) own.Encapsulate(box[i]); else own = box[i];
                    any = true;
                }
                float bottom = own.min.y, top = float.NegativeInfinity;
                Vector3 a = own.min, b = own.max;
                for (int j = 0; j < all.Count; j++)
                {
                    if (ReferenceEquals(owner[j], this) || all[j].isTrigger) continue;
                    Vector3 c = box[j].min, d = box[j].max;
                    if (a.x <= d.x && b.x >= c.x && a.z <= d.z && b.z >= c.z
                        && d.y <= bottom + Physics.StepUp && d.y > top)
                    {
                        top = d.y;
                    }
                }
                bool grounded = velocity.y <= 0f && top >= bottom - 0.01f;
                if (grounded) velocity.y = 0f;
                else if (useGravity) velocity.y += Physics.Gravity * dt;
                // Only this downward resting check moves a body out of other colliders; there is
                // no sideways or upward collision response, so bodies pass through walls and
                // ceilings, unlike Unity's solver.
                Vector3 delta = velocity * dt;
                if (grounded) delta.y = Math.Abs(top - bottom) > 1e-4f ? top - bottom : 0f;
                else if (delta.y < 0f && bottom + delta.y <= top) { delta.y = top - bottom; velocity.y = 0f; }
                if (delta.sqrMagnitude > 1e-10f) { tr.position = pos + delta; now = true; }
            }
            moved = now || (w.frameCount == lastFrame && moved);
            lastFrame = w.frameCount;
            lastPos = tr.position;
            hasLast = true;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Gravity is a fixed constant on the y axis here, while Unity exposes Physics.gravity as a
        /// settable vector with this default.
        /// </summary>
        internal const float Gravity = -9.81f;
        internal const float StepUp = 0.25f;   // how far above the feet a top still counts as ground

        sealed class Contact { public Rigidbody body; public Collider own, trigger; }
        static readonly ConditionalWeakTable<World, List<Contact>> contacts = new ConditionalWeakTable<World, List<Contact>>();

        internal static float Now { get { return World.current != null ? World.current.time : 0f; } }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            RaycastHit hit;
            return Raycast(ray.origin, ray.direction, out hit, maxDistance);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }

        // nearest hit among enabled colliders of active scene objects (layer 2 = Ignore Raycast
        // is skipped, as in Unity); colliders that contain the origin are skipped
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default(RaycastHit);
            World w = World.current;
            float len = direction.magnitude;
            if (w == null || len < 1e-12f) return false;
            Vector3 dir = direction / len;
            bool found = false;
            foreach (Collider c in w.Components<Collider>())
            {
                float dist;
                Vector3 n;
                if (!c.enabled || c.gameObject.layer == 2 || !c.Intersect(origin, dir, out dist, out n) || dist > maxDistance) continue;
                if (found && dist >= hitInfo.distance) continue;
                found = true;
                hitInfo.point = origin + dir * dist;
                hitInfo.normal = n;
                hitInfo.distance = dist;
                hitInfo.collider = c;
                hitInfo.rigidbody = c.attachedRigidbody;
            }
            return found;
        }

        // one fixed step for World.Step: move the rigidbodies, then trigger enter/exit messages
        public static void Simulate(World w)
        {
            var all = new List<Collider>();
            foreach (Collider c in w.Components<Collider>()) if (c.enabled) all.Add(c);
            var owner = new Rigidbody[all.Count];
            var box = new Bounds[all.Count];
            for (int i = 0; i < all.Count; i++) { owner[i] = all[i].attachedRigidbody; box[i] = all[i].bounds; }
            List<Rigidbody> bodies = w.Components<Rigidbody>();
            foreach (Rigidbody rb in bodies)
            {
                rb.Step(w, World.FixedStep, all, owner, box);
                for (int i = 0; i < all.Count; i++) if (ReferenceEquals(owner[i], rb)) box[i] = all[i].bounds;
            }

            var now = new List<Contact>();
            foreach (Rigidbody rb in bodies)
            {
                for (int i = 0; i < all.Count; i++)
                {
                    if (!ReferenceEquals(owner[i], rb) || all[i].isTrigger) continue;
                    for (int j = 0; j < all.Count; j++)
                    {
                        if (all[j].isTrigger && !ReferenceEquals(owner[j], rb) && box[i].Intersects(box[j]))
                            now.Add(new Contact { body = rb, own = all[i], trigger = all[j] });
                    }
                }
            }
            List<Contact> before = contacts.GetValue(w, k => new List<Contact>());
            var exits = before.FindAll(p => Find(now, p) == null);
            var enters = now.FindAll(p => Find(before, p) == null);
            before.Clear();
            before.AddRange(now);
            // Only enter and exit messages are sent; Unity also sends OnTriggerStay each step and
            // OnCollision messages for solid contacts, which this stub never raises.
            foreach (Contact p in exits) Send(p, "OnTriggerExit");
            foreach (Contact p in enters) Send(p, "OnTriggerEnter");
        }

        static Contact Find(List<Contact> list, Contact p)
        {
            return list.Find(q => ReferenceEquals(q.own, p.own) && ReferenceEquals(q.trigger, p.trigger));
        }

        // the rigidbody's object hears about the trigger, the trigger's object about the collider
        static void Send(Contact p, string message)
        {
            if (p.body != null) SendTo(p.body.gameObject, message, p.trigger);
            if (p.trigger != null) SendTo(p.trigger.gameObject, message, p.own);
        }

        static void SendTo(GameObject go, string message, Collider other)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb != null) World.Invoke(mb, message, new object[] { other });
            }
        }
    }
}
