/*
 * Builds release evidence for a project. It stores an evidence policy (maximum test and defect
 * ages) and per-defect observations as one versioned JSON document in a global setting. It also
 * adds an evidence assessment, actual test start and end times and a combined fingerprint to an
 * overview report. Attach must run inside an already current ReleaseReviewTransaction; it collects
 * execution times and linked bug tracker references and passes them to
 * ProjectReleaseEvidenceEvaluator. SavePolicy and Observe reread the document under source locks,
 * reject a stale expected revision and raise the revision by one on each write. Bug tracker items
 * that resolve to the same remote ticket share one identity and are merged into one defect.
 */
using System.Data;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;

public sealed class ProjectReleaseEvidenceService
{
    /// <summary>
    /// Serialized shape of the stored setting; Read accepts only Version 1, a non-negative Revision
    /// and at most 5000 Observations keyed by defect identity.
    /// </summary>
    private sealed record Document(int Version, long Revision, int? TestMaximumAgeDays, int? DefectMaximumAgeDays,
        Dictionary<string, ProjectReleaseDefectObservation> Observations);

    internal const string SettingsKey = "ReleaseOverview.Evidence.v1";

    /// <summary>
    /// Returned by Read when the setting is missing or blank, so the first save or observation must
    /// pass expected revision 0 and produces revision 1.
    /// </summary>
    private static readonly Document Empty = new(1, 0, null, null, new Dictionary<string, ProjectReleaseDefectObservation>());

    private Project cnt;

    private User cnu;

    /// <summary>
    /// Read access cached for CanReadSource; null means the next check clears the permission cache
    /// and builds a fresh instance, which WriteTransaction forces at the start of each write.
    /// </summary>
    private ProjectReleaseReadAccess? sourceAccess;

    internal ProjectReleaseOverviewReport Attach(ProjectReleaseOverviewReport report, ProjectReleaseComparisonSide side)
    {
        // Attach only joins a transaction its caller already opened, so the rows below are read
        // under that caller's locks; without one it refuses to run.
        var tx = ReleaseReviewTransaction.Current(cnt)
            ?? throw new InvalidOperationException("Release evidence requires locked sources.");
        var document = Read(tx);
        var times = new List<ProjectReleaseExecutionTime>();
        var starts = new List<DateTime?>();
        foreach (var entry in side.Entries.Where(e => e.IsExpected && e.Execution.ResultItemId > 0))
        {
            // The result item row is fetched even when detail rows are used, so a deleted result
            // item aborts with SourcesChanged instead of silently yielding fewer times.
            var row = cnt.DataQuerier.ExecuteRow($"SELECT * FROM [RunnableTestCaseResultItems] WHERE [ID]={entry.Execution.ResultItemId}")
                      ?? throw new ProjectReleaseComparisonException("SourcesChanged");
            // With quick rows required, each detail row gives one time tagged with its own ID;
            // otherwise the result item itself gives one time with detail ID 0.
            if (entry.Execution.RequiredQuickRows > 0)
            {
                foreach (DataRow detail in cnt.DataQuerier.ExecuteTable($"SELECT * FROM [RunnableTestCaseResultItemDetails] WHERE [RunnableTestCaseResultItemID]={entry.Execution.ResultItemId}").Rows.Cast<DataRow>())
                    AddExecutionRow(detail, RetestSnapshot.Int(detail, "ID"));
                continue;
            }

            AddExecutionRow(row, 0);

            void AddExecutionRow(DataRow row, int detailId)
            {
                // An absent column or a DBNull value both yield null, which ConvertExecutionTime
                // reports as not set rather than invalid.
                var finished = row.Table.Columns.Contains("DateFinished") && row["DateFinished"] is DateTime value ? (DateTime?)value : null;
                var converted = ConvertExecutionTime(finished);
                var started = row.Table.Columns.Contains("DateStarted") && row["DateStarted"] is DateTime valueStarted ? (DateTime?)valueStarted : null;
                var convertedStart = ConvertExecutionTime(started);
                // A start is kept only when it converts cleanly and is not after the capture time;
                // a dropped start later suppresses ActualTestStartUtc.
                starts.Add(convertedStart.InvalidTime || convertedStart.FinishedUtc > report.CapturedUtc ? null : convertedStart.FinishedUtc);
                // The time is flagged invalid when the finish could not be converted or the start
                // lies after the finish; a null on either side makes that comparison false.
                times.Add(new(entry.TestRunId, entry.PlannedVariantId, entry.Execution.ResultItemId, detailId, converted.FinishedUtc,
                    converted.InvalidTime || convertedStart.FinishedUtc > converted.FinishedUtc)
                {
                    TestCaseTitle = entry.Title,
                    VariantTitle = entry.VariantTitle
                });
            }
        }

        var assessment = ProjectReleaseEvidenceEvaluator.Evaluate(report.CapturedUtc, Policy(document), times,
            ReadReferences(side, document), TimeZoneInfo.Local.Id);
        // Start and end are reported only when every execution contributes a usable value: one
        // null start among three makes ActualTestStartUtc null, and no executions at all also give
        // null.
        var actualStart = starts.Count > 0 && starts.All(s => s.HasValue) ? starts.Min() : null;
        var actualEnd = times.Count > 0 && times.All(t => !t.InvalidTime && t.FinishedUtc.HasValue && t.FinishedUtc <= report.CapturedUtc)
            ? times.Max(t => t.FinishedUtc)
            : null;
        return report with
        {
            EvidenceAssessment = assessment,
            ActualTestStartUtc = actualStart,
            ActualTestEndUtc = actualEnd,
            Fingerprint = RetestSnapshot.Hash(new { report.Fingerprint, EvidenceFingerprint = assessment.Fingerprint, actualStart, actualEnd })
        };
    }

