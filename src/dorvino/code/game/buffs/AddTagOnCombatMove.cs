/*
 * Keeps a tag on the target only while a chosen combat move runs. On apply it stores the target
 * and subscribes OnEntityEvents; on removal it unsubscribes. A CombatMoveStarted event for a move
 * named CMName adds TagToBeAdded, and a CombatMoveEnded event with that name removes it.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    ///<summary>
    /// This buffs adds a tag on a specific combat move start and removes it when it ends.
    ///</summary>

    class AddTagOnCombatMove : BuffEffect
    {
        public string CMName;
        public string TagToBeAdded;

        Entity buffTarget;
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            buffTarget.RegisterForEvents(OnEntityEvents);

            this.buffTarget = buffTarget;
        }

        void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.CombatMoveStarted)
            {
                var cmEventArgs = eventArgs as CombatMoveEventArgs;
                // Events whose arguments are not of the expected type make the cast return null
                // and are ignored instead of throwing.
                if (cmEventArgs == null)
                    return;
                if (cmEventArgs.Settings.Name == CMName)
                {
                    buffTarget.AddTag(TagToBeAdded);
                }
                   
            }

            if (eventId == DorvinoEvents.CombatMoveEnded)
            {
                var cmEndedEventArgs = eventArgs as CombatMoveEndedEventArgs;
                if (cmEndedEventArgs == null)
                    return;
                // Matches on the ended event's Name, while the start check uses Settings.Name.
                // Both must equal CMName for the tag to be added and then cleared.
                if (cmEndedEventArgs.Name == CMName)
                {
                    buffTarget.RemoveTag(TagToBeAdded);
                }
                   
            }

        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }
    }
}
