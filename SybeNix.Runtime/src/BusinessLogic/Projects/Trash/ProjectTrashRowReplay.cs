/*
 * Writes snapshot rows back into their live tables inside the current project transaction. Replay
 * sorts the tables into the planning order and strips the last-performed pointers from TestRuns
 * rows into a side list. It then hands each table to ReplayTable, which checks the snapshot layout
 * against the live schema and converts each value to the column type. Rows already stored with
 * identical values are skipped, a differing row aborts the replay, and missing rows are inserted
 * with their original identity values. Once every table is written, the stripped pointers are
 * restored with UPDATE statements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

internal static class ProjectTrashRowReplay
{
    static readonly string[] singleId = ["ID"];
    /// <summary>
    /// The position in this list is the replay rank, and tables not listed sort after all of these.
    /// </summary>
    static readonly string[] planningParentsFirst =
    [
        // Child rows are written in the original parent-before-child order.
        "TestContainers", "TestPlans", "TestEnvironments", "TestRuns",
        "RunnableTestSuits", "RunnableTestCases", "RunnableTestCaseVariants",
        "RunnableTestCaseVariantValues", "RunnableTestCaseQuickRows",
        "RunnableTestCaseQuickCells", "RunnableTestCaseResultItems",
        "RunnableTestCaseResultItemDetails", "RunnableTestCaseResultItemDetailCells"
    ];
    /// <summary>
    /// The key columns used to find an already stored copy of a snapshot row. A table name missing
    /// from this map, which is matched case-sensitively, aborts the replay.
    /// </summary>
    static readonly IReadOnlyDictionary<string, string[]> keys =
        new Dictionary<string, string[]>(StringComparer.Ordinal)
    {
        ["TestContainers"] = singleId,
        ["TestPlans"] = singleId,
        ["TestEnvironments"] = singleId,
        ["ExploratorySessions"] = singleId,
        ["ExploratoryEntries"] = singleId,
        ["ExploratoryEvidence"] = ["EntryID"],
        ["TestRuns"] = singleId,
        ["ObjectComments"] = singleId,
        ["BugTrackerItems"] = singleId,
        ["RunnableTestSuits"] = singleId,
        ["RunnableTestCases"] = singleId,
        ["RunnableTestCaseVariants"] = singleId,
        ["RunnableTestCaseVariantValues"] = singleId,
        ["RunnableTestCaseQuickRows"] = singleId,
        ["RunnableTestCaseQuickCells"] = singleId,
        ["RunnableTestCaseResultItems"] = singleId,
        ["RunnableTestCaseResultItemDetails"] = singleId,
        ["RunnableTestCaseResultItemDetailCells"] = singleId,
        ["RunnableTestCaseDependencies"] = singleId,
        ["RunnableTestCaseAssignments"] = ["RunnableTestCaseID"],
        ["RetestCaseOrigins"] = ["RunnableTestCaseID"],
        ["RetestVariantOrigins"] = ["RunnableTestCaseVariantID"],
        ["RetestRunProvenance"] = ["TestRunID"],
        ["RetestCreations"] = ["CreationKey"],
        ["TestSuits"] = singleId,
        ["TestCases"] = singleId,
        ["TestCaseVariants"] = singleId,
        ["TestCaseVariantValues"] = singleId,
        ["TestCaseQuickRows"] = singleId,
        ["TestCaseQuickCells"] = singleId,
        ["ReusableTestStepSections"] = singleId,
        ["TestCaseDependencies"] = ["ID", "TestCaseID", "DependsOnTestCaseID"],
        ["TestCaseRevisions"] = singleId,
        ["TestCaseRevisionAssets"] = ["RevisionID", "AssetID"],
        ["TestCaseRevisionOrigins"] = ["ObjectType", "ObjectID"],
        ["ReqFolders"] = singleId,
        ["ReqDocuments"] = singleId,
        ["ReqChapters"] = singleId,
        ["Attributes"] = singleId,
        ["Attachments"] = singleId,
        ["ObjectPermissions"] = singleId,
        ["ChainElements"] = singleId
    };

    internal static void Replay(Project project, IReadOnlyList<ProjectTrashTable> tables)
    {
        if (ReleaseReviewTransaction.Current(project) is null)
            throw new InvalidOperationException("Trash replay requires an active project transaction.");
        var database = project.DataQuerier;
        // Execution in transit has no durable row identifier. Preserve the
        // pointers while the run is absent, then re-point the restored row.
        var pointers = new List<(string Column, int RunID, int TargetID)>();
        // OrderBy is stable, so for input [Attachments, TestRuns, TestPlans] the ranks are
        // MaxValue, 3 and 1, and the replay order is TestPlans, TestRuns, Attachments.
        foreach (var table in tables.OrderBy(ReplayOrder))
            ReplayTable(database, table.Name == "TestRuns" ? DetachRunPointers(table, pointers) : table);
        // TestRuns (rank 3) is inserted before RunnableTestCases (5) and RunnableTestCaseVariants
        // (6), so the pointer targets may not exist until every table is written.
        foreach (var pointer in pointers)
        {
            var parameters = database.CreateParameterCollection([
                database.CreateParameter("@TargetID", pointer.TargetID),
                database.CreateParameter("@RunID", pointer.RunID)]);
            database.ExecuteNonQuery(
                $"UPDATE [TestRuns] SET [{pointer.Column}]=@TargetID WHERE [ID]=@RunID",
                parameters, new DataCacheInformation("TestRuns"));
        }
    }

    static int ReplayOrder(ProjectTrashTable table)
    {
        var index = Array.IndexOf(planningParentsFirst, table.Name);
        return index < 0 ? int.MaxValue : index;
    }

    /// <summary>
    /// Works on copies of the rows, so the payload keeps its pointers. The casts need a boxed int
    /// in ID and in each pointer cell.
    /// </summary>
    static ProjectTrashTable DetachRunPointers(
        ProjectTrashTable table,
        List<(string Column, int RunID, int TargetID)> pointers)
    {
        var identity = Array.IndexOf(table.Columns, "ID");
        var rows = table.Rows.Select(row => row.ToArray()).ToList();
        // A snapshot lacking either column simply has nothing to detach for it.
        foreach (var name in new[] { "LastPerformedRunnableTestCaseID", "LastPerformedRunnableTestCaseVariantID" })
        {
            var index = Array.IndexOf(table.Columns, name);
            if (index < 0)
                continue;
            foreach (var row in rows)
                if (row[index] is not null and not DBNull)
                {
                    pointers.Add((name, (int)row[identity], (int)row[index]));
                    row[index] = null;
                }
        }
        return table with { Rows = rows };
    }
    static void ReplayTable(IAdoNetQuerier database, ProjectTrashTable table)
    {
        if (!keys.TryGetValue(table.Name, out var currentKeys))
            throw new InvalidOperationException("Trash snapshot contains an unsupported table.");

        // TOP 0 returns no rows but gives the live column names and types.
        var schema = database.ExecuteTable($"SELECT TOP 0 * FROM [{table.Name}]");
        var columnNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // Each snapshot column must exist in the live table and appear once. The set compares
        // names case-insensitively, so "ID" and "id" together count as a duplicate, and a missing
        // name yields null from the indexer, which also throws.
        var columns = table.Columns.Select(name =>
            columnNames.Add(name) && schema.Columns[name] is { } column
                ? column
                : throw new InvalidOperationException($"Trash snapshot column layout does not match {table.Name}.")).ToArray();
        // Live columns absent from the snapshot are allowed only for the nullable legacy columns
        // of TestCaseQuickCells. Any other gap aborts, because the insert would leave that column
        // unset.
        if (columns.Length != schema.Columns.Count &&
            schema.Columns.Cast<DataColumn>().Any(column =>
                !columnNames.Contains(column.ColumnName) && !IsOptionalLegacyColumn(table.Name, column)))
            throw new InvalidOperationException($"Trash snapshot column count does not match {table.Name}.");
        // Key positions follow snapshot column order, which is also the order of each row's
        // values.
        var keyIndexes = currentKeys.Select(name => Array.FindIndex(columns, column =>
            string.Equals(column.ColumnName, name, StringComparison.OrdinalIgnoreCase))).ToArray();
        if (keyIndexes.Any(index => index < 0))
            throw new InvalidOperationException($"Trash snapshot does not include the key for {table.Name}.");
        // Column names are whitelisted by QuoteColumn, and the table name has already passed the
        // key map, so only known names reach the SQL text.
        var names = columns.Select(column => QuoteColumn(column.ColumnName)).ToArray();
        var parameters = columns.Select((_, index) => $"@Value{index}").ToArray();
        var identities = string.Join(",", names);
        var matching = string.Join(" AND ",
            keyIndexes.Select(index => names[index] + "=" + parameters[index])
        );
        // TOP 2 is enough to tell one match from several without reading more rows, and it selects
        // the snapshot columns in snapshot order so EqualRows can compare by index.
        var selectSql = $"SELECT TOP 2 {identities} FROM [{table.Name}] WHERE {matching}";
        var insertSql = $"INSERT INTO [{table.Name}] ({identities}) VALUES ({string.Join(",", parameters)})";
        var identity = HasIdentity(database, table.Name);
        // Needed so the insert can write the stored ID values instead of letting the table
        // generate new ones.
        if (identity)
            database.ExecuteNonQuery($"SET IDENTITY_INSERT [{table.Name}] ON");
        // Kept so that a failing cleanup can be reported together with the first error.
        Exception failure = null;
        try
        {
            foreach (var row in table.Rows)
            {
                // Every row must have one value per column and non-null keys.
                if (row.Length != columns.Length || keyIndexes.Any(index => row[index] is null or DBNull))
                    throw new InvalidOperationException($"Invalid trash snapshot row for {table.Name}.");
                var values = row.Select((value, index) => Normalize(value, columns[index])).ToArray();
                var lookup = database.CreateParameterCollection([]);
                foreach (var index in keyIndexes)
                    lookup.Add(database.CreateParameter(parameters[index], values[index]));
                // Rows inserted earlier in this loop can match here, so duplicate snapshot rows
                // are skipped instead of inserted twice.
                var existing = database.ExecuteTable(selectSql, lookup,
                    new DataCacheInformation(DataCacheUsage.Both, table.Name));
                // An identical stored row is left alone, which lets a partly completed restore be
                // replayed again.
                if (existing.Rows.Count > 0)
                {
                    if (existing.Rows.Count != 1 || !EqualRows(table.Name, existing.Rows[0], values))
                        throw new InvalidOperationException($"Trash restore found a conflicting row in {table.Name}.");
                    continue;
                }
                var insert = database.CreateParameterCollection([]);
                for (var index = 0; index < columns.Length; index++)
                {
                    var parameter = database.CreateParameter(parameters[index], values[index]);
                    // Byte arrays are sent with an explicit binary type, so the parameter type
                    // follows the column type.
                    if (columns[index].DataType == typeof(byte[]))
                        parameter.DbType = DbType.Binary;
                    insert.Add(parameter);
                }
                database.ExecuteNonQuery(insertSql, insert, new DataCacheInformation(table.Name));
            }
        }
        catch (Exception original)
        {
            failure = original;
            throw;
        }
        finally
        {
            // Identity insert is switched off on success and on failure. If only the cleanup
            // fails, its exception propagates alone, and if both fail they are wrapped together.
            if (identity)
                try
                {
                    database.ExecuteNonQuery($"SET IDENTITY_INSERT [{table.Name}] OFF");
                }
                catch (Exception cleanup) when (failure is not null)
                {
                    throw new AggregateException(
                        "Trash replay and identity insert cleanup failed.",
                        failure, cleanup);
                }
        }
    }

    /// <summary>
    /// Checks only whether the ID column is an identity. The VistaDB branch finds the table's
    /// object id in its schema table and counts type 6 entries that refer to it, and a table with
    /// no object id yields false.
    /// </summary>
    static bool HasIdentity(IAdoNetQuerier database, string table)
    {
        var parameters = database.CreateParameterCollection([database.CreateParameter("@Name", table)]);
        if (!database.ConnectionString.IsVistaDB())
            return DBHelper.ReadFieldInteger(database.ExecuteValue(
                "SELECT COLUMNPROPERTY(OBJECT_ID(@Name), 'ID', 'IsIdentity')",
                parameters)) == 1;
        var objectId = database.ExecuteValue(
            "SELECT [objectId] FROM [database schema] WHERE [typeId]=1 AND [name]=@Name",
            parameters);
        return objectId is not null and not DBNull &&
            DBHelper.ReadFieldInteger(database.ExecuteValue(
                "SELECT COUNT(*) FROM [database schema] WHERE [typeId]=6 AND [foreignReference]=@TableId",
                database.CreateParameterCollection([database.CreateParameter("@TableId", objectId)]))) > 0;
    }

    /// <summary>
    /// The first character must be an ASCII letter and the rest letters, digits or underscores, so
    /// "ID_2" becomes "[ID_2]" while "Run ID" is rejected.
    /// </summary>
    static string QuoteColumn(string name)
    {
        if (name.Length == 0 || !char.IsAsciiLetter(name[0]) ||
            name.Any(character => !char.IsAsciiLetterOrDigit(character) && character != '_'))
            throw new InvalidOperationException("Trash snapshot references an unsupported column identifier.");
        return "[" + name + "]";
    }

    /// <summary>
    /// Converts a snapshot value to the live column type, so the comparison and insert see matching
    /// types. For example, a long 7 for an Int32 column becomes int 7, a long 1 for a bool column
    /// becomes true, and a long 2 for a bool column throws.
    /// </summary>
    static object Normalize(object value, DataColumn column)
    {
        if (value is null or DBNull)
            return DBNull.Value;
        var target = column.DataType;
        if (target.IsInstanceOfType(value))
            return value;
        // Only the hyphenated "D" form is accepted, and any other text falls through to the final
        // throw.
        if (target == typeof(Guid) && value is string text && Guid.TryParseExact(text, "D", out var identity))
            return identity;
        if (target == typeof(string) && value is Guid identityValue)
            return identityValue.ToString("D");
        if (IsInteger(value.GetType()))
        {
            if (IsInteger(target))
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            var integer = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            if (target == typeof(bool) && integer is 0 or 1)
                return integer == 1;
        }
        if (value is bool flag && IsInteger(target))
            return Convert.ChangeType(flag ? 1 : 0, target, CultureInfo.InvariantCulture);
        throw new InvalidOperationException($"Trash snapshot contains an unsupported value for {column.ColumnName}.");
    }

    static bool IsInteger(Type type) =>
        Type.GetTypeCode(type) is TypeCode.Byte or TypeCode.SByte or TypeCode.Int16 or TypeCode.UInt16 or
            TypeCode.Int32 or TypeCode.UInt32 or TypeCode.Int64 or TypeCode.UInt64;

    static bool IsOptionalLegacyColumn(string tableName, DataColumn column) =>
        tableName == "TestCaseQuickCells" && column.AllowDBNull &&
        (column.ColumnName is "DateCreated" or "DateModified" or
        "UserSamNameCreated" or "UserSamNameModified");

    /// <summary>
    /// Compares by position, which is why the lookup selects the snapshot columns in snapshot
    /// order. object.Equals is type-sensitive, so values are normalized before this call.
    /// </summary>
    static bool EqualRows(string tableName, DataRow existing, object[] values)
    {
        for (var index = 0; index < values.Length; index++)
        {
            var actual = existing[index];
            var expected = values[index];
            // Arrays are compared by content, since two copies of the same bytes are different
            // objects.
            if (actual is byte[] left && expected is byte[] right)
            {
                if (left.AsSpan().SequenceEqual(right))
                    continue;
                return false;
            }
            if (!object.Equals(actual, expected))
            {
                // Run pointers are detached before insert and written afterwards, so a stored
                // pointer matches a detached null.
                if (tableName == "TestRuns" && expected is DBNull &&
                    existing.Table.Columns[index].ColumnName is "LastPerformedRunnableTestCaseID" or
                        "LastPerformedRunnableTestCaseVariantID")
                    continue;
                // SqlDateTime rounds to steps of about 3 ms, so a source of 12:00:00.001 can be
                // stored as 12:00:00.000 and still count as equal. A source outside the
                // SqlDateTime range fails this test.
                if (tableName == "TestCaseRevisions" &&
                    existing.Table.Columns[index].ColumnName == "CreatedUtc" &&
                    actual is DateTime preserved &&
                    expected is DateTime source &&
                    source >= System.Data.SqlTypes.SqlDateTime.MinValue.Value &&
                    source <= System.Data.SqlTypes.SqlDateTime.MaxValue.Value &&
                    new System.Data.SqlTypes.SqlDateTime(source).Value == preserved)
                    continue;
                return false;
            }
        }
        return true;
    }
}