    /// <summary>
    /// Values within one year of DateTime.MinValue count as not set, UTC values pass through, and
    /// all others are read as local wall-clock time. A local time in a daylight-saving gap or
    /// overlap has no single instant, so it returns null with the invalid flag, for example 02:30
    /// on a day the clocks jump from 02:00 to 03:00.
    /// </summary>
    internal static (DateTime? FinishedUtc, bool InvalidTime) ConvertExecutionTime(DateTime? value)
    {
        if (value is null || value.Value <= DateTime.MinValue.AddYears(1))
            return (null, false);
        if (value.Value.Kind == DateTimeKind.Utc)
            return (value, false);
        var unspecified = DateTime.SpecifyKind(value.Value, DateTimeKind.Unspecified);
        if (TimeZoneInfo.Local.IsInvalidTime(unspecified) || TimeZoneInfo.Local.IsAmbiguousTime(unspecified))
            return (null, true);
        return (TimeZoneInfo.ConvertTimeToUtc(unspecified, TimeZoneInfo.Local), false);
    }

    public ProjectReleaseEvidenceService(Project project, User actor)
    {
        cnt = project;
        cnu = actor;
    }

    public ProjectReleaseEvidencePolicy GetPolicy()
    {
        // The actor check runs before the transaction opens; reading needs only active read
        // access, not the manager rights the write paths demand.
        ReleaseAcceptanceStore.EnsureActor(cnt, cnu);
        using var tx = new ReleaseReviewTransaction(cnt);
        if (!new ProjectReleaseReadAccess(cnt, cnu).IsActive)
            throw new UnauthorizedAccessException();
        return Policy(Read(tx));
    }

