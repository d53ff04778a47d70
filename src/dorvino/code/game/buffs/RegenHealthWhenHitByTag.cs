/*
 * When an attacker carrying every tag in FilterTagList hits the target, restores a share of the
 * damage taken as willpower.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs {
    class RegenHealthWhenHitByTag : BuffEffect {

        [Range(0, 1)]
        public float PercentOfDamageToRestore;
        public TagList FilterTagList;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {

            if(eventId == BuffEvent.WasHit && other != null && other.HasAllTags(FilterTagList) && hitResults != null) {
                CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
                // A target already at zero willpower gets nothing back. Example:
                // PercentOfDamageToRestore 0.25 and DamageTaken 40 restore 10.
                if (stats.CurrentWillpower > 0) {
                    float amountToRestore = PercentOfDamageToRestore * hitResults.DamageTaken;
                    stats.RecoverWillpower(amountToRestore);
                }
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
