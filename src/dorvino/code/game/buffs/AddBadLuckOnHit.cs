/*
 * A buff effect that, on every hit its target lands, raises the target's bad luck by
 * IncreaseInBadLuck (3 by default) through the CharacterStats component cached in OnApply.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;

namespace dorvino.code.game.buffs {
    class AddBadLuckOnHit : BuffEffect {
        public float IncreaseInBadLuck = 3f;
        private CharacterStats stats;

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);
            // stats stays null until OnApply has run on a target that has CharacterStats.
            stats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null,
            HitResultsEventArgs hitResults = null) {
            if (eventId == BuffEvent.HasHitOther) {
                stats.IncreaseBadLuck(IncreaseInBadLuck);
            }
        }
    }
}
