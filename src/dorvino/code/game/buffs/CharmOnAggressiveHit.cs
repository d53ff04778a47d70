/*
 * On each melee hit the target lands on another entity, rolls a chance that grows with the
 * player's "aggressive" reputation. On success it adds CharmBuff through the BuffHolder cached
 * from the buff target in OnApply.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    class CharmOnAggressiveHit : BuffEffect {

        public Buff CharmBuff;
        BuffHolder bh;

        [Range(0f, 1f)]
        public float ChanceForCharm = 0.1f;

        [Range(0f, 1f)]
        public float ChanceIncrementPerAggressive = 0.01f;

        [Range(0f, 1f)]
        public float MaxChanceValue = 0.15f;

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);
            bh = buffTarget.GetComponent<BuffHolder>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            // A hit counts only if it is melee and has both another entity and hit results. Ranged
            // hits and events without results are ignored.
            if(eventId == BuffEvent.HasHitOther && other != null && hitResults != null && hitResults.IsMelee) {
                var aggressiveReputation = DorvinoGame.CurrentGame.Player.Reputation.GetReputationData("aggressive");
                // Each "aggressive" point adds the increment. For example, 5 points × 0.01 + 0.1
                // gives 0.15. The clamp keeps the chance at or above the base and at most
                // MaxChanceValue.
                var chanceValue = aggressiveReputation.Value * ChanceIncrementPerAggressive;
                var chance = Mathf.Clamp(ChanceForCharm + chanceValue, ChanceForCharm, MaxChanceValue);

                // Chance01 takes a probability from 0 to 1, matching the Range attributes. Each
                // qualifying hit rolls again.
                if (MathHelpers.Chance01(chance)) {
                    bh.AddBuff(CharmBuff);
                }
            }
        }
    }
}
