// Stand-in for UnityEngine's physics (Physics queries, Rigidbody, colliders, Collision, RaycastHit): bodies move on the fixed step,
// triggers and queries work on collider bounds (see Physics below).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// Always gives the transform of the collider that was hit. Unity gives the transform of
        /// the hit collider's rigidbody when there is one, so a collider on a child of a body
        /// yields a different transform here.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    // The plainest physics that lets the game's scripts run: each fixed step, after FixedUpdate, bodies integrate their
    // forces, gravity and drag; then pairs of colliders whose bounds start or stop overlapping, their layers meeting in the
    // project's settings, get OnTriggerEnter/Exit (one of them a trigger, one with a body) or OnCollisionEnter/Exit (both
    // solid, one with a moving body; one contact at the middle of the overlap, the impulse that would stop them together).
    // A moving body's colliders count with the room they swept in the step. Queries test collider bounds. No contact solver: solid colliders pass through each other.
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4, AllLayers = -1;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Added(Component c)
        {
            if (c is Rigidbody rb) bodies.Add(rb);
            else if (c is Collider col) colliders.Add(col);
        }
        internal static void Removed(Component c)
        {
            if (c is Rigidbody rb) bodies.Remove(rb);
            else if (c is Collider col) colliders.Remove(col);
        }

        internal static void Step(float dt)
        {
            foreach (var rb in bodies.ToArray()) if (rb.gameObject.activeInHierarchy) rb.Integrate(dt);
            var live = new List<(Collider c, Bounds b)>();
            foreach (var c in colliders)
            {
                if (!c.Live()) continue;
                Bounds b = c.bounds;
                if (c.Body() is Rigidbody body && body.moved != Vector3.zero) { Bounds from = b; from.center -= body.moved; b.Encapsulate(from); }
                live.Add((c, b));
            }
            live.Sort((x, y) => x.b.min.x.CompareTo(y.b.min.x));
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count && live[j].b.min.x <= live[i].b.max.x; j++)
                {
                    var (a, b) = (live[i].c, live[j].c);
                    if (!live[i].b.Intersects(live[j].b) || !LayerMask.Meet(a.gameObject.layer, b.gameObject.layer)) continue;
                    Rigidbody ra = a.Body(), rb = b.Body();
                    if (ra == rb) continue;
                    bool meet = a.isTrigger || b.isTrigger ? ra != null || rb != null : ra != null && !ra.isKinematic || rb != null && !rb.isKinematic;
                    if (meet) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var pair in touching)
                if (!now.Contains(pair) && pair.Item1.Live() && pair.Item2.Live()) Tell(pair, "Exit");
            foreach (var pair in now)
                if (!touching.Contains(pair)) Tell(pair, "Enter");
            touching.Clear();
            touching.UnionWith(now);
        }

        // OnTrigger<phase> with the other collider, or OnCollision<phase> with a Collision, to the scripts of both colliders'
        // objects and of their bodies' objects.
        static void Tell((Collider a, Collider b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            TellSide(pair.a, pair.b, trigger, phase);
            TellSide(pair.b, pair.a, trigger, phase);
        }
        static void TellSide(Collider self, Collider other, bool trigger, string phase)
        {
            if (!self.Live() || !other.Live()) return;
            object arg = other;
            if (!trigger)
            {
                Bounds mine = self.bounds, theirs = other.bounds;
                Bounds both = new Bounds();
                both.SetMinMax(Vector3.Max(mine.min, theirs.min), Vector3.Min(mine.max, theirs.max));
                Rigidbody a = self.Body(), b = other.Body();
                Vector3 va = a != null ? a.velocity : Vector3.zero, vb = b != null ? b.velocity : Vector3.zero;
                float ma = a != null && !a.isKinematic ? a.mass : float.PositiveInfinity, mb = b != null && !b.isKinematic ? b.mass : float.PositiveInfinity;
                float reduced = float.IsInfinity(ma) ? mb : float.IsInfinity(mb) ? ma : ma * mb / (ma + mb);
                arg = new Collision
                {
                    collider = other, rigidbody = b, impulse = (vb - va) * reduced,
                    contacts = new[] { new ContactPoint { point = both.center, normal = (mine.center - theirs.center).normalized, thisCollider = self, otherCollider = other } },
                };
            }
            string msg = (trigger ? "OnTrigger" : "OnCollision") + phase;
            var body = self.Body();
            foreach (var go in body == null || body.gameObject == self.gameObject ? new[] { self.gameObject } : new[] { self.gameObject, body.gameObject })
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) Engine.Send(c, msg, arg);
        }

        static IEnumerable<Collider> Queried(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            foreach (var c in colliders.ToArray())
                if (c.Live() && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger)) yield return c;
        }

        // Where a ray first enters a box, if it does within maxDistance; a ray that starts inside meets nothing.
        static bool Enter(Bounds box, Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 min = box.min, max = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis], d = dir[axis];
                if (MathF.Abs(d) < 1e-9f)
                {
                    if (o < min[axis] || o > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - o) / d, t2 = (max[axis] - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; normal = Vector3.zero; normal[axis] = d > 0 ? -1f : 1f; }
                far = MathF.Min(far, t2);
                if (near > far) return false;
            }
            if (near < 0f || near > maxDistance) return false;
            distance = near;
            return true;
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 halfExtents, float maxDistance, int layerMask, QueryTriggerInteraction q, bool startOverlaps)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            foreach (var c in Queried(layerMask, q))
            {
                Bounds b = c.bounds;
                b.Expand(halfExtents * 2f);
                if (startOverlaps && b.Contains(origin))
                    hits.Add(new RaycastHit { collider = c, normal = -dir });
                else if (Enter(b, origin, dir, maxDistance, out float d, out Vector3 n))
                    hits.Add(new RaycastHit { collider = c, distance = d, normal = n, point = c.bounds.ClosestPoint(origin + dir * d) });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        static int Fill<T>(List<T> found, T[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            found.CopyTo(0, results, 0, n);
            return n;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Cast(origin, direction, Vector3.zero, maxDistance, layerMask, q, false);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(origin, direction, out _, maxDistance, layerMask, q);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, q);
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Fill(Cast(origin, direction, Vector3.zero, maxDistance, layerMask, q, false), results);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, q);
        // The box is swept as its world-aligned bounds; colliders it overlaps at the start are hit at distance 0 (point zero).
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 x = orientation * new Vector3(halfExtents.x, 0, 0), y = orientation * new Vector3(0, halfExtents.y, 0), z = orientation * new Vector3(0, 0, halfExtents.z);
            var reach = new Vector3(MathF.Abs(x.x) + MathF.Abs(y.x) + MathF.Abs(z.x), MathF.Abs(x.y) + MathF.Abs(y.y) + MathF.Abs(z.y), MathF.Abs(x.z) + MathF.Abs(y.z) + MathF.Abs(z.z));
            return Fill(Cast(center, direction, reach, maxDistance, layerMask, q, true), results);
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var found = new List<Collider>();
            foreach (var c in Queried(layerMask, q))
                if ((c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) found.Add(c);
            return found.ToArray();
        }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Fill(new List<Collider>(OverlapSphere(position, radius, layerMask, q)), results);
    }

    public class Rigidbody : Component
    {
        Vector3 m_InertiaTensor = Vector3.one, pushed, turned;
        internal Vector3 moved;
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f, sleepThreshold = 0.005f;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyInterpolation interpolation;
        public Quaternion inertiaTensorRotation = Quaternion.identity;
        public Vector3 inertiaTensor { get => m_InertiaTensor; set => m_InertiaTensor = value; }
        /// <summary>
        /// Resets to a fixed unit tensor with no rotation. Unity instead recomputes the tensor and
        /// its rotation from the attached colliders and the mass. The default of one in the field
        /// differs from Unity in the same way.
        /// </summary>
        public void ResetInertiaTensor() { m_InertiaTensor = Vector3.one; inertiaTensorRotation = Quaternion.identity; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Bodies never sleep here, so this is always false. In Unity it returns true once a body
        /// has come to rest below its sleep threshold.
        /// </summary>
        public bool IsSleeping() => false;
        /// <summary>
        /// Does nothing because no body ever sleeps in this stub. In Unity it wakes a sleeping
        /// body.
        /// </summary>
        public void WakeUp() { }

        // Velocity change for a push as Unity's ForceMode reads it, over one fixed step where it says so.
        Vector3 Change(Vector3 push, ForceMode mode, float massLike) => mode switch
        {
            ForceMode.Force => push / massLike * Time.fixedDeltaTime,
            ForceMode.Acceleration => push * Time.fixedDeltaTime,
            ForceMode.Impulse => push / massLike,
            _ => push,
        };
        static Vector3 Mask(Vector3 v, RigidbodyConstraints c, int shift)
        {
            if (((int)c & (2 << shift)) != 0) v.x = 0;
            if (((int)c & (4 << shift)) != 0) v.y = 0;
            if (((int)c & (8 << shift)) != 0) v.z = 0;
            return v;
        }
        // Pushes gather until the next physics step, as in Unity: the velocity they give is seen after it.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic || mass <= 0f) return;
            pushed += Change(force, mode, mass);
        }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Quaternion frame = transform.rotation * inertiaTensorRotation;
            Vector3 local = Quaternion.Inverse(frame) * torque, I = m_InertiaTensor;
            local = new Vector3(I.x > 0 ? local.x / I.x : 0, I.y > 0 ? local.y / I.y : 0, I.z > 0 ? local.z / I.z : 0);
            Vector3 dw = mode == ForceMode.Acceleration || mode == ForceMode.VelocityChange ? torque : frame * local;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) dw *= Time.fixedDeltaTime;
            turned += dw;
        }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        // One step: gathered pushes and gravity, then drag, then the move; frozen axes neither move nor turn.
        internal void Integrate(float dt)
        {
            Vector3 dv = pushed, dw = turned;
            pushed = turned = moved = Vector3.zero;
            if (isKinematic) return;
            if (useGravity) dv += Physics.gravity * dt;
            velocity = Mask((velocity + dv) * MathF.Max(0f, 1f - drag * dt), constraints, 0);
            angularVelocity = Mask(Vector3.ClampMagnitude((angularVelocity + dw) * MathF.Max(0f, 1f - angularDrag * dt), maxAngularVelocity), constraints, 3);
            moved = velocity * dt;
            transform.position += moved;
            float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn, angularVelocity.normalized) * transform.rotation;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        internal bool Live() => enabled && !destroyed && gameObject.activeInHierarchy;
        internal Rigidbody Body()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody>() is Rigidbody rb && !rb.destroyed) return rb;
            return null;
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        protected Bounds WorldBoxOf(Vector3 center, Vector3 size) => Bounds.World(transform, center, size);
        protected float MaxScale() { Vector3 s = transform.lossyScale; return MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z))); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds => WorldBoxOf(center, size);
        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 l = transform.InverseTransformPoint(position) - center, e = size * 0.5f;
            l = new Vector3(Mathf.Clamp(l.x, -e.x, e.x), Mathf.Clamp(l.y, -e.y, e.y), Mathf.Clamp(l.z, -e.z, e.z));
            return transform.TransformPoint(l + center);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds { get { float r = radius * MaxScale() * 2f; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r)); } }
        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = transform.TransformPoint(center), d = position - c;
            float r = radius * MaxScale();
            return d.sqrMagnitude <= r * r ? position : c + d.normalized * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        Vector3 Axis() => direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.one * (radius * 2f);
                s[direction] = MathF.Max(height, radius * 2f);
                return WorldBoxOf(center, s);
            }
        }
        public override Vector3 ClosestPoint(Vector3 position)
        {
            float half = MathF.Max(0f, height * 0.5f - radius);
            Vector3 a = transform.TransformPoint(center - Axis() * half), b = transform.TransformPoint(center + Axis() * half), ab = b - a;
            float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(position - a, ab) / ab.sqrMagnitude) : 0f;
            Vector3 c = a + ab * t, d = position - c;
            float r = radius * MaxScale();
            return d.sqrMagnitude <= r * r ? position : c + d.normalized * r;
        }
    }

    /// <summary>
    /// Cloth is not simulated here, and this call has no effect. Unity's ClearTransformMotion stops
    /// the cloth from reacting to the motion of its transform.
    /// </summary>
    public class Cloth : Component
    {
        public void ClearTransformMotion() { }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public Vector3 impulse;
        public ContactPoint[] contacts = new ContactPoint[0];
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int index) => contacts[index];
        public int GetContacts(ContactPoint[] dest) { int n = Math.Min(dest.Length, contacts.Length); Array.Copy(contacts, dest, n); return n; }
    }
}
