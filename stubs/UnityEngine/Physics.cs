// Stand-in for UnityEngine's physics: Physics (the per-frame step, CheckSphere, OverlapSphere),
// Collider, SphereCollider, BoxCollider, MeshCollider, Rigidbody, Collision and ContactPoint.
// Bodies are integrated without collision response; colliders are spheres or boxes (as
// world-axis bounds after rotation), and new or ended overlaps send OnTriggerEnter/Exit and
// OnCollisionEnter to the collider's object and to its Rigidbody's object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's physics with a sort-and-sweep overlap pass. Each Simulate moves the
    /// non-kinematic bodies, sorts the live colliders by the low x of their bounds, and tests only
    /// the pairs whose x ranges meet. It then compares the result with the pairs kept from the last
    /// step to raise enter and exit messages. Colliders and Rigidbodies add themselves to shared
    /// lists when constructed, and Engine.Resetting clears those lists. ForceMode here has only
    /// Force and Impulse; Unity also has Acceleration and VelocityChange.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1 }

    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        // Overlapping pairs of the last step (value: whether it is a trigger pair).
        static Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>();

        // An unordered pair of colliders, equal by reference.
        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(Pair o)
            {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }
            public override bool Equals(object o) { return o is Pair p && Equals(p); }
            public override int GetHashCode()
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a) ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b);
            }
        }

        static Physics() { Engine.Resetting += Reset; }

        internal static void Reset()
        {
            colliders.Clear();
            bodies.Clear();
            touching.Clear();
        }

        static bool Live(Component c)
        {
            return c != null && c.gameObject != null && c.gameObject.activeInHierarchy;
        }

        static bool Usable(Collider c)
        {
            return c.enabled && Live(c);
        }

        static List<Collider> LiveColliders()
        {
            colliders.RemoveAll(c => c == null);
            return colliders.FindAll(Usable);
        }

        // One physics step: move the bodies, then report new and ended overlaps.
        internal static void Simulate(float dt)
        {
            bodies.RemoveAll(b => b == null);
            foreach (Rigidbody rb in bodies.ToArray())
                if (!rb.isKinematic && Live(rb)) rb.Integrate(dt);

            List<Collider> live = LiveColliders();
            int n = live.Count;
            Rigidbody[] rbs = new Rigidbody[n];
            Shape[] sh = new Shape[n];
            int[] order = new int[n];
            for (int i = 0; i < n; i++) {
                rbs[i] = live[i].attachedRigidbody;
                sh[i] = live[i].GetShape();
                order[i] = i;
            }
            Array.Sort(order, (p, q) => sh[p].lo.x != sh[q].lo.x ? sh[p].lo.x.CompareTo(sh[q].lo.x) : p.CompareTo(q));

            Dictionary<Pair, bool> now = new Dictionary<Pair, bool>();
            List<(int, int, bool)> entered = new List<(int, int, bool)>();
            for (int s = 0; s < n; s++) {
                int i = order[s];
                for (int t = s + 1; t < n && sh[order[t]].lo.x <= sh[i].hi.x; t++) {
                    int j = order[t];
                    if (rbs[i] == null ? rbs[j] == null : ReferenceEquals(rbs[i], rbs[j])) continue;
                    if (sh[j].lo.y > sh[i].hi.y || sh[i].lo.y > sh[j].hi.y || sh[j].lo.z > sh[i].hi.z || sh[i].lo.z > sh[j].hi.z) continue;
                    if (!Overlaps(sh[i], sh[j])) continue;
                    int a = Math.Min(i, j), b = Math.Max(i, j);
                    Pair pair = new Pair(live[a], live[b]);
                    bool trigger;
                    if (!touching.TryGetValue(pair, out trigger)) {
                        // Unity sends collision messages only when at least one body is
                        // non-kinematic. Here any non-trigger pair gets OnCollisionEnter,
                        // including two kinematic bodies or a kinematic body against a static
                        // collider.
                        trigger = live[a].isTrigger || live[b].isTrigger;
                        entered.Add((a, b, trigger));
                    }
                    now[pair] = trigger;
                }
            }
            List<Pair> exited = new List<Pair>();
            // Only trigger pairs get an exit message. This stub never sends OnCollisionExit,
            // OnCollisionStay or OnTriggerStay, all of which Unity sends.
            foreach (KeyValuePair<Pair, bool> kv in touching)
                if (kv.Value && !now.ContainsKey(kv.Key) && Usable(kv.Key.a) && Usable(kv.Key.b))
                    exited.Add(kv.Key);
            touching = now;

            foreach ((int a, int b, bool trigger) in entered) {
                if (trigger) {
                    Send(live[a], "OnTriggerEnter", live[b]);
                    Send(live[b], "OnTriggerEnter", live[a]);
                } else {
                    Vector3 pb = sh[b].Closest(sh[a].center);
                    Vector3 point = (sh[a].Closest(pb) + pb) * 0.5f;
                    Vector3 normal = sh[a].center - sh[b].center;
                    normal = normal.sqrMagnitude > 1e-12f ? normal.normalized : Vector3.up;
                    Send(live[a], "OnCollisionEnter", new Collision(live[b], point, normal));
                    Send(live[b], "OnCollisionEnter", new Collision(live[a], point, -normal));
                }
            }
            foreach (Pair p in exited) {
                Send(p.a, "OnTriggerExit", p.b);
                Send(p.b, "OnTriggerExit", p.a);
            }
        }

        // To the collider's object and to its Rigidbody's object when that is another one.
        static void Send(Collider to, string message, object arg)
        {
            if (!Live(to)) return;
            GameObject own = to.gameObject;
            Rigidbody rb = to.attachedRigidbody;
            own.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != own && Live(rb))
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // Boxes overlap once their bounds do.
        static bool Overlaps(Shape a, Shape b)
        {
            if (a.sphere && b.sphere)
                return (a.center - b.center).sqrMagnitude <= (a.radius + b.radius) * (a.radius + b.radius);
            if (a.sphere) return (b.Closest(a.center) - a.center).sqrMagnitude <= a.radius * a.radius;
            if (b.sphere) return (a.Closest(b.center) - b.center).sqrMagnitude <= b.radius * b.radius;
            return true;
        }

        static bool Query(Collider c, Vector3 position, float radius, int layerMask, QueryTriggerInteraction q)
        {
            if (!Usable(c) || (layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (c.isTrigger && (q == QueryTriggerInteraction.Ignore || (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers)))
                return false;
            // Boxes are tested by their world-axis bounds, so a query sphere near the corner of a
            // rotated box can hit here where Unity would miss.
            return (c.GetShape().Closest(position) - position).sqrMagnitude <= radius * radius;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            for (int i = 0; i < colliders.Count; i++)
                if (Query(colliders[i], position, radius, layerMask, queryTriggerInteraction)) return true;
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return colliders.FindAll(c => Query(c, position, radius, layerMask, queryTriggerInteraction)).ToArray();
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class Collider : Component
    {
        public Collider() { Physics.colliders.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The nearest Rigidbody on this object or its parents.
        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal virtual bool IsSphere { get { return false; } }
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }
        internal virtual float WorldRadius() { return 0f; }

        // Where the collider is now: its centre and its world-axis bounds (and radius for a sphere).
        internal Shape GetShape()
        {
            Shape s = new Shape();
            s.center = transform.TransformPoint(LocalCenter);
            Vector3 e;
            if (IsSphere) {
                s.sphere = true;
                s.radius = WorldRadius();
                e = new Vector3(s.radius, s.radius, s.radius);
            } else {
                Vector3 sc = transform.lossyScale, size = LocalSize;
                Quaternion q = transform.rotation;
                e = (Physics.Abs(q * new Vector3(size.x * sc.x, 0f, 0f)) + Physics.Abs(q * new Vector3(0f, size.y * sc.y, 0f))
                    + Physics.Abs(q * new Vector3(0f, 0f, size.z * sc.z))) * 0.5f;
            }
            s.lo = s.center - e;
            s.hi = s.center + e;
            return s;
        }

    }

    internal struct Shape
    {
        public Vector3 center, lo, hi;
        public float radius;
        public bool sphere;

        public Vector3 Closest(Vector3 p)
        {
            if (sphere) {
                Vector3 d = p - center;
                return d.sqrMagnitude <= radius * radius ? p : center + d.normalized * radius;
            }
            return new Vector3(Math.Clamp(p.x, lo.x, hi.x), Math.Clamp(p.y, lo.y, hi.y), Math.Clamp(p.z, lo.z, hi.z));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override bool IsSphere { get { return true; } }
        internal override Vector3 LocalCenter { get { return center; } }
        internal override float WorldRadius()
        {
            Vector3 s = Physics.Abs(transform.lossyScale);
            return radius * Math.Max(s.x, Math.Max(s.y, s.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    // A box: the bounds of its mesh, or the unit cube scaled by the transform.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Vector3 LocalCenter { get { return sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero; } }
        internal override Vector3 LocalSize { get { return sharedMesh != null ? sharedMesh.bounds.size : Vector3.one; } }
    }

    public class Rigidbody : Component
    {
        public Rigidbody() { Physics.bodies.Add(this); }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        /// <summary>
        /// Defaults to false here, while Unity's Rigidbody starts with useGravity set to true.
        /// </summary>
        public bool useGravity { get; set; }
        public float sleepThreshold { get; set; } = 0.005f;
        public RigidbodyConstraints constraints { get; set; }
        Vector3 accel, angularAccel; // from Force/Acceleration modes, applied over the next step

        float InvMass { get { return mass > 0f ? 1f / mass : 1f; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode) {
                case ForceMode.Force: accel += force * InvMass; break;
                case ForceMode.Impulse: velocity += force * InvMass; break;
            }
        }

        // Torque turns with an inertia equal to the mass.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode) {
                case ForceMode.Force: angularAccel += torque * InvMass; break;
                case ForceMode.Impulse: angularVelocity += torque * InvMass; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        // Pushes away from the explosion (moved down by upwardsModifier), fading to 0 at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = transform.position - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            Vector3 dir = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
            dir = dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.up;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce(dir * (explosionForce * scale), mode);
        }

        internal void Integrate(float dt)
        {
            Vector3 v = velocity + (accel + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            Vector3 w = angularVelocity + angularAccel * dt;
            accel = angularAccel = Vector3.zero;
            v *= Math.Clamp(1f - drag * dt, 0f, 1f);
            w *= Math.Clamp(1f - angularDrag * dt, 0f, 1f);
            RigidbodyConstraints c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            velocity = v;
            angularVelocity = w;
            if (v.sqrMagnitude > 0f)
                transform.position += v * dt;
            float speed = w.magnitude;
            if (speed > 0f)
                transform.rotation = Quaternion.AngleAxis(speed * dt * 57.29578f, w / speed) * transform.rotation;
        }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    // What the receiving collider hit: gameObject and transform are those of the other
    // collider's Rigidbody when it has one, else of the other collider.
    public class Collision
    {
        internal Collision(Collider other, Vector3 point, Vector3 normal)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
            // Holds a single contact point, where Unity can report several.
            contacts = new[] { new ContactPoint(point, normal) };
        }
        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public ContactPoint[] contacts { get; }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }
}
