/*
 * Marks the target with the hammer_deflection tag while the buff is active, adding it before base
 * OnApply and removing it before base OnRemoved.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add available state")]
    class AddHammerMeleeDeflection : BuffEffect
    {
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            buffTarget.AddTag("hammer_deflection");
            base.OnApply(buffTarget, buffDuration);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            buffTarget.RemoveTag("hammer_deflection");
            base.OnRemoved(buffTarget);
        }
    }
}
