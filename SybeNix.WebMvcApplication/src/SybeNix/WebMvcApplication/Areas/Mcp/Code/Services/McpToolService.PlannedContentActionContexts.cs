/*
 * Builds the JSON "context" that an agent reads before preparing a project action, for external
 * defect workflows, planned test variants, library synchronization, library additions, planned
 * unit or case updates and planning attachments. Each builder follows the same order: it validates
 * the shape and ranges of the `arguments` object and throws `InvalidArguments` on failure. It then
 * asks a domain service for a context scoped to `project` and `user`, and turns a null result into
 * `NotFound`. Finally it passes the result to `WithAgentHelp` together with capability-specific
 * guidance text.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class McpToolService
{
    /// <summary>
    /// Checks `itemKind` against `DefectLinkOwnerKinds.Normalize` only to see whether it is a known
    /// owner kind. The original `ownerKind` string, not the normalized value, is what
    /// `CreateContext` receives.
    /// </summary>
    private static JObject CreateDefectWorkflowActionContext(Project project, User user, JObject arguments, string capabilityId)
    {
        // Null when the `itemKind` key is absent, which the check below then rejects.
        var ownerKind = arguments["itemKind"]?.Value<string>();

        // The token-type test guarantees that `itemId` is present and is a JSON integer before
        // `Value<int>()` reads it.
        if (DefectLinkOwnerKinds.Normalize(ownerKind) is null || arguments["itemId"]?.Type != JTokenType.Integer)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        var context = new DefectWorkflowService().CreateContext(
            project,
            user,
            ownerKind!,
            arguments["itemId"]!.Value<int>());

        // A null context from the service is reported as `NotFound`. This happens when there is no
        // matching owner and possibly when permission checks fail inside the service.
        if (context is null)
        {
            throw new AiActionException(AiActionErrorCode.NotFound);
        }

        // Picks the first recommended step by capability. Any capability other than create and
        // comment-add falls back to the link-ID and preview guidance.
        var fieldsGuidance = capabilityId switch
        {
            "project.defect.create" =>
                "Send every editable field as an exact key/value pair and only attachmentIds returned here; omitted fields use their shown defaults.",
            "project.defect.comment.add" =>
                "Use exactly one returned local link ID and add a non-empty comment, selected attachments, or both.",
            _ => "Use exactly one returned local link ID; the preview compares the local state with a freshly read external state."
        };

        var result = JObject.FromObject(context);
        var description = "Permission-checked external-defect context for one exact local owner. "
            + "Dynamic provider fields, direct local attachment metadata, and existing links are returned; "
            + "attachment bytes are not.";

        return WithAgentHelp(result, new McpAgentHelp
        {
            Description = description,
            RecommendedNextSteps = new[]
            {
                fieldsGuidance,
                "Prepare the action, present its explicit external-side-effect warning, and commit only after confirmation."
            },
            RelatedFunctions = new[] { "garravio_project_action_prepare", "garravio_project_action_commit" },
            BestPractices = new[]
            {
                "Never invent provider field keys, local attachment IDs, or link IDs.",
                "Do not copy field or comment contents into logs; create cannot be rolled back portably after the provider accepts it."
            }
        });
    }

    /// <summary>
    /// Accepts only the `planned-test-case` item kind. The capability decides whether Quick row
    /// state is loaded in addition to the variant texts.
    /// </summary>
    private static JObject CreatePlannedVariantContentContext(
        Project project,
        User user,
        JObject arguments,
        string capabilityId)
    {
        if (arguments["itemKind"]?.Value<string>() != "planned-test-case"
            || arguments["itemId"]?.Type != JTokenType.Integer)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        // Reads the id as a long so the range check below can reject values outside `int` before
        // narrowing. For example, 3000000000 fails here instead of overflowing.
        var itemId = arguments["itemId"]!.Value<long>();

        // Zero and negative ids are rejected, so the `checked` cast below cannot throw.
        if (itemId <= 0 || itemId > int.MaxValue)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        // Only this exact capability id loads Quick rows. Every other capability gets the
        // text-field context and the matching help text.
        var includeQuickRows = capabilityId
            == "project.planned-test-case-variant.quick-rows.replace";

        var context = new PlannedTestVariantContentService().CreateContext(
            project,
            user,
            checked((int)itemId),
            includeQuickRows);

        if (context is null)
        {
            throw new AiActionException(AiActionErrorCode.NotFound);
        }

        var result = JObject.FromObject(context);

        return WithAgentHelp(result, new McpAgentHelp
        {
            Description = includeQuickRows
                ? "Permission-checked planned Quick test variants, input fields, and complete current row state."
                : "Permission-checked planned test-case variants and their editable execution texts.",
            RecommendedNextSteps = new[]
            {
                includeQuickRows
                    ? "Send every retained row and cell when preparing replacement; omitted rows are deletion candidates."
                    : "Change only intended text fields and preserve null for every unchanged field."
            },
            RelatedFunctions = new[] { "garravio_project_action_prepare", "garravio_project_query" },
            BestPractices = new[]
            {
                "Use only variant, row, and field IDs returned by this context; re-read after a stale preview."
            }
        });
    }

    /// <summary>
    /// Requires an integer `itemId` and allows `query` to be missing or a string. An explicit JSON
    /// null for `query` has type `JTokenType.Null`, so it is rejected as invalid.
    /// </summary>
    private static JObject CreatePlannedTestCaseSynchronizationContext(
        Project project,
        User user,
        JObject arguments)
    {
        if (arguments["itemId"]?.Type != JTokenType.Integer
            || (arguments["query"]?.Type is not null and not JTokenType.String))
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        var itemId = arguments["itemId"]!.Value<long>();

        if (itemId <= 0 || itemId > int.MaxValue)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        var query = arguments["query"]?.Value<string>();

        // A missing query passes, because a lifted comparison with a null length is false. Strings
        // longer than 200 characters are rejected.
        if (query?.Length > 200)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        var context = new PlannedTestCaseSynchronizationService().CreateContext(
            project,
            user,
            checked((int)itemId),
            query);

        if (context is null)
        {
            throw new AiActionException(AiActionErrorCode.NotFound);
        }

        var result = JObject.FromObject(context);

        return WithAgentHelp(result, new McpAgentHelp
        {
            Description = "Permission-checked test plan, synchronizable template cases, associated test-run impact, and synchronization modes.",
            RecommendedNextSteps = new[]
            {
                "Select only planned-case IDs returned here, then prepare project.planned-test-case.synchronize-from-library."
            },
            RelatedFunctions = new[] { "garravio_project_action_prepare", "garravio_project_query" },
            BestPractices = new[]
            {
                "Treat this as destructive: local planned-case deviations are overwritten, while recorded execution results are preserved."
            }
        });
    }

    /// <summary>
    /// Validates the target, an optional search text and an optional paging offset. It then
    /// requests one page of library sources with a fixed page size of 100.
    /// </summary>
    private static JObject CreatePlannedTestLibraryAddContext(
        Project project,
        User user,
        JObject arguments)
    {
        // Each optional key may be absent, but if present it must have the stated JSON type.
        // `itemKind` only needs to be a string here; the service decides whether the kind is
        // usable.
        if (arguments["itemKind"]?.Type != JTokenType.String
            || arguments["itemId"]?.Type != JTokenType.Integer
            || arguments["query"]?.Type is not null and not JTokenType.String
            || arguments["offset"]?.Type is not null and not JTokenType.Integer)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        var itemId = arguments["itemId"]!.Value<long>();
        // A missing offset means the first page.
        var offset = arguments["offset"]?.Value<int>() ?? 0;

        // The offset is limited to 0 through 100000. For example, offset 100 with the page size of
        // 100 asks for the second page.
        if (itemId <= 0 || itemId > int.MaxValue || offset < 0 || offset > 100000)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        var query = arguments["query"]?.Value<string>();

        if (query?.Length > 200)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        var context = new PlannedTestLibraryAddService().CreateContext(
            project,
            user,
            arguments["itemKind"]!.Value<string>(),
            checked((int)itemId),
            query,
            offset,
            100);

        if (context is null)
        {
            throw new AiActionException(AiActionErrorCode.NotFound);
        }

        var result = JObject.FromObject(context);

        return WithAgentHelp(result, new McpAgentHelp
        {
            Description = "Permission-checked target, paged test-library sources, and variant choices for one planned-content add action.",
            RecommendedNextSteps = new[]
            {
                "Select only IDs returned for this target, then prepare project.planned-test-content.add-from-library."
            },
            RelatedFunctions = new[] { "garravio_project_action_prepare", "garravio_project_query" },
            BestPractices = new[]
            {
                "Selecting a test unit includes its visible subtree; do not also select contained test cases unless intentionally relying on deduplication."
            }
        });
    }

    /// <summary>
    /// Returns the current title, path and template-or-run kind of a planned unit or case. The
    /// result is built by hand rather than by serializing a service context.
    /// </summary>
    private static JObject CreatePlannedTestContentActionContext(
        Project project,
        User user,
        JObject arguments,
        string capabilityId)
    {
        if (arguments["itemKind"]?.Type != JTokenType.String
            || arguments["itemId"]?.Type != JTokenType.Integer)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        var itemKind = arguments["itemKind"]!.Value<string>();
        var itemId = arguments["itemId"]!.Value<int>();
        var service = new PlannedTestContentStructureService();

        // The capability and `itemKind` must match as a pair. "project.planned-test-case.update"
        // with `itemKind` "planned-test-unit" falls to the default arm and yields null.
        var state = capabilityId switch
        {
            "project.planned-test-unit.update" when itemKind == "planned-test-unit"
                => PlannedUnitState(project, user, service, itemId),
            "project.planned-test-case.update" when itemKind == "planned-test-case"
                => PlannedCaseState(project, user, service, itemId),
            _ => null
        };

        // A mismatched pair, an unresolved item and a failed `CanUpdate` check all produce null
        // here. All three are therefore reported as `NotFound` rather than as an argument or
        // permission error.
        if (state is null)
        {
            throw new AiActionException(AiActionErrorCode.NotFound);
        }

        var result = new JObject
        {
            ["itemId"] = itemId,
            ["itemKind"] = itemKind,
            ["title"] = state.Value.Title,
            ["path"] = state.Value.Path,
            ["contextKind"] = state.Value.ContextKind
        };

        return WithAgentHelp(result, new McpAgentHelp
        {
            Description = "Current permission-checked title and location of one planned test unit or case.",
            RecommendedNextSteps = new[]
            {
                "Preserve the current title unless the requested change explicitly replaces it."
            },
            RelatedFunctions = new[] { "garravio_project_action_prepare", "garravio_project_query" },
            BestPractices = new[]
            {
                "Do not confuse template content with a copied test-run snapshot."
            }
        });
    }

    /// <summary>
    /// Resolves the unit and returns a state only when the user may update it. Null title and path
    /// become empty strings so the JSON fields are never null.
    /// </summary>
    private static (string Title, string Path, string ContextKind)? PlannedUnitState(
        Project project,
        User user,
        PlannedTestContentStructureService service,
        int id)
    {
        var unit = service.ResolveUnit(project, id);

        return unit is not null && service.CanUpdate(project, user, unit)
            ? (
                unit.Title ?? string.Empty,
                unit.FullVisualPath ?? string.Empty,
                unit.IsTemplateContext ? "template" : "test-run")
            : null;
    }

    /// <summary>
    /// Takes the context kind from the owning planned unit. A case with no `PlannedTestUnit`, or
    /// one whose unit is not a template context, is reported as "test-run".
    /// </summary>
    private static (string Title, string Path, string ContextKind)? PlannedCaseState(
        Project project,
        User user,
        PlannedTestContentStructureService service,
        int id)
    {
        var plannedCase = service.ResolveCase(project, id);

        return plannedCase is not null && service.CanUpdate(project, user, plannedCase)
            ? (
                plannedCase.Title ?? string.Empty,
                plannedCase.FullVisualPath ?? string.Empty,
                plannedCase.PlannedTestUnit?.IsTemplateContext == true ? "template" : "test-run")
            : null;
    }

    /// <summary>
    /// Instance method, unlike the other builders here. It accepts the owner kind "project" or any
    /// owner kind listed in `PlanningAttachmentOwnerKinds.All`, and it enforces that project owners
    /// are used only with the project-level attachment capabilities.
    /// </summary>
    private JObject CreatePlanningAttachmentActionContext(
        Project project,
        User user,
        JObject arguments,
        string capabilityId)
    {
        var ownerKind = arguments["itemKind"]?.Value<string>();
        // The conditional applies to the whole `||` expression. The result is `ownerKind` itself
        // when it is "project" or is listed in `PlanningAttachmentOwnerKinds.All` under
        // case-sensitive ordinal comparison, and null otherwise.
        var ownerUsesProjectId = ownerKind == "project"
            || PlanningAttachmentOwnerKinds.All.Contains(ownerKind, StringComparer.Ordinal) ? ownerKind : null;

        if (ownerUsesProjectId is null || arguments["itemId"]?.Type != JTokenType.Integer)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        // The three capabilities whose identifier belongs to the project itself rather than to a
        // planning owner.
        var identifierIsProjectBased = capabilityId is "project.attachment.upload"
            or "project.attachment.update" or "project.attachment.delete";

        // Owner kind and capability must agree. "project" with
        // "project.planning.attachment.upload" gives `true != false` and throws, and
        // "test-plan"-style owners with "project.attachment.upload" throw the same way.
        if ((ownerKind == "project") != identifierIsProjectBased)
        {
            throw new AiActionException(AiActionErrorCode.ActionNotAllowed);
        }

        var context = new PlanningAttachmentService().CreateContext(
            project,
            user,
            ownerKind,
            arguments["itemId"]!.Value<int>());

        if (context is null)
        {
            throw new AiActionException(AiActionErrorCode.NotFound);
        }

        var result = JObject.FromObject(context);

        return WithAgentHelp(result, new McpAgentHelp
        {
            Description = "Current permission-checked attachment metadata for one test folder, test plan, test run, or planned test case. File content and server paths are never returned.",
            RecommendedNextSteps = capabilityId == "project.planning.attachment.upload"
                || capabilityId == "project.attachment.upload"
                ? new[] { "Stage a file with this ownerKind and ownerId, then prepare upload using the opaque reference." }
                : new[] { "Use only an attachmentId returned by this context." },
            RelatedFunctions = new[] { "garravio_project_attachment_stage", "garravio_project_action_prepare" },
            BestPractices = new[]
            {
                "Re-read context after a stale-preview response.",
                "Never send local file paths or copy attachment remarks into logs."
            }
        });
    }
}
