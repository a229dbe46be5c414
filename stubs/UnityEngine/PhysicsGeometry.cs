// Stand-in for PhysX geometry under UnityEngine.Physics (Unity 4, internal): oriented boxes and spheres/capsules, signed distances, rays, overlaps, sweeps.
using System;

namespace UnityEngine
{
    /// <summary>A collider's world shape: an oriented box, or a segment a-b inflated by r (sphere when a==b).</summary>
    internal struct PhysShape
    {
        public bool box;
        public Vector3 c, h;               // box centre and half extents (local axes)
        public Quaternion rot, inv;        // box rotation and its inverse
        public Vector3 a, b; public float r; // rounded segment
        public Vector3 min, max;           // world AABB

        public static PhysShape Box(Vector3 c, Quaternion rot, Vector3 h)
        {
            var s = new PhysShape { box = true, c = c, rot = rot, inv = Quaternion.Inverse(rot), h = h };
            Vector3 ax = rot * new Vector3(h.x, 0, 0), ay = rot * new Vector3(0, h.y, 0), az = rot * new Vector3(0, 0, h.z);
            Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            s.min = c - e; s.max = c + e;
            return s;
        }

        public static PhysShape Rounded(Vector3 a, Vector3 b, float r)
        {
            var s = new PhysShape { box = false, a = a, b = b, r = r, rot = Quaternion.identity, inv = Quaternion.identity };
            Vector3 e = new Vector3(r, r, r);
            s.min = Vector3.Min(a, b) - e; s.max = Vector3.Max(a, b) + e;
            return s;
        }

        public Vector3 Center => box ? c : (a + b) * 0.5f;
        public float BoundRadius => box ? h.magnitude : (b - a).magnitude * 0.5f + r;
    }

    internal static class PhysGeo
    {
        const int Iter = 50;
        static readonly double Phi = (Math.Sqrt(5) - 1) / 2;

        public static bool AabbOverlap(in PhysShape s, Vector3 min, Vector3 max) =>
            s.min.x <= max.x && s.max.x >= min.x && s.min.y <= max.y && s.max.y >= min.y && s.min.z <= max.z && s.max.z >= min.z;

        static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a; float l = Vector3.Dot(ab, ab);
            if (l < 1e-12f) return a;
            float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
            return a + ab * t;
        }

        /// <summary>Signed distance from p to the shape's surface (negative inside) and the outward normal there.</summary>
        public static float SD(in PhysShape s, Vector3 p, out Vector3 n)
        {
            if (!s.box)
            {
                Vector3 q = ClosestOnSegment(s.a, s.b, p), d = p - q;
                float m = d.magnitude;
                n = m > 1e-7f ? d / m : Vector3.up;
                return m - s.r;
            }
            Vector3 l = s.inv * (p - s.c);
            float qx = Math.Abs(l.x) - s.h.x, qy = Math.Abs(l.y) - s.h.y, qz = Math.Abs(l.z) - s.h.z;
            if (qx > 0 || qy > 0 || qz > 0)
            {
                Vector3 o = new Vector3(Math.Max(qx, 0) * Sgn(l.x), Math.Max(qy, 0) * Sgn(l.y), Math.Max(qz, 0) * Sgn(l.z));
                float m = o.magnitude;
                n = s.rot * (o / m);
                return m;
            }
            if (qx >= qy && qx >= qz) { n = s.rot * new Vector3(Sgn(l.x), 0, 0); return qx; }
            if (qy >= qz) { n = s.rot * new Vector3(0, Sgn(l.y), 0); return qy; }
            n = s.rot * new Vector3(0, 0, Sgn(l.z)); return qz;
        }

        public static float SD(in PhysShape s, Vector3 p) => SD(s, p, out _);

        static float Sgn(float v) => v < 0 ? -1f : 1f;

        /// <summary>Minimises a convex function on [lo, hi] (golden section); returns the argument.</summary>
        static double MinConvex(Func<double, double> f, double lo, double hi, out double fmin)
        {
            double x1 = hi - Phi * (hi - lo), x2 = lo + Phi * (hi - lo), f1 = f(x1), f2 = f(x2);
            for (int i = 0; i < Iter; i++)
            {
                if (f1 <= f2) { hi = x2; x2 = x1; f2 = f1; x1 = hi - Phi * (hi - lo); f1 = f(x1); }
                else { lo = x1; x1 = x2; f1 = f2; x2 = lo + Phi * (hi - lo); f2 = f(x2); }
            }
            double xm = (lo + hi) / 2, fm = f(xm);
            double flo = f(lo), fhi = f(hi);
            fmin = fm;
            if (flo < fmin) { fmin = flo; xm = lo; }
            if (fhi < fmin) { fmin = fhi; xm = hi; }
            return xm;
        }

        /// <summary>Smallest t in [0, tFar] where the convex f(t) reaches 0 (f(0) > 0 assumed).</summary>
        static bool FirstRoot(Func<double, double> f, double tFar, out double t)
        {
            t = 0;
            if (tFar <= 0) return false;
            double tm = MinConvex(f, 0, tFar, out double fm);
            if (fm > 1e-6) return false;
            double lo = 0, hi = tm;
            for (int i = 0; i < 60; i++) { double mid = (lo + hi) / 2; if (f(mid) > 0) lo = mid; else hi = mid; }
            t = hi;
            return true;
        }

