using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.game.utils
{
    /// <summary>
    /// Keeps recycled copies of prefabs for reuse. Only prefabs given a pool by CreatePool are
    /// pooled: their recycled copies wait, inactive, under one hidden root until the next Spawn of
    /// the same prefab. Copies of other prefabs are instantiated on Spawn and destroyed on Recycle.
    /// </summary>
    public static class ObjectPool
    {
        private static readonly Dictionary<GameObject, List<GameObject>> idleObjects = new Dictionary<GameObject, List<GameObject>>();
        private static readonly Dictionary<GameObject, GameObject> prefabOfObject = new Dictionary<GameObject, GameObject>();
        private static Transform root;

        private static Transform Root
        {
            get
            {
                // Inactive, so pooled copies under it stay inactive; rebuilt if a scene change
                // destroyed it.
                if (root == null)
                {
                    var rootObject = new GameObject("ObjectPool");
                    rootObject.SetActive(false);
                    root = rootObject.transform;
                }
                return root;
            }
        }

        /// <summary>
        /// Fills the prefab's pool up to initialPoolSize idle copies; calling it again for the same
        /// prefab only tops the pool up.
        /// </summary>
        public static void CreatePool(GameObject prefab, int initialPoolSize)
        {
            if (!idleObjects.TryGetValue(prefab, out var idle))
            {
                idle = new List<GameObject>();
                idleObjects.Add(prefab, idle);
            }

            idle.RemoveAll(obj => obj == null);
            while (idle.Count < initialPoolSize)
            {
                idle.Add(CreateCopy(prefab, true));
            }
        }

        /// <summary>
        /// Destroys the idle copies and forgets the copies that are out; the pools themselves stay,
        /// empty, so their prefabs are still pooled afterwards.
        /// </summary>
        public static void ClearPools()
        {
            foreach (var idle in idleObjects.Values)
            {
                foreach (var obj in idle)
                {
                    if (obj != null)
                    {
                        Object.Destroy(obj);
                    }
                }
                idle.Clear();
            }
            prefabOfObject.Clear();
        }

        /// <summary>
        /// Position and rotation are local to parent, or world ones when parent is null. The copy
        /// is placed while inactive, so its OnEnable already sees where it is.
        /// </summary>
        internal static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
        {
            GameObject obj = null;
            if (idleObjects.TryGetValue(prefab, out var idle))
            {
                // Copies destroyed while idle, e.g. by a scene change, are skipped.
                while (obj == null && idle.Count > 0)
                {
                    obj = idle[idle.Count - 1];
                    idle.RemoveAt(idle.Count - 1);
                }
                if (obj == null)
                {
                    obj = CreateCopy(prefab, true);
                }
            }
            else
            {
                obj = CreateCopy(prefab, false);
            }

            var objTransform = obj.transform;
            objTransform.SetParent(parent, false);
            objTransform.localPosition = position;
            objTransform.localRotation = rotation;
            objTransform.localScale = prefab.transform.localScale;
            obj.SetActive(true);
            return obj;
        }

        internal static void Recycle(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }

            if (prefabOfObject.TryGetValue(obj, out var prefab) && idleObjects.TryGetValue(prefab, out var idle))
            {
                // Recycling a copy that is already idle does nothing.
                if (!idle.Contains(obj))
                {
                    obj.SetActive(false);
                    obj.transform.SetParent(Root, false);
                    idle.Add(obj);
                }
            }
            else
            {
                Object.Destroy(obj);
            }
        }

        private static GameObject CreateCopy(GameObject prefab, bool pooled)
        {
            // Made under the inactive root and switched off, so Awake waits for the first Spawn.
            var obj = Object.Instantiate(prefab, Root);
            obj.SetActive(false);
            if (pooled)
            {
                prefabOfObject[obj] = prefab;
            }
            return obj;
        }
    }
}
