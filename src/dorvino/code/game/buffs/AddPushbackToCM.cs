/*
 * Raises the pushback of one chosen combat move while the buff is active. OnApply stores the
 * target, subscribes OnEntityEvents to its entity events and caches its CombatMoves component;
 * OnRemoved unsubscribes again. When a combat move starts and its name matches TargetCombatMove,
 * the Damager on the active move gets a pushback bonus of at least PushbackDistance. The move's
 * attack values are then recalculated so the new bonus takes effect.
 */
using static dorvino.code.game.Strings;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.buffs
{
    ///<summary>
    /// This buffs adds extra pushback on a specific combat move hit
    ///</summary>

    [AddComponentMenu("Dorvino/Buffs/Buff - Add Pushback on CM")]
    class AddPushbackToCM : BuffEffect
    {
        /// <summary>
        /// Compared by exact string equality with the started move's settings name.
        /// </summary>
        [DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")] public string TargetCombatMove;

        public float PushbackDistance = 3;

        Entity buffTarget;

        CombatMoves cm;

            public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;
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
                // The cm check skips targets that have no CombatMoves component, because
                // GetComponent leaves cm null then.
                if(cmEventArgs.Settings.Name == TargetCombatMove && cm)
                {
                    var dmg = cm.ActiveCombatMove.GetComponent<Damager>();
                    // Max keeps a larger existing bonus. With a bonus of 5 and PushbackDistance 3
                    // the bonus stays 5; with a bonus of 1 it becomes 3.
                    float pushbackDistance = Mathf.Max(dmg.DamageMods.PushbackDistanceBonus, PushbackDistance);
                    dmg.DamageMods.PushbackDistanceBonus = pushbackDistance; 
                    // Needed after changing DamageMods so the new bonus is folded into the move's
                    // attack values.
                    cm.ActiveCombatMove.RecalculateAttackValues();
                }
            }
        }
    }
}
