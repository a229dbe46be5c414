// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider, Rigidbody, RaycastHit, CollisionFlags (Unity 4): world shapes from position, rotation, lossyScale.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest ancestor, or null.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>The world shape; false when the collider has none.</summary>
        internal virtual bool GetShape(out PhysShape shape) { shape = default; return false; }

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        internal static float MaxOf(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool GetShape(out PhysShape shape)
        {
            Transform t = transform; Vector3 s = t.lossyScale; Quaternion q = t.rotation;
            shape = PhysShape.Box(t.position + q * Vector3.Scale(center, s), q, Abs(Vector3.Scale(size, s)) * 0.5f);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override bool GetShape(out PhysShape shape)
        {
            Transform t = transform; Vector3 s = t.lossyScale;
            Vector3 c = t.position + t.rotation * Vector3.Scale(center, s);
            shape = PhysShape.Rounded(c, c, Math.Abs(radius) * MaxOf(s));
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis of the capsule: 0 = X, 1 = Y, 2 = Z (local).</summary>
        public int direction { get; set; } = 1;

        internal override bool GetShape(out PhysShape shape)
        {
            Transform t = transform; Vector3 s = Abs(t.lossyScale); Quaternion q = t.rotation;
            int d = Mathf.Clamp(direction, 0, 2);
            Vector3 axis = Vector3.zero; axis[d] = 1f;
            float r = Math.Abs(radius) * Math.Max(s[(d + 1) % 3], s[(d + 2) % 3]);
            float half = Math.Max(0f, Math.Abs(height) * s[d] * 0.5f - r);
            Vector3 c = t.position + q * Vector3.Scale(center, t.lossyScale), w = q * axis * half;
            shape = PhysShape.Rounded(c - w, c + w, r);
            return true;
        }
    }

    /// <summary>A body marker: physics here has no dynamics; colliders find it through attachedRigidbody.</summary>
    public class Rigidbody : Component
    {
        /// <summary>
        /// isKinematic, useGravity and mass are only stored, and velocity keeps whatever was last
        /// assigned. Unlike Unity, nothing here applies gravity to a body or moves it by its
        /// velocity.
        /// </summary>
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }

    public struct RaycastHit
    {
        internal Vector3 m_Point, m_Normal; internal float m_Distance; internal Collider m_Collider;

        public Vector3 point { get => m_Point; set => m_Point = value; }
        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        /// <summary>The rigidbody's transform when the collider has one, otherwise the collider's.</summary>
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                Rigidbody rb = m_Collider.attachedRigidbody;
                return rb != null ? rb.transform : m_Collider.transform;
            }
        }
    }
}
