/*
 * Adds a stat multiplier and bonus to the target for as long as the buff lasts, on top of what
 * DisableBuffAfterEvent provides. The modifier is keyed by RuntimeUniqueId so OnRemoved removes
 * just this one.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs.passives
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Stat Modifier disabled after Event")]
    class StatModifierBuffDisabledAfterEvent : DisableBuffAfterEvent
    {
        public Stat AppliesTo;
        public float Multiplier = 1;
        public float Bonus = 0;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
            stats.AddStatMod(RuntimeUniqueId, AppliesTo, Multiplier, Bonus);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
            // The modifier is removed before the base removal runs.
            stats.RemoveStatMod(RuntimeUniqueId);
            base.OnRemoved(buffTarget);
        }
    }
}
