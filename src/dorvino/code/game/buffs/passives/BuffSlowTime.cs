/*
 * Scales the target's own time while the buff lasts. On apply it stores the target, subscribes to
 * its events and starts a global transition toward TargetTimeScale over TransitionDuration, using
 * exponential interpolation. Each step of the transition writes the new value through
 * UpdateEntityTimeScale. On removal it unsubscribes and transitions back toward 1; if the target
 * is destroyed first, its multiplier is reset to 1 directly.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
namespace dorvino.code.game.buffs.passives
{
    ///<summary>
    /// This buff will modify the timescale multiplier for a specific target.
    ///</summary>
    [AddComponentMenu("Dorvino/Buffs/Buff - Slow Time")]
    class BuffSlowTime : BuffEffect
    {
        public float TargetTimeScale = 0.1f;
        public float TransitionDuration = 1f;

        Entity buffTarget;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;
            this.buffTarget.RegisterForEvents(OnExecutorEvent);
            Globals.Instance.TransitionTimeScale(UpdateEntityTimeScale, buffTarget.TimeScaleMultiplier, TargetTimeScale, TransitionDuration, DorvinoMath.LerpExp);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            this.buffTarget.UnregisterFromEvents(OnExecutorEvent);

            // The transition back starts from the multiplier's current value.
            Globals.Instance.TransitionTimeScale(UpdateEntityTimeScale, buffTarget.TimeScaleMultiplier, 1f, TransitionDuration, DorvinoMath.LerpExp);
        }

        void UpdateEntityTimeScale(float newScale)
        {
            this.buffTarget.TimeScaleMultiplier = newScale;
        }


        void OnExecutorEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.Destroyed)
            {
                buffTarget.TimeScaleMultiplier = 1;
            }
        }
    }
}
