/*
 * Slows gameplay time while the holder aims with TargetCombatMove. Starting that move arms a
 * listener. The first start of the "bearclaw_idle" animation after that switches the slowdown on,
 * and from then on every Update buff event sets the gameplay time scale to TimeScale. The slowdown
 * ends and the scale returns to 1 when that move ends or a Destroyed event arrives. Removing the
 * buff also resets the scale to 1.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using Rewired;
using dorvino.code.game.combat;
using dorvino.code.game.user_data;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.buffs
{
    internal class SlowTimeWhileAimingBearpaw : BuffEffect
    {
        public float TimeScale = 0.3f;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            buffTarget.RegisterForEvents(OnEntityEvents);
        }

        /// <summary>
        /// Set when the target move starts. It is cleared once the idle animation has been seen, so
        /// later starts of the idle loop are ignored.
        /// </summary>
        bool listenForAnimationLoop;
        /// <summary>
        /// While true, each Update sets the gameplay time scale to TimeScale.
        /// </summary>
        bool shouldSlowTime;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if(eventId == BuffEvent.Update)
            {
                if(shouldSlowTime)
                {
                    // The scale is set again on every Update, not once, so it returns to TimeScale
                    // each frame even if something else changes it while aiming.
                    DorvinoTime.SetGameplayTimeScale(TimeScale);
                }
            }


            base.OnBuffEvent(eventId, buffTarget, other);
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if(eventId == DorvinoEvents.CombatMoveStarted)
            {
                var data = eventArgs as CombatMoveEventArgs;

                // Moves with other names leave both flags unchanged.
                if(data.Settings.Name == TargetCombatMove)
                {
                    listenForAnimationLoop = true;
                }
            }

            if(eventId == DorvinoEvents.AnimationEvent && listenForAnimationLoop)
            {
                var data = eventArgs as AnimationEventArgs;

                // Only the start of this animation counts; other animation events are ignored.
                if (data.AnimationName == "bearclaw_idle" && data.AnimationEvent == AnimationEvents.Start)
                {
                    listenForAnimationLoop = false;
                    shouldSlowTime = true;
                }
            }
            if (eventId == DorvinoEvents.CombatMoveEnded)
            {
                var data = eventArgs as CombatMoveEndedEventArgs;
                // Move-ended arguments carry the name directly rather than through Settings.
                if (data.Name == TargetCombatMove)
                {
                    listenForAnimationLoop = false;
                    shouldSlowTime = false;
                    DorvinoTime.SetGameplayTimeScale(1);
                }
            }
            // Resets the scale whatever move is active, so time is not left slowed when the entity
            // is destroyed.
            if (eventId == DorvinoEvents.Destroyed)
            {
                shouldSlowTime = false;
                DorvinoTime.SetGameplayTimeScale(1);
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            // Sets the scale to 1 regardless of the flags.
            DorvinoTime.SetGameplayTimeScale(1);
        }
    }
}
