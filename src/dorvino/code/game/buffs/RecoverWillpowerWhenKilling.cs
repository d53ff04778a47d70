/*
 * Gives the buff target WillpowerRestored willpower each time it kills an entity tagged "enemy".
 * The target's CharacterStats is looked up on the first such kill and cached in the state field
 * for later kills.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;
using Rewired;
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Recover willpower when killing others")]
    class RecoverWillpowerWhenKilling : BuffEffect
    {
        public float WillpowerRestored = 1;
        private CharacterStats state;
        
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.HasKilledOther && other != null && other.HasTag("enemy"))
            {
                // Fetched on first use because this buff does not override OnApply.
                if (state == null)
                    state = buffTarget.GetComponent<CharacterStats>();
                
                state.RecoverWillpower(WillpowerRestored);
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
