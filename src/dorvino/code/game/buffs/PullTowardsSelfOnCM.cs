/*
 * While the buff target is performing the combat move named TargetCombatMove, nearby entities on
 * AttractionLayer are dragged toward it every Update. OnApply caches the target's CombatMoves,
 * transform and stats. On each Update, PullCLoseEnemies finds colliders within Radius and, for
 * each one no heavier than the target, moves its transform directly. The step size comes from
 * AttractionForceCurve, AttractionScale and the elapsed game time.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;
using UnityEngine.Events;
using static dorvino.code.game.Strings;
using Rewired;

namespace dorvino.code.game.buffs
{
    class PullTowardsSelfOnCM : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;

        public LayerMask AttractionLayer;

        private string uniqueName = "FoolishSickleBehavior";

        public float Radius = 3f;

        public float AttractionScale = 1f;

        public AnimationCurve AttractionForceCurve;

        private CombatMoves cm;
        private Transform ZaldezoTransform;
        private Collider2D[] hits;
        private CharacterStats playerStats;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            cm = buffTarget.GetComponent<CombatMoves>();
            ZaldezoTransform = buffTarget.transform;
            playerStats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            // Unlike the sibling buffs, this one forwards hitResults to the base and calls it
            // before its own handling.
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);

            switch (eventId)
            {
                case BuffEvent.Update:
                    {
                        // Runs each Update only while the active move's settings name matches.
                        // Other moves, or no active move, leave enemies alone.
                        if (cm && cm.ActiveCombatMove && cm.ActiveCombatMove.Settings.Name == TargetCombatMove)
                        {
                            PullCLoseEnemies();
                        }
                        break;
                    }
            }
        }

        void PullCLoseEnemies()
        {
            if (hits == null)
            {
                // The buffer is allocated once and reused. OverlapCircleNonAlloc fills at most its
                // 10 slots, so colliders beyond the first ten found are ignored that frame.
                hits = new Collider2D[10];
            }

            int noHits = Physics2D.OverlapCircleNonAlloc(ZaldezoTransform.position, Radius, hits, AttractionLayer);

            DorvinoDebug.DrawCircle(ZaldezoTransform.position, Radius, Color.red);

            if (noHits > 0)
            {
                for (int i = 0; i < noHits; i++)
                {
                    var hit = hits[i];
                    if (hit)
                    {
                        Entity e = hit.GetComponent<Entity>();
                        CharacterStats cs = hit.GetComponent<CharacterStats>();
                        // Can only pull enemies that are not heavier than Zaldezo.
                        if (e && cs && playerStats && playerStats[Stat.Weight] >= cs[Stat.Weight] )
                        {
                            float distance = Vector2.Distance(ZaldezoTransform.position, e.transform.position);
                            // The overlap matches colliders whose shape touches the circle, but
                            // the distance here is measured between transform positions. This
                            // check drops entities whose centre lies outside Radius, which also
                            // keeps the curve input from going below 0.
                            if (distance <= Radius)
                            {
                                // The curve input is 0 at the edge of the circle and 1 at the
                                // centre. For example, with Radius 3 and distance 1 the curve is
                                // sampled at 0.667. If it returns 0.5 and AttractionScale is 2,
                                // the pull speed is 1 unit per second.
                                float currMagnitude = AttractionForceCurve.Evaluate((Radius - distance) / Radius) * AttractionScale;
                                Vector2 forceToApply = (ZaldezoTransform.transform.position - e.transform.position).normalized * (currMagnitude);

                                // The position is written directly, so the pull bypasses the
                                // pushback event and any physics. The per-frame step is the speed
                                // times the elapsed game time.
                                e.transform.position += (Vector3)(forceToApply * DorvinoTime.GetElapsedGameTime(buffTargetEntity));
                            }
                        }
                    }
                }
            }
        }
    }
}
