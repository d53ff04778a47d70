/*
 * Flying-hammer variant that reads gravity-orbit settings and, after the base steering step, takes
 * either an orbit branch or a normal-flight branch. The first normal-flight update sets isInOrbit,
 * so every later frame takes the orbit branch. GetOrbitDirection turns a current angle toward a
 * target angle at a rate that eases from the minimum to the maximum multiplier as distance
 * approaches maxOrbitDistance, and returns the resulting unit vector.
 */
using DG.Tweening;
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game.combat.datatypes;
namespace dorvino.code.game.combat.damagers
{
    class DMG_FlyingHammerGravityAttractor : DMG_FlyingHammer
    {
        private float maxOrbitDistance;
        private AnimationCurve outgoingSpeed;
        private AnimationCurve orbitSpeed;

        private bool isInOrbit = false;

        /// <summary>
        /// 2π radians per second is one full turn per second at a multiplier of 1.
        /// </summary>
        private float turnRateBase = 2 * Mathf.PI;
        private float minTurnRateMultiplier = 0.1f;
        private float maxTurnRateMultiplier = 1.0f;

        public override void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData, float entityNrAttacks)
        {

            base.SetProperties(data, damageValues, instanceData, entityNrAttacks);
            orbitSpeed = data.MagicHammerGravityOrbitSpeed;
            minTurnRateMultiplier = data.MagicHammerGravityMinTurnRate;
            maxTurnRateMultiplier = data.MagicHammerGravityMaxTurnRate;
            maxOrbitDistance = data.MagicHammerGravityMaxOrbit;

            // This is reset here so the hammer starts each setup in normal flight.
            isInOrbit = false;
        }

        protected override void UpdateDirectionAndSpeed()
        {
            base.UpdateDirectionAndSpeed();

            if (isInOrbit)
            {
                HandleOrbitMovement();
            }
            else
            {
                HandleNormalFlight();
            }
        }

        void HandleOrbitMovement()
        {
           
        }

    void HandleNormalFlight()
        {
            isInOrbit = true;
            
        }

        Vector2 GetOrbitDirection()
        {
            var dummy = new UnityEngine.Vector3();
            Vector3 campfireDirection = (dummy - Vector3.zero).normalized;
            
            float currentAngle = 0f;
            var angleBetween = Mathf.Rad2Deg * (Mathf.Atan2(campfireDirection.y, campfireDirection.x));
            
            var _dist = 0f;
            float t = Mathf.Min(_dist / maxOrbitDistance, 1.0f);
            // Ease-in curve: a distance fraction of 0.5 becomes about 0.293, and 1 stays 1.
            t = 1.0f - Mathf.Cos(t * Mathf.PI * 0.5f);
               
            float turnRateMultiplier = Mathf.Lerp(minTurnRateMultiplier, maxTurnRateMultiplier, t);
            var deltaTime = DorvinoTime.GetElapsedGameTime(AttackData.SourceEntity);
            // The step is in degrees for MoveTowardsAngle, e.g. multiplier 0.1, 2π and dt 0.02
            // give about 0.72°.
            var remainingAngle = Mathf.Rad2Deg * turnRateMultiplier * turnRateBase * deltaTime;
            currentAngle = Mathf.Deg2Rad * Mathf.MoveTowardsAngle(currentAngle, angleBetween, remainingAngle);
            
            // Components are rounded to three decimals before normalising.
            Vector2 moveTowardsDir = new Vector2((float)Math.Round(Mathf.Cos(currentAngle), 3), (float)Math.Round(Mathf.Sin(currentAngle), 3));
            return moveTowardsDir.normalized;
        }
    }
}
