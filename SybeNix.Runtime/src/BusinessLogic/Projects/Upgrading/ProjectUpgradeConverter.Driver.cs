using System.Data.Common;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;

/// <summary>
/// The driver of the upgrade: it reads the stored database version and calls the steps performUpdateToVersionNNN
/// (found by name) one after the other up to latestDatabaseVersion, storing the version after each.
/// </summary>
public sealed partial class ProjectUpgradeConverter
{
    public ProjectUpgradeConverter(Project project, BugTrackerModuleBase bugTrackerModule, bool force)
    {
        _project = project;
        _bugTrackerModule = bugTrackerModule;
        _force = force;
    }

    public bool NeedUpgradeDatabase => CheckNeedUpgradeDatabase(0);

    /// <summary>
    /// A database newer than this program is refused.
    /// </summary>
    public bool CheckNeedUpgradeDatabase(int versionOffset)
    {
        int databaseVersion = currentDatabaseVersion + versionOffset;
        if (databaseVersion > latestDatabaseVersion)
        {
            throw new Exception(string.Format(Resources.ProjectUpgradeConverter_CheckNeedUpgradeDatabase_TooOldClient, databaseVersion, latestDatabaseVersion));
        }
        return databaseVersion < latestDatabaseVersion;
    }

    public void Dispose()
    {
        if (!_disposed)
        {
            _disposed = true;
            // Settings are stored only for a loaded, non-empty project.
            if (!_project.IsEmpty && _project.IsLoaded)
            {
                _project.Settings.Store();
            }
        }
    }

    private int currentDatabaseVersion
    {
        get => ConvertHelper.ToInt32(_project.DataQuerier.ExecuteValue("SELECT [Value] FROM [Settings] WHERE [Name]='DatabaseVersion'",
            new DataCacheInformation("Settings")), 0);
        set
        {
            // Delete then insert keeps a single DatabaseVersion row.
            _project.DataQuerier.ExecuteNonQuery("DELETE FROM [Settings] WHERE [Name]='DatabaseVersion'", new DataCacheInformation("Settings"));
            _project.DataQuerier.ExecuteNonQuery("INSERT INTO [Settings] ([Name], [Value]) VALUES ('DatabaseVersion', @Value)",
                _project.DataQuerier.CreateParameterCollection(_project.DataQuerier.CreateParameter("@Value", value.ToString(System.Globalization.CultureInfo.InvariantCulture))),
                new DataCacheInformation("Settings"));
        }
    }

