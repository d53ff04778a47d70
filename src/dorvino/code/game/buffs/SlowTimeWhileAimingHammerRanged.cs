/*
 * Slows gameplay time while the holder aims with TargetCombatMove. Starting that move arms a
 * listener. The first start of the "ranged_start" animation after that switches the slowdown on,
 * and each Update buff event then sets the gameplay time scale to TimeScale. The slowdown ends and
 * the scale returns to 1 when that move ends or when the holder hits another entity. Removing the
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
    internal class SlowTimeWhileAimingHammerRanged : BuffEffect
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
        /// Set when the target move starts and cleared once "ranged_start" has been seen.
        /// </summary>
        bool listenForAnimationLoop;
        bool shouldSlowTime;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if(eventId == BuffEvent.Update)
            {
                if(shouldSlowTime)
                {
                    // Applied on every Update while the slowdown is active.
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

                if(data.Settings.Name == TargetCombatMove)
                {
                    listenForAnimationLoop = true;
                }
            }

            if(eventId == DorvinoEvents.AnimationEvent && listenForAnimationLoop)
            {
                var data = eventArgs as AnimationEventArgs;

                // Only the start of this animation switches the slowdown on.
                if (data.AnimationName == "ranged_start" && data.AnimationEvent == AnimationEvents.Start)
                {
                    listenForAnimationLoop = false;
                    shouldSlowTime = true;
                }
            }
            if (eventId == DorvinoEvents.CombatMoveEnded)
            {
                var data = eventArgs as CombatMoveEndedEventArgs;
                if (data.Name == TargetCombatMove)
                {
                    // Only the slowdown is cleared here. listenForAnimationLoop keeps its value,
                    // so a listener that was armed but never triggered stays armed after the move
                    // ends.
                    shouldSlowTime = false;
                    DorvinoTime.SetGameplayTimeScale(1);
                }
            }
            // Any hit by the holder ends the slowdown, whatever move made it.
            if (eventId == DorvinoEvents.HasHitOther)
            {
                shouldSlowTime = false;
                DorvinoTime.SetGameplayTimeScale(1);
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            DorvinoTime.SetGameplayTimeScale(1);
        }
    }
}
