// Stand-in for UnityEngine.Physics (Unity 4): Raycast, OverlapSphere, CapsuleCastAll over the scene's enabled colliders (layer masks, triggers included) and per-frame OnTriggerEnter.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        /// <summary>Whether ray casts, sweeps and overlaps report trigger colliders (Unity 4 default: true).</summary>
        public static bool raycastsHitTriggers { get; set; } = true;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // ---- the scene's colliders ----

        /// <summary>Enabled colliders on active objects of the scene (prefab assets excluded).</summary>
        internal static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.inScene || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is Collider col && !col.destroyed && col.enabled) list.Add(col);
            }
            return list;
        }

        static IEnumerable<(Collider c, PhysShape s)> Candidates(int layerMask, Vector3 min, Vector3 max)
        {
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !raycastsHitTriggers) continue;
                if (c.GetShape(out PhysShape s) && PhysGeo.AabbOverlap(s, min, max)) yield return (c, s);
            }
        }

        static void Box(Vector3 a, Vector3 b, float pad, out Vector3 min, out Vector3 max)
        {
            // An infinite cast is bounded by a large box; shapes beyond it are not reached.
            const float Big = 1e7f;
            a = Clamp(a, Big); b = Clamp(b, Big);
            Vector3 p = new Vector3(pad, pad, pad);
            min = Vector3.Min(a, b) - p; max = Vector3.Max(a, b) + p;
        }
        static Vector3 Clamp(Vector3 v, float m) => new Vector3(Mathf.Clamp(v.x, -m, m), Mathf.Clamp(v.y, -m, m), Mathf.Clamp(v.z, -m, m));

        // ---- ray casts ----

        static List<RaycastHit> RayAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-20f || distance < 0f) return hits;
            Vector3 d = direction.normalized;
            float far = float.IsInfinity(distance) ? 1e7f : distance;
            Box(origin, origin + d * far, 0.001f, out Vector3 min, out Vector3 max);
            foreach (var (c, s) in Candidates(layerMask, min, max))
                if (PhysGeo.Raycast(s, origin, d, distance, out float t, out Vector3 n))
                    hits.Add(new RaycastHit { m_Point = origin + d * t, m_Normal = n, m_Distance = t, m_Collider = c });
            // Sorting puts the nearest hit first, which the single-hit Raycast overloads take as
            // the closest; Unity's RaycastAll returns its hits in no set order, unlike this sorted
            // list.
            hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => RayAll(origin, direction, distance, layerMask).Count > 0;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RayAll(origin, direction, distance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, distance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => RayAll(origin, direction, distance, layerMask).ToArray();

        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => RaycastAll(ray.origin, ray.direction, distance, layerMask);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
            => Raycast(start, end - start, (end - start).magnitude, layerMask);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

        // ---- overlaps and sweeps ----

        /// <summary>Colliders whose shape touches the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var result = new List<Collider>();
            var sphere = PhysShape.Rounded(position, position, radius);
            foreach (var (c, s) in Candidates(layerMask, sphere.min, sphere.max))
                if (PhysGeo.Overlap(sphere, s)) result.Add(c);
            return result.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
            => OverlapSphere(position, radius, layerMask).Length > 0;

        static List<RaycastHit> SweepAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-20f || distance < 0f) return hits;
            Vector3 d = direction.normalized;
            float far = float.IsInfinity(distance) ? 1e7f : distance;
            Box(Vector3.Min(point1, point2), Vector3.Max(point1, point2), radius + 0.001f, out Vector3 lo0, out Vector3 hi0);
            Box(Vector3.Min(point1, point2) + d * far, Vector3.Max(point1, point2) + d * far, radius + 0.001f, out Vector3 lo1, out Vector3 hi1);
            Vector3 lo = Vector3.Min(lo0, lo1), hi = Vector3.Max(hi0, hi1);
            foreach (var (c, s) in Candidates(layerMask, lo, hi))
                if (PhysGeo.Sweep(s, point1, point2, radius, d, far, out float t, out Vector3 p, out Vector3 n))
                    hits.Add(new RaycastHit { m_Point = p, m_Normal = n, m_Distance = t, m_Collider = c });
            // As with ray casts, sweep hits are sorted by distance here, while Unity's
            // CapsuleCastAll and SphereCastAll return their hits in no set order.
            hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
            return hits;
        }

        /// <summary>Every collider the capsule point1-point2 (radius) meets moving along direction; one
        /// already touching the capsule at the start is reported at distance 0.</summary>
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance = Mathf.Infinity, int layermask = DefaultRaycastLayers)
            => SweepAll(point1, point2, radius, direction, distance, layermask).ToArray();

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = SweepAll(point1, point2, radius, direction, distance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => SweepAll(origin, origin, radius, direction, distance, layerMask).ToArray();

        // ---- triggers ----

        sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) x, (Collider, Collider) y) =>
                (ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2)) || (ReferenceEquals(x.Item1, y.Item2) && ReferenceEquals(x.Item2, y.Item1));
            public int GetHashCode((Collider, Collider) p) => RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
        }

        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>(new PairComparer());

        /// <summary>Forgets which pairs touched (for an engine reset).</summary>
        internal static void ResetTriggers() => s_Touching = new HashSet<(Collider, Collider)>(new PairComparer());

        /// <summary>The project's layer collision matrix (its physics settings): the layer "Vehicle" (the vehicles'
        /// boarding boxes) meets only "Player"; every other pair of layers meets.</summary>
        static readonly int s_Vehicle = LayerMask.NameToLayer("Vehicle"), s_Player = LayerMask.NameToLayer("Player");
        static bool LayersMeet(int a, int b)
        {
            if (a == s_Vehicle) return b == s_Player;
            if (b == s_Vehicle) return a == s_Player;
            return true;
        }

        /// <summary>Once a frame: OnTriggerEnter(other) for each pair with a trigger that touches now and did not
        /// touch last frame, whose layers meet and one of which moves as a body (a Rigidbody or a CharacterController),
        /// to both objects and to the objects of their colliders' rigidbodies.</summary>
        static partial void Simulate()
        {
            // Unity sends trigger messages from its fixed-timestep physics step, which may run
            // zero or several times in one frame; here each call is a single pass.
            var items = new List<(Collider c, PhysShape s)>();
            foreach (Collider c in LiveColliders()) if (c.GetShape(out PhysShape s)) items.Add((c, s));
            // Sweep and prune along the axis where the shapes spread most (a runner's track is long in one axis).
            Vector3 lo = Vector3.one * float.MaxValue, hi = Vector3.one * float.MinValue;
            foreach (var it in items) { lo = Vector3.Min(lo, it.s.min); hi = Vector3.Max(hi, it.s.max); }
            Vector3 spread = hi - lo;
            int ax = spread.x >= spread.y && spread.x >= spread.z ? 0 : spread.y >= spread.z ? 1 : 2;
            items.Sort((x, y) => x.s.min[ax].CompareTo(y.s.min[ax]));

            var now = new HashSet<(Collider, Collider)>(new PairComparer());
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < items.Count; i++)
            {
                var (a, sa) = items[i];
                for (int j = i + 1; j < items.Count && items[j].s.min[ax] <= sa.max[ax]; j++)
                {
                    var (b, sb) = items[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (!PhysGeo.AabbOverlap(sa, sb.min, sb.max) || !PhysGeo.Overlap(sa, sb)) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    if (ra == null && rb == null && !(a is CharacterController) && !(b is CharacterController)) continue;
                    if (!LayersMeet(a.gameObject.layer, b.gameObject.layer)) continue;
                    now.Add((a, b));
                    if (!s_Touching.Contains((a, b))) entered.Add((a, b));
                }
            }
            // Pairs that stop touching are only dropped from the set, so no OnTriggerExit or
            // OnTriggerStay is ever sent, unlike Unity, which sends both.
            s_Touching = now;

            foreach (var (a, b) in entered)
            {
                SendEnter(a, b);
                SendEnter(b, a);
            }
        }

        static void SendEnter(Collider self, Collider other)
        {
            if (self == null || other == null) return;
            GameObject go = self.gameObject;
            Engine.Send(go, "OnTriggerEnter", other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.gameObject, go) && self != null && other != null)
                Engine.Send(rb.gameObject, "OnTriggerEnter", other);
        }
    }
}
