/*
 * Describes a library entry by id and asset path.
 */
using System;
using UnityEngine;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class LibraryItem
    {
        public string Id;
        public string AssetPath;
        /// <summary>
        /// Excluded from serialization, so it is not stored with the asset.
        /// </summary>
        [NonSerialized]
        public string AssetBundleName;
    }
}
