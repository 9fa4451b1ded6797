/*
 * Prepares and commits AI-proposed links and unlinks between test cases and requirement chapters,
 * and holds shared helpers for test library actions: argument builders and readers, mapping of
 * result codes to AI errors, SHA-256 fingerprints of content and sibling order, display titles,
 * and the preview step for test unit and test case title updates. A prepare method validates,
 * builds a preview JSON object and stores a draft through _previewStore, with stable arguments and
 * a fingerprint of the target. The commit path reads those stored arguments, validates again and
 * compares a freshly computed fingerprint with the stored one before applying the change. Every
 * failure leaves as an AiActionException carrying a mapped error code.
 */
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Builds a preview only; nothing is linked or unlinked here, and the stored draft is what the
    /// later commit works from.
    /// </summary>
    private AiActionPreviewHandle PrepareRequirementLink(
        Project project,
        User user,
        AiActionActorBinding actor,
        string idempotencyKey,
        JObject arguments,
        string capabilityId,
        TestLibraryRequirementLinkOperation operation)
    {
        (int testCaseId, int requirementChapterId) = ReadRequirementLinkArguments(arguments);
        // Validation runs with the same operation the commit will use, so the preview reflects the
        // same permission and existence checks.
        TestLibraryRequirementLinkPlan plan = RequirementLinkMutationService.Validate(project, user, testCaseId, requirementChapterId, operation);
        if (!plan.IsSuccess)
            ThrowForRequirementLinkCode(plan.Code);

        string testCaseTitle = plan.TestCase.Title ?? string.Empty;
        string chapterTitle = ((SybeNix.Runtime.Code.BusinessLogic.ITitle)plan.RequirementChapter).Title ?? string.Empty;
        bool isLink = operation == TestLibraryRequirementLinkOperation.Link;
        // Derives the link state before and after from whether the plan changes anything. Link
        // with IsChanged true gives before false and after true; Link with IsChanged false gives
        // before true and after true (already linked); Unlink with IsChanged true gives before
        // true and after false; Unlink unchanged gives before false and after false.
        bool before = plan.IsChanged != isLink;
        bool after = plan.IsChanged ? isLink : before;
        // Unlinking is marked Destructive, while linking is classed as Create.
        AiActionRiskClass riskClass = isLink ? AiActionRiskClass.Create : AiActionRiskClass.Destructive;
        string summary = isLink
            ? AiActionLocalization.PreviewLinkRequirement(testCaseTitle, chapterTitle, plan.ImpactCount, plan.IsChanged)
            : AiActionLocalization.PreviewUnlinkRequirement(testCaseTitle, chapterTitle, plan.ImpactCount, plan.IsChanged);
        // affectedObjectCount drops to 0 when nothing would change, and requiresExplicitCommit is
        // always true for this preview.
        JObject preview = new()
        {
            ["summary"] = summary,
            ["operation"] = isLink ? "link-requirement" : "unlink-requirement",
            ["entityType"] = "requirement-link",
            ["itemId"] = testCaseId,
            ["requirementChapterId"] = requirementChapterId,
            ["title"] = testCaseTitle,
            ["changes"] = new JArray(new JObject
            {
                ["field"] = "requirement-link",
                ["before"] = before ? AiActionLocalization.RequirementLinked : AiActionLocalization.RequirementNotLinked,
                ["after"] = after ? AiActionLocalization.RequirementLinked : AiActionLocalization.RequirementNotLinked
            }),
            ["affectedObjectCount"] = plan.IsChanged ? plan.ImpactCount : 0,
            ["riskClass"] = riskClass.ToString(),
            ["requiresExplicitCommit"] = true,
            ["unchanged"] = !plan.IsChanged
        };

        // The draft keeps only the two ids rather than the caller's full argument object, so the
        // commit reads exactly these values.
        AiActionPreviewDraft draft = new(
            actor,
            capabilityId,
            idempotencyKey,
            new JObject { ["testCaseId"] = testCaseId, ["requirementChapterId"] = requirementChapterId },
            RequirementLinkMutationService.Fingerprint(plan.TestCase, plan.RequirementChapter),
            preview,
            PreviewLifetime);
        return _previewStore.Prepare(draft);
    }

    /// <summary>
    /// Thin wrapper that fixes the operation to Link for the commit dispatcher.
    /// </summary>
    private static JObject CommitRequirementLinkCreate(
        Project project,
        User user,
        AiActionPreviewDraft draft)
        => CommitRequirementLink(project, user, draft, TestLibraryRequirementLinkOperation.Link);

    /// <summary>
    /// Thin wrapper that fixes the operation to Unlink.
    /// </summary>
    private static JObject CommitRequirementLinkDelete(
        Project project,
        User user,
        AiActionPreviewDraft draft)
        => CommitRequirementLink(project, user, draft, TestLibraryRequirementLinkOperation.Unlink);

    private static JObject CommitRequirementLink(
        Project project,
        User user,
        AiActionPreviewDraft draft,
        TestLibraryRequirementLinkOperation operation)
    {
        (int testCaseId, int requirementChapterId) = ReadRequirementLinkArguments(draft.Arguments);
        // Validation is repeated at commit time because permissions, records or the requirements
        // setting may differ from when the preview was made.
        TestLibraryRequirementLinkPlan plan = RequirementLinkMutationService.Validate(project, user, testCaseId, requirementChapterId, operation);
        if (!plan.IsSuccess)
            ThrowForRequirementLinkCode(plan.Code);

        // The fingerprint of the current test case and chapter is compared with the one stored at
        // preview time, and this happens before Apply so no write is made against changed state.
        EnsureStructureUnchanged(
            RequirementLinkMutationService.Fingerprint(plan.TestCase, plan.RequirementChapter),
            draft.TargetFingerprint);

        TestLibraryRequirementLinkResult result = RequirementLinkMutationService.Apply(
            project,
            user,
            testCaseId,
            requirementChapterId,
            operation);
        // Apply can still report a failure code after validation passed, and that code goes
        // through the same mapping.
        if (result.Code != TestLibraryRequirementLinkCode.Success)
            ThrowForRequirementLinkCode(result.Code);

        string title = result.TestCase.Title ?? string.Empty;
        string chapterTitle = ((SybeNix.Runtime.Code.BusinessLogic.ITitle)result.RequirementChapter).Title ?? string.Empty;
        string message = operation == TestLibraryRequirementLinkOperation.Link
            ? AiActionLocalization.LinkedRequirement(title, chapterTitle)
            : AiActionLocalization.UnlinkedRequirement(title, chapterTitle);
        // changedCount is 1 or 0, and objectVersion is the fingerprint computed after the change.
        return new JObject
        {
            ["message"] = message,
            ["entityType"] = "requirement-link",
            ["itemId"] = result.TestCase.ID,
            ["requirementChapterId"] = result.RequirementChapter.ID,
            ["title"] = title,
            ["url"] = $"/project/test-library/case/{result.TestCase.ID}",
            ["changedCount"] = result.IsChanged ? 1 : 0,
            ["unchanged"] = !result.IsChanged,
            ["objectVersion"] = RequirementLinkMutationService.Fingerprint(result.TestCase, result.RequirementChapter)
        };
    }

    private static (int TestCaseId, int RequirementChapterId) ReadRequirementLinkArguments(JObject arguments)
    {
        // Both properties must be present before either id is read through ReadPositiveId.
        EnsureProperties(arguments, "testCaseId", "requirementChapterId");
        return (ReadPositiveId(arguments, "testCaseId"), ReadPositiveId(arguments, "requirementChapterId"));
    }

    private static void ThrowForRequirementLinkCode(TestLibraryRequirementLinkCode code)
    {
        // Only the listed codes get specific errors; any other code becomes Validation. Callers
        // reach this only on a failed result.
        AiActionErrorCode errorCode = code switch
        {
            TestLibraryRequirementLinkCode.Denied => AiActionErrorCode.PermissionDenied,
            TestLibraryRequirementLinkCode.TestCaseNotFound
                or TestLibraryRequirementLinkCode.RequirementChapterNotFound => AiActionErrorCode.NotFound,
            TestLibraryRequirementLinkCode.RequirementsDisabled => AiActionErrorCode.CapabilityDisabled,
            _ => AiActionErrorCode.Validation
        };
        throw new AiActionException(errorCode);
    }

    /// <summary>
    /// A null parent is written as an explicit JSON null, so the parentTestUnitId property is
    /// always present.
    /// </summary>
    private static JObject CreateStructureArguments(int itemId, int? parentTestUnitId)
        => new()
        {
            ["itemId"] = itemId,
            ["parentTestUnitId"] = parentTestUnitId is null ? JValue.CreateNull() : new JValue(parentTestUnitId.Value)
        };

    private static JObject CreateItemArguments(int itemId)
        => new()
        {
            ["itemId"] = itemId
        };

    /// <summary>
    /// The direction is stored in the string form produced by DirectionValue, which ReadDirection
    /// parses back.
    /// </summary>
    private static JObject CreateReorderArguments(int itemId, TestLibraryReorderDirection direction)
        => new()
        {
            ["itemId"] = itemId,
            ["direction"] = TestLibraryStructureService.DirectionValue(direction)
        };

    private static TestLibraryReorderDirection ReadDirection(JObject arguments)
    {
        // A missing or non-string direction token becomes null and is left for TryParseDirection
        // to reject.
        string? directionValue = arguments["direction"]?.Type == JTokenType.String
            ? arguments["direction"]!.Value<string>()
            : null;
        if (!TestLibraryStructureService.TryParseDirection(directionValue, out TestLibraryReorderDirection direction))
            throw new AiActionException(AiActionErrorCode.Validation);
        return direction;
    }

    private static void ThrowForStructureCode(TestLibraryStructureCode code)
    {
        // Unlike the requirement-link mapping, unlisted structure codes become Unexpected rather
        // than Validation.
        AiActionErrorCode errorCode = code switch
        {
            TestLibraryStructureCode.Denied => AiActionErrorCode.PermissionDenied,
            TestLibraryStructureCode.InvalidTarget => AiActionErrorCode.Validation,
            TestLibraryStructureCode.Referenced => AiActionErrorCode.StateConflict,
            _ => AiActionErrorCode.Unexpected
        };
        throw new AiActionException(errorCode);
    }

    /// <summary>
    /// Combines four hashes: the source's logical content, the target parent, and the sibling order
    /// under both the source parent and the target parent. A change to any of them gives a
    /// different fingerprint.
    /// </summary>
    private static string StructureFingerprint(
        Project project,
        DBObjectBase source,
        TestUnit? sourceParent,
        TestUnit? targetParent)
        => HashFingerprint(
            LogicalContentFingerprint(source),
            TargetFingerprint(targetParent),
            OrderFingerprint(project, sourceParent),
            OrderFingerprint(project, targetParent));

    /// <summary>
    /// A delete has no target, so only the content and the order under the current parent are
    /// covered.
    /// </summary>
    private static string DeleteFingerprint(Project project, DBObjectBase source, TestUnit? parent)
        => HashFingerprint(LogicalContentFingerprint(source), OrderFingerprint(project, parent));

    /// <summary>
    /// Reordering hashes only the source object itself, not its logical content, plus the order of
    /// its siblings.
    /// </summary>
    private static string ReorderFingerprint(Project project, DBObjectBase source, TestUnit? parent)
        => HashFingerprint(ObjectFingerprint(source), OrderFingerprint(project, parent));

    private static string LogicalContentFingerprint(DBObjectBase source)
    {
        // Test units and test cases expand to their logical objects through
        // TestLibraryStructureService, and any other type is hashed on its own.
        IEnumerable<DBObjectBase> objects = source switch
        {
            TestUnit unit => TestLibraryStructureService.GetLogicalObjects(unit),
            TestCase testCase => TestLibraryStructureService.GetLogicalObjects(testCase),
            _ => new[] { source }
        };
        // Sorting by ordinal table name and then ID makes the hash independent of the order in
        // which the objects are enumerated.
        return HashFingerprint(objects
            .OrderBy(item => item.TableName, StringComparer.Ordinal)
            .ThenBy(item => item.ID)
            .Select(StructuralObjectFingerprint)
            .ToArray());
    }

    /// <summary>
    /// Objects with an order position get it appended in invariant culture, for example the object
    /// fingerprint followed by ":3" for position 3, so moving an item changes the hash.
    /// </summary>
    private static string StructuralObjectFingerprint(DBObjectBase item)
        => item is IOrderPosition orderable
            ? string.Join(':', ObjectFingerprint(item), orderable.OrderPosition.ToString(System.Globalization.CultureInfo.InvariantCulture))
            : ObjectFingerprint(item);

    private static string OrderFingerprint(Project project, TestUnit? parent)
    {
        // A null or empty parent means the root level, where only root test units count; under a
        // parent, child test units and test cases are both included. Every sibling is cast to
        // IOrderPosition below.
        IEnumerable<DBObjectBase> siblings = DBObjectBase.IsNullOrEmpty(parent)
            ? project.TestUnitManager.GetRootTestUnits().Cast<DBObjectBase>()
            : parent!.ChildTestUnits.Cast<DBObjectBase>()
                .Concat(parent.ChildTestCases.Cast<DBObjectBase>());
        // Each sibling becomes "Table:ID:Position:Ticks" with UTC ticks of DateModified, ordered
        // by position, table and ID, so an edit or move of any sibling alters the result.
        return HashFingerprint(siblings
            .OrderBy(item => ((IOrderPosition)item).OrderPosition)
            .ThenBy(item => item.TableName, StringComparer.Ordinal)
            .ThenBy(item => item.ID)
            .Select(item => string.Join(':',
                item.TableName,
                item.ID.ToString(System.Globalization.CultureInfo.InvariantCulture),
                ((IOrderPosition)item).OrderPosition.ToString(System.Globalization.CultureInfo.InvariantCulture),
                item.DateModified.ToUniversalTime().Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture)))
            .ToArray());
    }

    /// <summary>
    /// Parts are joined with '|' before hashing, so parts "a" and "b" hash the text "a|b"; the
    /// output is the 64-character uppercase hex form of the SHA-256 digest.
    /// </summary>
    private static string HashFingerprint(params string[] parts)
        => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join('|', parts))));

    private static string DisplayTitle(DBObjectBase item)
    {
        // Falls back to the ID, formatted in the current culture, when there is no usable
        // TitleIntelligent.
        return item is SybeNix.Runtime.Code.BusinessLogic.ITitle titled && !string.IsNullOrWhiteSpace(titled.TitleIntelligent)
            ? titled.TitleIntelligent
            : item.ID.ToString(System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Prefers the plain Title, then TitleIntelligent, then the ID.
    /// </summary>
    private static string DisplayPlainTitle(DBObjectBase item)
        => item is SybeNix.Runtime.Code.BusinessLogic.ITitle titled
            && !string.IsNullOrWhiteSpace(titled.Title)
                ? titled.Title
                : DisplayTitle(item);

    /// <summary>
    /// An absent or empty parent is shown with the localized root-level label.
    /// </summary>
    private static string ParentDisplayTitle(TestUnit? parent)
        => !DBObjectBase.IsNullOrEmpty(parent)
            ? DisplayTitle(parent!)
            : AiActionLocalization.RootLevel;

    /// <summary>
    /// Counts only test units at that level; test cases are not included, unlike in
    /// OrderFingerprint.
    /// </summary>
    private static int TestUnitSiblingCount(Project project, TestUnit unit)
        => DBObjectBase.IsNullOrEmpty(unit.Parent)
            ? project.TestUnitManager.GetRootTestUnits().Count
            : unit.Parent.ChildTestUnits.Count;

    private AiActionPreviewHandle PrepareTestUnitUpdate(
        Project project,
        User user,
        AiActionActorBinding actor,
        string idempotencyKey,
        JObject arguments)
    {
        // All three properties must be present, although isArchive may hold null.
        EnsureProperties(arguments, "itemId", "title", "isArchive");
        TestUnit unit = ResolveTestUnit(project, ReadItemId(arguments));
        if (!BasicsService.CanUpdate(project, user, unit))
            throw new AiActionException(AiActionErrorCode.PermissionDenied);

        string title = ReadTitle(arguments);
        string beforeTitle = unit.Title ?? string.Empty;
        bool? isArchive = null;
        // A null isArchive means the archive flag is left as it is; any other non-boolean token is
        // rejected.
        if (arguments.TryGetValue("isArchive", out JToken? archiveToken) && archiveToken.Type != JTokenType.Null)
        {
            if (archiveToken.Type != JTokenType.Boolean)
                throw new AiActionException(AiActionErrorCode.Validation);
            isArchive = archiveToken.Value<bool>();
        }

        // Stable arguments start with the ID and title; isArchive is added only when a value was
        // supplied.
        JObject stableArguments = CreateUpdateArguments(unit.ID, title);
        JObject preview = CreateUpdatePreview(
            "test-unit",
            unit.ID,
            beforeTitle,
            title,
            AiActionLocalization.PreviewUpdateTestUnit(beforeTitle, title));
        if (isArchive.HasValue)
        {
            // The archive change is appended to the changes array that CreateUpdatePreview builds,
            // beside the title change.
            stableArguments["isArchive"] = isArchive.Value;
            ((JArray)preview["changes"]!).Add(new JObject
            {
                ["field"] = "isArchive",
                ["before"] = unit.IsArchive,
                ["after"] = isArchive.Value
            });
        }
        // The target fingerprint comes from TestLibraryEditFingerprint, not from the structure
        // fingerprints above.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.test-unit.update",
            idempotencyKey,
            stableArguments,
            TestLibraryEditFingerprint.Create(unit),
            preview,
            PreviewLifetime));
    }

    private AiActionPreviewHandle PrepareTestCaseUpdate(
        Project project,
        User user,
        AiActionActorBinding actor,
        string idempotencyKey,
        JObject arguments)
    {
        // Test cases offer only a title change here, so no archive flag is read.
        EnsureProperties(arguments, "itemId", "title");
        TestCase testCase = ResolveTestCase(project, ReadItemId(arguments));
        if (!BasicsService.CanUpdate(project, user, testCase))
            throw new AiActionException(AiActionErrorCode.PermissionDenied);

        string title = ReadTitle(arguments);
        string beforeTitle = testCase.Title ?? string.Empty;
        JObject stableArguments = CreateUpdateArguments(testCase.ID, title);
        // The preview is built inline and stored with a fingerprint of the test case for
        // comparison at commit time.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.test-case.update",
            idempotencyKey,
            stableArguments,
            TestLibraryEditFingerprint.Create(testCase),
            CreateUpdatePreview("test-case", testCase.ID, beforeTitle, title, AiActionLocalization.PreviewUpdateTestCase(beforeTitle, title)),
            PreviewLifetime));
    }
}
