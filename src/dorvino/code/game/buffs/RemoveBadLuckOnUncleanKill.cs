/*
 * Removes a fixed amount of bad luck whenever the target kills an entity tagged unclean, using
 * CharacterStats cached in OnApply.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Bad Luck removed when killing unclean")]
    class RemoveBadLuckOnUncleanKill : BuffEffect {

        public float BadLuckAmount = 50;

        CharacterStats stats;
        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);
            stats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            // Here other is the victim. A kill with no other entity, or a victim without the
            // unclean tag, changes nothing.
            if(eventId == BuffEvent.HasKilledOther && other != null && other.HasTag("unclean")) {
                stats.DecreaseBadLuck(BadLuckAmount);
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
