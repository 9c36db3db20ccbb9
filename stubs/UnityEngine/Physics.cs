// Stand-in for UnityEngine's physics (Physics queries, Rigidbody, colliders, Collision, RaycastHit): no physics engine runs; queries meet nothing.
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
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4, AllLayers = -1;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => 0;
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => 0;
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => new Collider[0];
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => 0;
    }

    public class Rigidbody : Component
    {
        Vector3 m_InertiaTensor = Vector3.one;
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f, sleepThreshold = 0.005f;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyInterpolation interpolation;
        public Quaternion inertiaTensorRotation = Quaternion.identity;
        public Vector3 inertiaTensor { get => m_InertiaTensor; set => m_InertiaTensor = value; }
        public void ResetInertiaTensor() { m_InertiaTensor = Vector3.one; inertiaTensorRotation = Quaternion.identity; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public bool IsSleeping() => false;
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
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic || mass <= 0f) return;
            velocity += Mask(Change(force, mode, mass), constraints, 0);
        }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Quaternion frame = transform.rotation * inertiaTensorRotation;
            Vector3 local = Quaternion.Inverse(frame) * torque, I = m_InertiaTensor;
            local = new Vector3(I.x > 0 ? local.x / I.x : 0, I.y > 0 ? local.y / I.y : 0, I.z > 0 ? local.z / I.z : 0);
            Vector3 dw = mode == ForceMode.Acceleration || mode == ForceMode.VelocityChange ? torque : frame * local;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) dw *= Time.fixedDeltaTime;
            angularVelocity = Vector3.ClampMagnitude(angularVelocity + Mask(dw, constraints, 3), maxAngularVelocity);
        }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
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
