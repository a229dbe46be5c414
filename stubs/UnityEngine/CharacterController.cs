// Stand-in for UnityEngine.CharacterController (Unity 4): an upright capsule that Move() slides over other objects' solid colliders; isGrounded after a move stopped from below.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>
        /// Move never reads slopeLimit, stepOffset or skinWidth, so they change nothing here,
        /// whereas in Unity they decide which slopes and steps the controller climbs and how wide
        /// its contact skin is.
        /// </summary>
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;

        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        public Vector3 velocity { get; private set; }

        // Capsule in world space for the transform at 'pos': core segment offset, half length, radius.
        void Dims(Vector3 pos, out Vector3 mid, out float half, out float r)
        {
            Vector3 s = transform.lossyScale;
            r = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            half = Math.Max(0f, Math.Abs(height) * Math.Abs(s.y) * 0.5f - r);
            mid = pos + Vector3.Scale(center, s);
        }

        internal override bool GetShape(out PhysShape shape)
        {
            Dims(transform.position, out Vector3 mid, out float half, out float r);
            shape = PhysShape.Rounded(mid - Vector3.up * half, mid + Vector3.up * half, r);
            return true;
        }

        /// <summary>
        /// Move sends no OnControllerColliderHit to the object's scripts, unlike Unity, which sends
        /// it for each collider that the controller hits during a Move.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            CollisionFlags flags = CollisionFlags.None;
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogError("CharacterController.Move called on inactive controller");
                return flags;
            }
            Transform tr = transform;
            Vector3 start = tr.position, pos = start;
            Dims(pos, out Vector3 mid, out float half, out float r);
            Vector3 off = mid - pos, up = Vector3.up * half;

            // Colliders that the swept capsule can reach: non-trigger, not part of this object's hierarchy.
            Vector3 ext = new Vector3(r, half + r, r) + Vector3.one * 0.01f;
            Vector3 bmin = Vector3.Min(mid, mid + motion) - ext, bmax = Vector3.Max(mid, mid + motion) + ext;
            var shapes = new List<PhysShape>();
            foreach (Collider c in Physics.LiveColliders())
            {
                if (c == this || c.isTrigger || IsInHierarchy(c.transform, tr)) continue;
                if (c.GetShape(out PhysShape s) && PhysGeo.AabbOverlap(s, bmin, bmax)) shapes.Add(s);
            }

            float len = motion.magnitude;
            int steps = Math.Min(400, Math.Max(1, (int)Math.Ceiling(len / Math.Max(r * 0.5f, 0.02f))));
            Vector3 step = motion / steps;
            for (int i = 0; i < steps; i++)
            {
                pos += step;
                for (int pass = 0; pass < 4; pass++)
                {
                    bool pushed = false;
                    foreach (PhysShape s in shapes)
                    {
                        Vector3 m = pos + off;
                        float d = PhysGeo.SegSD(s, m - up, m + up, out Vector3 p);
                        float pen = r - d;
                        if (pen <= 1e-5f) continue;
                        Vector3 n = PhysGeo.NormalAt(s, p, -motion.normalized);
                        pos += n * pen;
                        pushed = true;
                        flags |= n.y > 0.5f ? CollisionFlags.Below : n.y < -0.5f ? CollisionFlags.Above : CollisionFlags.Sides;
                    }
                    if (!pushed) break;
                }
            }
            tr.position = pos;
            collisionFlags = flags;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            float dt = Time.deltaTime;
            velocity = dt > 0f ? (pos - start) / dt : Vector3.zero;
            return flags;
        }

        static bool IsInHierarchy(Transform t, Transform root)
        {
            for (; t != null; t = t.parent) if (t == root) return true;
            return false;
        }
    }
}
