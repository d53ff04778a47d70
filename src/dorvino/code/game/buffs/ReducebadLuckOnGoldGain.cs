/*
 * Lowers the target's bad luck in proportion to the coins the player gains. OnApply records the
 * coin count, and each Update compares the current count against that record. When the count has
 * grown, the gain times BadLuckReductionMultiplier goes to DecreaseBadLuck and the record moves up
 * to the new count.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;
using Rewired;
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Reduce bad Luck when pick Up")]
    class ReducebadLuckOnGoldGain : BuffEffect
    {
        public float BadLuckReductionMultiplier = 1;

        /// <summary>
        /// Moves only upward. After spending, gains count only beyond the old higher mark: a record
        /// of 10, spending down to 4 and then picking up 3 gives 7, which brings no reduction.
        /// </summary>
        private int initialCoinsNo;
        private CharacterStats stats;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            stats = buffTarget.GetComponent<CharacterStats>();
            initialCoinsNo = DorvinoGame.CurrentGame.Player.NrOfCoins;
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch (eventId)
            {
                case BuffEvent.Update:
                    {
                        if (initialCoinsNo < DorvinoGame.CurrentGame.Player.NrOfCoins)
                        {
                            // For example, going from 10 to 13 coins with a multiplier of 1
                            // decreases bad luck by 3.
                            stats.DecreaseBadLuck((DorvinoGame.CurrentGame.Player.NrOfCoins - initialCoinsNo) * BadLuckReductionMultiplier);
                            initialCoinsNo = DorvinoGame.CurrentGame.Player.NrOfCoins;
                        }
                    }
                    break;
            }
        }
    }
}
