using System.Collections.Generic;
using System.Linq;

namespace SybeNix.Main.TestUnitsAndCases.TestVariants
{
    /// <summary>
    /// Provides a static class to generate combinations of items.
    /// </summary>
    public static class CartesianProduct
    {
        /// <summary>
        /// Generates all combinations from the input.
        /// </summary>
        /// <typeparam name="T">The input type.</typeparam>
        public static IEnumerable<IEnumerable<T>> Combinations<T>(params IEnumerable<T>[] input)
        {
            // The empty seed makes the first Combine pass the first input's singletons through.
            // For {1,2} and {x,y} the result is [1,x],[1,y],[2,x],[2,y]. Any empty input makes the
            // whole result empty, and so does an empty params array.
            IEnumerable<IEnumerable<T>> empty = new T[0][];
            if (input.Any(items => !items.Any()))
            {
                return empty;
            }
            return input.Aggregate<IEnumerable<T>, IEnumerable<IEnumerable<T>>>(
                empty,
                (current, item) => Combiner.Combine<T>(current, CartesianProduct.combinations<T>(item)));
        }

        /// <summary>
        /// Converts items to separate groups of only one.
        /// </summary>
        /// <typeparam name="T">The held type.</typeparam>
        /// <param name="input">The input.</param>
        /// <returns>The groups, one group for each item.</returns>
        private static IEnumerable<IEnumerable<T>> combinations<T>(IEnumerable<T> input)
        {
            // For example, {1,2} becomes [1],[2].
            return input.Select(item => new[] { item });
        }
    }
}
