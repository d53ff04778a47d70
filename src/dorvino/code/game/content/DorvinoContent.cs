/*
 * Serializable record describing one content entry by name, rarity, tags, pack id and path.
 * Loading its template object is handed to ContentLibrary with the pack id and path, and ToString
 * shows the path.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.scriptableobjects;

namespace dorvino.code.game.content
{
    [Serializable]
    public class DorvinoContent
    {
        public string name;
        public Rarity Rarity;
        public TagList Tags;
        public string Path;
        public string PackId;

        public void LoadTemplateAsync(Action<GameObject> onLoadedTemplate)
        {
            ContentLibrary.LoadTemplateAsync(PackId, Path, onLoadedTemplate);
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
