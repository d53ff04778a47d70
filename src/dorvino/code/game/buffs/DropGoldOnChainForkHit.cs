/*
 * Spawns gold when the holder's hook hits an enemy. It subscribes to the holder entity's own event
 * stream on apply and unsubscribes on removal, so the handler stops firing once the buff is gone;
 * each HookHit rolls GoldDropChance and, on success, spawns a gold pickup at the hooked target.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class DropGoldOnChainForkHit : BuffEffect
    {
        [Range(0f, 1f)]
        public float GoldDropChance = 0.3f;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.RegisterForEvents(OnEntityEvents);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.HookHit)
            {
                // The chance is rolled before the target check, so a hit on a non-enemy or null
                // target simply drops nothing.
                if (MathHelpers.Chance01(GoldDropChance))
                {
                    HookHitEventArgs hookHitEventArgs = eventArgs as HookHitEventArgs;

                    if (hookHitEventArgs.Target != null && hookHitEventArgs.Target.HasTag("enemy"))
                    {
                        Globals.Instance.GameActions.SpawnItem(Strings.PickUps.GoldPickUp, hookHitEventArgs.Target.transform.position, "drop");
                    }
                }
            }
        }
    }
}
