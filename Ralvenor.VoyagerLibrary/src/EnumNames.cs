// Other names callers use for members of these enums. They are static members, not enum aliases:
// with duplicate values Enum.ToString()/GetName may return an alias instead of the member's own name.
// They are in the global namespace, so callers that name the enum fully qualified or through a using alias find them.
using CancelMode = Ralvenor.VoyagerLibrary.Core.Common.IO.CancelMode;
using DataCacheUsage = Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage;
using EnumMode = Ralvenor.VoyagerLibrary.Core.Data.EnumMode;
using IdentityControl = Ralvenor.VoyagerLibrary.Core.Data.Common.IdentityControl;
using LogType = Ralvenor.VoyagerLibrary.Core.Logging.LogType;
using NullBehaviour = Ralvenor.VoyagerLibrary.Core.Data.NullBehaviour;

/// <summary>
/// Declares static extension properties on the CancelMode type, so CancelMode.Abort compiles like a
/// member. They are properties, not constants, so they cannot be used as case labels, attribute
/// arguments or default parameter values. If the enum itself declares a member with one of these
/// names, normal lookup finds that member first and the property here is never used.
/// </summary>
public static class CancelModeNames
{
    extension(CancelMode)
    {
        // Eight spellings that all return Continue. None and NONE are separate names because C#
        // names are case sensitive.
        public static CancelMode None => CancelMode.Continue;
        public static CancelMode NONE => CancelMode.Continue;
        public static CancelMode Default => CancelMode.Continue;
        public static CancelMode NoCancel => CancelMode.Continue;
        public static CancelMode DoNotCancel => CancelMode.Continue;
        public static CancelMode CanContinue => CancelMode.Continue;
        public static CancelMode GoOn => CancelMode.Continue;
        public static CancelMode KeepRunning => CancelMode.Continue;
        // Five spellings that all return Cancel.
        public static CancelMode Abort => CancelMode.Cancel;
        public static CancelMode Canceled => CancelMode.Cancel;
        public static CancelMode UserCanceled => CancelMode.Cancel;
        public static CancelMode Kill => CancelMode.Cancel;
        public static CancelMode UserAborts => CancelMode.Cancel;
    }
}

/// <summary>
/// Every name here returns one of the three declared values. CheckWantCache in DataCacheManager
/// only checks the value, so the name a caller picks changes nothing beyond that. This block does
/// not repeat None, which the enum already declares as equal to BypassCache.
/// </summary>
public static class DataCacheUsageNames
{
    extension(DataCacheUsage)
    {
        // Nine names that return Default. Once the manager is configured, enabled and active,
        // CheckWantCache returns true for Default, the same as for UseCache. For example,
        // DataCacheUsage.Both passed in gives true.
        public static DataCacheUsage DefaultCacheUsage => DataCacheUsage.Default;
        public static DataCacheUsage AutomaticFromCommandText => DataCacheUsage.Default;
        public static DataCacheUsage Both => DataCacheUsage.Default;
        public static DataCacheUsage ByKey => DataCacheUsage.Default;
        public static DataCacheUsage Affect => DataCacheUsage.Default;
        public static DataCacheUsage DoesNotAffect => DataCacheUsage.Default;
        public static DataCacheUsage ResultSetUsing => DataCacheUsage.Default;
        public static DataCacheUsage ResultAndAffectAffectedRelations => DataCacheUsage.Default;
        public static DataCacheUsage NoAbsolute => DataCacheUsage.Default;
        // Ten names that return UseCache, including Read, ReadAndWrite and Static, so
        // CheckWantCache allows caching for each of them.
        public static DataCacheUsage Use => DataCacheUsage.UseCache;
        public static DataCacheUsage UseCachedData => DataCacheUsage.UseCache;
        public static DataCacheUsage UseReadOnlyCache => DataCacheUsage.UseCache;
        public static DataCacheUsage CacheOnThisClient => DataCacheUsage.UseCache;
        public static DataCacheUsage ConsultAndFeedCache => DataCacheUsage.UseCache;
        public static DataCacheUsage DataCacheFirst => DataCacheUsage.UseCache;
        public static DataCacheUsage Read => DataCacheUsage.UseCache;
        public static DataCacheUsage ReadAndWrite => DataCacheUsage.UseCache;
        public static DataCacheUsage Retrieve => DataCacheUsage.UseCache;
        public static DataCacheUsage Static => DataCacheUsage.UseCache;
        // Seventeen names that return BypassCache, so CheckWantCache returns false for each. This
        // holds even for names that mention using or updating the cache, such as UseAndRefresh and
        // UseAndUpdateCache.
        public static DataCacheUsage Bypass => DataCacheUsage.BypassCache;
        public static DataCacheUsage DoNotUse => DataCacheUsage.BypassCache;
        public static DataCacheUsage DoNotUseCache => DataCacheUsage.BypassCache;
        public static DataCacheUsage Ignore => DataCacheUsage.BypassCache;
        public static DataCacheUsage IgnoreData => DataCacheUsage.BypassCache;
        public static DataCacheUsage No => DataCacheUsage.BypassCache;
        public static DataCacheUsage Nothing => DataCacheUsage.BypassCache;
        public static DataCacheUsage OutOfScope => DataCacheUsage.BypassCache;
        public static DataCacheUsage AlwaysUpToDate => DataCacheUsage.BypassCache;
        public static DataCacheUsage UseAndRefresh => DataCacheUsage.BypassCache;
        public static DataCacheUsage UseAndInvalidate => DataCacheUsage.BypassCache;
        public static DataCacheUsage UseAndUpdateCache => DataCacheUsage.BypassCache;
        public static DataCacheUsage ConsultAndInvalidateCache => DataCacheUsage.BypassCache;
        public static DataCacheUsage WriteCacheOnly => DataCacheUsage.BypassCache;
        public static DataCacheUsage Update => DataCacheUsage.BypassCache;
        public static DataCacheUsage ReturnDataSetAfterUpdate => DataCacheUsage.BypassCache;
        public static DataCacheUsage ReturnDataSetBeforeUpdate => DataCacheUsage.BypassCache;
    }
}

