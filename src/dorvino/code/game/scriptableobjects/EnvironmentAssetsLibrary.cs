/*
 * Stores the environment prefabs for one content pack, which are picked by tags, and the box
 * prefabs for map cells, which are picked by a key built from cell type, size and tag.
 * EnvironmentAssetsLibrarySet presents several such libraries as one. It gathers tagged assets
 * from all of them in the order they were added. It also caches the merged box prefab lists per
 * key on first request. Random picks are uniform over the matching entries, and they return null
 * when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using dorvino.code.engine;
using dorvino.code.game.content;
using dorvino.code.game.map_generation;
using UnityEngine;

namespace dorvino.code.game.scriptableobjects
{
    [CreateAssetMenu(menuName = "Dorvino/Assets/EnvironmentAssetsLibrary")]
    public class EnvironmentAssetsLibrary : ScriptableObject
    {
        /// <summary>
        /// Groups box prefabs under one key; lookups compare keys exactly, so a cellKey stored in
        /// data must use the same lowercase form that BuildKey produces.
        /// </summary>
        [System.Serializable]
        public class CellBoxesAssets
        {
            public string cellKey;
            public List<DorvinoContent> prefabs;

            /// <summary>
            /// Size 2 with tag "Forest" gives "map_&lt;type&gt;_2_forest"; an empty or null tag
            /// drops the last part and gives "map_&lt;type&gt;_2", where the type is the enum name
            /// in lowercase.
            /// </summary>
            public static string BuildKey(MapCellType cellType, int size, string tag)
            {
                if (string.IsNullOrEmpty(tag))
                {
                    return string.Format("map_{0}_{1}", cellType.ToString().ToLowerInvariant(), size.ToString());
                }

                return string.Format("map_{0}_{1}_{2}", cellType.ToString().ToLowerInvariant(), size.ToString(), tag.ToLowerInvariant());
            }
        }

        public string packId;

        public TagList environmentTags;
        public string BoxAssetsRootPath;
        public List<CellBoxesAssets> CellBoxesAssetsLibrary;

        public string AssetsRootPath;
        public List<DorvinoContent> Assets;
        /// <summary>
        /// A scratch list reused by GetRandomAsset so that each call does not allocate a new list.
        /// </summary>
        private List<DorvinoContent> internalBufferList;

        public void GetAssetsList(List<DorvinoContent> destination, string tag)
        {
            // Wraps the single tag as the only required tag and excludes nothing.
            GetAssetsList(destination, new TagList(tag), null);
        }

        /// <summary>
        /// Clears destination before filling it, so earlier contents are lost; matches keep the
        /// order of Assets.
        /// </summary>
        public void GetAssetsList(List<DorvinoContent> destination, TagList requiredTags, TagList excludedTags = null)
        {
            destination.Clear();
            foreach (var environment_asset in Assets)
            {
                if (!environment_asset.Tags.HasAndExcludes(requiredTags, excludedTags))
                {
                    continue;
                }
                destination.Add(environment_asset);
            }
        }

        public DorvinoContent GetRandomAsset(string tag)
        {
            return GetRandomAsset(new TagList(tag));
        }

        /// <summary>
        /// Fills the buffer with every match, picks one, and then clears the buffer so it holds no
        /// references between calls.
        /// </summary>
        public DorvinoContent GetRandomAsset(TagList requiredTags, TagList excludedTags = null)
        {
            DorvinoContent ret = null;
            if (internalBufferList == null)
            {
                internalBufferList = new List<DorvinoContent>();
            }
            GetAssetsList(internalBufferList, requiredTags, excludedTags);
            if (internalBufferList.Count > 0)
            {
                // The integer Random.Range excludes its upper bound, so a count of 4 gives an
                // index from 0 to 3.
                ret = internalBufferList[Random.Range(0, internalBufferList.Count)];
            }
            internalBufferList.Clear();
            return ret;
        }

        public DorvinoContent GetBoxAsset(MapCellType cellType, int size, string additionalTag)
        {
            string key = CellBoxesAssets.BuildKey(cellType, size, additionalTag);
            // Only the first entry with this key is used, while the set version merges the prefabs
            // of every matching entry.
            var box = CellBoxesAssetsLibrary.Find(x => x.cellKey == key);
            if (box == null || box.prefabs == null || box.prefabs.Count == 0)
            {
                return null;
            }
            return box.prefabs[Random.Range(0, box.prefabs.Count)];
        }
    }

    /// <summary>
    /// Combines the environment libraries chosen by ContentLibrary.GetEnvironmentLibrarySet. The
    /// set tags are applied only when a caller asks for them through filterBySetTags.
    /// </summary>
    public class EnvironmentAssetsLibrarySet : ScriptableObject
    {
        private TagList setTags;
        private List<DorvinoContent> internalBufferList;

        private List<EnvironmentAssetsLibrary> libraries;

        /// <summary>
        /// Box prefabs merged from all libraries, cached per key.
        /// </summary>
        private Dictionary<string, List<DorvinoContent>> cellBoxLibraries;

        public void SetTags(TagList set_tags)
        {
            setTags = set_tags;
        }

        public void AddLibrary(EnvironmentAssetsLibrary library)
        {
            if (libraries == null)
            {
                libraries = new List<EnvironmentAssetsLibrary>();
            }
            libraries.Add(library);
        }

        public void GetAssetsList(List<DorvinoContent> destination, string tag, bool filterBySetTags = false)
        {
            var tags = new TagList(tag);
            if (filterBySetTags)
            {
                // For example, tag "tree" with set tags {forest} gives the required tags {tree,
                // forest}.
                tags = tags.Union(setTags);
            }
            GetAssetsList(destination, tags, null);
        }

        public void GetAssetsList(List<DorvinoContent> destination, TagList requiredTags, TagList excludedTags = null)
        {
            destination.Clear();
            // get assets that match tags from all libraries
            foreach (var library in libraries)
            {
                foreach (var environment_asset in library.Assets)
                {
                    if (!environment_asset.Tags.HasAndExcludes(requiredTags, excludedTags))
                    {
                        continue;
                    }
                    destination.Add(environment_asset);
                }
            }
        }

        public DorvinoContent GetRandomAsset(string tag)
        {
            return GetRandomAsset(new TagList(tag));
        }

        public DorvinoContent GetRandomAsset(TagList requiredTags, TagList excludedTags = null)
        {
            DorvinoContent ret = null;
            if (internalBufferList == null)
            {
                internalBufferList = new List<DorvinoContent>();
            }
            GetAssetsList(internalBufferList, requiredTags, excludedTags);
            if (internalBufferList.Count > 0)
            {
                ret = internalBufferList[Random.Range(0, internalBufferList.Count)];
            }
            internalBufferList.Clear();
            return ret;
        }

        public DorvinoContent GetBoxAsset(MapCellType cellType, int size, string additionalTag)
        {
            if (cellBoxLibraries == null)
            {
                cellBoxLibraries = new Dictionary<string, List<DorvinoContent>>();
            }
            string key = EnvironmentAssetsLibrary.CellBoxesAssets.BuildKey(cellType, size, additionalTag);
            List<DorvinoContent> prefabs = null;
            // An empty result is cached too, so a missing key is not rescanned; libraries added
            // after a key is cached are not included for that key.
            if (!cellBoxLibraries.TryGetValue(key, out prefabs))
            {
                // we dont have boxes of this type and size cached, collect them from all our libs
                prefabs = new List<DorvinoContent>();
                foreach (var lib in libraries)
                {
                    foreach (EnvironmentAssetsLibrary.CellBoxesAssets s in lib.CellBoxesAssetsLibrary)
                    {
                        // Null entries and entries with no prefab list are skipped.
                        if (s == null)
                        {
                            continue;
                        }
                        if (s.prefabs == null)
                        {
                            continue;
                        }
                        if (s.cellKey == key)
                        {
                            prefabs.AddRange(s.prefabs);
                        }
                    }
                }
                cellBoxLibraries.Add(key, prefabs);
            }
            if (prefabs == null || prefabs.Count == 0)
            {
                return null;
            }
            return prefabs[Random.Range(0, prefabs.Count)];
        }
    }
}
