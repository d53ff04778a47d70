/*
 * Makes the player lose coins in two ways, each dropping the lost coins as pickups. While the buff
 * target keeps moving, a timer counts up to a random delay and then drops a random number of
 * coins. Each WasHit event drops a smaller random amount at once. Both paths limit the amount to
 * the player's current coin count, subtract it through ChangeGold and spawn one "item_coin_pickup"
 * per coin.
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
    [AddComponentMenu("Dorvino/Buffs/Buff - Drop gold from inventory ")]
    class RandomDropGoldFromInventory : BuffEffect
    {
        public float MinTimeDelay = 5.0f;
        public float MaxTimeDelay = 10.0f;
        public int MinGoldAmount = 1;
        public int MaxGoldAmount = 10;

        public int MinOnHitDropAmount = 1;
        public int MaxOnHitDropAmount = 3;

        private float timelapse;
        /// <summary>
        /// Distance moved since the previous Update. The timer advances only when this is above
        /// Mathf.Epsilon, so standing still pauses the periodic drop.
        /// </summary>
        private float travelDistance;
        private float currentDropTime;
        private int currentDropAmount;
        private Vector2 previousTargetPosition;
        private Transform targetTransform;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            // The first delay is rolled here. Later delays are rolled after each drop.
            currentDropTime = Random.Range(MinTimeDelay, MaxTimeDelay);

            targetTransform = buffTarget.transform;
            previousTargetPosition = (Vector2)targetTransform.position;
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other, HitResultsEventArgs hitResults)
        {
            switch (eventId)
            {
                case BuffEvent.Update:
                    HandlePeriodicDrop(buffTarget);
                    break;
                case BuffEvent.WasHit:
                    HandleHitDrop(buffTarget);
                    break;
            }
        }

        private void HandlePeriodicDrop(Entity buffTarget)
        {
            // The measurement is taken before previousTargetPosition is refreshed at the end of
            // the method.
            travelDistance = Vector2.Distance(targetTransform.position, previousTargetPosition);

            if (travelDistance > Mathf.Epsilon)
            {
                timelapse += DorvinoTime.GetElapsedGameTime(buffTarget);

                //check if time has passed and player is moving
                if (timelapse >= currentDropTime && DorvinoGame.CurrentGame.Player.NrOfCoins > 0)
                {
                    timelapse = 0f;
                    currentDropTime = Random.Range(MinTimeDelay, MaxTimeDelay);
                    // The int overload of Random.Range excludes its upper bound, so the defaults 1
                    // and 10 give 1 to 9 coins.
                    currentDropAmount = Random.Range(MinGoldAmount, MaxGoldAmount);

                    // make sure we don't drop more than the character has
                    if (DorvinoGame.CurrentGame.Player.NrOfCoins < currentDropAmount)
                        currentDropAmount = DorvinoGame.CurrentGame.Player.NrOfCoins;

                    // decrease
                    Globals.Instance.GameActions.ChangeGold(buffTarget, -currentDropAmount);

                    //spawn one item for each coin in the purse
                    for (int i = 0; i < currentDropAmount; i++)
                    {
                        // Each coin gets a slight leftward velocity and a random vertical
                        // component between -0.1 and 0.1, so the pickups spread out.
                        var vel = new Vector2(-0.2f, Random.Range(-0.1f, 0.1f));
                        // Then spawn item at character location 
                        Globals.Instance.GameActions.SpawnItem("item_coin_pickup", buffTarget.transform.position, vel, "drop");
                    }

                }
            }

            // Refreshed on every call, moving or not, so the next Update measures one frame of
            // movement.
            previousTargetPosition = (Vector2)targetTransform.position;
        }

        private void HandleHitDrop(Entity buffTarget)
        {
            // With the defaults 1 and 3 and the upper bound excluded, a hit drops 1 or 2 coins.
            currentDropAmount = Random.Range(MinOnHitDropAmount, MaxOnHitDropAmount);

            // make sure we don't drop more than the character has
            if (DorvinoGame.CurrentGame.Player.NrOfCoins < currentDropAmount)
                currentDropAmount = DorvinoGame.CurrentGame.Player.NrOfCoins;

            // decrease
            Globals.Instance.GameActions.ChangeGold(buffTarget, -currentDropAmount);

            //spawn one item for each coin in the purse
            for (int i = 0; i < currentDropAmount; i++)
            {
                var vel = new Vector2(-0.2f, Random.Range(-0.1f, 0.1f));
                // Then spawn item at character location 
                var pos = new Vector3(buffTarget.transform.position.x, buffTarget.transform.position.y - 0.5f, 0);
                Globals.Instance.GameActions.SpawnItem("item_coin_pickup", pos , vel, "drop");
            }
        }
    }
}
