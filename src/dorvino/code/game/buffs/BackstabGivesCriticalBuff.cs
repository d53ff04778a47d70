/*
 * On apply, adds a stat mod keyed by RuntimeUniqueId that gives the target a flat 100
 * BackstabCriticalChance with a multiplier of 1. On removal it calls AddStatMod again under the
 * same key with a bonus of -100, rather than calling RemoveStatMod.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    class BackstabGivesCriticalBuff : BuffEffect
    {
        Entity buffTarget;
        
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;
            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
            stats.AddStatMod(RuntimeUniqueId, Stat.BackstabCriticalChance, 1, 100);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
            stats.AddStatMod(RuntimeUniqueId, Stat.BackstabCriticalChance, 1, -100);
        }
    }
}
