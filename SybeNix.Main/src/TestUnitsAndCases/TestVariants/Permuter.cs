using System.Collections.Generic;

namespace SybeNix.Main.TestUnitsAndCases.TestVariants
{
    /// <summary>
    /// Static class used to permute collections.
    /// </summary>
    public static class Permuter
    {
        /// <summary>
        /// Permutes all the items in the collection, to a set of main groups.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="input">The main group.</param>
        /// <returns>A group of main groups.</returns>
        public static IEnumerable<IEnumerable<T>> Permute<T>(IEnumerable<T> input)
        {
            // Yields n! sequences. Duplicate items give duplicate permutations, and an empty input
            // yields none. The input is enumerated many times and must return the same items in
            // the same order each time.
            var index = 0;
            foreach (T item in input)
            {
                var source = input;
                // Fixes this item's position so the recursive call omits exactly this occurrence,
                // even when equal values appear elsewhere.
                var skipIndex = index++;
                
                foreach (IEnumerable<T> permutation in Combiner.Combine<T>(item, Permute<T>(skipper(source, skipIndex))))
                    yield return permutation;
            }
        }

        /// <summary>
        /// Skips an item with a given index.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="input">The group.</param>
        /// <param name="skipIndex">The index.</param>
        /// <returns>A new group with the new item skipped.</returns>
        private static IEnumerable<T> skipper<T>(IEnumerable<T> input, int skipIndex)
        {
            // Skips by position, not by equality, so only one of several equal items is removed.
            var index = 0;
            foreach (T obj in input)
                if (skipIndex != index++)
                    yield return obj;
        }
    }
}
