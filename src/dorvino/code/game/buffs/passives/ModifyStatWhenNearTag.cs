/*
 * Every CheckClosesnesInterval seconds of game time, searches a circle of ClosenessRange on
 * TargetLayer for an Entity carrying TargetTag. It adds a stat mod keyed by RuntimeUniqueId when
 * one is found and removes it when none is. isDuringEffect makes each transition act once, so
 * repeated checks do not stack the mod. OnRemoved removes the mod by id.
 */
namespace dorvino.code.game.buffs.passives
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.game.behaviours;
    using dorvino.code.game.utils;

    /// <summary>
    /// Modifies a stat while an entity with the given tag is within range
    /// </summary>
    [AddComponentMenu("Dorvino/Buffs/Buff - Modify Stat when near an entity with given tag")]
    class ModifyStatWhenNearTag : BuffEffect
    {
        [Header("Stats")]
        public Stat AppliesTo;
        public float Multiplier = 1f;
        public float Bonus;
        public float ClosenessRange = 5f;
        [Header("Buff Stats")]
        public float CheckClosesnesInterval;

        [Header("Buff Stats")]
        public string TargetTag = "unclean";
        public LayerMask TargetLayer;

        private float timelapse;
        /// <summary>
        /// True while the mod is on the stats; compared on each check so AddStatMod and
        /// RemoveStatMod run only on a change.
        /// </summary>
        bool isDuringEffect;

        CharacterStats stats;
        /// <summary>
        /// Allocated on first use with ten slots, so each search sees at most ten colliders.
        /// </summary>
        Collider2D[] hits;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            // Cached here and used by the Update branch, so Update events must come after OnApply.
            this.stats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch (eventId)
            {
                case BuffEvent.Update:

                    this.timelapse += DorvinoTime.GetElapsedGameTime(buffTarget);
                    // The timer is reset to 0, not reduced. With an interval of 0.5 and frames of
                    // 0.2, the check runs at 0.6 and the next after a further 0.6.
                    if (this.timelapse >= this.CheckClosesnesInterval)
                    {
                        this.timelapse = 0f;

                        if (CheckCollisions(buffTarget))
                        {
                            if (!isDuringEffect)
                            {
                                this.isDuringEffect = true;
                                stats.AddStatMod(this.RuntimeUniqueId, this.AppliesTo, this.Multiplier, this.Bonus);
                            }
                        } else
                        {
                            if (this.isDuringEffect)
                            {
                                this.isDuringEffect = false;
                                stats.RemoveStatMod(this.RuntimeUniqueId);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            buffTarget.GetComponent<CharacterStats>().RemoveStatMod(this.RuntimeUniqueId);
            base.OnRemoved(buffTarget);
        }

        bool CheckCollisions(Entity buffTarget)
        {

            if (hits == null)
            {
                hits = new Collider2D[10];
            }

            int hitCount = Physics2D.OverlapCircleNonAlloc(buffTarget.transform.position, ClosenessRange, hits, TargetLayer);
            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount; i++)
                {
                    var hit = hits[i];
                    if (hit)
                    {
                        Entity colEntityComponent = hit.GetComponent<Entity>();
                        // Any one tagged entity in range is enough; the loop stops at the first
                        // match.
                        if (colEntityComponent != null && colEntityComponent.HasTag(TargetTag))
                        {
                            return true;
                        }
                    }
                }

            }

            return false;
        }
    }
}
