/*
 * Fires ProjectileCount damager spawn requests after the chosen animation event, with directions
 * spread evenly around a circle. The shots come one every TimeBetweenProjectiles seconds of the
 * caster's game time. The event resets the volley state, and OnUpdate emits the shots, each
 * carrying the next rotated direction.
 */
using UnityEngine;
using static dorvino.code.game.Strings;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.combat.moves
{
    public class CM_SpawnDamagerAroundOnAnimationEvent : CombatMoveScript
    {
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent = string.Empty;

        public int ProjectileCount = 3;
        public float TimeBetweenProjectiles = 0.1f;
        private bool throwing;
        private float elapsed;
        private float projectilesLaunched;
        private float angleBetweenPoints;
        private Vector2 currentPoint;
        private float cos;
        private float sin;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == AnimationEvent)
            {
                throwing = true;
                elapsed = 0;
                projectilesLaunched = 0;
                // Step angle between shots, so 3 projectiles give 120°.
                angleBetweenPoints = 360f / ProjectileCount;
                // Random start point in the square [-1,1]², not normalized. Rotation keeps its
                // length, so every direction in one volley has that same length.
                currentPoint = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                float radianAngle = angleBetweenPoints * Mathf.Deg2Rad;
                cos = Mathf.Cos(radianAngle);
                sin = Mathf.Sin(radianAngle);
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (!throwing)
                return;

            // elapsed is 0 after the event, so the first shot goes out on the next OnUpdate.
            if (elapsed <= 0)
            {
                float xnew = 0f, ynew = 0f;
                // Standard 2D rotation by the step before each spawn, so the first shot is already
                // one step from the random start. With 3 shots, the last one points back at the
                // start direction.
                xnew = currentPoint.x * cos - currentPoint.y * sin;
                ynew = currentPoint.y * cos + currentPoint.x * sin;
                currentPoint = new Vector2(xnew, ynew);
                entity.PostSelfEvent(DorvinoEvents.SpawnDamager, 
                    new SpawnDamagerEventArgs { AttackDirection = currentPoint });
                projectilesLaunched++;

                elapsed = TimeBetweenProjectiles;
                if (projectilesLaunched >= ProjectileCount)
                {
                    throwing = false;
                }
            }
            // Subtracted on the spawn frame too, so the interval counts from that frame.
            elapsed -= DorvinoTime.GetElapsedGameTime(sourceEntity);
        }
    }
}
