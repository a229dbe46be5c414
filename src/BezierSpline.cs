using UnityEngine;

/// <summary>
/// Path made of cubic Bezier curves joined end to end: points[0..3] is the first curve, and each
/// next curve reuses the last point of the one before (3 more points per curve). t runs 0..1 over
/// the whole path. Arc length is read from a sampled table built on first use.
/// </summary>
public class BezierSpline : MonoBehaviour
{
    public Vector3[] points;

    // Samples per curve for the arc-length table.
    private const int SamplesPerCurve = 64;

    // d_lengths[i] is the length from the start to t = i / (d_lengths.Length - 1).
    private float[] d_lengths;

    private int CurveCount
    {
        get { return points == null ? 0 : (points.Length - 1) / 3; }
    }

    // Maps a path t to the first point index of its curve and the t inside that curve.
    private int CurveIndex(ref float t)
    {
        int i;
        if (t >= 1f)
        {
            t = 1f;
            i = CurveCount - 1;
        }
        else
        {
            t = Mathf.Clamp01(t) * CurveCount;
            i = (int)t;
            t -= i;
        }
        return i * 3;
    }

    public Vector3 GetPoint(float t)
    {
        if (CurveCount < 1)
            return transform.position;
        int i = CurveIndex(ref t);
        return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
    }

    private Vector3 GetVelocity(float t)
    {
        if (CurveCount < 1)
            return transform.forward;
        int i = CurveIndex(ref t);
        return transform.TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
    }

    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }

    public float totalLength
    {
        get
        {
            float[] lengths = Lengths();
            return lengths[lengths.Length - 1];
        }
    }

    public float GetLengthByTime(float t)
    {
        float[] lengths = Lengths();
        float f = Mathf.Clamp01(t) * (lengths.Length - 1);
        int i = Mathf.Min((int)f, lengths.Length - 2);
        return Mathf.Lerp(lengths[i], lengths[i + 1], f - i);
    }

    public float GetTimeByLength(float length)
    {
        float[] lengths = Lengths();
        int last = lengths.Length - 1;
        if (length <= 0f)
            return 0f;
        if (length >= lengths[last])
            return 1f;

        // Binary search for the sample span holding the length, then interpolate inside it.
        int lo = 0, hi = last;
        while (hi - lo > 1)
        {
            int mid = (lo + hi) / 2;
            if (lengths[mid] < length)
                lo = mid;
            else
                hi = mid;
        }
        float span = lengths[hi] - lengths[lo];
        float f = span > 0f ? (length - lengths[lo]) / span : 0f;
        return (lo + f) / last;
    }

    // Samples the path in world space; lengths do not change when the segment is moved or turned.
    private float[] Lengths()
    {
        if (d_lengths == null || d_lengths.Length < 2)
        {
            int count = Mathf.Max(1, CurveCount) * SamplesPerCurve;
            d_lengths = new float[count + 1];
            Vector3 prev = GetPoint(0f);
            for (int i = 1; i <= count; i++)
            {
                Vector3 p = GetPoint((float)i / count);
                d_lengths[i] = d_lengths[i - 1] + Vector3.Distance(prev, p);
                prev = p;
            }
        }
        return d_lengths;
    }
}
