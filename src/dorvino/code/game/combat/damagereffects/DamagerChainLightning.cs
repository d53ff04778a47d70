/*
 * Arcs lightning from the hit target to nearby targets, damaging each one once with a value that
 * shrinks per target. Apply creates a throwaway GameObject with a CoroutineHolder, because the
 * effect asset cannot run coroutines itself, and starts ZapTargets from the first target.
 * ZapTargets damages every unhit target within Range of the current root, one per frame, then
 * recurses from the closest of them. All passes share one hit list, so no target is zapped twice.
 * The top-level call owns the holder and destroys it when the chain ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Chain Lightning")]
    internal class DamagerChainLightning : DamagerEffect
    {
        [Header("VFX")]
        public GameObject LightningBall;
        public GameObject LightningArc;

        [Header("Damage doesn by chain arc")]
        public float Damage = 5f;

        [Header("Search readius for nearby enemies")]
        public float Range = 5f;

        [Header("Max number of bounces from first entity hit")]
        public int MaxNumberOfBounces = 5;

        [Header("Damage is multiplied by this value after each attack")]
        public float DamageReduction = 0.9f;

        public override void Apply(Entity target, AttackData attackData, Vector2 direction, AttackValues damageValues, DamagerAttackScript damager)
        {
            var coroutineHolderObject = new GameObject("zapHolder");
            var coroutineHolder = coroutineHolderObject.AddComponent<CoroutineHolder>();

            List<Transform> hits = new List<Transform>();

            // The first target is marked as hit up front, so the chain never damages it.
            hits.Add(target.transform);
            SpawnLightningBallVFX(target.transform);
            // Chain damage starts from the Damage field, not from the attack's computed damage.
            coroutineHolder.StartCoroutine(ZapTargets(coroutineHolder, target.transform, Damage, 0, hits, attackData));
        }

        /// <summary>
        /// bounce counts the targets damaged so far across all passes, not the passes; nested calls
        /// get a null holder, so only the first call destroys it.
        /// </summary>
        IEnumerator ZapTargets(CoroutineHolder holder, Transform root, float damage, int bounce, List<Transform> previousHits, AttackData attackData)
        {
            if (root == null)
            {
                yield break;
            }

            Vector3 rootPos = root.transform.position;

            if (bounce >= MaxNumberOfBounces)
            {
                yield break;
            }

            var minDistance = float.MaxValue;
            Transform closestEnemy = null;
            var nearbyTargets = Globals.Instance.TargetSelection.GetAllTargetsRaycasts(rootPos, Range);
            // Bad luck rises once per pass whenever the query finds anything, even if every result
            // was already hit.
            if (nearbyTargets.Length > 0)
            {
                DorvinoEventsHelper.IncreaseBadLuck(attackData.SourceEntity, PlayerBadLuckController.BadLuckIncreaseType.HammerEffect);
            }
            
            foreach (var target in nearbyTargets)
            {
                if (target.transform == null)
                {
                    continue;
                }
                var targetPos = target.transform.position;
                
                // Skips targets hit in any earlier pass, including the first target.
                if (previousHits.Contains(target.transform))
                {
                    continue;
                }

                // The direction points from the target back toward the root.
                var dir = (rootPos - targetPos).normalized;

                var targetEnt = target.transform.GetComponent<Entity>();

                // No attacker is passed, so these hits credit no kills to the source entity.
                CombatRules.DealPureDamage(targetEnt, damage, dir, debugInfo: "DamagerChainLightning");

                // For example, Damage 5 and DamageReduction 0.9 deal 5, 4.5 and 4.05 to successive
                // targets, and the reduced value carries into later passes.
                damage *= DamageReduction;
                SpawnLightningBallVFX(target.transform);
                SpawnLightningArcVFX(rootPos, targetPos);
                previousHits.Add(target.transform);

                // With MaxNumberOfBounces 5, the fifth damaged target ends the whole chain.
                bounce++;
                // Reaching the cap exits early, destroying the holder first.
                if (bounce == MaxNumberOfBounces)
                {
                    if (holder)
                    {
                        GameObject.Destroy(holder.gameObject);
                    }
                    yield break;
                }

                // The closest target is judged by the isometric distance helper, and only among
                // targets damaged in this pass.
                var dist = DorvinoMath.IsometricDistanceHack(targetPos, rootPos);
                if (dist < minDistance)
                {
                    minDistance = dist;
                    closestEnemy = target.transform;
                }

                // Yields a frame after each target, so a pass over n targets spans n frames.
                yield return null;
            }

            if (closestEnemy != null)
            {
                // The nested pass runs inside this coroutine; when it ends, including at the cap,
                // control returns here and the holder is destroyed.
                yield return ZapTargets(null, closestEnemy, damage, bounce, previousHits, attackData);
            }

            if (holder)
            {
                GameObject.Destroy(holder.gameObject);
            }
        }

        private void SpawnLightningBallVFX(Transform source)
        {
            if (source == null)
            {
                return;
            }
            LightningBall.SpawnAsVFX(source);
        }

        /// <summary>
        /// Spawns the arc at the destination, rotates it about Z toward the source and stretches it
        /// along X by half the distance, e.g. source (3,4) and destination (0,0) give about 53.13
        /// degrees and an X scale of 2.5.
        /// </summary>
        private void SpawnLightningArcVFX(Vector3 source, Vector3 destination)
        {
            var lightningSegment = LightningArc.Spawn(destination);

            var offset = source - destination;
            float distance = offset.magnitude;
            Vector3 dirNorm = offset.normalized;
            float zrotation = Mathf.Atan2(dirNorm.y,dirNorm.x);

            zrotation *= Mathf.Rad2Deg;

            lightningSegment.transform.rotation = Quaternion.AngleAxis(zrotation, Vector3.forward);
            lightningSegment.transform.localScale = new Vector3(distance/2f, 1, 1);

        }
    }
}
