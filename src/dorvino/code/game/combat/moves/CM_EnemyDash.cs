/*
 * Drives an enemy dash in three phases. AnimationStart plays first. Its Complete event switches to
 * the looping AnimationLoop and turns on per-frame collision checks. The dash ends when
 * DashDuration runs out or when CheckCollisions hits something. Anything overlapping the dasher as
 * the loop begins is recorded, so the dash doesn't stop on geometry it starts inside. Every ending
 * goes through EndDash, which turns the checks off, applies any self-damage and, if the dasher
 * survives, hands over to a "Staggered" move with the chosen end animation; separately, OnUpdate
 * drops Puddle prefabs along the path.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_EnemyDash : CombatMoveScript
    {
        /// <summary>
        /// Radius of the overlap circle, used both for the ignore scan at loop start and for each
        /// frame's collision check.
        /// </summary>
        public float EnvironemntCollisionRadius = 0.3f;

        public LayerMask CollisionLayers;
        public bool CrashIntoEnvironment;

        public float DashDamageMultiplier = 1;
        public float SelfDamageMultiplier = 1;

        public float ShieldBlockPushbackDistance = 1;

        public float DashDuration = 5f;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+Animations.Values")]
        public string AnimationStart;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+Animations.Values")]
        public string AnimationLoop;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+Animations.Values")]
        public string AnimationEnd;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+Animations.Values")]
        public string AnimationInterrupt;

        [Header("Dash trail")]
        public GameObject Puddle;
        public float TimeBetweenPuddles = 2;
        public float PuddlesDistance = 2;

        /// <summary>
        /// Shared buffer for OverlapCircleNonAlloc; with 10 slots, at most 10 colliders are seen
        /// per scan and any extra overlaps are dropped.
        /// </summary>
        private Collider2D[] hits;
        /// <summary>
        /// Entities already damaged in this dash, so a target that stays inside the circle over
        /// several frames is hurt once.
        /// </summary>
        private List<Entity> hitEntities;
        /// <summary>
        /// Entities on the EnvironmentBox or Default layers that overlap when the loop starts;
        /// CheckCollisions passes over them instead of ending the dash.
        /// </summary>
        private List<Entity> ignoredEntities;
        /// <summary>
        /// True only between the start animation completing and EndDash; it gates both collision
        /// checks and the timeout.
        /// </summary>
        private bool checkCollisions;
        /// <summary>
        /// Game time since OnCombatMoveStart, so DashDuration also counts the start animation.
        /// </summary>
        private float timelapse;
        private float puddleTimelapse;
        private CharacterStats stats;
        /// <summary>
        /// Reference point for puddle spacing: the start position at first, then the spot of the
        /// last spawned puddle.
        /// </summary>
        private Vector2 initialPos;

        /// <summary>
        /// Resets the dash timer and caches the dasher's CharacterStats, whose Damage stat scales
        /// both the hits and the self-damage.
        /// </summary>
        public override void OnCombatMoveStart()
        {
            initialPos = sourceEntity.transform.position;
            stats = sourceEntity.GetComponent<CharacterStats>();
            timelapse = 0;
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            // Only the Complete event of the start animation moves into the dash loop; other
            // animations and events are ignored here.
            if (animationName == AnimationStart && eventName == "Complete")
            {
                ChangeEntityAnimation(AnimationLoop, true);
                checkCollisions = true;

                // Fresh lists on each dash, so hits and ignored entities from an earlier run of
                // this move don't carry over.
                hitEntities = new List<Entity>();
                ignoredEntities = new List<Entity>();

                if (hits == null)
                    this.hits = new Collider2D[10];

                // One scan at loop start: anything already overlapping on the EnvironmentBox or
                // Default layer is remembered, so the first CheckCollisions doesn't end the dash
                // on it.
                var nrHits = Physics2D.OverlapCircleNonAlloc(sourceEntity.transform.position, EnvironemntCollisionRadius, hits, CollisionLayers);
                if (nrHits > 0)
                {
                    for (var i = 0; i < nrHits; i++)
                    {
                        var collider = hits[i];
                        if (collider == null || collider.gameObject == null)
                            continue;

                        var layerName = LayerMask.LayerToName(collider.gameObject.layer);
                        switch (layerName)
                        {
                            case "EnvironmentBox":
                            case "Default":
                                {
                                    var hitEntity = collider.GetComponent<Entity>();
                                    ignoredEntities.Add(hitEntity);
                                    break;
                                }
                        }
                    }
                }
            }
        }


        public override void OnUpdate()
        {
            base.OnUpdate();

            // Accumulates even before the loop starts; the timeout below still waits for
            // checkCollisions.
            timelapse += DorvinoTime.GetElapsedGameTime(sourceEntity);

            // Collisions are tested before the timeout, so if a hit ends the dash this frame,
            // checkCollisions is already false and EndDash isn't called a second time.
            if (checkCollisions)
                CheckCollisions();

            // A timed-out dash takes no self-damage and uses the normal end animation; e.g.
            // DashDuration 5 with a 0.8 s start animation leaves about 4.2 s of looping.
            if (timelapse >= DashDuration && checkCollisions)
                EndDash(0f, AnimationEnd);
                
            if (Puddle)
            {
                // A puddle drops when the dasher is more than PuddlesDistance from the reference
                // point (e.g. 2.1 units away with PuddlesDistance 2) or when puddleTimelapse
                // passes TimeBetweenPuddles; this check runs on every update of the move, start
                // and end animations included.
                if (Vector2.Distance(initialPos, sourceEntity.transform.position) > PuddlesDistance || puddleTimelapse > TimeBetweenPuddles)
                {
                    Puddle.Spawn(sourceEntity.transform.position);
                    initialPos = sourceEntity.transform.position;
                    puddleTimelapse = 0;
                }
            }
        }

        /// <summary>
        /// Shared exit for all dash endings: damage goes to the dasher itself through
        /// DealPureDamage and is zero for a plain stop. The dead check comes afterwards, so a dash
        /// that kills its own user doesn't start the Staggered move.
        /// </summary>
        private void EndDash(float damage, string endAnimation)
        {
            checkCollisions = false;
            CombatRules.DealPureDamage(sourceEntity, damage, default, default, false, false, false, nameof(CM_EnemyDash));

            var isDead = sourceEntity.GetComponent<CharacterState>().HasActiveState(LifecycleState.Dead);

            if (!isDead)
            {
                var combatMoves = sourceEntity.GetComponent<CombatMoves>();
                // Chains into the "Staggered" combat move playing endAnimation, passing a
                // single-bit mask for the Player layer.
                combatMoves.ExecuteCombatMove("Staggered", endAnimation, 1 << LayerMask.NameToLayer("Player"), null, true, false);
            }
        }

        /// <summary>
        /// Scans the circle around the dasher and reacts to each collider by layer. Player,
        /// Hitable_Environment and Enemy take dash damage, or stop the dash if shielded.
        /// EnvironmentBox stops it with or without self-damage, and any other layer interrupts it.
        /// Colliders without an Entity are skipped.
        /// </summary>
        private void CheckCollisions()
        {
            var pos = sourceEntity.transform.position;
            DorvinoDebug.DrawCircle(pos, EnvironemntCollisionRadius, Color.red);

            if (hits == null)
                this.hits = new Collider2D[10];

            var nrHits = Physics2D.OverlapCircleNonAlloc(sourceEntity.transform.position, EnvironemntCollisionRadius, hits, CollisionLayers);
            if (nrHits > 0)
            {
                for (var i = 0; i < nrHits; i++)
                {
                    var collider = hits[i];
                    // Once an earlier collider in this same scan has ended the dash, the remaining
                    // ones are not processed.
                    if (!checkCollisions)
                        return;
                    if (collider == null || collider.gameObject == null)
                        continue;
                    var hitEntity = collider.GetComponent<Entity>();
                    if (hitEntity == null)
                        continue;

                    var layerName = LayerMask.LayerToName(collider.gameObject.layer);
                    switch (layerName)
                    {
                        case "Player":
                        case "Hitable_Environment":
                        case "Enemy":
                            {
                                // Exception for when I'm the one doing the dash
                                if (hitEntity == sourceEntity)
                                    continue;
                                // A shield tag (set by CM_ZaldezoBlock during its parry window) stops
                                // the dash, hurts the dasher, and pushes the shield holder back.
                                if (hitEntity.HasTag("shield"))
                                {
                                    // On a shield hit the dasher takes SelfDamageMultiplier × its
                                    // Damage stat (e.g. 1 × 20 = 20) and is interrupted, then the
                                    // shield holder is pushed ShieldBlockPushbackDistance away
                                    // from the dasher.
                                    EndDash(SelfDamageMultiplier * stats.GetComputedStat(Stat.Damage), AnimationInterrupt);

                                    hitEntity.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs()
                                    {
                                        Distance = ShieldBlockPushbackDistance,
                                        PusherPosition = sourceEntity.transform.position,
                                        PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackCurve,
                                        PusherWeight = instanceData.attackValues.AttackWeight,
                                    });
                                }
                                else
                                {
                                    // hit each entity only once!
                                    if (!hitEntities.Contains(hitEntity))
                                    {
                                        // Damage is DashDamageMultiplier × the dasher's Damage
                                        // stat, e.g. 1.5 × 20 = 30.
                                        CombatRules.DealPureDamage(hitEntity, DashDamageMultiplier * stats.GetComputedStat(Stat.Damage), default, default, false, false, false, nameof(CM_EnemyDash));
                                        // bypass armor
                                        hitEntities.Add(hitEntity);
                                    }
                                }

                                break;
                            }
                        case "EnvironmentBox":
                            {
                                // Boxes that overlapped at loop start are passed through.
                                if (ignoredEntities.Contains(hitEntity))
                                {
                                    continue;
                                }
                                // A monolith always interrupts with self-damage, whatever
                                // CrashIntoEnvironment is set to.
                                if (hitEntity.HasTag("monolith"))
                                {
                                    EndDash(SelfDamageMultiplier * stats.GetComputedStat(Stat.Damage), AnimationInterrupt);
                                }
                                else
                                {
                                    // For other boxes, CrashIntoEnvironment chooses between a
                                    // self-damaging interrupt and a clean stop with AnimationEnd.
                                    if (CrashIntoEnvironment)
                                    {
                                        EndDash(SelfDamageMultiplier * stats.GetComputedStat(Stat.Damage), AnimationInterrupt);
                                    }
                                    else
                                    {
                                        EndDash(0, AnimationEnd);
                                    }
                                }

                                break;
                            }
                        default:
                            {
                                // Any other layer interrupts without damage, unless the entity was
                                // overlapping at loop start.
                                if (ignoredEntities.Contains(hitEntity))
                                    continue;
                                EndDash(0, AnimationInterrupt);
                                break;
                            }
                    }
                }
            }
        }
    }
}
