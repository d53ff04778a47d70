/*
 * Makes the wearer ignore damage while the buff lasts, by setting CharacterStats.IgnoreDamage on
 * apply and clearing it on removal.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs.passives
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Invincible buff")]
    class IgnoreDamage : BuffEffect
    {
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.GetComponent<CharacterStats>().IgnoreDamage = true;
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            // Both methods expect CharacterStats on the target. Removal sets the flag to false
            // regardless of its value before apply.
            buffTarget.GetComponent<CharacterStats>().IgnoreDamage = false;
        }
    }
}
