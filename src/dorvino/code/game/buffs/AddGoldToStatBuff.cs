/*
 * Adds a stat modifier for AppliesTo, scaled by the player's coins at apply time, and removes it
 * by the same RuntimeUniqueId on removal.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Stats")]
    class AddGoldToStatBuff : BuffEffect
    {
        public Stat AppliesTo;
        public float Multiplier = 1f;

        public override void OnApply(engine.Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            var stats = buffTarget.GetComponent<CharacterStats>();
            if (stats)
            {
                // Integer division: 37 coins gives 37 / 10 * 2 = 6, and fewer than 10 coins gives
                // 0.
                var coins = DorvinoGame.CurrentGame.Player.NrOfCoins / 10 * 2;
                stats.AddStatMod(RuntimeUniqueId, AppliesTo, Multiplier, coins);
            }
        }

        public override void OnRemoved(engine.Entity buffTarget)
        {
            var stats = buffTarget.GetComponent<CharacterStats>();
            stats.RemoveStatMod(RuntimeUniqueId);
            base.OnRemoved(buffTarget);
        }
    }
}
