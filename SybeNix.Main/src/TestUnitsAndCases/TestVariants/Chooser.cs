using System.Collections.Generic;

namespace SybeNix.Main.TestUnitsAndCases.TestVariants
{
    /// <summary>
    /// Static class used to choose items for combinations.
    /// </summary>
    public static class Chooser
    {
        /// <summary>
        /// Chooses items, to create combinations.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="item">The item.</param>
        /// <param name="count">The number of times.</param>
        /// <returns>A group of main groups.</returns>
        public static IEnumerable<IEnumerable<T>> Choose<T>(IEnumerable<T> item, int count)
        {
            // Ordered selection with repetition: {a,b} with count 2 gives aa, ab, ba, bb, which is
            // |item|^count results. A count of zero or less yields nothing. The result is lazy,
            // and item is enumerated again on each pass.
            IEnumerable<IEnumerable<T>> items = new T[0][];
            for (int i = 0; i < count; ++i)
                items = Combiner.Combine<T>(items, CartesianProduct.Combinations<T>(item));
            return items;
        }
    }
}
