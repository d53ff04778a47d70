/*
 * Throws a run of knives that grows longer as the thrower's health falls. OnCombatMoveStart picks
 * the run length, and each Complete event of a short throw chains the next throw animation.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using static dorvino.code.game.Strings;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.combat.moves
{
    public class CM_NightingaleThrowKnives : CombatMoveScript
    {
        public int NoOfKnivesLevel_1 = 3;
        public int NoOfKnivesLevel_2 = 4;
        public int NoOfKnivesLevel_3 = 5;

        //--- Internal State
        private int currentKniveCount = 0;
        private int maxKniveCount = 0;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();

            CharacterStats stats = sourceEntity.GetComponent<CharacterStats>();
            // Health tiers: below 0.33 uses level 3, below 0.66 uses level 2, and anything else
            // uses level 1. For example, a ratio of 0.5 picks NoOfKnivesLevel_2, which defaults to
            // 4.
            if (stats.HealthRatio < 0.33) maxKniveCount = NoOfKnivesLevel_3; else
            if (stats.HealthRatio < 0.66) maxKniveCount = NoOfKnivesLevel_2; else
                    maxKniveCount = NoOfKnivesLevel_1;
        }
        
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            
            if (animationName == "throw_knife_short" && eventName == "Complete")
            {
                currentKniveCount++;

                // Each completed short throw adds one to the count, and short throws repeat while
                // the count is below max minus one. With a max of 3, count 1 is below 2 and
                // repeats, count 2 is not, so two short throws come before the recovery throw.
                if (currentKniveCount < maxKniveCount - 1)
                {
                    ChangeEntityAnimation("throw_knife_short");
                }
                else
                {
                    ChangeEntityAnimation("throw_knife_with_recovery");
                }
            }
        }
    }
}
