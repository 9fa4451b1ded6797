/*
 * Builds the read-only JSON "action context" an agent receives before it prepares a project
 * change. It covers release contexts, requirement attachments, requirement review settings,
 * requirement folder, document and chapter text, review workflow state and test-case dependencies.
 * Each builder checks the raw JSON arguments by token type, and often by range, and throws
 * AiActionException with InvalidArguments before any domain service runs. When the looked-up item
 * or context comes back null, the builder throws NotFound. Otherwise the result becomes a JObject
 * and passes through WithAgentHelp, with guidance text that depends on the capability id.
 */
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    public sealed partial class McpToolService
    {
        /// <summary>
        /// The permission check runs before argument validation, so a user who cannot manage
        /// release contexts gets PermissionDenied even when the arguments are malformed. Only the
        /// exact capability id for create selects create mode; every other id is handled as an
        /// update.
        /// </summary>
        private static JObject CreateReleaseContextActionContext(Project project, User user, JObject arguments, string capabilityId)
        {
            if (!Areas.Project.Controllers.ProjectReleaseContextsController.CanManage(project, user))
                throw new AiActionException(AiActionErrorCode.PermissionDenied);

            bool isCreate = capabilityId == "project.release-context.create";
            Guid? id = null;
            // Checking Property rather than the indexer separates an absent key from a key that is
            // present with a bad value. A present entityId must be a JSON string that parses as a
            // GUID, so "entityId": null or a number gives InvalidArguments instead of being
            // treated as absent.
            if (arguments.Property("entityId") is not null)
            {
                var idToken = arguments["entityId"];
                if (idToken is null || idToken.Type != JTokenType.String || !Guid.TryParse(arguments["entityId"]!.Value<string>(), out var parsedId))
                    throw new AiActionException(AiActionErrorCode.InvalidArguments);
                id = parsedId;
            }

            // Create must not carry an id, and update needs a parsed id that is not Guid.Empty. So
            // an update without entityId is rejected here, and so is a create that supplies one.
            if ((isCreate && id is not null) || (!isCreate && (id is null || id == Guid.Empty)))
                throw new AiActionException(AiActionErrorCode.InvalidArguments);

            // Create mode asks the editor service for Guid.Empty rather than null. Update passes
            // the validated id.
            var model = new Areas.Project.Code.BusinessLogic.ProjectSettings.ProjectReleaseContextEditorService().CreateModel(
                project, user, true, isCreate ? Guid.Empty : id);
            // The stale-document check comes before the existence check, so an invalid stored
            // document reports ContextStale even when the requested editor would also be missing.
            if (!model.StoredDocumentIsValid)
                throw new AiActionException(AiActionErrorCode.ContextStale);
            if (model.RequestedEditorNotFound || model.Editor is null)
                throw new AiActionException(AiActionErrorCode.NotFound);

            var editor = model.Editor;
            // The model revision goes at the top level, beside the item snapshot built below.
            var result = new JObject { ["revision"] = model.Revision };
            result["item"] = new JObject
            {
                ["id"] = editor.Id,
                ["title"] = editor.Title,
                ["kind"] = editor.Kind.ToString(),
                ["status"] = editor.Status.ToString(),
                ["startDate"] = editor.StartDate?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                ["endDate"] = editor.EndDate?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                ["externalReference"] = editor.ExternalReference
            };
            // The enum names are listed as strings so they match the Kind and Status values
            // written by ToString in the item above.
            result["allowedKinds"] = new JArray(Enum.GetNames<ProjectReleaseContextKind>());
            result["allowedStatuses"] = new JArray(Enum.GetNames<ProjectReleaseContextStatus>());
            result["testPlans"] = Options(editor.TestPlans);
            result["testRuns"] = Options(editor.TestRuns);
            result["requirements"] = Options(editor.Requirements);
            return WithAgentHelp(result, new McpAgentHelp
            {
                Description = "Current permission-checked release-context values and selectable project links.",
                RecommendedNextSteps = ["Use only IDs from these option lists; omit unchanged fields or send the complete current selection."],
                RelatedFunctions = ["garravio_project_action_prepare", "garravio_project_query"],
                BestPractices = ["Re-read context after a stale-preview response; hidden existing links are preserved by the server."]
            });
        }

        /// <summary>
        /// Turns each option into an id, title and selected flag. The JArray constructor enumerates
        /// the sequence at once, so the options are read when the context is built.
        /// </summary>
        private static JArray Options(IEnumerable<Areas.Project.ViewModels.ProjectSettings.ProjectReleaseContextOptionViewModel> items)
            => new(items.Select(item => new JObject { ["id"] = item.Id, ["title"] = item.Title, ["selected"] = item.IsSelected }));

        private JObject CreateRequirementAttachmentActionContext(
            Project project,
            User user,
            JObject arguments,
            string capabilityId)
        {
            // itemKind must match one of the entries in RequirementAttachmentOwnerKinds.All
            // exactly, with ordinal, case-sensitive comparison. itemId is only checked to be a
            // JSON integer token here.
            var itemKind = arguments["itemKind"]?.Value<string>();
            if (!Areas.Project.Code.BusinessLogic.Requirements.RequirementAttachmentOwnerKinds.All.Contains(itemKind, StringComparer.Ordinal)
                || arguments["itemId"]?.Type != JTokenType.Integer)
                throw new AiActionException(AiActionErrorCode.InvalidArguments);

            var context = new Areas.Project.Code.BusinessLogic.Requirements.RequirementAttachmentService()
                .CreateContext(project, user, itemKind!, arguments["itemId"]!.Value<int>());
            if (context is null)
                throw new AiActionException(AiActionErrorCode.NotFound);

            // The service context is serialized through its public properties as-is. Unlike the
            // release-context path, no fields are picked out by hand.
            var data = JObject.FromObject(context);
            return WithAgentHelp(data, new McpAgentHelp
            {
                Description = "Current permission-checked attachment metadata for one requirement item; file content is never returned.",
                RecommendedNextSteps = capabilityId == "project.requirement.attachment.upload"
                    ? ["Stage a file with the same requirement target kind and ID, then prepare upload using the opaque reference."]
                    : ["Use only an attachmentId returned by this context."],
                RelatedFunctions = ["garravio_project_attachment_stage", "garravio_project_action_prepare"],
                BestPractices = ["Re-read context after a stale-preview response and never expose attachment content in logs or prompts."]
            });
        }

        private static JObject CreateRequirementReviewSettingsContext(Project project, User user, JObject arguments)
        {
            // The id is read as a long first, so values outside 1..int.MaxValue are rejected
            // before the int conversion. For example, 3000000000 is greater than int.MaxValue and
            // gives InvalidArguments, and 0 or negative ids fail too.
            if (arguments["itemId"]?.Type != JTokenType.Integer
                || arguments["itemId"]!.Value<long>() is <= 0 or > int.MaxValue)
            {
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            }

            var chapter = AiProjectActionService.ReadRequirementReviewSettings(project, user, arguments.Value<int>("itemId"));
            var data = new JObject
            {
                ["itemId"] = chapter.ID,
                ["reviewUserGroupId"] = chapter.ReviewUserGroupID,
                ["defaultReviewUserGroupId"] = ReviewWorkflowService.GetDefaultReviewUserGroupId(project),
                ["reviewUserGroups"] = JArray.FromObject(project.UserManager.GetAllUserGroups()
                    .OrderBy(group => group.ID)
                    .Select(group => new { id = group.ID, title = ReviewWorkflowService.GetReviewUserGroupName(project, group.ID) }))
            };

            return WithAgentHelp(data, new McpAgentHelp
            {
                Description = "Current requirement chapter review group and options available to this editor.",
                RecommendedNextSteps = ["Prepare the update with itemId and reviewUserGroupId. Use 0 to inherit the current project default."],
                RelatedFunctions = ["garravio_project_action_prepare", "garravio_project_action_commit"]
            });
        }

        private static JObject CreateRequirementActionContext(
            Project project,
            User user,
            JObject arguments,
            string capabilityId)
        {
            // Both arguments must have the right JSON token type. Unlike the review builders,
            // itemId has no positive-range check here.
            if (arguments["itemKind"]?.Type != JTokenType.String || arguments["itemId"]?.Type != JTokenType.Integer)
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            var itemKind = arguments["itemKind"]!.Value<string>();
            var itemId = arguments["itemId"]!.Value<int>();
            var service = new Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureService();
            // The switch matches the capability and the item kind together. A mismatched pair,
            // such as the folder update capability with itemKind "requirement-chapter", falls to
            // the default null and ends as NotFound, not InvalidArguments.
            var state = (capabilityId, itemKind) switch
            {
                ("project.requirement-folder.update", "requirement-folder")
                    => RequirementFolderState(project, user, service, itemId),
                ("project.requirement-document.update", "requirement-document")
                    => RequirementDocumentState(project, user, service, itemId),
                ("project.requirement-chapter.update", "requirement-chapter")
                    => RequirementChapterState(project, user, service, itemId),
                _ => ((string Title, string DescriptionHtml)?)null
            };
            // A null state covers three cases: an unknown capability and kind pair, an item that
            // does not exist, and an item the user may not update. All three report NotFound, so
            // the response does not show whether a forbidden item exists.
            if (state is null)
                throw new AiActionException(AiActionErrorCode.NotFound);

            // The helpers below never return null strings, so title and descriptionHtml are always
            // JSON strings, possibly empty.
            return WithAgentHelp(new JObject
            {
                ["itemId"] = itemId,
                ["itemKind"] = itemKind,
                ["title"] = state.Value.Title,
                ["descriptionHtml"] = state.Value.DescriptionHtml
            }, new McpAgentHelp
            {
                Description = "Current permission-checked title and full requirement description.",
                RecommendedNextSteps = ["Preserve unchanged content and prepare the update with itemId, title, and descriptionHtml."],
                RelatedFunctions = ["garravio_project_action_prepare"],
                BestPractices = ["Never clear descriptionHtml merely because it was not part of the requested change."]
            });
        }

        /// <summary>
        /// The three state helpers share one shape. They look the item up by ID, require
        /// service.CanUpdate for that user, and replace a null title or raw description with an
        /// empty string.
        /// </summary>
        private static (string Title, string DescriptionHtml)? RequirementFolderState(
            Project project,
            User user,
            Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureService service,
            int itemId)
        {
            var folder = project.RequirementsManager.GetFolderByID(itemId);
            return folder is not null && service.CanUpdate(project, user, folder)
                ? (folder.Title ?? string.Empty, folder.DescriptionRaw ?? string.Empty)
                : null;
        }

        private static (string Title, string DescriptionHtml)? RequirementDocumentState(
            Project project,
            User user,
            Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureService service,
            int itemId)
        {
            // Document lookup follows the same rule as folders. A missing document or a failed
            // CanUpdate returns null.
            var document = project.RequirementsManager.GetDocumentByID(itemId);
            return document is not null && service.CanUpdate(project, user, document)
                ? (document.Title ?? string.Empty, document.DescriptionRaw ?? string.Empty)
                : null;
        }

        private static (string Title, string DescriptionHtml)? RequirementChapterState(
            Project project,
            User user,
            Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureService service,
            int itemId)
        {
            // Chapters are checked through the same CanUpdate overload pattern, which keeps the
            // three requirement kinds consistent.
            var chapter = project.RequirementsManager.GetChapterByID(itemId);
            return chapter is not null && service.CanUpdate(project, user, chapter)
                ? (chapter.Title ?? string.Empty, chapter.DescriptionRaw ?? string.Empty)
                : null;
        }

        private static JObject CreateReviewActionContext(
            Project project,
            User user,
            JObject arguments,
            string capabilityId)
        {
            // itemKind must be exactly "requirement-chapter" or "test-case". itemId must be an
            // integer in 1..int.MaxValue, checked as a long before it is read as an int.
            if (arguments["itemKind"]?.Type != JTokenType.String
                || arguments["itemKind"]!.Value<string>() is not ("requirement-chapter" or "test-case")
                || arguments["itemId"]?.Type != JTokenType.Integer
                || arguments["itemId"]!.Value<long>() is <= 0 or > int.MaxValue)
            {
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            }

            // Only the exact start capability id selects Start. Any other capability id that
            // reaches this builder is handled as Perform.
            var operation = capabilityId == "project.review.start"
                ? ReviewWorkflowOperation.Start
                : ReviewWorkflowOperation.Perform;
            var context = new ReviewWorkflowService()
                .CreateContext(project, user, operation, arguments["itemKind"]!.Value<string>()!, arguments["itemId"]!.Value<int>());
            if (context is null)
                throw new AiActionException(AiActionErrorCode.NotFound);

            var data = JObject.FromObject(context);
            return WithAgentHelp(data, new McpAgentHelp
            {
                Description = "Current permission-checked review state, assignment, allowed decisions, and comment limits. Full review comments are not returned.",
                RecommendedNextSteps = capabilityId == "project.review.start"
                    ? ["Choose only a review group returned by this context, then prepare project.review.start."]
                    : ["Choose only an allowed target state and keep the comment within the returned limits, then prepare project.review.perform."],
                RelatedFunctions = ["garravio_project_action_prepare", "garravio_project_action_commit"],
                BestPractices = ["Treat the review comment as sensitive project content; preview and audit expose only its character count.", "Re-read context after stale-target or permission errors."]
            });
        }

        private static JObject CreateTestCaseDependencyActionContext(
            Project project,
            User user,
            JObject arguments,
            string capabilityId)
        {
            // testCaseId gets the same long-based range check as the other id arguments, so 0,
            // negatives and values above int.MaxValue give InvalidArguments.
            if (arguments["testCaseId"]?.Type != JTokenType.Integer
                || arguments["testCaseId"]!.Value<long>() is <= 0 or > int.MaxValue)
            {
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            }

            var context = new Areas.Project.Code.BusinessLogic.TestLibrary.TestCaseDependencyService()
                .CreateContext(project, user, arguments.Value<int>("testCaseId"));
            if (context is null)
                throw new AiActionException(AiActionErrorCode.NotFound);

            var data = JObject.FromObject(context);
            // allowedRules is added after serialization, so it replaces any property of the same
            // name from the service context. The values 0, 1 and 2 and their names are also
            // written into the set-rule guidance text below, so the two lists must stay in step.
            data["allowedRules"] = new JArray(new object[]
            {
                new JObject { ["value"] = 0, ["name"] = "Hint" },
                new JObject { ["value"] = 1, ["name"] = "RequireSuccess" },
                new JObject { ["value"] = 2, ["name"] = "RequireNonFailure" }
            });

            var help = new McpAgentHelp
            {
                Description = "Current permission-checked library test-case dependencies, stable relationship IDs, order positions, maximum count, and allowed directions.",
                RecommendedNextSteps = capabilityId switch
                {
                    "project.test-case.dependency.set-rule" => ["Prepare project.test-case.dependency.set-rule with testCaseId, dependencyId and integer rule (0 Hint, 1 RequireSuccess, 2 RequireNonFailure); show the preview before commit. Existing plan/run copies change only through explicit synchronization."],
                    "project.test-case.dependency.create" => ["Choose a visible targetTestCaseId that does not create a duplicate or cycle, then prepare project.test-case.dependency.create."],
                    "project.test-case.dependency.reorder" => ["Choose a dependencyId from this context and one of first, last, up, or down, then prepare project.test-case.dependency.reorder."],
                    _ => ["Choose only a dependencyId returned by this context, then prepare project.test-case.dependency.delete."]
                },
                RelatedFunctions = ["garravio_project_query", "garravio_project_action_prepare", "garravio_project_action_commit"],
                BestPractices = ["Query test_case_dependency to discover visible source/target relationships before creating one.", "Re-read this context after stale-target, limit, cycle, or permission errors."]
            };
            return WithAgentHelp(data, help);
        }
    }
}
