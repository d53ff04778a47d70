/*
 * On pickup, reports the item's MonetaryValue as a body-parts change on the collecting entity and
 * spawns the pickup effect at it.
 */
using UnityEngine;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.items
{
    class EffectBodyPart : ItemEffect
    {
        public GameObject PickupVFX;

        public override void OnPickUp(Entity targetEntity)
        {
            // Requires an Item component on the same object as this effect.
            Item item = gameObject.GetComponent<Item>();
            int BodyPartsDelta = item.MonetaryValue;
            targetEntity.PostSelfEvent(DorvinoEvents.BodyPartsChanged, new BodyPartsChangedEventArgs { BodyPartsDelta = BodyPartsDelta });
            GameObjectExtensions.SpawnAsVFX(PickupVFX, targetEntity.transform);
        }
    }
}