/// <summary>
/// Two names return Get and six return DontGet. Note that None returns Get, not a "no identity"
/// value.
/// </summary>
public static class IdentityControlNames
{
    extension(IdentityControl)
    {
        public static IdentityControl None => IdentityControl.Get;
        public static IdentityControl On => IdentityControl.Get;
        public static IdentityControl NoIdentity => IdentityControl.DontGet;
        public static IdentityControl DontGetIdentity => IdentityControl.DontGet;
        public static IdentityControl OutputOnly => IdentityControl.DontGet;
        public static IdentityControl StoreEnforce => IdentityControl.DontGet;
        public static IdentityControl Throw => IdentityControl.DontGet;
        public static IdentityControl IgnoreRows => IdentityControl.DontGet;
    }
}

/// <summary>
/// A single extra name: Integer returns Value.
/// </summary>
public static class EnumModeNames
{
    extension(EnumMode)
    {
        public static EnumMode Integer => EnumMode.Value;
    }
}

/// <summary>
/// Thirty-two names return ConvertDefaultValueToDBNull, including zero, empty-string and null
/// variants. Only the last two return ConvertZeroOrNegativeToDBNull, so pick a name from that pair
/// when negative numbers must become DBNull too.
/// </summary>
public static class NullBehaviourNames
{
    extension(NullBehaviour)
    {
        public static NullBehaviour ConvertZeroToDBNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour ConvertDefaultValueToNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DbNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBEmpty => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBEmptyForNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBNullIfEmpty => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DbNullIfEmpty => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DbNullOnEmpty => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBNullIfNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBNullIfNullOrEmpty => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBNullIfValueIsNullOrEmpty => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBNullIfValueIsZero => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBNullIfZero => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DbNullIfZero => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBNullOnIntegerZero => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBNullOnStringEmpty => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DBNullWhenReferenseTypeIsNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour DefaultValue => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour UseDefault => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour EmptyString => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour EmptyStringIfNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour InsertNullReference => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour LeaveDataSetNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour PlaceNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour SetNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour SetVoidOnNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour StoreDbNullIfEmpty => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour StoreDbNullIfZeroOrEmpty => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour ToDBNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour UseDBNull => NullBehaviour.ConvertDefaultValueToDBNull;
        public static NullBehaviour ZeroOrEmptyIsNull => NullBehaviour.ConvertDefaultValueToDBNull;
        // The only two names that return ConvertZeroOrNegativeToDBNull.
        public static NullBehaviour DbNullOnNegative => NullBehaviour.ConvertZeroOrNegativeToDBNull;
        public static NullBehaviour DBNullForZeroOrZeroizedOrNegativeForInteger => NullBehaviour.ConvertZeroOrNegativeToDBNull;
    }
}

/// <summary>
/// Four names that return Info.
/// </summary>
public static class LogTypeNames
{
    extension(LogType)
    {
        public static LogType Information => LogType.Info;
        public static LogType Normal => LogType.Info;
        public static LogType Colored => LogType.Info;
        public static LogType HyperLink => LogType.Info;
    }
}

/// <summary>
/// An enum value's own name: the first member declared with it. Where an enum also names a value by further
/// names (aliases), ToString()/Enum.GetName may return any of them; what is stored, compared, switched on or sent to a
/// page uses this one. In the global namespace, so every caller finds it.
/// </summary>
public static class EnumDeclaredNames
{
    /// <summary>
    /// Caches each value's name after the first lookup, so reflection runs once per distinct value.
    /// Keys are boxed enum values, and Enum.Equals also compares the enum type, so two enums with
    /// the same underlying number keep separate entries. Entries are never removed.
    /// </summary>
    static readonly System.Collections.Concurrent.ConcurrentDictionary<System.Enum, string> Names = new();

    /// <summary>
    /// On a miss it reads every public static field of the value's enum type and takes the first
    /// one equal to the value. The extension properties above are not fields, so they never take
    /// part. For example, DataCacheUsage.None and DataCacheUsage.Bypass both give "BypassCache". A
    /// value with no declared field, such as a cast number, falls back to ToString(). GetOrAdd may
    /// run the lookup twice under contention, but both runs give the same name.
    /// </summary>
    public static string DeclaredName(this System.Enum value) => Names.GetOrAdd(value, key =>
        // GetFields keeps the declaration order, so the first field of the value holds its own name.
        System.Linq.Enumerable.FirstOrDefault(key.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static),
            field => Equals(field.GetValue(null), key))?.Name ?? key.ToString());
}
