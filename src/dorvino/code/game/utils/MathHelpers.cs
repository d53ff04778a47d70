/*
 * Dice and percentage helpers built on UnityEngine.Random.
 */
using UnityEngine;
namespace dorvino.code.game.utils
{
    public class MathHelpers
    {
        /// <summary>
        /// Sums count rolls of 1 to diceType; the +1 is needed because the integer Random.Range
        /// excludes its max. Example: RollDice(2, 6) gives 2 to 12, and count 0 gives 0.
        /// </summary>
        public static int RollDice(int count, int diceType)
        {
            int retVal = 0;
            for (int i = 0; i < count; i++)
            {
                retVal += Random.Range(1, diceType+1);
            }
            return retVal;
        }


        public static int RollDice(int diceType)
        {
            return RollDice(1, diceType);
        }

        //chance 0-100
        public static bool Chance100(float percent)
        {
            // The draw is an integer from 0 to 99, so percent 25 succeeds on 25 of 100 values and
            // 100 or more always succeeds.
            return Random.Range(0, 100) < percent;
        }

        //chance 0-1
        public static bool Chance01(float percent)
        {
            // The float Random.Range includes both ends, so percent 0 never succeeds.
            return Random.Range(0f, 1f) < percent;
        }
    } 
}
