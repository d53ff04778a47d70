/*
 * Helpers for animation names, backed by two static collections created on first use: a set of
 * names treated as bloody and a cache of trimmed names. Names gain direction or no-blood suffixes
 * through the postfix fields and GetNoBloodName, and TrimModifiedAnimationName strips one such
 * suffix back off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.game.utils
{
    internal class DorvinoAnimsHelper
    {
        static public string StringUpPostfix = "_up";
        static public string StringDownPostfix = "_down";

        public static HashSet<string> bloodyAnimations;
        public static Dictionary<string, string> trimmedStrings;

        /// <summary>
        /// Exact, case-sensitive match against the set built on the first call; the repeated name
        /// is stored only once.
        /// </summary>
        public static bool IsAnimationBloody(string animation)
        {
            if (bloodyAnimations == null)
            {
                bloodyAnimations = new HashSet<string>();
                bloodyAnimations.Add("death");
                bloodyAnimations.Add("npc_death_violent");
                bloodyAnimations.Add("npc_death_slow");
                bloodyAnimations.Add("yield_fail");
                bloodyAnimations.Add("yield_failure");
                bloodyAnimations.Add("yield_fail");
                bloodyAnimations.Add("die_after_poop");
                bloodyAnimations.Add("die_no_poop");
                bloodyAnimations.Add("bleeding");
                bloodyAnimations.Add("idle_playing_with_children_after_eating_bandits");
            }

            return bloodyAnimations.Contains(animation);
        }

        /// <summary>
        /// E.g. "death" becomes "death_no_blood", which TrimModifiedAnimationName turns back into
        /// "death".
        /// </summary>
        public static string GetNoBloodName(string animation)
        {
            return animation + "_no_blood";
        }

        public static string TrimModifiedAnimationName(string animation)
        {
            // Null and empty names are returned unchanged and are not cached.
            if (string.IsNullOrEmpty(animation))
                return animation;

            string trimmedString = animation;
            if (!TryGetCachedTrimmedString(animation, out trimmedString))
            {
                trimmedString = animation;
                // Each check tests the untrimmed name, and a later match overwrites an earlier
                // one, so at most one suffix is removed: "walk_up" gives "walk", while
                // "walk_up_no_blood" gives "walk_up".
                if (animation.EndsWith("_down"))
                {
                    trimmedString = animation.Substring(0, animation.LastIndexOf("_down"));
                }

                if (animation.EndsWith("_up"))
                {
                    trimmedString = animation.Substring(0, animation.LastIndexOf("_up"));
                }

                if (animation.EndsWith("_noblood"))
                {
                    trimmedString = animation.Substring(0, animation.LastIndexOf("_noblood"));
                }

                if (animation.EndsWith("_no_blood"))
                {
                    trimmedString = animation.Substring(0, animation.LastIndexOf("_no_blood"));
                }

                // Every distinct name stays cached for the life of the program.
                StoreCachedTrimmedString(animation, trimmedString);
            }

            return trimmedString;
        }

        /// <summary>
        /// Only y is checked, against ±0.75 exclusive: (0.6, 0.8) gives "_up", and (1, 0) gives an
        /// empty string.
        /// </summary>
        public static string GetDirectionalPostfix(Vector2 direction)
        {
            if (direction.y > 0.75f)
            {
                return StringUpPostfix;
            }
            if (direction.y < -0.75f)
            {
                return StringDownPostfix;
            }

            return string.Empty;
        }

        private static bool TryGetCachedTrimmedString(string original, out string trimmed)
        {
            trimmed = null;

            if (trimmedStrings == null)
                return false;

            if (trimmedStrings.TryGetValue(original, out trimmed))
            {
                return true;
            }
            return false;
        }

        private static void StoreCachedTrimmedString(string original, string trimmed)
        {
            if (trimmedStrings == null)
            {
                trimmedStrings = new Dictionary<string, string>();
            }

            // Dictionary.Add throws on a repeated key; this only runs after a cache miss for that
            // name.
            trimmedStrings.Add(original, trimmed);
        }
    }
}
