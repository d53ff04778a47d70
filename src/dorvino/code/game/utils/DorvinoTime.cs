/*
 * Global time scaling: static scales callers set, and helpers that multiply Unity's frame or fixed
 * delta time by them. Gameplay time uses GameTimeScale times MasterGameTimeScale, further
 * multiplied by an entity's multiplier and base when one is given, while UI time uses only
 * UITimeScale.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.utils
{
    public static class DorvinoTime
    {
        /// <summary>
        /// Example: game scale 0.5 and master 0.5 give 0.25.
        /// </summary>
        public static float CurrentGameplayTimeScale => GameTimeScale * MasterGameTimeScale;
        
        public static float GameTimeScale = 1.0f;
        public static float UITimeScale = 1.0f;
        
        public static float MasterGameTimeScale = 1.0f;

        public static void SetGameplayTimeScale(float scale)
        {
            GameTimeScale = scale;
        }
        
        public static void SetMasterGameTimeScale(float newScale)
        {
            MasterGameTimeScale = newScale;
        }
        
        public static float GetElapsedUITime()
        {
            // The master scale is not applied, so UI keeps its own pace.
            return GetElapsedTime() * UITimeScale;
        }

        public static float GetEntityGameTimeScale(Entity entity)
        {
            var multiplier = GameTimeScale * MasterGameTimeScale;

            if (entity)
            {
                // Example: game 0.5, master 1, entity multiplier 2 and base 1 give 1.0, normal
                // speed for that entity.
                multiplier *= entity.TimeScaleMultiplier * entity.TimeScaleBase;
            }
            
            return multiplier;
        }
        
        /// <summary>
        /// Callable as entity.GetElapsedGameTime(); a null entity gets only the global scales.
        /// </summary>
        public static float GetElapsedGameTime(this Entity entity)
        {
            var time = GetElapsedTime() * GameTimeScale * MasterGameTimeScale;
            
            if (entity)
            {
                //if the timescale change multiplier is used, it is used relative to the base timescale forwhatever reason
                time *= entity.TimeScaleMultiplier * entity.TimeScaleBase;
            }
            
            return time;
        }

        public static float GetElapsedFixedTime(Entity entity)
        {
            // Same scaling as GetElapsedGameTime, applied to Unity's fixed time step.
            var time = Time.fixedDeltaTime * GameTimeScale * MasterGameTimeScale;
            
            if (entity != null)
            {
                //if the timescale change multiplier is used, it is used relative to the base timescale forwhatever reason
                time *= entity.TimeScaleMultiplier * entity.TimeScaleBase;
            }
            
            return time;
        }

        public static float GetElapsedTime()
        {
            return Time.deltaTime;
        }
    }
}
