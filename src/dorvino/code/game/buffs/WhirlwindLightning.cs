/*
 * Drops lightning bolts near the target while its ZaldezoSecondaryScytheWhirlwind move is active.
 * The start and end events for that move switch stormIsActive on and off. While it is on, each
 * Update adds elapsed game time. Once LightningInterval has passed, it spawns LighningBolt at the
 * first living character found within TargetSearchRadius. OnApply allocates the hit buffer and
 * subscribes to events, and OnRemoved unsubscribes.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class WhirlwindLightning : BuffEffect
    {
        public GameObject LighningBolt;
        public LayerMask CollisionLayer;

        public float TargetSearchRadius = 10f;
        public float LightningInterval = 5f;

        float timelapse;
        /// <summary>
        /// Fixed buffer of 10 filled by OverlapCircleNonAlloc, so at most 10 colliders are examined
        /// per search.
        /// </summary>
        Collider2D[] hits;
        ZaldezoCombatMoves zaldezoCM;
        bool stormIsActive;
        WeatherConditions currentWeather;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            hits = new Collider2D[10];
            zaldezoCM = buffTarget.GetComponent<ZaldezoCombatMoves>();

            buffTarget.RegisterForEvents(OnEntityEvents);
            
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other);
            // Outside the storm the timer neither advances nor resets, so time built up in an
            // earlier storm carries into the next one.
            if (!stormIsActive)
            {
                return;
            }

            switch(eventId)
            {
                case BuffEvent.Update:
                    timelapse += buffTarget.GetElapsedGameTime();
                    if (timelapse >= LightningInterval)
                    {
                        Transform target = CheckAreaAroundZaldezo(buffTarget);

                        // The timer resets only when a target is found. With no living character
                        // in range, the search repeats on every Update until one appears.
                        if (target != null)
                        {
                            timelapse = 0;
                            LighningBolt.Spawn(target.transform.position);
                        }
                    }

                    break;
            }
        }


        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.CombatMoveStarted)
            {
                if (eventArgs is CombatMoveEventArgs arg)
                {
                    if (arg.Settings.Name == "ZaldezoSecondaryScytheWhirlwind")
                    {
                        stormIsActive = true;

                        WeatherEffectsEventArgs weatherActivated = new WeatherEffectsEventArgs();

                        // - Let's set for now Rain, but this might be better set up in the move itself
                        weatherActivated.NewWeatherConditions = WeatherConditions.Rain;
                    }
                }
            }            

            if (eventId == DorvinoEvents.CombatMoveEnded)
            {
                if (eventArgs is CombatMoveEndedEventArgs arg)
                {
                    if (arg.Name == "ZaldezoSecondaryScytheWhirlwind")
                    {
                        // Ending the move stops the bolts but leaves timelapse as it was.
                        stormIsActive = false;
                    }
                }
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }


        /// <summary>
        /// Returns the transform of the first collider on CollisionLayer that has a CharacterState
        /// not in the Dead state, in the order Physics2D reports them, or null if none qualifies.
        /// </summary>
        private Transform CheckAreaAroundZaldezo(Entity buffTarget)
        {
            int hitsNr = Physics2D.OverlapCircleNonAlloc(buffTarget.transform.position, TargetSearchRadius, hits, CollisionLayer);
            for (int i = 0; i < hitsNr; i++)
            {
                if (hits[i] == null)
                    continue;

                var state = hits[i].GetComponent<CharacterState>();
                if (state && !state.HasActiveState(LifecycleState.Dead))
                {
                    return state.transform;
                }
            }
            return null;
        }
    }
}
