// Stand-in for Unity's physics (UnityEngine): plain rigid bodies integrated each fixed step, box
// colliders as oriented world-space boxes, trigger messages and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        internal bool useGravity = true;
        internal bool isKinematic;
        public RigidbodyConstraints constraints;
        internal Vector3 force;
        public void AddForce(Vector3 f) => force += f;
        public void AddRelativeForce(Vector3 f) => AddForce(transform.rotation * f);
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; }
        }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal virtual bool Raycast(Ray ray, float max, out float distance) { distance = 0; return false; }
        internal virtual bool Contains(Vector3 p) => false;
        internal virtual Vector3 ExitOf(Vector3 p) => Vector3.zero;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        Vector3 Half => Renderer.Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;
        Vector3 WorldCenter => transform.TransformPoint(center);
        Vector3 ToLocal(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - WorldCenter);
        public override Bounds bounds
        {
            get
            {
                Vector3 h = Half, e = Vector3.zero;
                Quaternion r = transform.rotation;
                foreach (Vector3 axis in new[] { Vector3.right * h.x, Vector3.up * h.y, Vector3.forward * h.z })
                    e += Renderer.Abs(r * axis);
                return new Bounds(WorldCenter, e * 2f);
            }
        }
        internal override bool Contains(Vector3 p)
        {
            Vector3 l = ToLocal(p), h = Half;
            return Math.Abs(l.x) <= h.x && Math.Abs(l.y) <= h.y && Math.Abs(l.z) <= h.z;
        }
        /// <summary>The shortest move that takes p out of the box through its nearest face.</summary>
        internal override Vector3 ExitOf(Vector3 p)
        {
            Vector3 l = ToLocal(p), h = Half, exit = Vector3.zero;
            int near = 0;
            for (int i = 1; i < 3; i++) if (h[i] - Math.Abs(l[i]) < h[near] - Math.Abs(l[near])) near = i;
            exit[near] = (l[near] < 0 ? -1 : 1) * (h[near] - Math.Abs(l[near]));
            return transform.rotation * exit;
        }
        /// <summary>Slab test in the box's own frame.</summary>
        internal override bool Raycast(Ray ray, float max, out float distance)
        {
            distance = 0;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = ToLocal(ray.origin), d = inv * ray.direction, h = Half;
            float tmin = 0f, tmax = max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (Math.Abs(o[i]) > h[i]) return false; continue; }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            distance = tmin;
            return true;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        internal Vector3 GetPoint(float d) => origin + direction * d;
    }

    public struct RaycastHit
    {
        public float distance;
        internal Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders() =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity);
        /// <summary>The nearest solid or trigger collider the ray meets, skipping one that holds the ray's start.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider c in Colliders())
            {
                // Trigger colliders are always skipped here, although Unity's Physics.Raycast hits
                // them by default (Physics.queriesHitTriggers starts true).
                if (c.isTrigger || c.Contains(ray.origin)) continue;
                if (c.Raycast(ray, maxDistance, out float d) && d < hit.distance)
                    hit = new RaycastHit { distance = d, collider = c };
            }
            return hit.collider != null;
        }

        static bool Overlap(Bounds a, Bounds b) =>
            Math.Abs(a.center.x - b.center.x) * 2 <= a.size.x + b.size.x &&
            Math.Abs(a.center.y - b.center.y) * 2 <= a.size.y + b.size.y &&
            Math.Abs(a.center.z - b.center.z) * 2 <= a.size.z + b.size.z;

        /// <summary>One fixed step: forces and gravity, moves (in steps of at most a quarter unit, so a
        /// falling body cannot pass through a thin box), pushes bodies out of solid boxes, trigger messages.</summary>
        internal static void Simulate(float dt)
        {
            var bodies = Engine.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(b => b != null).ToList();
            if (bodies.Count == 0) { touching.Clear(); return; }
            List<Collider> all = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody rb in bodies)
            {
                Collider own = rb.GetComponent<Collider>();
                bool solid = own != null && own.enabled;
                if (!rb.isKinematic)
                {
                    Vector3 a = rb.force / rb.mass + (rb.useGravity ? gravity : Vector3.zero);
                    rb.velocity += a * dt;
                    // Only the three position flags are read. This stub never turns a body, so the
                    // FreezeRotation flags change nothing, unlike Unity, which integrates angular
                    // velocity.
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) rb.velocity.x = 0;
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) rb.velocity.y = 0;
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) rb.velocity.z = 0;
                    int steps = Math.Max(1, (int)Math.Ceiling((rb.velocity * dt).magnitude / 0.25f));
                    for (int i = 0; i < steps; i++)
                    {
                        rb.transform.position += rb.velocity * (dt / steps);
                        if (solid) PushOut(rb, own, all);
                    }
                }
                rb.force = Vector3.zero;
                if (!solid) continue;
                Bounds ob = own.bounds;
                foreach (Collider c in all)
                {
                    if (c == own || !(c.isTrigger || own.isTrigger) || c.attachedRigidbody == rb) continue;
                    if (!Overlap(ob, c.bounds) || now.Contains((c, own))) continue;
                    now.Add((own, c));
                    if (touching.Contains((own, c))) continue;
                    // Only OnTriggerEnter is ever sent. Unity also sends OnTriggerStay every step
                    // while the pair overlaps, and OnTriggerExit when it parts.
                    foreach (MonoBehaviour m in own.gameObject.GetComponents<MonoBehaviour>()) Engine.Send(m, "OnTriggerEnter", c);
                    if (Object.Alive(c)) foreach (MonoBehaviour m in c.gameObject.GetComponents<MonoBehaviour>()) Engine.Send(m, "OnTriggerEnter", own);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>A body whose bottom sank into a solid box is lifted onto its top, and stops falling; a box
        /// standing steeper than 60 degrees (a wall) pushes it out through its nearest face and stops it there.</summary>
        static void PushOut(Rigidbody rb, Collider own, List<Collider> all)
        {
            Bounds ob = own.bounds;
            Vector3 bottom = new Vector3(ob.center.x, ob.min.y, ob.center.z);
            foreach (Collider c in all)
            {
                if (c.isTrigger || c == own || c.attachedRigidbody == rb || !c.Contains(bottom)) continue;
                if (Math.Abs(c.transform.up.y) < 0.5f)
                {
                    Vector3 exit = c.ExitOf(bottom), normal = exit.normalized;
                    rb.transform.position += exit;
                    bottom += exit;
                    float into = Vector3.Dot(rb.velocity, normal);
                    if (into < 0) rb.velocity -= normal * into;
                    continue;
                }
                var down = new Ray(new Vector3(bottom.x, c.bounds.max.y + 1f, bottom.z), Vector3.down);
                if (!c.Raycast(down, float.PositiveInfinity, out float d)) continue;
                float lift = down.GetPoint(d).y - bottom.y;
                if (lift <= 0) continue;
                rb.transform.position += new Vector3(0, lift, 0);
                if (rb.velocity.y < 0) rb.velocity.y = 0;
                bottom.y += lift;
            }
        }
    }
}