    public ProjectReleaseEvidencePolicy SavePolicy(long expectedRevision, int testMaximumAgeDays, int defectMaximumAgeDays)
    {
        // Both ages are validated before any transaction or lock is taken, so bad input fails
        // without touching storage.
        ProjectReleaseEvidenceEvaluator.ValidateDays(testMaximumAgeDays);
        ProjectReleaseEvidenceEvaluator.ValidateDays(defectMaximumAgeDays);
        using var tx = WriteTransaction();
        // Manager rights are checked again once the source locks are held, so that check, the
        // revision check and the write all see the same state.
        ReleaseReviewSourceLocks.Acquire(tx);
        ReleaseAcceptanceStore.EnsureCurrentManager(tx, cnt, cnu);
        var current = Read(tx);
        CheckRevision(current, expectedRevision);
        // checked makes a revision at long.MaxValue throw instead of wrapping to a negative value
        // that Read would later reject.
        var updated = current with { Revision = checked(current.Revision + 1), TestMaximumAgeDays = testMaximumAgeDays, DefectMaximumAgeDays = defectMaximumAgeDays };
        Persist(tx, updated);
        tx.Commit();
        return Policy(updated);
    }

    public ProjectReleaseEvidencePolicy Observe(long expectedRevision, ProjectReleaseDefectUpdate update)
    {
        ArgumentNullException.ThrowIfNull(update);
        var capturedUtc = DateTime.UtcNow;
        // The observation must carry a UTC time after the Unix epoch and no later than now, a
        // non-null comment of at most 2000 characters and a non-blank source fingerprint.
        if (!Enum.IsDefined(update.State) || !Enum.IsDefined(update.Criticality) || update.ReferenceId <= 0
            || update.ObservedUtc.Kind != DateTimeKind.Utc || update.ObservedUtc <= DateTime.UnixEpoch || update.ObservedUtc > capturedUtc
            || update.Comment == null || update.Comment.Length > 2000 || string.IsNullOrWhiteSpace(update.SourceFingerprint))
            throw new ProjectReleaseEvidenceException("InvalidObservation");
        using var tx = WriteTransaction();
        ReleaseReviewSourceLocks.Acquire(tx);
        ReleaseAcceptanceStore.EnsureCurrentManager(tx, cnt, cnu);
        var current = Read(tx);
        CheckRevision(current, expectedRevision);
        // The bug tracker table is locked before references are read, so the states compared below
        // cannot change before commit.
        LockReferences(tx);
        var reference = ReadReference(update.ReferenceId);
        var states = new List<string> { reference.LocalState };
        // A local identity belongs to one item only, so the group scan runs just for remote
        // identities, where every readable item in the project with the same identity adds its
        // state.
        if (!reference.Identity.StartsWith("local:", StringComparison.Ordinal))
        {
            foreach (DataRow row in cnt.DataQuerier.ExecuteTable("SELECT [ID],[ObjectType],[ObjectID] FROM [BugTrackerItems]").Rows)
            {
                var otherId = RetestSnapshot.Int(row, "ID");
                if (otherId == reference.ReferenceId
                    || !CanReadSource(new ProjectReleaseEvidenceSource(RetestSnapshot.Str(row, "ObjectType"), RetestSnapshot.Int(row, "ObjectID"))))
                    continue;
                var other = ReadReference(otherId);
                if (other.Identity == reference.Identity)
                    states.Add(other.LocalState);
            }
        }
        var groupFingerprint = ReferenceFingerprint(reference.Identity, states);
        // The caller's fingerprint must match the reference or its merged group as it is now, so a
        // judgement is never recorded against a ticket whose state changed since it was shown.
        if (reference.SourceFingerprint != update.SourceFingerprint && groupFingerprint != update.SourceFingerprint)
            throw new ProjectReleaseEvidenceException("ReferenceChanged");
        // Copies with ordinal keys and replaces any earlier observation for the same identity, so
        // each ticket keeps only its latest judgement; nothing is stored until Persist.
        var observations = new Dictionary<string, ProjectReleaseDefectObservation>(current.Observations, StringComparer.Ordinal);
        observations[reference.Identity] = new(update.State, update.Criticality, update.ObservedUtc, update.Comment.Trim(),
            cnu.ID, ReleaseAcceptanceStore.ReadActiveUserName(tx, cnu.ID), capturedUtc, update.SourceFingerprint);
        var updated = current with { Revision = checked(current.Revision + 1), Observations = observations };
        Persist(tx, updated);
        tx.Commit();
        return Policy(updated);
    }

