// Stand-in for Unity's physics module: colliders, rigidbodies, CharacterController, WheelCollider, raycasts and trigger messages, over a flat ground at y = 0.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct LayerMask
    {
        // Unity's built-in layers, then the project's layers from 8 on; unknown names give -1.
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "AIHuman", "AIHumanWaypoint", "AICarWayPoint" };
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(layers, layerName);
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
        public Transform transform => !collider ? null : rigidbody ? rigidbody.transform : collider.transform;
    }

    public class ControllerColliderHit
    {
        public CharacterController controller { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>World axis-aligned bounds; false for colliders with no shape here (wheels).</summary>
        internal virtual bool Bounds(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }

        /// <summary>Entry distance of a ray (normalized direction) that starts outside the shape.</summary>
        internal virtual bool Cast(Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
        {
            t = 0; normal = Vector3.zero;
            return Bounds(out var min, out var max) && Physics.Slab(origin, direction, min, max, out t, out normal);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool Bounds(out Vector3 min, out Vector3 max)
        {
            min = Vector3.one * float.PositiveInfinity; max = -min;
            for (int i = 0; i < 8; i++)
            {
                var p = transform.TransformPoint(center + Vector3.Scale(size / 2, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
            return true;
        }

        // The rotated box: the ray is taken into the box's local space, where distances along it keep their ratio.
        internal override bool Cast(Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
        {
            var o = transform.InverseTransformPoint(origin);
            bool hit = Physics.Slab(o, transform.InverseTransformPoint(origin + direction) - o, center - size / 2, center + size / 2, out t, out normal);
            normal = transform.TransformDirection(normal);
            return hit;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        internal override bool Bounds(out Vector3 min, out Vector3 max)
        {
            min = WorldCenter - Vector3.one * WorldRadius; max = WorldCenter + Vector3.one * WorldRadius;
            return true;
        }

        internal override bool Cast(Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
        {
            Vector3 oc = origin - WorldCenter;
            float r = WorldRadius, b = Vector3.Dot(oc, direction), c = oc.sqrMagnitude - r * r, disc = b * b - c;
            t = -b - Mathf.Sqrt(Mathf.Max(disc, 0));
            normal = (oc + direction * t) / r;
            return c > 0 && disc >= 0 && t >= 0;
        }
    }

    /// <summary>An upright capsule, taken as its bounding box; Move slides over the ground at y = 0 and out of solid colliders.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        bool grounded;
        Vector3 lastVelocity;

        public bool isGrounded => grounded;
        public Vector3 velocity => lastVelocity;

        internal override bool Bounds(out Vector3 min, out Vector3 max) => BoundsAt(transform.position, out min, out max);

        bool BoundsAt(Vector3 position, out Vector3 min, out Vector3 max)
        {
            var s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)), h = Mathf.Max(height * Mathf.Abs(s.y), 2 * r) / 2;
            var c = transform.TransformPoint(center) - transform.position + position;
            min = c - new Vector3(r, h, r); max = c + new Vector3(r, h, r);
            return true;
        }

        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position, p = start + motion;
            var flags = CollisionFlags.None;
            BoundsAt(start, out var from0, out var from1);
            BoundsAt(p, out var min, out var max);
            // Flags are set only by the ground and by horizontal push-outs, so Above never appears
            // in this stub, unlike Unity, which reports contact with something overhead.
            if (min.y <= 1e-4f) { p.y -= min.y; flags |= CollisionFlags.Below; }
            var hits = new List<Collider>();
            foreach (var other in Physics.Solid().Where(o => !o.transform.IsChildOf(transform)))
            {
                BoundsAt(p, out min, out max);
                if (!Physics.Overlap(this, min, max, other)) continue;
                hits.Add(other);
                // Pushed back out, towards the side it came from, along the horizontal axis of least overlap.
                other.Bounds(out var omin, out var omax);
                float px = from0.x + from1.x < omin.x + omax.x ? omin.x - max.x : omax.x - min.x;
                float pz = from0.z + from1.z < omin.z + omax.z ? omin.z - max.z : omax.z - min.z;
                if (Mathf.Abs(px) < Mathf.Abs(pz)) p.x += px; else p.z += pz;
                flags |= CollisionFlags.Sides;
            }
            transform.position = p;
            grounded = (flags & CollisionFlags.Below) != 0;
            // The hit is sent while velocity still holds the previous move, as Unity does during Move.
            foreach (var other in hits)
                if (this && other) SendMessage("OnControllerColliderHit", new ControllerColliderHit { controller = this, collider = other });
            if (Time.deltaTime > 0) lastVelocity = (p - start) / Time.deltaTime;
            return flags;
        }
    }

    /// <summary>Keeps the torques it is given; the pose follows its transform, the steer angle and the rolling of the wheel.</summary>
    public class WheelCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        /// <summary>
        /// Setting these fields moves nothing in this stub; only steerAngle turns the pose. In
        /// Unity, motorTorque and brakeTorque drive and slow the attached rigidbody, and steerAngle
        /// turns its direction of travel.
        /// </summary>
        public float motorTorque, brakeTorque, steerAngle;
        float spin;
        Vector3? last;

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            // The wheel stays at its transformed center with no suspension travel in this stub,
            // unlike Unity, which places the pose where the suspension is compressed against the
            // ground.
            pos = transform.TransformPoint(center);
            quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0) * Quaternion.Euler(spin, 0, 0);
        }

        internal void Roll()
        {
            var pos = transform.TransformPoint(center);
            if (last.HasValue && radius > 0) spin = (spin + Vector3.Dot(pos - last.Value, transform.forward) / radius * Mathf.Rad2Deg) % 360;
            last = pos;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        Vector3 v;

        public Vector3 velocity { get => v; set => v = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) force *= Time.deltaTime;
            v += force;
        }

        // The torque part is left out: the callers push at the body's own position.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);

        internal void Step(float dt)
        {
            if (isKinematic) return;
            if (useGravity) v += Physics.Gravity * dt;
            int c = (int)constraints;
            v = new Vector3((c & 2) != 0 ? 0 : v.x, (c & 4) != 0 ? 0 : v.y, (c & 8) != 0 ? 0 : v.z);
            // Bodies move straight through every collider in this stub, and only the ground plane
            // stops them, unlike Unity, where a rigidbody's collider is stopped by solid
            // colliders.
            Vector3 p = transform.position, q = p + v * dt;
            // Comes to rest on the ground when it falls onto it.
            if (p.y >= 0 && q.y < 0) { q.y = 0; v.y = 0; }
            transform.position = q;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        internal static readonly Vector3 Gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest collider on the mask that the ray enters (triggers too, as Unity's default); none it starts inside.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            direction = direction.normalized;
            if (direction == Vector3.zero) return false;
            foreach (var c in Engine.Live<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Cast(origin, direction, out float t, out var n) && t <= maxDistance && (!hitInfo.collider || t < hitInfo.distance))
                    hitInfo = new RaycastHit { point = origin + direction * t, normal = n, distance = t, collider = c };
            }
            return hitInfo.collider;
        }

        internal static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 normal)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            t = 0; normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-12f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i], side = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); side = 1; }
                if (t1 > near) { near = t1; normal = Vector3.zero; normal[i] = side; }
                far = Mathf.Min(far, t2);
            }
            t = near;
            return near >= 0 && near <= far;
        }

        internal static IEnumerable<Collider> Live() => Engine.Live<Collider>().Where(c => c.enabled && c.Bounds(out _, out _));
        internal static IEnumerable<Collider> Solid() => Live().Where(c => !c.isTrigger).ToList();

        /// <summary>Whether a's box (min, max) meets b; spheres are met as spheres.</summary>
        internal static bool Overlap(Collider a, Vector3 min, Vector3 max, Collider b)
        {
            b.Bounds(out var bmin, out var bmax);
            if (min.x > bmax.x || bmin.x > max.x || min.y > bmax.y || bmin.y > max.y || min.z > bmax.z || bmin.z > max.z) return false;
            if (a is SphereCollider sa && b is SphereCollider sb) return (sa.WorldCenter - sb.WorldCenter).magnitude <= sa.WorldRadius + sb.WorldRadius;
            if (a is SphereCollider s) return Near(s, bmin, bmax);
            if (b is SphereCollider s2) return Near(s2, min, max);
            return true;
        }

        static bool Near(SphereCollider s, Vector3 min, Vector3 max)
        {
            var c = s.WorldCenter;
            var closest = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
            return (closest - c).magnitude <= s.WorldRadius;
        }

        /// <summary>One physics step: moves the bodies, rolls the wheels, then sends trigger enter/exit messages.</summary>
        internal static void Simulate()
        {
            float dt = Time.deltaTime;
            foreach (var rb in Engine.Live<Rigidbody>().ToList()) rb.Step(dt);
            foreach (var w in Engine.Live<WheelCollider>()) w.Roll();
            var live = Live().ToList();
            var bodies = live.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // A trigger on one side, and a body (rigidbody or controller) on one side, not the same body.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (!(bodies[i] || bodies[j] || a is CharacterController || b is CharacterController)) continue;
                    if (bodies[i] && bodies[i] == bodies[j]) continue;
                    a.Bounds(out var min, out var max);
                    if (Overlap(a, min, max, b)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            // As in Unity, a collider disabled, deactivated or destroyed inside a trigger gets no exit.
            var exits = touching.Where(p => !now.Contains(p) && live.Contains(p.Item1) && live.Contains(p.Item2)).ToList();
            var enters = now.Where(p => !touching.Contains(p)).ToList();
            touching = now;
            // Only enter and exit messages are sent in this stub. Unity also sends OnTriggerStay
            // on each step that a pair stays touching, and OnCollision messages for contacts
            // between solid colliders.
            foreach (var (a, b) in exits) Send("OnTriggerExit", a, b);
            foreach (var (a, b) in enters) Send("OnTriggerEnter", a, b);
        }

        static void Send(string message, Collider a, Collider b)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!self || !other) return;
                self.gameObject.SendMessage(message, other);
                var rb = self.attachedRigidbody;
                if (rb && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(message, other);
            }
        }

        internal static void Reset() => touching.Clear();
    }

    public static partial class EngineHost
    {
        static partial void ResetPhysicsModules() => Physics.Reset();
    }
}
