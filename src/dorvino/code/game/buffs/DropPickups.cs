/*
 * Scatters a burst of pickups around the buffed entity when applied, using a coroutine on this
 * component that spawns Amount items one by one, each a random choice from PickUpId, falling from
 * the sky at a random point within DropRadius.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.buffs
{
    internal class DropPickups : BuffEffect
    {

        [DorvinoProperty("dorvino.code.game.Strings+PickUps.Values")]
        public List<string> PickUpId;
        public int Amount = 1;
        public float TimeBetweenDrops = 0.25f;
        public float DropRadius = 3f;

        string uniqueName = "DropPickups";

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            StartCoroutine(DropNear(buffTarget));
        }

        IEnumerator DropNear(Entity target)
        {
            for (int i = 0; i < Amount; i++)
            {
                Vector2 offset = UnityEngine.Random.insideUnitCircle * DropRadius;
                // The wait is TimeBetweenDrops times the entity's time scale, e.g. 0.25 × 2 = 0.5
                // seconds; the position is read after the wait, so each drop lands around where
                // the entity is at that moment.
                yield return new WaitForSeconds(TimeBetweenDrops * DorvinoTime.GetEntityGameTimeScale(target));
                var itemID = PickUpId.RandomElement();

                Globals.Instance.GameActions.SpawnItem(itemID, (new Vector2(target.transform.position.x + offset.x,
                target.transform.position.y + offset.y)), "fall_from_sky");
            }
        }
    }
}