    private ReleaseReviewTransaction WriteTransaction()
    {
        // Clearing cached access makes permission checks during this write start from a cleared
        // permission cache.
        sourceAccess = null;
        ReleaseAcceptanceStore.EnsureActor(cnt, cnu);
        var tx = new ReleaseReviewTransaction(cnt);
        // If the manager check throws, the transaction is disposed here, because the caller never
        // receives it.
        try
        {
            ReleaseAcceptanceStore.EnsureCurrentManager(tx, cnt, cnu);
            return tx;
        }
        catch
        {
            tx.Dispose();
            throw;
        }
    }

    private Document Read(ReleaseReviewTransaction tx)
    {
        // The limit applies to the string's length in characters, 2 * 1024 * 1024 = 2,097,152, the
        // same limit Persist enforces.
        const int MaxStoredJsonBytes = 2 * 1024 * 1024;
        if (tx.ReadGlobalSetting(cnt, SettingsKey) is not string raw || string.IsNullOrWhiteSpace(raw))
            return Empty;
        if (raw.Length > MaxStoredJsonBytes)
            throw new ProjectReleaseEvidenceException("InvalidStoredPolicy");
        Document? document;
        // Malformed JSON surfaces as InvalidOperationException, while well-formed but out-of-range
        // content raises ProjectReleaseEvidenceException below.
        try { document = JsonConvert.DeserializeObject<Document>(raw); }
        catch (JsonException exception) { throw new InvalidOperationException("InvalidStoredEvidencePolicy", exception); }
        if (document == null || document.Version != 1 || document.Revision < 0 || document.Observations == null || document.Observations.Count > 5000)
            throw new ProjectReleaseEvidenceException("InvalidStoredPolicy");
        ProjectReleaseEvidenceEvaluator.ValidateDays(document.TestMaximumAgeDays);
        ProjectReleaseEvidenceEvaluator.ValidateDays(document.DefectMaximumAgeDays);
        return document;
    }

    private void Persist(ReleaseReviewTransaction tx, Document document)
    {
        const int MaxStoredJsonBytes = 2 * 1024 * 1024;
        // Limits are checked after serializing, so an oversized document is rejected before
        // anything is written.
        var raw = JsonConvert.SerializeObject(document);
        if (raw.Length > MaxStoredJsonBytes || document.Observations.Count > 5000)
            throw new ProjectReleaseEvidenceException("PolicyLimit");
        var settings = new PersistentDynamicSettings(cnt, cnt, false, PersistentDynamicSettings.SettingsModes.Global);
        settings[SettingsKey] = raw;
        // The cached setting is refreshed only after commit, so a rolled-back write leaves cached
        // values unchanged.
        tx.OnCommittedAfterClose(() => cnt.Settings.DynamicSettings.RefreshPersistedValue(SettingsKey, raw));
        tx.InvalidateAfterCompletion(cnt.DataQuerier);
    }

    private static ProjectReleaseEvidencePolicy Policy(Document document)
        => new(document.Revision, document.TestMaximumAgeDays, document.DefectMaximumAgeDays);

    private static void CheckRevision(Document document, long expected)
    {
        // A negative expected revision always conflicts; for example, stored revision 3 with
        // expected 2 throws RevisionConflict.
        if (expected < 0 || document.Revision != expected)
            throw new ProjectReleaseEvidenceException("RevisionConflict");
    }

    internal static void LockReferences(ReleaseReviewTransaction tx)
    {
        // When the table lock cannot be taken directly, a COUNT with TABLOCK and HOLDLOCK takes a
        // shared table lock that is held until the transaction ends.
        if (!tx.TryLockVistaTable("BugTrackerItems"))
            tx.Value("SELECT COUNT(*) FROM [BugTrackerItems] WITH (TABLOCK,HOLDLOCK)");
    }

    /// <summary>
    /// When set, its result is used as the ticket URL and counted as complete, bypassing the bug
    /// tracker module.
    /// </summary>
    internal Func<BugTrackerItem, string?>? ReferenceUrl { get; set; }

