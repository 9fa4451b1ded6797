/*
 * Handles MCP tool calls for dashboard retests, the entity-operation coverage catalog,
 * exploratory-testing reads, finding-conversion lookups and guest tester invitations. Each handler
 * reads named values from a JObject of arguments, calls a domain service with the project and user
 * from the access context, and returns a JObject built from the result. Domain exceptions raised
 * inside a handler are caught and rethrown as AiActionException with an AiActionErrorCode, so
 * callers see one error type. Project-scoped handlers dereference context.ProjectAccess with the
 * null-forgiving operator, so they must only run once project access has been resolved.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.GuestTesting;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    /// <summary>
    /// When absent, includeFailed and includeBlocked default to true and includeUntested defaults
    /// to false. Mode "preview" returns a preview without creating anything, and any other mode
    /// creates a run. Only RetestValidationException is translated here; Guid.Parse on creationId
    /// throws its own exception if the value is missing or not a GUID.
    /// </summary>
    private static JObject DashboardRetest(McpAccessContext context, JObject arguments)
    {
        McpProjectAccessContext access = context.ProjectAccess!;
        int sourceRunId = arguments.Value<int>("sourceRunId");
        bool includeFailed = arguments.Value<bool?>("includeFailed") ?? true;
        bool includeBlocked = arguments.Value<bool?>("includeBlocked") ?? true;
        bool includeUntested = arguments.Value<bool?>("includeUntested") ?? false;
        string? environment = arguments.Value<string>("environment");
        try
        {
            // A null preview becomes RetestPlanUnavailable, not an empty result.
            if (arguments.Value<string>("mode") == "preview")
                return JObject.FromObject(DashboardRetestService.Preview(
                    access.Project, access.User, sourceRunId,
                    includeUntested, environment, includeFailed,
                    includeBlocked)
                    ?? throw new AiActionException(
                        AiActionErrorCode.RetestPlanUnavailable, (Exception?)null));
            // Preview and Create take includeFailed and includeBlocked in different positions
            // (after environment versus at the end), so keep the two argument lists aligned by
            // name when changing either call.
            var run = DashboardRetestService.Create(
                access.Project, access.User, sourceRunId,
                includeUntested, environment,
                arguments.Value<int>("testerId"),
                arguments.Value<bool?>("acceptOldTemplate") ?? false,
                arguments.Value<string>("comparisonToken"),
                Guid.Parse(arguments.Value<string>("creationId")!),
                includeFailed, includeBlocked)
                ?? throw new AiActionException(
                    AiActionErrorCode.RetestPlanUnavailable, (Exception?)null);
            // The returned testerId and environment come from the "Dashboard" object in the stored
            // run provenance JSON, not from the arguments, so the response shows what was actually
            // recorded. The state is always reported as Planned.
            var dashboard = JObject.Parse(
                RetestAnalysisService.GetRunProvenance(run))["Dashboard"]!;
            return new JObject
            {
                ["sourceRunId"] = sourceRunId,
                ["testRunId"] = run.ID,
                ["testerId"] = dashboard.Value<int>("TesterId"),
                ["environment"] = dashboard.Value<string>("Environment"),
                ["state"] = TestRunState.Planned.DeclaredName()
            };
        }
        catch (RetestValidationException ex)
        {
            // The validation message is passed through as the error text under InvalidArguments.
            throw new AiActionException(
                AiActionErrorCode.InvalidArguments, ex.Message, ex);
        }
    }

    /// <summary>
    /// Access is granted only if the catalog exposes the coverage tool to this context; a null
    /// lookup becomes UnauthorizedAccessException. With no filters and includeAll set, the resource
    /// returns every catalog entry in a single page.
    /// </summary>
    internal JObject ReadEntityOperationCoverageResource(McpAccessContext context)
    {
        if (_catalog.GetTool("garravio_entity_operation_coverage", context) is null)
            throw new UnauthorizedAccessException(
                "The entity coverage resource requires a global MCP API key.");
        return EntityOperationCoverage(new JObject(), includeAll: true);
    }

    /// <summary>
    /// The tool's form: includeUnsupported is includeAll, every filtered entry in one page.
    /// </summary>
    private JObject EntityOperationCoverage(JObject arguments, bool? includeUnsupported) =>
        EntityOperationCoverage(arguments, includeAll: includeUnsupported == true);

    /// <summary>
    /// Filters are combined with AND, and any filter that is absent or unparseable is skipped
    /// instead of failing. Results are ordered by Tier, then EntityType by ordinal comparison, then
    /// Operation by enum value. Offset defaults to 0 and limit to 100. includeAll replaces the
    /// limit with the total count but still applies the offset. Example: with 250 matches, offset
    /// 200 and limit 100, the response has total 250 and 50 entries.
    /// </summary>
    private JObject EntityOperationCoverage(JObject arguments, bool includeAll = false)
    {
        IEnumerable<AiEntityOperationCoverageEntry> entries =
            AiEntityOperationCoverageCatalog.GetAll().AsEnumerable();
        string? entityType = arguments["entityType"]?.Value<string>();
        // A whitespace-only entityType means no filter. Matching ignores case, so "testcase"
        // matches "TestCase".
        if (!string.IsNullOrWhiteSpace(entityType)) entries = entries.Where(entry =>
            entry.EntityType.Equals(entityType,
                StringComparison.OrdinalIgnoreCase));
        // The property pattern skips the filter when tier is missing or null.
        if (arguments["tier"]?.Value<int?>() is { } tier)
            entries = entries.Where(entry => entry.Tier == tier);
        // ParseEnum is case-sensitive, so "read" does not match a member named Read and the filter
        // is dropped. Enum.TryParse also accepts numeric strings.
        if (ParseEnum<AiEntityOperation>(arguments, "operation")
            is { } operation)
            entries = entries.Where(entry => entry.Operation == operation);
        if (ParseEnum<AiEntityOperationCoverageStatus>(arguments, "status")
            is { } status)
            entries = entries.Where(entry => entry.Status == status);
        // The filtered sequence is materialized once, so total and the page are taken from the
        // same ordered array.
        var ordered = entries.OrderBy(entry => entry.Tier)
            .ThenBy(entry => entry.EntityType, StringComparer.Ordinal)
            .ThenBy(entry => entry.Operation).ToArray();
        int offset = arguments["offset"]?.Value<int?>() ?? 0;
        int limit = includeAll ? ordered.Length
            : arguments["limit"]?.Value<int?>() ?? 100;
        // LINQ treats a negative offset in Skip as zero, and a zero or negative limit in Take
        // gives an empty page.
        IEnumerable<JObject> page = ordered.Skip(offset).Take(limit)
            .Select(ToCoverageJson);
        return WithAgentHelp(new JObject
        {
            ["contractVersion"] = 1,
            ["total"] = ordered.Length,
            ["offset"] = offset,
            ["limit"] = limit,
            ["entries"] = new JArray(page)
        }, new McpAgentHelp
        {
            Description = "Administrator-only implementation coverage over the shared capability contract.",
            RecommendedNextSteps = new[] { "Use garravio_capability_get for Supported entries with a capabilityId." },
            RelatedFunctions = new[] { "garravio_capabilities_list", "garravio_capability_get" },
            BestPractices = new[] { "Never execute Deferred, Forbidden, NotApplicable, or ReadOnlyProjection operations." }
        });
    }
    /// <summary>
    /// Enums are written as their names, and capabilityId is written as an explicit JSON null when
    /// missing, so the key is always present.
    /// </summary>
    private static JObject ToCoverageJson(
        AiEntityOperationCoverageEntry entry) => new()
        {
            ["entityType"] = entry.EntityType,
            ["tier"] = entry.Tier,
            ["operation"] = entry.Operation.ToString(),
            ["status"] = entry.Status.ToString(),
            ["capabilityId"] = entry.CapabilityId is null ? JValue.CreateNull() : entry.CapabilityId,
            ["reasonCode"] = entry.ReasonCode
        };
    /// <summary>
    /// Returns null when the property is missing, is null, or does not parse exactly. Callers
    /// therefore treat bad values the same as no value.
    /// </summary>
    private static TEnum? ParseEnum<TEnum>(JObject arguments, string propertyName)
        where TEnum : struct, Enum =>
        Enum.TryParse(arguments[propertyName]?.Value<string>(),
            ignoreCase: false, out TEnum parsed) ? parsed : null;

    /// <summary>
    /// Dispatches on the tool name. Any name other than the list and read tools falls through to
    /// the evidence download. The list's testPlanId is optional and its limit defaults to 100.
    /// Permission failures map to PermissionDenied and service validation failures map to
    /// InvalidArguments.
    /// </summary>
    private static JObject ExploratoryRead(McpAccessContext context,
        JObject arguments, string operation)
    {
        McpProjectAccessContext access = context.ProjectAccess!;
        var service = new ExploratoryTestingService(access.Project, access.User);
        try { return operation switch
        {
            "garravio_exploratory_sessions_list" => JObject.FromObject(
                service.List(arguments.Value<int?>("testPlanId"),
                    arguments.Value<int?>("limit") ?? 100)),
            "garravio_exploratory_session_read" => JObject.FromObject(
                service.Get(ExploratoryGuid(arguments, "sessionId"))),
            _ => ExploratoryEvidenceRead(service, arguments)
        }; } catch (UnauthorizedAccessException ex)
        { throw new AiActionException(AiActionErrorCode.PermissionDenied, ex); }
        catch (ExploratoryTestingException ex)
        { throw new AiActionException(AiActionErrorCode.InvalidArguments, ex); }
    }
    /// <summary>
    /// The evidence bytes are returned Base64-encoded next to their metadata, so binary content
    /// fits in a JSON response.
    /// </summary>
    private static JObject ExploratoryEvidenceRead(ExploratoryTestingService service, JObject arguments)
    {
        ExploratoryEvidenceDownload download = service.GetEvidence(
            ExploratoryGuid(arguments, "sessionId"),
            ExploratoryGuid(arguments, "entryId"));
        return new JObject
        {
            ["Metadata"] = JObject.FromObject(download.Metadata),
            ["Bytes"] = Convert.ToBase64String(download.Bytes)
        };
    }
    /// <summary>
    /// The value must be a JSON string token, not a number or missing. It must be in the hyphenated
    /// "D" format with no braces, and it must not be Guid.Empty. Any failure gives InvalidArguments
    /// with no inner exception.
    /// </summary>
    private static Guid ExploratoryGuid(JObject args, string key)
    {
        if (args[key] is not { Type: JTokenType.String } ||
            !Guid.TryParseExact(args.Value<string>(key), "D", out Guid value) ||
            value == Guid.Empty)
            throw new AiActionException(AiActionErrorCode.InvalidArguments, (Exception?)null);
        return value;
    }
    /// <summary>
    /// Paging defaults to skip 0 and take 50. The query and selectedTargetTestUnitId are optional
    /// and passed through as null when absent. Exceptions are translated the same way as in the
    /// exploratory reads.
    /// </summary>
    private static JObject FindingConversionContextRead(McpAccessContext context, JObject args)
    {
        McpProjectAccessContext access = context.ProjectAccess!;
        try
        {
            return JObject.FromObject(new ExploratoryTestingService(access.Project, access.User).GetFindingConversionContext(
                ExploratoryGuid(args, "sessionId"), ExploratoryGuid(args, "entryId"),
                args.Value<string>("query"), args.Value<int?>("skip") ?? 0,
                args.Value<int?>("take") ?? 50,
                args.Value<int?>("selectedTargetTestUnitId")));
        }
        catch (UnauthorizedAccessException ex)
        {
            throw new AiActionException(AiActionErrorCode.PermissionDenied, ex);
        }
        catch (ExploratoryTestingException ex)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments, ex);
        }
    }

    /// <summary>
    /// Applies only to the two listed capability IDs, and only when an HttpContext is available. In
    /// that case a shared demo visitor gets PermissionDenied. The async visitor check is blocked on
    /// synchronously, and without an HttpContext the check passes.
    /// </summary>
    private void EnsureFindingConversionDemoPolicy(string capabilityId)
    {
        if ((capabilityId == "project.exploratory-testing.convert-finding"
            || capabilityId == "project.standards.apply")
            && _httpContextAccessor?.HttpContext is { } httpContext
            && PublicDemoAccessMiddleware.IsSharedVisitorAsync(httpContext)
                .GetAwaiter().GetResult())
            throw new AiActionException(AiActionErrorCode.PermissionDenied, (Exception?)null);
    }

    /// <summary>
    /// A JsonException thrown inside the try is also reported as InvalidArguments, in addition to
    /// the exploratory validation failures.
    /// </summary>
    private static JObject FindingConversionOriginRead(McpAccessContext context, JObject args)
    {
        McpProjectAccessContext access = context.ProjectAccess!;
        try
        {
            return JObject.FromObject(
                new ExploratoryTestingService(access.Project, access.User)
                    .GetFindingConversionOrigin(args.Value<int>("testCaseId")));
        }
        catch (UnauthorizedAccessException ex)
        {
            throw new AiActionException(AiActionErrorCode.PermissionDenied, ex);
        }
        catch (ExploratoryTestingException ex)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments, ex);
        }
        catch (JsonException ex)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments, ex);
        }
    }
    /// <summary>
    /// Handles three operations on one run: the read and revoke tools, and any other operation name
    /// creates and delivers a new invitation. HttpContext is dereferenced without a null check, so
    /// this must run within a request.
    /// </summary>
    private JObject GuestTesterCall(
        McpAccessContext context, JObject args, string operation)
    {
        McpProjectAccessContext access = PersonalWriteActor(context);
        HttpContext http = _httpContextAccessor.HttpContext!;
        // The transport check happens before any headers are set or services resolved, so an
        // insecure request gets PermissionDenied with no side effects.
        if (!AcceptanceInvitationSession.IsSecureTransport(http.Request))
            throw new AiActionException(AiActionErrorCode.PermissionDenied, (Exception?)null);
        // no-store keeps the response, which can contain invitation links and email addresses, out
        // of caches. no-referrer stops those URLs from leaking through the Referer header.
        http.Response.Headers.CacheControl = "no-store";
        http.Response.Headers["Referrer-Policy"] = "no-referrer";
        var invitations = http.RequestServices
            .GetRequiredService<GuestTesterInvitations>();
        int runId = args.Value<int>("runId");
        try
        {
            if (operation == "garravio_guest_tester_read")
            {
                // snapshotId is optional: an absent key passes null, while a present key must pass
                // GuestTesterIdentifier.
                GuestTesterManagement read = invitations.ReadManagement(
                    access.Project!, access.User!, runId,
                    args.ContainsKey("snapshotId")
                        ? GuestTesterIdentifier(args, "snapshotId")
                        : null);
                var run = read.Run;
                // Each invitation's CaseIds is reduced to cases present in the run's case list.
                // Example: an invitation holding cases 4, 7 and 9 in a run listing 4 and 9 is
                // returned with [4, 9].
                var visible = run.Cases
                    .Select(item => item.Id).ToHashSet();
                return JObject.FromObject(new GuestTesterApiRun(
                    run.RunId, run.Title, run.Open, run.Cases,
                    run.Invitations.Select(row => new GuestTesterApiProgress(
                        row.Invitation.Id, row.Invitation.Name,
                        row.Invitation.Email, row.Invitation.ExpiresUtc,
                        row.Invitation.RevokedUtc, row.CompletedCases,
                        row.TotalCases, row.Invitation.CaseIds
                            .Where(visible.Contains).ToArray(),
                        row.Status)).ToArray(),
                    run.Assignments, read.Snapshot));
            }
            if (operation == "garravio_guest_tester_revoke")
            {
                // The response reads RevokedUtc.Value, so it relies on Revoke returning an
                // invitation with its revocation time set.
                var revoked = invitations.Revoke(access.Project!,
                    access.User!, runId,
                    GuestTesterIdentifier(args, "invitationId"));
                return JObject.FromObject(new GuestTesterApiRevocation(
                    revoked.Id, revoked.RevokedUtc!.Value));
            }
            // A missing caseIds becomes an empty array. The bool and int arguments fall back to
            // their JSON conversion when absent. The logger is handed to the invitation service
            // for delivery.
            var created = invitations.CreateAndDeliver(access.Project!,
                access.User!, runId,
                GuestTesterIdentifier(args, "requestId"),
                args.Value<string>("name")!, args.Value<string>("email")!,
                args.Value<string>("greeting")!,
                args.Value<int>("validityDays"),
                args["caseIds"]?.Values<int>().ToArray() ?? [],
                args.Value<bool>("allUnassigned"), _logger,
                args.Value<bool>("coordinated"));
            string baseUrl = StatusShareDelivery.TrustedBase(access.Project!)
                ?.AbsoluteUri.TrimEnd('/') ?? http.Request.PathBase.ToUriComponent();
            return JObject.FromObject(new GuestTesterApiReceipt(
                created.Invitation.Id, baseUrl + created.RelativeUrl,
                created.Invitation.ExpiresUtc,
                created.Invitation.CaseIds, created.MailStatus));
        }
        catch (UnauthorizedAccessException ex)
        { throw new AiActionException(AiActionErrorCode.PermissionDenied, ex); }
        catch (ProjectSchemaUpgradeRequiredException ex)
        { throw new AiActionException(
            AiActionErrorCode.ProjectUpgradeRequired,
            WorkflowText.AdminWeb_ProjectUpgradeRequired, ex); }
        catch (ReleaseReviewConflictException ex)
        {
            // Known conflict codes map to an error code and a localization key. Any unrecognized
            // code falls back to SecurityLimitReached with the generic GuestTesterUnavailable
            // message.
            var (code, message) = ex.Code switch
            {
                "InvitationInvalid" => (AiActionErrorCode.InvalidArguments, "GuestTesterInvalid"),
                "InvitationAlreadyCreated" => (AiActionErrorCode.RequestedProjectStateUnsupported, "GuestTesterAlreadyCreated"),
                "GuestTesterLimitReached" => (AiActionErrorCode.SecurityLimitReached, "GuestTesterLimitReached"),
                "GuestTesterCaseUnavailable" => (AiActionErrorCode.SecurityLimitReached, "GuestTesterCaseUnavailable"),
                _ => (AiActionErrorCode.SecurityLimitReached, "GuestTesterUnavailable")
            };
            throw new AiActionException(code,
                AcceptanceInvitationLocalization.Get(message), ex);
        }
    }
}
