/*
 * Async-aware sequence helpers. WhereAsync runs every predicate at once and collects the matches,
 * while ForEachAsync awaits one action at a time. ToListAsync and WhenAll gather task results.
 */
using System.Collections.Concurrent;

namespace QuickUploader.RuntimeBase.Sys;

/// <summary>
/// This static class provides LINQ extension methods.
/// </summary>
/// <seealso cref="https://stackoverflow.com/questions/12825120/whereasync-is-it-possible"/>
/// <seealso cref="https://stackoverflow.com/questions/15136542/parallel-foreach-with-asynchronous-lambda/15136601#15136601"/>
/// <seealso cref="https://stackoverflow.com/questions/23310331/asynchronous-processing-in-lambda-projection/23310517#23310517"/>
internal static class LinqExtensions
{
    /// <summary>
    /// A null source counts as having no elements. Without a predicate this means empty; with one
    /// it means no element matches.
    /// </summary>
    public static bool None<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate = null)
    {
        return source is null || (predicate is null ? !source.Any() : !source.Any(predicate));
    }

    public static async Task<IEnumerable<T>> WhenAll<T>(this IEnumerable<Task<T>> tasks)
    {
        // ReSharper disable once RedundantAwaitBeforeReturn
        return await Task.WhenAll(tasks);
    }

    public static async Task<IEnumerable<T>> WhereAsync<T>(this IEnumerable<T> source, Func<T, Task<bool>> predicate)
    {
        var results = new ConcurrentQueue<T>();

        // Every predicate starts before any is awaited, so matches are queued in completion order,
        // not source order. ConcurrentQueue tolerates continuations enqueuing from different
        // threads.
        await Task.WhenAll(source.Select(async x => 
        {
            if (await predicate(x))
            {
                results.Enqueue(x);
            }
        }));

        return results;
    }

    public static async Task ForEachAsync<T>(this IEnumerable<T> enumerable,
        Func<T, Task> action, CancellationToken cancellationToken = default(CancellationToken))
    {
        // Items run strictly one after another; cancellation is checked before each item, not
        // during an action.
        foreach (var item in enumerable)
        {
            // ReSharper disable once MethodSupportsCancellation
            cancellationToken.ThrowIfCancellationRequested();
            await action(item);
        }
    }

    public static async Task<List<T>> ToListAsync<T>(this IEnumerable<Task<T>> This)
    {
        // Enumerating once here creates every task before the first await. Results are then
        // collected in source order, and the first faulted task in that order throws.
        var list = This.ToList();
        var results = new List<T>();
        foreach (var task in list)
        {
            results.Add(await task);
        }

        return results;
    }
}
