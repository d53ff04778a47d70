/*
 * World charm that, while active, raises the blood spill intensity of every EntityDamaged event by
 * BloodSpillBonus before the event is processed.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.scriptableobjects 
{ 
    [CreateAssetMenu(
        menuName = "Dorvino/Charms/WorldCharm Global Bloodspill"
  )]
    public class WorldCharmGlobalBloodSpill : WorldCharmDefinition
    {
        public int BloodSpillBonus = 2;

        public override void OnPreprocessEvent(uint eventId, DorvinoEventArgs eventArgs)
        {

            if(eventId == DorvinoEvents.EntityDamaged)
            {
                HitResultsEventArgs hitArgs = eventArgs as HitResultsEventArgs;
                // With the default bonus of 2, an intensity of 3 becomes 5.
                hitArgs.BloodSpillIntensity += BloodSpillBonus;
            }
        }
    }
}
