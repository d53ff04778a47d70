/*
 * Kills its entity once Duration seconds of game time have built up, by dealing 10000 pure damage.
 * The damage repeats each update until the entity reports dead, and a Duration of zero kills on
 * the first update.
 */
using UnityEngine;

using PixelCrushers.DialogueSystem;

using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class KillAfterTime : DorvinoBehaviour
    {
        public float Duration;

        private float elapsed;

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (Entity.IsDead)
            {
                return;
            }

            elapsed += DorvinoTime.GetElapsedGameTime(entity);

            if (elapsed >= Duration)
            {
                CombatRules.DealPureDamage(entity, 10000.0f, Vector2.zero, Vector2.zero, false, false, false, "KillAfterTime");
            }
        }
    }
}