    private ProjectReleaseDefectEvidence ReadReference(int id)
    {
        var manager = new BugTrackerItemManager(cnt);
        var row = cnt.DataQuerier.ExecuteRow($"SELECT * FROM [BugTrackerItems] WHERE [ID]={id}")
                  ?? throw new ProjectReleaseEvidenceException("ReferenceChanged");
        var reference = manager.CreateNewBugTrackerItem();
        reference.Load(row);
        var source = new ProjectReleaseEvidenceSource(reference.ObjectType, reference.ObjectID);
        // An item tied to a source the actor cannot read aborts the whole call rather than being
        // skipped.
        if (!CanReadSource(source))
            throw new UnauthorizedAccessException();
        string? url = null;
        var urlComplete = false;
        var projectId = 0;
        // Any failure here is logged and leaves either url null or urlComplete false, which falls
        // back to a local identity below.
        try
        {
            if (ReferenceUrl != null)
            {
                url = ReferenceUrl(reference);
                urlComplete = true;
            }
            else if (cnt.Context.Host.BugTrackerModule is { } module)
            {
                var rawTemplate = module.GetDiscreteValue(DiscreteBugTrackerItem.RawTicketUrl, cnt) as string;
                projectId = reference.OwnerObject
                    .CreatePropertyGridProvider(module)
                    .LookupBugTrackerProjectID();
                // The URL counts as complete only when the module template contains {BugID} and a
                // positive bug tracker project ID was found.
                urlComplete = rawTemplate?.Contains("{BugID}", StringComparison.Ordinal) == true && projectId > 0;
                url = module.GetBugTicketUrl(reference.IssueID, reference.AlternativeIssueID, reference.OwnerObject);
            }
        }
        catch (Exception exception)
        {
            LogCentral.Current.LogWarn($"Release evidence cannot resolve local tracker identity for reference {id}.", exception);
        }
        var absolute = Uri.TryCreate(url, UriKind.Absolute, out var uri)
            && uri.Scheme is "http" or "https";
        // A remote identity needs an absolute http or https URL without user info, a complete URL
        // and a non-blank AlternativeIssueIDIntelligent; anything else gets a per-item local
        // identity.
        var trustedRemote = absolute && string.IsNullOrEmpty(uri!.UserInfo) && urlComplete
            && !string.IsNullOrWhiteSpace(reference.AlternativeIssueIDIntelligent);
        // Remote identities hash the URL, project ID and alternative issue ID, so items in
        // different places that point at one ticket merge. Local ones hash project and item fields
        // and carry the local: prefix that Observe tests.
        var identity = trustedRemote
            ? RetestSnapshot.Hash(new { uri!.AbsoluteUri, ProjectId = projectId, reference.AlternativeIssueIDIntelligent })
            : "local:" + RetestSnapshot.Hash(new
            {
                ProjectUniqueID = cnt.UniqueID,
                reference.ID,
                reference.ObjectType,
                reference.ObjectID,
                reference.IssueID,
                reference.AlternativeIssueID,
                reference.DateCreated
            });
        var localState = reference.State ?? "";
        return new(identity, reference.ID, reference.AlternativeIssueIDIntelligent ?? "", localState, trustedRemote,
            ReferenceFingerprint(identity, [localState]), [source]);
    }

