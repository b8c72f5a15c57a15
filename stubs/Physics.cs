// Stand-in for Unity's physics, plain: every collider is its world-space axis-aligned box; rays, line casts,
// capsule overlaps, trigger and collision enter messages (as in Unity, collisions only with a non-kinematic body),
// and rigid bodies moved by their velocity with gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct Bounds
    {
        public Vector3 min, max;
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        public Vector3 ClosestPoint(Vector3 p) => new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        public override string ToString() => $"{min}-{max}";
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled { get => enabledValue; set { enabledValue = value; Runtime.version++; } }
        protected abstract Vector3 LocalHalfSize { get; }
        public Vector3 center;

        /// <summary>The box around the collider's eight corners in world space.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 h = LocalHalfSize, min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                Matrix4x4 m = transform.localToWorldMatrix;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = m.MultiplyPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return new Bounds { min = min, max = max };
            }
        }
        /// <summary>
        /// Clamps to the world-space box, so on a rotated collider the point can lie off the shape;
        /// Unity gives the closest point on the collider itself.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; }
        }
        internal bool Usable => !destroyed && enabledValue && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        protected override Vector3 LocalHalfSize => size / 2;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>
        /// The capsule is handled as the box around it, so rays and overlaps hit corners that
        /// Unity's rounded capsule does not fill.
        /// </summary>
        protected override Vector3 LocalHalfSize => new Vector3(radius, Mathf.Max(height / 2, radius), radius);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 d = transform.position - explosionPosition;
            float distance = d.magnitude;
            if (distance > explosionRadius) return;
            float strength = explosionForce * (1 - distance / explosionRadius);
            // upwardsModifier is ignored, and every mode but VelocityChange divides by mass and
            // applies the whole strength at once; in Unity, Acceleration ignores mass, Force and
            // Acceleration are spread over the physics step, and upwardsModifier shifts the
            // explosion point down so that it lifts the body.
            velocity += d.normalized * (mode == ForceMode.VelocityChange ? strength : strength / mass);
        }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player" };
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(n => Array.IndexOf(names, n)).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
        public static int NameToLayer(string n) => Array.IndexOf(names, n);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static int collidersVersion = -1;
        static List<Collider> colliders;
        static List<Collider> All()
        {
            if (collidersVersion != Runtime.version)
            {
                colliders = Runtime.AllObjects().SelectMany(g => g.Live.OfType<Collider>()).Where(c => c.Usable).ToList();
                collidersVersion = Runtime.version;
            }
            return colliders;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            foreach (var c in All())
            {
                if ((DefaultRaycastLayers & 1 << c.gameObject.layer) == 0) continue;
                Bounds b = c.bounds;
                if (b.Contains(origin) || !Enter(b, origin, dir, out float t) || t > best) continue;
                best = t;
                hit = new RaycastHit { collider = c, distance = t, point = origin + dir * t };
            }
            return hit.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) => Raycast(start, end - start, out hit, (end - start).magnitude);

        /// <summary>Where a ray enters a box (slab test).</summary>
        static bool Enter(Bounds b, Vector3 o, Vector3 d, out float t)
        {
            float near = 0, far = float.PositiveInfinity;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z, hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
                if (Mathf.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return false; continue; }
                float a = (lo - oi) / di, c = (hi - oi) / di;
                near = Mathf.Max(near, Mathf.Min(a, c));
                far = Mathf.Min(far, Mathf.Max(a, c));
            }
            t = near;
            return near <= far;
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask)
        {
            Vector3 r = new Vector3(radius, radius, radius);
            // Colliders' boxes are tested against the box around the capsule, so the capsule's
            // rounded ends count as square corners, unlike in Unity.
            var box = new Bounds
            {
                min = new Vector3(Mathf.Min(point0.x, point1.x), Mathf.Min(point0.y, point1.y), Mathf.Min(point0.z, point1.z)) - r,
                max = new Vector3(Mathf.Max(point0.x, point1.x), Mathf.Max(point0.y, point1.y), Mathf.Max(point0.z, point1.z)) + r,
            };
            return All().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.bounds.Intersects(box)).ToArray();
        }

        /// <summary>One fixed step: bodies move, then new overlaps send OnTriggerEnter or OnCollisionEnter.</summary>
        internal static void Step(float dt)
        {
            foreach (var body in Runtime.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Live.OfType<Rigidbody>()).ToList())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * dt;
                // Bodies only move by velocity and gravity, and nothing stops them at other
                // colliders; Unity resolves contacts and pushes bodies apart.
                body.transform.position += body.velocity * dt;
            }
            var colliders = All().Select(c => (collider: c, bounds: c.bounds, body: c.attachedRigidbody)).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i].collider, b = colliders[j].collider;
                    Rigidbody bodyA = colliders[i].body, bodyB = colliders[j].body;
                    if (bodyA == null && bodyB == null || bodyA != null && bodyA == bodyB) continue;
                    if (!colliders[i].bounds.Intersects(colliders[j].bounds)) continue;
                    now.Add((a, b));
                    // Only Enter messages are sent; Unity also sends Stay and Exit messages for
                    // triggers and collisions.
                    if (touching.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        // Trigger messages need a body on either side; collision messages a moving (non-kinematic) one.
                        Runtime.SendAll(a.gameObject, "OnTriggerEnter", b);
                        Runtime.SendAll(b.gameObject, "OnTriggerEnter", a);
                    }
                    else if (bodyA != null && !bodyA.isKinematic || bodyB != null && !bodyB.isKinematic)
                    {
                        Runtime.SendAll(a.gameObject, "OnCollisionEnter", new Collision { collider = b });
                        Runtime.SendAll(b.gameObject, "OnCollisionEnter", new Collision { collider = a });
                    }
                }
            touching = now;
        }
    }
}
