/*
 * Breathes a flame that turns toward the current target. On the animation's "Peak" event it spawns
 * the flame and ground-reflection effects under the caster and an "Arc" damager. From then on,
 * each frame it turns the stored attack direction toward the target at a limited rate. It also
 * resizes the damager and both effects to the distance a raycast finds clear. OnCombatMoveStart
 * fixes the facing side and an initial direction, and that facing mirrors every horizontal offset
 * for the rest of the move. Both effect instances are recycled on end and on cancel.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_SamovilaIrinaFlame : CombatMoveScript
    {
        public GameObject Flame;
        public Vector2 FlameOffset;
        public GameObject FlameGroundReflection;
        public Vector2 FlameGroundReflectionOffset;
        public LayerMask DamagerTargetLayer;
        public LayerMask CheckingDistanceLayer;
        private GameObject FlameInstance;
        private GameObject FlameGroundReflectionInstance;
        private Vector3 attackDirection;
        /// <summary>
        /// Read once at start from MovementData.Facing.x, with zero counting as right; it mirrors
        /// FlameOffset, FlameGroundReflectionOffset and DamagerXPositionOffset.
        /// </summary>
        private bool facingRight;
        /// <summary>
        /// Gates OnUpdate, because the helpers it calls need the instances, emitter and damager
        /// that "Peak" creates.
        /// </summary>
        private bool damagerStarted;
        private DMG_Arc damagerScript;
        private Damager damager;
        private SamovilaFireBreathParticles fireParticlesEmitter;
        /// <summary>
        /// Raycast buffer of 10; only the first entry is examined when sizing.
        /// </summary>
        private RaycastHit2D[] hits;
        /// <summary>
        /// Captured at spawn so later rescaling is proportional to the original size instead of
        /// compounding frame after frame.
        /// </summary>
        private float initialGroundEffectXScale;
        /// <summary>
        /// Maximum reach, taken from the Damager data at spawn; the raycast length and all size
        /// ratios use it.
        /// </summary>
        private float initialArcRadius;

        public float DamagerXPositionOffset = 1f;
        public float TurnRateMultiplier = 1f;
        public float TurnRateBase = 1f;

        #region CombatMoveHandlers
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            hits = new RaycastHit2D[10];
            facingRight = sourceEntity.GetComponent<MovementData>().Facing.x >= 0;
            // Reflection offset with x negated when facing left, so (1, -0.5) becomes (-1, -0.5).
            // Directions are measured from that point, not from the caster's pivot.
            Vector3 reflectionOffset = (Vector3)(facingRight ? FlameGroundReflectionOffset : new Vector2(FlameGroundReflectionOffset.x * -1, FlameGroundReflectionOffset.y));
            attackDirection = state.CurrentTarget.transform.position - (sourceEntity.transform.position + reflectionOffset);
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == "Peak")
            {
                // Order matters: SpawnVFX and SpawnDamager create what UpdateAttackDirection and
                // UpdateDamagerAndVFXSizes read, including the emitter and initialArcRadius.
                SpawnVFX();
                SpawnDamager();
                UpdateAttackDirection();
                UpdateDamagerAndVFXSizes();
                damagerStarted = true;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (damagerStarted)
            {
                UpdateAttackDirection();
                UpdateDamagerAndVFXSizes();
            }
        }

        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();

            if (FlameInstance)
                FlameInstance.Recycle();
            if (FlameGroundReflectionInstance)
                FlameGroundReflectionInstance.Recycle();
        }

        public override void OnCanceled()
        {
            base.OnCanceled();

            if (FlameInstance)
                FlameInstance.Recycle();
            if (FlameGroundReflectionInstance)
                FlameGroundReflectionInstance.Recycle();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Stores the turned direction so the next call turns on from it. Both rotations are
        /// rebuilt from identity rather than added to the previous ones. The flame gets a fixed 90°
        /// about its up axis, then -angle about forward, and the reflection gets +angle. The
        /// damager receives the normalized direction.
        /// </summary>
        private void UpdateAttackDirection()
        {
            attackDirection = GetFinalAttackDirection();
            float angle = Mathf.Atan2(attackDirection.y, attackDirection.x) * Mathf.Rad2Deg;
            FlameInstance.transform.rotation = Quaternion.identity;
            FlameInstance.transform.Rotate(FlameInstance.transform.up, 90);
            FlameInstance.transform.Rotate(FlameInstance.transform.forward, -angle);
            FlameGroundReflectionInstance.transform.rotation = Quaternion.identity;
            FlameGroundReflectionInstance.transform.Rotate(FlameGroundReflectionInstance.transform.forward, angle);
            damagerScript.AttackData.Direction = attackDirection.normalized;
        }

        /// <summary>
        /// Turns the stored angle toward the target's angle, seen from the reflection point, by at
        /// most dGrad degrees, and does not write the result back. dGrad is Rad2Deg ×
        /// TurnRateMultiplier × TurnRateBase × elapsed. With both rates at 1 and a 0.1 s frame, the
        /// flame turns up to about 5.73°. MoveTowardsAngle takes the shorter way around, so
        /// crossing ±180° does not swing the long way.
        /// </summary>
        private Vector2 GetFinalAttackDirection()
        {
            float elapsed = DorvinoTime.GetElapsedGameTime(entity);
            float angle = Mathf.Rad2Deg * Mathf.Atan2(attackDirection.y, attackDirection.x);
            Vector3 reflectionOffset = (Vector3)(facingRight ? FlameGroundReflectionOffset : new Vector2(FlameGroundReflectionOffset.x * -1, FlameGroundReflectionOffset.y));
            Vector2 idealDirection = (Vector2)(state.CurrentTarget.transform.position - (sourceEntity.transform.position + reflectionOffset));
            float idealAngle = Mathf.Rad2Deg * Mathf.Atan2(idealDirection.y, idealDirection.x);
            float dGrad = Mathf.Rad2Deg * TurnRateMultiplier * TurnRateBase * elapsed;
            angle = Mathf.Deg2Rad * Mathf.MoveTowardsAngle(angle, idealAngle, dGrad);
            // Components are rounded to three decimals before normalizing, so a cosine of 0.70711
            // becomes 0.707.
            var actualAttackDirection = new Vector2((float)System.Math.Round(Mathf.Cos(angle), 3), (float)System.Math.Round(Mathf.Sin(angle), 3));
            return actualAttackDirection.normalized;
        }

        private void SpawnDamager()
        {
            // The "Arc" damager is spawned at the caster's position, shifted
            // DamagerXPositionOffset toward the facing side.
            DamagerID damagerSpawnId = Globals.Content.Damagers.GetById("Arc");
            Vector2 positionOffset = new Vector2(facingRight ? DamagerXPositionOffset : -DamagerXPositionOffset, 0);
            var damagerGO = damagerSpawnId.Spawn(sourceEntity.transform.position + (Vector3)positionOffset);
            damagerScript = damagerGO.GetComponent<DMG_Arc>();
            // The Damager comes from this script's own GameObject, not the spawned one. Its
            // ArcRadius becomes the maximum reach, and the attack values are computed from it and
            // the caster.
            damager = GetComponent<Damager>();

            initialArcRadius = damager.DamagerData.ArcRadius;

            var attackValues = CombatRules.ComputeAttackValues(sourceEntity, damager);

            damagerScript.SetProperties(
                data: damager.DamagerData,
                damageValues: attackValues,
                instanceData: default,
                entityNrAttacks: 1f
                );

            damagerScript.Configure(
                source: sourceEntity,
                combatMoveSettings: new CombatMoveData(),
                direction: GetFinalAttackDirection().normalized,
                targetMask: DamagerTargetLayer
            );
        }

        private void SpawnVFX()
        {
            // Parented to the caster so it follows it, with the local position mirrored like the
            // other offsets.
            FlameInstance = Flame.Spawn(parent: sourceEntity.transform);
            fireParticlesEmitter = FlameInstance.GetComponent<SamovilaFireBreathParticles>();
            FlameInstance.transform.localPosition = (Vector3)(facingRight ? FlameOffset : new Vector2(FlameOffset.x * -1, FlameOffset.y));

            FlameGroundReflectionInstance = FlameGroundReflection.Spawn(parent: sourceEntity.transform);
            FlameGroundReflectionInstance.transform.localPosition = (Vector3)(facingRight ? FlameGroundReflectionOffset : new Vector2(FlameGroundReflectionOffset.x * -1, FlameGroundReflectionOffset.y));
            initialGroundEffectXScale = FlameGroundReflectionInstance.transform.localScale.x;
        }

        private void UpdateDamagerAndVFXSizes()
        {
            // Recomputed every frame from a fresh raycast, initialArcRadius long, cast from the
            // reflection's world position.
            Vector2 origin = FlameGroundReflectionInstance.transform.position;
            int nHits;
            // This local hides the field and is computed again from the stored direction, so while
            // still turning it is one turn step further on than what UpdateAttackDirection stored.
            var attackDirection = GetFinalAttackDirection();

            nHits = Physics2D.RaycastNonAlloc(origin, attackDirection.normalized, hits, initialArcRadius, CheckingDistanceLayer);

            // Full reach is kept when nothing is hit or when a hit player does not block.
            float boltDistance = initialArcRadius;

            if (nHits > 0)
            {
                // A hit tagged "Player" shortens the flame only when its Entity has the "shield"
                // tag and it faces the reflection point. That means it is to the right and facing
                // left, or to the left and facing right. Otherwise the flame keeps full length.
                if (hits[0].transform.gameObject.tag == "Player")
                {
                    // This entity is the hit object's Entity, not the inherited field.
                    var entity = hits[0].transform.GetComponent<Entity>();
                    if (entity.HasTag("shield"))
                    {
                        // check if shield is pointed towards enemy
                        if (entity.transform.position.x > FlameGroundReflectionInstance.transform.position.x
                            && entity.GetComponent<MovementData>().Facing.x < 0)
                        {
                            boltDistance = Vector2.Distance(FlameGroundReflectionInstance.transform.position, hits[0].transform.position);
                        }
                        else
                        if (entity.transform.position.x < FlameGroundReflectionInstance.transform.position.x
                            && entity.GetComponent<MovementData>().Facing.x > 0)
                        {
                            boltDistance = Vector2.Distance(FlameGroundReflectionInstance.transform.position, hits[0].transform.position);
                        }
                    }
                }
                else
                {
                    // Any other hit stops the flame at that object's pivot plus 0.15.
                    boltDistance = Vector2.Distance(FlameGroundReflectionInstance.transform.position, hits[0].transform.position);
                    boltDistance += 0.15f;
                }
            }
            // Particle reach is clamped to the initial radius, and the reflection's x scale
            // follows in proportion: initial scale 2, radius 6 and reach 3 give 1.
            fireParticlesEmitter.MaxDistance = Mathf.Min(boltDistance, initialArcRadius);
            var groundEffectDistance = initialGroundEffectXScale * fireParticlesEmitter.MaxDistance / initialArcRadius;
            FlameGroundReflectionInstance.transform.localScale = new Vector2
            (
                groundEffectDistance,
                FlameGroundReflectionInstance.transform.localScale.y
            );
            // The damager gets boltDistance itself, not the clamped particle reach.
            damagerScript.UpdateArcRadius(boltDistance);
        }
        #endregion
    }
}
