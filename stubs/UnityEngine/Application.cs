// Stand-in for UnityEngine.Application, Time, Screen, SystemInfo and Debug (Unity 4) as the game's Android device.
using System.Collections.Generic;
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
    }

    public static class Application
    {
        public static string persistentDataPath { get; private set; }
        public static string temporaryCachePath { get; private set; }
        public static string dataPath { get; private set; }
        public static string streamingAssetsPath { get; private set; }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";

        static Application() { SetDataFolder(Path.Combine(Path.GetTempPath(), "UnityStandIn"), false); }

        internal static void SetDataFolder(string folder, bool create = true)
        {
            folder = Path.GetFullPath(folder);
            persistentDataPath = folder;
            temporaryCachePath = Path.Combine(folder, "cache");
            dataPath = Path.Combine(folder, "data");
            streamingAssetsPath = Path.Combine(folder, "StreamingAssets");
            if (create)
                foreach (var d in new[] { persistentDataPath, temporaryCachePath, dataPath, streamingAssetsPath })
                    Directory.CreateDirectory(d);
        }

        // The load happens at the next frame boundary (Engine.Frame).
        public static void LoadLevel(string name) { Engine.pendingLevel = name; Engine.pendingOp = null; }
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            // Progress is fixed at 0.9 from the start; in Unity it rises from 0 while the scene
            // loads.
            var op = new AsyncOperation { progress = 0.9f };
            Engine.pendingLevel = levelName;
            Engine.pendingOp = op;
            return op;
        }
        public static void Quit() { Engine.ApplicationQuit(); }
    }

    public static class Time
    {
        const float Step60 = 1f / 60f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Always equals time; Unity counts this from the last level load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        static float m_timeScale = 1f;
        public static float timeScale { get { return m_timeScale; } set { m_timeScale = value < 0 ? 0 : value; } }

        internal static void Step()
        {
            frameCount++;
            unscaledDeltaTime = Step60;
            deltaTime = Step60 * m_timeScale;
            time += deltaTime;
            unscaledTime += Step60;
            // Real time moves by the same fixed 1/60 s per frame, not by the wall clock as in
            // Unity, so anything reading it follows the frame count.
            realtimeSinceStartup += Step60;
        }
        internal static void ResetClock()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            m_timeScale = 1f;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720 screen, and the fullScreen setter is ignored, unlike Unity's, which
        /// changes the display mode.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 320f; } }
        public static bool fullScreen { get { return true; } set { } }
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static string deviceModel { get { return "Stand-in Android device"; } }
        public static string deviceUniqueIdentifier { get { return "standin-device-0001"; } }
        public static string operatingSystem { get { return "Android OS 4.4"; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        /// <summary>Host side: the script exceptions logged since the last Engine.Reset.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static void LogException(Exception exception) { Exceptions.Add(exception); Console.Error.WriteLine("Exception: " + exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static bool isDebugBuild { get { return false; } }
    }
}
