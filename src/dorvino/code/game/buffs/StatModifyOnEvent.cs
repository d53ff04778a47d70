/*
 * Adds a timed stat modifier each time the configured BuffEvent fires. Update then counts Duration
 * down using the target's elapsed game time and removes the modifier when it reaches zero.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.gameplay;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Modify Stat on event")]
    class StatModifyOnEvent : BuffEffect
    {
        public Stat AppliesTo;
        public float Multiplier = 1;
        public float Bonus = 0;
        public float Duration;
        public BuffEvent BuffEvent;
        public bool CheckForEnemyTag;

        /// <summary>
        /// Remaining seconds of the current effect; only meaningful while isDuringEffect is set.
        /// </summary>
        float timelapse;
        bool isDuringEffect;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other);
            if (eventId == BuffEvent)
            {
                // With CheckForEnemyTag set, the event is ignored unless the other entity exists
                // and carries the enemy tag. Without it, every occurrence counts.
                if ((CheckForEnemyTag && (other == null) || (CheckForEnemyTag && other != null && !other.HasTag("enemy"))))
                {
                    return;
                }


                // A new trigger during an active effect restarts the countdown at the full
                // Duration rather than adding to it.
                timelapse = Duration;
                isDuringEffect = true;
                CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
                if (stats)
                {
                    stats.AddStatMod(RuntimeUniqueId, AppliesTo, Multiplier, Bonus);
                }
                
            }

            if (eventId == BuffEvent.Update)
            {
                if (isDuringEffect)
                {
                    timelapse -= buffTarget.GetElapsedGameTime();

                    if (timelapse <= 0)
                    {
                        isDuringEffect = false;
                        CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
                        stats.RemoveStatMod(RuntimeUniqueId);
                    }
                }
            }  
        }

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            // Removes this buff's modifier whether or not a timed effect is still running.
            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
            stats.RemoveStatMod(RuntimeUniqueId);
            base.OnRemoved(buffTarget);
        }
    }
}
