/*
 * Adds a stat modifier to AppliesTo, sized by the player's current righteous reputation. It is
 * keyed by RuntimeUniqueId so OnRemoved can take off exactly that modifier.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Drop gold on hit")]
    class RighteousChanceToAvoidDamage : BuffEffect {
        [Range(0, 100)]        
        public float IncrementPerRighteous = 1;
        public Stat AppliesTo;

        CharacterStats state;        
        
        public override void OnApply(global::dorvino.code.engine.Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);

            var data = DorvinoGame.CurrentGame.Player.Reputation.GetReputationData("righteous");
            // Computed once on apply, so later reputation changes do not alter the modifier.
            // Example: reputation 12 with IncrementPerRighteous 1 gives 12.
            float value = data.Value * IncrementPerRighteous;

            var entityStats = buffTarget.GetComponent<CharacterStats>();
            entityStats.AddStatMod(RuntimeUniqueId, AppliesTo, 1, value);
        }

        public override void OnRemoved(global::dorvino.code.engine.Entity buffTarget) {
            // Removal uses the same RuntimeUniqueId key that OnApply used.
            buffTarget.GetComponent<CharacterStats>().RemoveStatMod(RuntimeUniqueId);
            base.OnRemoved(buffTarget);
        }
    }
}
