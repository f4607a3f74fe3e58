// Stand-in for Unity's physics: BoxCollider (bounds: the axis-aligned box around the turned box), Rigidbody, Physics.Raycast/Linecast and trigger events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        private bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set { m_Enabled = value; Engine.version++; } }
        public bool isTrigger;
        static int idCounter;
        [NonSerialized] int id;
        internal int Id => id != 0 ? id : (id = ++idCounter);
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentInternal)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Quaternion r = transform.rotation;
                Vector3 c = transform.TransformPoint(center);
                // The world box around the turned box: each turned edge adds its reach on every axis.
                Vector3 x = r * new Vector3(size.x * s.x, 0, 0), y = r * new Vector3(0, size.y * s.y, 0), z = r * new Vector3(0, 0, size.z * s.z);
                return new Bounds(c, new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                    Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z)));
            }
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// The position is set at once, while Unity moves the body during the next physics step;
        /// Rigidbody here has no mass, velocity or gravity.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static bool queriesHitTriggers = true;

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void ResetState()
        {
            touching.Clear();
            queriesHitTriggers = true;
        }

        static List<Collider> cached;
        static int cachedVersion = -1;

        // Active colliders, rebuilt when objects are added, removed, (de)activated or reparented.
        static List<Collider> ActiveColliders()
        {
            if (cached != null && cachedVersion == Engine.version) return cached;
            var list = new List<Collider>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is Collider col && col.enabled && !col.destroyed) list.Add(col);
            }
            cachedVersion = Engine.version;
            return cached = list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(start, end - start, (end - start).magnitude, layerMask, queryTriggerInteraction, out hitInfo);

        /// <summary>
        /// Each collider is tested by its world axis-aligned bounds rather than its true shape, so
        /// a turned box can be hit in the corners of its enclosing box, unlike in Unity.
        /// </summary>
        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hit)
        {
            hit = default;
            float len = direction.magnitude;
            if (len < 1e-9f) return false;
            Vector3 d = direction / len;
            bool hitTriggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            float best = float.PositiveInfinity;
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !hitTriggers) continue;
                Bounds b = c.bounds;
                if (!Slab(origin, d, b.min, b.max, out float t)) continue;
                if (t > maxDistance || t >= best) continue;
                best = t;
                hit = new RaycastHit { collider = c, point = origin + d * t };
            }
            return hit.collider != null;
        }

        // Entry distance of a ray into a box; false if it misses or starts inside.
        static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter)
        {
            tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = Axis(o, axis), da = Axis(d, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tEnter) tEnter = t1;
                if (t2 < tExit) tExit = t2;
            }
            return tEnter >= 0 && tEnter <= tExit;
        }

        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        /// <summary>
        /// Pairs are matched by overlapping bounds, not true shapes, and only OnTriggerEnter and
        /// OnTriggerExit are sent; Unity also sends OnTriggerStay each physics step and collision
        /// messages for solid contacts, which this stub never sends.
        /// </summary>
        internal static void CheckTriggers()
        {
            List<Collider> all = ActiveColliders();
            var bounds = new Dictionary<Collider, Bounds>();
            var rbs = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in all) { bounds[c] = c.bounds; rbs[c] = c.attachedRigidbody; }
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                Collider a = all[i];
                if (!a.isTrigger && rbs[a] == null) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    Collider b = all[j];
                    if (i == j || (j < i && (b.isTrigger || rbs[b] != null))) continue;
                    if (!(a.isTrigger || b.isTrigger) || (rbs[a] == null && rbs[b] == null)) continue;
                    if (rbs[a] != null && rbs[a] == rbs[b]) continue;
                    if (!Overlap(bounds[a], bounds[b])) continue;
                    var key = a.Id < b.Id ? (a, b) : (b, a);
                    now.Add(key);
                }
            }
            foreach (var pair in now)
                if (!touching.Contains(pair)) Send(pair, m => m.OnTriggerEnter);
            foreach (var pair in touching)
                if (!now.Contains(pair) && Alive(pair.Item1) && Alive(pair.Item2)) Send(pair, m => m.OnTriggerExit);
            touching.Clear();
            touching.UnionWith(now);
        }

        static bool Alive(Collider c) => !Object.IsNull(c) && c.enabled && c.gameObject.activeInHierarchy;

        static void Send((Collider a, Collider b) pair, Func<Engine.Messages, System.Reflection.MethodInfo> pick)
        {
            void To(Collider self, Collider other)
            {
                if (!Alive(self) || !Alive(other)) return;
                Engine.SendToObject(self.gameObject, pick, other, false);
                Rigidbody rb = self.attachedRigidbody;
                if (rb != null && rb.gameObject != self.gameObject) Engine.SendToObject(rb.gameObject, pick, other, false);
            }
            To(pair.a, pair.b);
            To(pair.b, pair.a);
        }
    }
}
