/*
 * Makes the target deflect for as long as the buff lasts by posting StartDeflecting to the entity
 * itself on apply and EndDeflecting on removal.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add available state")]
    class AddDeflectionWhileBuffActive : BuffEffect
    {
        private CharacterState state;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            buffTarget.PostSelfEvent(DorvinoEvents.StartDeflecting);
            base.OnApply(buffTarget, buffDuration);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            // Pairs with the start event posted in OnApply.
            buffTarget.PostSelfEvent(DorvinoEvents.EndDeflecting);
            base.OnRemoved(buffTarget);
        }
    }
}
