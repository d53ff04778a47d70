/*
 * Gives the target the deflect tag only while its ZaldezoSecondaryScytheWhirlwind combat move
 * runs. OnApply subscribes to the target's entity events, and the start and end events for that
 * move add and remove the tag. OnRemoved unsubscribes and clears the tag if this buff still holds
 * it.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.buffs
{
    class WhirlwindDeflect : BuffEffect
    {
        Entity buffTarget;
        /// <summary>
        /// Records whether this buff currently owns the deflect tag, so removal strips the tag only
        /// when this buff set it.
        /// </summary>
        bool addedDeflect;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.RegisterForEvents(OnEntityEvents);
            this.buffTarget = buffTarget;
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if(eventId == DorvinoEvents.CombatMoveStarted)
            {
                if(eventArgs is CombatMoveEventArgs arg)
                {
                    // Start events carry the move name in Settings, while end events carry it as a
                    // plain Name, hence the two different checks.
                    if(arg.Settings.Name == "ZaldezoSecondaryScytheWhirlwind")
                    {
                        buffTarget.AddTag("deflect");
                        addedDeflect = true;
                    }
                }
            }

            if(eventId == DorvinoEvents.CombatMoveEnded)
            {
                if(eventArgs is CombatMoveEndedEventArgs arg)
                {
                    if(arg.Name == "ZaldezoSecondaryScytheWhirlwind")
                    {
                        buffTarget.RemoveTag("deflect");
                        addedDeflect = false;
                    }
                }
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
            if (addedDeflect)
            {
                buffTarget.RemoveTag("deflect");
            }
        }
    }
}
