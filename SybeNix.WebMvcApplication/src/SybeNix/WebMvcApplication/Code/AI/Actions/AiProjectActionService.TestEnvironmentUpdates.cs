/*
 * Commits AI-drafted edits to predefined and plan-level test environments, builds the fingerprints
 * that let a commit detect that its target changed after preview, and prepares preview drafts for
 * attaching a staged file to a test case. Each commit compares a freshly computed fingerprint with
 * the one stored in the draft, calls the matching environment service, and turns the result into a
 * JSON payload or an AiActionException. Fingerprints join per-object fingerprints with order
 * positions or allowed-environment settings and hash the list, so an edit, reorder or settings
 * change alters the hash input.
 */
#nullable enable
using System.Globalization;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// The fingerprint covers the whole ordered list of predefined environments, not only the
    /// target, so an edit or move of any sibling since preview also stops the commit. The non-null
    /// assertions on draft.Arguments assume the draft holds the arguments normalized at preview
    /// time.
    /// </summary>
    private static JObject CommitPredefinedTestEnvironmentUpdate(Project project, User user, AiActionPreviewDraft draft)
    {
        // This check runs before the target is looked up, so the stored fingerprint is compared
        // before any lookup result is used.
        EnsureStructureUnchanged(PredefinedEnvironmentFingerprint(project), draft.TargetFingerprint);
        var environment = ResolvePredefinedTestEnvironment(project, draft.Arguments["itemId"]!.Value<int>());
        var result = PredefinedEnvironmentService.Update(
            project,
            user,
            environment,
            draft.Arguments["name"]!.Value<string>()!,
            draft.Arguments["descriptionHtml"]!.Value<string>(),
            true);
        return CompletePredefinedEnvironmentSave(result, AiActionLocalization.UpdatedPredefinedTestEnvironment);
    }

    private static JObject CommitTestEnvironmentUpdate(Project project, User user, AiActionPreviewDraft draft)
    {
        // The environment is resolved first here because its fingerprint is computed from the
        // environment itself, its test plan and that plan's other environments.
        var environment = ResolveTestEnvironment(project, draft.Arguments["itemId"]!.Value<int>());
        EnsureStructureUnchanged(TestEnvironmentFingerprint(environment), draft.TargetFingerprint);
        var result = PlanEnvironmentService.Update(
            project,
            user,
            environment,
            draft.Arguments["name"]!.Value<string>()!,
            draft.Arguments["descriptionHtml"]!.Value<string>());
        // ThrowForTestEnvironmentCode always throws, so result.Item is non-null below. A Success
        // code paired with a null Item reaches the default arm and becomes UnsafeState.
        if (result.Code != TestEnvironmentCode.Success || result.Item is null)
            ThrowForTestEnvironmentCode(result.Code);
        return new JObject
        {
            ["message"] = AiActionLocalization.UpdatedTestEnvironment(result.Item.Name),
            ["entityType"] = "test-environment",
            ["itemId"] = result.Item.ID,
            ["title"] = result.Item.Name,
            ["changed"] = result.WasChanged,
            ["url"] = PlanEnvironmentUrl(result.Item.ID),
            ["objectVersion"] = ObjectFingerprint(result.Item)
        };
    }

    /// <summary>
    /// Takes the localized message builder as a parameter, so the same predefined-environment
    /// payload shape can carry different messages; the builder receives the saved name.
    /// </summary>
    private static JObject CompletePredefinedEnvironmentSave(
        PredefinedTestEnvironmentResult result,
        Func<string, string> message)
    {
        if (result.Code != PredefinedTestEnvironmentCode.Success || result.Item is null)
            ThrowForPredefinedEnvironmentCode(result.Code);
        return new JObject
        {
            ["message"] = message(result.Item.Name),
            ["entityType"] = "predefined-test-environment",
            ["itemId"] = result.Item.ID,
            ["title"] = result.Item.Name,
            ["changed"] = result.WasChanged,
            ["url"] = PredefinedEnvironmentUrl(result.Item.ID),
            ["objectVersion"] = ObjectFingerprint(result.Item)
        };
    }

    /// <summary>
    /// Scans every predefined environment linearly for a matching ID, whereas the plan-level lookup
    /// below goes by ID; both raise TargetNotFound when nothing matches.
    /// </summary>
    private static SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment.PredefinedTestEnvironment
        ResolvePredefinedTestEnvironment(Project project, int id) =>
        project.TestEnvironmentManager.GetAllPredefinedEnvironments().FirstOrDefault(item => item.ID == id)
        ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);

    private static SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments.TestEnvironment
        ResolveTestEnvironment(Project project, int id) =>
        project.TestEnvironmentManager.GetTestEnvironmentByID(id)
        ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);

    /// <summary>
    /// Rejects a missing, null or non-string token and any raw value over 2000 characters before
    /// trimming. It then trims and collapses each whitespace run to one space, and requires 1 to
    /// 500 characters. Example: "  Win  11\n x64 " becomes "Win 11 x64" (10 characters); 600 spaces
    /// pass the raw check but trim to nothing and are rejected.
    /// </summary>
    private static string ReadEnvironmentName(JObject arguments)
    {
        var token = arguments["name"];
        if (token?.Type != JTokenType.String || token.Value<string>()!.Length > 2000)
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        var value = System.Text.RegularExpressions.Regex.Replace(token.Value<string>()!.Trim(), @"\s+", " ");
        if (value.Length is < 1 or > 500) throw new AiActionException(AiActionErrorCode.InvalidArguments);
        return value;
    }

    /// <summary>
    /// The three out values correspond to the itemId, name and descriptionHtml keys that the commit
    /// methods later read back from the draft with non-null assertions.
    /// </summary>
    private static void ReadEnvironmentUpdateArguments(
        JObject arguments,
        out int itemId,
        out string name,
        out string? description)
    {
        EnsureProperties(arguments, "itemId", "name", "descriptionHtml");
        itemId = ReadItemId(arguments);
        name = ReadEnvironmentName(arguments);
        description = ReadDescriptionHtml(arguments);
    }

    /// <summary>
    /// Each entry becomes "objectFingerprint:position" in the order GetOrdered returns; invariant
    /// culture keeps the position text the same whatever culture the server uses.
    /// </summary>
    private static string PredefinedEnvironmentFingerprint(Project project) =>
        HashFingerprint(PredefinedTestEnvironmentService.GetOrdered(project)
            .Select(item => string.Join(':', ObjectFingerprint(item), item.OrderPosition.ToString(CultureInfo.InvariantCulture)))
            .ToArray());

    /// <summary>
    /// Hashes the target, its test plan and a nested hash of all the plan's environments sorted by
    /// OrderPosition, with ID breaking ties so equal positions still give a fixed order.
    /// </summary>
    private static string TestEnvironmentFingerprint(SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments.TestEnvironment item) =>
        HashFingerprint(
            ObjectFingerprint(item),
            ObjectFingerprint(item.TestPlan),
            HashFingerprint(item.TestPlan.TestEnvironments.OrderBy(candidate => candidate.OrderPosition).ThenBy(candidate => candidate.ID)
                .Select(candidate => string.Join(':', ObjectFingerprint(candidate), candidate.OrderPosition.ToString(CultureInfo.InvariantCulture))).ToArray()));

    /// <summary>
    /// Combines both project settings as text, the predefined-environment fingerprint, the
    /// allowed-environment settings of all containers and plans sorted by ID, and an
    /// "ID:activeRunCount" entry per environment. A new active test run therefore changes this
    /// value.
    /// </summary>
    private static string TestEnvironmentPolicyFingerprint(Project project) =>
        HashFingerprint(
            project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment.ToString(),
            project.Settings.AllowDisablingTestEnvironments.ToString(),
            PredefinedEnvironmentFingerprint(project),
            HashFingerprint(project.TestContainerManager.GetAllTestContainersDeepFlat().Cast<DBObjectBase>()
                .Concat(project.TestPlanManager.GetAllTestPlansDeepFlat())
                .OrderBy(item => item.ID)
                .Select(AllowedSettingsFingerprintPart)
                .ToArray()),
            HashFingerprint(project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat()
                .OrderBy(item => item.ID)
                .Select(item => $"{item.ID}:{item.GetActiveTestRunCount()}")
                .ToArray()));

    /// <summary>
    /// The parts are the disabling setting, the predefined fingerprint and the item's own
    /// allowed-environment settings. The item must implement IHierarchy, or the cast throws.
    /// </summary>
    private static string AllowedEnvironmentAssignmentFingerprint(Project project, DBObjectBase item)
    {
        var parts = new List<string>
        {
            project.Settings.AllowDisablingTestEnvironments.ToString(),
            PredefinedEnvironmentFingerprint(project),
            AllowedSettingsFingerprintPart(item)
        };
        var parent = ((SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy)item).ParentHierarchyItem as DBObjectBase;
        // Climbs ancestors only while each is a non-empty IAllowedEnvironmentsProvider; the first
        // ancestor that is not one ends the walk, even if providers sit above it.
        while (!DBObjectBase.IsNullOrEmpty(parent) && parent is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments.IAllowedEnvironmentsProvider)
        {
            parts.Add(AllowedSettingsFingerprintPart(parent));
            parent = ((SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy)parent).ParentHierarchyItem as DBObjectBase;
        }
        // For a container, the settings of every nested container and plan are added too, sorted
        // by ID so traversal order does not affect the hash.
        if (item is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer container)
            parts.AddRange(ContainerDescendants(container).OrderBy(candidate => candidate.ID).Select(AllowedSettingsFingerprintPart));
        return HashFingerprint(parts.ToArray());
    }

    /// <summary>
    /// Depth-first pre-order: each child container is yielded and then its whole subtree, and the
    /// container's own plans come last. Recursion depth equals the nesting depth.
    /// </summary>
    private static IEnumerable<DBObjectBase> ContainerDescendants(
        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer container)
    {
        foreach (var child in container.ChildTestContainers)
        {
            yield return child;
            foreach (var descendant in ContainerDescendants(child)) yield return descendant;
        }
        foreach (var plan in container.ChildTestPlans) yield return plan;
    }

    /// <summary>
    /// The item must implement IDynamicSettingsProvider. A missing setting contributes the fixed
    /// token "&lt;null&gt;", giving entries like "fp:True:&lt;null&gt;".
    /// </summary>
    private static string AllowedSettingsFingerprintPart(DBObjectBase item)
    {
        var provider = ((SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.IDynamicSettingsProvider)item).DynamicSettings;
        return string.Join(':',
            ObjectFingerprint(item),
            provider["AllowAllEnvironments"]?.ToString() ?? "<null>",
            provider["AllowedEnvironmentNames"]?.ToString() ?? "<null>");
    }

    /// <summary>
    /// Only the listed codes get specific errors; InvalidDirection is handled only on the
    /// predefined side, and every other code, Success included, maps to UnsafeState.
    /// </summary>
    private static void ThrowForPredefinedEnvironmentCode(PredefinedTestEnvironmentCode code) => throw new AiActionException(code switch
    {
        PredefinedTestEnvironmentCode.Denied => AiActionErrorCode.PermissionDenied,
        PredefinedTestEnvironmentCode.TargetNotFound => AiActionErrorCode.TargetNotFound,
        PredefinedTestEnvironmentCode.NameRequired or
        PredefinedTestEnvironmentCode.NameTooLong or
        PredefinedTestEnvironmentCode.DescriptionTooLong or
        PredefinedTestEnvironmentCode.DuplicateName or
        PredefinedTestEnvironmentCode.InvalidDirection => AiActionErrorCode.InvalidArguments,
        _ => AiActionErrorCode.UnsafeState
    });

    private static void ThrowForTestEnvironmentCode(TestEnvironmentCode code) => throw new AiActionException(code switch
    {
        TestEnvironmentCode.Denied => AiActionErrorCode.PermissionDenied,
        TestEnvironmentCode.TargetNotFound => AiActionErrorCode.TargetNotFound,
        TestEnvironmentCode.NameRequired or
        TestEnvironmentCode.NameTooLong or
        TestEnvironmentCode.DescriptionTooLong or
        TestEnvironmentCode.DuplicateName => AiActionErrorCode.InvalidArguments,
        _ => AiActionErrorCode.UnsafeState
    });

    private static string PredefinedEnvironmentUrl(int id) =>
        $"/project/environments?environmentId={id}";

    private static string PlanEnvironmentUrl(int id) =>
        $"/project/performed-tests?focusKind=environment&focusId={id}";

    private static string AllowedEnvironmentUrl(string itemKind, int id)
    {
        // Any kind other than the container entity type is treated as a test plan.
        var focusKind = itemKind == TestContainerEntityType ? TestContainerItemKind : TestPlanItemKind;
        return $"/project/performed-tests?focusKind={focusKind}&focusId={id}";
    }

    private AiActionPreviewHandle PrepareTestCaseAttachmentUpload(
        Project project,
        User user,
        AiActionActorBinding actor,
        string idempotencyKey,
        JObject arguments)
    {
        EnsureProperties(arguments, "testCaseId", "attachmentReferenceId", "displayName", "remarks");
        var testCaseId = ReadPositiveId(arguments, "testCaseId");
        var attachmentReferenceId = ReadAttachmentReference(arguments);
        // A display name is optional, up to 500 characters; absent remarks become an empty string,
        // up to 10,000 characters.
        var displayName = ReadAttachmentText(arguments, "displayName", 500, nullable: true);
        var remarks = ReadAttachmentText(arguments, "remarks", 10_000, nullable: true) ?? string.Empty;
        var consumptionId = AiActionAttachmentStagingService.CreateConsumptionId(
            actor,
            "project.test-case.attachment.upload",
            idempotencyKey,
            attachmentReferenceId);
        // Problems with the staged upload are reported as InvalidArguments.
        var staged = InspectStagedAttachment(
            actor,
            attachmentReferenceId,
            consumptionId,
            AiActionErrorCode.InvalidArguments);
        var validation = AttachmentService.ValidateUpload(project, user, testCaseId, staged.FileName, staged.Content);
        ThrowForAttachmentCode(validation.Code);
        // The non-null assertion relies on ThrowForAttachmentCode having thrown for any code where
        // the upload is invalid.
        var testCaseTitle = validation.TestCase!.Title ?? string.Empty;
        // Without a display name the preview shows the staged file's own name.
        var previewFileName = displayName ?? staged.FileName;
        // The consumption ID is stored in "D" form, hyphen-separated hex, and a missing display
        // name is kept as an explicit JSON null so the key is always present.
        var normalized = new JObject
        {
            ["testCaseId"] = testCaseId,
            ["attachmentReferenceId"] = attachmentReferenceId,
            ["consumptionId"] = consumptionId.ToString("D"),
            ["displayName"] = displayName is null ? JValue.CreateNull() : displayName,
            ["remarks"] = remarks
        };
        // The draft fingerprint covers the test case and the staged file. The preview is classed
        // as irreversible, needs an explicit commit and lasts for PreviewLifetime.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.test-case.attachment.upload",
            idempotencyKey,
            normalized,
            AttachmentAggregateFingerprint(validation.TestCase!, staged),
            new JObject
            {
                ["summary"] = AiActionLocalization.PreviewUploadAttachment(
                    previewFileName,
                    testCaseTitle,
                    staged.Content.Length),
                ["operation"] = "upload-attachment",
                ["entityType"] = "attachment",
                ["itemId"] = testCaseId,
                ["title"] = previewFileName,
                ["changes"] = new JArray(AttachmentChange(
                    "attachment",
                    AiActionLocalization.AttachmentAbsent,
                    previewFileName)),
                ["affectedObjectCount"] = 1,
                ["riskClass"] = AiActionRiskClass.IrreversibleData.ToString(),
                ["requiresExplicitCommit"] = true,
                ["byteLength"] = staged.Content.Length,
                ["sha256"] = staged.Sha256
            },
            PreviewLifetime));
    }
}
