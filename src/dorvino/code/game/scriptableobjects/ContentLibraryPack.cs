/*
 * Holds the libraries that a single asset bundle adds, which ContentLibrary merges into its own
 * runtime libraries. ClearLibraries empties only the four resource libraries, and leaves quests,
 * creatures and environment assets as they are.
 */
using dorvino.code.engine;
using UnityEngine;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "ContentLibraryPack")]
    public class ContentLibraryPack : ScriptableObject
    {
        /// <summary>
        /// The pack identifier is stored as data here; ContentLibrary finds a pack by its bundle
        /// name instead.
        /// </summary>
        public string packId;

        [Header("Resources Assets")]
        public SpritesLibrary NarrativeIconSprites;

        public SpritesLibrary WeaponSprites;
        public CombatMovesLibrary CombatMoves;
        public DamagersLibrary Damagers;

        [Header("DorvinoContent Assets")]
        public QuestLibrary Quests;
        public DorvinoAssetsLibrary Creatures;
        public EnvironmentAssetsLibrary EnvironmentAssets;

        public void ClearLibraries()
        {
            CombatMoves.ClearList();
            Damagers.ClearList();
            WeaponSprites.ClearList();
            NarrativeIconSprites.ClearList();
        }
    }
}
