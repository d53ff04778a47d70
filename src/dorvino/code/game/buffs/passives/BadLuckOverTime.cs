/*
 * Increases the target's bad luck at a fixed interval of game time. On apply the timer is reset
 * and the target's CharacterStats component is cached. Each Update buff event adds the target's
 * elapsed game time to the timer and, once the timer reaches Interval, applies BadLuck once.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs.passives
{
    class BadLuckOverTime : BuffEffect
    {
        [Header("Bad Luck applied at each tick")]
        public float BadLuck = 2;
        
        [Header("Frequency on applying damage")]
        public float Interval = 0.5f;
        private float elapsedTime = 0;
        private CharacterStats buffTargetStats;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other);
            if (eventId == BuffEvent.Update)
            {
                elapsedTime += DorvinoTime.GetElapsedGameTime(buffTarget);
                if (elapsedTime >= Interval)
                {
                    buffTargetStats.IncreaseBadLuck(BadLuck, "Undefined");
                    // The modulo keeps the overshoot: with Interval 0.5 and elapsedTime 0.7, the
                    // next tick starts at 0.2. An update longer than two intervals still applies
                    // bad luck only once.
                    elapsedTime %= Interval;
                }
            }
        }

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            elapsedTime = 0;
            buffTargetStats = buffTarget.GetComponent<CharacterStats>();
        }
    }
}
