/*
 * On each WasHit event, rolls ChanceToKill as a 0–100 percentage. If the roll succeeds and the
 * attacker has CharacterStats, it spawns the LighningStrike prefab at the attacker's position. The
 * base handler runs first for every event.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs.passives {
    [AddComponentMenu("Dorvino/Buffs/Buff - Lightning Strike")]
    class ChanceOfLightningStrike : BuffEffect {
        public GameObject LighningStrike;

        [Range(0f, 100f)]
        public float ChanceToKill = 1;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            base.OnBuffEvent(eventId, buffTarget, other);

            if (eventId == BuffEvent.WasHit) {
                // With the default value of 1, about one hit in a hundred spawns a strike.
                if (!MathHelpers.Chance100(ChanceToKill)) { return; }

                var otherPlayer = other.GetComponent<CharacterStats>();
                if (otherPlayer) {
                    LighningStrike.Spawn(otherPlayer.transform.position);
                }

            }
        }
    }
}
