/*
 * Runs the same circular volley as CM_SpawnDamagerAroundOnAnimationEvent. After the chosen
 * animation event, OnUpdate posts ProjectileCount SpawnDamager events. Their directions come from
 * a random start point rotated by 360 / ProjectileCount for each shot. TimeBetweenProjectiles
 * defaults to 0 here.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.engine;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.combat.moves
{
    public class CM_SpawnProjectilesOnEvent : CombatMoveScript
    {
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent = string.Empty;

        public float Angle = 45;
        public int ProjectileCount = 3;
        public float TimeBetweenProjectiles = 0;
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
                // Step angle, so 4 projectiles give 90°.
                angleBetweenPoints = 360f / ProjectileCount;
                // Not normalized; the rotation keeps this length for every shot in the volley.
                currentPoint = new Vector2(Random.Range(-1f,1f), Random.Range(-1f, 1f));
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

            // With an interval of 0, elapsed goes negative after the subtraction below, so one
            // shot leaves per update.
            if (elapsed <= 0)
            {
                float xnew = 0f, ynew = 0f;
                // Rotated before posting. Starting from (1,0) with 4 shots gives (0,1), (-1,0),
                // (0,-1), then (1,0).
                xnew = currentPoint.x * cos - currentPoint.y * sin;
                ynew = currentPoint.y * cos + currentPoint.x * sin;
                currentPoint = new Vector2(xnew, ynew);
                entity.PostSelfEvent(DorvinoEvents.SpawnDamager, new SpawnDamagerEventArgs { AttackDirection = currentPoint});
                projectilesLaunched++;

                // Counting stops the volley once ProjectileCount shots have been posted.
                elapsed = TimeBetweenProjectiles;
                if (projectilesLaunched >= ProjectileCount)
                {
                    throwing = false;
                }
            }

            elapsed -= DorvinoTime.GetElapsedGameTime(sourceEntity);
        }
    }
}