        /// <summary>Closest points between segments p1-q1 and p2-q2 (s, t the parameters).</summary>
        static void SegSeg(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s, t;
            if (a <= 1e-12f && e <= 1e-12f) { c1 = p1; c2 = p2; return; }
            if (a <= 1e-12f) { s = 0; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 1e-12f) { t = 0; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0) { t = 0; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1) { t = 1; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            c1 = p1 + d1 * s; c2 = p2 + d2 * t;
        }

        /// <summary>Minimum signed distance from the segment a-b to the shape; p = the segment's point there.</summary>
        public static float SegSD(in PhysShape s, Vector3 a, Vector3 b, out Vector3 p)
        {
            if (!s.box)
            {
                SegSeg(a, b, s.a, s.b, out p, out Vector3 q);
                return (p - q).magnitude - s.r;
            }
            if ((b - a).sqrMagnitude < 1e-12f) { p = a; return SD(s, a); }
            PhysShape sh = s;
            double tm = MinConvex(x => SD(sh, a + (b - a) * (float)x), 0, 1, out double fm);
            p = a + (b - a) * (float)tm;
            return (float)fm;
        }

        /// <summary>Outward normal at the point of the shape nearest p (for rounded shapes also when p lies on the core segment).</summary>
        public static Vector3 NormalAt(in PhysShape s, Vector3 p, Vector3 fallback)
        {
            if (!s.box)
            {
                Vector3 d = p - ClosestOnSegment(s.a, s.b, p);
                return d.sqrMagnitude > 1e-14f ? d.normalized : fallback;
            }
            SD(s, p, out Vector3 n);
            return n;
        }

        /// <summary>Ray (unit direction d) against the shape; a ray that starts inside does not hit.</summary>
        public static bool Raycast(in PhysShape s, Vector3 o, Vector3 d, float maxDist, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            if (s.box)
            {
                Vector3 lo = s.inv * (o - s.c), ld = s.inv * d;
                double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity; int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    double oi = lo[i], di = ld[i], hi = s.h[i];
                    if (Math.Abs(di) < 1e-12) { if (Math.Abs(oi) > hi) return false; continue; }
                    double t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tmin) { tmin = t1; axis = i; }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax) return false;
                }
                if (axis < 0 || tmin < 0 || tmin > maxDist) return false;
                Vector3 nl = Vector3.zero; nl[axis] = ld[axis] > 0 ? -1f : 1f;
                dist = (float)tmin; normal = s.rot * nl;
                return true;
            }
            if (SD(s, o) <= 0) return false;
            PhysShape sh = s;
            double far = Math.Min(maxDist, Vector3.Dot(s.Center - o, d) + s.BoundRadius);
            // The hit distance comes from a golden-section minimisation and bisection, so it is
            // exact only to their iteration limits, whereas PhysX intersects rays with spheres and
            // capsules in closed form.
            if (!FirstRoot(x => SD(sh, o + d * (float)x), far, out double t)) return false;
            dist = (float)t;
            normal = NormalAt(s, o + d * dist, -d);
            return true;
        }

        /// <summary>Do the two shapes touch or overlap?</summary>
        public static bool Overlap(in PhysShape s1, in PhysShape s2)
        {
            if (!s1.box) return SegSD(s2, s1.a, s1.b, out _) <= s1.r;
            if (!s2.box) return SegSD(s1, s2.a, s2.b, out _) <= s2.r;
            // Separating axis test for two oriented boxes.
            Vector3[] A = { s1.rot * Vector3.right, s1.rot * Vector3.up, s1.rot * Vector3.forward };
            Vector3[] B = { s2.rot * Vector3.right, s2.rot * Vector3.up, s2.rot * Vector3.forward };
            Vector3 T = s2.c - s1.c, h1 = s1.h, h2 = s2.h;
            bool Sep(Vector3 L)
            {
                if (L.sqrMagnitude < 1e-10f) return false;
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++) { ra += Math.Abs(Vector3.Dot(A[i], L)) * h1[i]; rb += Math.Abs(Vector3.Dot(B[i], L)) * h2[i]; }
                return Math.Abs(Vector3.Dot(T, L)) > ra + rb;
            }
            for (int i = 0; i < 3; i++) { if (Sep(A[i]) || Sep(B[i])) return false; }
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) if (Sep(Vector3.Cross(A[i], B[j]))) return false;
            return true;
        }

        /// <summary>Sweeps the capsule p1-p2 (radius r) along the unit direction d up to maxDist. A capsule
        /// that overlaps at the start hits at distance 0.</summary>
        public static bool Sweep(in PhysShape s, Vector3 p1, Vector3 p2, float r, Vector3 d, float maxDist, out float dist, out Vector3 point, out Vector3 normal)
        {
            PhysShape sh = s;
            double g(double x) { Vector3 off = d * (float)x; return SegSD(sh, p1 + off, p2 + off, out _) - r; }
            double t = 0;
            if (g(0) > 0)
            {
                Vector3 mid = (p1 + p2) * 0.5f;
                double far = Math.Min(maxDist, Vector3.Dot(s.Center - mid, d) + s.BoundRadius + (p2 - p1).magnitude * 0.5f + r);
                // The time of first contact is likewise found numerically, and a contact whose
                // minimum clearance stays above 1e-6 counts as a miss, so grazing sweeps can
                // differ slightly from PhysX.
                if (!FirstRoot(g, far, out t)) { dist = 0; point = normal = Vector3.zero; return false; }
            }
            Vector3 o = d * (float)t;
            float sd = SegSD(s, p1 + o, p2 + o, out Vector3 p);
            normal = NormalAt(s, p, -d);
            point = p - normal * sd;
            dist = (float)t;
            return true;
        }
    }
}
