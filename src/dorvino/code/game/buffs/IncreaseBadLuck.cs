/*
 * Raises the target's bad luck once through CharacterStats.ForceIncreaseBadLuck, spawns the
 * optional VFX on the target, and then reports itself expired at once.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.engine.systems;
    using dorvino.code.game.behaviours;
    using dorvino.code.game.utils;

    [AddComponentMenu("Dorvino/Buffs/Buff - Increase Bad Luck")]
    class IncreaseBadLuck : BuffEffect
    {
        public float BadLuckBonus;
        public GameObject VFX;
        bool isExpired;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
            stats.ForceIncreaseBadLuck(BadLuckBonus);

            if (VFX)
            {                
                VFX.Spawn(buffTarget.transform);
            }

            base.OnApply(buffTarget, buffDuration);
            // Set only after base.OnApply, so CheckExpired returns true from then on and the
            // effect acts on a single application; this class has no OnRemoved that undoes the
            // increase.
            this.isExpired = true;
        }

        public override bool CheckExpired()
        {
            return isExpired;
        }
    }
}
