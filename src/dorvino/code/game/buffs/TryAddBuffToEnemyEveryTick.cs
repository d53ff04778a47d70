/*
 * Periodically spreads a buff. Every TickRate seconds of the target's game time, it finds
 * colliders on CollisionLayer within EffectRadius of the target. Each one with a BuffHolder then
 * has a BuffProbability chance of receiving BuffToApply, optionally only if its entity carries
 * TagToCheck.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class TryAddBuffToEnemyEveryTick : BuffEffect
    {
        public LayerMask CollisionLayer;
        public float EffectRadius = 10;
        public Buff BuffToApply;
        [Range(0f, 1f)]
        public float BuffProbability = 1;
        public float TickRate = 3;
        /// <summary>
        /// With CheckTag off, TagToCheck is ignored and every holder in range is a candidate.
        /// </summary>
        public bool CheckTag;
        public string TagToCheck;

        /// <summary>
        /// Game time accumulated since the last tick.
        /// </summary>
        float timelapse;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
            switch(eventId)
            {
                case BuffEvent.Update:
                    timelapse += buffTarget.GetElapsedGameTime();
                    if (timelapse >= TickRate)
                    {
                        // Reset to zero rather than reduced by TickRate, so time past the
                        // threshold is dropped. For example, TickRate 3 reached at 3.2 starts the
                        // next count from 0.
                        timelapse = 0;
                        Collider2D[] hits = Physics2D.OverlapCircleAll(buffTarget.transform.position, EffectRadius, CollisionLayer);
                        if (hits.Length > 0)
                        {
                            foreach (var hit in hits)
                            {
                                var entity = hit.GetComponent<Entity>();
                                if (CheckTag && !entity.HasTag(TagToCheck))
                                {
                                    continue;
                                }

                                BuffHolder holder = hit.GetComponent<BuffHolder>();
                                if (holder)
                                {
                                    // Strict less-than, so BuffProbability 0 never applies the
                                    // buff; each collider rolls separately.
                                    if (UnityEngine.Random.Range(0f, 1f) < BuffProbability)
                                    {
                                        holder.AddBuff(BuffToApply);
                                    }
                                }
                            }
                        }
                    }

                    break;
            }
        }
    }
}
