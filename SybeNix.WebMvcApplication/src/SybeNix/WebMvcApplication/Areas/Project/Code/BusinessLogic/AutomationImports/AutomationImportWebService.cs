/*
 * Preview, Repreview, UpdateProjectMapping and Commit share the static Previews dictionary.
 * Preview parses the file once and issues a token. Each of the others first takes, and so removes,
 * its token, then checks again that the run can still be imported, and the non-committing ones
 * issue a fresh token. Rows alone decides each case's variant, result and code, and Commit runs it
 * again so the write reflects the run as it is then. Read and ReadInbox only check access and
 * shape data. Because Previews is static and in memory, tokens exist only in this process but are
 * shared by every instance.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Imports automation result files (JUnit, TRX, NUnit, Playwright) into a test run in two steps: a preview
/// resolves every external case to a planned variant and a result, and a single-use token commits it.
/// A token is bound to the project, the user and the actor (web session or API key) that made it.
/// </summary>
public sealed class AutomationImportWebService
{
    /// <summary>
    /// ReadInbox fetches one extra entry beyond this size only to learn whether a further page
    /// exists.
    /// </summary>
    private const int InboxPageSize = 50;
    /// <summary>
    /// Each issued token, including a re-issued one, gets a full thirty minutes from the moment of
    /// issue.
    /// </summary>
    private static readonly TimeSpan TokenLifetime = TimeSpan.FromMinutes(30);
    /// <summary>
    /// Entries leave on Take, or when expired during the sweep in Issue; nothing else removes them.
    /// </summary>
    private static readonly ConcurrentDictionary<string, PreviewState> Previews = new(StringComparer.Ordinal);
    /// <summary>
    /// One shared instance does the prepare and execute work for every committed row.
    /// </summary>
    private static readonly TestResultItemService ResultItems = new();

    /// <summary>
    /// The state fixes who may redeem the token and keeps the parsed report, so later steps never
    /// parse the XML again.
    /// </summary>
    private sealed record PreviewState(Guid ProjectId, int UserId, string Actor, AutomationImportRequest Request,
        JUnitImportReport Report, DateTimeOffset ExpiresUtc);

    /// <summary>
    /// An inactive user never reads a run, whatever the tree permissions say.
    /// </summary>
    public static bool CanReadRun(Project project, User user, TestRun run) =>
        user.IsActive && new TestRunTreeController(project, user).CanViewTestRun(run);

    /// <summary>
    /// The inbox of unmapped automated tests and the project mappings belong to the project settings.
    /// </summary>
    public bool CanReadInbox(Project project, User user) =>
        user.IsActive && new ProjectUserActionsController(project, user).CanEditProjectSettings();

    public AutomationImportContext Read(Project project, User user, int testRunId)
    {
        // Throws UnauthorizedAccessException when the run is missing, the ID is not positive, or
        // the run is hidden.
        var run = ReadableRun(project, user, testRunId);
        // Quick variants are left out; a variant without a result reports result ID 0.
        return new AutomationImportContext(run.ID, run.TitleIntelligent,
            Variants(run).Select(variant => new TestResultItemTarget(variant.ID, variant.TitleIntelligent,
                $"{run.FullVisualPath} / {variant.FullVisualPath}", run.ID, variant.ResultItem?.ID ?? 0)).ToArray(),
            TestResultItemService.GetSelectableResults(project)
                .Select(result => new TestResultDefinitionContext(result.ID, result.TitleIntelligent, result.Mode.DeclaredName(), result.OrderPosition)).ToArray(),
            AutomationImportStore.GetByRun(project, run.ID),
            CanImport(project, user, run))
        {
            // Managing mappings uses the same rule as the inbox: the right to edit project
            // settings.
            CanManageMappings = CanReadInbox(project, user)
        };
    }

    /// <summary>
    /// One entry per source, environment and stable id, on the run it was seen last; newest first.
    /// </summary>
    public AutomationImportInboxPage ReadInbox(Project project, User user, int page)
    {
        if (!CanReadInbox(project, user)) throw new UnauthorizedAccessException();
        // Sightings collapse per source, environment and stable ID to the newest; for example
        // sightings at 10:00 on run 5 and 11:00 on run 7 leave only run 7. A page below 1 counts
        // as 1, and page 2 skips 50 entries.
        var latest = AutomationImportInboxStore.Read(project)
            .GroupBy(sighting => (sighting.Source, sighting.EnvironmentId, sighting.StableId))
            .Select(group => group.OrderByDescending(sighting => sighting.LastSeenUtc).First())
            .OrderByDescending(sighting => sighting.LastSeenUtc).ThenBy(sighting => sighting.StableId, StringComparer.Ordinal)
            .Skip((Math.Max(page, 1) - 1) * InboxPageSize).Take(InboxPageSize + 1).ToArray();
        // Only the first 50 entries are shown; a 51st only tells that more exist.
        var items = latest.Take(InboxPageSize).Select(sighting =>
        {
            var run = project.TestRunManager.GetTestRunByID(sighting.RunId);
            // The run may be gone or hidden; then its title and import right are withheld.
            var visible = run != null && CanReadRun(project, user, run);
            return new AutomationImportInboxItem(sighting.Source, sighting.EnvironmentId,
                project.TestEnvironmentManager.GetTestEnvironmentByID(sighting.EnvironmentId)?.Name ?? string.Empty,
                sighting.StableId, sighting.RunId, visible ? run!.TitleIntelligent : string.Empty, sighting.LastSeenUtc,
                visible && CanImport(project, user, run!));
        }).ToArray();
        // HasMore is true only when the extra 51st entry came back.
        return new AutomationImportInboxPage(items, Math.Max(page, 1), latest.Length > InboxPageSize);
    }

    public AutomationImportPreview Preview(Project project, User user, AutomationImportRequest request, string actor)
    {
        // Access is checked before the file is parsed.
        var run = ImportableRun(project, user, request.TestRunId);
        var report = AutomationImportParser.Parse(request.Xml);
        // An empty import ID gets a new one; the ID stays with every later preview of this file,
        // and Commit uses it to recognise a repeated import.
        if (request.ImportId == Guid.Empty) request = request with { ImportId = Guid.NewGuid() };
        // Null source and build ID become empty strings, so later steps compare empty values
        // rather than nulls.
        return Issue(project, user, actor, run, request with { Source = request.Source ?? "", BuildId = request.BuildId ?? "" }, report);
    }

    /// <summary>
    /// Previews the same file again with the given explicit mappings; the old token is used up.
    /// </summary>
    public AutomationImportPreview Repreview(Project project, User user, string token, IReadOnlyList<AutomationImportMapping> mappings, string actor)
    {
        // Taking comes first, so the old token is used up even when a later check throws.
        var state = Take(project, user, token, actor);
        // Rights and run state are checked again, since they may have changed since the preview.
        var run = ImportableRun(project, user, state.Request.TestRunId);
        // The given mappings replace the earlier explicit mappings instead of merging; null means
        // none.
        return Issue(project, user, actor, run, state.Request with { Mappings = mappings ?? [] }, state.Report);
    }

    /// <summary>
    /// Adds or removes the project mapping of a previewed case's stable id: the case's planned variant and
    /// result become the rule for its source and the run's environment. The preview is issued again.
    /// </summary>
    public AutomationImportPreview UpdateProjectMapping(Project project, User user, string token, string externalCaseId, bool remove, string actor)
    {
        // Changing project mappings needs the right to edit project settings.
        if (!CanReadInbox(project, user)) throw new UnauthorizedAccessException();
        var state = Take(project, user, token, actor);
        var run = ImportableRun(project, user, state.Request.TestRunId);
        // Rows are computed again from the current run; the case is matched by ordinal external
        // case ID.
        var row = Rows(project, user, run, state.Request, state.Report)
            .FirstOrDefault(item => string.Equals(item.ExternalCaseId, externalCaseId, StringComparison.Ordinal));
        // A project mapping is keyed by source, environment and stable ID, so all three must be
        // present.
        if (row is null || row.StableId.Length == 0 || string.IsNullOrEmpty(state.Request.Source) || run.TestEnvironment is null)
            throw new AutomationImportException("InvalidMapping");
        // On removal these stay 0 and null; only the key identifies the rule to drop.
        int libraryVariantId = 0;
        int? success = null, failure = null;
        if (!remove)
        {
            // The planned variant is traced back to its library variant, so the rule also applies
            // to other runs.
            var variant = Variants(run).FirstOrDefault(item => item.ID == row.PlannedVariantId);
            if (variant?.TestCaseVariant is null || row.ResultDefinitionId is null) throw new AutomationImportException("InvalidMapping");
            libraryVariantId = variant.TestCaseVariant.ID;
            // A Success outcome sets the success result; any other status sets the failure result.
            if (row.Status == nameof(JUnitImportOutcome.Success)) success = row.ResultDefinitionId;
            else failure = row.ResultDefinitionId;
        }
        AutomationProjectMappingStore.Change(project,
            new AutomationProjectMapping(state.Request.Source, run.TestEnvironment.ID, row.StableId, libraryVariantId, success, failure), remove);
        // The re-issued preview turns project mappings on, so the changed rule shows at once.
        return Issue(project, user, actor, run, state.Request with { UseProjectMappings = true }, state.Report);
    }

    /// <summary>
    /// Writes one result per ready case. Repeating an import id returns the stored outcome; a case whose
    /// variant already has a result is left alone and reported. Unmapped stable ids go to the inbox.
    /// </summary>
    public AutomationImportOutcome Commit(Project project, User user, string token, string actor)
    {
        // The token is used up first, so a commit cannot run twice from one preview.
        var state = Take(project, user, token, actor);
        var run = ImportableRun(project, user, state.Request.TestRunId);
        var request = state.Request;
        // Rows are computed again at commit, so a variant that got a result after the preview
        // becomes ExistingResult instead of being overwritten.
        var rows = Rows(project, user, run, request, state.Report);
        // One timestamp is shared by the record and every row's evidence.
        var importedUtc = DateTime.UtcNow;
        // Begin either starts a Running record for this import ID or returns the one already
        // stored; the summary JSON holds source, build, mappings and each case's IDs and outcome.
        var record = AutomationImportStore.Begin(project, new AutomationImportRecord(request.ImportId, run.ID, state.Report.PayloadHash,
            importedUtc, user.ID, JsonConvert.SerializeObject(new
            {
                request.Source, request.BuildId, request.Mappings,
                Cases = state.Report.Cases.Select(item => new { item.ExternalCaseId, item.StableId, Outcome = item.Outcome.ToString() })
            }), "Running", string.Empty));
        // A repeated import answers its stored outcome, the rows it wrote then as already imported.
        if (record.State != "Running" && !string.IsNullOrEmpty(record.OutcomeJson))
        {
            var stored = JsonConvert.DeserializeObject<AutomationImportOutcome>(record.OutcomeJson)!;
            // Only Imported rows are relabelled; other stored codes come back unchanged.
            return stored with { Rows = stored.Rows.Select(row => row.Code == "Imported" ? row with { Code = "AlreadyImported" } : row).ToArray() };
        }
        // Case lookup by ordinal external case ID, for the ready rows below.
        var cases = state.Report.Cases.ToDictionary(item => item.ExternalCaseId, StringComparer.Ordinal);
        // Only Ready rows write; every other row keeps its code and gets no result ID.
        var outcomes = rows.Select(row => row.Code == "Ready"
            ? Write(project, user, run, request, state.Report, record, cases[row.ExternalCaseId!], row)
            : new AutomationImportRowOutcome(row.Code, row.ExternalCaseId!, row.PlannedVariantId, null, row.Name)).ToArray();
        // For example, a single Unmapped or ExistingResult row makes the import Partial.
        var complete = outcomes.All(outcome => outcome.Code is "Imported" or "Skipped");
        var outcome = new AutomationImportOutcome(request.ImportId, run.ID, complete, outcomes);
        // Unmapped rows with a stable ID go to the inbox under the source and the run's
        // environment, 0 when the run has none; the outcome JSON is stored for repeats.
        AutomationImportInboxStore.CompleteImport(project, record, request.Source ?? "", run.TestEnvironment?.ID ?? 0,
            rows.Where(row => row.Code == "Unmapped" && row.StableId.Length > 0).Select(row => row.StableId),
            complete ? "Complete" : "Partial", JsonConvert.SerializeObject(outcome));
        return outcome;
    }

    private static AutomationImportRowOutcome Write(Project project, User user, TestRun run, AutomationImportRequest request,
        JUnitImportReport report, AutomationImportRecord record, JUnitImportCase item, AutomationImportRow row)
    {
        // The evidence names the import ID and the external case ID, which Rows later reads to
        // mark a case AlreadyImported.
        var evidence = new AutomationResultEvidence(1, request.ImportId, report.PayloadHash, item.ExternalCaseId, request.Source ?? "",
            request.BuildId, record.ImportedUtc, user.ID, item.SourceStartedUtc, string.Empty) { Attempts = item.Attempts };
        try
        {
            // Duration is clamped and truncated: 7.6 seconds becomes 7, a negative value 0, a
            // missing one 0, and anything above the maximum the maximum.
            var preparation = ResultItems.Prepare(project, user, new TestResultItemRequest(row.PlannedVariantId!.Value, row.ResultDefinitionId,
                item.Message ?? string.Empty, (int)Math.Clamp(item.Duration?.TotalSeconds ?? 0, 0, TestResultItemService.MaximumDurationSeconds), []));
            var result = ResultItems.Execute(project, user, preparation, automationEvidence: evidence);
            // A result code other than Succeeded becomes the row code by its declared name.
            return result.Code == TestResultItemCode.Succeeded
                ? new AutomationImportRowOutcome("Imported", item.ExternalCaseId, row.PlannedVariantId, result.ResultItem?.ID, row.Name) { Attempts = item.Attempts }
                : new AutomationImportRowOutcome(result.Code.DeclaredName(), item.ExternalCaseId, row.PlannedVariantId, null, row.Name);
        }
        catch (AutomationImportException exception)
        {
            // Known failures become row codes, so one failing case does not stop the others.
            return new AutomationImportRowOutcome(exception.Code, item.ExternalCaseId, row.PlannedVariantId, null, row.Name);
        }
        catch (TestPrerequisiteException)
        {
            return new AutomationImportRowOutcome("PrerequisiteBlocked", item.ExternalCaseId, row.PlannedVariantId, null, row.Name);
        }
    }

    private static AutomationImportPreview Issue(Project project, User user, string actor, TestRun run, AutomationImportRequest request, JUnitImportReport report)
    {
        var rows = Rows(project, user, run, request, report);
        var expires = DateTimeOffset.UtcNow.Add(TokenLifetime);
        // 32 random bytes give a token of 64 lowercase hex characters.
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
        // Expired tokens are swept only here, each time a preview is issued.
        foreach (var stale in Previews.Where(entry => entry.Value.ExpiresUtc <= DateTimeOffset.UtcNow).Select(entry => entry.Key).ToArray())
            Previews.TryRemove(stale, out _);
        Previews[token] = new PreviewState(project.UniqueID, user.ID, actor, request, report, expires);
        return new AutomationImportPreview(token, expires, request.ImportId, run.ID, request.Source ?? "", request.BuildId ?? "", report.PayloadHash, rows);
    }

    /// <summary>
    /// Single use: the token is removed whether or not it belongs to the caller.
    /// </summary>
    private static PreviewState Take(Project project, User user, string token, string actor)
    {
        // The token is removed before the expiry check, so an expired token is dropped as well; a
        // missing, unknown or expired token all give PreviewExpired.
        if (string.IsNullOrEmpty(token) || !Previews.TryRemove(token, out var state) || state.ExpiresUtc <= DateTimeOffset.UtcNow)
            throw new AutomationImportException("PreviewExpired");
        // A mismatch throws after removal, so the token is lost for its rightful owner too.
        if (state.ProjectId != project.UniqueID || state.UserId != user.ID || !string.Equals(state.Actor, actor, StringComparison.Ordinal))
            throw new UnauthorizedAccessException();
        return state;
    }

    /// <summary>
    /// A case is matched by an explicit mapping first, then (when asked) by the project mapping of its
    /// stable id; the result is the mapped one or the first selectable result of the case's outcome.
    /// Skipped cases get no result; a case whose result this import already wrote is already imported.
    /// </summary>
    private static IReadOnlyList<AutomationImportRow> Rows(Project project, User user, TestRun run, AutomationImportRequest request, JUnitImportReport report)
    {
        // Quick variants are excluded, so a mapping to one ends as TargetNotFoundOrDenied.
        var variants = Variants(run).ToDictionary(variant => variant.ID);
        // Order matters: the first selectable result of a mode is the default for that mode.
        var results = TestResultItemService.GetSelectableResults(project);
        // Rules apply only when asked for, with a source and a run environment; otherwise the
        // dictionary is empty.
        var rules = request.UseProjectMappings && !string.IsNullOrEmpty(request.Source) && run.TestEnvironment != null
            ? AutomationProjectMappingStore.Read(project).Where(rule => rule.Source == request.Source && rule.EnvironmentId == run.TestEnvironment.ID)
                .ToDictionary(rule => rule.StableId, StringComparer.Ordinal)
            : new Dictionary<string, AutomationProjectMapping>(StringComparer.Ordinal);
        // Computed once for all rows.
        var canManage = new ProjectUserActionsController(project, user).CanEditProjectSettings();
        return report.Cases.Select(item =>
        {
            var explicitMapping = (request.Mappings ?? []).FirstOrDefault(mapping => mapping.ExternalCaseId == item.ExternalCaseId);
            AutomationProjectMapping? rule = null;
            var hasRule = item.StableId != null && rules.TryGetValue(item.StableId, out rule);
            // An explicit variant wins; otherwise the run's planned variant of the rule's library
            // variant is used, and none found means Unmapped.
            int? variantId = explicitMapping?.PlannedVariantId
                ?? (hasRule ? variants.Values.FirstOrDefault(variant => variant.TestCaseVariant?.ID == rule!.LibraryVariantId)?.ID : null);
            // An explicit mapping without a result falls through to the rule's success or failure
            // result.
            int? resultId = explicitMapping?.ResultDefinitionId
                ?? (hasRule ? item.Outcome == JUnitImportOutcome.Success ? rule!.SuccessResultDefinitionId : rule!.FailureResultDefinitionId : null);
            var wanted = item.Outcome == JUnitImportOutcome.Success ? TestResultMode.Success : TestResultMode.Failure;
            // With a variant but no result so far, the first selectable result of the matching
            // mode is taken.
            resultId ??= variantId is null ? null : results.FirstOrDefault(result => result.Mode == wanted)?.ID;
            var result = results.FirstOrDefault(candidate => candidate.ID == resultId);
            // Checked in order: skipped first, then unmapped, missing target, mode mismatch and an
            // existing result. For example, a failed case mapped to variant 12 with a success
            // result gives ResultModeMismatch; a result carrying this import's ID and case ID
            // gives AlreadyImported.
            var code = item.Outcome == JUnitImportOutcome.Skipped ? "Skipped"
                : variantId is null ? "Unmapped"
                : !variants.ContainsKey(variantId.Value) || result is null ? "TargetNotFoundOrDenied"
                : (result.Mode == TestResultMode.Success) != (item.Outcome == JUnitImportOutcome.Success) ? "ResultModeMismatch"
                : !TestResultItemService.IsPristineForAutomation(variants[variantId.Value].ResultItem)
                    ? AutomationEvidenceService.Read(variants[variantId.Value].ResultItem) is { } evidence && evidence.ImportId == request.ImportId
                        && evidence.ExternalCaseId == item.ExternalCaseId ? "AlreadyImported" : "ExistingResult"
                : "Ready";
            return new AutomationImportRow(item.ExternalCaseId, item.Name, item.ClassName, item.Outcome.ToString(),
                item.Duration?.TotalSeconds, variantId, resultId, code)
            {
                Attempts = item.Attempts ?? [],
                StableId = item.StableId ?? string.Empty,
                CanManageProjectMapping = canManage && item.StableId != null && !string.IsNullOrEmpty(request.Source),
                HasProjectMapping = hasRule
            };
        }).ToArray();
    }

    private static IEnumerable<PlannedTestCaseVariant> Variants(TestRun run) =>
        run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation()).Where(variant => !TestResultItemService.IsQuick(variant));

    /// <summary>
    /// Only runs not started or in progress, and only with the right to edit the run.
    /// </summary>
    private static bool CanImport(Project project, User user, TestRun run) =>
        run.State is TestRunState.NotStarted or TestRunState.InProgress && TestResultItemService.CanEditRun(project, user, run);

    private static TestRun ReadableRun(Project project, User user, int testRunId)
    {
        // IDs of 0 or below skip the lookup.
        var run = testRunId > 0 ? project.TestRunManager.GetTestRunByID(testRunId) : null;
        // A missing run and a hidden one give the same exception, so callers cannot tell them
        // apart.
        return run != null && CanReadRun(project, user, run) ? run : throw new UnauthorizedAccessException();
    }

    private static TestRun ImportableRun(Project project, User user, int testRunId)
    {
        var run = ReadableRun(project, user, testRunId);
        // A readable but closed or uneditable run is refused the same way.
        return CanImport(project, user, run) ? run : throw new UnauthorizedAccessException();
    }
}
