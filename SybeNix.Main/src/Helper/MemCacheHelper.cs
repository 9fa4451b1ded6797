using System.Runtime.CompilerServices;

namespace SybeNix.Main.Helper;

/// <summary>Keys of the objects kept in the host's memory cache (<c>MainHost.MemCacheManager</c>).</summary>
public static class MemCacheHelper
{
    /// <summary>
    /// A key for what the calling member caches for the scope (an ID, or a tuple of the values that name it), so that
    /// two members caching for the same scope keep apart.
    /// </summary>
    public static string MakeKey(object scope, [CallerMemberName] string purpose = null) =>
        string.Concat(purpose, ":", Convert.ToString(scope, System.Globalization.CultureInfo.InvariantCulture));
}
