/*
 * Spawns a gold pickup at the holder every Period of its elapsed game time, counted on Update
 * events, launched with a small leftward velocity and a random vertical jitter.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class DropGoldPeriodically : BuffEffect
    {
        private float timelapse;

        public string GoldItemPickUp = "item_coin_pickup";
        public float Period = 2f;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.Update)
            {
                timelapse += DorvinoTime.GetElapsedGameTime(buffTarget);

                if (timelapse >= Period)
                {
                    // Resetting to zero instead of subtracting Period discards any overshoot, so
                    // at most one coin spawns per Update.
                    timelapse = 0f;
                    Vector2 dropVelocity = new Vector2(-0.2f, UnityEngine.Random.Range(-0.1f, 0.1f));
                    Globals.Instance.GameActions.SpawnItem(GoldItemPickUp, buffTarget.transform.position, dropVelocity, "drop");
                }
            }
        }
    }
}
