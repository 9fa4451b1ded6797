/*
 * Builds the read-only context that an agent needs before it prepares one project action. It also
 * creates or revokes shared status links. ProjectActionContext rejects unknown properties and
 * checks that the key may write the capability. It then sends the request to a capability-specific
 * builder, and turns a null result into NotFound. StatusShareCall stores a link through
 * StatusShareStore. It then builds a relative URL that holds the secret token, and tries to send a
 * mail only when a recipient address was given. Both methods read the project and user from the
 * caller's project access.
 */
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Services;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    /// <summary>
    /// Reads the permission-checked context one detail capability needs before it is prepared. The
    /// capability must be writable for the key; a missing or hidden target is reported as NotFound.
    /// </summary>
    private JObject ProjectActionContext(McpAccessContext context, JObject arguments)
    {
        // The whitelist is shared by every capability, so any listed property is accepted here
        // even when a capability ignores it. Any other property name fails with InvalidArguments
        // before the permission check below runs.
        EnsureProjectActionProperties(arguments, "capabilityId", "testCaseId", "itemKind", "itemId", "attachmentReferenceId",
            "groupId", "userId", "entityId", "query", "offset", "sourceProjectId", "projectUniqueId", "projectPath");
        // A missing capabilityId fails as invalid arguments, so the write check never sees null.
        var capabilityId = arguments.Value<string>("capabilityId") ?? throw new AiActionException(AiActionErrorCode.InvalidArguments);
        // Permission is checked before any target is looked up, so a key without write rights
        // learns nothing about whether an object exists.
        if (!context.CanWriteCapability(capabilityId)) throw new AiActionException(AiActionErrorCode.Forbidden);
        // Handover and assignment return here with their own readers. They skip the itemId and
        // testCaseId range checks and the null-to-NotFound mapping below.
        if (capabilityId is "project.test-run.handover") return ReadHandoverContext(context, arguments);
        if (capabilityId is "project.test-run.assign") return ReadRunAssignmentContext(context, arguments);

        var project = context.ProjectAccess.Project;
        var user = context.ProjectAccess.User;
        // itemKind may be null here. Only the word-import branch and the test-result attachment
        // branch check its value.
        var itemKind = arguments.Value<string>("itemKind");
        // The value is first read as long so that an id too large for int is rejected rather than
        // converted. For example, 3000000000 throws InvalidArguments, while a missing or null
        // itemId becomes 0.
        var itemId = arguments.Value<long?>("itemId") is > int.MaxValue
            ? throw new AiActionException(AiActionErrorCode.InvalidArguments)
            : arguments.Value<int?>("itemId") ?? 0;
        // testCaseId follows the same rule as itemId. For example, 42 stays 42, and a missing
        // testCaseId becomes 0, which then has to be resolved by the branch that uses it.
        var testCaseId = arguments.Value<long?>("testCaseId") is > int.MaxValue
            ? throw new AiActionException(AiActionErrorCode.InvalidArguments)
            : arguments.Value<int?>("testCaseId") ?? 0;
        // Each branch returns a context object or null. Null stands for a missing target or one
        // the user may not see, and both surface alike as NotFound. An unknown capability id falls
        // to the last arm and is reported as InvalidArguments rather than NotFound. Word import
        // checks its arguments before calling the service: itemKind must be root, folder, document
        // or chapter, itemId must not be negative, and attachmentReferenceId must be non-empty.
        // Test-result attachments need itemKind "test-result-attachment-target", and any other
        // kind yields null.
        object? found = capabilityId switch
        {
            "project.requirement.word-import" => itemKind is "root" or "folder" or "document" or "chapter" && itemId >= 0
                && arguments.Value<string>("attachmentReferenceId") is { Length: > 0 } reference
                    ? _aiActionService.CreateRequirementWordImportActionContext(project, user, CreateAuthorization(context).Actor, reference, itemKind, itemId)
                    : throw new AiActionException(AiActionErrorCode.InvalidArguments),
            "project.test-library.import-from-project" => _aiActionService.CreateProjectImportActionContext(project, user,
                arguments.Value<string>("sourceProjectId"), arguments.Value<string>("query"), arguments.Value<int?>("offset") ?? 0),
            "project.presentation-settings.update" => _aiActionService.CreatePresentationSettingsActionContext(project, user),
            "project.defect-link.link" or "project.defect-link.unlink" => new DefectLinkService().CreateContext(project, user, itemKind!, itemId),
            "project.defect.create" or "project.defect.comment.add" or "project.defect.status.refresh"
                => CreateDefectWorkflowActionContext(project, user, arguments, capabilityId),
            "project.test-case.dependency.set-rule" or "project.test-case.dependency.create" or "project.test-case.dependency.reorder"
                or "project.test-case.dependency.delete" => CreateTestCaseDependencyActionContext(project, user, arguments, capabilityId),
            "project.test-library.promoted-attributes.update" or "project.test-library.object-attributes.apply"
                or "project.requirements.promoted-attributes.update" or "project.requirements.object-attributes.apply"
                or "project.planned-test-case-variant.promoted-attributes.update" => CreateAttributeActionContext(project, user, arguments, capabilityId),
            "project.test-case.attachment.upload" or "project.test-case.attachment.update" or "project.test-case.attachment.delete"
                => new TestLibraryAttachmentService().CreateContext(project, user, testCaseId),
            "project.test-case.variants.replace" or "project.test-case.variant-texts.update" or "project.test-case.quick-rows.replace"
                => project.TestCaseManager.GetTestCaseByID(testCaseId) is { } testCase && new TestLibraryVariantService().CanEdit(project, user, testCase)
                    ? TestLibraryActionContextService.Create(testCase) : null,
            "project.requirement.attachment.upload" or "project.requirement.attachment.update" or "project.requirement.attachment.delete"
                => CreateRequirementAttachmentActionContext(project, user, arguments, capabilityId),
            "project.requirement-chapter.review-settings.update" => CreateRequirementReviewSettingsContext(project, user, arguments),
            "project.requirement-folder.update" or "project.requirement-document.update" or "project.requirement-chapter.update"
                => CreateRequirementActionContext(project, user, arguments, capabilityId),
            "project.review.start" or "project.review.perform" => CreateReviewActionContext(project, user, arguments, capabilityId),
            "project.test-container.update" or "project.test-plan.update" => CreateTestPlanningActionContext(project, user, arguments, capabilityId),
            "project.planned-test-unit.update" or "project.planned-test-case.update" => CreatePlannedTestContentActionContext(project, user, arguments, capabilityId),
            "project.planned-test-content.add-from-library" => CreatePlannedTestLibraryAddContext(project, user, arguments),
            "project.planned-test-case.synchronize-from-library" => CreatePlannedTestCaseSynchronizationContext(project, user, arguments),
            "project.planned-test-case-variant.texts.update" or "project.planned-test-case-variant.quick-rows.replace"
                => CreatePlannedVariantContentContext(project, user, arguments, capabilityId),
            "project.test-run.create" => CreateTestRunCreationActionContext(project, user, arguments),
            "project.test-run.update" or "project.test-run.clone" => CreateTestRunActionContext(project, user, arguments, capabilityId),
            "project.test-result.update" => CreateTestResultActionContext(project, user, arguments),
            "project.quick-test-result.update" => CreateQuickTestResultActionContext(project, user, arguments),
            "project.test-result.attachment.upload" or "project.test-result.attachment.update" or "project.test-result.attachment.delete"
                => itemKind == "test-result-attachment-target" ? new TestResultAttachmentService().CreateContext(project, user, itemId) : null,
            "project.attachment.upload" or "project.attachment.update" or "project.attachment.delete" or "project.planning.attachment.upload"
                or "project.planning.attachment.update" or "project.planning.attachment.delete"
                => CreatePlanningAttachmentActionContext(project, user, arguments, capabilityId),
            "project.predefined-test-environment.update" or "project.test-environment.update" or "project.test-environment-policy.update"
                or "project.allowed-test-environments.update" => CreateTestEnvironmentActionContext(project, user, arguments, capabilityId),
            "project.release-context.create" or "project.release-context.update" => CreateReleaseContextActionContext(project, user, arguments, capabilityId),
            "project.change-manifest.create" or "project.change-manifest.update" or "project.change-mapping.create" or "project.change-mapping.update"
                => CreateChangeIntelligenceActionContext(project, user, arguments, capabilityId),
            "project.knowledge-guideline.create" or "project.knowledge-guideline.update" => CreateKnowledgeGuidelineActionContext(project, user, arguments, capabilityId),
            "project.object-permission.create" or "project.object-permission.update" or "project.object-permission.delete"
                => CreateObjectPermissionActionContext(project, user, arguments, capabilityId),
            "project.user.create" or "project.user.update" or "project.user.delete" => CreateProjectUserActionContext(project, user, arguments, capabilityId),
            "project.user-group.create" or "project.user-group.update" or "project.user-group.delete" or "project.user-group.members.add"
                or "project.user-group.members.remove" => CreateProjectUserGroupActionContext(project, user, arguments, capabilityId),
            _ => throw new AiActionException(AiActionErrorCode.InvalidArguments)
        };
        // Builders that already produce JSON pass through unchanged. Any other object is
        // serialized with JObject.FromObject.
        return found switch
        {
            null => throw new AiActionException(AiActionErrorCode.NotFound),
            JObject json => json,
            _ => JObject.FromObject(found)
        };
    }

    /// <summary>
    /// Creates or revokes a status link. The link URL carries its secret and is returned only once;
    /// a failed mail to the recipient does not undo the creation.
    /// </summary>
    private JObject StatusShareCall(McpAccessContext context, JObject arguments, bool create)
    {
        // The demo-visitor check and the request state both need a live HTTP request, so a call
        // outside one throws InvalidOperationException.
        var http = _httpContextAccessor.HttpContext ?? throw new InvalidOperationException("Request scope required.");
        // The asynchronous visitor check is waited on synchronously, because this method itself is
        // synchronous.
        if (PublicDemoAccessMiddleware.IsSharedVisitorAsync(http).GetAwaiter().GetResult()) throw new AiActionException(AiActionErrorCode.Forbidden);
        var project = context.ProjectAccess.Project;
        var user = context.ProjectAccess.User;
        var store = new StatusShareStore();
        // Revocation needs only shareId, which must parse as a GUID. The store's result is
        // returned as JSON, with no URL and no mail.
        if (!create)
            return JObject.FromObject(store.Revoke(project, user, Guid.Parse(arguments.Value<string>("shareId")!)));
        // A missing recipient becomes an empty string after trimming, and the mail step below
        // treats that as "no mail requested".
        var email = arguments.Value<string>("recipientEmail")?.Trim() ?? string.Empty;
        // Both include flags count only when they are explicitly true, so a missing flag or null
        // means false. The expiry is the current UTC time plus validityDays; for example, 7 gives
        // a link that lasts one week from now. requestId must be a GUID string.
        var created = store.Create(project, user, arguments.Value<string>("targetKind")!, arguments.Value<string>("targetId")!,
            arguments.Value<bool?>("includeErrors") == true, arguments.Value<bool?>("includeFindings") == true, email,
            DateTime.UtcNow.AddDays(arguments.Value<int>("validityDays")), Guid.Parse(arguments.Value<string>("requestId")!));
        // The token goes after '#', so it travels in the URL fragment, which browsers do not send
        // to the server. Uri.EscapeDataString keeps characters such as '+' or '/' in the token
        // intact. The project and share ids use the hyphenated "D" GUID format.
        var url = $"/shared-status/{project.UniqueID:D}/{created.Summary.Id:D}#s={Uri.EscapeDataString(created.Token)}";
        // The share already exists at this point, so a failed send only changes this status to
        // "Failed". The three possible values are NotRequested, Sent and Failed.
        var mail = email.Length == 0 ? "NotRequested" : StatusShareDelivery.TrySend(project, email, url, _logger) ? "Sent" : "Failed";
        var result = JObject.FromObject(created.Summary);
        // The URL is the only place where the token appears in the response. The summary itself is
        // serialized without it.
        result["url"] = url;
        result["mailStatus"] = mail;
        return result;
    }
}
