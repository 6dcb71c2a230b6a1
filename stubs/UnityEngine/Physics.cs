// Part of the stand-in for Unity's engine API (not Unity's code): colliders, rigidbodies, contacts and raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    Rigidbody rb = t.m_GameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>World-space axis-aligned bounds.</summary>
        public Bounds bounds => WorldBounds();

        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
        internal virtual float SmallestExtent() => 0f;
        internal virtual bool RaycastShape(Ray ray, float maxDistance, out float distance) { distance = 0; return false; }

        internal bool Usable => enabled && !destroyed && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    /// <summary>World radius = radius times the largest absolute lossy scale component.</summary>
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter => transform.position;
        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }

        internal override Bounds WorldBounds() { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); }
        internal override float SmallestExtent() => WorldRadius;

        internal override bool RaycastShape(Ray ray, float maxDistance, out float distance)
        {
            distance = 0;
            Vector3 c = WorldCenter, oc = ray.origin - c;
            float r = WorldRadius;
            float b = Vector3.Dot(oc, ray.direction), cc = Vector3.Dot(oc, oc) - r * r;
            if (cc <= 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxDistance) return false;
            distance = t;
            return true;
        }
    }

    /// <summary>An oriented box through the transform's rotation and lossy scale.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        internal void World(out Vector3 c, out Vector3[] axes, out Vector3 half)
        {
            Transform t = transform;
            c = t.position;
            Quaternion q = t.rotation;
            axes = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward };
            Vector3 s = Vector3.Scale(size, t.lossyScale) * 0.5f;
            half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }

        internal override Bounds WorldBounds()
        {
            World(out Vector3 c, out Vector3[] a, out Vector3 h);
            Vector3 e = Vector3.zero;
            for (int i = 0; i < 3; i++)
                e += new Vector3(Math.Abs(a[i].x), Math.Abs(a[i].y), Math.Abs(a[i].z)) * h[i];
            return new Bounds(c, e * 2f);
        }

        internal override float SmallestExtent()
        {
            World(out _, out _, out Vector3 h);
            return Math.Min(h.x, Math.Min(h.y, h.z));
        }

        internal override bool RaycastShape(Ray ray, float maxDistance, out float distance)
        {
            distance = 0;
            World(out Vector3 c, out Vector3[] a, out Vector3 h);
            Vector3 o = ray.origin - c;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float lo = Vector3.Dot(o, a[i]), ld = Vector3.Dot(ray.direction, a[i]);
                if (Math.Abs(ld) < 1e-9f)
                {
                    if (Math.Abs(lo) > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - lo) / ld, t2 = (h[i] - lo) / ld;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f || tmin > maxDistance) return false;
            distance = tmin;
            return true;
        }
    }

    [Flags]
    public enum RigidbodyConstraints { FreezePositionY = 4 }

    /// <summary>Moves its transform by velocity in the physics step; no gravity or drag is simulated, no collision response.</summary>
    public class Rigidbody : Component
    {
        [NonSerialized] internal Vector3 pendingVelocityChange;

        [field: NonSerialized] public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        /// <summary>A frozen position axis keeps its value; its velocity component is dropped.</summary>
        public RigidbodyConstraints constraints { get; set; }

        internal Vector3 Constrain(Vector3 v)
        {
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            return v;
        }

        /// <summary>Added to the velocity at the next physics step, as force * fixedDeltaTime (the mass is 1).</summary>
        public void AddForce(Vector3 force) => pendingVelocityChange += force * Time.fixedDeltaTime;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    /// <summary>Layer numbers: the built-in names, then any other name gets the next number from 8 on.</summary>
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        static int nextLayer = 8;

        int m_Mask;

        public int value => m_Mask;

        /// <summary>
        /// A name not yet known is given a new layer number in this stub, counting up from 8 to 31;
        /// Unity returns -1 for any name not set up as a layer in the project.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (layers)
            {
                if (!layers.TryGetValue(layerName, out int n))
                {
                    if (nextLayer > 31) return -1;
                    n = nextLayer++;
                    layers[layerName] = n;
                }
                return n;
            }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        /// <summary>Layer pairs that do not collide: the project's layer collision matrix, kept
        /// across Host.Reset like the layer names.</summary>
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        internal static void ResetState()
        {
            contacts.Clear();
        }

        static (Collider, Collider) Key(Collider a, Collider b) => a.instanceId < b.instanceId ? (a, b) : (b, a);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignoredLayers.Add(key); else ignoredLayers.Remove(key);
        }

        static List<Collider> UsableColliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Host.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components) if (c is Collider col && col.enabled) list.Add(col);
            }
            return list;
        }

        /// <summary>
        /// Moves non-kinematic bodies by velocity in substeps no longer than half their collider's
        /// smallest extent; after each substep raises OnTriggerEnter / OnCollisionEnter for pairs that
        /// newly overlap. A pair stays in contact (no new Enter) until it stops overlapping.
        /// </summary>
        internal static void Step(float dt)
        {
            var bodies = new List<Rigidbody>();
            foreach (GameObject go in Host.AllObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is Rigidbody rb) bodies.Add(rb);

            int steps = 1;
            foreach (Rigidbody rb in bodies)
            {
                if (!rb.isKinematic) rb.velocity = rb.Constrain(rb.velocity + rb.pendingVelocityChange);
                rb.pendingVelocityChange = Vector3.zero;
                if (rb.isKinematic) continue;
                float limit = float.PositiveInfinity;
                foreach (Component c in rb.gameObject.components)
                    if (c is Collider col && col.enabled) limit = Math.Min(limit, col.SmallestExtent() * 0.5f);
                if (limit > 1e-6f && !float.IsInfinity(limit))
                    steps = Math.Max(steps, (int)Math.Ceiling(rb.velocity.magnitude * dt / limit));
            }
            steps = Math.Min(steps, 1000);
            float h = dt / steps;
            for (int s = 0; s < steps; s++)
            {
                foreach (Rigidbody rb in bodies)
                    if (!rb.destroyed && !rb.isKinematic && rb.gameObject.activeInHierarchy)
                        rb.transform.position += rb.Constrain(rb.velocity) * h;
                DetectContacts(bodies);
            }
        }

        /// <summary>World shape of a collider, computed once per substep.</summary>
        sealed class Shape
        {
            public Collider c;
            public Rigidbody body;
            public bool dynamic, sphere;
            public Vector3 center, half;
            public float radius;
            public Vector3[] axes;
            public Bounds aabb;

            public Shape(Collider col)
            {
                c = col;
                body = col.attachedRigidbody;
                dynamic = body != null && !body.isKinematic;
                if (col is SphereCollider s) { sphere = true; center = s.WorldCenter; radius = s.WorldRadius; }
                else if (col is BoxCollider b) b.World(out center, out axes, out half);
                aabb = col.bounds;
            }
        }

        static void DetectContacts(List<Rigidbody> bodies)
        {
            var shapes = new List<Shape>();
            foreach (Collider c in UsableColliders()) shapes.Add(new Shape(c));
            var current = new HashSet<(Collider, Collider)>();
            foreach (Shape a in shapes)
            {
                if (a.body == null || a.body.destroyed) continue;
                foreach (Shape b in shapes)
                {
                    if (!a.c.Usable) break;
                    if (ReferenceEquals(a, b) || ReferenceEquals(a.body, b.body) || ReferenceEquals(a.c.m_GameObject, b.c.m_GameObject)) continue;
                    if (!(a.c.isTrigger || b.c.isTrigger || a.dynamic || b.dynamic)) continue;
                    var key = Key(a.c, b.c);
                    int la = a.c.gameObject.layer, lb = b.c.gameObject.layer;
                    if (current.Contains(key) || ignoredLayers.Contains((Math.Min(la, lb), Math.Max(la, lb))) || !b.c.Usable) continue;
                    if (!a.aabb.Intersects(b.aabb) || !Overlap(a, b)) continue;
                    current.Add(key);
                    if (contacts.Add(key)) Raise(a.c, b.c);
                }
            }
            contacts.RemoveWhere(k => !current.Contains(k));
        }

        /// <summary>For a pair DetectContacts kept: a trigger on either side, or a moving body.</summary>
        static void Raise(Collider a, Collider b)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Host.SendMessage(a.gameObject, "OnTriggerEnter", b, true, SendMessageOptions.DontRequireReceiver);
                Host.SendMessage(b.gameObject, "OnTriggerEnter", a, true, SendMessageOptions.DontRequireReceiver);
                return;
            }
            Host.SendMessage(a.gameObject, "OnCollisionEnter", new Collision { collider = b }, true, SendMessageOptions.DontRequireReceiver);
            Host.SendMessage(b.gameObject, "OnCollisionEnter", new Collision { collider = a }, true, SendMessageOptions.DontRequireReceiver);
        }

        static bool Overlap(Shape a, Shape b)
        {
            bool aKnown = a.sphere || a.axes != null, bKnown = b.sphere || b.axes != null;
            if (!aKnown || !bKnown) return true;
            if (a.sphere && b.sphere) return (a.center - b.center).sqrMagnitude < (a.radius + b.radius) * (a.radius + b.radius);
            if (a.sphere) return SphereBox(a.center, a.radius, b.center, b.axes, b.half);
            if (b.sphere) return SphereBox(b.center, b.radius, a.center, a.axes, a.half);
            return BoxBox(a.center, a.axes, a.half, b.center, b.axes, b.half);
        }

        static bool SphereBox(Vector3 p, float r, Vector3 c, Vector3[] axes, Vector3 h)
        {
            Vector3 d = p - c, closest = c;
            for (int i = 0; i < 3; i++) closest += axes[i] * Mathf.Clamp(Vector3.Dot(d, axes[i]), -h[i], h[i]);
            return (closest - p).sqrMagnitude < r * r;
        }

        static bool BoxBox(Vector3 ca, Vector3[] A, Vector3 ha, Vector3 cb, Vector3[] B, Vector3 hb)
        {
            Vector3 t = cb - ca;
            var axes = new List<Vector3>(15);
            axes.AddRange(A);
            axes.AddRange(B);
            foreach (Vector3 x in A) foreach (Vector3 y in B) axes.Add(Vector3.Cross(x, y));
            foreach (Vector3 l in axes)
            {
                if (l.sqrMagnitude < 1e-10f) continue;
                float pa = 0, pb = 0;
                for (int i = 0; i < 3; i++) { pa += Math.Abs(Vector3.Dot(A[i], l)) * ha[i]; pb += Math.Abs(Vector3.Dot(B[i], l)) * hb[i]; }
                if (Math.Abs(Vector3.Dot(t, l)) >= pa + pb) return false;
            }
            return true;
        }

        static bool Cast(Ray ray, float maxDistance, int layerMask, out RaycastHit best)
        {
            best = new RaycastHit();
            bool found = false;
            foreach (GameObject go in Host.AllObjects())
            {
                if (!go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) continue;
                foreach (Component c in go.components)
                {
                    if (!(c is Collider col) || !col.enabled) continue;
                    if (!col.RaycastShape(ray, maxDistance, out float d)) continue;
                    if (found && d >= best.distance) continue;
                    best = new RaycastHit { collider = col, distance = d, point = ray.GetPoint(d) };
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray, maxDistance, layerMask, out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(new Ray(origin, direction), maxDistance, layerMask, out hitInfo);
    }
}
