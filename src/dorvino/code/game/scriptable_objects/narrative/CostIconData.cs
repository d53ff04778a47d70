/*
 * Maps string IDs to sprites: GetIconForID searches CostIcons in order and returns the first
 * match, or null if none matches.
 */
using UnityEngine;
using System.Collections.Generic;
using dorvino.code.game.user_data.data;

namespace dorvino.code.game.scriptable_objects.narrative
{
    public class CostIconData : ScriptableObject
    {
        public List<CostIcon> CostIcons;

        public Sprite GetIconForID(string ID)
        {
            foreach (var costIcon in CostIcons)
            {
                if (costIcon.ID == ID)
                    return costIcon.Icon;
            }

            return null;
        }
    }
}
