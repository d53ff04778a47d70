/*
 * Adds Tag to the target entity when the buff is applied and removes the same tag when the buff is
 * removed, tying the tag's presence to the buff's lifetime.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    ///<summary>
    /// This buffs adds a tag on Apply.
    ///</summary>

    [AddComponentMenu("Dorvino/Buffs/Buff - Add Buff on Event")]
    class AddTagOnApply : BuffEffect
    {
        public string Tag;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.AddTag(Tag);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.RemoveTag(Tag);
        }
    }
}
