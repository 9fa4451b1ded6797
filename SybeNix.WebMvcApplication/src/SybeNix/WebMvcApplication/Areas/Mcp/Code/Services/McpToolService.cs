/*
 * Serves several MCP tool calls for a project: reading release acceptance invitations, submitting,
 * cancelling and polling automation drafts, reading, previewing, mapping and committing automation
 * imports, and listing the AI capability contract together with the MCP tools that implement each
 * capability. Each handler takes the caller's McpAccessContext and the tool's JSON arguments and
 * returns a JObject. Failures from the underlying services are turned into AiActionException codes
 * or into a "Rejected" result. The automation handlers resolve their services from the current
 * request's RequestServices, so they only work while an HTTP request is in progress.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    public sealed partial class McpToolService
    {
        /// <summary>
        /// Used by CapabilitiesList to get the tools visible to the calling context, which are then
        /// grouped by capability id.
        /// </summary>
        private readonly McpToolCatalog _catalog;
        private readonly McpTestLibraryExportService _testLibraryExportService;
        private readonly McpProjectKnowledgeService _projectKnowledgeService;
        private readonly SybeNix.WebMvcApplication.Code.AI.Actions.AiProjectActionService _aiActionService;
        private readonly SybeNix.WebMvcApplication.Code.AI.Workbenches.IAiWorkbenchRouter _aiWorkbenchRouter;
        private readonly SybeNix.WebMvcApplication.Code.AI.Workbenches.IAiWorkbenchLaunchTicketService _aiWorkbenchLaunchTickets;
        private readonly SybeNix.WebMvcApplication.Code.AI.Workbenches.AiWorkbenchResultReader _aiWorkbenchResults;
        private readonly SybeNix.WebMvcApplication.Code.AI.QualityLenses.IQualityLensStore _aiQualityLensStore;
        private readonly SybeNix.WebMvcApplication.Code.AI.QualityLenses.QualityLensExecutionService _aiQualityLensExecution;
        private readonly SybeNix.WebMvcApplication.Code.AI.QualityLenses.QualityFlightRecorderService _aiFlightRecorder;
        private readonly SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEvaluator _aiAccessEvaluator;
        private readonly SybeNix.WebMvcApplication.Code.AI.Glossary.ProjectGlossaryResolutionService _aiGlossaryResolution;
        private readonly SybeNix.WebMvcApplication.Code.AI.Investigations.AiInvestigationExecutionService _aiInvestigationExecution;
        private readonly SybeNix.WebMvcApplication.Code.AI.QuestionPacks.AiQuestionPackRunner _aiQuestionPackRunner;
        private readonly SybeNix.WebMvcApplication.Code.AI.Actions.AiActionAttachmentStagingService _aiActionAttachmentStaging;
        private readonly SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementWordExportService? _requirementWordExportService;
        private readonly SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementWordExportTicketStore _requirementWordExportTicketStore;
        /// <summary>
        /// Checked in AutomationDraft so that the test AI provider is allowed only when the host
        /// runs in the Development environment.
        /// </summary>
        private readonly IWebHostEnvironment _environment;
        /// <summary>
        /// Supplies the current HttpContext, which gives the request service scope and the
        /// RequestAborted token that is passed to the draft orchestrator.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly SybeNix.WebMvcApplication.Code.Http.IViewRenderService? _viewRenderService;
        private readonly ILogger<McpToolService> _logger;
        private const string QuickCaptureCachePrefix = "LibraryQuickCapture:";
        /// <summary>
        /// 8 * 1024 * 1024 = 8,388,608 bytes.
        /// </summary>
        private const int EvidencePackageApiMaximumBytes = 8 * 1024 * 1024;
        /// <summary>
        /// With preview set, returns the store's preview object serialized as it is; otherwise
        /// wraps the store's list as {"items": [...]}. The snapshotId Guid is parsed before the
        /// try, so a missing or badly formed id throws its own parse exception and is not mapped to
        /// an action error.
        /// </summary>
        private static JObject AcceptanceInvitationRead(McpAccessContext context, JObject arguments, bool preview)
        {
            var project = context.ProjectAccess;
            var snapshotId = Guid.Parse(arguments.Value<string>("snapshotId")!);
            try
            {
                // A new store is created on each call; no store instance is kept between calls.
                var store = new SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseAcceptanceInvitationStore();
                return preview
                    ? JObject.FromObject(store.Preview(project.Project, project.User, snapshotId))
                    : new JObject { ["items"] = JArray.FromObject(store.List(project.Project, project.User, snapshotId)) };
            }
            catch (UnauthorizedAccessException exception)
            {
                // Access refusals from the store become AccessDenied, and the original exception
                // is kept as the inner exception.
                throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(
                    RuntimeWebMain.AI.Actions.AiActionErrorCode.AccessDenied,
                    exception);
            }
            catch (SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseReviewConflictException exception)
            {
                // A review conflict becomes DraftConflict, so the MCP caller can tell a conflict
                // apart from a permission failure.
                throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(
                    RuntimeWebMain.AI.Actions.AiActionErrorCode.DraftConflict,
                    exception);
            }
        }
        /// <summary>
        /// Dispatches on "operation": "submit" starts a draft and returns its receipt. Any other
        /// value needs an executionId. "cancel" cancels the execution and then reads it back, and
        /// every other value only reads it. Each orchestrator call is awaited synchronously through
        /// GetAwaiter().GetResult(), which rethrows the original exception rather than an
        /// AggregateException, so the AiGatewayException catch clauses below can match it.
        /// </summary>
        private JObject AutomationDraft(McpAccessContext context, JObject arguments)
        {
            var projectAccess = this.PersonalWriteActor(context);
            // The null-forgiving operator assumes a live request; unlike AutomationImportCall,
            // there is no explicit error here when HttpContext is null.
            var httpContext = this._httpContextAccessor.HttpContext!;
            var orchestrator = httpContext.RequestServices
                .GetRequiredService<SybeNix.WebMvcApplication.Code.AI.AutomationDraft.AutomationDraftOrchestrator>();
            // Tags the request as an MCP call for this project and user. The user id is formatted
            // with the invariant culture so the reference does not depend on the server's culture.
            var aiContext = new RuntimeWebMain.AI.AiRequestContext
            {
                CallerKind = SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiCallerKind.Mcp,
                ProjectReference = projectAccess.Project.UniqueIDAsString,
                UserReference = projectAccess.User.ID.ToString(CultureInfo.InvariantCulture),
                AllowTestProvider = this._environment.IsDevelopment(),
            };
            // testCaseId is read for every operation and passed to submit, cancel and get alike.
            var testInstance = arguments.Value<int>("testCaseId");
            try
            {
                // Enum.Parse is case-sensitive and throws on a name that is not defined, and
                // Guid.Parse throws on a missing clientRequestId, so malformed submit arguments
                // fail before the orchestrator is called.
                if (arguments.Value<string>("operation") == "submit")
                {
                    var receipt = orchestrator.SubmitAsync(
                        testInstance,
                        arguments.Value<int>("variantId"),
                        Enum.Parse<RuntimeWebMain.AI.AutomationDraft.AutomationDraftFramework>(
                            arguments.Value<string>("framework")!),
                        arguments.Value<string>("hints"),
                        Guid.Parse(arguments.Value<string>("clientRequestId")!),
                        projectAccess.Project,
                        projectAccess.User,
                        aiContext,
                        httpContext.RequestAborted).GetAwaiter().GetResult();
                    // A fresh submission has no file, no gaps and no error code yet, so only the
                    // execution id and the declared status name are returned.
                    return JObject.FromObject(new AutomationDraftOperationResult(
                        receipt.ExecutionId,
                        receipt.Status.DeclaredName(),
                        null,
                        [],
                        null));
                }
                // Every operation other than submit needs an executionId.
                var executionId = Guid.Parse(arguments.Value<string>("executionId")!);
                // Cancel does not return early; control falls through to GetAsync, so the response
                // shows the state after the cancellation.
                if (arguments.Value<string>("operation") == "cancel")
                {
                    orchestrator.CancelAsync(
                        executionId,
                        testInstance,
                        projectAccess.Project,
                        projectAccess.User,
                        aiContext,
                        httpContext.RequestAborted).GetAwaiter().GetResult();
                }
                var snapshot = orchestrator.GetAsync(
                    executionId,
                    testInstance,
                    projectAccess.Project,
                    projectAccess.User,
                    aiContext,
                    httpContext.RequestAborted).GetAwaiter().GetResult();
                // Gaps are turned into strings, and the error code stays null when the snapshot
                // has none.
                return JObject.FromObject(new AutomationDraftOperationResult(
                    snapshot.ExecutionId,
                    snapshot.Status.DeclaredName(),
                    snapshot.File,
                    snapshot.Gaps.Select(gap => gap.ToString()).ToArray(),
                    snapshot.ErrorCode?.ToString()));
            }
            catch (SybeNix.WebMvcApplication.Code.AI.Execution.AiGatewayException exception)
                when (exception.Error.Code == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiErrorCode.FeatureDenied ||
                      exception.Error.Code == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiErrorCode.InsufficientProjectPermission)
            {
                // Only feature and permission denials reach this clause, because of the filter
                // above. They are rethrown as action errors: FeatureDenied keeps its meaning, and
                // InsufficientProjectPermission becomes AccessDenied.
                throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(
                    exception.Error.Code == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiErrorCode.FeatureDenied
                        ? RuntimeWebMain.AI.Actions.AiActionErrorCode.FeatureDenied
                        : RuntimeWebMain.AI.Actions.AiActionErrorCode.AccessDenied,
                    exception);
            }
            catch (SybeNix.WebMvcApplication.Code.AI.Execution.AiGatewayException exception)
            {
                // All other gateway errors are logged and returned as a normal "Rejected" result
                // with a null execution id and the gateway error code as a string, instead of
                // being thrown.
                RuntimeWebMain.AI.AiHandledExceptionLogger.Log(
                    this._logger,
                    exception,
                    $"Automation-draft request rejected ({exception.Error.Code}).");
                return JObject.FromObject(new AutomationDraftOperationResult(
                    null,
                    "Rejected",
                    null,
                    [],
                    exception.Error.Code.ToString()));
            }
        }

        /// <summary>
        /// "read", "inbox" and "preview" run without the write gate. Every later branch first needs
        /// project writes to be enabled. "project_mapping" also needs its own capability, and any
        /// other operation string falls through to commit, which needs the commit capability.
        /// </summary>
        private JObject AutomationImportCall(McpAccessContext context, JObject arguments, string operation)
        {
            var projectAccess = context.ProjectAccess;
            // Without a current request there is no service scope, so this throws
            // InvalidOperationException instead of failing later on a null service.
            var service = this._httpContextAccessor.HttpContext?.RequestServices
                .GetRequiredService<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports.AutomationImportWebService>()
                ?? throw new InvalidOperationException("Automation import requires a request service scope.");
            // The actor is "mcp:" followed by the access key id, for example key "k1" gives
            // "mcp:k1". It is passed to preview, mapping and commit, but not to read or inbox.
            var actor = "mcp:" + projectAccess.KeyId;
            if (operation == "read")
            {
                return JObject.FromObject(service.Read(projectAccess.Project, projectAccess.User, arguments.Value<int>("testRunId")));
            }
            if (operation == "inbox")
            {
                // page defaults to 1 when it is missing or null.
                return JObject.FromObject(service.ReadInbox(
                    projectAccess.Project,
                    projectAccess.User,
                    arguments.Value<int?>("page") ?? 1));
            }
            if (operation == "preview")
            {
                // importId, testRunId, xml and mappings are required; a missing "mappings" key
                // fails on the null-forgiving access. source and buildId default to an empty
                // string.
                var request = new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports.AutomationImportRequest(
                    Guid.Parse(arguments.Value<string>("importId")!),
                    arguments.Value<int>("testRunId"),
                    arguments.Value<string>("xml")!,
                    arguments.Value<string>("source") ?? "",
                    arguments.Value<string>("buildId") ?? "",
                    arguments["mappings"]!.ToObject<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports.AutomationImportMapping[]>()!)
                {
                    // Only an explicit true turns project mappings on; a missing value, null or
                    // false leaves them off.
                    UseProjectMappings = arguments.Value<bool?>("useProjectMappings") == true,
                };
                return JObject.FromObject(service.Preview(
                    projectAccess.Project,
                    projectAccess.User,
                    request,
                    actor));
            }
            // This gate comes after preview, so previews are allowed even when project writes are
            // not enabled, while mapping updates and commits are blocked with
            // MutationRequiresTwoStep.
            if (!context.AreProjectWritesEnabled)
            {
                throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.MutationRequiresTwoStep);
            }
            if (operation == "project_mapping")
            {
                if (!context.CanWriteCapability("project.automation-import.project-mapping"))
                {
                    throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.InsufficientPermission);
                }
                // remove counts as true only when it is explicitly true; externalCaseId may be
                // null.
                return JObject.FromObject(service.UpdateProjectMapping(
                    projectAccess.Project,
                    projectAccess.User,
                    arguments.Value<string>("previewToken")!,
                    arguments.Value<string>("externalCaseId"),
                    arguments.Value<bool?>("remove") == true,
                    actor));
            }
            // Every operation that is not matched above, including misspelled ones, is handled as
            // a commit and checked against the commit capability.
            if (!context.CanWriteCapability("project.automation-import.commit"))
            {
                throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.InsufficientPermission);
            }
            return JObject.FromObject(service.Commit(
                projectAccess.Project,
                projectAccess.User,
                arguments.Value<string>("previewToken")!,
                actor));
        }

        /// <summary>
        /// Builds a case-insensitive map from capability id to the sorted, distinct names of the
        /// visible tools that claim it. For example, if tools "b" and "a" both list "x.read", the
        /// map holds "x.read" -&gt; ["a", "b"]. Each visible capability definition is then
        /// summarised with its tool names, or with an empty array when no visible tool claims it.
        /// </summary>
        private JObject CapabilitiesList(McpAccessContext context, JObject arguments)
        {
            // Yields null both when the key is absent and when its value is JSON null, so both
            // cases default to false.
            var includePlanned = (arguments["includePlanned"]?.Value<bool?>()) ?? false;
            var definitions = GetVisibleCapabilityDefinitions(context, includePlanned);
            // Case-insensitive grouping and lookup treat "Project.Read" and "project.read" as one
            // capability. Distinct drops a tool that names the same id more than once.
            var toolsByCapability = _catalog.GetTools(context)
                .SelectMany(tool => GetToolCapabilityIds(tool)
                    .Select(capabilityId => new { CapabilityId = capabilityId, ToolName = tool.Name }))
                .GroupBy(item => item.CapabilityId, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    group => group.Key,
                    group => group.Select(item => item.ToolName).Distinct().OrderBy(name => name).ToArray(),
                    StringComparer.OrdinalIgnoreCase);
            // contractVersion is fixed at 1, and parityExceptions lists capabilities that are
            // deliberately absent from a surface.
            return WithAgentHelp(new JObject
            {
                ["contractVersion"] = 1,
                ["capabilities"] = new JArray(definitions.Select(definition =>
                    ToCapabilitySummary(
                        definition,
                        toolsByCapability.TryGetValue(definition.Id, out var toolNames)
                            ? toolNames
                            : Array.Empty<string>()))),
                ["parityExceptions"] = CapabilityParityExceptions(),
            }, new McpAgentHelp
            {
                Description = "Shared capability contract for project chat, AI workbenches, and MCP.",
                RecommendedNextSteps = ["Use callableMcpTools and garravio_tools_list for capabilities that are available on MCP."],
                RelatedFunctions = ["garravio_tools_list", "garravio_mcp_search"],
                BestPractices = ["Do not infer write access from a planned capability or from API-key authentication alone."],
            });
        }

        /// <summary>
        /// Yields the single CapabilityId first and then each entry of CapabilityIds, skipping
        /// blank or whitespace-only ids. Duplicates are not removed here; the caller's Distinct
        /// removes them.
        /// </summary>
        private static IEnumerable<string> GetToolCapabilityIds(
            SybeNix.WebMvcApplication.Areas.Mcp.Code.Models.McpToolDefinition tool)
        {
            if (!string.IsNullOrWhiteSpace(tool.CapabilityId))
            {
                yield return tool.CapabilityId;
            }
            foreach (var capabilityId in tool.CapabilityIds)
            {
                if (!string.IsNullOrWhiteSpace(capabilityId))
                {
                    yield return capabilityId;
                }
            }
        }

        /// <summary>
        /// Enum values are written as their names, and surface flags are written as arrays of
        /// names, so target and available surfaces can be compared directly.
        /// </summary>
        private static JObject ToCapabilitySummary(
            RuntimeWebMain.AI.Capabilities.AiCapabilityDefinition definition,
            string[] toolNames) => new()
        {
            ["id"] = definition.Id,
            ["version"] = definition.Version,
            ["domain"] = definition.Domain,
            ["operation"] = definition.Operation,
            ["entityType"] = definition.EntityType,
            ["accessMode"] = definition.AccessMode.ToString(),
            ["riskClass"] = definition.RiskClass.ToString(),
            ["implementationStatus"] = definition.Status.ToString(),
            ["targetSurfaces"] = new JArray(GetSurfaceNames(definition.Surfaces)),
            ["availableSurfaces"] = new JArray(GetSurfaceNames(definition.AvailableSurfaces)),
            ["requiresProject"] = definition.RequiresProject,
            ["requiresAdministrator"] = definition.RequiresAdministrator,
            ["callableMcpTools"] = new JArray(toolNames),
        };

        /// <summary>
        /// A new array is built on each call. Its single entry records that
        /// project.ai-feedback.submit is available on webChat only and is excluded from mcp, with a
        /// reason code.
        /// </summary>
        private static JArray CapabilityParityExceptions() => new()
        {
            new JObject
            {
                ["id"] = "project.ai-feedback.submit",
                ["availableSurfaces"] = new JArray("webChat"),
                ["excludedSurface"] = "mcp",
                ["reasonCode"] = "interactive-authenticated-review-only",
            },
        };

        /// <summary>
        /// Emits names in a fixed order: webChat, mcp, then aiWorkbench for the Workbench flag. For
        /// example, WebChat | Workbench gives ["webChat", "aiWorkbench"]. Flags other than these
        /// three produce no name.
        /// </summary>
        private static IEnumerable<string> GetSurfaceNames(
            RuntimeWebMain.AI.Capabilities.AiCapabilitySurface surfaces)
        {
            if (surfaces.HasFlag(RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.WebChat))
            {
                yield return "webChat";
            }
            if (surfaces.HasFlag(RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.Mcp))
            {
                yield return "mcp";
            }
            if (surfaces.HasFlag(RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.Workbench))
            {
                yield return "aiWorkbench";
            }
        }
    }
}
