/*
 * Enemy hide move. Once the hide animation completes, the entity stays hidden for a random time
 * between MinTime and MaxTime, then plays unhide. Pushback states are kept out of the available
 * states from move start until unhide or the end of the move.
 */
using dorvino.code.game.components;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.behaviours;
using UnityEngine;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_Hide : CombatMoveScript
    {
        public float MaxTime = 3f;
        public float MinTime = 1f;

        private float elapsedTime;
        private float targetTime;

        bool hidden;

        CharacterState charState;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();

            hidden = false;

            charState = sourceEntity.GetComponent<CharacterState>();
            // Pushback states are disabled while hiding; Unhide restores them, and so does the end
            // of a move that ends before it.
            charState.RemoveFromAvailableStates(LifecycleState.PushedBack, LifecycleState.FocusedPushback);
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (animationName == "hide" && eventName == "Complete")
            {
                hidden = true;
                elapsedTime = 0;

                // A new random wait is drawn each time the hide completes; e.g. 2.4 s with the
                // defaults 1 and 3.
                targetTime = UnityEngine.Random.Range(MinTime, MaxTime);
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (!hidden)
                return;

            // Counts only after the hide animation completes, where elapsedTime is reset to zero.
            elapsedTime += DorvinoTime.GetElapsedGameTime(sourceEntity);
            if (elapsedTime >= targetTime)
            {                
                Unhide();
                // Clearing hidden makes unhide trigger only once.
                hidden = false;
            }
        }

        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            // Restoring is skipped when charState was never cached.
            if (charState != null)
            {
                charState.AddToAvailableStates(LifecycleState.PushedBack, LifecycleState.FocusedPushback);
            }
        }

        void Unhide()
        {
            ChangeEntityAnimation("unhide", false);
            charState.AddToAvailableStates(LifecycleState.PushedBack, LifecycleState.FocusedPushback);
        }
    }
}
