/*
 * Adds LINQ-style helpers: finding an index by predicate, dropping duplicates by a caller-supplied
 * equality lambda, excluding one type, and turning object-valued dictionaries into string-valued
 * ones. The duplicate filter wraps its lambda in the private comparer below, which hashes every
 * element alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.RuntimeBase.Code.Collections;

public static class LinqExtensions
{
    public static int FindIndex<T>(this IEnumerable<T> items, Predicate<T> predicate)
    {
        var counter = 0;
        foreach (var item in items)
        {
            if (predicate.Invoke(item)) return counter;

            counter++;
        }

        // Reached when no element matches, including an empty sequence.
        return -1;
    }

    public static IEnumerable<TSource> DistinctByBy<TSource>(this IEnumerable<TSource> first,
        Func<TSource, TSource, bool> comparer)
    {
        // Order is kept and an element is dropped when the lambda calls it equal to one already
        // kept, e.g. with (a,b)=>a%3==b%3 over 1,4,2 the result is 1,2.
        return first.Distinct(new LambdaComparer<TSource>(comparer));
    }

    public static IEnumerable<T> NotOfType<T, U>(this IEnumerable<T> source)
    {
        return source.Where(t => t is not U);
    }

    public static Dictionary<string, string?>? ToStringStringDictionary(this Dictionary<string, object?>? o)
    {
        if (o == null)
            return null;
        var newDic = new Dictionary<string, string?>();
        foreach (var entry in o) newDic[entry.Key] = entry.Value?.ToString();

        return newDic;
    }

    private class LambdaComparer<T>(Func<T, T, bool> lambdaComparer, Func<T, int> lambdaHash) : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _lambdaComparer = lambdaComparer ?? throw new ArgumentNullException(nameof(lambdaComparer));
        private readonly Func<T, int> _lambdaHash = lambdaHash ?? throw new ArgumentNullException(nameof(lambdaHash));

        /// <summary>
        /// A hash of 0 for every value puts all elements in one bucket, so Distinct must call the
        /// equality lambda on each pair rather than skip mismatched hashes.
        /// </summary>
        public LambdaComparer(Func<T, T, bool> lambdaComparer) : this(lambdaComparer, _ => 0)
        {
        }

        public bool Equals(T? x, T? y)
        {
            return _lambdaComparer(x!, y!);
        }

        public int GetHashCode(T obj)
        {
            return _lambdaHash(obj);
        }
    }
}
