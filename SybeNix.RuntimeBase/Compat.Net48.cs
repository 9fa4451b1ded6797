#if NETFRAMEWORK
namespace System.Collections.Generic
{
    /// <summary>The dictionary look-up with a fallback that net48 lacks.</summary>
    internal static class RuntimeBaseNet48CollectionExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default) =>
            dictionary.TryGetValue(key, out var value) ? value : defaultValue;
    }
}
#endif
