/*
 * Stuns the target for the buff's duration by posting a StunnedEvent to itself on apply, and posts
 * RemoveStunState when the buff is removed.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.buffs.passives
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Stunned")]
    class Stunned : BuffEffect
    {
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.PostSelfEvent(DorvinoEvents.StunnedEvent, new StunnedEventArgs() {Duration = buffDuration });
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.PostSelfEvent(DorvinoEvents.RemoveStunState);
        }
    }
}
