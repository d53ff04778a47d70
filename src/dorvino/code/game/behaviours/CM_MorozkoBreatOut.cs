/*
 * Runs a breath-out attack that pushes the first player away from the caster while a looping
 * breath animation plays. Start spawns a VFX at the caster. The peak event of breathe_out_start
 * switches to the loop, caches the player's transform and BuffHolder, and starts the timer. While
 * blowing, each OnUpdate applies the debuff and push if no environment collider lies between
 * caster and player. The blow ends through StopBlizzard once the duration elapses or the player is
 * within 0.5 units, and cancelling the move ends it the same way.
 */
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game;
using dorvino.code.game.buffs;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    internal class CM_MorozkoBreatOut : CombatMoveScript
    {
        /* Radius in which the move applies */
        public float EffectRadius = 3f;
        /* debuff applied in effect area */
        public Buff BuffToBeApplied;
        /* Duration of breathing out */
        public float BreathOutDuration = 3f;
        
        public GameObject BreatheOutVFX;

        
        /// <summary>
        /// Sampled at a closeness in 0..1, which is 1 at the caster and 0 at EffectRadius; the
        /// result times WindForceScale is the push speed per second of game time.
        /// </summary>
        public AnimationCurve WindForceCurve; 
        public float WindForceScale = 1f;

        /// <summary>
        /// Layers that block the blow: any hit on these between caster and player skips the effect
        /// for that frame.
        /// </summary>
        public LayerMask EnvironmentFilterMask;

        /// <summary>
        /// Set by the peak animation event and cleared by StopBlizzard; OnUpdate does nothing while
        /// it is false.
        /// </summary>
        private bool isDuringBlowing = false;
        /// <summary>
        /// Game time summed since the loop began, compared with BreathOutDuration.
        /// </summary>
        private float timelapse = 0f;

        private Transform ZaldezoTransform;
        private Entity VFXEntity;
        private BuffHolder bh;

        /// <summary>
        /// Reused result buffer for RaycastNonAlloc so no array is allocated per frame; only the
        /// hit count is read.
        /// </summary>
        private RaycastHit2D[] hits;

        /// <summary>
        /// The VFX is spawned once, parented to the caster and snapped to its position;
        /// StopBlizzard later tells it to play its end animation.
        /// </summary>
        private void Start()
        {
            // Add VFX
            GameObject go = BreatheOutVFX.Spawn(sourceEntity.transform);
            VFXEntity = go.GetComponent(typeof(Entity)) as Entity;
            go.transform.position = sourceEntity.transform.position;
            hits = new RaycastHit2D[10];
        }
        public override void OnUpdate()
        {
            if (isDuringBlowing == true)
            {
                // Apply wind force
                ApplyBlizzardEffect();

                // The timer advances after the effect is applied, so the final frame still pushes
                // before the stop check.
                timelapse += DorvinoTime.GetElapsedGameTime(entity);

                var distance = Vector2.Distance(ZaldezoTransform.position, sourceEntity.transform.position);

                // Example: with BreathOutDuration 3, the blow stops on the first frame where the
                // summed time reaches 3, or earlier once the player is within 0.5 units of the
                // caster.
                if (timelapse >= BreathOutDuration || distance <= 0.5f) {
                    StopBlizzard();
                }
            }
        }
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            // Only the peak of the start animation begins the blow; every other event goes only to
            // the base class.
            if (animationName == "breathe_out_start" && eventName == Strings.AnimationEvents.AnimationPeak)
            {
                ChangeEntityAnimation("breathe_out_loop", true);
                // The target is the first player of the current game state, fetched again each
                // time a blow starts.
                ZaldezoTransform = Globals.Instance.CurentGameState.Players[0].transform;
                // The BuffHolder may be missing; ApplyBlizzardEffect checks it before adding the
                // debuff.
                bh = ZaldezoTransform.GetComponent<BuffHolder>();
                timelapse = 0f;
                isDuringBlowing = true;
            }
        }
        private void ApplyBlizzardEffect()
        {
            var distance = Vector2.Distance(ZaldezoTransform.position, sourceEntity.transform.position);

            // Casts from the caster toward the player for exactly the distance between them; any
            // hit means the view is blocked, and the frame gets neither debuff nor push.
            var hitNumber = Physics2D.RaycastNonAlloc(sourceEntity.transform.position, (ZaldezoTransform.transform.position - sourceEntity.transform.position).normalized, hits, distance, EnvironmentFilterMask);
            if (hitNumber != 0)
            {
                return;
            }
            if (distance < EffectRadius)
            {
                // give buff
                if (bh && !bh.HasBuff(BuffToBeApplied.Id))
                {
                    bh.AddBuff(BuffToBeApplied);
                }

                // apply wind
                var acc = WindForceCurve.Evaluate((EffectRadius - distance) / EffectRadius) * WindForceScale;
                // Example: with EffectRadius 3 and the player at 1.5 units, the curve is read at
                // 0.5 and scaled by WindForceScale; the direction runs from caster to player,
                // pushing the player away.
                var movementForce = (Vector2)((ZaldezoTransform.transform.position - sourceEntity.transform.position).normalized * acc);
                // The position is moved directly by speed times this frame's game time, not
                // through physics.
                ZaldezoTransform.transform.position += (Vector3)(movementForce * DorvinoTime.GetElapsedGameTime(entity));
             }
        }
        /// <summary>
        /// Clears the flag first so OnUpdate stops applying effects; the end animation is skipped
        /// for a dead caster, and the VFX, if it still exists, gets its non-looping end animation.
        /// </summary>
        private void StopBlizzard() {
            isDuringBlowing = false;
            if (!sourceEntity.IsDead)
            {
                ChangeEntityAnimation("breathe_out_end");
            }

            if (VFXEntity)
            {
                VFXEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "end", Loop = false, TimeScale = 1f });
            }
        }
        /// <summary>
        /// Cancelling goes through StopBlizzard, so flag, animation and VFX wind down as on a
        /// normal finish.
        /// </summary>
        public override void OnCanceled()
        {
            base.OnCanceled();
            StopBlizzard();
        }
    }
}
