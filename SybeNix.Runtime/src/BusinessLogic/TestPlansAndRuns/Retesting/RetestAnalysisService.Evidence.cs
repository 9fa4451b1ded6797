/*
 * Writes and preserves the retest evidence JSON kept on result items and result item details.
 * BeginExecution's evidence is attached to a result object by BindExecution. PrepareEvidenceWrite
 * consumes that binding when the row is saved and stores the evidence, marked complete only if a
 * fresh capture still matches. CaptureHistoricalEvidence and RestoreHistoricalEvidence back up
 * complete evidence and write it back only when the row's other content still hashes the same.
 * ReadEvidence turns stored text into evidence, giving null for empty or unparsable JSON.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using Newtonsoft.Json;
using System.Data;
using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

public static partial class RetestAnalysisService
{
    internal static void PrepareEvidenceWrite(DBObjectBase result, DataRow row, int variantID, bool historyCopy, int testResultID, DateTime started, DateTime finished)
    {
        // Only a new row or a change of result, start or finish time counts as a new execution
        // that needs evidence.
        var changed = row.RowState == DataRowState.Added || RetestSnapshot.Int(row, "TestResultID") != testResultID
            || !Equals(row["DateStarted"], started) || !Equals(row["DateFinished"], finished);
        // The binding is removed whether or not it is used, so it applies to at most one write.
        var bound = ExecutionBindings.TryGetValue(result, out var binding);
        ExecutionBindings.Remove(result);
        if (!changed) return;
        // Without a binding, for history copies, or while evidence is being restored, the column
        // is cleared, so the row carries no evidence for a write it does not describe.
        if (!bound || historyCopy || TestPrerequisiteEvaluator.IsRestoringEvidence)
        {
            row["RetestEvidence"] = DBNull.Value;
            return;
        }

        var evidence = binding!.Evidence;
        var current = result.Project.TestRunManager.GetPlannedTestCaseVariantByID(variantID);
        // The bound evidence must describe exactly this variant and its planned case, or the write
        // is refused.
        if (current is null || evidence.VariantID != variantID || evidence.PlannedTestCaseID != current.PlannedTestCaseID)
            throw new InvalidOperationException(Text("InvalidEvidence"));
        var user = result.Project.UserManager.GetUserBySamName(evidence.TestingUserSamName);
        // The recapture runs as the user who tested, looked up by SAM name, so requirement
        // visibility matches the original capture.
        var fresh = BeginExecution(current, user);
        var complete = evidence.Complete && fresh!.Complete
            && evidence.TestRunID == fresh.TestRunID
            && evidence.EnvironmentID == fresh.EnvironmentID
            && evidence.Specification == fresh.Specification
            && evidence.Requirements == fresh.Requirements
            && evidence.Variant == fresh.Variant
            && evidence.Prerequisites == fresh.Prerequisites;
        // The evidence is stored as bound, with only Complete recomputed from the comparison
        // above.
        row["RetestEvidence"] = JsonConvert.SerializeObject(evidence with { Complete = complete });
    }

    public static RetestHistoricalEvidence? CaptureHistoricalEvidence(DBObjectBase item)
    {
        // Item types other than result items and details throw here, before unsaved items return
        // null.
        var table = EvidenceTable(item);
        if (item.ID <= 0) return null;
        var row = item.Project.DataQuerier.ExecuteRow($"SELECT * FROM [{table}] WHERE [ID]={item.ID}");
        if (row is null) return null;
        var json = RetestSnapshot.Str(row, "RetestEvidence");
        var evidence = ReadEvidence(json);
        // A backup is made only for complete schema-1 evidence whose variant and case IDs match
        // the row's own columns.
        return evidence is { Complete: true, SchemaVersion: 1 }
            && evidence.VariantID == RetestSnapshot.Int(row, "RunnableTestCaseVariantID")
            && evidence.PlannedTestCaseID == RetestSnapshot.Int(row, "RunnableTestCaseID")
            ? new RetestHistoricalEvidence(item.ID, table, HistoricalPayloadHash(row), json) : null;
    }

    public static void RestoreHistoricalEvidence(DBObjectBase item, RetestHistoricalEvidence? backup)
    {
        if (backup is null) return;
        var table = EvidenceTable(item);
        var row = item.Project.DataQuerier.ExecuteRow($"SELECT * FROM [{table}] WHERE [ID]={item.ID}");
        // The restore is refused for another item or table, or when the row's content hash differs
        // from the one taken at backup.
        if (backup.ItemID != item.ID || backup.TableName != table || row is null
            || backup.PayloadHash != HistoricalPayloadHash(row))
            throw new InvalidOperationException(Text("InvalidEvidence"));
        item.Project.DataQuerier.ExecuteNonQuery("UPDATE [" + table + "] SET [RetestEvidence]=@Evidence WHERE [ID]=@ID",
            item.Project.DataQuerier.CreateParameterCollection(
                item.Project.DataQuerier.CreateParameter("@Evidence", backup.Evidence),
                item.Project.DataQuerier.CreateParameter("@ID", item.ID)),
            new DataCacheInformation(table));
    }

    private static string EvidenceTable(DBObjectBase item) => item switch
    {
        PlannedTestCaseResultItem => "RunnableTestCaseResultItems",
        PlannedTestCaseResultItemDetail => "RunnableTestCaseResultItemDetails",
        _ => throw new ArgumentException(nameof(item))
    };

    /// <summary>
    /// Audit, evidence and derived columns are left out, and the rest are sorted ordinally by name,
    /// so column order does not matter. DBNull is hashed as null.
    /// </summary>
    private static string HistoricalPayloadHash(DataRow row)
    {
        var excluded = new HashSet<string>(StringComparer.Ordinal)
        {
            "DateCreated", "DateModified", "UserSamNameCreated", "UserSamNameModified", "ExecutionRevision",
            "PrerequisiteEvidence", "RetestEvidence", "ParentHierarchyIDs", "PlainTextDescription"
        };
        return RetestSnapshot.Hash(row.Table.Columns.Cast<DataColumn>().Where(c => !excluded.Contains(c.ColumnName))
            .OrderBy(c => c.ColumnName, StringComparer.Ordinal)
            .Select(c => new { c.ColumnName, Value = row[c] is DBNull ? null : row[c] }).ToArray());
    }

    internal static RetestExecutionEvidence? ReadEvidence(string json)
    {
        if (string.IsNullOrEmpty(json)) return null;
        try { return JsonConvert.DeserializeObject<RetestExecutionEvidence>(json); }
        catch (JsonException ex)
        {
            Trace.TraceError("Invalid retest evidence: {0}", ex);
            return null;
        }
    }
}
