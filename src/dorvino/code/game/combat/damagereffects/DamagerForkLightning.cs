/*
 * Turns one hit into a fork of lightning around the struck entity. Apply scales the hit's damage
 * and rolls a critical once; that single roll picks both the search radius and how many targets to
 * use. ZapTargets then raycasts around the struck entity and gathers every entity it finds into
 * NearbyTargets. It takes the list RandomTopX returns and deals pure damage to each entry,
 * spawning a ball and an arc per target. NearbyTargets lives on the asset and is cleared at the
 * start of each call, so it only ever holds the current hit's candidates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Fork Lightning")]
    class DamagerForkLightning : DamagerEffect
    {
        [Header("VFX")]
        public GameObject LightningBall;
        public GameObject LightningArc;

        [Header("Damage Mods")]
        public float DamageMultiplier = 5.0f;
        public float DamageBonus = 5.0f;

        [Header("Spread")]
        public float Range = 5.0f;
        public int Targets = 2;

        [Header("Critical Spread")]
        public float CriticalRange = 10.0f;
        public int CriticalTargets = 5;

        public List<Entity> NearbyTargets;

         public override void Apply(Entity target,
                                   AttackData attackData,
                                   Vector2 direction,
                                   AttackValues damageValues,
                                   DamagerAttackScript damager)
        {
            // Worked example with the defaults: ComputedDamage 10 gives 10 * 5 + 5 = 55 pure
            // damage for each forked target.
            var damage = damageValues.ComputedDamage * DamageMultiplier + DamageBonus;
            // One roll drives both choices below, so a critical always widens the radius and
            // raises the target count together.
            var critical = MathHelpers.Chance100(damageValues.CriticalChance);

            var range = critical ? CriticalRange : Range;
            var targetCount = critical ? CriticalTargets : Targets;

            // The ball on the struck entity is spawned before the fork, even when no other target
            // is found.
            SpawnLightningBallVFX(target.transform);
            ZapTargets(target, damage, range, targetCount, attackData);
        }

        void ZapTargets(Entity root, float damage, float range, int targetsCount, AttackData attackData)
        {
            if (root == null)
                return;

            // The list is created lazily and then reused, so there is no per-hit allocation after
            // the first call.
            if (NearbyTargets == null)
                NearbyTargets = new List<Entity>();

            // Clearing is required because the field outlives the call; without it, entities from
            // earlier hits would stay candidates.
            NearbyTargets.Clear();

            // The origin is captured once; every arc and every damage direction below is measured
            // from this point.
            var origin = root.transform.position;

            var hits = Globals.Instance.TargetSelection.GetAllTargetsRaycasts(origin, range);

            foreach (var hit in hits)
            {
                // Hits without a transform or without an Entity component are dropped, so only
                // entities can be chosen.
                if (hit.transform == null)
                    continue;

                var entity = hit.transform.GetComponent<Entity>();

                if (entity == null)
                    continue;

                NearbyTargets.Add(entity);
            }

            var chosenTargets = NearbyTargets.RandomTopX(targetsCount);

            // Bad luck is raised once per fork, however many targets are hit, and only when at
            // least one was chosen.
            if (chosenTargets.Count > 0)
                DorvinoEventsHelper.IncreaseBadLuck(attackData.SourceEntity, PlayerBadLuckController.BadLuckIncreaseType.HammerEffect);

            foreach (var other in chosenTargets)
            {
                if (other == null)
                    continue;

                // This offset from the origin to the target is passed as the damage direction.
                var deltaPosition = other.transform.position - origin;

                SpawnLightningBallVFX(other.transform);
                SpawnLightningArcVFX(origin, other.transform.position);

                CombatRules.DealPureDamage(other, damage, deltaPosition, default, false, false, false, "DamagerForkLightning");
            }
        }

        void SpawnLightningBallVFX(Transform source)
        {
            if (source == null)
                return;

            LightningBall.SpawnAsVFX(source, true);
        }

        void SpawnLightningArcVFX(Vector3 source, Vector3 destination)
        {
            // The arc is spawned at the destination and rotated to face back toward the source.
            // Example: source (0,0) and destination (4,0) give direction (-4,0), an angle of 180
            // degrees and an x scale of 2.
            var lightningObject = LightningArc.Spawn(destination);
            var direction = source - destination;
            var distance = direction.magnitude;

            var normalizedDirection = direction.normalized;
            // Atan2(y, x) measures the angle from the +x axis, which matches a rotation about
            // Vector3.forward.
            float angle = (float)Math.Atan2(normalizedDirection.y, normalizedDirection.x);

            angle *= Mathf.Rad2Deg;

            lightningObject.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            // The x scale is half the distance between the two points; y and z stay at 1.
            lightningObject.transform.localScale = new Vector3(distance / 2, 1, 1);
        }
    }
}
