/*
 * Prepares and commits AI-driven project changes for reusable test steps (block save, composition
 * save and any other composition capability such as detach) and for review workflow actions (start
 * and perform), and routes requirement-chapter review settings to their own handlers. Each Prepare
 * method checks arguments, permissions and a fingerprint, builds a before/after preview and stores
 * it through _previewStore with a target fingerprint. The matching Commit method works only from
 * the stored draft's arguments and TargetFingerprint. Review prepare and commit both go through
 * ReadReviewPreparation and ReviewFingerprint, so the target is re-read at commit. A helper also
 * stages an uploaded Word file in a temporary folder for an import callback.
 */
using System.Net;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Runs the callback against a source built from the staged bytes written to disk. The folder
    /// is deleted in the finally block once the callback returns, so the file on disk exists only
    /// while the callback runs.
    /// </summary>
    T WithRequirementWordImportSource<T>(AiActionAttachmentContent staged, Func<RequirementWordImportSource, T> action)
    {
        // A new GUID in "N" format (32 hex digits, no hyphens) gives each call its own folder, so
        // concurrent imports do not share files.
        var root = Path.Combine(
            Path.GetTempPath(),
            "SybeNixAiRequirementWordImports",
            Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        try
        {
            // Only the extension of the uploaded name is kept, so the file is always named
            // "source" plus that extension, or plain "source" when the name has none.
            var path = Path.Combine(root, "source" + Path.GetExtension(staged.FileName));
            File.WriteAllBytes(path, staged.Content.ToArray());
            // A null source becomes ExecutionFailed before the hash check is reached.
            var source = RequirementWordImportService.CreateSource(path, staged.FileName)
                ?? throw new AiActionException(AiActionErrorCode.ExecutionFailed);
            // The hash of the written file must match the hash recorded at staging, compared
            // ordinally so letter case counts; any difference means the bytes on disk are not the
            // staged ones.
            if (!string.Equals(source.Sha256, staged.Sha256, StringComparison.Ordinal))
            {
                throw new AiActionException(AiActionErrorCode.ExecutionFailed);
            }
            return action(source);
        }
        finally
        {
            // Only IOException and UnauthorizedAccessException from cleanup are logged and
            // swallowed, so a leftover folder does not replace the callback's result or exception;
            // other cleanup exceptions still propagate.
            try
            {
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
            catch (Exception cleanup) when (cleanup is IOException or UnauthorizedAccessException)
            {
                _logger.LogWarning(
                    cleanup,
                    "Could not remove an AI requirements Word-import temporary folder.");
            }
        }
    }

    /// <summary>
    /// For a managed field, the submitted text must be null or HTML-decode to the current text;
    /// otherwise ConcurrencyConflict is thrown. For example, with managedSteps true, currentSteps
    /// "Open &amp;" and steps "Open &amp;amp;", the check passes and the returned Steps is null.
    /// </summary>
    static (string? Steps, string? Expected) FilterManagedTexts(
        bool managedSteps,
        bool managedExpected,
        string currentSteps,
        string currentExpected,
        string? steps,
        string? expected)
    {
        if ((managedSteps && steps != null && WebUtility.HtmlDecode(steps) != currentSteps)
            || (managedExpected && expected != null && WebUtility.HtmlDecode(expected) != currentExpected))
        {
            throw new AiActionException(AiActionErrorCode.ConcurrencyConflict, WebUiRes.ReusableStepsManagedText);
        }
        // Managed fields come back null, while unmanaged fields pass through unchanged, including
        // null.
        return (managedSteps ? null : steps, managedExpected ? null : expected);
    }

    /// <summary>
    /// Wraps the core preparation and maps ReusableTestStepException codes: "Conflict" to
    /// ConcurrencyConflict, "Forbidden" to PermissionDenied, and any other code to ExecutionFailed,
    /// with the localized controller message and the original exception as the inner exception.
    /// </summary>
    AiActionPreviewHandle PrepareReusableTestStep(
        string capability, Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user, AiActionActorBinding actor,
        string key, JObject arguments)
    {
        try
        {
            return PrepareReusableTestStepCore(capability, project, user, actor, key, arguments);
        }
        catch (ReusableTestStepException exception)
        {
            throw new AiActionException(
                exception.Code == "Conflict" ? AiActionErrorCode.ConcurrencyConflict :
                exception.Code == "Forbidden" ? AiActionErrorCode.PermissionDenied :
                AiActionErrorCode.ExecutionFailed,
                ReusableTestStepsController.Message(exception.Code), exception);
        }
    }

    /// <summary>
    /// The save capability previews a single block. Every other capability works on a test case
    /// variant's composition: composition.save previews the submitted sections, and any other
    /// capability keeps the arguments unchanged as the "after" view.
    /// </summary>
    AiActionPreviewHandle PrepareReusableTestStepCore(
        string capability, Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user, AiActionActorBinding actor,
        string key, JObject arguments)
    {
        EnsureProperties(arguments, "block", "testCaseVariantID", "sections", "expectedFingerprint");
        // A missing expectedFingerprint becomes an empty string, which must still equal the
        // current fingerprint exactly.
        var expectedFingerprint = arguments["expectedFingerprint"]?.Value<string>() ?? "";
        object? before;
        // The preview's "after" object is a separate copy, so the rendered HTML added to it never
        // reaches the arguments stored in the draft.
        var after = (JObject)arguments.DeepClone();
        if (capability == "project.reusable-test-step.save")
        {
            var submitted = arguments["block"]?.ToObject<ReusableTestStepBlock>()
                ?? throw new AiActionException(AiActionErrorCode.ExecutionFailed);
            // An empty ID means a new block. The fresh ReusableTestStepBlock then serves as
            // "before", and its Fingerprint is the value the expected fingerprint is checked
            // against.
            var existing = string.IsNullOrEmpty(submitted.ID) ? new ReusableTestStepBlock() : ReusableTestStepService.Get(project, user, submitted.ID);
            before = existing;
            var unit = project.TestUnitManager.GetTestUnitByID(submitted.TestUnitID);
            // EditData is checked on the test unit named in the submitted block. CanEdit is
            // required only when an existing block is being changed.
            if (unit == null || !project.ObjectPermissionManager.HasUserPermissionOnObject(
                user, unit, AllowedObjectPermissions.EditData) || (!string.IsNullOrEmpty(submitted.ID)
                && !existing.CanEdit))
            {
                throw new AiActionException(AiActionErrorCode.PermissionDenied);
            }
            if (existing.Fingerprint != expectedFingerprint)
            {
                throw new AiActionException(AiActionErrorCode.ConcurrencyConflict);
            }
            // HTML is rendered only for display; the draft keeps the raw StepsRaw and ExpectedRaw
            // text that the commit saves.
            var preview = ReusableTestStepService.PreviewSection(project, user, new ReusableTestStepSection
            {
                StepsRaw = submitted.StepsRaw,
                ExpectedRaw = submitted.ExpectedRaw
            });
            after["block"] = JObject.FromObject(submitted);
            after["block"]!["StepsHtml"] = preview.StepsHtml;
            after["block"]!["ExpectedHtml"] = preview.ExpectedHtml;
        }
        else
        {
            // A missing testCaseVariantID is looked up as ID 0; a null variant becomes NotFound.
            var variant = project.TestCaseManager.GetTestCaseVariantByID(
                arguments["testCaseVariantID"]?.Value<int>() ?? 0)
                ?? throw new AiActionException(AiActionErrorCode.NotFound);
            var composition = ReusableTestStepService.GetComposition(variant, user);
            if (!project.ObjectPermissionManager.HasUserPermissionOnObject(
                user, variant.TestCase, AllowedObjectPermissions.EditData))
            {
                throw new AiActionException(AiActionErrorCode.PermissionDenied);
            }
            // The check happens after permission, so a caller without EditData gets
            // PermissionDenied even when their fingerprint is stale.
            if (composition.Fingerprint != expectedFingerprint)
            {
                throw new AiActionException(AiActionErrorCode.ConcurrencyConflict);
            }
            before = composition;
            if (capability == "project.reusable-test-step.composition.save")
            {
                var submitted = arguments["sections"]?.ToObject<ReusableTestStepSection[]>()
                    ?? throw new AiActionException(AiActionErrorCode.ExecutionFailed);
                // Between 1 and AiVariantLimit sections, inclusive, are accepted, and none of them
                // may be null.
                if (submitted.Length is < 1 or > AiVariantLimit || submitted.Any(section => section == null))
                {
                    throw new AiActionException(AiActionErrorCode.ExecutionFailed);
                }
                // A section referring to a block reuses the current composition's section only
                // when BlockID and Revision both match. For example, b1 at revision 3 against a
                // stored b1 at revision 2 is rendered again like free text.
                after["sections"] = JArray.FromObject(submitted.Select(section =>
                    string.IsNullOrEmpty(section.BlockID)
                        ? ReusableTestStepService.PreviewSection(project, user, section)
                        : composition.Sections.FirstOrDefault(item =>
                            item.BlockID == section.BlockID && item.Revision == section.Revision)
                        ?? ReusableTestStepService.PreviewSection(project, user, section)));
            }
        }
        // The draft stores a clean clone of the submitted arguments and uses expectedFingerprint
        // as the target fingerprint that the commit passes on to the service.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor, capability, key, (JObject)arguments.DeepClone(), expectedFingerprint,
            new JObject
            {
                ["summary"] = WebUiRes.ReusableStepsPreview,
                ["title"] = WebUiRes.ReusableStepsTitle,
                ["before"] = JToken.FromObject(before),
                ["after"] = after,
                ["affectedObjectCount"] = 1,
                ["requiresExplicitCommit"] = true,
                ["riskClass"] = AiActionRiskClass.ContentMutation.ToString()
            }, PreviewLifetime));
    }

    /// <summary>
    /// Runs without instance state, using only the draft. The null-forgiving reads rely on the
    /// arguments having passed preparation, and exceptions map as in preparation but without the
    /// localized message.
    /// </summary>
    static JObject CommitReusableTestStep(
        string capability, Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user, AiActionPreviewDraft draft)
    {
        try
        {
            var a = draft.Arguments;
            object result;
            if (capability == "project.reusable-test-step.save")
            {
                result = ReusableTestStepService.SaveBlock(project, user,
                    a["block"]!.ToObject<ReusableTestStepBlock>()!, draft.TargetFingerprint);
            }
            else
            {
                var variant = project.TestCaseManager.GetTestCaseVariantByID(a["testCaseVariantID"]!.Value<int>())
                    ?? throw new AiActionException(AiActionErrorCode.NotFound);
                // Detach returns nothing here, so the composition is read again after the call to
                // report the new state.
                if (capability == "project.reusable-test-step.composition.detach")
                {
                    ReusableTestStepService.Detach(variant, user, draft.TargetFingerprint);
                    result = ReusableTestStepService.GetComposition(variant, user);
                }
                else
                {
                    result = ReusableTestStepService.SaveComposition(variant, user,
                        a["sections"]?.ToObject<ReusableTestStepSection[]>()
                            ?? throw new AiActionException(AiActionErrorCode.ExecutionFailed),
                        draft.TargetFingerprint);
                }
            }
            return new JObject
            {
                ["message"] = WebUiRes.UiSaved_B3F1BC21,
                ["model"] = JToken.FromObject(result)
            };
        }
        catch (ReusableTestStepException exception)
        {
            throw new AiActionException(
                exception.Code == "Conflict" ? AiActionErrorCode.ConcurrencyConflict :
                exception.Code == "Forbidden" ? AiActionErrorCode.PermissionDenied :
                AiActionErrorCode.ExecutionFailed, exception);
        }
    }

    /// <summary>
    /// Resolves the review group's display name once and uses it both in the localized summary and
    /// as the non-null groupName that selects the start-specific preview fields.
    /// </summary>
    AiActionPreviewHandle PrepareReviewStart(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        var preparation = ReadReviewPreparation("project.review.start", project, user, arguments);
        var groupName = ReviewWorkflowService.GetReviewUserGroupName(project, preparation.ReviewUserGroupId);
        return StoreReviewPreview(actor, key, "project.review.start", project, user, preparation,
            RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewStartReview(
                preparation.Target.Reviewable.ReviewItemName, groupName), "start", groupName);
    }

    /// <summary>
    /// The summary reports the localized target state and the comment's length, not its text. A
    /// null groupName marks the preview as a perform.
    /// </summary>
    AiActionPreviewHandle PrepareReviewPerform(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        var preparation = ReadReviewPreparation("project.review.perform", project, user, arguments);
        return StoreReviewPreview(actor, key, "project.review.perform", project, user, preparation,
            RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewPerformReview(
                preparation.Target.Reviewable.ReviewItemName,
                RuntimeWebMain.AI.Actions.AiActionLocalization.ReviewState(preparation.TargetState.DeclaredName()),
                preparation.Comment.Length), "perform", null);
    }

    AiActionPreviewHandle StoreReviewPreview(
        AiActionActorBinding actor, string key, string capabilityId, Runtime.Code.BusinessLogic.Projects.Project project, User user,
        ReviewActionPreparation preparation, string summary, string operation, string? groupName)
    {
        // The current state is read from the live reviewable at preparation time and appears both
        // as currentState and as the localized "before" value.
        var current = preparation.Target.Reviewable.ReviewState;
        var changes = new JObject
        {
            ["summary"] = summary,
            ["operation"] = operation,
            ["entityType"] = ReviewEntityType,
            ["itemId"] = preparation.Target.Reviewable.ReviewItemID,
            ["itemKind"] = preparation.Target.Kind,
            ["title"] = preparation.Target.Reviewable.ReviewItemName,
            ["currentState"] = current.DeclaredName(),
            ["targetState"] = preparation.TargetState.DeclaredName(),
            ["changes"] = new JArray(new JObject
            {
                ["field"] = "review-state",
                ["before"] = RuntimeWebMain.AI.Actions.AiActionLocalization.ReviewState(current.DeclaredName()),
                ["after"] = RuntimeWebMain.AI.Actions.AiActionLocalization.ReviewState(preparation.TargetState.DeclaredName())
            }),
            ["affectedObjectCount"] = 2,
            ["executionSemantics"] = "revalidate-before-commit; append-immutable-review-history; update-review-state",
            ["riskClass"] = AiActionRiskClass.ReviewOrLifecycle.ToString(),
            ["requiresExplicitCommit"] = true
        };
        // For a perform, a second change row runs from 0 to the comment length; for example, a
        // 42-character comment gives before 0 and after 42.
        if (groupName != null)
        {
            changes["reviewUserGroupId"] = preparation.ReviewUserGroupId;
            changes["reviewUserGroupName"] = groupName;
        }
        else
        {
            changes["commentLength"] = preparation.Comment.Length;
            ((JArray)changes["changes"]!).Add(new JObject
            {
                ["field"] = "review-comment-length", ["before"] = 0,
                ["after"] = preparation.Comment.Length
            });
        }
        // The stored arguments are rebuilt by ReviewArguments rather than copied, with the flag
        // true for perform. The fingerprint of the target is taken now and kept as
        // TargetFingerprint.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor, capabilityId, key,
            ReviewArguments(preparation, groupName == null),
            ReviewFingerprint(project, user, preparation.Target), changes, PreviewLifetime));
    }

    JObject CommitReviewStart(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft)
        => CommitReview(project, user, draft, false);

    JObject CommitReviewPerform(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft)
        => CommitReview(project, user, draft, true);

    /// <summary>
    /// Re-reads the preparation from the stored arguments. Any failure other than PermissionDenied
    /// is logged and reported as ConcurrencyConflict, while PermissionDenied passes through
    /// unchanged.
    /// </summary>
    JObject CommitReview(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft, bool perform)
    {
        ReviewActionPreparation preparation;
        try
        {
            preparation = ReadReviewPreparation(draft.CapabilityId, project, user, draft.Arguments);
        }
        catch (AiActionException exception) when (exception.Code != AiActionErrorCode.PermissionDenied)
        {
            _logger.LogWarning(exception,
                "A prepared review action failed commit revalidation. Capability='{CapabilityId}', ItemKind='{ItemKind}', ItemID='{ItemId}'.",
                draft.CapabilityId, draft.Arguments["itemKind"]?.Value<string>(),
                draft.Arguments["itemId"]?.Value<int>());
            throw new AiActionException(AiActionErrorCode.ConcurrencyConflict, exception);
        }
        // The recomputed fingerprint is checked against the one stored at preparation before any
        // write is attempted.
        EnsureStructureUnchanged(ReviewFingerprint(project, user, preparation.Target), draft.TargetFingerprint);
        // Perform also passes expectedRevisionFingerprint from the stored arguments, which is null
        // when that key is absent.
        var result = perform
            ? ReviewWorkflowActionService.Perform(project, user, preparation.Target.Kind, preparation.Target.Reviewable.ReviewItemID,
                preparation.TargetState.DeclaredName(), preparation.Comment, draft.Arguments.Value<string>("expectedRevisionFingerprint"))
            : ReviewWorkflowActionService.Start(project, user, preparation.Target.Kind,
                preparation.Target.Reviewable.ReviewItemID, preparation.ReviewUserGroupId);
        // A Success code with a missing Item, Reviewable or HistoryItem also takes this branch and
        // is logged with the code as it was returned.
        if (result.Code != ReviewWorkflowCode.Success || result.Item == null || result.Reviewable == null || result.HistoryItem == null)
        {
            _logger.LogWarning(
                "A prepared review action failed during execution. Capability='{CapabilityId}', ItemKind='{ItemKind}', ItemID='{ItemId}', ResultCode='{ResultCode}'.",
                draft.CapabilityId, preparation.Target.Kind, preparation.Target.Reviewable.ReviewItemID,
                result.Code);
            ThrowForReviewCode(result.Code, true);
        }
        // objectVersion is recomputed from the updated item and reviewable, not taken from the
        // draft.
        return new JObject
        {
            ["message"] = perform
                ? RuntimeWebMain.AI.Actions.AiActionLocalization.PerformedReview(result.Reviewable.ReviewItemName)
                : RuntimeWebMain.AI.Actions.AiActionLocalization.StartedReview(result.Reviewable.ReviewItemName),
            ["entityType"] = ReviewEntityType,
            ["itemId"] = result.Reviewable.ReviewItemID,
            ["itemKind"] = preparation.Target.Kind,
            ["historyId"] = result.HistoryItem.ID,
            ["title"] = result.Reviewable.ReviewItemName,
            ["reviewState"] = result.Reviewable.ReviewState.DeclaredName(),
            ["reviewUserGroupId"] = result.Reviewable.ReviewUserGroupID,
            ["url"] = ReviewWorkflowService.TargetUrl(result.Reviewable),
            ["objectVersion"] = ReviewFingerprint(project, user, new ReviewWorkflowResolvedTarget(result.Item, result.Reviewable, preparation.Target.Kind))
        };
    }

    /// <summary>
    /// Lists the same three capability IDs that the two dispatchers below accept.
    /// </summary>
    static bool IsReviewWrite(string id) => id is "project.review.start" or "project.review.perform"
        or "project.requirement-chapter.review-settings.update";

    /// <summary>
    /// Any other ID gives ValidationFailed; the requirement-chapter ID goes to the review settings
    /// handlers.
    /// </summary>
    AiActionPreviewHandle PrepareReviewAction(string id, Runtime.Code.BusinessLogic.Projects.Project project, User user,
        AiActionActorBinding actor, string key, JObject arguments) => id switch
    {
        "project.review.start" => PrepareReviewStart(project, user, actor, key, arguments),
        "project.review.perform" => PrepareReviewPerform(project, user, actor, key, arguments),
        "project.requirement-chapter.review-settings.update" => PrepareRequirementReviewSettings(project, user, actor, key, arguments),
        _ => throw new AiActionException(AiActionErrorCode.ValidationFailed)
    };

    /// <summary>
    /// Mirrors the prepare dispatch, so each capability ID commits with the counterpart of the
    /// method that prepared it.
    /// </summary>
    JObject CommitReviewAction(string id, Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft) => id switch
    {
        "project.review.start" => CommitReviewStart(project, user, draft),
        "project.review.perform" => CommitReviewPerform(project, user, draft),
        "project.requirement-chapter.review-settings.update" => CommitRequirementReviewSettings(project, user, draft),
        _ => throw new AiActionException(AiActionErrorCode.ValidationFailed)
    };
}
