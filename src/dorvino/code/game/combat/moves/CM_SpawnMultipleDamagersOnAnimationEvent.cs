/*
 * Emits ProjectileCount plain SpawnDamager events after the chosen animation event, spaced
 * TimeBetweenProjectiles seconds of the caster's game time apart, with no direction attached.
 */
using static dorvino.code.game.Strings;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.combat.moves
{
    class CM_SpawnMultipleDamagersOnAnimationEvent : CombatMoveScript
    {
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent = string.Empty;

        public int ProjectileCount = 3;
        public float TimeBetweenProjectiles = 0.1f;
        private bool throwing;
        private float elapsed;
        private float projectilesLaunched;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == AnimationEvent)
            {
                // Restarts the volley from zero even if one is still running.
                throwing = true;
                elapsed = 0f;
                projectilesLaunched = 0;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (!throwing)
                return;

            // With the defaults of 3 and 0.1, shots go out on the first update after the event and
            // about 0.1 s and 0.2 s later.
            if (elapsed <= 0)
            {
                entity.PostSelfEvent(DorvinoEvents.SpawnDamager);
                projectilesLaunched++;
                
                elapsed = TimeBetweenProjectiles;
                if (projectilesLaunched >= ProjectileCount)
                {
                    throwing = false;
                }
            }

            // Decremented every update, shot frames included.
            elapsed -= DorvinoTime.GetElapsedGameTime(sourceEntity);
        }
    }
}
