/*
 * Removal helpers for string lists that return quietly instead of acting on a null or empty entry
 * or an index at or past the end.
 */
using System.Collections.Generic;

namespace dorvino.code.game.utils
{
    public static class ListExtensions
    {
        public static void RemoveSafe(this List<string> list, string entry)
        {
            if (string.IsNullOrEmpty(entry))
                return;

            if (!list.Contains(entry))
                return;

            // Remove drops only the first matching entry.
            list.Remove(entry);
        }

        public static void RemoveIndexSafe(this List<string> list, int index)
        {
            if (list.Count <= index)
                return;

            list.RemoveAt(index);
        }
    }
}
