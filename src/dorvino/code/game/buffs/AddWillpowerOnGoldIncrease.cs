/*
 * Converts coin gains into willpower. On apply it caches the target's CharacterStats and records
 * the player's current coin count as a baseline. On each Update buff event it compares the coin
 * count with that baseline. On an increase it recovers willpower for the gain, optionally takes
 * the gained coins away, and moves the baseline to the new count.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{    
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Gold To Willpower when increasing")]
    class AddWillpowerOnGoldIncrease : BuffEffect
    {
        public float WillpowerMultiplier = 1.0f;
        public bool ConsumeGold = false;
        CharacterStats stats;

        int initialCoins = 0;
        int coinDiff;
        
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            stats = buffTarget.GetComponent<CharacterStats>();
            initialCoins = DorvinoGame.CurrentGame.Player.NrOfCoins;
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.Update)
            {
                // Example: with a baseline of 10, a count of 14 and a multiplier of 1.5, coinDiff
                // is 4 and 6 willpower is recovered. With ConsumeGold set, the count drops back to
                // 10.
                coinDiff = DorvinoGame.CurrentGame.Player.NrOfCoins - initialCoins;
                // Losses are not converted, and the baseline stays where it was. If coins fall
                // from 10 to 6, the next gains count only once the total rises above 10 again.
                if (coinDiff > 0)
                {

                    stats.RecoverWillpower(coinDiff * WillpowerMultiplier);
                    if (ConsumeGold)
                        DorvinoGame.CurrentGame.Player.NrOfCoins -= coinDiff;

                    // Set after any consuming, so the removed coins are not seen as a change on
                    // the next tick.
                    initialCoins = DorvinoGame.CurrentGame.Player.NrOfCoins;
                }
             
            }
        }
    }
}
