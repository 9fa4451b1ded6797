/*
 * Turns tool-call arguments into stored previews, and later commits them, for four test-library
 * changes: replacing the quick rows of a test-case variant, moving a test unit or test case one
 * step, and deleting a test unit or test case. Each Prepare method reads and checks its arguments,
 * resolves the target, checks permission, and hands the preview store a draft. That draft holds
 * normalized arguments, a fingerprint of the target's current state, and a preview JSON with a
 * risk class. The matching static Commit method gets only that draft. It resolves the target again
 * from the stored arguments and rejects the change if the fingerprint no longer matches; only then
 * does it call the mutation service and build a result JSON. Two requirement-link entry points
 * pass their action name and link direction to a shared preparer.
 */
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Runs the full quick-row validation without saving anything, so the preview can show exact
    /// added, updated and removed counts before the user commits.
    /// </summary>
    private AiActionPreviewHandle PrepareTestCaseQuickRowsReplace(
        Project project,
        User user,
        AiActionActorBinding actor,
        string idempotencyKey,
        JObject arguments)
    {
        EnsureProperties(arguments, "testCaseId", "variantId", "rows");
        var testCase = ResolveTestCase(project, ReadPositiveId(arguments, "testCaseId"));
        var variantId = ReadPositiveId(arguments, "variantId", required: true);
        var rows = ReadQuickRows(arguments);
        // AiQuickRowLimit is passed both here and to Replace at commit time, so a row set that
        // passed the preview cannot be judged by a different limit later.
        var plan = QuickRowsMutationService.Validate(project, user, testCase, variantId, rows, AiQuickRowLimit);
        if (!plan.IsSuccess || plan.Variant is null)
            ThrowForVariantCode(plan.Code);

        var title = VariantTitle(plan.Variant);
        // The stored arguments are rebuilt from the parsed rows and the resolved variant ID rather
        // than copied from the raw request. The commit then reads one known shape through
        // ReadQuickRows.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.test-case.quick-rows.replace",
            idempotencyKey,
            CreateQuickRowsArguments(testCase.ID, plan.Variant.ID, rows),
            TestLibraryEditFingerprint.Create(testCase),
            new JObject
            {
                ["summary"] = AiActionLocalization.PreviewReplaceQuickRows(
                    title,
                    plan.AddedCount,
                    plan.UpdatedCount,
                    plan.RemovedCount),
                ["operation"] = "replace",
                ["entityType"] = "quick-row",
                ["itemId"] = plan.Variant.ID,
                ["testCaseId"] = testCase.ID,
                ["title"] = title,
                ["changes"] = new JArray(
                    CountChange("quick-rows-added", plan.AddedCount),
                    CountChange("quick-rows-updated", plan.UpdatedCount),
                    CountChange("quick-rows-removed", plan.RemovedCount)),
                ["affectedObjectCount"] = plan.AddedCount + plan.UpdatedCount + plan.RemovedCount,
                ["containsRemovals"] = plan.RemovedCount > 0,
                ["riskClass"] = AiActionRiskClass.Destructive.ToString(),
                ["requiresExplicitCommit"] = true
            },
            PreviewLifetime));
    }

    /// <summary>
    /// Static because it works only from the stored draft. Both IDs and the rows come from the
    /// arguments written by CreateQuickRowsArguments, so the null-forgiving reads rely on that
    /// shape.
    /// </summary>
    private static JObject CommitTestCaseQuickRowsReplace(Project project, User user, AiActionPreviewDraft draft)
    {
        var itemId = draft.Arguments["testCaseId"]!.Value<int>();
        // CommitCheckedLibraryEdit gets a resolver and a mutation callback instead of a resolved
        // test case, so it can do its own check on the draft before the mutation runs.
        return CommitCheckedLibraryEdit(
            project,
            user,
            draft,
            () => ResolveTestCase(project, itemId),
            testCase =>
            {
                var rows = ReadQuickRows(draft.Arguments);
                // Replace runs the same validation again at commit time, because the variant may
                // have changed since the preview was built.
                var result = QuickRowsMutationService.Replace(
                    project,
                    user,
                    testCase,
                    draft.Arguments["variantId"]!.Value<int>(),
                    rows,
                    AiQuickRowLimit);
                if (result.Code != TestLibraryVariantCode.Success || result.Variant is null)
                    ThrowForVariantCode(result.Code);

                var variant = result.Variant;
                var title = VariantTitle(variant);
                return new JObject
                {
                    ["message"] = AiActionLocalization.ReplacedQuickRows(title, variant.QuickRows.Count),
                    ["entityType"] = "test-case-variant",
                    ["itemId"] = variant.ID,
                    ["testCaseId"] = testCase.ID,
                    ["title"] = title,
                    ["quickRowCount"] = variant.QuickRows.Count,
                    ["url"] = $"/project/test-library/case/{testCase.ID}?variantId={variant.ID}",
                    ["unchanged"] = result.AddedCount + result.UpdatedCount + result.RemovedCount == 0,
                    ["objectVersion"] = VariantAggregateFingerprint(testCase)
                };
            });
    }

    /// <summary>
    /// Writes the argument object that both the preview draft and ReadQuickRows at commit use. A
    /// row without an ID gets an explicit null id, a null cell list becomes an empty array, and a
    /// null cell value becomes an explicit JSON null, so every key is always present.
    /// </summary>
    private static JObject CreateQuickRowsArguments(
        int testCaseId,
        int variantId,
        IReadOnlyList<TestLibraryQuickRowInput> rows) => new()
        {
            ["testCaseId"] = testCaseId,
            ["variantId"] = variantId,
            ["rows"] = new JArray(rows.Select(row => new JObject
            {
                ["id"] = row.Id.HasValue ? new JValue(row.Id.Value) : JValue.CreateNull(),
                ["cells"] = new JArray((row.Cells ?? Array.Empty<TestLibraryQuickCellInput>()).Select(cell => new JObject
                {
                    ["fieldId"] = cell.QuickStyleFieldId,
                    ["value"] = cell.Value is null ? JValue.CreateNull() : cell.Value
                }))
            }))
        };

    /// <summary>
    /// The permission check runs before any position is worked out. A denied move throws
    /// PermissionDenied and no preview is stored.
    /// </summary>
    private AiActionPreviewHandle PrepareTestUnitReorder(
        Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
    {
        EnsureProperties(arguments, "itemId", "direction");
        var unit = ResolveTestUnit(project, ReadItemId(arguments));
        var direction = ReadDirection(arguments);
        if (!StructureService.CanReorder(project, user, unit, direction))
            throw new AiActionException(AiActionErrorCode.PermissionDenied);

        // Positions are zero-based. The target index comes from the current index, the number of
        // siblings and the direction, all read now and shown in the preview.
        var current = TestLibraryStructureService.GetPosition(project, unit);
        var target = TestLibraryStructureService.GetTargetPosition(current, TestUnitSiblingCount(project, unit), direction);
        var title = DisplayTitle(unit);
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.test-unit.reorder",
            idempotencyKey,
            CreateReorderArguments(unit.ID, direction),
            ReorderFingerprint(project, unit, unit.Parent),
            CreateReorderPreview("test-unit", unit.ID, title, current, target,
                AiActionLocalization.PreviewReorderTestUnit(title, current + 1, target + 1)),
            PreviewLifetime));
    }

    /// <summary>
    /// Works the same way as the test-unit reorder, except that the sibling count is the number of
    /// test cases under the parent unit.
    /// </summary>
    private AiActionPreviewHandle PrepareTestCaseReorder(
        Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
    {
        EnsureProperties(arguments, "itemId", "direction");
        var testCase = ResolveTestCase(project, ReadItemId(arguments));
        var direction = ReadDirection(arguments);
        if (!StructureService.CanReorder(project, user, testCase, direction))
            throw new AiActionException(AiActionErrorCode.PermissionDenied);

        // A test case with no parent unit cannot be reordered. This check comes after the
        // permission check, so a denied user gets PermissionDenied even for such a case.
        var parent = testCase.TestUnit ?? throw new AiActionException(AiActionErrorCode.UnsupportedOnTarget);
        var current = TestLibraryStructureService.GetPosition(testCase);
        var target = TestLibraryStructureService.GetTargetPosition(
            current,
            parent.ChildTestCases.Count,
            direction);
        var title = DisplayTitle(testCase);
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.test-case.reorder",
            idempotencyKey,
            CreateReorderArguments(testCase.ID, direction),
            ReorderFingerprint(project, testCase, parent),
            CreateReorderPreview("test-case", testCase.ID, title, current, target,
                AiActionLocalization.PreviewReorderTestCase(title, current + 1, target + 1)),
            PreviewLifetime));
    }

    /// <summary>
    /// A unit with test-plan references on itself or any descendant can be deleted only when the
    /// project setting allows it. Otherwise the request fails with Conflict before any preview is
    /// stored.
    /// </summary>
    private AiActionPreviewHandle PrepareTestUnitDelete(
        Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
    {
        EnsureProperties(arguments, "itemId");
        var unit = ResolveTestUnit(project, ReadItemId(arguments));
        if (!StructureService.CanDelete(project, user, unit))
            throw new AiActionException(AiActionErrorCode.PermissionDenied);
        if (project.TestUnitManager.HasElementOrChildrenTestPlanReferences(unit)
            && !project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences)
        {
            throw new AiActionException(AiActionErrorCode.Conflict);
        }

        var title = DisplayTitle(unit);
        // The logical object count covers everything the delete would remove and becomes the
        // preview's affectedObjectCount.
        var count = TestLibraryStructureService.CountLogicalObjects(unit);
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.test-unit.delete",
            idempotencyKey,
            CreateItemArguments(unit.ID),
            DeleteFingerprint(project, unit, unit.Parent),
            CreateDeletePreview("test-unit", unit.ID, title, count, AiActionLocalization.PreviewDeleteTestUnit(title, count)),
            PreviewLifetime));
    }

    /// <summary>
    /// Uses the same permission and test-plan-reference checks as the unit delete. Its localized
    /// summary takes only the title, while the count still fills affectedObjectCount.
    /// </summary>
    private AiActionPreviewHandle PrepareTestCaseDelete(
        Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
    {
        EnsureProperties(arguments, "itemId");
        var testCase = ResolveTestCase(project, ReadItemId(arguments));
        if (!StructureService.CanDelete(project, user, testCase))
            throw new AiActionException(AiActionErrorCode.PermissionDenied);
        if (project.TestCaseManager.HasElementOrChildrenTestPlanReferences(testCase)
            && !project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences)
        {
            throw new AiActionException(AiActionErrorCode.Conflict);
        }

        var title = DisplayTitle(testCase);
        var count = TestLibraryStructureService.CountLogicalObjects(testCase);
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.test-case.delete",
            idempotencyKey,
            CreateItemArguments(testCase.ID),
            DeleteFingerprint(project, testCase, testCase.TestUnit),
            CreateDeletePreview("test-case", testCase.ID, title, count, AiActionLocalization.PreviewDeleteTestCase(title)),
            PreviewLifetime));
    }

    /// <summary>
    /// Resolves the unit again from the stored ID and compares a fresh reorder fingerprint with the
    /// one saved at preview time. Any mismatch throws before the structure service is called.
    /// </summary>
    private static JObject CommitTestUnitReorder(Project project, User user, AiActionPreviewDraft draft)
    {
        var unit = ResolveTestUnit(project, draft.Arguments["itemId"]!.Value<int>());
        EnsureStructureUnchanged(ReorderFingerprint(project, unit, unit.Parent), draft.TargetFingerprint);
        var result = StructureService.ReorderTestUnit(project, user, unit, ReadDirection(draft.Arguments));
        // Unchanged counts as success here, so a move that leaves the unit where it was returns a
        // normal result flagged as unchanged instead of an error.
        if (result.Code is not TestLibraryStructureCode.Success and not TestLibraryStructureCode.Unchanged)
            ThrowForStructureCode(result.Code);

        // The position is read again after the move and made one-based, so the message shows the
        // real final slot, not the index predicted in the preview.
        var position = TestLibraryStructureService.GetPosition(project, unit) + 1;
        return CreateReorderResult("test-unit", unit, position,
            AiActionLocalization.ReorderedTestUnit(DisplayPlainTitle(unit), position),
            $"/project/test-library/unit/{unit.ID}", result.Code == TestLibraryStructureCode.Unchanged);
    }

    /// <summary>
    /// Mirrors the unit reorder. The fingerprint is rebuilt with the test case's current parent, so
    /// a case that moved to another unit no longer matches the stored draft.
    /// </summary>
    private static JObject CommitTestCaseReorder(Project project, User user, AiActionPreviewDraft draft)
    {
        var testCase = ResolveTestCase(project, draft.Arguments["itemId"]!.Value<int>());
        EnsureStructureUnchanged(ReorderFingerprint(project, testCase, testCase.TestUnit), draft.TargetFingerprint);
        var result = StructureService.ReorderTestCase(project, user, testCase, ReadDirection(draft.Arguments));
        if (result.Code is not TestLibraryStructureCode.Success and not TestLibraryStructureCode.Unchanged)
            ThrowForStructureCode(result.Code);

        var position = TestLibraryStructureService.GetPosition(testCase) + 1;
        return CreateReorderResult("test-case", testCase, position,
            AiActionLocalization.ReorderedTestCase(DisplayPlainTitle(testCase), position),
            $"/project/test-library/case/{testCase.ID}", result.Code == TestLibraryStructureCode.Unchanged);
    }

    /// <summary>
    /// The title and ID are read before DeleteTestUnit, so the result does not need the unit object
    /// once it has been removed.
    /// </summary>
    private static JObject CommitTestUnitDelete(Project project, User user, AiActionPreviewDraft draft)
    {
        var unit = ResolveTestUnit(project, draft.Arguments["itemId"]!.Value<int>());
        EnsureStructureUnchanged(DeleteFingerprint(project, unit, unit.Parent), draft.TargetFingerprint);
        var title = DisplayPlainTitle(unit);
        var itemId = unit.ID;
        var result = StructureService.DeleteTestUnit(project, user, unit);
        // Only Success is accepted. A delete has no Unchanged outcome the way a reorder does.
        if (result.Code != TestLibraryStructureCode.Success)
            ThrowForStructureCode(result.Code);

        return CreateDeleteResult("test-unit", itemId, title, AiActionLocalization.DeletedTestUnit(title));
    }

    /// <summary>
    /// Same order as the unit delete: check the fingerprint, record the title and ID, delete, then
    /// accept only Success.
    /// </summary>
    private static JObject CommitTestCaseDelete(Project project, User user, AiActionPreviewDraft draft)
    {
        var testCase = ResolveTestCase(project, draft.Arguments["itemId"]!.Value<int>());
        EnsureStructureUnchanged(DeleteFingerprint(project, testCase, testCase.TestUnit), draft.TargetFingerprint);
        var title = DisplayPlainTitle(testCase);
        var itemId = testCase.ID;
        var result = StructureService.DeleteTestCase(project, user, testCase);
        if (result.Code != TestLibraryStructureCode.Success)
            ThrowForStructureCode(result.Code);

        return CreateDeleteResult("test-case", itemId, title, AiActionLocalization.DeletedTestCase(title));
    }

    /// <summary>
    /// Takes zero-based indices and shows them one-based. For example, current 2 and target 1 give
    /// a before of 3 and an after of 2. If the target index equals the current one,
    /// affectedObjectCount is 0.
    /// </summary>
    private static JObject CreateReorderPreview(
        string entityType, int itemId, string title, int current, int target, string summary) => new()
        {
            ["summary"] = summary,
            ["operation"] = "reorder",
            ["entityType"] = entityType,
            ["itemId"] = itemId,
            ["title"] = title,
            ["changes"] = new JArray(new JObject
            {
                ["field"] = "position",
                ["before"] = current + 1,
                ["after"] = target + 1
            }),
            ["affectedObjectCount"] = current == target ? 0 : 1,
            ["riskClass"] = AiActionRiskClass.LowRiskWrite.ToString(),
            ["requiresExplicitCommit"] = true
        };

    /// <summary>
    /// Every delete preview is marked Destructive and irreversible, and it always needs an explicit
    /// commit, whatever the count.
    /// </summary>
    private static JObject CreateDeletePreview(
        string entityType, int itemId, string title, int count, string summary) => new()
        {
            ["summary"] = summary,
            ["operation"] = "delete",
            ["entityType"] = entityType,
            ["itemId"] = itemId,
            ["title"] = title,
            ["affectedObjectCount"] = count,
            ["riskClass"] = AiActionRiskClass.Destructive.ToString(),
            ["irreversible"] = true,
            ["requiresExplicitCommit"] = true
        };

    /// <summary>
    /// The title falls back to the item's plain display title when none is given. objectVersion is
    /// the item's fingerprint after the move, for later checks.
    /// </summary>
    private static JObject CreateReorderResult(
        string entityType, DBObjectBase item, int position, string message, string url,
        bool unchanged, string? title = null) => new()
        {
            ["message"] = message,
            ["entityType"] = entityType,
            ["itemId"] = item.ID,
            ["title"] = title ?? DisplayPlainTitle(item),
            ["position"] = position,
            ["url"] = url,
            ["unchanged"] = unchanged,
            ["objectVersion"] = ObjectFingerprint(item)
        };

    /// <summary>
    /// Built only from values recorded before deletion. It carries no URL or object version because
    /// the target no longer exists.
    /// </summary>
    private static JObject CreateDeleteResult(string entityType, int itemId, string title, string message) => new()
    {
        ["message"] = message,
        ["entityType"] = entityType,
        ["itemId"] = itemId,
        ["title"] = title,
        ["deleted"] = true,
        ["irreversible"] = true
    };

    /// <summary>
    /// Create and delete differ only in the action name stored in the draft and the link operation
    /// passed to PrepareRequirementLink.
    /// </summary>
    private AiActionPreviewHandle PrepareRequirementLinkCreate(
        Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
        => PrepareRequirementLink(
            project, user, actor, idempotencyKey, arguments,
            "project.test-case.requirement-link.create",
            TestLibraryRequirementLinkOperation.Link);

    private AiActionPreviewHandle PrepareRequirementLinkDelete(
        Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
        => PrepareRequirementLink(
            project, user, actor, idempotencyKey, arguments,
            "project.test-case.requirement-link.delete",
            TestLibraryRequirementLinkOperation.Unlink);
}
