/*
 * Holds a list of DorvinoContent entries and returns those that fall within a rarity range and
 * match the tag filters.
 */
using System;
using System.Collections.Generic;
using dorvino.code.game.content;
using dorvino.code.engine;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class DorvinoAssetsLibrary {
        public List<string> pathsToLoad;
        public List<DorvinoContent> Content;

        public void CopyFrom(DorvinoAssetsLibrary library) {
            if (library == null) return;
            // The list is created only when it is missing. Existing entries are kept and the new
            // ones appended, so copying the same library twice adds its entries twice.
            if (Content == null) Content = new List<DorvinoContent>(library.Content.Count);
            
            Content.AddRange(library.Content);
        }
        
        // Matching assets functions
        public void GetAssetsList(List<DorvinoContent> returnList, TagList required, TagList excluded = null, Rarity minimumRarity = Rarity.VeryCommon, Rarity maximumRarity = Rarity.VeryRare) {
            
            if (Content == null) DorvinoDebug.LogError("Metadata needs to be recreated.");

            // The caller's list is cleared first, so afterwards it holds only this call's matches.
            returnList.Clear();

            foreach (DorvinoContent item in Content) {
                // Entries outside the inclusive range from minimumRarity to maximumRarity are
                // skipped before the tag test.
                if (item.Rarity < minimumRarity || item.Rarity > maximumRarity) continue;
                if (item.Tags.HasAndExcludes(required, excluded))
                    returnList.Add(item);
            }
        }
    }
}
