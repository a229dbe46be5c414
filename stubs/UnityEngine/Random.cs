// Stand-in for UnityEngine.Random (Unity 4): Range (int: max exclusive, float: max inclusive), value, points in unit shapes.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        static int s_Seed = System.Environment.TickCount;

        /// <summary>Reseeds the generator (lets a test make a run repeatable).</summary>
        public static int seed { get => s_Seed; set { s_Seed = value; rng = new System.Random(value); } }

        /// <summary>A float in [0, 1].</summary>
        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

        public static float Range(float min, float max) => min + (max - min) * value;

        public static int Range(int min, int max)
        {
            if (max > min) return min + rng.Next(max - min);
            if (max == min) return min;
            return max + 1 + rng.Next(min - max); // (max, min]
        }

        public static Vector3 insideUnitSphere
        {
            get { while (true) { var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
        }

        public static Vector2 insideUnitCircle
        {
            get { while (true) { var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
        }

        public static Vector3 onUnitSphere
        {
            get { while (true) { var v = insideUnitSphere; if (v.sqrMagnitude > 1e-4f) return v.normalized; } }
        }

        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }
}
