/*
 * Builds previews and commits for title and description edits on test containers and test plans.
 * PrepareTestPlanningUpdate compares the item's current values with the requested ones. It stores
 * a draft holding the item id, the new values and a fingerprint. A commit method later reads that
 * draft back, resolves the item and checks that the stored fingerprint still matches. It then
 * calls TestPlanningStructureService and shapes the reply through CompleteTestPlanningUpdate. Plan
 * commits also hold an edit lock, re-read the plan under it and check permission both before and
 * after taking the lock.
 */
#nullable enable

using System;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Builds the preview and stores it; nothing is written to the item here. When the caller
    /// passes editFingerprint it is stored as is; otherwise ObjectFingerprint(item) is used. The
    /// stored value becomes draft.TargetFingerprint, which each commit compares before writing.
    /// </summary>
    private AiActionPreviewHandle PrepareTestPlanningUpdate(AiActionActorBinding actor, string idempotencyKey, string capabilityId, string entityType, DBObjectBase item, string title, string description, string summary, string? editFingerprint = null)
    {
        var currentTitle = DisplayPlainTitle(item);
        var currentDescription = TestPlanningDescription(item);
        var changes = new JArray();

        // The comparison is ordinal, so a change of case only, such as "Login" to "login", still
        // counts as a title change.
        if (!String.Equals(currentTitle, title, StringComparison.Ordinal))
            changes.Add(TestPlanningChange("title", currentTitle, title));

        // Description changes are reported only as character counts, passed through
        // AiActionLocalization.CharacterCount, and never as the HTML text. For example, 120
        // characters becoming 95 gives before and after values built from 120 and 95.
        if (!String.Equals(currentDescription, description, StringComparison.Ordinal))
            changes.Add(TestPlanningChange("description", AiActionLocalization.CharacterCount(currentDescription.Length), AiActionLocalization.CharacterCount(description.Length)));

        // The first JObject is what the commits read back, so the keys itemId, title and
        // descriptionHtml must stay in step with them. With no detected changes the preview is
        // still stored, with affectedObjectCount 0.
        return _previewStore.Prepare(new AiActionPreviewDraft(actor,
                                                              capabilityId,
                                                              idempotencyKey,
                                                              new JObject
                                                              {
                                                                  ["itemId"] = item.ID,
                                                                  ["title"] = title,
                                                                  ["descriptionHtml"] = description
                                                              },
                                                              editFingerprint ?? ObjectFingerprint(item),
                                                              new JObject
                                                              {
                                                                  ["summary"] = summary,
                                                                  ["operation"] = "update",
                                                                  ["entityType"] = entityType,
                                                                  ["itemId"] = item.ID,
                                                                  ["changes"] = changes,
                                                                  ["affectedObjectCount"] = changes.Count > 0 ? 1 : 0,
                                                                  ["riskClass"] = AiActionRiskClass.Medium.ToString(),
                                                                  ["requiresExplicitCommit"] = true
                                                              }, PreviewLifetime));
    }

    private static JObject TestPlanningChange(string field, string before, string after)
    {
        return new JObject
        {
            ["field"] = field,
            ["before"] = before,
            ["after"] = after
        };
    }

    /// <summary>
    /// Container commits take no edit lock. The item is resolved from the stored itemId and checked
    /// against the stored fingerprint through EnsureTargetUnchanged before UpdateContainer runs.
    /// </summary>
    private static JObject CommitTestContainerUpdate(Project project, User user, AiActionPreviewDraft draft)
    {
        TestContainer container = ResolveTestContainer(project, draft.Arguments["itemId"]!.Value<Int32>());
        EnsureTargetUnchanged(container, draft.TargetFingerprint);

        TestPlanningStructureResult<TestContainer> result = TestPlanningStructureService.UpdateContainer(project,
                                                                                                          user,
                                                                                                          container,
                                                                                                          draft.Arguments["title"]!.Value<string>()!,
                                                                                                          draft.Arguments["descriptionHtml"]!.Value<string>());

        return CompleteTestPlanningUpdate(result,
                                          TestContainerEntityType,
                                          TestContainerItemKind,
                                          AiActionLocalization.UpdatedTestContainer(DisplayPlainTitle(container)));
    }

    private static JObject CommitTestPlanUpdate(Project project, User user, AiActionPreviewDraft draft)
    {
        Int32 plannedTestCaseId = draft.Arguments["itemId"]!.Value<Int32>();
        TestPlan plan = ResolveTestPlan(project, plannedTestCaseId);

        // Permission is checked first so that a forbidden caller is rejected before any lock is
        // requested.
        if (!TestPlanningStructureService.CanUpdate(project, user, plan))
            throw new AiActionException(AiActionErrorCode.Forbidden);

        using LockGuard guard = AcquirePlanningEditLock(project, plan);
        (TestPlan? lockedPlan, PlanningEditSnapshot snapshot) = PlanningEditState.ReadPlan(project, plannedTestCaseId);

        // The plan is read again under the lock. A missing plan or snapshot means it disappeared
        // after the preview, which is reported as NotFound.
        if (lockedPlan is null || snapshot is null)
            throw new AiActionException(AiActionErrorCode.NotFound);

        // Permission is checked again against the locked copy, because the first check used the
        // plan read before the lock was held.
        if (!TestPlanningStructureService.CanUpdate(project, user, lockedPlan))
            throw new AiActionException(AiActionErrorCode.Forbidden);

        // For plans the comparison uses the snapshot's ExpectedEditFingerprint rather than
        // ObjectFingerprint. The fingerprint stored at preview time must therefore be in that same
        // form, which the editFingerprint parameter of PrepareTestPlanningUpdate allows.
        EnsureStructureUnchanged(snapshot.ExpectedEditFingerprint, draft.TargetFingerprint);

        TestPlanningStructureResult<TestPlan> result = TestPlanningStructureService.UpdatePlan(project,
                                                                                               user,
                                                                                               lockedPlan,
                                                                                               draft.Arguments["title"]!.Value<string>()!,
                                                                                               draft.Arguments["descriptionHtml"]!.Value<string>());

        return CompleteTestPlanningUpdate(result,
                                          TestPlanEntityType,
                                          TestPlanItemKind,
                                          AiActionLocalization.UpdatedTestPlan(DisplayPlainTitle(lockedPlan)));
    }

    /// <summary>
    /// The returned guard is disposed by the caller's using declaration, so the lock covers the
    /// update and the shaping of its result. A LockException becomes PreviewConflict, with the
    /// original kept as the inner exception.
    /// </summary>
    private static LockGuard AcquirePlanningEditLock(Project project, DBObjectBase item)
    {
        try
        {
            return project.LockManager.LockForStatelessOperation(item);
        }
        catch (LockException exception)
        {
            throw new AiActionException(AiActionErrorCode.PreviewConflict, exception);
        }
    }

    private static JObject CompleteTestPlanningUpdate<T>(TestPlanningStructureResult<T> result, string entityType, string itemKind, string message)
        where T : DBObjectBase
    {
        // Any code other than Updated, or an Updated result without an item, is handed to
        // ThrowForTestPlanningStructureCode before the reply is built.
        if (result.Code != TestPlanningStructureCode.Updated || result.Item is null)
            ThrowForTestPlanningStructureCode(result.Code);

        // "changed" reflects WasChanged, so it can be false when the stored values already
        // matched. objectVersion is the fingerprint of the updated item.
        return new JObject
        {
            ["message"] = message,
            ["entityType"] = entityType,
            ["itemId"] = result.Item.ID,
            ["title"] = DisplayPlainTitle(result.Item),
            ["changed"] = result.WasChanged,
            ["url"] = TestPlanningUrl(itemKind, result.Item.ID),
            ["objectVersion"] = ObjectFingerprint(result.Item)
        };
    }

    /// <summary>
    /// Missing descriptions and unsupported item types both yield an empty string. As a result, the
    /// comparison and length count in PrepareTestPlanningUpdate never see null.
    /// </summary>
    private static string TestPlanningDescription(DBObjectBase item)
    {
        return item switch
        {
            TestContainer container => container.DescriptionRaw ?? String.Empty,
            TestPlan plan => plan.DescriptionRaw ?? String.Empty,
            _ => String.Empty
        };
    }
}
