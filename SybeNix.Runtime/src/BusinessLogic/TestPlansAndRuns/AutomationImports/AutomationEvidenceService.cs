/*
 * Converts automation-import evidence on a test result to and from JSON and decides whether that
 * evidence still describes the result. Read parses stored text. Attach checks new evidence and
 * parks it on the item. IsCurrent compares the fingerprint saved in the evidence with one
 * recomputed from the item. Both Fingerprint overloads, for a live item and for a database row, go
 * through Compute, so both forms are hashed from the same set of values.
 */
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

public static class AutomationEvidenceService
{
    /// <summary>
    /// Blank text means there is no evidence and returns null. Otherwise the text must parse with
    /// schema version 1 and a non-empty import id. Any failure, including malformed JSON, surfaces
    /// as AutomationImportException "InvalidEvidence".
    /// </summary>
    public static AutomationResultEvidence Read(PlannedTestCaseResultItem item)
    {
        if (string.IsNullOrWhiteSpace(item.AutomationEvidence))
        {
            return null;
        }
        try
        {
            var value = JsonConvert.DeserializeObject<AutomationResultEvidence>(item.AutomationEvidence);
            if (value == null || value.SchemaVersion != 1 || value.ImportId == System.Guid.Empty)
            {
                throw new AutomationImportException("InvalidEvidence");
            }
            return value;
        }
        catch (JsonException exception)
        {
            throw new AutomationImportException("InvalidEvidence", exception);
        }
    }

    /// <summary>
    /// Returns true only while the item's fingerprint is unchanged and the item has no attachments
    /// and no attribute with a non-blank value. Editing a fingerprinted field, adding one
    /// attachment or filling one attribute makes this false.
    /// </summary>
    public static bool IsCurrent(PlannedTestCaseResultItem item, AutomationResultEvidence evidence) =>
        evidence.SchemaVersion == 1 &&
        evidence.ResultFingerprint == Fingerprint(item) &&
        item.Attachments.Count == 0 &&
        !((IAttributeAware)item).Attributes.Any(attribute => !string.IsNullOrWhiteSpace(attribute.Value));

    public static void Attach(PlannedTestCaseResultItem item, AutomationResultEvidence evidence)
    {
        // Hash and case id must each be exactly 64 characters, and source and build at most 200.
        // The import time must be UTC and the importer id positive.
        if (evidence.SchemaVersion != 1 ||
            evidence.ImportId == System.Guid.Empty ||
            evidence.ImportedUtc.Kind != System.DateTimeKind.Utc ||
            evidence.ImporterUserId <= 0 ||
            evidence.RequestHash.Length != 64 ||
            evidence.ExternalCaseId.Length != 64 ||
            evidence.Source.Length > 200 ||
            evidence.BuildId.Length > 200)
        {
            throw new AutomationImportException("InvalidEvidence");
        }
        // Dates are cut to whole seconds and keep their Kind, so 10:15:30.750 becomes 10:15:30,
        // the same granularity Compute hashes.
        item.DateStarted = new System.DateTime(item.DateStarted.Ticks / System.TimeSpan.TicksPerSecond * System.TimeSpan.TicksPerSecond, item.DateStarted.Kind);
        item.DateFinished = new System.DateTime(item.DateFinished.Ticks / System.TimeSpan.TicksPerSecond * System.TimeSpan.TicksPerSecond, item.DateFinished.Kind);
        // The evidence is only parked on the item; this method writes nothing to storage.
        item.PendingAutomationEvidence = evidence;
    }

    public static string Fingerprint(PlannedTestCaseResultItem item) => Compute(
        item.PlannedTestCaseVariantID, item.TestResultID,
        item.DateStarted, item.DateFinished, item.Duration,
        item.TestingUserSamName, item.Description,
        item.DescriptionRaw,
        item.ResultsObtainedDescription, item.ResultNotesDescription);

    /// <summary>
    /// The row form reads the variant id from the RunnableTestCaseVariantID column. A date that is
    /// not a DateTime, such as DBNull, becomes default(DateTime), and the duration is rebuilt from
    /// DurationSeconds.
    /// </summary>
    internal static string Fingerprint(DataRow row)
    {
        var identity = System.Convert.ToInt32(row["RunnableTestCaseVariantID"]);
        var resultIdentity = System.Convert.ToInt32(row["TestResultID"]);
        var started = row["DateStarted"] is System.DateTime value ? value : default;
        var finished = row["DateFinished"] is System.DateTime value2 ? value2 : default;
        var seconds = System.Convert.ToDouble(row["DurationSeconds"]);
        return Compute(identity, resultIdentity, started, finished, System.TimeSpan.FromSeconds(seconds),
            Value(row, "TestingUserSamName"),
            Value(row, "Description"), Value(row, "DescriptionRaw"),
            Value(row, "ResultsObtainedDescription"), Value(row, "ResultNotesDescription"));
    }

    /// <summary>
    /// DBNull and a null conversion both become an empty string, matching the null-to-empty mapping
    /// in Compute.
    /// </summary>
    private static string Value(DataRow row, string name) => row[name] is System.DBNull ? "" : System.Convert.ToString(row[name]) ?? "";

    /// <summary>
    /// Serializes an anonymous object with a fixed property order and hashes the JSON. Times are
    /// truncated to whole seconds and duration is rounded up: 2.1 s gives 3 and 2.0 gives 2. Null
    /// strings are hashed as empty ones.
    /// </summary>
    private static string Compute(int variant, int result, System.DateTime started, System.DateTime finished, System.TimeSpan duration, string user, string description, string raw, string obtained, string notes) =>
        JUnitImportParser.Hash(JsonConvert.SerializeObject(new
        {
            variant,
            result,
            startedSeconds = started.Ticks / System.TimeSpan.TicksPerSecond,
            finishedSeconds = finished.Ticks / System.TimeSpan.TicksPerSecond,
            durationSeconds = (long)System.Math.Ceiling(duration.TotalSeconds),
            user = user ?? "",
            description = description ?? "",
            descriptionRaw = raw ?? "",
            obtained = obtained ?? "",
            notes = notes ?? ""
        }));
}
