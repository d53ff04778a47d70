/*
 * Restores a share of maximum willpower each time a combat encounter is cleared. Rather than
 * subscribing, it polls the global event system on every Update for persistent
 * CombatEncounterCleared events. It passes uniqueName as its key and HandleCombatEncounterCleared
 * as the callback.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Buff on Event")]
    class RegenerationOnCombatEncounterEnd : BuffEffect {
        CharacterStats stats;

        [Range(0,1)]
        public float PercentageOfRegeneration = .30f;

        string uniqueName = "RegenerationOnCombatEncounterEnd";

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);

            stats = buffTarget.GetComponent<CharacterStats>();
        }
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            base.OnBuffEvent(eventId, buffTarget, other);

            if(eventId == BuffEvent.Update) {
                Globals.Instance.Events.ProcessPersistentEvents(
                    DorvinoEvents.CombatEncounterCleared, 
                    uniqueName, 
                    HandleCombatEncounterCleared);
            }
        }

        void HandleCombatEncounterCleared(DorvinoEventArgs eventArgs) {
            // Skipped when OnApply has not cached stats yet or when the target is dead.
            if(stats == null || stats.Entity.IsDead) {
                return;
            }

            // Example: MaxWillpower 100 with PercentageOfRegeneration 0.30 restores 30. A zero or
            // negative product is ignored.
            float healAmount = stats[Stat.MaxWillpower] * PercentageOfRegeneration;
            if(healAmount > 0) {
                stats.RecoverWillpower(healAmount);
            }
        }
    }
}