    private IReadOnlyList<ProjectReleaseDefectEvidence> ReadReferences(ProjectReleaseComparisonSide side, Document document)
    {
        // Sources from expected entries and from the context's requirements decide which bug
        // tracker items count as evidence for this side.
        var sources = new HashSet<ProjectReleaseEvidenceSource>();
        foreach (var entry in side.Entries.Where(e => e.IsExpected))
        {
            if (entry.Identity.TestCaseId > 0) sources.Add(new("TestCases", entry.Identity.TestCaseId));
            if (entry.PlannedTestCaseId > 0) sources.Add(new("RunnableTestCases", entry.PlannedTestCaseId));
            if (entry.Execution.ResultItemId > 0) sources.Add(new("RunnableTestCaseResultItems", entry.Execution.ResultItemId));
            foreach (var requirement in entry.LinkedRequirementIds.Concat(entry.Execution.CheckedRequirementIds)) sources.Add(new("ReqChapters", requirement));
        }
        foreach (var requirement in side.Context.RequirementIds) sources.Add(new("ReqChapters", requirement));
        var discovered = new List<ProjectReleaseDefectEvidence>();
        foreach (DataRow row in cnt.DataQuerier.ExecuteTable("SELECT [ID],[ObjectType],[ObjectID] FROM [BugTrackerItems]").Rows)
        {
            var source = new ProjectReleaseEvidenceSource(RetestSnapshot.Str(row, "ObjectType"), RetestSnapshot.Int(row, "ObjectID"));
            if (!sources.Contains(source))
                continue;
            // At most 2000 matching items are read; a 2001st match throws PolicyLimit.
            if (discovered.Count >= 2000)
                throw new ProjectReleaseEvidenceException("PolicyLimit");
            discovered.Add(ReadReference(RetestSnapshot.Int(row, "ID")));
        }
        // Groups are ordered by identity with ordinal comparison, so the output order does not
        // depend on database row order.
        return discovered.GroupBy(r => r.Identity, StringComparer.Ordinal).OrderBy(g => g.Key, StringComparer.Ordinal)
            .Select(group =>
            {
                // The item with the lowest ReferenceId represents the group; states are
                // deduplicated and sorted, so Open, Closed, Open shows as Closed / Open.
                var first = group.OrderBy(r => r.ReferenceId).First();
                var states = group.Select(r => r.LocalState).Distinct(StringComparer.Ordinal).Order(StringComparer.Ordinal).ToArray();
                return first with
                {
                    LocalState = string.Join(" / ", states),
                    SourceFingerprint = ReferenceFingerprint(first.Identity, states),
                    Sources = Array.AsReadOnly(group.SelectMany(r => r.Sources).Distinct().ToArray()),
                    Observation = document.Observations.GetValueOrDefault(first.Identity)
                };
            }).ToArray();
    }

    /// <summary>
    /// Distinct plus ordinal sorting make the hash independent of order and repeats, so [Open,
    /// Open] and [Open] give the same fingerprint.
    /// </summary>
    private static string ReferenceFingerprint(string identity, IEnumerable<string> states)
        => RetestSnapshot.Hash(new { identity, States = states.Distinct(StringComparer.Ordinal).Order(StringComparer.Ordinal).ToArray() });

    private bool CanReadSource(ProjectReleaseEvidenceSource source)
    {
        // Before a new access instance is built, the permission manager's cache is cleared so that
        // instance sees current permissions.
        if (sourceAccess == null)
            ((IActivatableCache)cnt.ObjectPermissionManager).ClearCache();
        var access = sourceAccess ?? (sourceAccess = new ProjectReleaseReadAccess(cnt, cnu));
        if (!access.IsActive)
            return false;
        // A result item is checked through its parent planned test case; a missing row or null
        // parent denies access.
        if (source.ObjectType == "RunnableTestCaseResultItems")
        {
            var parent = cnt.DataQuerier.ExecuteValue($"SELECT [RunnableTestCaseID] FROM [RunnableTestCaseResultItems] WHERE [ID]={source.ObjectId}");
            return parent != null && parent is not DBNull && access.CanRead("RunnableTestCases", Convert.ToInt32(parent));
        }
        // Only these object types can be read; items on any other type are denied.
        return source.ObjectType is "TestCases" or "RunnableTestCases" or "ReqChapters" && access.CanRead(source.ObjectType, source.ObjectId);
    }

    /// <summary>
    /// True only when every distinct source of every defect is readable; an assessment with no
    /// defects passes.
    /// </summary>
    public bool CanRead(ProjectReleaseEvidenceAssessment assessment)
        => assessment.Defects.SelectMany(d => d.Sources).Distinct().All(CanReadSource);
}
