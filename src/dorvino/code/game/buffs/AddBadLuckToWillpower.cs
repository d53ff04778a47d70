/*
 * A buff effect that restores WillpowerRecoveredOnBadLuckIncreased willpower (5 by default) to the
 * target each time its bad luck goes up, using the CharacterStats component cached in OnApply.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;

namespace dorvino.code.game.buffs {
    class AddBadLuckToWillpower : BuffEffect {
        public float WillpowerRecoveredOnBadLuckIncreased = 5f;

        private CharacterStats stats;

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);
            stats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null,
            HitResultsEventArgs hitResult = null) {
            // BuffHolder raises BadLuckIncreased only when the reported change is positive.
            if (eventId == BuffEvent.BadLuckIncreased) {
                stats.RecoverWillpower(WillpowerRecoveredOnBadLuckIncreased);
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
