// Stand-in for UnityEngine.Transform (Unity 4): hierarchy and local/world position, rotation, scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 m_lp;
        internal Quaternion m_lr = Quaternion.identity;
        internal Vector3 m_ls = Vector3.one;

        internal Transform() { }

        // ---- hierarchy
        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (Object.IsNull(p)) p = null;
            if (ReferenceEquals(p, m_parent)) return;
            for (var t = p; t != null; t = t.m_parent)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot parent " + name + " under its own child"); return; }
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            if (m_parent != null) m_parent.children.Remove(this);
            m_parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                m_ls = p == null ? ws : TransformMath.Div(ws, p.lossyScale);
            }
            Engine.RefreshTree(go);
        }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0 || part == ".") continue;
                Transform next = null;
                foreach (var c in t.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_parent) if (ReferenceEquals(t, p)) return true; return false; }
        public void DetachChildren() { foreach (var c in children.ToArray()) c.parent = null; }

        // ---- local
        public Vector3 localPosition { get { return m_lp; } set { m_lp = value; } }
        public Quaternion localRotation { get { return m_lr; } set { m_lr = value; } }
        public Vector3 localScale { get { return m_ls; } set { m_ls = value; } }
        public Vector3 localEulerAngles { get { return TransformMath.ToEuler(m_lr); } set { m_lr = Quaternion.Euler(value.x, value.y, value.z); } }

        // ---- world
        public Vector3 position
        {
            get { return m_parent == null ? m_lp : m_parent.TransformPoint(m_lp); }
            set { m_lp = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_parent == null ? m_lr : m_parent.rotation * m_lr; }
            set { m_lr = m_parent == null ? value : TransformMath.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return TransformMath.ToEuler(rotation); } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
        /// <summary>
        /// Parent scales multiply per axis here, with rotation between levels ignored, so under a
        /// rotated parent with non-uniform scale this differs from Unity, whose lossy scale comes
        /// from the full world matrix. SetParent divides by this same value.
        /// </summary>
        public Vector3 lossyScale { get { return m_parent == null ? m_ls : Vector3.Scale(m_parent.lossyScale, m_ls); } }
        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }
        public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_lr * Vector3.Scale(m_ls, p) + m_lp;
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            return TransformMath.Div(TransformMath.Inverse(m_lr) * (v - m_lp), m_ls);
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return TransformMath.Inverse(rotation) * d; }

        // ---- motion
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.World ? translation : TransformDirection(translation));
        }
        public void Translate(Vector3 translation, Transform relativeTo)
        {
            position = position + (Object.IsNull(relativeTo) ? translation : relativeTo.TransformDirection(translation));
        }
        public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
            if (relativeTo == Space.Self) m_lr = m_lr * q;
            else rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position, new Vector3(0, 1, 0)); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, new Vector3(0, 1, 0)); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.x * d.x + d.y * d.y + d.z * d.z < 1e-12f) return;
            rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    // Small vector/quaternion helpers the transform needs beyond the maths API the game calls.
    internal static class TransformMath
    {
        public static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0) return Quaternion.identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }
        // Unity's Euler order: Z, then X, then Y (q = qy * qx * qz); degrees in [0, 360).
        public static Vector3 ToEuler(Quaternion q)
        {
            double x = q.x, y = q.y, z = q.z, w = q.w;
            double sx = 2 * (w * x - y * z);
            double ex, ey, ez;
            if (sx > 0.99999) { ex = Math.PI / 2; ey = 2 * Math.Atan2(y, w); ez = 0; }
            else if (sx < -0.99999) { ex = -Math.PI / 2; ey = 2 * Math.Atan2(y, w); ez = 0; }
            else
            {
                ex = Math.Asin(sx);
                ey = Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
                ez = Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
            }
            return new Vector3(Deg(ex), Deg(ey), Deg(ez));
        }
        static float Deg(double r)
        {
            double d = r * 180.0 / Math.PI % 360.0;
            if (d < 0) d += 360.0;
            if (d >= 359.9999) d = 0;
            return (float)d;
        }
    }
}
