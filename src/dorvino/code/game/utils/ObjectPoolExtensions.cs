/*
 * Thin forwarders onto ObjectPool. Each GameObject overload fills in what the caller leaves out
 * and calls ObjectPool.Spawn. Each Component overload spawns the component's GameObject through
 * the matching GameObject overload, then looks its type up on the copy. Recycle goes to
 * ObjectPool.Recycle, which keeps the copy when its prefab has a pool and destroys it otherwise.
 */
using UnityEngine;

namespace dorvino.code.game.utils
{
    /// <summary>
    /// Spawn and Recycle on prefabs and their copies, through ObjectPool. Left out, the position
    /// and rotation are the prefab's own local ones; a position given with a parent is local to it.
    /// </summary>
    public static class ObjectPoolExtensions
    {
        public static void CreatePool(this GameObject prefab, int initialPoolSize)
        {
            ObjectPool.CreatePool(prefab, initialPoolSize);
        }

        public static GameObject Spawn(this GameObject prefab)
        {
            // With no parent, the prefab's local position and rotation are applied as world
            // values, so a prefab whose root sits at local (1, 2, 0) spawns at world (1, 2, 0).
            return ObjectPool.Spawn(prefab, null, prefab.transform.localPosition, prefab.transform.localRotation);
        }

        public static GameObject Spawn(this GameObject prefab, Transform parent)
        {
            return ObjectPool.Spawn(prefab, parent, prefab.transform.localPosition, prefab.transform.localRotation);
        }

        public static GameObject Spawn(this GameObject prefab, Vector3 position)
        {
            return ObjectPool.Spawn(prefab, null, position, prefab.transform.localRotation);
        }

        public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 position)
        {
            return ObjectPool.Spawn(prefab, parent, position, prefab.transform.localRotation);
        }

        public static GameObject Spawn(this GameObject prefab, Vector3 position, Quaternion rotation)
        {
            return ObjectPool.Spawn(prefab, null, position, rotation);
        }

        public static T Spawn<T>(this T prefab) where T : Component
        {
            // GetComponent gives the first T on the copy's root object. When the prefab's root has
            // several T components, the one returned need not be the counterpart of the one passed
            // in.
            return prefab.gameObject.Spawn().GetComponent<T>();
        }

        public static T Spawn<T>(this T prefab, Transform parent) where T : Component
        {
            return prefab.gameObject.Spawn(parent).GetComponent<T>();
        }

        public static T Spawn<T>(this T prefab, Vector3 position) where T : Component
        {
            return prefab.gameObject.Spawn(position).GetComponent<T>();
        }

        public static T Spawn<T>(this T prefab, Transform parent, Vector3 position) where T : Component
        {
            return prefab.gameObject.Spawn(parent, position).GetComponent<T>();
        }

        public static T Spawn<T>(this T prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            return prefab.gameObject.Spawn(position, rotation).GetComponent<T>();
        }

        public static void Recycle(this GameObject obj)
        {
            ObjectPool.Recycle(obj);
        }

        public static void Recycle<T>(this T obj) where T : Component
        {
            // Skips null and destroyed components, since reading gameObject from them would throw;
            // the GameObject overload instead leaves a null object to ObjectPool.Recycle.
            if (obj != null)
            {
                ObjectPool.Recycle(obj.gameObject);
            }
        }
    }
}
