// Stand-in for Unity's physics (UnityEngine): sphere and box colliders, ray, sphere-cast and overlap queries with
// layer masks and trigger rules, rigidbodies moved in the fixed step under gravity and kept resting on (and out of)
// the static colliders around them, and OnTriggerEnter/OnTriggerExit. No solver beyond that.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each fixed step gathers the rigidbodies of live scene objects and moves every non-kinematic
    /// one under gravity, then sets it on top of, and pushes it sideways out of, the static
    /// colliders it meets. It then collects overlapping pairs that involve a trigger and compares
    /// them with the previous step's pairs to send enter and exit messages. Ray, sphere-cast and
    /// overlap queries all filter the global collider list by layer mask and trigger setting.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// This always gives the hit collider's own transform, while Unity gives the transform of
        /// the attached rigidbody when there is one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    public abstract class Collider : Component
    {
        internal bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;
        public PhysicMaterial material { get => sharedMaterial; set => sharedMaterial = value; }

        protected Collider() { Physics.colliders.Add(this); }

        internal bool Live => !destroyed && enabledFlag && go != null && !go.destroyed && go.activeInHierarchy && !go.IsAsset;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public abstract Bounds bounds { get; }
        // Distance along the ray to this collider grown by radius; -1 when missed; 0 when it starts inside.
        internal abstract float Cast(Vector3 origin, Vector3 dir, float radius, out Vector3 normal);
        internal abstract Vector3 ClosestPoint(Vector3 p);
        internal bool Overlaps(Vector3 p, float radius) => (ClosestPoint(p) - p).sqrMagnitude <= radius * radius;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * WorldRadius * 2f);

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = WorldCenter, d = p - c;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
        }

        internal override float Cast(Vector3 origin, Vector3 dir, float castRadius, out Vector3 normal)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius + castRadius;
            Vector3 m = origin - c;
            normal = -dir;
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0f) return 0f;
            float b = Vector3.Dot(m, dir);
            if (b > 0f) return -1f;
            float disc = b * b - cc;
            if (disc < 0f) return -1f;
            float t = -b - Mathf.Sqrt(disc);
            normal = (origin + dir * t - c).normalized;
            return t;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal Vector3 HalfExtents { get { Vector3 s = transform.lossyScale; return Vector3.Scale(size * 0.5f, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        public override Bounds bounds
        {
            get
            {
                Quaternion q = transform.rotation;
                Vector3 h = HalfExtents, ext = Vector3.zero;
                Vector3[] axes = { q * Vector3.right * h.x, q * Vector3.up * h.y, q * Vector3.forward * h.z };
                foreach (Vector3 a in axes) ext += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
                return new Bounds(WorldCenter, ext * 2f);
            }
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Quaternion q = transform.rotation;
            Vector3 local = Quaternion.Inverse(q) * (p - WorldCenter), h = HalfExtents;
            local = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
            return WorldCenter + q * local;
        }

        internal override float Cast(Vector3 origin, Vector3 dir, float castRadius, out Vector3 normal)
        {
            normal = -dir;
            if (Overlaps(origin, castRadius)) return 0f;
            Quaternion q = transform.rotation, inv = Quaternion.Inverse(q);
            Vector3 o = inv * (origin - WorldCenter), d = inv * dir, h = HalfExtents + Vector3.one * castRadius;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1E-8f)
                {
                    if (o[i] < -h[i] || o[i] > h[i]) return -1f;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tMin) { tMin = t1; axis = i; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return -1f;
            }
            if (tMax < 0f || axis < 0) return -1f;
            Vector3 n = Vector3.zero;
            n[axis] = -Mathf.Sign(d[axis]);
            normal = q * n;
            return tMin;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// This sets the transform at once, while Unity moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        /// <summary>
        /// This is empty here, while in Unity it wakes a sleeping body; nothing sleeps in this
        /// stub.
        /// </summary>
        public void WakeUp() { }

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        /// <summary>
        /// There is no mass, so Force acts like Acceleration and Impulse acts like VelocityChange,
        /// as if the mass were 1. Velocity also changes at once, rather than at the next simulation
        /// step as in Unity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        internal IEnumerable<Collider> OwnColliders => gameObject.GetComponentsInChildren<Collider>().Where(c => c.Live && c.attachedRigidbody == this);
    }

    public static class Physics
    {
        internal static readonly List<Collider> colliders = new List<Collider>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;
        const float Skin = 0.05f;

        internal static void Reset()
        {
            colliders.RemoveAll(c => c.destroyed || (c.go != null && !c.go.IsAsset));
            touching.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Collider c in colliders.ToArray())
                if (c.Live && (mask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger)) yield return c;
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask, QueryTriggerInteraction q, bool keepStartOverlaps)
        {
            Vector3 dir = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Candidates(mask, q))
            {
                float t = c.Cast(origin, dir, radius, out Vector3 n);
                if (t < 0f || t > maxDistance) continue;
                if (t == 0f)
                {
                    if (keepStartOverlaps) hits.Add(new RaycastHit { collider = c, distance = 0f, normal = -dir, point = Vector3.zero });
                    continue;
                }
                Vector3 at = origin + dir * t;
                hits.Add(new RaycastHit { collider = c, distance = t, normal = n, point = radius > 0f ? c.ClosestPoint(at) : at });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>
        /// Hits come back sorted nearest first, while Unity leaves the order of RaycastAll results
        /// undefined.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction.sqrMagnitude > 0f ? direction : Vector3.forward, radius, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Candidates(layerMask, queryTriggerInteraction).Where(c => c.Overlaps(position, radius)).ToArray();

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Candidates(layerMask, queryTriggerInteraction).Where(c => BoxOverlaps(center, halfExtents, orientation, c)).ToArray();

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Candidates(layerMask, queryTriggerInteraction).Any(c => BoxOverlaps(center, halfExtents, orientation, c));

        static bool BoxOverlaps(Vector3 center, Vector3 half, Quaternion q, Collider c)
        {
            if (c is SphereCollider s)
            {
                Vector3 local = Quaternion.Inverse(q) * (s.WorldCenter - center);
                Vector3 closest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
                return (closest - local).sqrMagnitude <= s.WorldRadius * s.WorldRadius;
            }
            // Colliders that are not spheres are tested by comparing the axis-aligned bounds of
            // both shapes, so rotated boxes can report overlaps that Unity's exact test would
            // reject.
            Bounds query = QueryBounds(center, half, q);
            return query.Intersects(c.bounds);
        }

        static Bounds QueryBounds(Vector3 center, Vector3 half, Quaternion q)
        {
            Vector3 ext = Vector3.zero;
            foreach (Vector3 a in new[] { q * Vector3.right * half.x, q * Vector3.up * half.y, q * Vector3.forward * half.z })
                ext += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
            return new Bounds(center, ext * 2f);
        }

        /// <summary>
        /// Box pairs here are also compared only by their axis-aligned bounds, unlike Unity's exact
        /// shape test.
        /// </summary>
        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa) return b.Overlaps(sa.WorldCenter, sa.WorldRadius);
            if (b is SphereCollider sb) return a.Overlaps(sb.WorldCenter, sb.WorldRadius);
            return a.bounds.Intersects(b.bounds);
        }

        internal static void Step(float dt)
        {
            colliders.RemoveAll(c => c.destroyed);
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject go in Engine.gameObjects.ToArray())
                if (!go.destroyed && !go.IsAsset && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Rigidbody rb && !rb.destroyed) bodies.Add(rb);
            Collider[] statics = colliders.Where(c => c.Live && !c.isTrigger && c.attachedRigidbody == null).ToArray();
            foreach (Rigidbody rb in bodies)
                if (!rb.isKinematic) Move(rb, dt, statics);
            Triggers(bodies);
        }

        /// <summary>
        /// Bodies are moved only against static colliders, with no collisions between bodies, no
        /// rotation and no bounce, unlike Unity's solver.
        /// </summary>
        static void Move(Rigidbody rb, float dt, Collider[] statics)
        {
            if (rb.useGravity) rb.velocity += gravity * dt;
            Collider own = rb.OwnColliders.FirstOrDefault(c => !c.isTrigger);
            Vector3 before = rb.position;
            rb.position = before + rb.velocity * dt;
            if (own == null) return;
            Bounds b = own.bounds;
            float bottomBefore = b.min.y - rb.velocity.y * dt;
            float support = float.NegativeInfinity;
            foreach (Collider s in statics)
            {
                Bounds sb = s.bounds;
                if (b.center.x < sb.min.x || b.center.x > sb.max.x || b.center.z < sb.min.z || b.center.z > sb.max.z) continue;
                float top = s is SphereCollider ss ? ss.WorldCenter.y + ss.WorldRadius : sb.max.y;
                if (top <= bottomBefore + Skin && top > support) support = top;
            }
            if (b.min.y < support)
            {
                rb.position += Vector3.up * (support - b.min.y);
                if (rb.velocity.y < 0f) rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
                // Friction comes only from the body's own material, falling back to 0.6 when it
                // has none, and ignores the static collider's material, which Unity would combine
                // with it.
                float friction = (own.sharedMaterial != null ? own.sharedMaterial.dynamicFriction : 0.6f) * -gravity.y * dt;
                Vector3 flat = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
                flat = flat.magnitude <= friction ? Vector3.zero : flat - flat.normalized * friction;
                rb.velocity = new Vector3(flat.x, rb.velocity.y, flat.z);
                b = own.bounds;
            }
            // Sides: pushed out of the static boxes it walks into (walls, stations).
            foreach (Collider s in statics)
            {
                Bounds sb = s.bounds;
                if (!b.Intersects(sb) || sb.max.y <= b.min.y + Skin) continue;
                float left = b.max.x - sb.min.x, right = sb.max.x - b.min.x, back = b.max.z - sb.min.z, front = sb.max.z - b.min.z;
                float m = Mathf.Min(Mathf.Min(left, right), Mathf.Min(back, front));
                Vector3 push = m == left ? Vector3.left * left : m == right ? Vector3.right * right : m == back ? Vector3.back * back : Vector3.forward * front;
                rb.position += push;
                if (Vector3.Dot(rb.velocity, push) < 0f) rb.velocity -= push.normalized * Vector3.Dot(rb.velocity, push.normalized);
                b = own.bounds;
            }
        }

        /// <summary>
        /// Only enter and exit messages are sent here; Unity also sends OnTriggerStay on each step
        /// while a pair keeps overlapping.
        /// </summary>
        static void Triggers(List<Rigidbody> bodies)
        {
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            Collider[] live = colliders.Where(c => c.Live).ToArray();
            foreach (Rigidbody rb in bodies)
                foreach (Collider mine in rb.OwnColliders)
                    foreach (Collider other in live)
                    {
                        if (other == mine || (!mine.isTrigger && !other.isTrigger)) continue;
                        if (other.attachedRigidbody == rb) continue;
                        if (!Overlap(mine, other)) continue;
                        (Collider, Collider) key = mine.GetInstanceID() < other.GetInstanceID() ? (mine, other) : (other, mine);
                        now.Add(key);
                    }
            foreach ((Collider a, Collider b) in now)
                if (!touching.Contains((a, b)))
                {
                    Engine.SendTrigger(a, "OnTriggerEnter", b);
                    if (a.Live && b.Live) Engine.SendTrigger(b, "OnTriggerEnter", a);
                }
            foreach ((Collider a, Collider b) in touching)
                if (!now.Contains((a, b)) && a.Live && b.Live)
                {
                    Engine.SendTrigger(a, "OnTriggerExit", b);
                    Engine.SendTrigger(b, "OnTriggerExit", a);
                }
            touching = now;
        }
    }
}
