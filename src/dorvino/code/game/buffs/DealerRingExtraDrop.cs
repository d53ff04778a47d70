/*
 * Drops extra coins when an entity dies while afraid, scaled by the player's "aggressive"
 * reputation and capped per combat. Each Update event drains the EntityKilled and
 * CombatEncounterStarted queues. A combat start resets the running total, and each qualifying kill
 * spawns coin pickups at the body's position.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    class DealerRingExtraDrop : BuffEffect {

        /// <summary>
        /// Coins dropped in the current combat encounter. Reset to 0 whenever a
        /// CombatEncounterStarted event is processed.
        /// </summary>
        int currentGoldDroped;
        public int ExtraKopekForAggressivePoint = 1;
        public int MaxDropAmount = 5;
        public int MaxDropAmountPerCombat = 50;
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            base.OnBuffEvent(eventId, buffTarget, other);

            if (eventId == BuffEvent.Update) {
                // Both queues use the same key. Events are handled when this buff receives an
                // Update event.
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, "DealerRingExtraDrop", OnEntityKilled);
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CombatEncounterStarted, "DealerRingExtraDrop", OnCombatEncounterStarted);
            }
        }
        void OnCombatEncounterStarted(DorvinoEventArgs eventArgs) {
            currentGoldDroped = 0;
        }
        private void OnEntityKilled(DorvinoEventArgs eventArgs) {
            var entityKilled = eventArgs as EntityKilledEventArgs;
            // A kill counts only if the entity's state before death included Afraid and the combat
            // total is still under MaxDropAmountPerCombat. The cap is checked before adding, so
            // the total can pass it: at 48 with a cap of 50, a drop of 5 brings it to 53.
            if(entityKilled.Entity != null && HasState(entityKilled.StateBeforeDeath, LifecycleState.Afraid) && currentGoldDroped < MaxDropAmountPerCombat) {

                var state = entityKilled.Entity.GetComponent<CharacterState>();
                var personality = DorvinoGame.CurrentGame.Player.Reputation.GetReputationData("aggressive");
                // Aggressive points × ExtraKopekForAggressivePoint, clamped to between 1 and
                // MaxDropAmount. With the defaults, 3 points give 3 coins, 0 or fewer give 1, and
                // 12 give 5.
                int goldToDrop = personality.Value * ExtraKopekForAggressivePoint;
                goldToDrop = Mathf.Clamp(goldToDrop, 1, MaxDropAmount);
                currentGoldDroped += goldToDrop;
                for(int i = 0; i < goldToDrop; i++) {
                    Globals.Instance.GameActions.SpawnItem("item_coin_pickup", entityKilled.Entity.transform.position, "drop");
                }
            }
        }

        /// <summary>
        /// True when every bit of stateToCheck is set in states. For example, Afraid combined with
        /// other flags still matches Afraid.
        /// </summary>
        public bool HasState(LifecycleState states, LifecycleState stateToCheck) {
            return (states & stateToCheck) == stateToCheck;
        }
    }
}
