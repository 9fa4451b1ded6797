using System.Collections.Generic;
using System.Linq;

namespace SybeNix.Main.TestUnitsAndCases.TestVariants
{
    /// <summary>
    /// Provides a static class for compining Groups.
    /// </summary>
    public static class Combiner
    {
        /// <summary>
        /// Combines a set of groups, to be used to calculate cartesian products.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="a">The first main group.</param>
        /// <param name="b">The second main group, if the first is empty.</param>
        /// <returns>The main group.</returns>
        public static IEnumerable<IEnumerable<T>> Combine<T>(IEnumerable<IEnumerable<T>> a, IEnumerable<IEnumerable<T>> b)
        {
            // Every group of a is joined with every group of b. For a = {[1],[2]} and b =
            // {[x],[y]} the result is [1,x],[1,y],[2,x],[2,y]. An empty a passes b through
            // unchanged, which starts an aggregation. b is enumerated again for each group of a,
            // so it must be repeatable.
            bool found = false;
            foreach (var groupa in a)
            {
                found = true;
                foreach (var e in b)
                    yield return Combiner.Append<T>(groupa, e);
            }
            // If a is non-empty but b is empty, nothing is produced.
            if (!found)
                foreach (var e in b)
                    yield return e;
        }

        /// <summary>
        /// Combines a group with a main group.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="a">The first main group.</param>
        /// <param name="b">The main group, if the other group is empty.</param>
        /// <returns>The main group.</returns>
        public static IEnumerable<IEnumerable<T>> Combine<T>(IEnumerable<T> a, IEnumerable<IEnumerable<T>> b)
        {
            // An empty b yields a on its own, so a is never lost.
            bool found = false;
            foreach (var group in b)
            {
                found = true;
                yield return Combiner.Append<T>(a, group);
            }

            if (!found)
                yield return a;
        }

        /// <summary>
        /// Combines a main group with a group.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="a">The main group.</param>
        /// <param name="b">The other group, if the main group is empty.</param>
        /// <returns>The main group.</returns>
        public static IEnumerable<IEnumerable<T>> Combine<T>(IEnumerable<IEnumerable<T>> a, IEnumerable<T> b)
        {
            bool found = false;
            foreach (var group in a)
            {
                found = true;
                yield return Combiner.Append<T>(group, b);
            }

            if (!found)
                yield return b;
        }

        /// <summary>
        /// Combines an item with a main group.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="a">The first main group.</param>
        /// <param name="b">The main group, if the other group is empty.</param>
        /// <returns>The main group.</returns>
        public static IEnumerable<IEnumerable<T>> Combine<T>(T a, IEnumerable<IEnumerable<T>> b)
        {
            // Prefixes a to each group. With no groups it yields [a], which ends the recursion in
            // Permuter.
            bool found = false;
            foreach (var group in b)
            {
                found = true;
                yield return Combiner.Append<T>(a, group);
            }

            if (!found)
                yield return new[] { a };
        }
        
        /// <summary>
        /// Combines a main group with an item.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="a">The main group.</param>
        /// <param name="b">The other group.</param>
        /// <returns>The main group.</returns>
        public static IEnumerable<IEnumerable<T>> Combine<T>(IEnumerable<IEnumerable<T>> a, T b)
        {
            // Suffixes b to each group. With no groups it yields [b].
            bool found = false;
            foreach (var group in a)
            {
                found = true;
                yield return Combiner.Append<T>(group, b);
            }

            if (!found)
                yield return new[] { b };
        }

        /// <summary>
        /// Adds an item to a group.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="a">The first item.</param>
        /// <param name="b">The second item.</param>
        /// <returns>The group.</returns>
        public static IEnumerable<T> Group<T>(T a, T b)
        {
            yield return a;
            yield return b;
        }

        /// <summary>
        /// Appends an item to a group.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="a">The item.</param>
        /// <param name="b">The group.</param>
        /// <returns>The group.</returns>
        public static IEnumerable<T> Append<T>(T a, IEnumerable<T> b)
        {
            // All results are lazy: the source sequences are read only when the result is
            // enumerated.
            yield return a;
            foreach (var e in b)
                yield return e;
        }

        /// <summary>
        /// Appends an item to a group.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="a">The group.</param>
        /// <param name="b">The item.</param>
        /// <returns>The group.</returns>
        public static IEnumerable<T> Append<T>(IEnumerable<T> a, T b)
        {
            foreach (var e in a)
                yield return e;
            yield return b;
        }

        /// <summary>
        /// Appends a group to a group.
        /// </summary>
        /// <typeparam name="T">The stored type.</typeparam>
        /// <param name="a">The first group.</param>
        /// <param name="b">The second group.</param>
        /// <returns>The group.</returns>
        public static IEnumerable<T> Append<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            foreach (var e in a)
                yield return e;
            foreach (var e in b)
                yield return e;
        }
    }
}
