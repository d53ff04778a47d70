/*
 * Drives the Poludnica's mirror beam attack. On start it picks the sweep angle and duration from
 * her health tier and scales her animation so the ray's idle animation lasts one sweep. At the
 * Peak event it spawns a ray under the mirror beam root and a shadow on the ground, posts a
 * damager aimed at the target and starts a sweep. OnUpdate then rotates both visuals across the
 * arc each frame. Cancel recycles both visuals, and end and cancel both restore her animation
 * speed.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_PoludnicaMirror : CombatMoveScript
    {
        /// <summary>
        /// Horizontal damager offset, made negative when she faces left.
        /// </summary>
        public float DamagerXPositionOffset = 2f;
        
        /// <summary>
        /// Level 1 applies at 66% health and above, level 2 from 33% up to below 66%, and level 3
        /// below 33%.
        /// </summary>
        public float Level_1_SwipeDuration = 3.0f;
        public float Level_1_SwipeAngle = 60f;
        
        public float Level_2_SwipeDuration = 2.0f;
        public float Level_2_SwipeAngle = 35f;

        public float Level_3_SwipeDuration = 1.0f;
        public float Level_3_SwipeAngle = 30f;
        
        public GameObject LighRay;
        public GameObject LightRayShadow;
        
        private CombatMove cm;
        private Damager dmg;
        private PoludnicaBehaviour poludnicaBehaviour;
        private CharacterStats charStats;
        private GameObject LightRayShadowInstance;
        private GameObject LightRayInstance;
        
        private bool isDuringSwiping = false;
        private float elapsedTime = 0.0f;
        private float sweepProgress = 0.0f;
        /// <summary>
        /// Arc start angle in degrees: the direction to the target, pushed half the spread to one
        /// side.
        /// </summary>
        private float initialAttackAngle = 0f;
        private int sweepRotationDirection;
        private Vector2 attackDirection;
        private Vector3 damagerOffset;
        /// <summary>
        /// Animation speed shared with the spawned ray and shadow, so their idle animations match
        /// the sweep.
        /// </summary>
        private float currentCMTimescale;
        private Spine.Unity.SkeletonAnimation poludnicaSkeleton;
        private Spine.Unity.SkeletonAnimation raySkeleton;
        private float initialAnimationTimescale;
        
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();

            dmg = GetComponent<Damager>();
            cm = GetComponent<CombatMove>();
            poludnicaBehaviour = sourceEntity.GetComponent<PoludnicaBehaviour>();
            charStats = sourceEntity.GetComponent<CharacterStats>();
            poludnicaSkeleton = sourceEntity.GetComponent<Spine.Unity.SkeletonAnimation>();
            raySkeleton = LighRay.GetComponent<Spine.Unity.SkeletonAnimation>();
            

            // A HealthRatio of 0.5 fails the first test and passes the second, giving a 35 degree
            // arc over 2 seconds.
            if (charStats.HealthRatio < 0.33f)
            {
                dmg.DamagerData.ArcSpreadAngle = Level_3_SwipeAngle;
                dmg.DamagerData.ArcTotalSweepDuration = Level_3_SwipeDuration;
            }
            else if (charStats.HealthRatio < 0.66)
            {
                dmg.DamagerData.ArcSpreadAngle = Level_2_SwipeAngle;
                dmg.DamagerData.ArcTotalSweepDuration = Level_2_SwipeDuration;
            }
            else
            {
                dmg.DamagerData.ArcSpreadAngle = Level_1_SwipeAngle;
                dmg.DamagerData.ArcTotalSweepDuration = Level_1_SwipeDuration;
            }
            
            initialAnimationTimescale = poludnicaSkeleton.timeScale;
            Spine.Animation ryaAnim = raySkeleton.Skeleton.Data.FindAnimation("idle");
            float rayAnimationDuration = ryaAnim.Duration;
            
            // A 1 second ray idle with a 2 second sweep gives 0.5.
            poludnicaSkeleton.timeScale = rayAnimationDuration / dmg.DamagerData.ArcTotalSweepDuration;
            currentCMTimescale = poludnicaSkeleton.timeScale;
        }
        
        public override void OnAnimationEvent(string animationName, string eventName,
            float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            // Any animation's Peak event triggers this, not only a named one.
            if (eventName == "Peak")
            {
                bool isFacingRight = sourceEntity.GetComponent<MovementData>().Facing.x >= 0;
                dmg.DamagerData.Offset = new Vector2(!isFacingRight ? -DamagerXPositionOffset : DamagerXPositionOffset, 0);
                
                // The shadow sits below the beam root, on the ground line at her y. The arc centre
                // below is measured from this point.
                Vector3 LightRayShadowSpawnPosition = new Vector2(poludnicaBehaviour.MirrorBeamRoot.transform.position.x, sourceEntity.transform.position.y);
                LightRayShadowInstance = LightRayShadow.Spawn(LightRayShadowSpawnPosition);
                var shadowEntity = LightRayShadowInstance.GetComponent<Entity>();
                shadowEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs() {AnimationName = "idle", Loop = false, TimeScale = currentCMTimescale});
                
                LightRayInstance = LighRay.Spawn();
                var rayEntity = LightRayInstance.GetComponent<Entity>();
                rayEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs() {AnimationName = "idle", Loop = false, TimeScale = currentCMTimescale});
                LightRayInstance.transform.parent = poludnicaBehaviour.MirrorBeamRoot.transform;
                LightRayInstance.transform.localPosition = Vector2.zero;

                
                isDuringSwiping = true;
                Vector3 centerToTarget = state.CurrentTarget.transform.position - LightRayShadowSpawnPosition;
                initialAttackAngle = Mathf.Atan2(centerToTarget.y, centerToTarget.x) * Mathf.Rad2Deg;


                int sweepSide = dmg.DamagerData.ArcSweepClockwise ? 1 : -1;
                // For a target straight up at 90 degrees, a spread of 60 and a clockwise sweep,
                // the arc starts at 120. OnUpdate's negative swing then carries it to 60, so the
                // arc is centred on the target.
                initialAttackAngle += (dmg.DamagerData.ArcSpreadAngle / 2f) * sweepSide;
                
                entity.PostSelfEvent(DorvinoEvents.SpawnDamager, new SpawnDamagerEventArgs() {AttackDirection = centerToTarget});
            }
        }
        
        public override void OnUpdate()
        {
            base.OnUpdate();
            
            if (isDuringSwiping)
            {
                elapsedTime += DorvinoTime.GetElapsedGameTime(sourceEntity);
                // Lerp clamps progress above 1, so the visuals hold the arc's end once the
                // duration has passed.
                sweepProgress = elapsedTime / dmg.DamagerData.ArcTotalSweepDuration;
            
                // The swing sign is opposite to the start offset, so the sweep crosses the whole
                // arc instead of moving further out.
                sweepRotationDirection = dmg.DamagerData.ArcSweepClockwise ? -1 : 1;
                float swingAngle = Mathf.Lerp(0.0f, dmg.DamagerData.ArcSpreadAngle, sweepProgress) * sweepRotationDirection;

                if (LightRayShadowInstance)
                {
                    // Rotation is rebuilt from identity each frame instead of accumulated. Each
                    // frame therefore sets the start angle plus the current swing around z.
                    LightRayShadowInstance.transform.rotation = Quaternion.identity;
                    LightRayShadowInstance.transform.Rotate(LightRayShadowInstance.transform.forward, initialAttackAngle);
                    LightRayShadowInstance.transform.Rotate(LightRayShadowInstance.transform.forward, swingAngle);
                }

                if (LightRayInstance)
                {
                    LightRayInstance.transform.rotation = Quaternion.identity;
                    LightRayInstance.transform.Rotate(LightRayInstance.transform.forward, initialAttackAngle);
                    LightRayInstance.transform.Rotate(LightRayInstance.transform.forward, swingAngle);
                }
            }
        }

        /// <summary>
        /// Restores the animation speed changed in OnCombatMoveStart.
        /// </summary>
        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            poludnicaSkeleton.timeScale = initialAnimationTimescale;
        }
        
        /// <summary>
        /// Stops the sweep and recycles whichever visuals were spawned, then restores the animation
        /// speed.
        /// </summary>
        public override void OnCanceled()
        {
            base.OnCanceled();
            isDuringSwiping = false;

            if (LightRayShadowInstance)
            {
                LightRayShadowInstance.Recycle();
            }

            if (LightRayInstance)
            {
                LightRayInstance.Recycle();
            }
            
            poludnicaSkeleton.timeScale = initialAnimationTimescale;
        }
    }
}
