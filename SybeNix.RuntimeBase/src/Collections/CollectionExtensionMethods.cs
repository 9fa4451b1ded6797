using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SybeNix.RuntimeBase.Code.Collections;

public static class CollectionExtensionMethods
{
    /// <summary>
    /// Determines whether a sequence is null or contains no elements.
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    /// <param name="source">The IEnumerable to check for empty.</param>
    /// <returns>True if the source sequence is null or contains no elements.</returns>
    /// <remarks>
    /// This method is very similar to Enumerable.Any() in .Net 3.5, except the
    /// source sequence is checked for null, rather than throwing an 
    /// ArgumentNullException.
    /// </remarks>
    public static bool Empty<TSource>(this IEnumerable<TSource> source)
    {
        // Never throws on a null source; note that Any may enumerate the first element of a lazy
        // sequence.
        return (source is null) || (!source.Any());
    }

    /// <summary>
    /// Determines if the given collection of elements contains no entries.
    /// </summary>
    public static bool None<TSource>(this IEnumerable<TSource> source)
    {
        return (source is null) || (!source.Any());
    }

    /// <summary>
    /// Determines whether no element of a sequence satisfies a condition.
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    /// <param name="source">A sequence whose elements to apply the predicate to.</param>
    /// <param name="predicate">A function to test each element for a condition.</param>
    /// <returns>
    /// True if the source sequence is null or no element passes the test in the specified predicate.
    /// </returns>
    /// <remarks>
    /// This method is very similar to Enumerable.Any() in .Net 3.5, except the
    /// source sequence is checked for null, rather than throwing an 
    /// ArgumentNullException.
    /// </remarks>
    public static bool None<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
    {
        return (source is null) || (!source.Any(predicate));
    }

    public static string JoinToString(this IEnumerable<int> source, string separator)
    {
        var sb = new StringBuilder();
        foreach (var o in source)
        {
            // The separator is only written once something is in the builder, so an empty source
            // gives an empty string.
            if (sb.Length > 0)
            {
                sb.Append(separator);
            }

            sb.Append(o);
        }

        return sb.ToString();
    }

    public static void InsertBefore<T>(this List<T> list, T insertBeforeElement, T elementToInsert) where T : class
    {
        // A null anchor, or one not in the list (IndexOf returns -1), inserts at the front.
        var indexOfBefore = insertBeforeElement == null ? 0 : Math.Max(0, list.IndexOf(insertBeforeElement));
        list.Insert(indexOfBefore, elementToInsert);
    }

    public static void InsertBefore<T>(this List<T> list, T insertBeforeElement, IEnumerable<T> elementsToInsert)
        where T : class
    {
        var indexOfBefore = insertBeforeElement == null ? 0 : Math.Max(0, list.IndexOf(insertBeforeElement));
        list.InsertRange(indexOfBefore, elementsToInsert);
    }

    public static void InsertAfter<T>(this List<T> list, T insertAfterElement, T elementToInsert) where T : class
    {
        // A null or missing anchor resolves to index 0, so the element goes in after the first
        // item, e.g. a list of [a, b] gives [a, x, b].
        var indexOfAfter = insertAfterElement == null ? 0 : Math.Max(0, list.IndexOf(insertAfterElement));
        indexOfAfter++;
        // Only false when the list is empty: index 1 on an empty list would throw, so the element
        // is appended instead.
        if (indexOfAfter <= list.Count)
        {
            list.Insert(indexOfAfter, elementToInsert);
        }
        else
        {
            list.Add(elementToInsert);
        }
    }

    public static void InsertAfter<T>(this List<T> list, T insertAfterElement, IEnumerable<T> elementsToInsert)
        where T : class
    {
        // Same anchor rules as the single-element overload; on an empty list the range is
        // appended.
        var indexOfAfter = insertAfterElement == null ? 0 : Math.Max(0, list.IndexOf(insertAfterElement));
        indexOfAfter++;
        if (indexOfAfter <= list.Count)
        {
            list.InsertRange(indexOfAfter, elementsToInsert);
        }
        else
        {
            list.AddRange(elementsToInsert);
        }
    }

    public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue fallBack = default)
        where TKey : notnull
    {
        // A null dictionary returns the fallback instead of throwing.
        if (dic is null || dic.Count <= 0)
        {
            return fallBack;
        }

        // A null key still throws here when the dictionary has entries.
        return dic.GetValueOrDefault(key, fallBack);
    }
}
