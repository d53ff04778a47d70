/*
 * Sets CharacterStats.GodMode on the target to true when applied and to false when removed.
 */
namespace dorvino.code.game.buffs.passives
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.game.behaviours;

    /// <summary>
    /// Makes the entity invulnerable while the buff is active
    /// </summary>
    [AddComponentMenu("Dorvino/Buffs/Buff - Invincible buff")]
    class InvincibleBuff : BuffEffect
    {
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.GetComponent<CharacterStats>().GodMode = true;
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            // Both methods call the base first and then write the flag.
            buffTarget.GetComponent<CharacterStats>().GodMode = false;
        }
    }
}
