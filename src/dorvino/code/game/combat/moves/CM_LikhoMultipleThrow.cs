using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects.datatypes;

using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.engine;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_LikhoMultipleThrow : CombatMoveScript
    {
        /// <summary>
        /// Counts completed throws; it is reset when the move starts.
        /// </summary>
        private int currentKniveCount = 0;
        private int maxKniveCount = 0;
        /** 
         * Make at least so few knives  
         */
        public int NoOfKnivesLevel_1 = 3;
        public int NoOfKnivesLevel_2 = 4;
        public int NoOfKnivesLevel_3 = 5;
        /// <summary>
        /// Knife count scales with lost health: below 33% health uses level 3, below 66% level 2,
        /// otherwise level 1.
        /// </summary>
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            currentKniveCount = 0;
            /* we should determine max kniv number before starting */
            var stats = sourceEntity.GetComponent<CharacterStats>();
            if (stats.HealthRatio < 0.33)
            {
                maxKniveCount = NoOfKnivesLevel_3;
            }
            else if (stats.HealthRatio < 0.66)
            {
                maxKniveCount = NoOfKnivesLevel_2;
            }
            else
            {
                maxKniveCount = NoOfKnivesLevel_1;
            }
        }
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            /* laugh starts the whole move */
            if (animationName == "laugh" && eventName == Strings.AnimationEvents.Complete)
            {
                /*after laughing, we throw a knive */
                ChangeEntityAnimation("short_ranged_throw");
            }
            if (animationName == "short_ranged_throw" && eventName == Strings.AnimationEvents.Complete)
            {
                /*there should be another knive */
                currentKniveCount++;
                // The recovery variant also throws, so the loop stops one early; with
                // maxKniveCount 3, throws 1 and 2 repeat and the third ends with recovery, giving
                // 3 in total.
                if (currentKniveCount < maxKniveCount-1)
                {
                    /* throw another one */
                    ChangeEntityAnimation("short_ranged_throw");
                }
                else {
                    /* this was the last one */
                    ChangeEntityAnimation("short_ranged_throw_with_recovery");
                }
            }
        }
    }
}
