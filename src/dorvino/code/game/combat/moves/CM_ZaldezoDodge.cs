/*
 * Player dodge move that posts StartDodge at start and EndDodge at end. Until the animation raises
 * "InstantTurn", each update recomputes facing from any nonzero input direction, so the player can
 * still turn early in the dodge; after that event, facing stays fixed.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.combat.moves
{
    public class CM_ZaldezoDodge : CombatMoveScript
    {
        bool trackInput;
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            trackInput = true;
            sourceEntity.PostSelfEvent(dorvino.code.engine.DorvinoEvents.StartDodge);
        }

        public override void OnCombatMoveEnd()
        {           
            base.OnCombatMoveEnd();
            sourceEntity.PostSelfEvent(dorvino.code.engine.DorvinoEvents.EndDodge);
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            
            // From this event on, input no longer changes facing for the rest of the dodge.
            if(eventName == "InstantTurn")
            {
                trackInput = false;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            TryToInstantTurn();
        }

        void TryToInstantTurn()
        {
            if (!trackInput)
                return;

            // With no input held, the current facing is kept.
            if (movementData.InputDirection != Vector2.zero)
            {
                movementData.ComputeFacing(true);
            }
        }
    }
}
