/*
 * Overrides power-shot tuning on one named ranged combat move. While applied it listens to the
 * entity's own events. On each CombatMoveStarted for TargetCombatMove it copies the three
 * multipliers from its own fields into the CM_ZaldezoRanged component of the now-active move.
 * OnRemoved ends the subscription.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.moves;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class AddPowerShotToZaldezoRanged : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        
        /// <summary>
        /// The defaults of 3, 1.5 and 1.5 are what gets written on each move start unless changed
        /// in the inspector.
        /// </summary>
        public float PowerShotDamageMultiplier = 3f;
        public float PowerShotAttackSpeedMultiplier = 1.5f;
        public float PowerShotRangeMultiplier = 1.5f;
        
        private CombatMoves cm;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.RegisterForEvents(OnEntityEvents);
            cm = buffTarget.GetComponent<CombatMoves>();
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }

        void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            switch (eventId)
            {
                case DorvinoEvents.CombatMoveStarted:
                    var args = (eventArgs as CombatMoveEventArgs);
                    // The name match is exact; other moves the entity starts are left untouched.
                    if (args.Settings.Name == TargetCombatMove && cm)
                    {
                        // Assumes the active move has a CM_ZaldezoRanged component; values are reset
                        // on every start, not restored on removal.
                        var cmc = cm.ActiveCombatMove.GetComponent<CM_ZaldezoRanged>();
                        cmc.PowerShotDamageMultiplier = PowerShotDamageMultiplier;
                        cmc.PowerShotRangeMultiplier = PowerShotRangeMultiplier;
                        cmc.PowerShotAttackSpeedMultiplier = PowerShotAttackSpeedMultiplier;
                    }
                    break;
            }
        }
    }
}
