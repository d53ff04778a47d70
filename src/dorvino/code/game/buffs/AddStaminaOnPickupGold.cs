/*
 * Restores stamina to the target whenever coins are picked up, by the number of coins collected.
 * On apply it records the player's coin count and caches the target's CharacterStats. On every
 * Update buff event it has the global event system process persistent CoinsPickedUP events under
 * the key uniqueName, with CoinsPickedUp as the handler.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Gold To HP when pick Up")]
    class AddStaminaOnPickupGold : BuffEffect
    {
        float lastCoinNo;
        CharacterStats stats;

        string uniqueName = "AddStaminaOnPickupGold";

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            lastCoinNo = DorvinoGame.CurrentGame.Player.NrOfCoins;
            stats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.Update)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CoinsPickedUP, uniqueName, CoinsPickedUp);             
            }
        }

        void CoinsPickedUp(DorvinoEventArgs eventArgs)
        {
            var coinsPicked = eventArgs as CoinsPickedUPEventArgs;
            // The amount recovered equals the picked-up count, so picking up 5 coins recovers 5
            // stamina.
            stats.RecoverStamina(coinsPicked.CoinsPickedUp);
        }
    }
}
