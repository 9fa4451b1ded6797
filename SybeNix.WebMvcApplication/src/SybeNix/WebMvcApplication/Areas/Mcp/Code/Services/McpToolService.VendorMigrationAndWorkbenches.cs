/*
 * Serves MCP tool calls for moving test cases from an uploaded workbook or a configured Gherkin
 * repository into a project, and for finding, preparing and reading results of AI workbenches. The
 * import path checks the demo, capability and confirmation gates, builds a migration package with
 * one of several readers, and may add latest run results and field decisions. It then previews,
 * applies or queues that package and turns migration failures into AI action error codes. The
 * workbench handlers check arguments with shared helpers and call the injected router, ticket
 * protector and result store synchronously. Each handler wraps its JSON response with agent help
 * text.
 */
using System.Globalization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.Workbenches;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.AI.Workbenches;
using SybeNix.WebMvcApplication.Code.Services.VendorImports;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    /// <summary>
    /// Static fields, so one instance of each service is shared by every McpToolService object and
    /// every request.
    /// </summary>
    private static readonly ProjectObjectPermissionService McpObjectPermissions
        = new();
    private static readonly ProjectUserGroupService ProjectUserGroups = new();
    private static readonly ProjectUserAccountService ProjectUsers = new();

    private sealed partial record PendingQuickCapture(
        LibraryQuickCaptureInput Input, string Fingerprint)
    {
        /// <summary>
        /// Unlike the positional members, Receipt can be set after construction, and it still takes
        /// part in the record's generated equality.
        /// </summary>
        public QuickCaptureApiReceipt? Receipt { get; set; }
    }

    /// <summary>
    /// The two flags pick the outcome: neither gives Preview, apply alone gives Apply, background
    /// alone gives PreviewForBackgroundImport, and both give QueueVendorImport. All four build the
    /// package the same way.
    /// </summary>
    private JObject VendorMigrationCall(McpAccessContext context, JObject args,
        bool apply, bool background = false)
    {
        var access = context.ProjectAccess;
        // The request scope is needed for RequestServices and RequestAborted below, so a call made
        // outside a request fails here.
        var httpContext = _httpContextAccessor.HttpContext
            ?? throw new InvalidOperationException("Request scope required.");
        // Shared demo visitors are refused before any argument is read, which blocks previews as
        // well as writes. The async check is blocked on because this handler is synchronous.
        if (httpContext.RequestServices.GetRequiredService<DemoAiBudgetOptions>().Enabled
            && PublicDemoAccessMiddleware.IsSharedVisitorAsync(httpContext).GetAwaiter().GetResult())
        {
            throw new AiActionException(AiActionErrorCode.Forbidden);
        }
        // Only apply needs the write capability. A preview passes with read access, as long as
        // CanImport allows it.
        if (apply && !context.CanWriteCapability(
            "project.vendor-migration.apply"))
        {
            throw new AiActionException(AiActionErrorCode.Forbidden);
        }
        // A missing or false "confirmed" both give null or false, which is not equal to true, so
        // only an explicit true lets a write proceed.
        if (apply && args.Value<bool?>("confirmed") != true)
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        var targetUnitId = args.Value<int>("targetUnitId");
        try
        {
            // Permission to import into the target unit is checked before any base64 payload is
            // decoded or parsed.
            if (!VendorMigrationService.CanImport(access.Project, access.User, targetUnitId))
                throw new AiActionException(AiActionErrorCode.Forbidden);
            var sourceKey = args.Value<string>("sourceKey");
            var provider = args.Value<string>("provider");
            var fileName = args.Value<string>("fileName");
            var repositoryPath = args.Value<string>("repositoryPath");
            // A repository source excludes an uploaded workbook. For example, repositoryPath with
            // provider "neutral", or with a fileName, is rejected as ValidationFailed.
            if (repositoryPath is not null && (provider != "gherkin"
                || args.ContainsKey("workbookBase64") || fileName is not null))
            {
                throw new AiActionException(AiActionErrorCode.ValidationFailed);
            }
            // Repository imports carry no workbook bytes, so an empty array stands in. Bad base64
            // raises a FormatException, which the last catch turns into ValidationFailed.
            var workbook = repositoryPath is null
                ? Convert.FromBase64String(args.Value<string>("workbookBase64")!)
                : [];
            // Attachments are optional. They stay null when the key is absent.
            var attachments = args.Value<string>("attachmentsZipBase64") is
                { } attachmentsBase64
                    ? Convert.FromBase64String(attachmentsBase64) : null;
            var mapping = args["mapping"] as JObject;
            // Column mapping keys compare case-sensitively. The whole dictionary is null when
            // "mapping" is missing or is not an object.
            var dictionary = mapping?.Properties()
                .ToDictionary(p => p.Name, p => p.Value.Value<string>()!, StringComparer.Ordinal);
            // Readers are tried in order: repository, uploaded gherkin, background mapped, mapped,
            // plain. Mapped reading is chosen when any of provider, fileName or mapping is given.
            // For example, a mapping alone uses "cases.xlsx" and "neutral" as defaults.
            var package = repositoryPath is not null
                ? ConfiguredGherkinRepository.ReadPackageAsync(
                    httpContext.RequestServices.GetRequiredService<Microsoft.Extensions.Configuration.IConfiguration>(),
                    access.Project.UniqueID, sourceKey!, args.Value<string>("gitCommit"),
                    repositoryPath, httpContext.RequestAborted).GetAwaiter().GetResult()
                : provider == "gherkin"
                    ? VendorMigrationPackageReader.ReadGherkin(
                        workbook, fileName, sourceKey!,
                        args.Value<string>("gitCommit"))
                    : background
                        ? VendorMigrationPackageReader.ReadMappedForBackgroundImport(workbook,
                            fileName ?? "cases.xlsx", provider ?? "neutral", sourceKey!, dictionary!,
                            attachments)
                        : provider is not null || fileName is not null || dictionary is not null
                        ? VendorMigrationPackageReader.ReadMapped(
                            workbook, fileName ?? "cases.xlsx", provider ?? "neutral", sourceKey!, dictionary!,
                            attachments)
                        : VendorMigrationPackageReader.Read(workbook, sourceKey!,
                            attachments);
            var latest = args["latestResults"] as JObject;
            // Latest results need an environment with a test plan on which the user may start a
            // new run. Otherwise the call is Forbidden.
            if (latest is not null)
            {
                var environment = access.Project.TestEnvironmentManager
                    .GetTestEnvironmentByID(latest.Value<int>("environmentId"));
                var plan = environment?.TestPlan;
                if (plan is null || !new TestPlanUserActionsController(access.Project, access.User)
                    .CanStartNewTestRunOnTestPlan(plan))
                    throw new AiActionException(AiActionErrorCode.Forbidden);
                // The lookup key falls back to "Provider_neutral", and invariant culture keeps the
                // provider name and run title independent of the caller's culture.
                var providerName = VendorImportLocalization.Get(
                    $"Provider_{provider ?? "neutral"}", CultureInfo.InvariantCulture);
                // The provider name fills the ImportedRunTitle format. History rows are imported
                // only when importHistory is explicitly true.
                var title = string.Format(CultureInfo.InvariantCulture,
                    VendorImportLocalization.Get("ImportedRunTitle",
                        CultureInfo.InvariantCulture), providerName);
                package = VendorMigrationPackageReader.WithLatestResults(package,
                    Convert.FromBase64String(latest.Value<string>("workbookBase64")!),
                    latest.Value<string>("fileName")!, plan.ID, environment!.ID,
                    providerName, title, background, provider!,
                    latest.Value<bool?>("importHistory") == true);
            }
            var decisions = args["fieldDecisions"] as JArray;
            // Decisions replace the reader's FieldDecisions only when the array has entries. A
            // missing or empty array leaves the package as read, and "with" yields a modified
            // copy.
            if (decisions is { Count: > 0 })
            {
                package = package with
                {
                    FieldDecisions = ReadVendorFieldDecisions(decisions)
                };
            }
            if (background)
            {
                // Queueing returns immediately instead of running the import in this request.
                return apply ? QueueVendorImport(context, args, targetUnitId, package)
                    : JObject.FromObject(VendorMigrationService.PreviewForBackgroundImport(
                        access.Project, access.User, package, targetUnitId));
            }
            // Apply also takes the fingerprint from the earlier preview and a caller-chosen
            // operation id. A malformed operation id throws FormatException, which becomes
            // ValidationFailed. The request abort token lets the write stop if the client
            // disconnects.
            return !apply
                ? JObject.FromObject(VendorMigrationService.Preview(
                    access.Project, access.User, package, targetUnitId))
                : JObject.FromObject(VendorMigrationService.Apply(
                    access.Project, access.User, package, targetUnitId,
                    args.Value<string>("expectedFingerprint")!,
                    Guid.Parse(args.Value<string>("operationId")!),
                    httpContext.RequestAborted));
        }
        catch (VendorMigrationException exception) when (exception.Code != "DatabaseBusy")
        {
            // The filter above lets "DatabaseBusy" propagate unchanged. Other codes are mapped, so
            // "FolderConflict" becomes ConcurrencyConflict and any unlisted code becomes
            // ValidationFailed.
            var code = exception.Code switch
            {
                "Forbidden" => AiActionErrorCode.Forbidden,
                "TargetChanged" or "PreviewChanged" or "FolderConflict" or "Conflict"
                    or "AssetFileConflict" => AiActionErrorCode.ConcurrencyConflict,
                "RequestConflict" => AiActionErrorCode.OperationConflict,
                _ => AiActionErrorCode.ValidationFailed
            };
            // The migration exception is kept as the inner exception.
            throw new AiActionException(code, exception);
        }
        catch (Exception exception) when (exception is FormatException
            or VendorMigrationPackageException)
        {
            // Base64 and Guid parse errors and package read errors are all reported as
            // ValidationFailed.
            throw new AiActionException(AiActionErrorCode.ValidationFailed, exception);
        }
    }

    /// <summary>
    /// Source column names are keys compared case-insensitively. A blank source, or a repeat such
    /// as "Priority" then "priority", is ValidationFailed. Other members pass through unchecked and
    /// may be null.
    /// </summary>
    private static Dictionary<string, VendorMigrationFieldDecision> ReadVendorFieldDecisions(
        JArray items)
    {
        var result = new Dictionary<string, VendorMigrationFieldDecision>(
            StringComparer.OrdinalIgnoreCase);
        foreach (var token in items)
        {
            var source = token.Value<string>("source");
            var decision = new VendorMigrationFieldDecision(
                token.Value<string>("action"), token.Value<int?>("targetFieldId"),
                token.Value<string>("name"), token.Value<string>("fieldType"));
            if (string.IsNullOrWhiteSpace(source) || !result.TryAdd(source, decision))
                throw new AiActionException(AiActionErrorCode.ValidationFailed);
        }
        return result;
    }

    private JObject WorkbenchesDescribe(McpAccessContext context, JObject arguments)
    {
        // A blank or missing capabilityId returns the whole catalog. An unknown id matches
        // case-insensitively against nothing and returns an empty list rather than an error.
        var requestedId = arguments["capabilityId"]?.Value<string>()?.Trim();
        var items = AiWorkbenchCatalog.GetAll()
            .Where(item => string.IsNullOrWhiteSpace(requestedId)
                || string.Equals(item.CapabilityId, requestedId,
                    StringComparison.OrdinalIgnoreCase))
            .ToArray();
        var response = new JObject
        {
            ["contractVersion"] = "ai-workbench-launch/v1",
            ["workbenches"] = new JArray(items.Select(ToDescriptionJson))
        };
        return WithAgentHelp(response, new McpAgentHelp
        {
            Description = "Canonical workbench contracts available to the authenticated project scope.",
            RecommendedNextSteps = ["Call garravio_ai_workbench_prepare with one capabilityId and matching context."],
            RelatedFunctions = ["garravio_ai_workbench_prepare", "garravio_project_query"],
            BestPractices = ["Use acceptedContextEntities exactly as returned and preserve stable entity ids."]
        });
    }

    private JObject WorkbenchPrepare(McpAccessContext context, JObject arguments)
    {
        // capabilityId is required, but context is optional. With no entries the router receives a
        // null envelope.
        var capabilityId = Required(arguments, "capabilityId");
        var envelope = ReadContext(arguments["context"] as JArray);
        var access = context.ProjectAccess;
        var result = _aiWorkbenchRouter.PrepareAsync(new(capabilityId, envelope),
            access.Project, access.User).GetAwaiter().GetResult();
        string? launchUrl = null;
        // A launch URL is built only when the router allows launch. The ticket binds capability,
        // project, user id, context, scope caption and data zone, so the launch page can rebuild
        // that state from it.
        if (result.CanLaunch)
        {
            var ticket = _aiWorkbenchLaunchTickets.Protect(new(result.Capability.CapabilityId,
                access.Project.UniqueIDAsString, access.User.ID.ToString(CultureInfo.InvariantCulture),
                result.Context!, result.ScopeCaption!, result.DataZone));
            // Escaping keeps the ticket as one query-string value whatever characters it contains.
            launchUrl = "/project/ai-chat/workbenches/launch?ticket=" + Uri.EscapeDataString(ticket);
        }
        var response = ToPreparedJson(result);
        // When launch is refused, launchUrl is still written, with a JSON null value, so the
        // response shape stays the same.
        response["launchUrl"] = launchUrl;
        return WithAgentHelp(response, new McpAgentHelp
        {
            Description = "Read-only, short-lived handoff prepared by the same router used by project chat.",
            RecommendedNextSteps = result.CanLaunch
                ? ["Show status, scope, and dataZone to the user before opening launchUrl."]
                : ["Do not retry unchanged input; obtain permitted matching context or ask an administrator about scenario availability."],
            RelatedFunctions = ["garravio_ai_workbenches_describe", "garravio_project_query"],
            BestPractices = ["Opening launchUrl never commits a project mutation."]
        });
    }

    private JObject WorkbenchResultGet(McpAccessContext context, JObject arguments)
    {
        var capabilityId = Required(arguments, "capabilityId");
        // A non-UUID executionId fails with ArgumentException before any lookup.
        if (!Guid.TryParse(Required(arguments, "executionId"), out var executionId))
            throw new ArgumentException("executionId must be a UUID.");
        var access = context.ProjectAccess;
        // The lookup is scoped to the calling project and user.
        var execution = _aiWorkbenchResults.GetAsync(capabilityId, executionId,
            access.Project, access.User).GetAwaiter().GetResult();
        // found and execution are always present, so callers can branch on found alone.
        var response = new JObject
        {
            ["capabilityId"] = capabilityId,
            ["executionId"] = executionId,
            ["found"] = execution is not null
        };
        response["execution"] = execution is null ? null : JObject.FromObject(execution);
        return WithAgentHelp(response, new McpAgentHelp
        {
            Description = "Permission- and ownership-bound result lookup for an existing workbench execution.",
            RecommendedNextSteps = execution is null
                ? ["Treat the execution as unavailable without inferring ownership or existence."]
                : ["Use structured output and citations for analysis; use the web workbench for any commit."],
            RelatedFunctions = ["garravio_ai_workbench_prepare"],
            BestPractices = ["Do not expose provider diagnostics or project output in public logs."]
        });
    }

    /// <summary>
    /// prepareIsReadOnly is a constant, stating that the prepare call changes nothing.
    /// </summary>
    private static JObject ToDescriptionJson(AiWorkbenchCapability item) => new()
    {
        ["capabilityId"] = item.CapabilityId,
        ["inputContractVersion"] = item.InputContractVersion,
        ["title"] = item.Title,
        ["description"] = item.Description,
        ["scenarioId"] = item.ScenarioId,
        ["providerBacked"] = item.IsProviderBacked,
        ["acceptedContextEntities"] = new JArray(item.AcceptedContextEntities),
        ["preferredContextEntity"] = item.PreferredContextEntity,
        ["minimumContextReferences"] = item.MinimumContextReferences,
        ["maximumContextReferences"] = item.MaximumContextReferences,
        ["prepareIsReadOnly"] = true
    };

    /// <summary>
    /// Status is written as the enum member name. The context array is empty when the router
    /// returned no snapshot.
    /// </summary>
    private static JObject ToPreparedJson(AiWorkbenchPrepareResult result) => new()
    {
        ["capabilityId"] = result.Capability.CapabilityId,
        ["inputContractVersion"] = result.Capability.InputContractVersion,
        ["status"] = result.Status.ToString(),
        ["message"] = result.Message,
        ["scope"] = result.ScopeCaption,
        ["dataZone"] = result.DataZone.DeclaredName(),
        ["missingInputs"] = new JArray(result.MissingInputs),
        ["context"] = new JArray((result.ContextSnapshot?.References ?? [])
            .Select(reference => new JObject
            {
                ["entity"] = reference.Entity,
                ["id"] = reference.Id,
                ["displayName"] = reference.DisplayName,
                ["objectReference"] = reference.ObjectReference,
                ["url"] = reference.Url
            })),
        ["commitBoundary"] = "The target workbench retains its own preview, confirmation, permissions, and version checks."
    };

    /// <summary>
    /// A null or empty array gives no envelope. More than four entries are rejected.
    /// </summary>
    private static ProjectAiContextEnvelope? ReadContext(JArray? array)
    {
        if (array is null || array.Count == 0)
            return null;
        if (array.Count > 4)
            throw new ArgumentException("context contains too many references.");
        // OfType drops non-object entries, and the length check then catches them. For example, an
        // object followed by the string "x" gives 1 against 2 and fails. Each reference is tagged
        // with "mcp-workbench-prepare" as its origin.
        var references = array.OfType<JObject>().Select(item => new ProjectAiContextReference(
            Required(item, "entity"), Required(item, "id"),
            "mcp-workbench-prepare")).ToArray();
        if (references.Length != array.Count)
            throw new ArgumentException("context entries must be objects.");
        return new("project-ai-context/v1", references);
    }

    /// <summary>
    /// Returns the trimmed value, so "  abc " gives "abc". A missing, null or whitespace-only value
    /// throws an ArgumentException that names the argument.
    /// </summary>
    private static string Required(JObject values, string name)
    {
        var value = values[name]?.Value<string>()?.Trim();
        return string.IsNullOrWhiteSpace(value)
            ? throw new ArgumentException(name + " is required.") : value;
    }
}
