/*
 * On pickup, posts a health regeneration of HealthRegenerated with a Duration of 1 to the
 * collector and spawns the pickup effect at it.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.items
{
    class EffectHP : ItemEffect
    {
        public GameObject PickupVFX;

        /// <summary>
        /// Amount placed in the regeneration event; the default is 0.5.
        /// </summary>
        public float HealthRegenerated = .5f;

        public override void OnPickUp(Entity targetEntity)
        {
            targetEntity.PostSelfEvent(DorvinoEvents.EntityHealthRegeneration, new HealthRegenerationEventArgs { HealthRegenerated = HealthRegenerated, Duration = 1f });
            GameObjectExtensions.SpawnAsVFX(PickupVFX, targetEntity.transform);
        }
    }
}
