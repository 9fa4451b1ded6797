/*
 * Implements the release-review tools of the MCP tool service. Each method reads its JSON
 * arguments, takes the project and user from the access context, calls a release-review,
 * evidence-package, acceptance-store or ticket-import service, and returns the result as a
 * JObject. Service exceptions are caught and rethrown as AiActionException codes or
 * McpInvalidParamsException. Release overviews take three calls in order: ReleaseOverviewRead
 * captures a report and returns its id, ReleaseOverviewExport turns that id into a resource URI,
 * and ReadReleaseOverviewResource renders that URI as a PDF. Every overview call passes the same
 * key-based identity string from OverviewIdentity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;
using SybeNix.WebMvcApplication.Code.Api;
using Ralvenor.VoyagerLibrary.Core.Tools;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    /// <summary>
    /// Lists the attachments of a release snapshot when export is false, or builds a zip of the
    /// selected attachments when export is true. Both modes share one authorization gate and one
    /// snapshot id check.
    /// </summary>
    JObject ReleaseEvidencePackage(McpAccessContext context, JObject arguments, bool export)
    {
        var access = context.ProjectAccess;
        var http = _httpContextAccessor.HttpContext ?? throw new InvalidOperationException("Request scope required.");
        // Any one of four conditions denies access: the call came in through the global admin key,
        // the user is inactive, the demo budget option is enabled, or the request belongs to a
        // shared demo visitor. The visitor check is async and is waited on synchronously here.
        if (access.AuthenticatedViaGlobalAdminKey || !access.User.IsActive || http.RequestServices.GetRequiredService<SybeNix.WebMvcApplication.Code.AI.Demo.DemoAiBudgetOptions>().Enabled || SybeNix.WebMvcApplication.Code.AI.Demo.PublicDemoAccessMiddleware.IsSharedVisitorAsync(http).GetAwaiter().GetResult())
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.NotAuthorized);
        // Guid.Parse throws if snapshotId is missing or malformed. A well-formed but all-zero id
        // is turned into InvalidArguments on the next line.
        var id = Guid.Parse(arguments.Value<string>("snapshotId")!);
        if (id == Guid.Empty)
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidArguments);
        var service = new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings.ReleaseEvidencePackageService();
        try
        {
            // List returns a pair, and only its second item (the attachments) is used. Each
            // attachment is reduced to its id, name and result item id.
            if (!export)
                return new JObject
                {
                    ["attachments"] = new JArray(service.List(access.Project, access.User, id).Item2.Select(item => new JObject
                    {
                        ["id"] = item.Id,
                        ["name"] = item.Name,
                        ["resultItemId"] = item.ResultItemId
                    }))
                };
            // If attachmentIds is absent, an empty selection is passed on. The meaning of an empty
            // selection is left to Export.
            var selected = arguments["attachmentIds"]?.Values<int>().ToArray() ?? Array.Empty<int>();
            // The byte cap and the request's abort token are passed to Export, so a large or
            // cancelled export can stop early. A package over the cap shows up as the
            // EvidencePackageTooLarge conflict code handled below.
            var bytes = service.Export(
                access.Project, access.User, id, selected,
                EvidencePackageApiMaximumBytes, http.RequestAborted);
            // The zip is returned inline as base64 together with an uppercase hex SHA-256 of the
            // same bytes, so the caller can check the decoded content.
            return new JObject
            {
                ["fileName"] = "release-evidence-package.zip",
                ["mimeType"] = "application/zip",
                ["contentBase64"] = Convert.ToBase64String(bytes),
                ["sha256"] = Convert.ToHexString(
                    System.Security.Cryptography.SHA256.HashData(bytes))
            };
        }
        catch (SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseReviewConflictException exception)
        {
            // The two selection and size codes count as the caller's mistake. Every other conflict
            // code is reported as RequirementImportExpired.
            var code = exception.Code is "EvidencePackageTooLarge" or "EvidencePackageInvalidSelection"
                ? RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidArguments
                : RuntimeWebMain.AI.Actions.AiActionErrorCode.RequirementImportExpired;
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(code, exception);
        }
        catch (SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseComparisonException exception)
        {
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(
                RuntimeWebMain.AI.Actions.AiActionErrorCode.RequirementImportExpired,
                exception);
        }
    }
    /// <summary>
    /// Links a release snapshot to a Jira issue through the personal write actor.
    /// </summary>
    JObject ReleaseJiraLink(McpAccessContext context, JObject arguments)
    {
        var access = PersonalWriteActor(context);
        // confirmed must be an actual JSON boolean that is true. A string "true" fails the type
        // check, and false fails the value check, so both are rejected before any call to Jira.
        if (!Guid.TryParse(arguments.Value<string>("snapshotId"), out var id)
            || arguments["confirmed"]?.Type != JTokenType.Boolean
            || !arguments.Value<bool>("confirmed"))
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(
                RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidArguments);
        try
        {
            return JObject.FromObject(new ReleaseReviewWebService().LinkInJira(
                access.Project, access.User, id,
                arguments.Value<string>("issueKey")!, true));
        }
        catch (BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel.JiraApiException exception)
        {
            LogCentral.Current.LogInfo($"Jira link request failed ({exception.GetType().Name}) at {exception.StackTrace}");
            // The Jira exception carries the HTTP status in its Data bag. Only a boxed
            // HttpStatusCode equal to NotFound becomes NotFound. A missing entry or any other
            // status becomes ProviderRequestFailed.
            var status = exception.Data["Response status code"];
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(status is System.Net.HttpStatusCode and
                System.Net.HttpStatusCode.NotFound
                ? RuntimeWebMain.AI.Actions.AiActionErrorCode.NotFound
                : RuntimeWebMain.AI.Actions.AiActionErrorCode.ProviderRequestFailed);
        }
        catch (Exception exception) when (exception is ArgumentException or UnauthorizedAccessException
            or KeyNotFoundException or ReleaseReviewJiraUnavailableException or
                SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseComparisonException
                or SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseReviewConflictException)
        {
            // The chain is checked top to bottom. The comparison and conflict exceptions reach the
            // last branch and both map to RequirementImportExpired.
            var code = exception is ArgumentException ? RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidArguments
                : exception is UnauthorizedAccessException ? RuntimeWebMain.AI.Actions.AiActionErrorCode.NotAuthorized
                : exception is KeyNotFoundException ? RuntimeWebMain.AI.Actions.AiActionErrorCode.NotFound
                : exception is ReleaseReviewJiraUnavailableException ? RuntimeWebMain.AI.Actions.AiActionErrorCode.ProviderUnavailable
                : RuntimeWebMain.AI.Actions.AiActionErrorCode.RequirementImportExpired;
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(code, exception);
        }
    }
    /// <summary>
    /// Captures a release overview report for a target, with an optional base, optional snapshots,
    /// run ids and scope selections. It returns the report id that ReleaseOverviewExport needs
    /// next.
    /// </summary>
    JObject ReleaseOverviewRead(McpAccessContext context, JObject arguments)
    {
        var value = context.ProjectAccess;
        var query = new ReleaseReviewQuery
        {
            TargetId = Guid.Parse(arguments.Value<string>("targetId")!),
            BaseId = OptionalOverviewId(arguments, "baseId") ?? Guid.Empty,
            TargetSnapshotId = OptionalOverviewId(arguments, "targetSnapshotId"),
            BaseSnapshotId = OptionalOverviewId(arguments, "baseSnapshotId"),
            TargetRunIds = arguments["targetRunIds"]?.Values<int>().ToArray() ?? Array.Empty<int>(),
            BaseRunIds = arguments["baseRunIds"]?.Values<int>().ToArray() ?? Array.Empty<int>(),
            TargetScopeRunIds = OverviewScopeIds(arguments, "targetScopeRunIds"),
            BaseScopeRunIds = OverviewScopeIds(arguments, "baseScopeRunIds")
        };
        var result = new ReleaseReviewWebService().CaptureOverview(value.Project, value.User, query,
            OverviewIdentity(context));
        // expiresAfterMinutes is a fixed 15 placed next to the service's own expiresUtc. nextTool
        // points the agent at the export step.
        return WithAgentHelp(new JObject
        {
            ["reportId"] = result.ReportId.ToString(),
            ["report"] = JObject.FromObject(result.Report),
            ["assessment"] = result.RiskAssessment is null ? JValue.CreateNull() : JObject.FromObject(result.RiskAssessment),
            ["snapshotId"] = result.SnapshotId?.ToString("D"),
            ["baselineSnapshotId"] = result.BaselineSnapshotId?.ToString("D"),
            ["decision"] = result.Decision is null ? JValue.CreateNull() : JObject.FromObject(result.Decision),
            ["decisionRevision"] = result.DecisionRevision,
            ["decisionChanged"] = result.DecisionChanged,
            ["historicalCopy"] = result.HistoricalCopy,
            ["expiresUtc"] = result.ExpiresUtc,
            ["expiresAfterMinutes"] = 15,
            ["nextTool"] = "garravio_release_overview_export"
        }, new McpAgentHelp
        {
            Description = "Captured release evidence; no acceptance decision is created.",
            RelatedFunctions = ["garravio_release_overview_export"]
        });
    }
    /// <summary>
    /// Builds a resource URI for a captured report without rendering anything. The PDF is produced
    /// only when the URI is read.
    /// </summary>
    JObject ReleaseOverviewExport(McpAccessContext context, JObject arguments)
    {
        var value = context.ProjectAccess;
        var reportId = Guid.Parse(arguments.Value<string>("reportId")!);
        // The report is read here to get its ExpiresUtc for the response, using the same identity
        // as the capture.
        var report = new ReleaseReviewWebService().ReadOverview(value.Project, value.User, reportId,
            OverviewIdentity(context));
        // The language defaults to "en". ReadReleaseOverviewResource accepts only "en" and "de" as
        // the last URI segment.
        var language = arguments.Value<string>("language") ?? "en";
        return WithAgentHelp(new JObject
        {
            ["reportId"] = reportId.ToString(),
            ["mimeType"] = "application/pdf",
            ["fileName"] = "release-overview.pdf",
            ["resourceUri"] = $"garravio://exports/release-overview/{reportId:D}/{language}",
            ["expiresUtc"] = report.ExpiresUtc,
            ["expiresWithReport"] = true
        }, new McpAgentHelp
        {
            Description = "Protected PDF resource for the captured report.",
            RecommendedNextSteps = ["Read resourceUri with resources/read using the same project and API key."],
            RelatedFunctions = ["resources/read"]
        });
    }
    /// <summary>
    /// Renders a captured overview report to a PDF and returns it as a base64 blob in MCP
    /// resource-contents form.
    /// </summary>
    public JObject ReadReleaseOverviewResource(McpAccessContext context, string resourceUri, string?[] segments)
    {
        // Only a project context is accepted. The segments must be exactly three, shaped like
        // ["release-overview", "<guid>", "de"], and the middle one must be a hyphenated "D"-format
        // Guid. Anything else gets the same generic message.
        if (!context.IsProject || segments is not ["release-overview", _, "en" or "de"]
            || !Guid.TryParseExact(segments[1], "D", out var reportId))
            throw new McpInvalidParamsException("Release overview resource is unavailable.");
        var value = context.ProjectAccess;
        var report = new ReleaseReviewWebService().ReadOverview(value.Project, value.User, reportId,
            OverviewIdentity(context));
        ReleaseOverviewPdf.Validate(report);
        var http = _httpContextAccessor.HttpContext ?? throw new InvalidOperationException("HTTP context required for PDF rendering.");
        // Both cultures are saved so the finally block can restore them even when rendering or the
        // checks below throw.
        var previousCulture = System.Globalization.CultureInfo.CurrentUICulture;
        var previousFormattingCulture = System.Globalization.CultureInfo.CurrentCulture;
        try
        {
            // The language segment drives both UI text and number and date formatting while the
            // view renders.
            System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(segments[2]);
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture;
            // A bare controller is built on the current HttpContext and route data so the Razor
            // partial view can be rendered outside a normal controller action. The using block
            // disposes it.
            var controller = new OverviewRenderController
            {
                ControllerContext = new ControllerContext(new ActionContext(
                    http, http.GetRouteData(), new Microsoft.AspNetCore.Mvc.Controllers.ControllerActionDescriptor()))
            };
            using (controller)
            {
                var html = _viewRenderService.RenderPartialView(controller, "~/Areas/Project/Views/ReleaseReview/OverviewPdf.cshtml", report).GetAwaiter().GetResult();
                var content = ReleaseOverviewPdf.CreateContent(html, _logger);
                // The limit is 25 MiB, that is 26,214,400 bytes of PDF before base64 encoding.
                if (content.Length > 25 * 1024 * 1024)
                    throw new McpInvalidParamsException("Release overview export exceeds the resource limit.");
                // The report is read again after rendering. If its DecisionChanged flag differs
                // from the copy that was rendered, the PDF may not match the current state, so the
                // export is refused.
                var freshness = new ReleaseReviewWebService().ReadOverview(value.Project, value.User, reportId,
                    OverviewIdentity(context));
                if (freshness.DecisionChanged != report.DecisionChanged)
                    throw new McpInvalidParamsException("Release overview changed during export.");
                return new JObject
                {
                    ["contents"] = new JArray(new JObject
                    {
                        ["uri"] = resourceUri,
                        ["mimeType"] = "application/pdf",
                        ["blob"] = Convert.ToBase64String(content)
                    })
                };
            }
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentUICulture = previousCulture;
            System.Globalization.CultureInfo.CurrentCulture = previousFormattingCulture;
        }
    }
    /// <summary>
    /// Returns null when the argument is absent. A present value must parse as a Guid, otherwise
    /// Guid.Parse throws.
    /// </summary>
    private static Guid? OptionalOverviewId(JObject arguments, string name)
        => arguments[name] is null ? null : Guid.Parse(arguments.Value<string>(name)!);
    /// <summary>
    /// Builds a map from run id to chosen scope run id. Entries that are not JSON objects are
    /// skipped, and an absent argument gives an empty map. For
    /// [{runId:4,scopeRunId:9},{runId:4,scopeRunId:11}], the second TryAdd fails and the call is
    /// rejected as a duplicate.
    /// </summary>
    private static Dictionary<int, int> OverviewScopeIds(JObject arguments, string name)
    {
        var result = new Dictionary<int, int>();
        foreach (var item in arguments[name]?.OfType<JObject>() ?? [])
            if (!result.TryAdd(item.Value<int>("runId"), item.Value<int>("scopeRunId")))
                throw new McpInvalidParamsException("Duplicate scope selection.");
        return result;
    }
    /// <summary>
    /// Prefixes the access key id with "mcp:". Capture and read both receive this string, so they
    /// must run under the same key.
    /// </summary>
    private static string OverviewIdentity(McpAccessContext context)
        => "mcp:" + context.ProjectAccess.KeyId;
    /// <summary>
    /// Reads the CI gate result for a snapshot and build id. An ArgumentException, including a
    /// FormatException from Guid.Parse, is reported as invalid params.
    /// </summary>
    private static JObject ReleaseGateRead(McpAccessContext context, JObject arguments)
    {
        var value = context.ProjectAccess;
        try
        {
            return JObject.FromObject(new ReleaseReviewWebService().ReadCiGate(
                value.Project, value.User, Guid.Parse(arguments.Value<string>("snapshotId")!),
                arguments.Value<string>("buildId")!));
        }
        catch (ArgumentException exception)
        {
            throw new McpInvalidParamsException("Valid snapshot and build identifiers are required.", exception);
        }
        catch (Exception exception) when (exception is
            SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseComparisonException
            or SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseReviewConflictException)
        {
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.RequirementImportExpired, exception);
        }
    }
    /// <summary>
    /// Lists snapshot headers page by page for an active user. cursor and targetId are optional and
    /// become null when absent.
    /// </summary>
    private static JObject ReleaseSnapshotsList(McpAccessContext context, JObject arguments)
    {
        var value = context.ProjectAccess;
        if (!value.User.IsActive)
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.NotAuthorized);
        var store = new SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseAcceptanceStore();
        var cursor = arguments["cursor"] is null ? (Guid?)null : Guid.Parse(arguments.Value<string>("cursor")!);
        var targetId = arguments["targetId"] is null ? (Guid?)null : Guid.Parse(arguments.Value<string>("targetId")!);
        return JObject.FromObject(store.GetSnapshotHeaders(value.Project, value.User, cursor, targetId));
    }
    /// <summary>
    /// With snapshot false, captures a fresh comparison from the query arguments. With snapshot
    /// true, views a stored snapshot with one page of its decision history.
    /// </summary>
    private static JObject ReleaseReviewRead(McpAccessContext context, JObject arguments, bool snapshot)
    {
        var value = context.ProjectAccess;
        if (!value.User.IsActive)
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.NotAuthorized);
        var service = new ReleaseReviewWebService();
        try
        {
            if (!snapshot)
                return JObject.FromObject(service.Capture(value.Project, value.User, ReleaseReviewApiContract.Query(arguments)));
            // historyBeforeRevision pages backwards through the history. The returned
            // nextHistoryBeforeRevision is the value to send for the following page.
            var result = service.ViewSnapshot(value.Project, value.User,
                Guid.Parse(arguments.Value<string>("snapshotId")!),
                arguments["historyBeforeRevision"]?.Value<long>());
            return new JObject
            {
                ["snapshotId"] = result.ViewedSnapshot.Id,
                ["name"] = result.ViewedSnapshot.Name,
                ["comparison"] = JObject.FromObject(result.Result),
                ["decisionRevision"] = result.DecisionRevision,
                ["history"] = JArray.FromObject(result.History),
                ["nextHistoryBeforeRevision"] = result.NextHistoryBeforeRevision,
                ["hasDrift"] = result.HasDrift,
                ["historicalCopy"] = result.IsHistoricalCopy
            };
        }
        catch (Exception exception) when (exception is
            SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseComparisonException
            or SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseReviewConflictException)
        {
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.RequirementImportExpired, exception);
        }
    }
    /// <summary>
    /// Previews or applies an import of requirements from tickets, depending on apply. Both use the
    /// same parsed request and service instance.
    /// </summary>
    private JObject RequirementTicketImport(McpAccessContext context, JObject arguments, bool apply)
    {
        var access = PersonalWriteActor(context);
        var request = arguments.ToObject<TicketRequirementImportRequest>()
            ?? throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidArguments);
        var service = new TicketRequirementImportService(access.Project,
            access.User, new TicketRequirementImportSource(access.Project, access.User));
        try
        {
            return apply ? JObject.FromObject(service.Apply(request))
                : JObject.FromObject(service.Preview(request));
        }
        catch (TicketRequirementImportException exception)
        {
            // NotAvailable means no access and PreviewExpired means the preview must be made
            // again. Any other import code is treated as bad arguments.
            var code = exception.Code switch
            {
                "NotAvailable" => RuntimeWebMain.AI.Actions.AiActionErrorCode.NotAuthorized,
                "PreviewExpired" => RuntimeWebMain.AI.Actions.AiActionErrorCode.RequirementImportExpired,
                _ => RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidArguments
            };
            throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(code, exception);
        }
    }
}
