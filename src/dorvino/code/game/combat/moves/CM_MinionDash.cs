/*
 * Controls a minion dash. From the end of anticipation until recovery starts, auto-aim is switched
 * off and later restored to its saved value. A collision with the player after anticipation makes
 * every following update zero the animation-driven translation.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    internal class CM_MinionDash : CombatMoveScript
    {
        private bool savedAutoAim;
        private bool stopMovement;
        private bool anticipationFinished;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == Strings.AnimationEvents.AnticipationEnd)
            {
                // The prior AutoAim value is kept so that RecoveryStart can restore it.
                savedAutoAim = movementData.AutoAim;
                movementData.AutoAim = false;
                anticipationFinished = true;
            }
            
            if (eventName == Strings.AnimationEvents.RecoveryStart)
            {
                movementData.AutoAim = savedAutoAim;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Zeroing the flag on each update keeps the animation from moving the minion after it
            // has struck the player.
            if (stopMovement)
            {
                movementData.AnimationTranslationFlag = 0;
            }
        }

        public override void OnSourceEntityEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSourceEntityEvent(eventId, eventArgs);
            
            // Only collision events are handled; all others end after the base call.
            if (eventId != DorvinoEvents.CollisionEvent) return;
            
            OnCollision(eventArgs);
        }

        private void OnCollision(DorvinoEventArgs eventArgs)
        {
            var args = eventArgs as CollisionEventArgs;

            // Collisions with anything not tagged zaldezo are ignored, and a hit before
            // anticipation ends does not stop movement.
            if (!args.CollidedWith.HasTag("zaldezo")) return;
            
            if (anticipationFinished)
            {
                stopMovement = true;
            }
        }
    }
}
