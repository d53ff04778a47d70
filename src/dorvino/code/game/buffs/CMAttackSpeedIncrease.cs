/*
 * Changes the target's Spine animation speed while a chosen combat move plays. OnApply subscribes
 * to the target's entity events and keeps the target. Each CombatMoveStarted whose move name
 * equals CMName changes the SkeletonAnimation time scale. OnRemoved unsubscribes and puts back the
 * scale that was saved before the first change.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.buffs {
    /// <summary>
    /// Sets the Spine time scale whenever the named combat move fires event CombatMoveStarted. The original scale is
    /// restored when the buff is removed.
    /// </summary>
    class CMAttackSpeedIncrease : BuffEffect {
        /// <summary>
        /// Written to timeScale as an absolute value and not multiplied by the current scale. At
        /// 1.1 the animation runs at 1.1 times normal speed, whatever the scale was before.
        /// </summary>
        public float AttackSpeedMultiplier = 1.1f;

        public string CMName;

        Entity buffTarget;

        float originalTimeScale = 1f;
        bool timeScaleChanged;

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);

            buffTarget.RegisterForEvents(OnEntityEvents);
            this.buffTarget = buffTarget;
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs) {
            if (eventId == DorvinoEvents.CombatMoveStarted) {
                var args = eventArgs as CombatMoveEventArgs;
                if (args == null) { return; }

                if (args.Settings.Name == CMName) {
                    var anim = buffTarget.GetComponent<Spine.Unity.SkeletonAnimation>();
                    // Only the first matching move saves the scale, so a later move never records
                    // the already changed value as the original.
                    if (!timeScaleChanged) {
                        originalTimeScale = anim.timeScale;
                        timeScaleChanged = true;
                    }
                    anim.timeScale = AttackSpeedMultiplier;
                }
            }
        }

        public override void OnRemoved(Entity buffTarget) {
            base.OnRemoved(buffTarget);

            buffTarget.UnregisterFromEvents(OnEntityEvents);

            if (timeScaleChanged) {
                var anim = buffTarget.GetComponent<Spine.Unity.SkeletonAnimation>();
                if (anim != null) {
                    anim.timeScale = originalTimeScale;
                }
                // Cleared so that the buff can save a fresh original if it gets a matching event
                // again.
                timeScaleChanged = false;
            }
        }
    }
}
