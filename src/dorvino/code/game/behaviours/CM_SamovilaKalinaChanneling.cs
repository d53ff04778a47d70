/*
 * Spawns a draining area around the caster once the animation reaches "Peak". From then on, each
 * frame finds colliders within CollisionRadius on TargetLayer and gives every BuffHolder among
 * them the stamina buff. Those whose isometric distance is also inside the radius take damage, and
 * the caster is healed from it. OnCombatMoveStart must run first, because it caches the caster's
 * stats and allocates the hit buffer that OnUpdate reads. The area effect spawned on "Peak" is
 * recycled in OnCanceled.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class CM_SamovilaKalinaChanneling : CombatMoveScript
    {
        public Buff StaminaRegenerationBuff;
        public GameObject AreaVFX;
        public GameObject HealVFX;

        /// <summary>
        /// Used as a divisor in DrainLife, not a multiplier, so 0.5 makes the heal twice the damage
        /// dealt.
        /// </summary>
        public float DamageToHealRatio = 0.5f;
        public float DamagePerSecond = 30f;
        public float CollisionRadius;
        public LayerMask TargetLayer;
        public Vector2 VFXRotation;
        public Vector2 VFXOffset;
        /// <summary>
        /// Fixed buffer of 10 allocated in OnCombatMoveStart; OverlapCircleNonAlloc fills at most
        /// that many, so further targets in range are ignored for that frame.
        /// </summary>
        private Collider2D[] hits;
        /// <summary>
        /// Set by the "Peak" event; until then OnUpdate does nothing beyond the base call.
        /// </summary>
        private bool StartSlowing;

        private CharacterStats sourceEntityStats;
        /// <summary>
        /// Once set, ShowHealVFX returns early, so the heal effect spawns on the first drain only,
        /// since nothing here clears the flag.
        /// </summary>
        private bool showHealVFX;
        private GameObject RadiusVFXInstance;

        private bool radiusVFXSet;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            sourceEntityStats = sourceEntity.GetComponent<CharacterStats>();
            hits = new Collider2D[10];
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == "Peak")
            {
                RadiusVFXInstance = AreaVFX.Spawn(sourceEntity.transform);
                // Spawned under the caster, then moved to the caster's world position plus
                // VFXOffset (z stays 0). Its Euler angles come from VFXRotation, with the z
                // rotation 0.
                RadiusVFXInstance.transform.position = sourceEntity.transform.position + (Vector3)VFXOffset;
                RadiusVFXInstance.transform.eulerAngles = VFXRotation;
                StartSlowing = true;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (StartSlowing)
            {
                int numOfHits = Physics2D.OverlapCircleNonAlloc(sourceEntity.transform.position, CollisionRadius, hits, TargetLayer);
                DorvinoDebug.DrawCircle(sourceEntity.transform.position, CollisionRadius, Color.red);
                if (numOfHits == 0)
                    return;

                for (int i = 0; i < numOfHits; i++)
                {
                    var hit = hits[i];
                    // Skips empty buffer entries and a collider on this script's own transform.
                    if (hit != null && hit.transform != transform)
                    {
                        var buffHolder = hit.transform.GetComponent<BuffHolder>();
                        if (buffHolder)
                        {
                            // The buff is added every frame to each overlapping holder, including
                            // those that fail the distance check below.
                            buffHolder.AddBuff(StaminaRegenerationBuff);
                        }
                        var stats = hit.transform.GetComponent<CharacterStats>();
                        if (stats)
                        {
                            // A second, isometric distance test: overlapping the circle is not
                            // enough to be drained.
                            var distance = DorvinoMath.IsometricDistanceHack(hit.transform.position, sourceEntity.transform.position);
                            if (distance < CollisionRadius)
                            {
                                DrainLife(stats);
                            }
                        }
                    }
                }
            }
        }

        private void DrainLife(CharacterStats stats)
        {
            // Scaled by the caster's elapsed game time, so the damage is per second. At 30 DPS a
            // 0.02 s frame deals 0.6, which heals 0.6 / 0.5 = 1.2.
            float damageAmount = DamagePerSecond * DorvinoTime.GetElapsedGameTime(sourceEntity);
            stats.DealDamage(damageAmount, false, sourceEntity);
            Heal(damageAmount / DamageToHealRatio);
            ShowHealVFX();
        }

        private void Heal(float amount)
        {
            sourceEntityStats.HealUp(amount);
        }

        private void ShowHealVFX()
        {
            if (showHealVFX)
                return;
            showHealVFX = true;
            HealVFX.Spawn(sourceEntity.transform);
        }

        public override void OnCanceled()
        {
            base.OnCanceled();

            if (RadiusVFXInstance)
                RadiusVFXInstance.Recycle();
        }
    }


}
