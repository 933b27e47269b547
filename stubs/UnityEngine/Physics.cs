// Stand-in for UnityEngine's physics: bodies and colliders keep their values; queries and trigger/collision messages are computed against colliders' world bounds (no physics engine here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112,
        FreezeAll = 126
    }

    // Holds its values; a body that is not kinematic moves by its velocity each fixed step (no forces, no
    // gravity: nothing would hold a body on a floor here).
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        /// <summary>
        /// The transform moves at once here. Unity's MovePosition applies the move during the next
        /// physics step and leaves the transform unchanged until then.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public class Collider : Component
    {
        public Collider() { Physics.live.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // World-space axis-aligned bounds of the shape.
        public Bounds bounds
        {
            // This stub computes the shape's bounds even for a disabled collider or one on an
            // inactive object; Unity gives an empty bounding box in those cases.
            get
            {
                Shape(out Vector3 center, out Vector3 extents);
                return new Bounds(transform.TransformPoint(center), extents * 2f);
            }
        }

        // Local centre and world half-size; a bare Collider is a point.
        internal virtual void Shape(out Vector3 center, out Vector3 extents) { center = Vector3.zero; extents = Vector3.zero; }

        internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));

        // World AABB half-size of a box with these local half-sizes under the transform's rotation and scale.
        internal Vector3 BoxExtents(Vector3 half)
        {
            Vector3 s = Vector3.Scale(transform.lossyScale, half);
            Quaternion r = transform.rotation;
            Vector3 ax = r * new Vector3(s.x, 0f, 0f), ay = r * new Vector3(0f, s.y, 0f), az = r * new Vector3(0f, 0f, s.z);
            return new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                               Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                               Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override void Shape(out Vector3 c, out Vector3 e) { c = center; e = BoxExtents(size * 0.5f); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override void Shape(out Vector3 c, out Vector3 e)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * MaxAbs(MaxAbs(s.x, s.y), s.z);
            c = center; e = new Vector3(r, r, r);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1; // 0 = x, 1 = y, 2 = z

        internal override void Shape(out Vector3 c, out Vector3 e)
        {
            Vector3 s = transform.lossyScale;
            float along = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
            float r = radius * (direction == 0 ? MaxAbs(s.y, s.z) : direction == 2 ? MaxAbs(s.x, s.y) : MaxAbs(s.x, s.z));
            float half = Math.Max(height * Math.Abs(along) * 0.5f, r);
            Vector3 axis = transform.rotation * (direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up);
            float seg = half - r;
            c = center;
            e = new Vector3(Math.Abs(axis.x) * seg + r, Math.Abs(axis.y) * seg + r, Math.Abs(axis.z) * seg + r);
        }
    }

    // What one collider is told about the other in OnCollisionEnter/Exit.
    public class Collision
    {
        internal Collision(Collider other) { collider = other; }

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public struct Ray
    {
        Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }

        public Vector3 origin { get; set; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + dir * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static partial class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // Colliders ever created (prefabs' too); destroyed ones are dropped at each step.
        internal static readonly List<Collider> live = new List<Collider>();

        static List<Collider> Active()
        {
            live.RemoveAll(c => c == null);
            var list = new List<Collider>();
            foreach (Collider c in live)
                if (c.enabled && c.gameObject != null && c.gameObject.live && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }

        static bool InMask(Collider c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        // ---- Queries ----

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
            => Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
            => Cast(origin, direction.normalized, radius, maxDistance, layerMask, out hitInfo);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
            => Linecast(start, end, out RaycastHit _, layerMask);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            Vector3 d = end - start;
            return Cast(start, d.normalized, 0f, d.magnitude, layerMask, out hitInfo);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in Active())
            {
                if (!InMask(c, layerMask)) continue;
                // The sphere is tested against the collider's axis-aligned world bounds. A rotated
                // box, or the corners around a sphere or capsule, can therefore count here where
                // Unity, which tests the real shape, would report nothing.
                Bounds b = c.bounds;
                Vector3 lo = b.min, hi = b.max;
                Vector3 q = new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
                if ((q - position).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }

        // Nearest entry of a ray (a sphere of this radius, when > 0) into a collider's bounds grown by
        // the radius. As in Unity, colliders that already hold the start are not hit.
        static bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool any = false;
            float best = maxDistance;
            foreach (Collider c in Active())
            {
                if (!InMask(c, layerMask)) continue;
                Bounds b = c.bounds;
                // Hits are taken on the bounds box, grown by the radius on every axis. Unity casts
                // against the real shape, so distance, point and normal can differ, and a ray that
                // passes just outside a sphere can still hit it here.
                if (!EnterAabb(origin, dir, b.min - Vector3.one * radius, b.max + Vector3.one * radius, out float t, out Vector3 n)) continue;
                if (t > best) continue;
                best = t; any = true;
                hitInfo = new RaycastHit { distance = t, normal = n, point = origin + dir * t - n * radius, collider = c };
            }
            return any;
        }

        static bool EnterAabb(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float tEnter, out Vector3 normal)
        {
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
            tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < los[i] || os[i] > his[i]) { normal = Vector3.zero; return false; }
                    continue;
                }
                float t1 = (los[i] - os[i]) / ds[i], t2 = (his[i] - os[i]) / ds[i];
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tEnter) { tEnter = near; axis = i; sign = ds[i] > 0 ? -1f : 1f; }
                tExit = Math.Min(tExit, far);
            }
            normal = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
            return axis >= 0 && tEnter >= 0f && tEnter <= tExit;
        }

        // ---- Trigger and collision messages, each fixed step ----

        // Touching pairs (lower instance id first) and whether each touches as a trigger.
        static readonly Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        static partial void StepTriggers()
        {
            List<Collider> active = Active();
            var moved = new HashSet<Rigidbody>();
            foreach (Collider c in active)
            {
                Rigidbody body = c.attachedRigidbody;
                // Velocity moves the body along every axis here, ignoring constraints. In Unity, a
                // body stays still along axes frozen by FreezePosition flags.
                if (body != null && !body.isKinematic && body.velocity != Vector3.zero && moved.Add(body))
                    body.transform.position += body.velocity * Time.fixedDeltaTime;
            }
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < active.Count; i++)
                for (int j = i + 1; j < active.Count; j++)
                {
                    Collider a = active[i], b = active[j];
                    if (a.GetInstanceID() > b.GetInstanceID()) { Collider t = a; a = b; b = t; }
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // As in Unity: a pair needs a rigidbody (a non-kinematic one for collisions), not the same one.
                    if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))) continue;
                    // Overlapping solid colliders only exchange messages here and keep passing
                    // through each other. Unity would also push a non-kinematic body out of the
                    // other collider.
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    now[(a, b)] = trigger;
                }

            // Pairs that separated, or changed kind; a pair whose collider went away ends silently, as in Unity.
            foreach (var kv in touching)
            {
                if (now.TryGetValue(kv.Key, out bool trig) && trig == kv.Value) continue;
                Collider a = kv.Key.Item1, b = kv.Key.Item2;
                if (a == null || b == null || !active.Contains(a) || !active.Contains(b)) continue;
                Notify(a, b, kv.Value ? "OnTriggerExit" : "OnCollisionExit", kv.Value);
            }
            // Only trigger pairs get a stay message on each step. Unity also sends OnCollisionStay
            // to solid pairs that stay in contact, which this stub never does.
            foreach (var kv in now)
            {
                bool was = touching.TryGetValue(kv.Key, out bool trig) && trig == kv.Value;
                if (!was) Notify(kv.Key.Item1, kv.Key.Item2, kv.Value ? "OnTriggerEnter" : "OnCollisionEnter", kv.Value);
                else if (kv.Value) Notify(kv.Key.Item1, kv.Key.Item2, "OnTriggerStay", true);
            }
            touching.Clear();
            foreach (var kv in now) touching[kv.Key] = kv.Value;
        }

        // Both sides hear of the other: on the collider's object and on its rigidbody's object.
        static void Notify(Collider a, Collider b, string message, bool trigger)
        {
            Deliver(a, b, message, trigger);
            Deliver(b, a, message, trigger);
        }

        static void Deliver(Collider self, Collider other, string message, bool trigger)
        {
            if (self == null || other == null) return;
            object arg = trigger ? (object)other : new Collision(other);
            GameObject go = self.gameObject;
            EngineHost.Send(go, message, arg);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != go && self != null) EngineHost.Send(body.gameObject, message, arg);
        }
    }
}
