/*
 * A timed buff whose behaviour comes from the BuffEffect components on its own object. BuffHolder
 * calls OnApply to roll Probability and collect the effects, forwards events through OnEvent, and
 * calls OnRemoved before destroying it. Update events count Lifetime down, and any effect's
 * CheckExpired can also end the buff.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    public class Buff : MonoBehaviour {
        [HideInInspector]
        public string Id;
        public TagList Tags;
        public float Lifetime;

        [Range(0f, 1f)]
        public float Probability = 1f;

        public bool SingleInstanceBuff = true;
        public bool ResetOnReapply;
        public EffectType EffectType;
        /// <summary>
        /// Seconds left before expiry. It stays -1 until OnApply or ResetBuff sets it.
        /// </summary>
        private float timeTillDeath = -1;
        private BuffEffect[] effects;
        private bool expired;
        public bool IsAlive => !expired;
        
        /// <summary>
        /// Reapplication path used by BuffHolder for ResetOnReapply buffs. It restarts the timer
        /// and resets every effect without rolling Probability again.
        /// </summary>
        public void ResetBuff() {
            timeTillDeath = Lifetime;
            expired = false;
            if (effects != null && effects.Length > 0) {
                for (int i = 0; i < effects.Length; i++) {
                    effects[i].ResetEffect();
                }
            }
        }

        public void OnEvent(BuffEvent eventId, Entity buffTarget, Entity other = null,
            HitResultsEventArgs hitResults = null) {
            // No effects means OnApply never ran or its roll failed, so events are ignored.
            if (effects == null) {
                return;
            }

            if (eventId == BuffEvent.Update) {
                timeTillDeath -= DorvinoTime.GetElapsedGameTime(buffTarget);
                // A Lifetime of 0 means the buff never times out. It can then end only through an
                // effect's CheckExpired.
                expired = Lifetime != 0 && timeTillDeath < 0;
            }

            for (int i = 0; i < effects.Length; i++) {
                effects[i].OnBuffEvent(eventId, buffTarget, other, hitResults);
                expired |= effects[i].CheckExpired();
            }
        }

        // Called by holder
        public void OnApply(Entity buffTarget) {
            float p = Random.Range(0f, 1f); // Unity's Random.Range is INCLUSIVE on the top!

            // A failed roll marks the buff expired without collecting effects. For example, with
            // Probability 0.25 and a roll of 0.6, the holder's next update finds IsAlive false and
            // removes it.
            if (p >= Probability) {
                expired = true;
                return;
            }

            // Effects are gathered again on every apply, and each receives Lifetime as its
            // duration.
            effects = gameObject.GetComponents<BuffEffect>();
            for (int i = 0; i < effects.Length; i++) {
                effects[i].OnApply(buffTarget, Lifetime);
            }

            timeTillDeath = Lifetime;
            expired = false;
        }

        // Called by holder
        public void OnRemoved(Entity buffTarget) {
            if (effects == null) {
                return;
            }

            for (int i = 0; i < effects.Length; i++) {
                effects[i].OnRemoved(buffTarget);
            }
        }
    }
}