    private void UpgradeDatabaseCore()
    {
        using (new InternalProjectRecalculationDisabler(_project))
        {
            for (int loopCount = 0; loopCount < MaxLoopRetryCount; loopCount++)
            {
                _totalErrorCount = 0;
                if (_force || NeedUpgradeDatabase)
                {
                    performOneTimeUpdateBefore();
                }

                // A tolerated failure raises the offset, so the next pass starts one step further on.
                int versionOffset = 0;
                while (CheckNeedUpgradeDatabase(versionOffset))
                {
                    try
                    {
                        int oldTotalErrorCount = _totalErrorCount;
                        doUpgradeDatabase(currentDatabaseVersion + versionOffset);
                        versionOffset = _totalErrorCount <= oldTotalErrorCount ? 0 : versionOffset + 1;
                    }
                    catch (TargetInvocationException tex) when (tex.InnerException is DbException dbx)
                    {
                        if (handleGlobalDBException(dbx))
                        {
                            throw;
                        }
                        versionOffset++;
                    }
                }

                // Recalculation runs once after all steps, when forced or when a step asked for it.
                if (_force || _wantPerformOneTimeUpdateAfter)
                {
                    performOneTimeUpdateAfter();
                }

                if (_totalErrorCount <= 0)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Runs the one step after the given version; a null or true result asks for the recalculation afterwards.
    /// </summary>
    private void doUpgradeDatabase(int currentVersion)
    {
        int version = currentVersion + 1;
        string functionName = string.Format("performUpdateToVersion{0:000}", version);
        LogCentral.Current.LogInfo(string.Format("Upgrade converter - About to call function '{0}'.", functionName));
        _project.DataQuerier.CacheManager?.InvalidateData();

        object result = GetType().InvokeMember(functionName,
            BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
            null, this, []);
        if (result == null || ConvertHelper.ToBoolean(result, false))
        {
            _wantPerformOneTimeUpdateAfter = true;
        }

        if (version > currentDatabaseVersion)
        {
            currentDatabaseVersion = version;
        }
    }

    /// <summary>
    /// Counts the error; true (rethrow) once more errors came than allowed.
    /// </summary>
    private bool handleGlobalDBException(Exception dbx)
    {
        LogCentral.Current.LogError("Caught DbException while upgrading project.", dbx);
        _totalErrorCount++;
        return _totalErrorCount > MaxTotalErrorCount;
    }
    /// <summary>
    /// Adds the UniqueID column (a GUID for each row) if the table lacks it.
    /// </summary>
    private void checkAddUniqueID(string tableName)
    {
        if (!_project.DataQuerier.ContainsTableColumn(tableName, "[UniqueID]"))
        {
            _project.DataQuerier.ExecuteNonQuery("ALTER TABLE " + tableName + " ADD [UniqueID] UNIQUEIDENTIFIER");
        }
        // Also fills a column that version 086 adds without IDs (Users).
        _project.DataQuerier.ExecuteNonQuery("UPDATE " + tableName + " SET [UniqueID]=NEWID() WHERE [UniqueID] IS NULL");
    }

    /// <summary>
    /// Adds the columns that record who created and last changed a row, and when (as DBObjectBase reads them).
    /// </summary>
    private void checkAddChangeProtocolFields(string tableName)
    {
        foreach (var (column, type) in new[] { ("[DateCreated]", "DATETIME"), ("[DateModified]", "DATETIME"), ("[UserSamNameCreated]", "NVARCHAR(255)"), ("[UserSamNameModified]", "NVARCHAR(255)") })
        {
            if (!_project.DataQuerier.ContainsTableColumn(tableName, column))
            {
                _project.DataQuerier.ExecuteNonQuery("ALTER TABLE " + tableName + " ADD " + column + " " + type);
            }
        }
    }

    /// <summary>
    /// Adds the columns of items ordered within a hierarchy: the order positions of the parents and the heading numbers.
    /// </summary>
    private void checkAddOrderPositionExtendedColumns(string tableName)
    {
        foreach (var column in new[] { "[ParentHierarchyOrderPositions]", "[HeadingNumbers]" })
        {
            // Callers name the table with its schema ("[dbo].[TestSuits]"); the lookup takes the bare name.
            if (!_project.DataQuerier.ContainsTableColumn(tableName.Replace("[dbo].", string.Empty), column))
            {
                _project.DataQuerier.ExecuteNonQuery("ALTER TABLE " + tableName + " ADD " + column + " NVARCHAR(MAX)");
            }
        }
    }

    private void renameTable(string oldName, string newName)
    {
        _project.DataQuerier.ExecuteNonQuery(_project.ConnectionString.IsVistaDB()
            ? "ALTER TABLE [" + oldName + "] RENAME TO [" + newName + "]"
            : "EXEC sp_rename '" + oldName + "', '" + newName + "'");
    }

    /// <summary>
    /// Whether the table has a primary key (in VistaDB's catalog an index with option 16).
    /// </summary>
    private bool containsPrimaryKey(string tableName)
    {
        string name = tableName.Trim('[', ']');
        object count = _project.ConnectionString.IsVistaDB()
            ? _project.DataQuerier.ExecuteValue("SELECT COUNT(*) FROM [database schema] WHERE [typeId]=2 AND [options]=16 AND [foreignReference] IN (SELECT [objectId] FROM [database schema] WHERE [typeId]=1 AND [name]=@Name)",
                _project.DataQuerier.CreateParameterCollection(_project.DataQuerier.CreateParameter("@Name", name)))
            : _project.DataQuerier.ExecuteValue("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE [CONSTRAINT_TYPE]='PRIMARY KEY' AND [TABLE_NAME]=@Name",
                _project.DataQuerier.CreateParameterCollection(_project.DataQuerier.CreateParameter("@Name", name)));
        return ConvertHelper.ToInt32(count, 0) > 0;
    }
}
