// Stand-in for UnityEngine.Input, Touch, TouchPhase, KeyCode and Gyroscope (Unity 4), fed by the host between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, Menu = 319,
        Mouse0 = 323, Mouse1 = 324
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static readonly HashSet<string> buttonsUp = new HashSet<string>();
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly Gyroscope m_gyro = new Gyroscope();

        public static Vector3 mousePosition { get; set; }
        public static Gyroscope gyro { get { return m_gyro; } }
        public static Vector3 acceleration { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetButtonUp(string buttonName) { return buttonsUp.Contains(buttonName); }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static Touch[] touches { get { return touchList.ToArray(); } }

        // ---- host side: what the next frame sees
        public static void SetKeyUp(KeyCode k) { keysUp.Add(k); }
        public static void SetButtonUp(string buttonName) { buttonsUp.Add(buttonName); }
        public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position)
        {
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            // Every touch gets a tapCount of 1 in this stub, unlike Unity, which counts quick
            // repeated taps at about the same place.
            var touch = new Touch { fingerId = fingerId, phase = phase, position = position, tapCount = 1 };
            if (i >= 0)
            {
                var old = touchList[i].position;
                touch.deltaPosition = new Vector2(position.x - old.x, position.y - old.y);
                touchList[i] = touch;
            }
            else touchList.Add(touch);
        }

        // After a frame: one-frame states end; Began/Moved fingers stay down as Stationary, Ended/Canceled go.
        internal static void EndFrame()
        {
            keysUp.Clear();
            buttonsUp.Clear();
            for (int i = touchList.Count - 1; i >= 0; i--)
            {
                var t = touchList[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { touchList.RemoveAt(i); continue; }
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = new Vector2(0, 0);
                touchList[i] = t;
            }
        }
        internal static void ResetState()
        {
            keysUp.Clear(); buttonsUp.Clear(); touchList.Clear();
            mousePosition = new Vector3(0, 0, 0);
            m_gyro.enabled = false;
        }
    }
}
