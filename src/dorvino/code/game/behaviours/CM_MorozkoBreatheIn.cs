/*
 * Runs a breath-in attack that pulls the first player toward the caster while a looping breath
 * animation plays. Start spawns a VFX at the caster. Completing breathe_in_start switches to the
 * loop, caches the player transform and starts the timer. While attracting, each OnUpdate calls
 * ApplyTornadoEffect, which pulls the player when they are between 0.5 units and AttractionRadius
 * away, not dodging, and have no environment collider in between. The pull stops once the player
 * comes within 0.5 units or BreathInDuration elapses. StopTornado, also used on cancel, winds down
 * the animation and VFX.
 */
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    internal class CM_MorozkoBreatheIn : CombatMoveScript
    {
        /* Radius for the attraction towards the first character inside */
        public float AttractionRadius = 3f;
        /* Duration of breathing */
        public float BreathInDuration = 3f;
        /* VFX added to the character when breathing */

        public GameObject BreatheInVFX;

        /// <summary>
        /// Sampled at (AttractionRadius - distance) / AttractionRadius, so 0 at the edge and near 1
        /// close to the caster; times BreathInAttractionScale this gives the pull speed per second
        /// of game time.
        /// </summary>
        public AnimationCurve BreathInAttraction;
        /// <summary>
        /// Has no initialiser here, so the pull speed is 0 unless a value is assigned.
        /// </summary>
        public float BreathInAttractionScale;

        public LayerMask EnvironmentFilterMask;
        /// <summary>
        /// Set when breathe_in_start completes and cleared by StopTornado; it gates all work in
        /// OnUpdate.
        /// </summary>
        private bool isDuringAttracting = false;
        private float timelapse = 0f;
        
        /// <summary>
        /// Looked up on the first in-range frame and kept afterward; used to skip the pull while
        /// the player is dodging.
        /// </summary>
        private CharacterState charState;
        private RaycastHit2D[] hits;
        private Transform ZaldezoTransform;
        private Entity VFXEntity;
        /// <summary>
        /// hits is allocated here; ApplyTornadoEffect relies on it being non-null.
        /// </summary>
        private void Start()
        {
            hits = new RaycastHit2D[10];
            // Add VFX
            GameObject go = BreatheInVFX.Spawn(sourceEntity.transform);
            VFXEntity = go.GetComponent(typeof(Entity)) as Entity;
            go.transform.position = sourceEntity.transform.position;
        }
        public override void OnUpdate()
        {
            if (isDuringAttracting == true)
            {
                ApplyTornadoEffect();

                timelapse += DorvinoTime.GetElapsedGameTime(entity);
                // The timer check follows the effect, so the last frame still pulls; e.g. a 3
                // second duration at 0.02 second frames gives about 150 pulling frames unless the
                // player reaches the caster first.
                if (timelapse >= BreathInDuration)
                {
                    StopTornado();
                }
            }
        }
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            /* After starting effect: */
            if (animationName == "breathe_in_start" && eventName == Strings.AnimationEvents.Complete)
            {
                // The pull begins only when breathe_in_start completes, and the timer restarts
                // from zero each time.
                ChangeEntityAnimation("breathe_in_loop", true);
                ZaldezoTransform = Globals.Instance.CurentGameState.Players[0].transform;
                timelapse = 0f;
                isDuringAttracting = true;
            }
        }

        private void ApplyTornadoEffect()
        {
            // Player should be attracted
            var distance = Vector2.Distance(ZaldezoTransform.position, sourceEntity.transform.position);

            // Three cases: between 0.5 units and AttractionRadius the player is pulled; at 0.5 or
            // closer the pull ends; beyond the radius nothing happens this frame, but the timer
            // keeps running.
            if (distance < AttractionRadius && distance > 0.5f)
            {
                if (charState == null)
                {
                    charState = ZaldezoTransform.GetComponent<CharacterState>();
                }
                // A player without CharacterState, or one that is dodging, is not pulled this
                // frame.
                if(charState == null || charState.HasActiveState(LifecycleState.Dodging))
                {
                    return;
                }
                // Ray from the caster toward the player, limited to their distance; any hit on
                // EnvironmentFilterMask blocks the pull for this frame.
                var hitNumber = Physics2D.RaycastNonAlloc(sourceEntity.transform.position, (ZaldezoTransform.transform.position - sourceEntity.transform.position).normalized, hits, distance, EnvironmentFilterMask);
                // if there are walls or rocks in between, we won't have an attraction
                if (hitNumber != 0)
                {
                    return;
                }

                var acc = BreathInAttraction.Evaluate((AttractionRadius - distance) / AttractionRadius) * BreathInAttractionScale;
                // The direction runs from player to caster, the reverse of the breath-out push.
                // Example: radius 3 and distance 2 read the curve at 1/3, scaled by
                // BreathInAttractionScale.
                var movementForce = (Vector2)((sourceEntity.transform.position - ZaldezoTransform.position).normalized * acc);
                // Moves the transform directly by speed times this frame's game time.
                ZaldezoTransform.transform.position += (Vector3)(movementForce * DorvinoTime.GetElapsedGameTime(entity));
            } else if (distance <= 0.5f)
            {
                StopTornado();
            }
        }
        /// <summary>
        /// Clearing the flag first stops further pulls; the end animation plays only for a live
        /// caster, and the VFX, if it exists, gets its non-looping end animation.
        /// </summary>
        private void StopTornado()
        {
            isDuringAttracting = false;
            if (!sourceEntity.IsDead)
            {
                ChangeEntityAnimation("breathe_in_end");
            }
            if (VFXEntity)
            {
                VFXEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "end", Loop = false, TimeScale = 1f });
            }
        }
        /// <summary>
        /// Cancelling ends the pull through the same path as a timed finish.
        /// </summary>
        public override void OnCanceled()
        {
            base.OnCanceled();
            StopTornado();
        }
    }
}
