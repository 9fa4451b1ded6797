/*
 * Turns an AI capability request into a stored action preview, and holds the helpers for
 * previewing and deleting change mappings. Prepare first checks policy and the basic request
 * shape. It then sends the call to one preparer per capability id or capability family, and each
 * preparer returns an AiActionPreviewHandle. For change mappings, ReadChangeMappingRequest merges
 * the caller's arguments over an existing mapping. ChangeMappingArguments writes that request into
 * the draft's arguments, and StoreChangeMappingPreview stores it with a fingerprint of the
 * change-intelligence document. When a preview is committed, the arguments are read back under the
 * same keys ("mappingId", "expectedRevision" and the field names), so all three places must keep
 * those key names in step.
 */
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NToastNotify;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.AI.QualityLenses;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Only the first five dependencies are required. The other four default to null, and the demo
    /// options only decide how PresentationSettings is built.
    /// </summary>
    public AiProjectActionService(
        AiActionPreviewStore previewStore,
        IAiAuditStore auditStore,
        TimeProvider timeProvider,
        ILogger<AiProjectActionService> logger,
        AiActionAttachmentStagingService attachmentStagingService,
        IQualityLensStore? qualityLensStore = null,
        ProjectAiKnowledgeGuidelineEditorService? knowledgeGuidelineEditor = null,
        TestLibraryProjectImportSourceResolver? projectImportSourceResolver = null,
        DemoAiBudgetOptions? demo = null)
    {
        _previewStore = previewStore;
        _auditStore = auditStore;
        _timeProvider = timeProvider;
        _logger = logger;
        _attachmentStagingService = attachmentStagingService;
        // The ! operator only silences nullability warnings. When the optional arguments are
        // omitted, these fields still hold null at runtime.
        _qualityLensStore = qualityLensStore!;
        _knowledgeGuidelineEditor = knowledgeGuidelineEditor!;
        _projectImportSourceResolver = projectImportSourceResolver!;
        // Presentation settings run in demo mode only when demo options are supplied and Enabled
        // is true. A null demo gives false through the ?? fallback.
        PresentationSettings = new ProjectPresentationSettingsService(demo?.Enabled ?? false);
    }

    /// <summary>
    /// Routes one capability request to its preparer and returns the handle of the stored preview;
    /// nothing is committed here. The order of the checks matters. Exact ids and predicate families
    /// are tested top to bottom, so an id claimed by an earlier check never reaches a later one.
    /// Any id that matches nothing reaches the default branch of the final switch and throws
    /// UnsupportedCapability.
    /// </summary>
    public AiActionPreviewHandle Prepare(
        Project project,
        User user,
        AiActionAuthorizationContext authorization,
        string capabilityId,
        string idempotencyKey,
        JObject arguments)
    {
        // Policy is checked before the request shape, so an unauthorized caller gets the policy
        // error even when the key or arguments are also bad. The returned definition's Id drives
        // all of the routing below.
        AiCapabilityDefinition capability = ValidatePolicy(project, user, authorization, capabilityId);
        // An idempotency key that is empty or only whitespace, or a null arguments object, is
        // rejected here with InvalidRequest. Because of this check, no preparer receives null
        // arguments.
        if (string.IsNullOrWhiteSpace(idempotencyKey) || arguments is null)
        {
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        }

        // Word import is matched by its exact id before the requirement-write family is tested.
        // This keeps it out of PrepareRequirementWrite even if IsRequirementWrite would also
        // accept the id.
        if (capability.Id == "project.requirement.word-import")
        {
            return PrepareRequirementWordImport(project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsRequirementWrite(capability.Id))
        {
            return PrepareRequirementWrite(capability.Id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (capability.Id == "project.standards.apply")
        {
            return PrepareProjectStandards(project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (capability.Id == "project.exploratory-testing.convert-finding")
        {
            return PrepareFindingConversion(project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsExploratoryWrite(capability.Id))
        {
            return PrepareExploratory(capability.Id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsReleaseReviewWrite(capability.Id))
        {
            return PrepareReleaseReview(capability.Id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsPlanningAttachmentWrite(capability.Id))
        {
            return PreparePlanningAttachment(capability.Id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsObjectPermissionWrite(capability.Id))
        {
            return PrepareObjectPermissionAction(capability.Id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsProjectUserWrite(capability.Id))
        {
            return PrepareProjectUserAction(capability.Id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsProjectUserGroupWrite(capability.Id))
        {
            return PrepareProjectUserGroupAction(capability.Id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (capability.Id == "project.library-baseline.create")
        {
            return PrepareLibraryBaseline(project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (capability.Id == "project.test-data-matrix.apply")
        {
            return PrepareTestDataMatrix(project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (capability.Id == "project.test-case-version.restore")
        {
            return PrepareTestCaseVersion(project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (ReusableTestStepCapabilities.IsWrite(capability.Id))
        {
            return PrepareReusableTestStep(capability.Id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        // The first switch has no default branch. Ids it does not list fall through to the family
        // predicates and then to the second switch.
        string id = capability.Id;
        switch (id)
        {
            case "project.test-unit.create":
                return PrepareTestUnitCreate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-unit.update":
                return PrepareTestUnitUpdate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-unit.copy":
                return PrepareTestUnitCopy(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-unit.move":
                return PrepareTestUnitMove(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-unit.reorder":
                return PrepareTestUnitReorder(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-unit.delete":
                return PrepareTestUnitDelete(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.create":
                return PrepareTestCaseCreate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.update":
                return PrepareTestCaseUpdate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.copy":
                return PrepareTestCaseCopy(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.move":
                return PrepareTestCaseMove(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.reorder":
                return PrepareTestCaseReorder(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.delete":
                return PrepareTestCaseDelete(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.variants.replace":
                return PrepareTestCaseVariantsReplace(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.variant-texts.update":
                return PrepareTestCaseVariantTextsUpdate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.quick-rows.replace":
                return PrepareTestCaseQuickRowsReplace(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-library.promoted-attributes.update":
            case "project.requirements.promoted-attributes.update":
            case "project.planned-test-case-variant.promoted-attributes.update":
                // All three promoted-attribute ids share one preparer. It receives the requested
                // capabilityId so it can tell which target area is being updated.
                return PreparePromotedAttributesUpdate(project, user, authorization.Actor, capabilityId, idempotencyKey, arguments);
            case "project.test-library.object-attributes.apply":
            case "project.requirements.object-attributes.apply":
                // Both object-attribute ids share one preparer, which likewise receives the
                // requested id to tell them apart.
                return PrepareObjectAttributesApply(project, user, authorization.Actor, capabilityId, idempotencyKey, arguments);
            case "project.test-library.import-from-project":
                return PrepareProjectImport(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.requirement-link.create":
                return PrepareRequirementLinkCreate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.requirement-link.delete":
                return PrepareRequirementLinkDelete(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.dependency.set-rule":
                return PrepareTestCaseDependencySetRule(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.dependency.create":
                return PrepareTestCaseDependencyCreate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.dependency.reorder":
                return PrepareTestCaseDependencyReorder(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.dependency.delete":
                return PrepareTestCaseDependencyDelete(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.attachment.upload":
                return PrepareTestCaseAttachmentUpload(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.attachment.update":
                return PrepareTestCaseAttachmentUpdate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.test-case.attachment.delete":
                return PrepareTestCaseAttachmentDelete(project, user, authorization.Actor, idempotencyKey, arguments);
        }

        // These family checks run only after the first switch has not matched. An id listed in
        // that switch is therefore never tested against them.
        if (IsDefectLinkWrite(id))
        {
            return PrepareDefectLink(id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsDefectWorkflowWrite(id))
        {
            return PrepareDefectWorkflow(id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsTestPlanningStructureWrite(id))
        {
            return PrepareTestPlanningStructure(id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsPlannedTestContentWrite(id))
        {
            return PreparePlannedTestContent(id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsTestRunWrite(id))
        {
            return PrepareTestRunAction(id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsReviewWrite(id))
        {
            return PrepareReviewAction(id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        if (IsTestEnvironmentWrite(id))
        {
            return PrepareTestEnvironmentAction(id, project, user, authorization.Actor, idempotencyKey, arguments);
        }

        // These are the last exact-id matches. Anything still unmatched is reported as unsupported
        // rather than silently ignored.
        switch (id)
        {
            case "project.release-context.create":
                return PrepareReleaseContextCreate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.release-context.update":
                return PrepareReleaseContextUpdate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.release-context.delete":
                return PrepareReleaseContextDelete(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.change-manifest.create":
                return PrepareChangeManifestCreate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.change-manifest.update":
                return PrepareChangeManifestUpdate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.change-manifest.delete":
                return PrepareChangeManifestDelete(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.change-mapping.create":
                return PrepareChangeMappingCreate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.change-mapping.update":
                return PrepareChangeMappingUpdate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.change-mapping.delete":
                return PrepareChangeMappingDelete(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.quality-lens.create":
                return PrepareQualityLensCreate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.quality-lens.update":
                return PrepareQualityLensUpdate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.quality-lens.delete":
                return PrepareQualityLensDelete(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.glossary.create":
                return PrepareProjectGlossaryCreate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.glossary.update":
                return PrepareProjectGlossaryUpdate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.glossary.delete":
                return PrepareProjectGlossaryDelete(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.glossary.import":
                return PrepareProjectGlossaryImport(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.knowledge-guideline.create":
                return PrepareKnowledgeGuidelineCreate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.knowledge-guideline.update":
                return PrepareKnowledgeGuidelineUpdate(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.knowledge-guideline.delete":
                return PrepareKnowledgeGuidelineDelete(project, user, authorization.Actor, idempotencyKey, arguments);
            case "project.presentation-settings.update":
                return PrepareProjectPresentationSettingsUpdate(project, user, authorization.Actor, idempotencyKey, arguments);
            default:
                throw new AiActionException(AiActionErrorCode.UnsupportedCapability);
        }
    }

    /// <summary>
    /// Applies a previewed change-mapping deletion. It checks the user's permission, then loads the
    /// current change-intelligence document through EnsureChangeIntelligenceUnchanged, passing the
    /// draft. Only after that does it delete the mapping.
    /// </summary>
    private JObject CommitChangeMappingDelete(Project project, User user, AiActionPreviewDraft draft)
    {
        EnsureCanManageChangeIntelligence(project, user);
        ProjectChangeIntelligenceDocument loaded = EnsureChangeIntelligenceUnchanged(project, draft);
        // The mapping id comes from the stored draft arguments, not from new caller input. It uses
        // the same "mappingId" key that ChangeMappingArguments writes.
        Guid id = draft.Arguments["mappingId"].Value<Guid>();
        // If the mapping is no longer in the loaded document, the commit fails as StaleResource
        // instead of deleting nothing. The mapping object is kept so its title can still be
        // reported after deletion.
        ProjectChangeMapping deleted = loaded.Mappings.FirstOrDefault(item => item.Id == id)
                                        ?? throw new AiActionException(AiActionErrorCode.StaleResource);
        // The revision the preview was built against is sent as "expectedRevision". The editor
        // receives both the id and the revision it should delete against.
        ProjectChangeIntelligenceMutationResult result = ChangeIntelligenceEditor.Delete(project,
            new ProjectChangeEntityDeleteRequest
            {
                Id = id,
                Revision = draft.Arguments["expectedRevision"].Value<long>(),
            },
            ProjectChangeEntityKind.Mapping);
        // EnsureChangeIntelligenceMutation is called on the editor's result before any success
        // payload is built.
        EnsureChangeIntelligenceMutation(result);
        // The result reports the loaded revision plus one as the new object version, so a document
        // at revision 7 reports 8. The URL points the client to the change-intelligence settings
        // page.
        return new JObject
        {
            ["message"] = AiActionLocalization.DeletedChangeMapping(deleted.Title),
            ["entityType"] = "change-mapping",
            ["itemId"] = id,
            ["title"] = deleted.Title,
            ["url"] = "/project/settings/change-intelligence",
            ["objectVersion"] = loaded.Revision + 1L,
        };
    }

    /// <summary>
    /// Builds the before/after preview for a mapping save and stores it as a draft. A null existing
    /// means a create. In that case every "before" text is an empty string and the "before" link
    /// count is 0.
    /// </summary>
    private AiActionPreviewHandle StoreChangeMappingPreview(
        AiActionActorBinding actor,
        string key,
        string capabilityId,
        ProjectChangeMappingSaveRequest request,
        ProjectChangeMapping candidate,
        ProjectChangeIntelligenceDocument loaded,
        string summary,
        ProjectChangeMapping? existing)
    {
        JObject preview = ChangeIntelligencePreview(
            "save",
            "change-mapping",
            candidate.Title,
            summary,
            AiActionRiskClass.BoundedMutation);
        // Links are shown only as a count of requirement ids plus test case ids. For example, 2
        // requirements and 3 test cases appear as "5", formatted with the current culture. A
        // change that swaps links while keeping the same total therefore shows equal counts.
        preview["changes"] = ChangedFields(
            Change("title", existing?.Title ?? string.Empty, candidate.Title),
            Change("changePathPattern", existing?.PathPattern ?? string.Empty, candidate.PathPattern),
            Change("changeComponent", existing?.Component ?? string.Empty, candidate.Component),
            Change("changeLinks", LinkCount(existing).ToString(CultureInfo.CurrentCulture), LinkCount(candidate).ToString(CultureInfo.CurrentCulture)));
        // The draft stores the full serialized request plus a fingerprint of the document the
        // preview was computed from. The commit step reads both back, and the preview expires
        // after PreviewLifetime.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            capabilityId,
            key,
            ChangeMappingArguments(request),
            ChangeIntelligenceFingerprint(loaded),
            preview,
            PreviewLifetime));
    }

    /// <summary>
    /// Merges the caller's arguments over an existing mapping, or builds a new one when existing is
    /// null. New mappings get Guid.Empty as their id. Title and path pattern receive the creating
    /// flag, but component always receives false. Title and component are capped at AiQuickRowLimit
    /// and path pattern at 500. The id lists fall back to the supplied lists through ReadChangeIds.
    /// </summary>
    private static ProjectChangeMappingSaveRequest ReadChangeMappingRequest(
        JObject arguments,
        long revision,
        ProjectChangeMapping? existing,
        IReadOnlyList<int> fallbackRequirementIds,
        IReadOnlyList<int> fallbackTestCaseIds)
    {
        bool creating = existing is null;
        return new ProjectChangeMappingSaveRequest
        {
            Id = existing?.Id ?? Guid.Empty,
            Revision = revision,
            Title = ReadChangeText(arguments, "title", existing?.Title, creating, AiQuickRowLimit),
            PathPattern = ReadChangeText(arguments, "pathPattern", existing?.PathPattern, creating, 500),
            Component = ReadChangeText(arguments, "component", existing?.Component, false, AiQuickRowLimit),
            RequirementIds = ReadChangeIds(arguments, "requirementIds", fallbackRequirementIds),
            TestCaseIds = ReadChangeIds(arguments, "testCaseIds", fallbackTestCaseIds),
        };
    }

    /// <summary>
    /// Rebuilds a save request from the arguments stored by ChangeMappingArguments. It expects
    /// exactly those keys and value shapes, and the id arrays are copied into new arrays.
    /// </summary>
    private static ProjectChangeMappingSaveRequest ChangeMappingRequestFromPrepared(JObject value) => new()
    {
        Id = value["mappingId"]!.Value<Guid>(),
        Revision = value["expectedRevision"]!.Value<long>(),
        Title = value["title"]!.Value<string>()!,
        PathPattern = value["pathPattern"]!.Value<string>()!,
        Component = value["component"]!.Value<string>()!,
        RequirementIds = value["requirementIds"]!.Values<int>().ToArray(),
        TestCaseIds = value["testCaseIds"]!.Values<int>().ToArray(),
    };

    /// <summary>
    /// Serializes the request into the draft argument form, including Guid.Empty for a mapping that
    /// does not exist yet. The key names must match ChangeMappingRequestFromPrepared and
    /// CommitChangeMappingDelete.
    /// </summary>
    private static JObject ChangeMappingArguments(ProjectChangeMappingSaveRequest request) => new()
    {
        ["mappingId"] = request.Id,
        ["expectedRevision"] = request.Revision,
        ["title"] = request.Title,
        ["pathPattern"] = request.PathPattern,
        ["component"] = request.Component,
        ["requirementIds"] = new JArray(request.RequirementIds),
        ["testCaseIds"] = new JArray(request.TestCaseIds),
    };

    /// <summary>
    /// Passes the change-mapping property names to EnsureProperties. "mappingId" is added only when
    /// includeId is true, so callers decide per action whether an id belongs in the arguments.
    /// </summary>
    private static void EnsureChangeMappingProperties(JObject arguments, bool includeId)
    {
        List<string> properties = new() { "title", "pathPattern", "component", "requirementIds", "testCaseIds" };
        if (includeId)
        {
            properties.Add("mappingId");
        }

        EnsureProperties(arguments, properties.ToArray());
    }

    /// <summary>
    /// A null mapping, as used for creates, counts as zero links, so previews can compare counts
    /// without a null check.
    /// </summary>
    private static int LinkCount(ProjectChangeMapping? value)
    {
        return value is null ? 0 : value.RequirementIds.Count + value.TestCaseIds.Count;
    }
}
