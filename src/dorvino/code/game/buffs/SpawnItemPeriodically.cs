/*
 * On each Update, this adds the holder's elapsed game time to a timer. Every DropIntervalInSec
 * seconds it spawns one random id from ItemIds at the holder with the "fall_from_sky" animation.
 * After NoOfItems spawns the buff removes itself through GameActions.RemoveBuff. A NoOfItems of 0
 * means there is no limit.
 */
using UnityEngine;
using System.Collections.Generic;
using dorvino.code.engine;

using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Spawn Prefabs Periodically")]
    internal class SpawnItemPeriodically : BuffEffect
    {
        public float DropIntervalInSec = 2;
        public int NoOfItems;
        public List<string> ItemIds;
        float timelapse;
        int spawnedItemsCount = 0;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if(eventId == BuffEvent.Update)
            {
                // With NoOfItems 0 the first condition is skipped, and spawning goes on until the
                // buff is removed some other way.
                if (spawnedItemsCount < NoOfItems || NoOfItems == 0)
                {
                    timelapse += DorvinoTime.GetElapsedGameTime(buffTarget);
                    if (timelapse >= DropIntervalInSec)
                    {
                        // Resetting to 0 drops any overshoot. With a 2 s interval, a frame that
                        // brings the timer to 2.05 loses the 0.05 s.
                        timelapse = 0;
                        var spawnDirection = Random.insideUnitCircle.normalized;
                        // ItemIds must be non-empty, and each id is equally likely.
                        var randomIndex = Random.Range(0, ItemIds.Count);
                        var itemid = ItemIds[randomIndex];
                        Globals.Instance.GameActions.SpawnItem(itemid, buffTarget.transform.position, Vector2.zero, "fall_from_sky");

                        spawnedItemsCount++;
                    }

                    if (NoOfItems != 0)
                    {
                        // Checked in the same Update as the spawn, so the buff is removed on the
                        // frame its last item drops.
                        if (spawnedItemsCount == NoOfItems)
                        {
                            // Uses the Buff component on this GameObject for the id to remove.
                            var buff = GetComponent<dorvino.code.game.buffs.Buff>();

                            Globals.Instance.GameActions.RemoveBuff(buffTarget, buff.Id);
                        }
                    }
                }
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
