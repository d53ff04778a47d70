/*
 * Holds the settings for luck events: three tier thresholds and, for each tier, a list of good
 * buffs and a list of bad buffs. The inspector allows 0 to 100 for each threshold, and each
 * defaults to 0.5.
 */
using UnityEngine;
using System.Collections.Generic;
using dorvino.code.game.buffs;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class LuckEventsConfig : ScriptableObject 
    {
        [Range(0, 100)] public float FirstTierThreshold = 0.5f;
        [Range(0, 100)] public float SecondTierThreshold = 0.5f;
        [Range(0, 100)] public float ThirdTierThreshold = 0.5f;
        
        public List<Buff> GoodFirstTierEffects;
        public List<Buff> BadFirstTierEffects;
        public List<Buff> GoodSecondTierEffects;
        public List<Buff> BadSecondTierEffects;
        public List<Buff> GoodThirdTierEffects;
        public List<Buff> BadThirdTierEffects;
    }

}
