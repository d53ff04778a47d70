/*
 * Turns gold gains into lower bad luck. OnApply records the player's coin count, and each Update
 * buff event compares the current count with that record. Any positive difference lowers bad luck
 * by the difference times LuckMultiplier, and with ConsumeGold set the gained coins are taken
 * back.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Gold To luck when increasing")]
    class AddLuckOnGoldIncrease : BuffEffect
    {
        public float LuckMultiplier = 1f;
        public bool ConsumeGold;

        private CharacterStats stats;
        private int initialCoins;
        private int coinDiff;

        public override void OnApply(engine.Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            stats = buffTarget.GetComponent<CharacterStats>();
            // Set only here; Update compares against this value.
            initialCoins = DorvinoGame.CurrentGame.Player.NrOfCoins;
        }

        public override void OnBuffEvent(BuffEvent eventId, engine.Entity buffTarget, engine.Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch (eventId)
            {
                case BuffEvent.Update:
                    coinDiff = (DorvinoGame.CurrentGame.Player.NrOfCoins - initialCoins); 
                    if (coinDiff > 0)
                    {
                        // Example: started with 50 coins, now 58, LuckMultiplier 0.5; bad luck
                        // drops by 4 and, with ConsumeGold, the coin count returns to 50.
                        stats.DecreaseBadLuck(coinDiff * LuckMultiplier);
                        if (ConsumeGold)
                        {
                            DorvinoGame.CurrentGame.Player.NrOfCoins -= coinDiff;
                        }
                    }
                    break;
            }
        }
    }
}
