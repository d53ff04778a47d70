// Stand-in for UnityEngine (core module): GameObject (components, activation, tags, layers, messages, searches).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's GameObject: components sit in a list headed by a Transform that links
    /// parents and children, and activation, awake and message calls go through EngineLoop.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool assetRoot;
        internal bool keptOnLoad;
        private string m_Tag = "Untagged";
        private int m_Layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            if (components != null)
            {
                foreach (Type t in components)
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool withTransform)
        {
            base.SetName(name);
            if (withTransform)
            {
                m_Transform = Transform.Create();
                m_Transform.go = this;
                this.components.Add(m_Transform);
            }
            EngineLoop.Register(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;

        public string tag
        {
            get => m_Tag;
            // In this stub any string is stored as the tag and null becomes Untagged, whereas
            // Unity rejects a tag that is not defined in its Tag Manager.
            set => m_Tag = value ?? "Untagged";
        }

        public int layer
        {
            get => m_Layer;
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                m_Layer = value;
            }
        }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.go.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // True when the object lives in the scene (not under a root marked by EngineLoop.Prefab).
        internal bool InScene => !isDestroyed && !m_Transform.root.go.assetRoot;

        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!InScene || was == now)
            {
                return;
            }
            if (now)
            {
                EngineLoop.ActivateHierarchy(this);
            }
            else
            {
                EngineLoop.DeactivateHierarchy(this);
            }
        }

        // Components

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            // This stub does not check DisallowMultipleComponent, so a second copy of such a
            // component is added, whereas Unity refuses to add it.
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null && !t.IsAbstract)
                    {
                        AddComponent(t);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour mb && InScene && activeInHierarchy)
            {
                EngineLoop.AwakeAndEnable(mb);
            }
            return c;
        }

        // Puts a component on this object without messages (a Transform subtype replaces the Transform).
        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t)
            {
                Transform old = m_Transform;
                if (old != null)
                {
                    t.CopyFrom(old);
                    components[components.IndexOf(old)] = t;
                    old.isDestroyed = true;
                }
                else
                {
                    components.Insert(0, t);
                }
                m_Transform = t;
                return;
            }
            components.Add(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    results.Add(t);
                }
            }
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject g in Descendants(this, includeInactive))
            {
                T t = g.GetComponent<T>();
                if (t != null)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject g in Descendants(this, includeInactive))
            {
                Component c = g.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (GameObject g in Descendants(this, includeInactive))
            {
                foreach (Component c in g.components)
                {
                    if (c is T t)
                    {
                        results.Add(t);
                    }
                }
            }
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            foreach (GameObject g in Ancestors(includeInactive))
            {
                T t = g.GetComponent<T>();
                if (t != null)
                {
                    return t;
                }
            }
            return default(T);
        }

        // Self first, then each parent up to the root; inactive ones are skipped unless includeInactive.
        private IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (Transform p = m_Transform; p != null; p = p.m_Parent)
            {
                if (includeInactive || p.go.activeInHierarchy)
                {
                    yield return p.go;
                }
            }
        }

        // Depth-first, self first; inactive subtrees are skipped unless includeInactive.
        internal static IEnumerable<GameObject> Descendants(GameObject root, bool includeInactive)
        {
            if (!includeInactive && !root.activeInHierarchy)
            {
                yield break;
            }
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(root.m_Transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (!includeInactive && !t.go.m_ActiveSelf)
                {
                    continue;
                }
                yield return t.go;
                for (int i = t.m_Children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.m_Children[i]);
                }
            }
        }

        // Messages

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!EngineLoop.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject g in new List<GameObject>(Descendants(this, false)))
            {
                received |= EngineLoop.SendMessageTo(g, methodName, parameter);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        // Searches over the live, active objects of the scene

        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject root in EngineLoop.Roots)
                {
                    if (root.name != first || !root.activeInHierarchy)
                    {
                        continue;
                    }
                    Transform t = slash < 0 ? root.m_Transform : root.m_Transform.Find(path.Substring(slash + 1));
                    if (t != null && t.go.activeInHierarchy)
                    {
                        return t.go;
                    }
                }
                return null;
            }
            foreach (GameObject g in EngineLoop.LiveGameObjects(false))
            {
                if (g.name == name)
                {
                    return g;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// Here an undefined tag simply matches nothing and gives null, whereas Unity throws for a
        /// tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in EngineLoop.LiveGameObjects(false))
            {
                if (g.m_Tag == tag)
                {
                    return g;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject g in EngineLoop.LiveGameObjects(false))
            {
                if (g.m_Tag == tag)
                {
                    list.Add(g);
                }
            }
            return list.ToArray();
        }
    }
}
