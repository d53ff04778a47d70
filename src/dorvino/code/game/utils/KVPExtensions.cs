/*
 * Treats a float pair as an inclusive range, whichever end is larger; example: (5, 2) contains 2,
 * 3.5 and 5.
 */
using System;
using System.Collections.Generic;

namespace dorvino.code.game.utils
{
    internal static class KVPExtensions
    {
        public static bool Contains(this KeyValuePair<float, float> kvp, float value)
        {
            float min = Math.Min(kvp.Key, kvp.Value);
            float max = Math.Max(kvp.Key, kvp.Value);

            return min <= value && value <= max;
        }
    } 
}
