/*
 * Turns damage events into hit stun. Each frame it drains EntityDamaged events, scales a stun
 * length by the damage dealt, and starts a coroutine that dips the struck entity's
 * TimeScaleMultiplier down to MinTimeScale and back. The defender is stunned only while its health
 * stays above zero. The attacker is also stunned, for a shorter stretch, when the hit is a
 * powershot. Type decides whether the length counts frames or accumulated UI time. Both coroutine
 * kinds share hitStunnedEntities, so an entity already in a stun ignores new ones until the first
 * finishes and restores its prior scale.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.entity_systems
{
    class HitStunSystem : DorvinoSystem
    {
        #region Const
        /// <summary>
        /// Passed with each ProcessPersistentEvents call as this system's identifier.
        /// </summary>
        private const string UniqueIdentifier = "HitStunSystem";

        #endregion

        #region Params
        /// <summary>
        /// Stun seconds at MaxDamage in Time mode. The length scales linearly with damage and is
        /// not clamped, so hits above MaxDamage give longer stuns.
        /// </summary>
        public float MaxTime = 0.50f;

        /// <summary>
        /// Stun frames at MaxDamage in Frames mode. With 1 damage and MaxDamage 2 the multiplier is
        /// 0.5, giving (int)(20 * 0.5) = 10 frames.
        /// </summary>
        public int MaxFrames = 20;
        public float MaxDamage = 2f;

        /// <summary>
        /// Fraction of the defender's stun length given to a powershot attacker, so 10 defender
        /// frames become (int)(10 * 0.5) = 5.
        /// </summary>
        [Range(0.00f, 1f)]
        public float AttackerHandicap = 0.5f;
        [Range(0.00f, 1f)]
        public float MinTimeScale = 0.25f;
        /// <summary>
        /// FadeInEnd and FadeOutStart are fractions of the stun length. The scale falls from 1 to
        /// MinTimeScale before FadeInEnd, holds, then rises back to 1 after FadeOutStart.
        /// </summary>
        [Range(0.00f, 1f)]
        public float FadeInEnd = 0.2f;
        [Range(0.00f, 1f)]
        public float FadeOutStart = 0.8f;

        #endregion


        #region DataMembers
        public HitStunType Type;

        /// <summary>
        /// Entities with a stun coroutine running; it keeps two coroutines from writing and
        /// restoring the same entity's scale.
        /// </summary>
        List<Entity> hitStunnedEntities;
        #endregion


        #region DorvinoSystemInterface
        protected override void OnStart()
        {
            base.OnStart();
            hitStunnedEntities = new List<Entity>();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityDamaged,
                UniqueIdentifier,
                OnEntityDamaged);


        }
        #endregion

        #region HitStun
        void OnEntityDamaged(DorvinoEventArgs eventArgs)
        {
            HitResultsEventArgs hitReg = eventArgs as HitResultsEventArgs;

            // if this was a miss, there's no hit stun
            if (hitReg.DamageTaken <= 0) return;


            float contextualMultiplier = hitReg.DamageTaken / MaxDamage;

            switch (Type) {
                case HitStunType.Frames:

                    // The cast truncates, so a tiny hit can round to zero frames. The coroutine
                    // then adds and removes the entity without touching its scale.
                    int nrFrames = (int)(MaxFrames * contextualMultiplier);
                    // apply on receiver
                    if (hitReg.DefenderHealth > 0)
                    {
                        TryStartFramesTransition(hitReg.Defender,  nrFrames);
                    }

                    if (hitReg.Powershot)
                    {
                        // apply on attacker with some advantage
                        TryStartFramesTransition(hitReg.Attacker,  (int)(nrFrames * AttackerHandicap));
                    }
                    break;
                case HitStunType.Time:
                    float time = MaxTime * contextualMultiplier;
                    if (hitReg.DefenderHealth > 0)
                    {
                        TryStartTimeTransition(hitReg.Defender,  time);
                    }

                    if (hitReg.Powershot)
                    {
                        // apply on attacker with some advantage
                        TryStartTimeTransition(hitReg.Attacker,  time * AttackerHandicap);
                    }
                    break;
            }
        }

        void TryStartFramesTransition(Entity targetEntity, int nrFrames)
        {
            // A second request is skipped rather than extending or restarting the running stun.
            if (hitStunnedEntities.Contains(targetEntity)) return;
            StartCoroutine(FramesTransition(targetEntity, nrFrames));
        }

        void TryStartTimeTransition(Entity targetEntity, float time)
        {
            if (hitStunnedEntities.Contains(targetEntity)) return;
            StartCoroutine(TimeTransition(targetEntity, time));
        }

        System.Collections.IEnumerator FramesTransition(Entity targetEntity, int nrFrames)
        {
            hitStunnedEntities.Add(targetEntity);
            int currentFrame = 0;
            // Captured before any change, so the entity's prior scale, not 1, is restored at the
            // end.
            float cachedTimeScale = targetEntity.TimeScaleMultiplier;
            while (currentFrame < nrFrames)
            {
                // Trace for 10 frames with FadeInEnd 0.2, FadeOutStart 0.8 and MinTimeScale 0.25:
                // frames 0 and 1 give 1 and 0.625, frames 2 to 8 hold 0.25, frame 9 gives 0.625,
                // then the cached scale returns.
                if (currentFrame < nrFrames * FadeInEnd)
                {
                    float newLerpValue = Mathf.Lerp(1f, MinTimeScale, (currentFrame / (nrFrames * FadeInEnd)));
                    targetEntity.TimeScaleMultiplier = newLerpValue;
                }
                else
                {
                    if (currentFrame > nrFrames * FadeOutStart)
                    {
                        float newlerpValue = Mathf.Lerp(MinTimeScale, 1f, ((currentFrame - (nrFrames * FadeOutStart)) / (nrFrames * (1f - FadeOutStart))));
                        targetEntity.TimeScaleMultiplier = newlerpValue;
                    }
                    else
                    {
                        targetEntity.TimeScaleMultiplier = MinTimeScale;
                    }
                }


                currentFrame++;
                // Yielding null resumes on the next frame, so one loop pass is one frame.
                yield return null;
            }

            targetEntity.TimeScaleMultiplier = cachedTimeScale;
            hitStunnedEntities.Remove(targetEntity);
        }
        System.Collections.IEnumerator TimeTransition(Entity targetEntity, float totalTime)
        {
            hitStunnedEntities.Add(targetEntity);
            float currentTime = 0;
            float cachedTimeScale = targetEntity.TimeScaleMultiplier;
            while (currentTime < totalTime)
            {
                // Same fade shape as FramesTransition, with the fraction taken over elapsed
                // seconds instead of the frame count.
                if (currentTime < totalTime * FadeInEnd)
                {
                    float newLerpValue = Mathf.Lerp(1f, MinTimeScale, (currentTime / (totalTime * FadeInEnd)));
                    targetEntity.TimeScaleMultiplier = newLerpValue;
                }
                else
                {
                    if (currentTime > totalTime * FadeOutStart)
                    {
                        float newlerpValue = Mathf.Lerp(MinTimeScale, 1f, ((currentTime - (totalTime * FadeOutStart)) / (totalTime * (1f - FadeOutStart))));
                        targetEntity.TimeScaleMultiplier = newlerpValue;
                    }
                    else
                    {
                        targetEntity.TimeScaleMultiplier = MinTimeScale;
                    }
                }

                // Advances by DorvinoTime.GetElapsedUITime, not the GetElapsedTime that the other
                // systems here use for their timers.
                currentTime += DorvinoTime.GetElapsedUITime();
                yield return null;
            }
            targetEntity.TimeScaleMultiplier = cachedTimeScale;
            hitStunnedEntities.Remove(targetEntity);
        }
        #endregion
    }
}
