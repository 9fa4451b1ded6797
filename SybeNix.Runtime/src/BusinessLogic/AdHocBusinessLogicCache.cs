/*
 * Holds arbitrary values, including null, under string keys in memory; reading an absent key
 * returns the caller's fallback, while a stored null comes back as null.
 */
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic;

public class AdHocBusinessLogicCache
{
    private readonly Dictionary<string, object?> _items = new();

    public void Clear()
    {
        _items.Clear();
    }

    public object? GetValue(string key, object? fallBackValue = null)
    {
        if (!_items.ContainsKey(key))
            return fallBackValue;
        return _items[key];
    }

    public void SetValue(string key, object? value)
    {
        _items[key] = value;
    }
}
