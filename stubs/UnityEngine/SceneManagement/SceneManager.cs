// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): scenes are builders the host registers by name; loading runs the builder, Single mode first destroys the roots not kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Keeps loaded scenes as records looked up by integer handle, with Scene holding only that
    /// handle, and tracks which scene owns each root object. Synchronous loads run at once, while
    /// async loads and unloads queue up and finish on later frames through a ticker.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public enum UnloadSceneOptions
    {
        None = 0,
        UnloadAllEmbeddedSceneObjects = 1
    }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;

        public LoadSceneParameters(LoadSceneMode mode)
        {
            loadSceneMode = mode;
        }
    }

    /// <summary>
    /// Scene here has only handle, name, isLoaded and IsValid. Unity's Scene also offers
    /// buildIndex, path, rootCount and GetRootGameObjects, so the build index kept in SceneData
    /// cannot be read through it.
    /// </summary>
    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle => m_Handle;

        private SceneManager.SceneData Data => SceneManager.Find(m_Handle);

        public string name => Data?.name;

        public bool isLoaded => Data != null && Data.isLoaded;

        public bool IsValid()
        {
            return Data != null;
        }

        public bool Equals(Scene other)
        {
            return m_Handle == other.m_Handle;
        }

        public override bool Equals(object obj)
        {
            return obj is Scene s && Equals(s);
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle == rhs.m_Handle;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle != rhs.m_Handle;
        }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int handle;
            public string name;
            public int buildIndex;
            public bool isLoaded;
        }

        private sealed class Pending
        {
            public AsyncOperation op;
            public Action work;
            public int framesLeft;
            public bool activates;
        }

        private static readonly List<string> registeredNames = new List<string>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly Dictionary<GameObject, int> rootScene = new Dictionary<GameObject, int>();
        private static readonly List<Pending> pending = new List<Pending>();
        private static SceneData active;
        private static int nextHandle = 1;
        private static bool ticking;

        static SceneManager()
        {
            EngineLoop.ResetHandlers += () =>
            {
                loaded.Clear();
                rootScene.Clear();
                pending.Clear();
                active = null;
            };
        }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        // Stand-in only: the host names a scene and gives the code that builds its objects. Build indices follow the order of registration.
        public static void Register(string sceneName, Action build)
        {
            if (!builders.ContainsKey(sceneName))
            {
                registeredNames.Add(sceneName);
            }
            builders[sceneName] = build;
        }

        internal static SceneData Find(int handle)
        {
            if (handle == 0)
            {
                return null;
            }
            Active();
            return loaded.Find(s => s.handle == handle);
        }

        // The scene the host builds before any load is an untitled active scene.
        private static SceneData Active()
        {
            if (active == null)
            {
                active = new SceneData { handle = nextHandle++, name = string.Empty, buildIndex = -1, isLoaded = true };
                loaded.Add(active);
            }
            return active;
        }

        private static Scene ToScene(SceneData d)
        {
            return new Scene(d != null ? d.handle : 0);
        }

        // Roots made since the last scene change belong to the scene that was active then.
        private static void AssignNewRoots()
        {
            SceneData a = Active();
            foreach (GameObject go in EngineLoop.Roots)
            {
                if (go != null && !go.keptOnLoad && !rootScene.ContainsKey(go))
                {
                    rootScene[go] = a.handle;
                }
            }
            List<GameObject> gone = new List<GameObject>();
            foreach (GameObject go in rootScene.Keys)
            {
                if (go == null)
                {
                    gone.Add(go);
                }
            }
            foreach (GameObject go in gone)
            {
                rootScene.Remove(go);
            }
        }

        internal static List<GameObject> RootsOf(int handle)
        {
            AssignNewRoots();
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in EngineLoop.Roots)
            {
                int h;
                if (go != null && !go.keptOnLoad && go.transform.parent == null && rootScene.TryGetValue(go, out h) && h == handle)
                {
                    result.Add(go);
                }
            }
            return result;
        }

        public static Scene GetActiveScene()
        {
            return ToScene(Active());
        }

        public static Scene GetSceneByName(string name)
        {
            Active();
            return ToScene(loaded.Find(s => s.name == name));
        }

        private static bool CanLoad(string sceneName, string shown)
        {
            if (sceneName != null && builders.ContainsKey(sceneName))
            {
                return true;
            }
            Debug.LogError("Scene '" + shown + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
            return false;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (CanLoad(sceneName, sceneName))
            {
                // The scene is built, and sceneLoaded fires, before this call returns. In Unity a
                // scene loaded with LoadScene only arrives in the next frame.
                DoLoad(sceneName, mode);
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!CanLoad(sceneName, sceneName))
            {
                return null;
            }
            return Queue(() => DoLoad(sceneName, mode), true);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return UnloadSceneAsync(scene, UnloadSceneOptions.None);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            SceneData d = Find(scene.handle);
            if (d == null || !d.isLoaded)
            {
                return null;
            }
            if (loaded.Count <= 1)
            {
                Debug.LogError("Unloading the last loaded scene " + d.name + ", is not supported. Please use SceneManager.LoadScene()/EditorSceneManager.OpenScene() to switch to another scene.");
                return null;
            }
            AssignNewRoots();
            d.isLoaded = false;
            return Queue(() => Unload(d), false);
        }

        private static AsyncOperation Queue(Action work, bool activates)
        {
            AsyncOperation op = new AsyncOperation();
            op.progress = 0f;
            pending.Add(new Pending { op = op, work = work, framesLeft = 2, activates = activates });
            if (!ticking)
            {
                ticking = true;
                EngineLoop.AddTicker(Tick);
            }
            return op;
        }

        // Runs once a frame: the first queued operation loads over two frames, then waits for allowSceneActivation.
        private static void Tick()
        {
            while (pending.Count > 0)
            {
                Pending p = pending[0];
                if (p.framesLeft > 0)
                {
                    p.framesLeft--;
                    // Progress follows fixed steps whatever the scene: 0.5 after the first frame
                    // and 0.9 after the second. Unity reports actual loading progress.
                    p.op.progress = p.framesLeft > 0 ? 0.5f : 0.9f;
                    return;
                }
                if (p.activates && !p.op.allowSceneActivation)
                {
                    return;
                }
                pending.RemoveAt(0);
                try
                {
                    p.work();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                p.op.progress = 1f;
                p.op.Finish();
                return;
            }
        }

        private static Scene DoLoad(string sceneName, LoadSceneMode mode)
        {
            AssignNewRoots();
            SceneData old = Active();
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData d in loaded.ToArray())
                {
                    Unload(d);
                }
                EngineLoop.DestroyNonKeptRoots();
            }
            SceneData scene = new SceneData
            {
                handle = nextHandle++,
                name = sceneName,
                buildIndex = registeredNames.IndexOf(sceneName),
                isLoaded = false
            };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                active = scene;
            }
            HashSet<GameObject> before = new HashSet<GameObject>(EngineLoop.Roots);
            try
            {
                builders[sceneName]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            foreach (GameObject go in EngineLoop.Roots)
            {
                if (go != null && !before.Contains(go) && !go.keptOnLoad)
                {
                    rootScene[go] = scene.handle;
                }
            }
            scene.isLoaded = true;
            if (mode == LoadSceneMode.Single)
            {
                Time.MarkLevelLoad();
                if (old != scene)
                {
                    activeSceneChanged?.Invoke(ToScene(old), ToScene(scene));
                }
            }
            sceneLoaded?.Invoke(ToScene(scene), mode);
            return ToScene(scene);
        }

        private static void Unload(SceneData d)
        {
            foreach (GameObject go in RootsOf(d.handle))
            {
                Object.DestroyImmediate(go);
            }
            d.isLoaded = false;
            loaded.Remove(d);
            if (active == d)
            {
                active = loaded.Count > 0 ? loaded[0] : null;
            }
            sceneUnloaded?.Invoke(ToScene(d));
        }
    }
}
