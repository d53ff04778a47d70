/*
 * Gives the buffed entity HealBuff when one named combat move lands a secondary-weapon hit on an
 * enemy. OnApply caches the entity's CombatMoves and BuffHolder. OnBuffEvent runs a chain of early
 * returns, so only HasHitOther events with an enemy-tagged other, hit results present and a
 * Secondary weapon type get through.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class AddLifeDrainToBearpaw : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        
        public Buff HealBuff;

        private CombatMoves cm;
        private BuffHolder buffHolder;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            cm = buffTarget.GetComponent<CombatMoves>();
            buffHolder = buffTarget.GetComponent<BuffHolder>();
        }
        
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            // Base handling runs first, before any of the filters below can return.
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);

            if (eventId != BuffEvent.HasHitOther)
            {
                return;
            }

            if (other == null)
            {
                return;
            }

            if (!other.HasTag("enemy"))
            {
                return;
            }

            if (hitResults == null)
            {
                return;
            }

            if (hitResults != null && hitResults.WeaponType != scriptableobjects.crafting.WeaponType.Secondary)
            {
                return;
            }

            // Each HasHitOther event that passes every filter adds HealBuff once.
            if (cm && cm.ActiveCombatMove != null && cm.ActiveCombatMove.Settings.Name == TargetCombatMove
                && buffHolder)
            {
                buffHolder.AddBuff(HealBuff);
            }
        }
    }
}
