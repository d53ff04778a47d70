/*
 * Reveals HiddenTreasure when its entity receives ItemPickedUp, spawning it once at the position
 * of the picked-up item.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.gameplay;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class ConcealingBlockBehaviour : DorvinoBehaviour
    {
        public GameObject HiddenTreasure;
        /// <summary>
        /// Set after the first reveal and never cleared, so later pickups spawn nothing.
        /// </summary>
        private bool ItemAlreadySpawned;

        /**
         * Check the object is pickedup
         */
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.ItemPickedUp)
            {
                OnPickUPHandler(eventArgs);
            }
        }

        private void OnPickUPHandler(DorvinoEventArgs eventArgs)
        {
            // The payload is expected to be ItemPickedUpEventArgs, since its PickedItemPosition is
            // read.
            var Args = eventArgs as ItemPickedUpEventArgs;
            // Reveal the hidden item
            if (HiddenTreasure != null && !ItemAlreadySpawned)
            {
                // The position is set on the spawned object after Spawn.
                var spawnedTreasure = HiddenTreasure.Spawn();
                spawnedTreasure.transform.position = Args.PickedItemPosition;

                ItemAlreadySpawned = true;
            }
        }
    }
}
