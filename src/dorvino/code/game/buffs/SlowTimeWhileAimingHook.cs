/*
 * Slows gameplay time while the holder aims with TargetCombatMove. Starting that move arms a
 * listener, and the first start of the "hook_throw_loop" animation switches the slowdown on. Each
 * Update buff event then sets the gameplay time scale to TimeScale unless hookReleased is set. A
 * HasKilledEnemy event ends the slowdown and sets hookReleased. The end of the target move clears
 * all three flags. Removing the buff also resets the scale to 1.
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
    internal class SlowTimeWhileAimingHook : BuffEffect
    {
        public float TimeScale = 0.3f;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            buffTarget.RegisterForEvents(OnEntityEvents);
        }

        bool listenForAnimationLoop;
        bool shouldSlowTime;
        /// <summary>
        /// After a kill sets this, Update applies no slowdown until the end of TargetCombatMove
        /// clears it. This holds even if the listener is armed again and the loop animation starts
        /// again.
        /// </summary>
        bool hookReleased = false;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if(eventId == BuffEvent.Update)
            {
                // Both conditions are needed: the slowdown must be switched on and no kill may
                // have happened since the move last ended.
                if(shouldSlowTime && !hookReleased)
                {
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
                if (data.AnimationName == "hook_throw_loop" && data.AnimationEvent == AnimationEvents.Start)
                {
                    listenForAnimationLoop = false;
                    shouldSlowTime = true;
                }
            }

            if (eventId == DorvinoEvents.CombatMoveEnded)
            {
                var data = eventArgs as CombatMoveEndedEventArgs;
                // Ending the move is the only place hookReleased is cleared.
                if (data.Name == TargetCombatMove)
                {
                    listenForAnimationLoop = false;
                    shouldSlowTime = false;
                    hookReleased = false;
                    DorvinoTime.SetGameplayTimeScale(1);
                }
            }
            // Any enemy kill during the aim stops the slowdown and blocks it until the move ends.
            if (eventId == DorvinoEvents.HasKilledEnemy)
            {
                listenForAnimationLoop = false;
                shouldSlowTime = false;
                hookReleased = true;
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
