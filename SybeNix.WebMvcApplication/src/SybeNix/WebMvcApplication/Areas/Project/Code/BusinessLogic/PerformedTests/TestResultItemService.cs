/*
 * Records a tester's result for one planned test case variant inside a test run. FindTargets and
 * CreateContext let a caller pick a target and load its current values, and Prepare checks a
 * request in stages and returns a TestResultItemPreparation carrying a result code. Execute takes
 * that preparation and acquires an in-process gate plus the run and variant locks. It then re-runs
 * Prepare against current state and hands the fresh preparation to ExecuteLocked, which mutates
 * the item and the run. If any step throws, RestoreAfterFailure puts back the run and item
 * snapshots. The static gate array and attribute service are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Code.NotificationChannels;
using SybeNix.WebMvcApplication.Code.Scheduling;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using TestLibraryPromotedAttributeCode = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryAttributeCode;

public sealed class TestResultItemService
{
    /// <summary>
    /// Also caps how many targets FindTargets returns, through its Math.Clamp on maximumCount.
    /// </summary>
    public const int MaximumQueryLength = 200;
    /// <summary>
    /// Measured in characters of the raw description; IsDescriptionWithinLimit lets guest
    /// descriptions exceed it only by the length of embedded screenshot payloads.
    /// </summary>
    public const int MaximumDescriptionLength = 100000;
    /// <summary>
    /// 365 days expressed in seconds (365 × 24 × 3600).
    /// </summary>
    public const int MaximumDurationSeconds = 31536000;
    /// <summary>
    /// Budget for the decoded bytes of all embedded screenshots in one description together, not
    /// per image.
    /// </summary>
    public const int MaximumScreenshotBytes = 8 * 1024 * 1024;
    /// <summary>
    /// Lock striping: each run maps to one of 64 gates, so two writes to the same run in this
    /// process are serialised, while unrelated runs that hash to the same gate also wait on each
    /// other.
    /// </summary>
    private static readonly object[] MutationGates = Enumerable.Range(0, 64).Select(_ => new object()).ToArray();
    private static readonly TestLibraryAttributeService AttributeService = new TestLibraryAttributeService();
    /// <summary>
    /// Matches a png or jpeg base64 data URI given either as an HTML img src or as a Markdown image
    /// target; the data group holds only the payload. NonBacktracking keeps matching linear in the
    /// input length, which matters for multi-megabyte descriptions.
    /// </summary>
    private static readonly Regex EmbeddedScreenshot = new Regex(
        @"(?:<img\s+[^<>]*?\bsrc\s*=\s*[""']|!\[[^\]\r\n]*\]\()data:image/(?<type>png|jpeg);base64,(?<data>[A-Za-z0-9+/]+={0,2})(?:[""']|\))",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.NonBacktracking);

    /// <summary>
    /// The uint cast turns a negative hash into a non-negative value before the modulo, so the
    /// index always falls in 0..63. HashCode.Combine is seeded per process, so the mapping is
    /// stable only within one process.
    /// </summary>
    internal static object MutationGate(Project project, int runId)
    {
        return MutationGates[(uint)HashCode.Combine(project.UniqueID, runId) % MutationGates.Length];
    }

    /// <summary>
    /// A null item counts as pristine, since there is no result item yet. Reload refreshes the item
    /// first, so the check looks at its reloaded state rather than at values held in memory. Any
    /// result, text, duration, start or finish date, evidence, attachment or non-blank attribute
    /// disqualifies the item.
    /// </summary>
    internal static bool IsPristineForAutomation(PlannedTestCaseResultItem item)
    {
        if (item is null)
        {
            return true;
        }
        item.Reload();
        return item.TestResultID <= 0
               && string.IsNullOrWhiteSpace(item.DescriptionRaw)
               && string.IsNullOrWhiteSpace(item.Description)
               && string.IsNullOrWhiteSpace(item.ResultNotesDescription)
               && string.IsNullOrWhiteSpace(item.ResultsObtainedDescription)
               && item.Duration == TimeSpan.Zero
               && item.DateStarted == DateTime.MinValue
               && item.DateFinished == DateTime.MinValue
               && string.IsNullOrWhiteSpace(item.AutomationEvidence)
               && HasNoAutomationAnnotations(item);
    }

    /// <summary>
    /// An item is annotated if it has any attachment or any attribute whose value is not blank;
    /// attributes with empty values are ignored.
    /// </summary>
    internal static bool HasNoAutomationAnnotations(PlannedTestCaseResultItem item)
    {
        return item.Attachments.Count == 0
               && !((IAttributeAware)item).Attributes.Any(attribute => !string.IsNullOrWhiteSpace(attribute.Value));
    }

    /// <summary>
    /// Flattens every run the user may edit into its variants and drops quick test cases. It then
    /// filters by the query and sorts by run path, variant path and then ID, so ties are ordered
    /// the same way on every call. The count is clamped to 1..200: 0 yields one target and 500
    /// yields 200. A variant without a result item reports result item ID 0.
    /// </summary>
    public IReadOnlyList<TestResultItemTarget> FindTargets(
        Project project, User user, string query, int maximumCount = 51)
    {
        var normalizedQuery = NormalizeQuery(query);
        return project.TestRunManager.GetAllTestRunsDeepFlat()
            .Where(run => CanEditRun(project, user, run))
            .SelectMany(run => run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
                .Select(variant => new { run, variant }))
            .Where(item => !IsQuick(item.variant))
            .Where(item => Matches(item.run, item.variant, normalizedQuery))
            .OrderBy(item => item.run.FullVisualPath, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.variant.FullVisualPath, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.variant.ID)
            .Take(Math.Clamp(maximumCount, 1, MaximumQueryLength))
            .Select(item => new TestResultItemTarget(
                item.variant.ID,
                item.variant.TitleIntelligent,
                CreatePath(item.run, item.variant),
                item.run.ID,
                item.variant.ResultItem?.ID ?? 0))
            .ToArray();
    }

    /// <summary>
    /// Returns null when the variant cannot be resolved for this user or belongs to a quick test
    /// case. A missing or non-positive result ID becomes null. The duration is clamped to
    /// 0..MaximumDurationSeconds and the int cast drops fractions, so 90.7 seconds is reported as
    /// 90.
    /// </summary>
    public TestResultItemContext CreateContext(Project project, User user, int plannedTestCaseVariantId)
    {
        var resolved = Resolve(project, user, plannedTestCaseVariantId);
        if (resolved is null || IsQuick(resolved.Variant))
        {
            return null;
        }
        var item = resolved.Variant.ResultItem;
        var style = GetResultStyle(project, item);
        var results = GetSelectableResults(project)
            .Select(result => new TestResultDefinitionContext(
                result.ID,
                result.TitleIntelligent,
                result.Mode.DeclaredName(),
                result.OrderPosition))
            .ToArray();
        return new TestResultItemContext(
            resolved.Run.ID,
            resolved.Run.TitleIntelligent,
            resolved.Run.State.DeclaredName(),
            resolved.Variant.ID,
            resolved.Variant.PlannedTestCase.ID,
            resolved.Variant.PlannedTestCase.TitleIntelligent,
            resolved.Variant.TitleIntelligent,
            CreatePath(resolved.Run, resolved.Variant),
            item?.ID ?? 0,
            item?.TestResultID > 0 ? item.TestResultID : null,
            item?.DescriptionRaw ?? string.Empty,
            (int)Math.Clamp(item?.Duration.TotalSeconds ?? 0, 0, MaximumDurationSeconds),
            project.Settings.TextEditorMode.DeclaredName(),
            project.Settings.TestRunAllowEmptyResults,
            results,
            TestLibraryAttributeService.CreatePromotedFieldContexts(project, item, style),
            MaximumDescriptionLength,
            MaximumDurationSeconds);
    }

    /// <summary>
    /// Trims the query and cuts it to 200 characters, so a 250-character query keeps its first 200
    /// characters. A null query stays null, and Matches then accepts every target.
    /// </summary>
    internal static string NormalizeQuery(string query)
    {
        var normalized = query?.Trim();
        return normalized?.Length > MaximumQueryLength
            ? normalized[..MaximumQueryLength]
            : normalized;
    }

    /// <summary>
    /// Text fields match as culture-aware, case-insensitive substrings. The variant ID and result
    /// item ID must equal the query exactly, so "12" finds variant 12 but not variant 120.
    /// </summary>
    internal static bool Matches(TestRun run, PlannedTestCaseVariant variant, string query)
    {
        return string.IsNullOrWhiteSpace(query)
               || run.TitleIntelligent.Contains(query, StringComparison.CurrentCultureIgnoreCase)
               || run.FullVisualPath.Contains(query, StringComparison.CurrentCultureIgnoreCase)
               || variant.TitleIntelligent.Contains(query, StringComparison.CurrentCultureIgnoreCase)
               || variant.FullVisualPath.Contains(query, StringComparison.CurrentCultureIgnoreCase)
               || variant.PlannedTestCase.TitleIntelligent.Contains(query, StringComparison.CurrentCultureIgnoreCase)
               || variant.ID.ToString().Equals(query, StringComparison.Ordinal)
               || (variant.ResultItem?.ID ?? 0).ToString().Equals(query, StringComparison.Ordinal);
    }

    /// <summary>
    /// Display path combining the run's path and the variant's path, used by both FindTargets and
    /// CreateContext.
    /// </summary>
    private static string CreatePath(TestRun run, PlannedTestCaseVariant variant)
    {
        return $"{run.FullVisualPath} / {variant.FullVisualPath}";
    }

    /// <summary>
    /// A missing test case variant or test case counts as not quick.
    /// </summary>
    internal static bool IsQuick(PlannedTestCaseVariant variant)
    {
        return variant.TestCaseVariant?.TestCase?.IsQuick == true;
    }

    /// <summary>
    /// Without an item, falls back to the project-wide default style for result items. This lets
    /// contexts and validation work before the first result has been stored.
    /// </summary>
    internal static AttributeStyle GetResultStyle(Project project, PlannedTestCaseResultItem item)
    {
        IAttributeAware aware = item;
        return aware is null
            ? project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(
                AttributeStyleFor.PlannedTestCaseResultItem)
            : aware.EffectiveDefaultAttributeStyleForThisElement;
    }

    /// <summary>
    /// Null entries and results the end user may not select are dropped. Results with the same
    /// OrderPosition are ordered by ID.
    /// </summary>
    internal static TestResult[] GetSelectableResults(Project project)
    {
        return project.TestResultManager.GetAllTestResults()
            .Where(result => result?.IsSelectableByEndUser == true)
            .OrderBy(result => result.OrderPosition)
            .ThenBy(result => result.ID)
            .ToArray();
    }

    /// <summary>
    /// The preparation must come from an earlier Prepare call. If it did not succeed or lacks its
    /// run, variant or request, it is returned as a result without taking any lock. Locks are
    /// always taken in the same order: gate, then run, then variant.
    /// </summary>
    public TestResultItemResult Execute(
        Project project,
        User user,
        TestResultItemPreparation preparation,
        RetestExecutionEvidence executionEvidence = null,
        Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports.AutomationResultEvidence automationEvidence = null,
        TestRunDraftCondition draft = null)
    {
        if (preparation.Code != TestResultItemCode.Succeeded
            || preparation.TestRun is null
            || preparation.Variant is null
            || preparation.Request is null)
        {
            return Result(preparation);
        }

        lock (MutationGate(project, preparation.TestRun.ID))
        using (project.LockManager.Lock(preparation.TestRun))
        using (var guard = project.LockManager.Lock(preparation.Variant, false))
        {
            // Runs before the draft check and before any change, so a variant the lock does not
            // permit editing is rejected before work starts.
            guard.CheckCanEdit(true);
            draft?.Check(preparation.Variant);
            // For manual saves the variant lock is kept after dispose; for automated imports it is
            // released when the using block ends.
            if (automationEvidence is null)
            {
                guard.SetDontAutoUnlockInDispose();
            }
            guard.SetUserName(user.NameIntelli);
            // Validation is repeated inside the locks, so the write is based on the current state;
            // the earlier preparation only supplies the request. A change made between the two
            // calls surfaces here as a failure code.
            var current = Prepare(project, user, preparation.Request);
            if (current.Code != TestResultItemCode.Succeeded
                || current.TestRun is null
                || current.Variant is null
                || current.Request is null
                || current.AttributePlan is null)
            {
                return Result(current);
            }
            // Automation failures throw exceptions instead of returning codes.
            if (automationEvidence is not null)
            {
                // Automated results may only be written into open runs.
                if (current.TestRun.State is not (TestRunState.NotStarted or TestRunState.InProgress))
                {
                    throw new AutomationImportException("TargetNotFoundOrDenied");
                }
                if (!new PlannedTestCaseTreeController(project, user)
                        .CanViewPlannedTestCase(current.Variant.PlannedTestCase))
                {
                    throw new System.UnauthorizedAccessException();
                }
                // An import never overwrites an item that already carries any result, text,
                // timing, evidence or annotation.
                if (!IsPristineForAutomation(current.ExistingResultItem))
                {
                    throw new AutomationImportException("ExistingResult");
                }
            }
            var result = ExecuteLocked(
                project,
                user,
                current,
                executionEvidence,
                automationEvidence);
            // Reached only after ExecuteLocked returns; if it throws, the draft is not accepted.
            draft?.Accept(current.Variant);
            return result;
        }
    }

    /// <summary>
    /// Converts editor HTML for paragraphs, divs and line breaks into plain text with newlines and
    /// compares it with the stored text, where &lt;br&gt; becomes a newline. For example, edited
    /// "&lt;p&gt;a&lt;/p&gt;&lt;p&gt;b&lt;/p&gt;" becomes "a\nb", which equals stored
    /// "a&lt;br&gt;b". Any other tag left over counts as a real edit.
    /// </summary>
    private static bool IsSameGuestDescription(string edited, string stored)
    {
        if (string.Equals(edited, stored, StringComparison.Ordinal))
        {
            return true;
        }
        var paragraphText = Regex.Replace(
            edited,
            @"</(?:p|div)>\s*<(?:p|div)>",
            "\n",
            RegexOptions.IgnoreCase);
        paragraphText = Regex.Replace(paragraphText, @"</?(?:p|div)>", "", RegexOptions.IgnoreCase);
        paragraphText = Regex.Replace(paragraphText, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
        if (paragraphText.Contains('<'))
        {
            return false;
        }
        // Non-breaking spaces become plain spaces and trailing newlines are trimmed, but only on
        // the edited side.
        var editedText = System.Net.WebUtility.HtmlDecode(paragraphText)
                             .Replace('\u00A0', ' ')
                             .TrimEnd('\r', '\n');
        var storedText = System.Net.WebUtility.HtmlDecode(stored.Replace("<br>", "\n"));
        return string.Equals(editedText, storedText, StringComparison.Ordinal);
    }

    /// <summary>
    /// Runs inside the locks taken by Execute. It writes the item, its attributes and the run in a
    /// fixed order. Any exception is turned into a compensated exception by RestoreAfterFailure,
    /// which uses the two snapshots taken before the first change.
    /// </summary>
    private static TestResultItemResult ExecuteLocked(
        Project project,
        User user,
        TestResultItemPreparation preparation,
        RetestExecutionEvidence executionEvidence,
        Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports.AutomationResultEvidence automationEvidence)
    {
        var run = preparation.TestRun;
        var variant = preparation.Variant;
        var request = preparation.Request;
        var item = preparation.ExistingResultItem;
        var created = item is null;
        // Taken through the attribute plan, so the fields the plan may change can be restored on
        // failure.
        var previousSnapshot = item is null ? null : TestResultItemSnapshot.Create(item, preparation.AttributePlan);
        // Capture the run state so a failed mutation can be compensated.
        TestResultItemRunSnapshot runSnapshot = TestResultItemRunSnapshot.Create(run);
        RetestTrackerNoteBatch trackerBatch = null;
        try
        {
            if (item is null)
            {
                // A manual save stores the new item and chains it to the planned test case at
                // once. An automated import does neither here; it links the item only after the
                // later Store.
                item = project.TestRunManager.CreateNewPlannedTestCaseResultItem(user);
                item.PlannedTestCaseVariant = variant;
                item.TestingUser = user;
                if (automationEvidence is null)
                {
                    item.Store(new DBObjectStoreOptions { SetModifyUserAndDate = true });
                    new ChainingManager(project).LinkChainElementToOtherChainElement(
                        item, variant.PlannedTestCase);
                }
            }

            // Non-positive IDs count as "no result". An item with TestResultID -1 saved with no
            // result definition compares 0 with 0, so the result is unchanged.
            var resultChanged = Math.Max(0, item.TestResultID) != Math.Max(0, preparation.ResultDefinition?.ID ?? 0);
            var description = request.Description ?? string.Empty;
            var duration = TimeSpan.FromSeconds(request.DurationSeconds);
            // While a guest execution is active, description and duration are only
            // taken over when the result or the description actually changed.
            var guestAttemptActive = item.ActiveGuestExecution is not null;
            var guestEditsCommand = guestAttemptActive
                                    && !IsSameGuestDescription(description, previousSnapshot?.DescriptionRaw ?? string.Empty);
            // With no active guest execution this is always true.
            var updatedExecutionData = !guestAttemptActive || resultChanged || guestEditsCommand;
            if (updatedExecutionData)
            {
                // Inline image URLs are replaced by placeholders before the description is stored.
                item.DescriptionRaw = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(item, description);
                item.Duration = duration;
            }
            // Without a selected definition, the project's empty result is stored.
            item.TestResult = preparation.ResultDefinition ?? TestResult.GetEmpty(project);
            if (resultChanged || created || guestEditsCommand)
            {
                item.TestingUser = user;
            }
            // When true, Store gets no options; otherwise SetModifyUserAndDate is false. So a save
            // where nothing material changed, made under the "store only when result changed"
            // setting, leaves the modify stamps as they were.
            var storeUnchanged = !project.Settings.TestRunStoreOnlyWhenTestResultChanged
                                 || resultChanged
                                 || created
                                 || guestEditsCommand;
            if (executionEvidence is not null)
            {
                RetestAnalysisService.BindExecution(item, executionEvidence);
            }
            if (automationEvidence is not null)
            {
                // No human tester exists; retain only explicit scoped evidence.
                item.TestingUserSamName = string.Empty;
                // The import time, in local time, cut to whole seconds: a time of 10:15:42.8 is
                // stored as 10:15:42.
                var startedLocal = automationEvidence.ImportedUtc.ToLocalTime();
                item.DateStarted = new DateTime(
                    startedLocal.Ticks - startedLocal.Ticks % TimeSpan.TicksPerSecond,
                    startedLocal.Kind);
                item.DateFinished = DateTime.MinValue;
                AutomationEvidenceService.Attach(item, automationEvidence);
            }
            // Manual note comparison must see the result before it is replaced.
            if (automationEvidence is null)
            {
                // Prepared before the first Store of this save, while previousSnapshot still holds
                // the earlier result ID.
                trackerBatch = RetestTrackerNoteCapture.Prepare(
                    project, user, run, item, previousSnapshot?.TestResultId ?? 0);
            }
            // With a tracker batch, the store is deferred until the notes are bound below, so the
            // item is written once with its notes.
            if (trackerBatch is null)
            {
                item.Store(storeUnchanged ? null : new DBObjectStoreOptions { SetModifyUserAndDate = false });
            }
            if (created && automationEvidence is not null)
            {
                new ChainingManager(project).LinkChainElementToOtherChainElement(item, variant.PlannedTestCase);
            }
            // Runs after the item has been stored. A failure throws so that the catch block rolls
            // back the item and the run.
            var attributeResult = TestLibraryAttributeService.ApplyPromotedValues(item, preparation.AttributePlan);
            if (attributeResult.Code != TestLibraryPromotedAttributeCode.Succeeded)
            {
                throw new InvalidOperationException(attributeResult.Message);
            }
            // Finished runs are left unchanged; open runs get their last-performed variant and a
            // start stamp before being stored.
            if (run.State != TestRunState.Finished)
            {
                run.LastPerformedPlannedTestCaseVariant = ResolveLastPerformedVariant(run, variant, request);
                // Stamp the run before its Store. See WebTestRunStart.
                WebTestRunStart.Record(run, DateTime.Now);
                run.Store();
            }
            if (trackerBatch is not null)
            {
                item.BindRetestTrackerNotes(
                    trackerBatch.Revision, JsonSerializer.Serialize(trackerBatch));
                item.Store(storeUnchanged ? null : new DBObjectStoreOptions { SetModifyUserAndDate = false });
            }
            if (automationEvidence is null)
            {
                // Called after the item, with any bound notes, has been stored.
                RetestTrackerNoteCapture.OnResultStored(
                    project, user, run, item, previousSnapshot?.TestResultId ?? 0);
            }
            if (resultChanged && item.TestResult?.Mode == TestResultMode.Failed)
            {
                // Only a genuine change to a failed result publishes an event.
                NotificationChannelPublisher.Run(
                    "test_failed",
                    run,
                    $"failed:{run.ID}");
            }
            return new TestResultItemResult(
                TestResultItemCode.Succeeded,
                run,
                variant,
                item,
                attributeResult.ChangedCount,
                created);
        }
        catch (Exception exception)
        {
            // The notes are discarded first; RestoreAfterFailure then builds the exception that is
            // thrown in place of the original.
            if (trackerBatch is not null)
            {
                item?.DiscardRetestTrackerNotes(trackerBatch.Revision);
            }
            throw RestoreAfterFailure(
                run, runSnapshot, item, previousSnapshot, created, exception);
        }
    }

    /// <summary>
    /// A missing or non-positive ID, or an ID that is not among this run's variants, falls back to
    /// the variant just saved.
    /// </summary>
    private static SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant ResolveLastPerformedVariant(
        Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun run,
        Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant current,
        TestResultItemRequest request)
    {
        return request.LastPerformedPlannedTestCaseVariantId is not > 0
            ? current
            : run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
                .FirstOrDefault(item => item.ID == request.LastPerformedPlannedTestCaseVariantId.Value)
              ?? current;
    }

    /// <summary>
    /// Attempts both restores independently, so a failure restoring the run does not stop the item
    /// from being restored. A newly created item is deleted; an existing one is reset from its
    /// snapshot. When both restores succeed, the original exception is returned. Otherwise an
    /// AggregateException lists the original first, followed by each cleanup failure.
    /// </summary>
    private static Exception RestoreAfterFailure(
        TestRun run,
        TestResultItemRunSnapshot runSnapshot,
        PlannedTestCaseResultItem item,
        TestResultItemSnapshot snapshot,
        bool created,
        Exception primary)
    {
        var cleanupFailures = new List<Exception>();
        try
        {
            runSnapshot.Restore(run);
        }
        catch (Exception exception)
        {
            RecordCleanupFailure(cleanupFailures, "Could not restore the test run after a failed result mutation.", exception);
        }

        try
        {
            if (item is not null)
            {
                if (created)
                {
                    item.Delete();
                }
                else
                {
                    TestPrerequisiteEvaluator.RestoreResultEvidence(() => snapshot?.Restore(item));
                }
            }
        }
        catch (Exception exception)
        {
            RecordCleanupFailure(cleanupFailures, "Could not restore the test-result item after a failed mutation.", exception);
        }

        if (cleanupFailures.Count == 0)
        {
            return primary;
        }

        cleanupFailures.Insert(0, primary);
        return new AggregateException("The test-result mutation and its compensation both failed.", cleanupFailures);
    }

    private static void RecordCleanupFailure(
        ICollection<Exception> failures,
        string message,
        Exception cleanupException)
    {
        failures.Add(new InvalidOperationException(message, cleanupException));
    }

    /// <summary>
    /// Turns a preparation that did not succeed into a result, reporting zero changed attributes
    /// and no created item.
    /// </summary>
    private static TestResultItemResult Result(TestResultItemPreparation preparation)
    {
        return new TestResultItemResult(
            preparation.Code,
            preparation.TestRun,
            preparation.Variant,
            preparation.ExistingResultItem,
            0,
            false);
    }

    /// <summary>
    /// A null description, or one within the limit, always passes. For anything longer, the request
    /// must be guest-only and at most 100000 + (8388608 + 2) / 3 × 4 = 100000 + 11184812
    /// characters, the base-64 length of an 8 MiB payload.
    /// </summary>
    internal static bool IsDescriptionWithinLimit(TestResultItemRequest request)
    {
        var description = request.Description;
        if (description is null || description.Length <= MaximumDescriptionLength)
        {
            return true;
        }
        // Only guest descriptions may exceed the limit, and only by embedded
        // screenshots whose base-64 payload stays within the screenshot budget.
        if (request.AttributeAccessMode != TestLibraryAttributeAccessMode.PublicGuestOnly
            || description.Length > MaximumDescriptionLength + (MaximumScreenshotBytes + 2) / 3 * 4)
        {
            return false;
        }

        // Each valid screenshot payload is subtracted from the raw length. A 150000-character
        // guest description containing one 60000-character payload counts as 90000 and passes.
        // Data URIs the regex does not match, such as gif, count in full.
        var rawLength = description.Length;
        var imageBytes = 0L;
        // Every embedded data URI must decode to a bounded image of the declared type.
        foreach (Match match in EmbeddedScreenshot.Matches(description))
        {
            var encoded = match.Groups["data"].Value;
            // Payloads whose length is not a multiple of four are rejected. Such padded lengths
            // decode to at most length / 4 × 3 bytes, which sizes the buffer.
            if (encoded.Length % 4 != 0)
            {
                return false;
            }
            var decoded = new byte[(encoded.Length / 4) * 3];
            if (!Convert.TryFromBase64String(encoded, decoded, out var bytesWritten))
            {
                return false;
            }
            var alias = match.Groups["type"].Value;
            // The declared type must match the type read from the decoded bytes, and the image
            // must pass IsBoundedImage; a mismatch rejects the whole description.
            if (!string.Equals($"image/{alias}",
                    DesktopResourceStore.ImageContentType(decoded.AsSpan(0, bytesWritten)),
                    StringComparison.OrdinalIgnoreCase)
                || !DesktopResourceStore.IsBoundedImage(decoded[..bytesWritten]))
            {
                return false;
            }
            imageBytes += bytesWritten;
            if (imageBytes > MaximumScreenshotBytes)
            {
                return false;
            }
            rawLength -= encoded.Length;
        }
        return rawLength <= MaximumDescriptionLength;
    }

    /// <summary>
    /// Checks run in a fixed order: resolve, prerequisites, quick test case, description, duration,
    /// result definition and promoted fields. The first failure decides the code. A blocked
    /// prerequisite throws instead of returning a code. The four flags at the end report a new item
    /// and changed result, description and duration.
    /// </summary>
    public TestResultItemPreparation Prepare(Project project, User user, TestResultItemRequest request)
    {
        var resolved = Resolve(project, user, request.PlannedTestCaseVariantId);
        if (resolved is null)
        {
            return Failed(TestResultItemCode.TargetNotFoundOrDenied);
        }
        var blocker = TestPrerequisiteEvaluator.Evaluate(resolved.Variant);
        if (blocker.IsBlocked)
        {
            throw new TestPrerequisiteException(blocker.Message);
        }
        if (IsQuick(resolved.Variant))
        {
            return Failed(TestResultItemCode.QuickResultRequiresDetailCommand, resolved);
        }
        if (!IsDescriptionWithinLimit(request))
        {
            return Failed(TestResultItemCode.DescriptionTooLong, resolved);
        }
        if (request.DurationSeconds < 0 || request.DurationSeconds > MaximumDurationSeconds)
        {
            return Failed(TestResultItemCode.DurationOutOfRange, resolved);
        }

        var results = GetSelectableResults(project);
        // A positive result definition ID must name a selectable result. No ID means no result,
        // which is allowed unless the request requires one and the project forbids empty results.
        var result = request.ResultDefinitionId is > 0
            ? results.FirstOrDefault(result => result.ID == request.ResultDefinitionId.Value)
            : null;
        if (request.ResultDefinitionId is > 0 && result is null)
        {
            return Failed(TestResultItemCode.ResultDefinitionNotFoundOrDenied, resolved);
        }
        if (result is null && request.RequireResult && !project.Settings.TestRunAllowEmptyResults)
        {
            return Failed(TestResultItemCode.ResultRequired, resolved);
        }

        var item = resolved.Variant.ResultItem;
        var style = GetResultStyle(project, item);
        var allowedFieldIds = TestLibraryAttributeService.GetPromotedFields(style, request.AttributeAccessMode)
            .Select(field => field.ID)
            .Order()
            .ToArray();
        var requested = request.PromotedFields ?? [];
        // The requested field IDs must be exactly the allowed set, compared after sorting. With
        // allowed fields [3, 7], [7, 3] passes, while [3] and [3, 3, 7] fail.
        if (!requested.Select(field => field.FieldId).Order().SequenceEqual(allowedFieldIds))
        {
            return Failed(TestResultItemCode.InvalidAttributes, resolved);
        }
        var attributePlan = AttributeService.ValidatePromotedValues(
            project, item, style, requested, request.AttributeAccessMode);
        if (!attributePlan.IsSuccess)
        {
            return Failed(TestResultItemCode.InvalidAttributes, resolved, attributePlan);
        }
        // A null description is normalised to empty, so Execute and the change flag below always
        // compare against a string.
        var normalizedRequest = request with { Description = request.Description ?? string.Empty };

        return new TestResultItemPreparation(
            TestResultItemCode.Succeeded,
            resolved.Run,
            resolved.Variant,
            item,
            result,
            normalizedRequest,
            attributePlan,
            item is null,
            Math.Max(0, item?.TestResultID ?? 0) != Math.Max(0, result?.ID ?? 0),
            !string.Equals(item?.DescriptionRaw ?? string.Empty, normalizedRequest.Description, StringComparison.Ordinal),
            (int)Math.Clamp(item?.Duration.TotalSeconds ?? 0, 0, MaximumDurationSeconds)
                != normalizedRequest.DurationSeconds);
    }

    /// <summary>
    /// Returns null when the ID is not positive, when the test plan root is not visible, or when
    /// the variant, its planned test case or its run is missing. It also returns null when the run
    /// is not editable or does not list the variant among its own variants. Callers cannot tell
    /// these cases apart.
    /// </summary>
    internal TestResultItemResolved Resolve(Project project, User user, int plannedTestCaseVariantId)
    {
        if (plannedTestCaseVariantId <= 0
            || !new RootNodeTreeController(project, user).CanViewTestPlanRoot())
        {
            return null;
        }
        var variant = project.TestRunManager.GetPlannedTestCaseVariantByID(plannedTestCaseVariantId);
        if (DBObjectBase.IsNullOrEmpty(variant) || variant.PlannedTestCase is null)
        {
            return null;
        }
        var run = variant.PlannedTestCase.TestRun;
        if (DBObjectBase.IsNullOrEmpty(run) || !CanEditRun(project, user, run))
        {
            return null;
        }
        var belongsToRun = run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
            .Any(item => item.ID == variant.ID);
        return belongsToRun ? new TestResultItemResolved(run, variant) : null;
    }

    /// <summary>
    /// Open runs need only the right to continue the run. Finished runs need the project setting,
    /// the edit action, and edit permission on the run or its test plan or the administrator role.
    /// Any other state is never editable.
    /// </summary>
    internal static bool CanEditRun(Project project, User user, TestRun run)
    {
        if (DBObjectBase.IsNullOrEmpty(run)
            || !new RootNodeTreeController(project, user).CanViewTestPlanRoot()
            || !new TestRunTreeController(project, user).CanViewTestRun(run))
        {
            return false;
        }
        var actions = new TestRunUserActionsController(project, user);
        if (run.State is TestRunState.NotStarted or TestRunState.InProgress)
        {
            return actions.CanContinueTestRun(run);
        }
        if (run.State != TestRunState.Finished || !project.Settings.CanEditFinishedTestRuns || !actions.CanEditTestRun(run))
        {
            return false;
        }
        // A finished run additionally needs edit rights on the run or its test plan.
        return project.ObjectPermissionManager.HasUserPermissionOnObject(
                   user, run, AllowedObjectPermissions.Edit, ChildCheckMode.CheckChildObjectsIfChildPermissionIsSet)
               || project.ObjectPermissionManager.HasUserPermissionOnObject(
                   user, run.TestPlan, AllowedObjectPermissions.Edit, ChildCheckMode.CheckChildObjectsIfChildPermissionIsSet)
               || UserManager.UserHasRole(user, UserRole.Administrator);
    }

    /// <summary>
    /// Carries whatever run, variant and existing item were resolved, so callers can still show the
    /// target. The change flags are all false and no result definition or request is set.
    /// </summary>
    private static TestResultItemPreparation Failed(
        TestResultItemCode code,
        TestResultItemResolved resolved = null,
        TestLibraryPromotedAttributePlan attributePlan = null)
    {
        return new TestResultItemPreparation(
            code,
            resolved?.Run,
            resolved?.Variant,
            resolved?.Variant.ResultItem,
            null,
            null,
            attributePlan,
            false,
            false,
            false,
            false);
    }
}
