/*
 * Keeps BuffToAdd on the target while its ZaldezoSecondaryShield combat move is running. On apply
 * it stores the target, caches its BuffHolder and subscribes OnEntityEvents; on removal it
 * unsubscribes. A start event for that move adds BuffToAdd with a duration of 0. The matching end
 * event removes it by Id, but only if the holder still has it.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;

namespace dorvino.code.game.buffs
{
    ///<summary>
    /// This buffs applies a buff, when Zaldezo is holding a shield.
    ///</summary>
    class ApplyBuffOnHoldShield : BuffEffect
    {
        public Buff BuffToAdd;

        Entity buffTarget;
        BuffHolder buffHolder;
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            this.buffTarget = buffTarget;

            this.buffHolder = buffTarget.GetComponent<BuffHolder>();

            buffTarget.RegisterForEvents(OnEntityEvents);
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
                var args = eventArgs as CombatMoveEventArgs;
                if (args.Settings.Name == "ZaldezoSecondaryShield")
                {
                    // No source entity is passed, and the 0 duration is handed to AddBuff as is.
                    buffHolder.AddBuff(BuffToAdd, null, 0f);
                }   
            }

            if(eventId == DorvinoEvents.CombatMoveEnded)
            {
                var args = eventArgs as CombatMoveEndedEventArgs;
                // The HasBuff check means an end event finds nothing to remove once the buff is
                // already gone from the holder.
                if (args.Name == "ZaldezoSecondaryShield" && buffHolder.HasBuff(BuffToAdd.Id))
                {
                    buffHolder.RemoveBuff(BuffToAdd.Id);
                }
            }
        }
    }
}
