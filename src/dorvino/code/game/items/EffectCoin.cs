/*
 * On pickup, sends the item's MonetaryValue as a coin change to the collecting entity and spawns
 * the pickup effect. It also posts a global CoinsPickedUP event with the same amount.
 */
using UnityEngine;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.items
{
    class EffectCoin : ItemEffect
    {
        public GameObject PickupVFX;

        public override void OnPickUp(Entity targetEntity)
        {
            Item item = gameObject.GetComponent<Item>();
            int coinsDelta = item.MonetaryValue;
            // This event goes only to the collector's own entity; the CoinsPickedUP event below
            // goes to global listeners.
            targetEntity.PostSelfEvent(DorvinoEvents.CoinsChanged, new CoinsChangedEventArgs { CoinsDelta = coinsDelta });
            GameObjectExtensions.SpawnAsVFX(PickupVFX, targetEntity.transform);
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.CoinsPickedUP, new CoinsPickedUPEventArgs { CoinsPickedUp = coinsDelta });
        }
    }
}
