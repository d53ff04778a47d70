/*
 * Randomized selection helpers over sequences, plus an in-place distance sort for collider arrays.
 * The selection methods take the random source as a Func(min, max) so callers can pass
 * Random.Range or their own generator; they assume max is exclusive, so indices land in 0 to count
 * − 1. The sort is a recursive quicksort over an inclusive index range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace dorvino.code.game.utils
{
internal static class IEnumerableExtensions
{
	public static T RandomElement<T>(this IEnumerable<T> array)
	{
		// Count() and ElementAt may each walk the whole sequence, so a lazy source can be
		// enumerated more than once; an empty one returns default.
		if (array.Count() == 0)
			return default;
		var index = Random.Range(0, array.Count());
		return array.ElementAt(index);
	}

    public static T RandomElement<T>(this IEnumerable<T> array, Func<int, int, int> randomFunc)
    {
        if (array.Count() == 0)
            return default;
        var index = randomFunc(0, array.Count());
        return array.ElementAt(index);
    }

    /// <summary>
    /// The second pick is redrawn until it differs from the first by Equals, so the array needs at
    /// least two unequal elements for the loop to end.
    /// </summary>
    public static bool RandomSelectTwo<T>(this T[] array, Func<int, int, int> randomFunc, out T selected_1, out T selected_2)
    {
        if (array.Length < 2)
        {
            selected_2 = selected_1 = default;
            return false;
        }
        selected_1 = array.RandomElement(randomFunc);
        do
        {
            selected_2 = array.RandomElement(randomFunc);
        }
        while (selected_1.Equals(selected_2));

        return true;
    }

	public static List<T> RandomTopX<T>(this IEnumerable<T> list, int count)
	{
		List<T> result = new List<T>();

		// When count covers the whole sequence, all items are returned in their original order,
		// without shuffling.
		if (count >= list.Count())
		{
			result.AddRange(list);
			return result;
		}


		// Draws repeat until count distinct values are collected; equal values in the source count
		// once, since Contains rejects a repeat.
		while (count > 0)
		{
			T random = list.RandomElement(Random.Range);
			if (!result.Contains(random))
			{
				result.Add(random);
				count--;
			}
		}

		return result;
	}

    /// <summary>
    /// With weights 2 and 3 and an exclusive-max random like Random.Range, the draw is 0 to 4;
    /// index 0 gets draws 0 and 1 and index 1 gets 2 to 4.
    /// </summary>
    public static int RandomWeightedIndex<T>(this T[] array, Func<T, int> weightFunc, Func<int, int, int> randomFunc)
    {
        // Weights are summed first, so weightFunc is called twice per element and must return the
        // same value both times.
        int total = 0;
        for (int i = 0; i < array.Length; i++){
            total += weightFunc(array[i]);
        }

        var selectedIndex = randomFunc(0, total);
        int runningWeight = 0;
        for (int i = 0; i < array.Length; i++)
        {
            var weight = weightFunc(array[i]);
            if (weight == 0)
                continue;

            runningWeight += weight;
            // Returns the first slot whose running total exceeds the draw; a zero weight is
            // skipped so it can never be chosen.
            if (runningWeight > selectedIndex)
            {
                return i;
            }
        }
        // Reached only when no running total exceeds the draw, such as when every weight is zero.
        return 0;
    }

    public static T RandomWeightedElement<T>(this IEnumerable<T> enumerable, Func<T, int> weightFunc, Func<int, int, int> randomFunc)
    {
        int total = 0;
        T ret = default;
        foreach (var item in enumerable)
        {
            total += weightFunc(item);
        }

        // As with RandomWeightedIndex, the draw is compared with >, so zero-weight items are not
        // skipped here but can never match a draw.
        var selected = randomFunc(0, total);
        int runningWeight = 0;
        foreach (var item in enumerable)
        {
            runningWeight += weightFunc(item);
            if (runningWeight > selected)
            {
                ret = item;
                break;
            }
        }
        // Stays default when no running total exceeds the draw, for example with an empty
        // sequence.
        return ret;
    }

    /// <summary>
    /// Sorts colliders[start..end], both ends inclusive, by ascending distance from pos; sort a
    /// whole array with start 0 and end Length − 1.
    /// </summary>
    public static void SortByDistance(this Collider2D[] colliders, int start, int end, Vector2 pos)
    {
        if (start < end)
        {
            int partition = Partition(colliders, start, end, pos);

            colliders.SortByDistance(start, partition - 1, pos);
            colliders.SortByDistance(partition + 1, end, pos);
        }
    }

    /// <summary>
    /// Uses the last element as pivot. Example with distances [5, 2, 7, 3]: pivot 3; only 2 is at
    /// most 3, so it swaps to index 0, then the pivot moves to index 1, giving [2, 3, 7, 5] and
    /// returning 1.
    /// </summary>
    private static int Partition(Collider2D[] colliders, int start, int end, Vector2 pos)
    {
        Collider2D pivot = colliders[end];
        int i = start;

        for (int j = start; j < end; j++)
        {
            // Transform positions convert to Vector2 here, so z is ignored.
            if (Vector2.Distance(colliders[j].transform.position, pos) <= Vector2.Distance(pivot.transform.position, pos))
            {
                colliders.Swap(i, j);
                i++;
            }
        }

        colliders.Swap(i, end);

        return i;
    }

    public static void Swap(this Collider2D[] colliders, int i, int j)
    {
        Collider2D temp = colliders[i];
        colliders[i] = colliders[j];
        colliders[j] = temp;
    }
}
}
