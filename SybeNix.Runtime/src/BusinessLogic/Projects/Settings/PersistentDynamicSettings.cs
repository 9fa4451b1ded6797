/*
 * Keeps named setting values in the [Settings] table. Each row is narrowed to one scope element
 * and, depending on the mode flags, to the current user and machine. Every query and write reuses
 * getSqlWhereString and the matching column assignments in writeToDatabase, so the same rows are
 * found and written. Without caching, reads, writes, deletes and name listings go straight to the
 * database. With caching, the constructor loads all matching rows into a dictionary, sets only
 * mark entries dirty, and doFlush later writes the dirty ones back in a thread-pool work item.
 */
using System.Data;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using BugTrackerApi.Common;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

[DebuggerDisplay("Mode = {_mode}, scope = {_scopeElement}")]
public class PersistentDynamicSettings : IPersistentPairStorage, ISettingsArrayAccess,
    IBugTrackerApiSettingsBackendStorage
{
    /// <summary>
    /// Cached value plus a flag telling doFlush whether it still has to be written; Clone copies
    /// both, so cloned settings keep their pending writes.
    /// </summary>
    [DebuggerDisplay("Dirty = {IsDirty}, value = {Value}")]
    private class DirtyStateObject : ICloneable
    {
        public DirtyStateObject(bool isDirty, object? value)
        {
            IsDirty = isDirty;
            Value = value;
        }

        public bool IsDirty { get; set; }
        public object? Value { get; }

        public object Clone()
        {
            return new DirtyStateObject(IsDirty, Value);
        }
    }

    /// <summary>
    /// Global has the value 0 and the other two are distinct bits, so User | Machine narrows rows
    /// to both the current user and computer, while Global matches only rows with neither column
    /// set.
    /// </summary>
    [Flags]
    public enum SettingsModes
    {
        Global,
        User,
        Machine,
    }

    private readonly Project _project;
    private readonly DBObjectBase? _scopeElement;
    private bool _cacheInMemory;
    private string _computerName;
    /// <summary>
    /// Null when caching is off; the members check this to choose between the dictionary and a
    /// direct database call. Keys are the ToString() of the names passed to the indexer.
    /// </summary>
    private Dictionary<string, DirtyStateObject>? _inMemoryValues;
    private SettingsModes _mode;
    private readonly Lock _thisLock = new();
    private string _userName;

    private IAdoNetQuerier _dataQuerier => _project.DataQuerier;

    private static readonly Lock _typeLock = new();
    /// <summary>
    /// Connection strings whose settings cleanup has already run in this process, shared by all
    /// instances and guarded by _typeLock.
    /// </summary>
    private static readonly HashSet<string> _fixDic = [];

    public PersistentDynamicSettings(Project project, DBObjectBase? scopeElement, bool cacheInMemory = false,
        SettingsModes mode = SettingsModes.Global)
    {
        if (project == null)
        {
            throw new ArgumentNullException(nameof(project));
        }

        _project = project;
        _scopeElement = scopeElement;
        _mode = mode;
        _computerName = Environment.MachineName;
        _userName = Environment.UserDomainName + @"\" + Environment.UserName;
        _cacheInMemory = cacheInMemory;
        if (cacheInMemory)
        {
            // Loads the cache at once, so a cached instance starts from the table's rows as of
            // construction.
            fillFromPersistent();
        }
    }

    public void Flush()
    {
        doFlush(AsynchronousMode.UseCurrent);
    }

    public RetrieveValueDelegate? ExternalValueRetriever { get; set; }

    /// <summary>
    /// Without a cache the names come from the table under the same filter as other queries; with a
    /// cache they are a copy of the dictionary keys taken under the lock, so unflushed new names
    /// are included and rows added to the table after loading are not.
    /// </summary>
    public string[] GetAllNames()
    {
        if (_inMemoryValues == null)
        {
            return DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
                _dataQuerier.ExecuteTable(
                    @"SELECT [Name] FROM [Settings]
                                WHERE 1=1 " + getSqlWhereString(), new DataCacheInformation("Settings")));
        }

        using (_thisLock.EnterScope())
        {
            return new List<string>(_inMemoryValues.Keys).ToArray();
        }
    }

    public void PersistValue(string name, object? value)
    {
        this[name] = value;
    }

    /// <summary>
    /// A stored null and a missing name both give fallBackValue.
    /// </summary>
    public object? RetrieveValue(string name, object? fallBackValue)
    {
        return this[name] ?? fallBackValue;
    }

    public object? RetrieveValue(string name)
    {
        return RetrieveValue(name, null);
    }

    public void DeleteValue(string name)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(name);

        // The row is deleted from the table at once even when caching, and then dropped from the
        // cache, so deletes need no flush.
        RegisterRollbackRefresh();
        checkFixScope();
        _dataQuerier.ExecuteNonQuery(@"DELETE FROM [Settings] WHERE [Name]='" + DBHelper.EscapeSql(name) + "' " +
                                     getSqlWhereString(), new DataCacheInformation("Settings"));

        if (_inMemoryValues == null)
        {
            return;
        }

        using (_thisLock.EnterScope())
        {
            _inMemoryValues.Remove(name);
        }
    }

    /// <summary>
    /// With caching off, get and set go to the table directly; otherwise only the dictionary is
    /// touched and a set is persisted by a later flush.
    /// </summary>
    public object? this[object name]
    {
        get
        {
            if (_inMemoryValues == null)
            {
                return readFromDatabase(name);
            }

            using (_thisLock.EnterScope())
            {
                DirtyStateObject? res;
                return _inMemoryValues.TryGetValue(name.ToString()!, out res) ? res.Value : null;
            }
        }
        set
        {
            if (_inMemoryValues == null)
            {
                writeToDatabase(name, value);
                return;
            }

            using (_thisLock.EnterScope())
            {
                // Overwrites any earlier entry and marks it dirty, so doFlush writes only the
                // latest value.
                _inMemoryValues[name.ToString()!] = new DirtyStateObject(true, value);
            }
        }
    }

    /// <summary>
    /// Returns a snapshot of the cached pairs taken under the lock; it reads the dictionary only.
    /// </summary>
    MyTuple<object, object?>[]? ISettingsArrayAccess.GetAll()
    {
        using (_thisLock.EnterScope())
        {
            return _inMemoryValues!.Select(o => new MyTuple<object, object?>(o.Key, o.Value.Value)).ToArray();
        }
    }

    /// <summary>
    /// Null or empty input does nothing. The lock is held across all sets and the indexer enters
    /// the same Lock again, which System.Threading.Lock allows for the owning thread; with caching,
    /// other locked members cannot observe a partial set.
    /// </summary>
    void ISettingsArrayAccess.SetAll(MyTuple<object, object?>[] all)
    {
        if (all is { Length: > 0 })
        {
            using (_thisLock.EnterScope())
            {
                foreach ((object? key, object? value) in all)
                {
                    this[key] = value;
                }
            }
        }
    }

    public void FlushSynchron()
    {
        // Passes the same mode as Flush.
        doFlush(AsynchronousMode.UseCurrent);
    }

    private void doFlush(AsynchronousMode asynchronousMode)
    {
        // Called on every flush, but RegisterRollbackRefresh does nothing unless caching is on.
        RegisterRollbackRefresh();

        if (_inMemoryValues != null)
        {
            var manager = ThreadPoolManager.Instance;
            manager.QueueWorkItem(
                $"Flushing dyn. settings for '{_scopeElement?.GetType().Name}', ID {_scopeElement?.ID ?? 0}.",
                asynchronousMode, _ =>
                {
                    // The whole write-back runs under the instance lock, so sets made meanwhile
                    // wait and cannot be marked clean without being written. Only IsDirty changes
                    // during the loop, which leaves the dictionary unchanged and the key
                    // enumeration valid; a write that throws leaves that entry and the ones after
                    // it dirty.
                    using (_thisLock.EnterScope())
                    {
                        Dictionary<string, DirtyStateObject>.KeyCollection? keys = _inMemoryValues?.Keys;

                        if (keys != null)
                        {
                            foreach (string key in keys)
                            {
                                DirtyStateObject? o = _inMemoryValues![key];
                                if (o != null && o.IsDirty)
                                {
                                    writeToDatabase(key, o.Value);
                                    o.IsDirty = false;
                                }
                            }
                        }
                    }
                });
        }
    }

    /// <summary>
    /// Deep-copies each entry through DirtyStateObject.Clone, so the copy's dirty flags change
    /// independently; null gives an empty dictionary.
    /// </summary>
    private static Dictionary<string, DirtyStateObject> cloneDictionary(Dictionary<string, DirtyStateObject>? o)
    {
        return o?.Keys.ToDictionary(key => key, key => (DirtyStateObject)o[key]!.Clone()) ?? [];
    }

    public PersistentDynamicSettings Clone(Project project, DBObjectBase? scopeElement)
    {
        using (_thisLock.EnterScope())
        {
            // The constructor runs first and, when caching, loads the new scope's rows from the
            // table; the initializer then replaces that cache with a copy of this instance's
            // entries, dirty flags included, and copies the user and computer names captured here.
            return new PersistentDynamicSettings(project, scopeElement, _cacheInMemory, _mode)
            {
                _cacheInMemory = _cacheInMemory,
                _computerName = _computerName,
                _inMemoryValues = _inMemoryValues == null ? null : cloneDictionary(_inMemoryValues),
                _mode = _mode,
                _userName = _userName,
            };
        }
    }

    private void RegisterRollbackRefresh()
    {
        // Only cached instances register: if a release review transaction is current for the
        // project, fillFromPersistent is handed to its OnRollbackRefresh together with this
        // instance.
        if (_cacheInMemory)
        {
            ReleaseReviewTransaction.Current(_project)
                ?.OnRollbackRefresh(this, fillFromPersistent);
        }
    }

    /// <summary>
    /// Builds the filter appended after WHERE 1=1 or a name condition; it begins with AND so it can
    /// be concatenated directly. Example: mode User with a non-empty, non-Project scope element
    /// gives UserName equal to the escaped user, ComputerName null or empty, ScopeElementID equal
    /// to the element's ID and Scope equal to its type name.
    /// </summary>
    private string getSqlWhereString()
    {
        string result;
        if (_mode == SettingsModes.Global)
        {
            result = @"
                        AND ([UserName] IS NULL OR [UserName]='')
                        AND ([ComputerName] IS NULL OR [ComputerName]='')";
        }
        else
        {
            string s = string.Empty;
            if ((_mode & SettingsModes.User) != 0)
            {
                s += "AND ([UserName]='" + DBHelper.EscapeSql(_userName) + "')";
            }
            else
            {
                s += "AND ([UserName] IS NULL OR [UserName]='')";
            }

            if ((_mode & SettingsModes.Machine) != 0)
            {
                s += "AND ([ComputerName]='" + DBHelper.EscapeSql(_computerName) + "')";
            }
            else
            {
                s += "AND ([ComputerName] IS NULL OR [ComputerName]='')";
            }

            result = s;
        }

        // A null element, or an empty one that is not a Project, selects unscoped rows; an empty
        // Project still filters by its ID.
        if (_scopeElement == null || (DBObjectBase.IsNullOrEmpty(_scopeElement) && _scopeElement is not Project))
        {
            result += @" AND [ScopeElementID] IS NULL
                       AND [Scope] IS NULL";
        }
        else
        {
            if (_scopeElement is Project)
            {
                // Project rows also match the Scope value 'RuntimeType', while writeToDatabase
                // writes the type name, so updating such a row rewrites its Scope.
                result +=
                    $@" AND [ScopeElementID] = {_scopeElement.ID}
                       AND ([Scope]= '{_scopeElement.GetType().Name}' OR [Scope]='RuntimeType')";
            }
            else
            {
                result +=
                    $@" AND [ScopeElementID] = {_scopeElement.ID}
                       AND [Scope]= '{_scopeElement.GetType().Name}'";
            }
        }

        return result;
    }

    private void fillFromPersistent()
    {
        using (_thisLock.EnterScope())
        {
            checkFixScope();
            // Replacing the dictionary drops any entries not yet flushed. Each loaded row becomes
            // a clean entry holding the Value column as a string, and a later row with the same
            // name overwrites an earlier one.
            _inMemoryValues = new Dictionary<string, DirtyStateObject>();
            DataTable? table = _dataQuerier.ExecuteTable(@"SELECT *
                        FROM [Settings]
                        WHERE 1=1
                        " + getSqlWhereString(), new DataCacheInformation("Settings"));
            if (table is not null)
            {
                foreach (DataRow row in table.AsEnumerable())
                {
                    DBHelper.ReadField(out string? name, row["Name"]);
                    DBHelper.ReadField(out string? value, row["Value"]);
                    _inMemoryValues[name!] = new DirtyStateObject(false, value);
                }
            }
        }
    }

    private object? readFromDatabase(object name)
    {
        // Returns the Value of a matching row as the querier gives it, without conversion; if
        // several rows match the filter, TOP 1 picks one.
        return _dataQuerier.ExecuteValue($@"SELECT TOP 1 [Value]
                    FROM [Settings]
                    WHERE [Name]='{DBHelper.EscapeSql(name.ToString())}'
                    {getSqlWhereString()}", new DataCacheInformation("Settings"));
    }

    private void writeToDatabase(object name, object? value)
    {
        checkFixScope();
        using (IAdoNetUpdater updater = _dataQuerier.CreateUpdater())
        {
            updater.Open(new DataCacheInformation("Settings"),
                $@"SELECT TOP 1 *
                        FROM [Settings]
                        WHERE [Name]='{DBHelper.EscapeSql(name.ToString())}'
                        {getSqlWhereString()}
                        ");
            // Upsert: the filtered TOP 1 query finds the existing row for this name and scope,
            // otherwise a new row is added; every key column is then set so the row matches the
            // same filter on the next read.
            DataRow? row = updater.Row ?? updater.AddNewRow();
            row["Name"] = DBHelper.WriteField(name);
            row["Value"] = DBHelper.WriteField(value);

            // The scope check here matches the query filter. An empty Project is written and read
            // by its ID.
            if (_scopeElement == null || (DBObjectBase.IsNullOrEmpty(_scopeElement) && _scopeElement is not Project))
            {
                row["Scope"] = DBNull.Value;
                row["ScopeElementID"] = DBNull.Value;
            }
            else
            {
                row["Scope"] = DBHelper.WriteField(_scopeElement!.GetType().Name);
                row["ScopeElementID"] = DBHelper.WriteField(_scopeElement.ID);
            }

            // These mirror the mode flags in getSqlWhereString: an unset flag stores null, which
            // the filter's IS NULL branch matches.
            row["ComputerName"] = DBHelper.WriteField((_mode & SettingsModes.Machine) != 0 ? _computerName : null);
            row["UserName"] = DBHelper.WriteField((_mode & SettingsModes.User) != 0 ? _userName : null);

            updater.Update(IdentityControl.DontGetIdentity);
        }
    }

    private void checkFixScope()
    {
        // The static lock makes the check and the cleanup one step across instances, so concurrent
        // first calls on one connection string run the cleanup once; the string is recorded only
        // after CleanupSettings returns, so a throwing cleanup is tried again next time.
        using (_typeLock.EnterScope())
        {
            if (_fixDic.Contains(_dataQuerier.ConnectionString?.ConnectionString!))
            {
                return;
            }

            SettingsHelper.CleanupSettings(_dataQuerier, _dataQuerier.ConnectionString!.IsVistaDB());
            _fixDic.Add(_dataQuerier.ConnectionString!.ConnectionString!);
        }
    }

    /// <summary>
    /// Marks a value as already persisted, so doFlush skips it; nothing happens when caching is
    /// off.
    /// </summary>
    internal void RefreshPersistedValue(string name, object? value)
    {
        using (_thisLock.EnterScope())
        {
            if (_inMemoryValues != null)
            {
                _inMemoryValues[name] = new DirtyStateObject(false, value);
            }
        }
    }
}
