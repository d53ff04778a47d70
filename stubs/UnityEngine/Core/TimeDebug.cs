// Stand-in for UnityEngine (core module): Time (advanced by EngineLoop) and Debug (writes to the console).
using System;

namespace UnityEngine
{
    public static class Time
    {
        private static float scale = 1f;

        // Kept in double so that many small frames add up without drift.
        internal static double timeD;
        internal static double unscaledTimeD;
        internal static double levelLoadTimeD;

        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledTimeD;
        /// <summary>
        /// This is the same frame-start clock as unscaledTime, so it stands still within a frame;
        /// Unity's reads the real clock and keeps advancing.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static float timeSinceLevelLoad => (float)(timeD - levelLoadTimeD);
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static float timeScale
        {
            get => scale;
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale can not be negative");
                    return;
                }
                scale = value;
            }
        }

        // Called by the SceneManager stand-in when a scene is loaded.
        internal static void MarkLevelLoad() => levelLoadTimeD = timeD;

        internal static void ResetAll()
        {
            scale = 1f;
            timeD = 0;
            unscaledTimeD = 0;
            levelLoadTimeD = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 0.3333333f;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// This is always true here; Unity gives false in release players.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write(null, message, LogType.Log);
        public static void LogWarning(object message) => Write("Warning: ", message, LogType.Warning);
        public static void LogError(object message) => Write("Error: ", message, LogType.Error);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args), LogType.Error);
        public static void LogException(Exception exception) => Write("Exception: ", exception, LogType.Exception);

        /// <summary>
        /// These draw nothing here, unlike Unity, which draws the lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        private static void Write(string prefix, object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix == null ? text : prefix + text);
            Exception e = message as Exception;
            Application.Report(e != null ? e.Message : text, e != null ? e.StackTrace : string.Empty, type);
        }
    }
}
