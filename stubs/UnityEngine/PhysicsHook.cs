// Stand-in for the Unity physics step as seen by the frame loop: the physics stand-in implements Simulate().
namespace UnityEngine
{
    public static partial class Physics
    {
        internal static void Step() { Simulate(); }
        static partial void Simulate();
    }
}
