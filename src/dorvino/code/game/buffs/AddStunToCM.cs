/*
 * Gives one chosen combat move a stun effect while the buff is active. OnApply subscribes
 * OnEntityEvents to the target's events and caches its CombatMoves component; OnRemoved
 * unsubscribes. When a combat move named TargetCombatMove starts, the active move's Damager
 * receives the configured stun chance and stun time bonus, and its attack values are recalculated.
 */
using static dorvino.code.game.Strings;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.buffs
{
    ///<summary>
    /// This buffs adds a stun chance on a specific combat move hit
    ///</summary>

    [AddComponentMenu("Dorvino/Buffs/Buff - Add stun to CM")]
    class AddStunToCM : BuffEffect
    {
        [DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")] public string TargetCombatMove;

        /// <summary>
        /// Percent chance, kept between 0 and 100 by the inspector range.
        /// </summary>
        [Range(0,100)]
        public float StunChance = 100;
        public float StunDuration = 1.0f;

        CombatMoves cm;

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
            if(eventId == DorvinoEvents.CombatMoveStarted)
            {   
                var cmEventArgs = eventArgs as CombatMoveEventArgs;
                if(cmEventArgs.Settings.Name == TargetCombatMove && cm)
                {
                    var dmg = cm.ActiveCombatMove.GetComponent<Damager>();
                    // These assignments overwrite whatever the Damager already held, rather than
                    // keeping the larger value as the pushback buff does.
                    dmg.DamageMods.StunChance = StunChance;
                    dmg.DamageMods.StunTimeBonus = StunDuration;

                    // Recalculation folds the new stun settings into the move's attack values.
                    cm.ActiveCombatMove.RecalculateAttackValues();
                }
            }
        }
    }
}
