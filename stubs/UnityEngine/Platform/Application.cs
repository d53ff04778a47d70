// Stand-in for Unity's application and platform services (UnityEngine Application and its log messages, RuntimePlatform, ThreadPriority, SystemInfo, PlayerPrefs): a desktop player; data under the temp folder or DORVINO_DATA; preferences kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32,
        PS5 = 38
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Every message that Debug writes, as the player reports it to its log handlers.
        public static event LogCallback logMessageReceived;

        internal static void Report(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        private static string s_PersistentDataPath;

        static Application()
        {
            // A reset reads DORVINO_DATA again, so each test can point the data at its own folder.
            EngineLoop.ResetHandlers += () => s_PersistentDataPath = null;
        }
        public static bool runInBackground;
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.BelowNormal;

        public static event Action quitting;
        public static event Func<bool> wantsToQuit;

        public static bool isPlaying => true;

        public static string version => "1.0";

        /// <summary>
        /// Only a player value comes back, chosen by the host operating system; Unity gives an
        /// Editor value inside the editor.
        /// </summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    return RuntimePlatform.OSXPlayer;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("DORVINO_DATA");
                    s_PersistentDataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "dorvino-data");
                }
                // Unity uses a fixed folder for each platform. Here the folder is DORVINO_DATA or
                // a temp subfolder, and it is created on every read.
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
        }

        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/');

        public static void Quit()
        {
            Quit(0);
        }

        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
            {
                foreach (Func<bool> ask in wantsToQuit.GetInvocationList())
                {
                    if (!ask())
                    {
                        return;
                    }
                }
            }
            // A Unity player closes at this point, but here the process keeps running after
            // quitting is raised.
            Debug.Log("Application.Quit(" + exitCode + ") called; the stand-in keeps running.");
            quitting?.Invoke();
        }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects => true;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Preferences live only in this dictionary and are lost when the process ends, while Unity
        /// stores them on disk.
        /// </summary>
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static PlayerPrefs()
        {
            EngineLoop.ResetHandlers += DeleteAll;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }
}
