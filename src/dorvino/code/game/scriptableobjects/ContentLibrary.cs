/*
 * Gathers every content library the game uses into one ScriptableObject. Static libraries are
 * assigned in the inspector. The resource and quest libraries are created at runtime and filled by
 * merging a ContentLibraryPack from each named asset bundle. LoadContent is a coroutine that runs
 * in a fixed order: it creates the empty runtime libraries, merges each pack in turn, preloads the
 * resource assets, and then pools the combat move VFX. Two flags track loading, and callers poll
 * them. A separate static cache holds template prefabs loaded from bundles, and it stays filled
 * until ClearTemplateCache empties it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AssetBundles;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.content;
using dorvino.code.game.items;
using dorvino.code.game.map_generation;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class ContentLibrary : ScriptableObject
    {
        [Header("Static Data")]
        public ItemsLibrary Items;

        public BuffsLibrary Buffs;
        public PersonalCharmsLibrary PersonalCharms;
        public WorldCharmsLibrary WorldCharms;
        public EnhancementsLibrary Enhancements;
        public WeaponsLibrary Weapons;
        public PersonalityLibrary PersonalityLibrary;
        public DialogueIconsLibrary DialogueIconLibrary;
        public LootConfigLibrary LootConfigs;
        public VideoLibrary Cutscenes;
        public MapDataLibrary MapDataLibrary;
        /// <summary>
        /// Unity does not serialize these auto-properties, so they start null on a loaded asset;
        /// LoadContent creates them before any pack is merged into them.
        /// </summary>
        public SpritesLibrary NarrativeIconSprites { get; private set; }
        public SpritesLibrary WeaponSprites { get; private set; }
        public CombatMovesLibrary CombatMoves { get; private set; }
        public DamagersLibrary Damagers { get; private set; }
        public QuestLibrary Quests { get; private set; }
        public DorvinoAssetsLibrary Creatures { get; private set; }
        public List<EnvironmentAssetsLibrary> Environments { get; private set; }

        [Header("Additional Libraries")]
        public List<string> AssetPacks;

        /// <summary>
        /// The two flags are never both true: LoadContent sets loading first, then swaps to loaded
        /// once every step has finished.
        /// </summary>
        private bool isContentLoaded = false;
        private bool isContentLoading = false;

        private float fakeLoadTimer = 0;

        public static ContentLibrary GetDefaultLibrary()
        {
            return null;
        }

        public IEnumerator LoadContent()
        {
            // A second call made while loading is still running ends at once instead of waiting,
            // so callers must poll IsContentLoading or IsContentLoaded.
            if (isContentLoaded || isContentLoading)
            {
                yield break;
            }
            isContentLoaded = false;
            isContentLoading = true;
            fakeLoadTimer = 0;

            // The libraries are created before the packs are read, because LoadFromAssetPack
            // merges into them without null checks.
            if (NarrativeIconSprites == null)
            {
                NarrativeIconSprites = new SpritesLibrary();
            }

            if (WeaponSprites == null)
            {
                WeaponSprites = new SpritesLibrary();
            }

            if (CombatMoves == null)
            {
                CombatMoves = new CombatMovesLibrary();
            }

            if (Damagers == null)
            {
                Damagers = new DamagersLibrary();
            }

            if (Quests == null)
            {
                Quests = new QuestLibrary();
            }

            if (Creatures == null)
            {
                Creatures = new DorvinoAssetsLibrary();
            }

            if (Environments == null)
            {
                Environments = new List<EnvironmentAssetsLibrary>();
            }

            // Packs load one after another in list order, and each one adds to what the earlier
            // packs merged.
            foreach (var pack in AssetPacks)
            {
                yield return LoadFromAssetPack(pack);
            }

            // Preloading waits until every pack has been merged, and pooling runs after
            // preloading, so both steps see the complete libraries.
            yield return PreloadAssets();
            PoolAssets();

            isContentLoading = false;
            isContentLoaded = true;
        }

        /// <summary>
        /// Preloads only the combat move, damager and weapon sprite libraries; the narrative icon
        /// sprites, quests and creatures are not preloaded here.
        /// </summary>
        private IEnumerator PreloadAssets()
        {
            if (CombatMoves != null)
            {
                yield return CombatMoves.PreloadAssets();
            }
            if (Damagers != null)
            {
                yield return Damagers.PreloadAssets();
            }
            if (WeaponSprites != null)
            {
                yield return WeaponSprites.PreloadAssets();
            }
        }

        /// <summary>
        /// Looks up each listed combat move by its Id and calls PreLoadVFXs on it; this relies on
        /// LoadContent having created CombatMoves.
        /// </summary>
        void PoolAssets()
        {
            foreach (var lib_item in CombatMoves.Items)
            {
                CombatMove cm = CombatMoves.GetById(lib_item.Id);
                cm.PreLoadVFXs();
            }
        }

        public bool IsContentLoaded()
        {
            return isContentLoaded;
        }

        public bool IsContentLoading()
        {
            return isContentLoading;
        }

        /// <summary>
        /// Returns a scriptable object that contains all libraries that have all of the given tags.
        /// </summary>
        public EnvironmentAssetsLibrarySet GetEnvironmentLibrarySet(TagList tags)
        {
            // Every call creates a new set instance; the libraries are shared with Environments,
            // not copied.
            EnvironmentAssetsLibrarySet return_set = CreateInstance<EnvironmentAssetsLibrarySet>();
            return_set.SetTags(tags);
            foreach (var lib in Environments)
            {
                // For example, tags {forest} select a library tagged {forest, night}, while tags
                // {forest, night} skip a library tagged only {forest}.
                if (!lib.environmentTags.HasAll(tags))
                {
                    continue;
                }
                return_set.AddLibrary(lib);
            }
            return return_set;
        }

        IEnumerator LoadFromAssetPack(string pack)
        {
            // Waits one frame at a time until the bundle system is ready.
            while (!MandatoryPrefabsHandler.AssetBundlesInitialized)
            {
                yield return null;
            }
            // Asks for the bundle again every frame until it reports as loaded.
            while (AssetBundleManager.GetLoadedAssetBundle(pack, out _) == null)
            {
                AssetBundleManager.LoadAssetBundle(pack);
                yield return null;
            }

            // The bundle name is also used as the asset name.
            AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(pack, pack, typeof(ContentLibraryPack));

            while (!request.IsDone())
            {
                yield return request;
            }

            ContentLibraryPack libraryPack = request.GetAsset<ContentLibraryPack>();

            // The resource libraries also receive the pack name, while quests and creatures are
            // copied without it.
            NarrativeIconSprites.CopyFrom(libraryPack.NarrativeIconSprites, pack);
            WeaponSprites.CopyFrom(libraryPack.WeaponSprites, pack);
            CombatMoves.CopyFrom(libraryPack.CombatMoves, pack);
            Damagers.CopyFrom(libraryPack.Damagers, pack);
            Quests.CopyFrom(libraryPack.Quests);
            Creatures.CopyFrom(libraryPack.Creatures);

            // An environment library is optional for a pack; when present it is appended rather
            // than merged.
            if (libraryPack.EnvironmentAssets != null)
            {
                Environments.Add(libraryPack.EnvironmentAssets);
            }
        }

        /// <summary>
        /// Empties the lists and marks the content as not loaded, but keeps the runtime library
        /// objects, so the next LoadContent reuses them; Quests, Creatures and Environments are not
        /// cleared here.
        /// </summary>
        public void ClearLibraries()
        {
            Buffs.ClearList();
            Items.ClearList();
            PersonalCharms.ClearList();
            WorldCharms.ClearList();
            Enhancements.ClearList();
            Weapons.ClearList();
            CombatMoves.ClearList();
            Damagers.ClearList();
            WeaponSprites.ClearList();
            PersonalityLibrary.ClearList();
            DialogueIconLibrary.ClearList();
            LootConfigs.ClearList();
            NarrativeIconSprites.ClearList();
            Cutscenes.ClearList();
            MapDataLibrary.ClearList();
            isContentLoaded = false;
        }

        /// <summary>
        /// Calls RebuildList on each inspector-assigned library; the runtime pack libraries are not
        /// included.
        /// </summary>
        public void RebuildLibraries()
        {
            // static assets
            Buffs.RebuildList();
            Items.RebuildList();
            PersonalCharms.RebuildList();
            WorldCharms.RebuildList();
            Enhancements.RebuildList();
            Weapons.RebuildList();

            // DorvinoContent assets
            PersonalityLibrary.RebuildList();
            DialogueIconLibrary.RebuildList();
            LootConfigs.RebuildList();
            Cutscenes.RebuildList();
            MapDataLibrary.RebuildList();
        }

        // cache for template prefabs, kept until ClearTemplateCache is called.
        static Dictionary<string, GameObject> cachedObjects;
        /// <summary>
        /// Hands back a prefab from the cache when it can, and otherwise loads it from the bundle
        /// and caches it; onLoadedTemplate may be null.
        /// </summary>
        public static void LoadTemplateAsync(string packId, string templatePath, System.Action<GameObject> onLoadedTemplate)
        {
            // For example, pack "p" and path "a/b/Tree.prefab" give the key "p_a/b/Tree.prefab".
            string cache_key = packId + "_" + templatePath;
            if (cachedObjects == null)
            {
                cachedObjects = new Dictionary<string, GameObject>();
            }

            // On a cache hit the callback runs synchronously, before this method returns.
            if (cachedObjects.TryGetValue(cache_key, out GameObject cachedObj))
            {
                onLoadedTemplate?.Invoke(cachedObj);
                return;
            }

            // Only the file name is used to find the asset, so the directories in templatePath
            // change the cache key but not which asset loads.
            var request = AssetBundleManager.LoadAssetAsync(packId, Path.GetFileName(templatePath), typeof(GameObject));
            request.completed += res =>
            {
                GameObject asset = request.GetAsset<GameObject>();
                // Two requests for the same key can both be in flight; the first to finish is
                // cached, while each callback still receives its own loaded asset.
                if (!cachedObjects.ContainsKey(cache_key))
                {
                    cachedObjects.Add(cache_key, asset);
                }
                onLoadedTemplate?.Invoke(asset);
            };
        }

        /// <summary>
        /// Empties the cache but keeps the dictionary, so later loads add to it again.
        /// </summary>
        public static void ClearTemplateCache()
        {
            if (cachedObjects != null)
            {
                cachedObjects.Clear();
            }
        }
    }
}
