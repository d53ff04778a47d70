/*
 * Provides a generic list of Unity objects with lookup by id, on which most content libraries are
 * built.
 */
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class ContentTypeLibrary<T> where T : Object
    {
        public string path;

        public List<T> Items;

        /// <summary>
        /// By default matches the Unity object name; subclasses override it to match other fields,
        /// and null entries never match.
        /// </summary>
        protected virtual bool HasId(T item, string id)
        {
            if (item == null)
            {
                return false;
            }
            return item.name == id;
        }

        protected virtual void OnRebuild(T item)
        {

        }

        /// <summary>
        /// Scans the list in order and returns the first match; a null or empty id returns default
        /// with no warning, while a miss logs a warning.
        /// </summary>
        public T GetById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return default(T);
            }

            for (int i = 0; i < Items.Count; i++)
            {
                if (HasId(Items[i], id))
                {
                    return Items[i];
                }
            }

            Debug.LogWarning("Requested item was not found: " + id);
            return default(T);
        }

        /// <summary>
        /// Delegates to List.Find, so it returns default when nothing matches.
        /// </summary>
        public T Find(System.Predicate<T> match)
        {
            return Items.Find(match);
        }

        public void ClearList()
        {
            if (Items != null)
            {
                Items.Clear();
            }
        }

        public void RebuildList()
        {
        }
    }
}
