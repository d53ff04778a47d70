/*
 * Counts down decoyLastTime in the target's game time and calls OnRemoved once the countdown drops
 * below zero. The countdown starts at apply. Each Update buff event subtracts the elapsed game
 * time after the base class has seen the event.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
namespace dorvino.code.game.buffs.passives
{
    ///<summary>
    /// This buff lasts for the decoy time and then removes itself.
    ///</summary>
    class BuffSmokeMirrors : BuffEffect
    {
        Entity buffTarget;

        float elapsedTime;

        public float decoyLastTime = 5;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;

            elapsedTime = decoyLastTime;
        }
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
            if (eventId == BuffEvent.Update)
            {
                elapsedTime -= DorvinoTime.GetElapsedGameTime(this.buffTarget);

                // The comparison is strict. With decoyLastTime 5 and 1 second per update, the
                // countdown reaches 0 after five updates and fires on the sixth, at -1.
                if (elapsedTime < 0)
                {
                    OnRemoved(this.buffTarget);
                }
            }


        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
        }


    }
}
