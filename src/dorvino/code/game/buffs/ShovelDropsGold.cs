/*
 * When a chosen animation on the holder raises a chosen animation event, this rolls once against
 * DropChance. On success it spawns DropCount coin pickups at the holder's position, each using the
 * "drop" spawn animation. The holder's events reach this effect through a handler that is
 * registered in OnApply and removed in OnRemoved.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    internal class ShovelDropsGold : BuffEffect
    {
        /// <summary>
        /// A percentage from 0 to 100, passed to Chance100.
        /// </summary>
        [Range(0, 100)]
        public float DropChance = 10.0f;
        public int DropCount = 1;
        public string TargetAnimation;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string TargetEvent;

        public string GoldItemPickUp = "item_coin_pickup";

        /// <summary>
        /// Kept from OnApply because the event handler receives no entity, yet it needs the
        /// holder's position.
        /// </summary>
        Entity buffTarget;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;
            buffTarget.RegisterForEvents(OnEntityEvents);
        }


        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);

            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }


        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var data = eventArgs as AnimationEventArgs;
                // Both the animation name and the event name must match.
                if (data.AnimationName == TargetAnimation && data.AnimationEvent == TargetEvent)
                {

                    // One roll per matching event decides whether all DropCount coins are spawned
                    // or none. A DropCount of 0 or less spawns nothing.
                    if (MathHelpers.Chance100(DropChance))
                    {
                        for (int i = 0; i < DropCount; i++)
                        {
                            Globals.Instance.GameActions.SpawnItem(GoldItemPickUp, buffTarget.transform.position, "drop");
                        }
                    }
                }
            }
        }
    }
}
