/*
 * Runs a channelled heal. At move start it caches the caster's stats and combat moves and spawns
 * an optional VFX. Once heal_start completes, the heal_loop animation loops, while Update heals
 * PerSecAmount per second of game time until health is full or the MaxHealDuration budget runs
 * out, and then requests heal_end once. Being hit during the move switches the caster to the
 * heal_stagger move.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.combat.moves
{
    class CM_BalalaikaRegenHealth : CombatMoveScript
    {
        public float PerSecAmount = 1;
        public GameObject VFX;
        public float MaxHealDuration = 5;

        // Internal fields
        private CharacterStats stats;
        private CombatMoves cm;
        private bool triggeredEndAnim;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();

            stats = sourceEntity.GetComponent<CharacterStats>();
            cm = sourceEntity.GetComponent<CombatMoves>();

            if (VFX)
            {
                VFX.Spawn(sourceEntity.transform);
            }
        }

        void Update()
        {
            // stats stays null until OnCombatMoveStart runs. MaxHealDuration is spent directly on
            // the field, so 5 seconds at 1 per second heals at most about 5 points.
            if (stats && stats.HealthRatio != 1 && MaxHealDuration > 0)
            {
                var elapsedTime = DorvinoTime.GetElapsedGameTime(sourceEntity);
                stats.HealUp(PerSecAmount * elapsedTime, false,false);
                MaxHealDuration -= elapsedTime;
            }
            else if (!triggeredEndAnim)
            {
                // Latched so heal_end is requested once, not on every frame after healing stops.
                triggeredEndAnim = true;
                ChangeEntityAnimation("heal_end", false);
            }
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (animationName == "heal_start" && eventName == "Complete")
            {
                ChangeEntityAnimation("heal_loop", true);
            }
        }
        public override void OnSourceEntityEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSourceEntityEvent(eventId, eventArgs);
            // Event Hit switches the caster into its heal_stagger move.
            if (eventId == DorvinoEvents.Hit)
            {
                cm.ExecuteCombatMove("Staggered", "heal_stagger");
            }
        }
    }
}
