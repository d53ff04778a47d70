/*
 * Turns the weather to rain while applied. On each Update buff event it counts game time, and once
 * LightningInterval has passed it spawns the lightning bolt prefab on the first living
 * CharacterState within TargetSearchRadius on CollisionLayer. The weather in force at apply time
 * is stored and posted back as a StartWeatherEffect event on removal. The hit buffer is made in
 * OnApply and reused by every search.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.engine.systems;
    using dorvino.code.game.behaviours;
    using dorvino.code.game.utils;

    [AddComponentMenu("Dorvino/Buffs/Buff - Add available state")]
    class PerunHornEffects : BuffEffect
    {
        public GameObject LighningBolt;
        public float TargetSearchRadius = 10f;
        public float LightningInterval = 5f;
        public LayerMask CollisionLayer;
        /// <summary>
        /// Game time since the last bolt; reset to 0 only when a bolt is spawned.
        /// </summary>
        float timelapse;
        /// <summary>
        /// Ten slots, so each search sees at most ten colliders.
        /// </summary>
        Collider2D[] hits;
        WeatherConditions currentWeather;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.hits = new Collider2D[10];
            // Captured before switching to rain so OnRemoved can post it back.
            this.currentWeather = DorvinoGame.CurrentGame.MapTransition.CurrentWeather;
            UpdateWeatherConditions();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch (eventId)
            {
                case BuffEvent.Update:
                    this.timelapse += DorvinoTime.GetElapsedGameTime(buffTarget);

                    // If no target is found the timer keeps growing, so the search repeats on
                    // every update until one appears. With an interval of 5 and 5.2 s elapsed, a
                    // bolt spawns and the timer goes to 0, dropping the extra 0.2.
                    if (this.timelapse >= this.LightningInterval)
                    {
                        var target = CheckAreaAroundZaldezo(buffTarget);
                        if (target != null)
                        {
                            timelapse = 0;
                            LighningBolt.Spawn(target.transform.position);
                        }
                    }
                    break;
                default:
                    break;
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            WeatherEffectsEventArgs weatherEffectsEventArgs = new WeatherEffectsEventArgs()
            {
                NewWeatherConditions = this.currentWeather,
            };

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartWeatherEffect, weatherEffectsEventArgs);
        }

        Transform CheckAreaAroundZaldezo(Entity buffTarget)
        {
            int hitCount = Physics2D.OverlapCircleNonAlloc(buffTarget.transform.position, this.TargetSearchRadius, hits, this.CollisionLayer);
            if (hitCount > 0)
            {
                // Returns the first living hit in buffer order, not the nearest.
                for (int i = 0; i < hitCount; i++)
                {
                    if (hits[i] == null)
                    {
                        continue;
                    }

                    var characterState = hits[i].GetComponent<CharacterState>();
                    if (characterState && !characterState.HasActiveState(LifecycleState.Dead))
                    {
                        return characterState.transform;
                    }
                }

            }

            // The default for Transform is null, which the caller treats as no target.
            return default;

        }

        private void UpdateWeatherConditions()
        {
            WeatherEffectsEventArgs weatherEffectsEventArgs = new WeatherEffectsEventArgs()
            {
                NewWeatherConditions = WeatherConditions.Rain,
            };

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartWeatherEffect, weatherEffectsEventArgs);
        }
    }
}
