/*
 * Handles project-scoped MCP tools: exporting and importing a portable project archive, reading a
 * planned variant's prerequisites, and the two-step prepare/commit flow for project actions, plus
 * building the read-only context JSON that attribute and change-intelligence actions are prepared
 * against. Every entry point works from context.ProjectAccess and reports denials and bad input
 * only as AiActionException codes. Prepare returns a previewToken that a later commit must send
 * back with the same capabilityId. Most responses are wrapped by WithAgentHelp with guidance text
 * for the calling agent.
 */
namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.Projects.PortableArchive;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class McpToolService
{
    /// <summary>
    /// Export (import false) captures the given runId into a package and returns it as base64 with
    /// an uppercase hex SHA-256. Import needs an explicit boolean confirmation and restores the
    /// decoded package into the current project. Both paths share the permission gate and map
    /// failures to AiActionErrorCode values.
    /// </summary>
    private JObject ProjectArchive(McpAccessContext context, JObject arguments, bool import)
    {
        // Import takes its project access from PersonalWriteActor instead of the plain project
        // access used for export.
        var access = import ? PersonalWriteActor(context) : context.ProjectAccess;
        var http = _httpContextAccessor.HttpContext ?? throw new InvalidOperationException("Request scope required.");
        // Denied when the key is the global admin key, the demo budget is enabled, the caller is a
        // shared demo visitor, or the archive service refuses this project and user; the visitor
        // check blocks synchronously on its async result.
        if (access.AuthenticatedViaGlobalAdminKey
            || http.RequestServices.GetRequiredService<DemoAiBudgetOptions>().Enabled
            || PublicDemoAccessMiddleware.IsSharedVisitorAsync(http).GetAwaiter().GetResult()
            || !PortableArchiveService.CanUse(access.Project, access.User))
            throw new AiActionException(AiActionErrorCode.NotPermitted);
        try
        {
            if (!import)
            {
                var data = PortableArchiveService.Capture(
                    access.Project, access.User,
                    arguments.Value<int>("runId"), http.RequestAborted);
                var bytes = PortableArchivePackage.Write(data);
                // Size is checked on the serialized package bytes, so the limit is 524,288 bytes
                // (512 KiB) of archive, not of captured data.
                if (bytes.Length > 524_288)
                    throw new PortableArchiveException("TooLarge");
                return new JObject
                {
                    ["contentBase64"] = Convert.ToBase64String(bytes),
                    ["sha256"] = Convert.ToHexString(SHA256.HashData(bytes))
                };
            }

            // confirmed must be a JSON boolean true; a string such as "true" is rejected. 699,052
            // is the base64 length of the size limit: 524,288 / 3 rounds up to 174,763 groups of 4
            // characters.
            if (arguments["confirmed"]?.Type != JTokenType.Boolean
                || !arguments.Value<bool>("confirmed")
                || arguments.Value<string>("contentBase64") is not { Length: > 0 and <= 699_052 } encoded)
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            // Malformed base64 throws FormatException, which the catch below turns into
            // InvalidArguments.
            var archiveBytes = Convert.FromBase64String(encoded);
            // Needed despite the length cap: 699,052 characters can decode to 174,763 × 3 =
            // 524,289 bytes, one over the limit.
            if (archiveBytes.Length > 524_288)
                throw new PortableArchiveException("TooLarge");
            return JObject.FromObject(PortableArchiveService.Restore(
                access.Project, access.User, PortableArchivePackage.Read(archiveBytes), http.RequestAborted));
        }
        catch (FormatException ex) { throw new AiActionException(AiActionErrorCode.InvalidArguments, ex); }
        catch (PortableArchiveException ex)
        {
            // Forbidden maps to NotPermitted, TargetNotEmpty and DatabaseBusy to Conflict, and
            // every other code, including TooLarge thrown above, to InvalidArguments.
            var error = ex.Code switch
            {
                "Forbidden" => AiActionErrorCode.NotPermitted,
                "TargetNotEmpty" or "DatabaseBusy" => AiActionErrorCode.Conflict,
                _ => AiActionErrorCode.InvalidArguments
            };
            throw new AiActionException(error, ex);
        }
    }

    /// <summary>
    /// Evaluates prerequisite blockers for one planned test-case variant and reports only those the
    /// user may view.
    /// </summary>
    private static JObject ReadPrerequisites(McpAccessContext context, JObject arguments)
    {
        var access = context.ProjectAccess;
        var variant = access.Project.TestRunManager.GetPlannedTestCaseVariantByID(arguments["plannedVariantId"]!.Value<int>());
        var plannedTestCase = variant?.PlannedTestCase;
        var controller = new PlannedTestCaseTreeController(access.Project, access.User);

        // A missing variant, an inactive user and a variant the user cannot view all give the same
        // TargetInaccessible, so the response does not reveal whether the ID exists.
        if (plannedTestCase == null || !access.User.IsActive || !controller.CanViewPlannedTestCase(plannedTestCase))
            throw new AiActionException(AiActionErrorCode.TargetInaccessible);

        var assessment = TestPrerequisiteEvaluator.Evaluate(variant!);
        var blockers = new JArray();
        var hiddenPrerequisites = false;

        // Blockers that no longer resolve or are not viewable are dropped from the list and only
        // signalled through hasHiddenPrerequisites, so their titles never leak.
        foreach (var blocker in assessment.Blockers)
        {
            var blockingPlannedTestCase = access.Project.TestRunManager.GetPlannedTestCaseByID(blocker.PlannedTestCaseID);
            if (blockingPlannedTestCase == null || !controller.CanViewPlannedTestCase(blockingPlannedTestCase))
            {
                hiddenPrerequisites = true;
                continue;
            }

            blockers.Add(new JObject
            {
                ["plannedTestCaseId"] = blockingPlannedTestCase.ID,
                ["title"] = blockingPlannedTestCase.TitleIntelligent,
                ["rule"] = (int)blocker.Rule
            });
        }

        return new JObject
        {
            ["plannedVariantId"] = variant!.ID,
            ["testRunId"] = plannedTestCase.TestRunID,
            ["isBlocked"] = assessment.IsBlocked,
            ["needsRecheck"] = assessment.NeedsRecheck,
            ["blockers"] = blockers,
            ["hasHiddenPrerequisites"] = hiddenPrerequisites
        };
    }

    /// <summary>
    /// First half of the action flow: validates the request envelope and asks the action service
    /// for a preview without changing project data.
    /// </summary>
    private JObject ProjectActionPrepare(McpAccessContext context, JObject arguments)
    {
        // Only these top-level properties are accepted; any other name, compared case-sensitively,
        // rejects the request.
        EnsureProjectActionProperties(arguments,
            "capabilityId", "idempotencyKey", "arguments", "projectUniqueId", "projectPath");

        var access = context.ProjectAccess;
        var capabilityId = arguments["capabilityId"]?.Value<string>();
        EnsureFindingConversionDemoPolicy(capabilityId);

        // For the regression-suite run-create capability PersonalWriteActor is called only for its
        // effect or exception; its return value is discarded.
        if (capabilityId == "project.regression-suite.run-create") PersonalWriteActor(context);

        // The service's handle supplies the preview, its token and expiry, and whether the same
        // idempotency key replayed an earlier preview.
        var handle = _aiActionService.Prepare(
            access.Project,
            access.User,
            CreateAuthorization(context),
            capabilityId!,
            arguments["idempotencyKey"]?.Value<string>(),
            arguments["arguments"] as JObject);

        return WithAgentHelp(
            new JObject
            {
                ["capabilityId"] = handle.CapabilityId,
                ["previewToken"] = handle.Token,
                ["expiresAtUtc"] = handle.ExpiresAtUtc,
                ["preview"] = handle.Preview,
                ["idempotentReplay"] = handle.IsReplay
            },
            new McpAgentHelp
            {
                Description = "Permission-checked project action preview. No project object has been changed yet.",
                RecommendedNextSteps = ["Present preview.summary and the structured impact before asking for explicit confirmation."],
                RelatedFunctions = ["garravio_project_action_commit"],
                BestPractices = ["Commit only this previewToken and capabilityId after confirmation."]
            });
    }

    /// <summary>
    /// Second half of the action flow: sends the previewToken from ProjectActionPrepare back with
    /// its capabilityId and returns the stored or new result.
    /// </summary>
    private JObject ProjectActionCommit(McpAccessContext context, JObject arguments)
    {
        // capabilityId is read and policy-checked before the property whitelist runs, the reverse
        // of the order in ProjectActionPrepare.
        var capabilityId = arguments.Value<string>("capabilityId");
        EnsureFindingConversionDemoPolicy(capabilityId);
        if (capabilityId == "project.regression-suite.run-create") PersonalWriteActor(context);
        EnsureProjectActionProperties(arguments, "capabilityId", "previewToken", "projectUniqueId", "projectPath");
        var access = context.ProjectAccess;

        var handle = _aiActionService.Commit(
            access.Project,
            access.User,
            CreateAuthorization(context),
            arguments["capabilityId"]?.Value<string>(),
            arguments["previewToken"]?.Value<string>());

        return WithAgentHelp(
            new JObject
            {
                ["capabilityId"] = handle.CapabilityId,
                ["result"] = handle.Result,
                ["idempotentReplay"] = handle.IsReplay
            },
            new McpAgentHelp
            {
                Description = "Committed project action result.",
                RecommendedNextSteps = ["Use result.itemId to read or open the created project object."],
                RelatedFunctions = ["garravio_project_query", "garravio_project_test_library_export"],
                BestPractices = ["A replay of the same committed preview returns the stored result without executing twice."]
            });
    }

    /// <summary>
    /// Binds the action to this project, user, API key and the MCP surface, together with the
    /// caller's write switch, allowed write capabilities and admin flag; the last flag is always
    /// false here.
    /// </summary>
    private static AiActionAuthorizationContext CreateAuthorization(McpAccessContext context)
    {
        var access = context.ProjectAccess;
        var actor = new AiActionActorBinding(
            access.Project.UniqueIDAsString,
            access.User.ID,
            access.KeyId,
            AiCapabilitySurface.Mcp);

        return new AiActionAuthorizationContext(
            actor,
            context.AreProjectWritesEnabled,
            access.AllowedWriteCapabilities,
            context.IsAdmin,
            false);
    }

    /// <summary>
    /// Rejects any property not in the list; it does not require the listed ones, so an empty
    /// object passes.
    /// </summary>
    private static void EnsureProjectActionProperties(JObject arguments, params string[] allowedProperties)
    {
        var allowed = allowedProperties.ToHashSet(StringComparer.Ordinal);

        if (arguments.Properties().Any(property =>
            !allowed.Contains(property.Name)))
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
    }

    /// <summary>
    /// Builds the current attribute state for one library, requirement or planned-variant item,
    /// after checking that the item kind fits the capability and that the user may use that
    /// attribute type on it.
    /// </summary>
    private static JObject CreateAttributeActionContext(
        Project project,
        User user,
        JObject arguments,
        string capabilityId)
    {
        // Types are strict: itemId must be a JSON integer, so "5" or 5.0 is rejected.
        if (arguments["itemKind"]?.Type != JTokenType.String ||
            arguments["itemId"]?.Type != JTokenType.Integer)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }

        var service = new TestLibraryAttributeService();
        var target = service.ResolveTarget(
            project,
            arguments["itemKind"]!.Value<string>()!,
            arguments["itemId"]!.Value<int>());

        // A null target short-circuits to false. Planned-case-variant items fit only the
        // planned-variant capability, requirement kinds only the two requirement capabilities, and
        // test-library promoted updates exclude both; an unknown capability is never allowed.
        var allowed = target is not null && capabilityId switch
        {
            "project.test-library.promoted-attributes.update" =>
                target.Kind != "planned-case-variant" &&
                !TestLibraryAttributeKinds.IsRequirement(target.Kind) &&
                service.CanUsePromotedAttributes(project, user, target),
            "project.planned-test-case-variant.promoted-attributes.update" =>
                target.Kind == "planned-case-variant" &&
                service.CanUsePromotedAttributes(project, user, target),
            "project.test-library.object-attributes.apply" =>
                !TestLibraryAttributeKinds.IsRequirement(target.Kind) &&
                service.CanUseObjectAttributes(project, user, target),
            "project.requirements.promoted-attributes.update" =>
                TestLibraryAttributeKinds.IsRequirement(target.Kind) &&
                service.CanUsePromotedAttributes(project, user, target),
            "project.requirements.object-attributes.apply" =>
                TestLibraryAttributeKinds.IsRequirement(target.Kind) &&
                service.CanUseObjectAttributes(project, user, target),
            _ => false
        };

        if (!allowed)
            throw new AiActionException(AiActionErrorCode.TargetInaccessible);

        // target is non-null here because allowed is false whenever ResolveTarget returned null.
        var context = JObject.FromObject(service.CreateContext(project, user, target!));
        return WithAgentHelp(context, new McpAgentHelp
        {
            Description = capabilityId == "project.planned-test-case-variant.promoted-attributes.update"
                ? "Current permission-checked planned test-case variant attribute state for one prepared-action workflow."
                : "Current permission-checked library or requirement attribute state for one prepared-action workflow.",
            RecommendedNextSteps = ["Use only listed field and attribute IDs, then call garravio_project_action_prepare."],
            RelatedFunctions = ["garravio_project_action_prepare"],
            BestPractices =
            [
                "Preserve inherited attributes unless the requested change intentionally creates a direct override.",
                "Metadata contains field/style identity and the selected attribute owner and source kind, never values or copy history. Use returned IDs for writes; metadata grants no permission."
            ]
        });
    }

    /// <summary>
    /// Builds the editor context for creating or updating a change manifest or path mapping; only
    /// users who may manage change intelligence get it.
    /// </summary>
    private static JObject CreateChangeIntelligenceActionContext(
        Project project, User user, JObject arguments, string capabilityId)
    {
        if (!ProjectChangeIntelligenceController.CanManage(project, user))
            throw new AiActionException(AiActionErrorCode.NotPermitted);
        // manifest.create sets both flags, manifest.update only isManifest, mapping.create only
        // isMapping, and any other capability neither, which is treated as a mapping update.
        var isManifest = capabilityId is "project.change-manifest.create" or "project.change-manifest.update";
        var isMapping = capabilityId is "project.change-manifest.create" or "project.change-mapping.create";
        var editorId = ReadChangeEntityId(arguments);
        // Creates must not carry entityId, and updates need a non-empty one.
        if (isMapping && editorId.HasValue || !isMapping && (editorId is null || editorId == Guid.Empty))
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        var service = new ProjectChangeIntelligenceEditorService(null);
        // The slot not being edited gets null; create passes Guid.Empty and update passes the
        // entity ID. For example, change-mapping.create gives (null, Guid.Empty).
        var model = service.CreateModel(
            project, user, true,
            isManifest
                ? isMapping ? Guid.Empty : editorId
                : null,
            isManifest
                ? null
                : isMapping ? Guid.Empty : editorId);
        // An invalid stored document is a Conflict and is checked before a missing editor, which
        // is TargetInaccessible.
        if (!model.StoredDocumentIsValid) throw new AiActionException(AiActionErrorCode.Conflict);
        if (model.RequestedEditorNotFound) throw new AiActionException(AiActionErrorCode.TargetInaccessible);
        var context = isManifest ? ManifestContext(model) : MappingContext(model);
        return WithAgentHelp(context, new McpAgentHelp
        {
            Description = isManifest
                ? "Current permission-checked change-set values and allowed statuses."
                : "Current permission-checked path-mapping values and selectable visible project links.",
            RecommendedNextSteps = isManifest
                ? ["Use UTC for changedUtc and project-relative paths without wildcards in changedPaths."]
                : ["Use only IDs from these option lists; at least one requirement or test case must remain linked."],
            RelatedFunctions = ["garravio_project_action_prepare", "garravio_project_query"],
            BestPractices = ["Re-read context after a stale-preview response; hidden existing mapping links are preserved by the server."]
        });
    }

    /// <summary>
    /// Returns null when entityId is absent; when present it must be a string that parses as a
    /// Guid, so a JSON null or a number is rejected.
    /// </summary>
    private static Guid? ReadChangeEntityId(JObject arguments)
    {
        if (arguments.Property("entityId") is null) return null;
        if (arguments["entityId"]?.Type != JTokenType.String ||
            !Guid.TryParse(arguments.Value<string>("entityId"), out var id))
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        return id;
    }

    /// <summary>
    /// Returns the manifest's current values, the model revision and the status names the caller
    /// may choose from.
    /// </summary>
    private static JObject ManifestContext(ProjectChangeIntelligenceIndexViewModel model)
    {
        var item = model.ManifestEditor ?? throw new AiActionException(AiActionErrorCode.TargetInaccessible);
        return new JObject
        {
            ["revision"] = model.Revision,
            ["entityKind"] = "change-manifest",
            ["item"] = new JObject
            {
                ["id"] = item.Id,
                ["title"] = item.Title,
                ["sourceSystem"] = item.SourceSystem,
                ["externalId"] = item.ExternalId,
                ["buildReference"] = item.BuildReference,
                ["branch"] = item.Branch,
                ["commitSha"] = item.CommitSha,
                ["changedUtc"] = item.ChangedUtc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture),
                ["status"] = item.Status.ToString(),
                ["changedPaths"] = new JArray(item.ChangedPathsText.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            },
            ["allowedStatuses"] = new JArray(Enum.GetNames<ProjectChangeManifestStatus>())
        };
    }

    /// <summary>
    /// Returns the mapping's current values and revision with the requirement and test-case
    /// options, each marked as selected or not.
    /// </summary>
    private static JObject MappingContext(ProjectChangeIntelligenceIndexViewModel model)
    {
        var item = model.MappingEditor ?? throw new AiActionException(AiActionErrorCode.TargetInaccessible);
        return new JObject
        {
            ["revision"] = model.Revision,
            ["entityKind"] = "change-mapping",
            ["item"] = new JObject
            {
                ["id"] = item.Id,
                ["title"] = item.Title,
                ["pathPattern"] = item.PathPattern,
                ["component"] = item.Component
            },
            ["requirements"] = ChangeOptions(item.Requirements),
            ["testCases"] = ChangeOptions(item.TestCases)
        };
    }

    /// <summary>
    /// Projects each option to id, title and whether it is currently linked.
    /// </summary>
    private static JArray ChangeOptions(IEnumerable<ProjectChangeObjectOptionViewModel> items)
        => new(items.Select(item => new JObject
        {
            ["id"] = item.Id,
            ["title"] = item.Title,
            ["selected"] = item.IsSelected
        }));
}
