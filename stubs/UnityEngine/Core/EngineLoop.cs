// Stand-in for UnityEngine (core module): the player loop. Stand-in only; tests and hosts call EngineLoop to run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames on demand in place of the engine. RunFrame sets Time and calls Start, then runs
    /// FixedUpdate steps from an accumulator, Update, due Invoke calls, coroutines, tickers,
    /// LateUpdate, end-of-frame coroutines and due destroys, and only then advances Time. Messages
    /// are found by name through reflection and cached per type. The lists of objects, behaviours,
    /// coroutines, invokes and pending destroys are static and shared by every caller until Reset
    /// clears them, and objects marked by Prefab get no messages.
    /// </summary>
    public static class EngineLoop
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Custom,
            Coroutine,
            Async
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float rate;
            public int frame;
            public bool cancelled;
        }

        private struct PendingDestroy
        {
            public Object target;
            public double due;
        }

        private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<ScriptableObject> loaded = new List<ScriptableObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<Action> tickers = new List<Action>();
        private static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        private static double fixedAccumulator;
        private static int fixedSteps;
        private static bool inFrame;

        // The frame now running, or the last one run when called between frames.
        private static int FrameMark => inFrame ? Time.frameCount : Time.frameCount - 1;

        // Other stand-ins clear their own state here when Reset runs.
        internal static event Action ResetHandlers;

        // Frames

        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            // Unity caps Time.deltaTime with maximumDeltaTime; here only the fixed-step
            // accumulator is capped. Time.deltaTime and the time added at the end of the frame
            // both use the full scaled value, so a 1-second frame with a 0.333 cap still advances
            // time by 1.
            float scaled = deltaTime * Time.timeScale;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = scaled;
            inFrame = true;

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && mb.enabledState && !mb.isDestroyed)
                {
                    mb.started = true;
                    CallMessage(mb, "Start");
                }
            }

            fixedAccumulator += Math.Min(scaled, Time.maximumDeltaTime);
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-7)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunMessage("FixedUpdate");
                fixedSteps++;
                foreach (Coroutine co in coroutines.ToArray())
                {
                    if (!co.finished && co.wait == Wait.FixedUpdate && fixedSteps > co.waitFrame)
                    {
                        Advance(co);
                    }
                }
                Time.deltaTime = scaled;
            }

            RunMessage("Update");
            RunInvokes();
            RunCoroutines();
            foreach (Action tick in tickers.ToArray())
            {
                try
                {
                    tick();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            RunMessage("LateUpdate");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.finished && co.wait == Wait.EndOfFrame)
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(c => c.finished);
            RunDestroys();

            inFrame = false;
            Time.timeD += scaled;
            Time.unscaledTimeD += deltaTime;
            Time.frameCount++;
        }

        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame(deltaTime);
            }
        }

        // Runs frames until done() holds (checked before each frame); false if it still does not after maxFrames.
        public static bool RunUntil(Func<bool> done, int maxFrames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                {
                    return true;
                }
                RunFrame(deltaTime);
            }
            return done();
        }

        // Destroys every object (scene, prefabs, ScriptableObjects) and clears all state, Time included.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.isDestroyed && go.m_Transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (ScriptableObject so in loaded.ToArray())
            {
                DestroyNow(so);
            }
            objects.Clear();
            behaviours.Clear();
            loaded.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            inFrame = false;
            fixedAccumulator = 0;
            fixedSteps = 0;
            Time.ResetAll();
            ResetHandlers?.Invoke();
        }

        // Called every frame after Update and the coroutines (the tween and animation stand-ins use it).
        public static void AddTicker(Action tick) => tickers.Add(tick);

        // Marks go and its hierarchy as an asset outside the scene: no messages, not found by searches;
        // Instantiate of it makes a live object. Call it before adding components to keep their Awake for the clones.
        public static GameObject Prefab(GameObject go)
        {
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            go.assetRoot = true;
            foreach (GameObject g in GameObject.Descendants(go, true))
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb, co => true);
                        CancelInvokes(mb, null);
                        mb.enabledState = false;
                        behaviours.Remove(mb);
                    }
                }
            }
            return go;
        }

        // Scene bookkeeping for the SceneManager stand-in

        internal static IEnumerable<GameObject> Roots
        {
            get
            {
                foreach (GameObject g in objects.ToArray())
                {
                    if (!g.isDestroyed && g.m_Transform.m_Parent == null && !g.assetRoot)
                    {
                        yield return g;
                    }
                }
            }
        }

        // Destroys the scene's roots that are not kept by DontDestroyOnLoad, right away (as a scene load does).
        internal static void DestroyNonKeptRoots()
        {
            foreach (GameObject g in new List<GameObject>(Roots))
            {
                if (!g.keptOnLoad)
                {
                    DestroyNow(g);
                }
            }
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static IEnumerable<GameObject> LiveGameObjects(bool includeInactive)
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (g.InScene && (includeInactive || g.activeInHierarchy))
                {
                    yield return g;
                }
            }
        }

        internal static IEnumerable<Object> SceneObjects(Type type, bool includeInactive)
        {
            foreach (GameObject g in LiveGameObjects(includeInactive))
            {
                if (type.IsInstanceOfType(g))
                {
                    yield return g;
                }
                foreach (Component c in g.components.ToArray())
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
            foreach (ScriptableObject so in loaded.ToArray())
            {
                if (!so.isDestroyed && type.IsInstanceOfType(so))
                {
                    yield return so;
                }
            }
        }

        internal static void Loaded(ScriptableObject so)
        {
            loaded.Add(so);
            CallMessage(so, "Awake");
            if (!so.isDestroyed)
            {
                CallMessage(so, "OnEnable");
            }
        }

        // Lifecycle

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                CallMessage(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.enabledState && !mb.isDestroyed && mb.go.activeInHierarchy)
            {
                mb.enabledState = true;
                CallMessage(mb, "OnEnable");
            }
        }

        internal static void ActivateHierarchy(GameObject root)
        {
            foreach (GameObject g in new List<GameObject>(GameObject.Descendants(root, false)))
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.isDestroyed && g.activeInHierarchy && g.InScene)
                    {
                        AwakeAndEnable(mb);
                    }
                }
            }
        }

        internal static void DeactivateHierarchy(GameObject root)
        {
            foreach (GameObject g in new List<GameObject>(GameObject.Descendants(root, true)))
            {
                if (g.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb, co => true);
                        if (mb.enabledState)
                        {
                            mb.enabledState = false;
                            CallMessage(mb, "OnDisable");
                        }
                    }
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.isDestroyed || mb.go == null || !mb.go.InScene || !mb.go.activeInHierarchy)
            {
                return;
            }
            if (mb.m_Enabled)
            {
                AwakeAndEnable(mb);
            }
            else if (mb.enabledState)
            {
                mb.enabledState = false;
                CallMessage(mb, "OnDisable");
            }
        }

        private static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.enabledState && !mb.isDestroyed)
                {
                    MethodInfo m = FindMessage(mb.GetType(), message);
                    if (m != null)
                    {
                        Invoke(m, mb, null);
                    }
                }
            }
        }

        // Messages by name through reflection

        private static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(AllInstance))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            messageCache[(type, name)] = found;
            return found;
        }

        // Finds methodName taking no argument or one that accepts value (preferred when value is given).
        private static MethodInfo FindMethod(Type type, string name, object value, out object[] args)
        {
            MethodInfo none = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(AllInstance))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        args = new[] { value };
                        return m;
                    }
                    if (ps.Length == 0 && none == null)
                    {
                        none = m;
                    }
                }
            }
            args = null;
            return none;
        }

        private static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void CallMessage(Object target, string message)
        {
            MethodInfo m = FindMessage(target.GetType(), message);
            if (m == null)
            {
                return;
            }
            // Any message on a MonoBehaviour that returns an IEnumerator starts a coroutine here,
            // Awake included, while Unity does not run Awake as a coroutine.
            object result = Invoke(m, target, null);
            if (result is IEnumerator routine && target is MonoBehaviour mb)
            {
                StartCoroutine(mb, routine, null);
            }
        }

        internal static object CallForResult(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName, value, out object[] args);
            return m == null ? null : Invoke(m, mb, args);
        }

        internal static bool SendMessageTo(GameObject go, string methodName, object value)
        {
            bool found = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.isDestroyed)
                {
                    MethodInfo m = FindMethod(mb.GetType(), methodName, value, out object[] args);
                    if (m != null)
                    {
                        found = true;
                        Invoke(m, mb, args);
                    }
                }
            }
            return found;
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (mb.isDestroyed || mb.go == null || !mb.go.activeInHierarchy || !mb.go.InScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == (object)mb && !co.finished && match(co))
                {
                    co.finished = true;
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished || Time.frameCount <= co.waitFrame && co.wait != Wait.Coroutine && co.wait != Wait.Async)
                {
                    continue;
                }
                switch (co.wait)
                {
                    case Wait.NextFrame:
                        Advance(co);
                        break;
                    case Wait.Seconds:
                        if (Time.timeD >= co.resumeTime - 1e-6)
                        {
                            Advance(co);
                        }
                        break;
                    case Wait.Custom:
                        bool keep;
                        try
                        {
                            keep = ((CustomYieldInstruction)co.waitTarget).keepWaiting;
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            co.finished = true;
                            break;
                        }
                        if (!keep)
                        {
                            Advance(co);
                        }
                        break;
                    case Wait.Coroutine:
                        if (((Coroutine)co.waitTarget).finished)
                        {
                            Advance(co);
                        }
                        break;
                    case Wait.Async:
                        if (((AsyncOperation)co.waitTarget).isDone)
                        {
                            Advance(co);
                        }
                        break;
                }
            }
        }

        // Runs the coroutine until its next wait, through nested enumerators.
        private static void Advance(Coroutine co)
        {
            int steps = 0;
            while (!co.finished)
            {
                if (co.owner.isDestroyed)
                {
                    co.finished = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.finished = true;
                    return;
                }
                if (co.finished)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.finished = true;
                        return;
                    }
                    continue;
                }
                if (SetWait(co, top.Current))
                {
                    return;
                }
                if (++steps > 1000000)
                {
                    Debug.LogError("Coroutine of " + co.owner.name + " runs without ever waiting; stopped.");
                    co.finished = true;
                }
            }
        }

        // False when the yielded value needs no wait and the coroutine goes on at once.
        private static bool SetWait(Coroutine co, object value)
        {
            co.waitFrame = FrameMark;
            co.waitTarget = value;
            switch (value)
            {
                case null:
                    co.wait = Wait.NextFrame;
                    return true;
                case WaitForSeconds w:
                    co.wait = Wait.Seconds;
                    co.resumeTime = Time.timeD + w.seconds;
                    return true;
                case WaitForEndOfFrame _:
                    co.wait = Wait.EndOfFrame;
                    return true;
                case WaitForFixedUpdate _:
                    co.wait = Wait.FixedUpdate;
                    co.waitFrame = fixedSteps;
                    return true;
                case Coroutine _:
                    co.wait = Wait.Coroutine;
                    return true;
                case AsyncOperation _:
                    co.wait = Wait.Async;
                    return true;
                case CustomYieldInstruction custom:
                    co.wait = Wait.Custom;
                    try
                    {
                        return custom.keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        co.finished = true;
                        return true;
                    }
                case IEnumerator nested:
                    co.stack.Push(nested);
                    return false;
                default:
                    co.wait = Wait.NextFrame;
                    return true;
            }
        }

        // Invoke

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { owner = mb, method = method, due = Time.timeD + time, rate = rate, frame = FrameMark });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string method)
        {
            foreach (InvokeEntry e in invokes)
            {
                if (e.owner == (object)mb && (method == null || e.method == method))
                {
                    e.cancelled = true;
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled || e.frame >= Time.frameCount || Time.timeD < e.due - 1e-6)
                {
                    continue;
                }
                if (e.owner.isDestroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                if (e.rate > 0f)
                {
                    e.due += e.rate;
                }
                else
                {
                    e.cancelled = true;
                }
                MethodInfo m = FindMessage(e.owner.GetType(), e.method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    e.cancelled = true;
                    continue;
                }
                Invoke(m, e.owner, null);
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        // Destroy

        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroys.Add(new PendingDestroy { target = obj, due = Time.timeD + t });
        }

        private static void RunDestroys()
        {
            for (int round = 0; round < 100; round++)
            {
                List<Object> due = new List<Object>();
                pendingDestroys.RemoveAll(p =>
                {
                    if (p.due > Time.timeD + 1e-6)
                    {
                        return false;
                    }
                    due.Add(p.target);
                    return true;
                });
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb && mb.enabledState)
                    {
                        mb.enabledState = false;
                        CallMessage(mb, "OnDisable");
                    }
                    Release(c);
                    c.go?.components.Remove(c);
                    break;
                case ScriptableObject so:
                    CallMessage(so, "OnDisable");
                    CallMessage(so, "OnDestroy");
                    so.isDestroyed = true;
                    loaded.Remove(so);
                    break;
                default:
                    obj.isDestroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>(GameObject.Descendants(go, true));
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.enabledState)
                    {
                        StopCoroutines(mb, co => true);
                        mb.enabledState = false;
                        CallMessage(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    Release(c);
                }
            }
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            foreach (GameObject g in all)
            {
                g.isDestroyed = true;
                objects.Remove(g);
            }
        }

        // OnDestroy (if it woke), then the component is gone.
        private static void Release(Component c)
        {
            if (c.isDestroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                CancelInvokes(mb, null);
                if (mb.awoken)
                {
                    CallMessage(mb, "OnDestroy");
                }
                behaviours.Remove(mb);
            }
            c.isDestroyed = true;
        }
    }
}
