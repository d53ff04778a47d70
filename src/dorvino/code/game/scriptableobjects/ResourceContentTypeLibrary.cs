/*
 * Indexes assets of type T by id and loads them lazily from asset bundles. CopyFrom appends
 * another library's items and stamps each with the given bundle name. GetById loads the first item
 * whose id matches and caches each successful load in a dictionary keyed by item id. PreloadAssets
 * is a coroutine that loads the items one per step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using AssetBundles;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class ResourceContentTypeLibrary<T> where T: UnityEngine.Object 
    {
        public string path;
        public List<LibraryItem> Items;

        // The loaded assets
        Dictionary<string, T> cachedObjects;

        public void CopyFrom(ResourceContentTypeLibrary<T> other, string assetBundleName)
        {
            if (other == null) return;
            if (other.Items == null) return;
            if (Items == null) Items = new List<LibraryItem>(other.Items.Count);
            
            foreach(LibraryItem item in other.Items)
            {
                // This changes the other library's item objects in place, so they also carry this
                // bundle name afterwards.
                item.AssetBundleName = assetBundleName;
                Items.Add(item);
            }
        }
        
        protected virtual string GetAssetId(T item)
        {
            return item.name;
        }
        
        public T GetById(string id)
        {
            var item = Items.Find(x => x != null && x.Id == id);
            return LoadItemAsset(item);
        }
        
        T LoadItemAsset(LibraryItem item)
        {
            if (item == null) return null;
            
            // The cache is created on the first load because it is not a serialized field.
            if (cachedObjects == null)
            {
                cachedObjects = new Dictionary<string, T>();
            }
            
            if(!cachedObjects.TryGetValue(item.Id, out T result))
            {
                // Only the file-name part of AssetPath is used as the asset name inside the
                // bundle.
                result = AssetBundleManager.LoadAsset<T>(item.AssetBundleName, Path.GetFileName(item.AssetPath), out string error);

                if (result != null)
                {
                    cachedObjects.Add(item.Id, result);
                }
                else
                {
                    // Failed loads are not cached, so a later request for the same id tries to
                    // load again.
                    Debug.LogError($"Failed to load [{item.AssetPath}] from [{item.AssetBundleName}]: {error}");
                }
            }
            
            return result;
        }

        public IEnumerator PreloadAssets()
        {
            foreach (var item in Items)
            {
                T asset = LoadItemAsset(item);
                // Yields each loaded asset, or null when loading fails, so a coroutine runner
                // spreads the loads over successive steps.
                yield return asset;
            }
        }

        public void ClearList()
        {
            if(Items != null)
            {
                Items.Clear();
            }
        }
    }
}
