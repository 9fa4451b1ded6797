/*
 * Handles MCP tool calls for requirement document export, result feedback, raising issues from
 * test results, retest readiness, reusable test steps, and test run assignment, workload and
 * handover. Each handler reads the JSON arguments, calls a business service for the caller's
 * project and user, and returns the result as a JObject. Failures become AiActionException codes,
 * or McpInvalidParamsException for the export. Several handlers call PersonalWriteActor first, so
 * callers using the global admin key, demo budget mode or a shared visitor session get NotFound
 * before any service runs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using Microsoft.AspNetCore.Mvc.Rendering;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    public sealed partial class McpToolService
    {
        /// <summary>
        /// Produces requirement export metadata, not the document itself. The artifact is stored
        /// behind a ticket, and the client fetches the bytes later through resources/read. A
        /// missing id argument is passed to the generator as 0.
        /// </summary>
        JObject RequirementWordExport(McpAccessContext context, JObject arguments)
        {
            EnsureProjectActionProperties(arguments, "projectUniqueId", "projectPath", "kind", "id", "format");
            var project = context.ProjectAccess;
            var generation = _requirementWordExportService.Generate(project.Project, project.User,
                arguments["kind"]?.Value<string>(), arguments["id"]?.Value<int>() ?? 0, arguments["format"]?.Value<string>());
            if (generation.Artifact is null)
            {
                // Only UnsupportedFormat gets its own message. Every other code with a null
                // artifact is reported as an unavailable scope.
                throw generation.Code == RequirementWordExportCode.UnsupportedFormat
                    ? new McpInvalidParamsException("The requested requirements export format is unsupported.")
                    : new McpInvalidParamsException("The requested requirements export scope is unavailable.");
            }
            // The ticket is issued for the actor from CreateAuthorization, so the stored artifact
            // is tied to that caller. A null ticket is reported as exceeding the protected
            // resource size limit.
            var ticket = _requirementWordExportTicketStore.Issue(CreateAuthorization(context).Actor, generation.Artifact);
            if (ticket is null)
            {
                throw new McpInvalidParamsException("The generated requirements export exceeds the protected resource size limit.");
            }
            // The URI embeds the ticket token. That is why the agent help below warns against
            // logging it.
            var resourceUri = "garravio://exports/requirements-word/" + ticket.Token;
            // Length and sha256 come from the generated artifact, so the client can check the blob
            // it later reads. No content bytes are placed in this object.
            var result = new JObject
            {
                ["capabilityId"] = "project.requirement.word-export",
                ["target"] = new JObject
                {
                    ["kind"] = generation.Artifact.Target.Kind,
                    ["id"] = generation.Artifact.Target.Id,
                    ["chapterCount"] = generation.Artifact.Target.ChapterCount
                },
                ["fileName"] = generation.Artifact.FileName,
                ["format"] = generation.Artifact.Format,
                ["mimeType"] = generation.Artifact.ContentType,
                ["length"] = generation.Artifact.Content.Length,
                ["sha256"] = generation.Artifact.Sha256,
                ["expiresAtUtc"] = ticket.ExpiresAtUtc,
                ["resourceUri"] = resourceUri
            };
            // Attaches agent guidance: read the resource once, verify the hash, and generate a new
            // export after expiry or consumption.
            return WithAgentHelp(result, new McpAgentHelp
            {
                Description = "Permission-checked requirements document metadata. No document bytes or requirements text are included in this tool result.",
                RecommendedNextSteps = new[] { "Call resources/read once with URI " + resourceUri + " and verify the returned blob against sha256." },
                RelatedFunctions = new[] { "resources/read", "garravio_project_query" },
                BestPractices = new[] { "Do not log resourceUri or the returned blob.", "Generate a new export after expiry or consumption." }
            });
        }
        /// <summary>
        /// Dispatches on action. "read" returns the feedback for testRunId and "preview" returns a
        /// preview. Any other action value falls through to Export. A new ResultFeedbackService is
        /// created on every call.
        /// </summary>
        static JObject ResultFeedbackCall(McpAccessContext context, JObject arguments, string action)
        {
            var project = context.ProjectAccess;
            var service = new ResultFeedbackService();
            if (action == "read")
                return JObject.FromObject(service.Read(project.Project, project.User, arguments.Value<int>("testRunId")));
            // Optional text fields default to empty strings and includeResultText defaults to
            // false, so the service always receives non-null values for them.
            var request = new ResultFeedbackRequest
            {
                TestRunId = arguments.Value<int>("testRunId"), ResultItemIds = arguments["resultItemIds"].Values<int>().ToArray(),
                Recipient = arguments.Value<string>("recipient") ?? "", Subject = arguments.Value<string>("subject") ?? "",
                Message = arguments.Value<string>("message") ?? "", ExternalReference = arguments.Value<string>("externalReference") ?? "",
                IncludeResultText = arguments.Value<bool?>("includeResultText") ?? false,
                ExpectedFingerprint = arguments.Value<string>("expectedFingerprint") ?? ""
            };
            // The export culture comes from the language argument, defaulting to "en". An unknown
            // culture name makes GetCultureInfo throw CultureNotFoundException.
            return action == "preview" ? JObject.FromObject(service.Preview(project.Project, project.User, request))
                : JObject.FromObject(service.Export(project.Project, project.User, request, arguments.Value<string>("format"),
                    null, System.Globalization.CultureInfo.GetCultureInfo(arguments.Value<string>("language") ?? "en")));
        }
        /// <summary>
        /// Works in two modes. "prepare" returns a draft carrying a request id and the fields and
        /// attachments. "create" files the issue, or links an existing issue reference, for the
        /// given run and test case. Both modes require a personal write actor.
        /// </summary>
        JObject ResultIssue(McpAccessContext context, JObject arguments)
        {
            var access = PersonalWriteActor(context);
            var runId = arguments.Value<int>("testRunId"); var caseId = arguments.Value<int>("testCaseId");
            var service = new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectWorkflowService();
            // Inside this block, ArgumentException from the service is reported as
            // ValidationFailed, and a lock conflict is reported as ConcurrencyConflict.
            try
            {
                if (arguments.Value<string>("mode") == "prepare")
                {
                    var draft = service.PrepareResultIssue(access.Project, access.User, runId, caseId,
                        arguments.Value<string>("stepKind"), arguments.Value<int?>("stepIndex"),
                        arguments.Value<string>("observation"), arguments.Value<string>("quickDraftJson"));
                    // Any draft code other than Succeeded is translated by ResultIssueFailure.
                    if (draft.Code != SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectWorkflowCode.Succeeded)
                        throw ResultIssueFailure(draft.Code);
                    return JObject.FromObject(new ResultIssueApiDraft(draft.RequestId, draft.Fields,
                        draft.Attachments, draft.CanAttach, draft.AttachmentsRequired));
                }
                // Any mode other than "prepare" or "create", a missing or unparseable requestId,
                // or the empty GUID is rejected as ValidationFailed. The parsed GUID is passed on
                // as the creation key.
                if (arguments.Value<string>("mode") != "create" ||
                    !Guid.TryParse(arguments.Value<string>("requestId"), out var key) || key == Guid.Empty)
                    throw new AiActionException(AiActionErrorCode.ValidationFailed);
                // Fields and attachmentIds are optional and default to empty arrays.
                var fields = arguments["fields"]?.ToObject<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectFieldValue[]>()
                    ?? [];
                var attachments = arguments["attachmentIds"]?.ToObject<int[]>() ?? [];
                // allowParallel is always false from this tool.
                var receipt = service.CreateFromResult(access.Project, access.User, runId, caseId, key, fields, attachments,
                    existingIssueReference: arguments.Value<string>("existingIssueReference"), allowParallel: false);
                // Only the Invalid outcome is an error. Every other outcome is returned, with its
                // declared name, together with the issue id, URL, result id and the
                // incomplete-attachments flag.
                if (receipt.Outcome == SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.ResultIssueOutcome.Invalid)
                    throw ResultIssueFailure(receipt.Code);
                return JObject.FromObject(new ResultIssueApiReceipt(receipt.Outcome.DeclaredName(), receipt.IssueDisplayId,
                    receipt.IssueUrl, receipt.ResultId, receipt.AttachmentsIncomplete));
            }
            catch (ArgumentException exception) { throw new AiActionException(AiActionErrorCode.ValidationFailed, exception); }
            catch (SybeNix.Runtime.Code.BusinessLogic.Locking.LockException exception) { throw new AiActionException(AiActionErrorCode.ConcurrencyConflict, exception); }
        }
        /// <summary>
        /// Maps workflow codes to action errors. OwnerNotFound and Denied both become NotFound, so
        /// the caller cannot tell a missing owner from a denial. The three provider configuration
        /// codes become Unavailable, MultipleLinksDenied becomes ConcurrencyConflict, and every
        /// other code becomes ValidationFailed.
        /// </summary>
        static AiActionException ResultIssueFailure(
            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectWorkflowCode code) => new(code switch
            {
                SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectWorkflowCode.OwnerNotFound or
                SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectWorkflowCode.Denied => AiActionErrorCode.NotFound,
                SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectWorkflowCode.ProviderDisabled or
                SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectWorkflowCode.ProviderNotConfigured or
                SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectWorkflowCode.ProviderProjectNotConfigured => AiActionErrorCode.Unavailable,
                SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectWorkflowCode.MultipleLinksDenied => AiActionErrorCode.ConcurrencyConflict,
                _ => AiActionErrorCode.ValidationFailed
            });
        /// <summary>
        /// Global admin key callers get NotFound. planId and runId are optional filters, each
        /// checked by ReadRetestFilter.
        /// </summary>
        static JObject ReadRetestReady(McpProjectAccessContext access, JObject arguments)
        {
            if (access.AuthenticatedViaGlobalAdminKey) throw new AiActionException(AiActionErrorCode.NotFound);
            return JObject.FromObject(new ApiOk<System.Collections.Generic.IReadOnlyList<RetestReadyItem>>(
                RetestReadinessService.Read(access.Project, access.User,
                    ReadRetestFilter(arguments, "planId"), ReadRetestFilter(arguments, "runId"), true)));
        }
        /// <summary>
        /// An absent property yields null, meaning no filter. Otherwise the token must be a JSON
        /// integer that parses with NumberStyles.None and is positive. For example, 7 yields 7; "7"
        /// fails because it is a string token; 0 and -3 fail; and 3000000000 fails because
        /// int.TryParse overflows.
        /// </summary>
        static int? ReadRetestFilter(JObject arguments, string name)
        {
            if (!arguments.TryGetValue(name, out var token)) return null;
            if (token.Type != JTokenType.Integer || !int.TryParse(token.ToString(), System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out var value) || value <= 0) throw new AiActionException(AiActionErrorCode.ValidationFailed);
            return value;
        }
        /// <summary>
        /// EnsureOnly limits the arguments to the four listed properties, and inactive users are
        /// rejected before any operation runs.
        /// </summary>
        JObject ReusableTestSteps(McpAccessContext context, JObject arguments)
        {
            EnsureOnly(arguments, "operation", "blockID", "testCaseVariantID", "includeArchived");
            var access = context.ProjectAccess;
            if (!access.User.IsActive) throw new UnauthorizedAccessException();
            // blockID defaults to an empty string. The "list" and "composition" operations ignore
            // it.
            var blockId = arguments["blockID"]?.Value<string>() ?? "";
            // "detail" combines the block, its revisions and its usages, fetched in three separate
            // calls. "composition" looks up the variant, using id 0 when testCaseVariantID is
            // missing, and throws ReusableTestStepException("NotFound") when the lookup returns
            // null. Any other operation throws ArgumentException.
            object result = arguments["operation"]?.Value<string>() switch
            {
                "list" => new ApiOk<ReusableTestStepBlock[]>(ReusableTestStepService.List(
                    access.Project, access.User, arguments["includeArchived"]?.Value<bool>() ?? false)),
                "detail" => new { block = ReusableTestStepService.Get(access.Project, access.User, blockId),
                    revisions = ReusableTestStepService.Revisions(access.Project, access.User, blockId),
                    usages = ReusableTestStepService.Usages(access.Project, access.User, blockId) },
                "composition" => ReusableTestStepService.GetComposition(access.Project.TestCaseManager
                    .GetTestCaseVariantByID(arguments["testCaseVariantID"]?.Value<int>() ?? 0)
                    ?? throw new ReusableTestStepException("NotFound"), access.User),
                _ => throw new ArgumentException("Unknown reusable steps operation.")
            };
            // The result is an ApiOk wrapper, an anonymous object or the composition, depending on
            // the operation, and is serialized as-is.
            return JObject.FromObject(result);
        }
        /// <summary>
        /// Reads assignment context for exactly one test run. itemKind must be "test-run", and
        /// itemId must be a JSON integer token from 1 to int.MaxValue.
        /// </summary>
        JObject ReadRunAssignmentContext(McpAccessContext context, JObject arguments)
        {
            var access = PersonalWriteActor(context);
            EnsureProjectActionProperties(arguments, "capabilityId", "itemId", "itemKind", "projectUniqueId", "projectPath");
            // itemId is read as a long, so out-of-range values are rejected instead of
            // overflowing. For example, 2147483648 fails the pattern, while 2147483647 passes.
            if (arguments.Value<string>("itemKind") != "test-run" || arguments["itemId"]?.Type != JTokenType.Integer ||
                arguments.Value<long?>("itemId") is not (>= 1 and <= int.MaxValue)) throw new AiActionException(AiActionErrorCode.ValidationFailed);
            var result = PlannedCaseAssignments.Read(access.Project, access.User, new[] { arguments.Value<int>("itemId") });
            // A null result from the service is reported as NotFound.
            return result is null ? throw new AiActionException(AiActionErrorCode.NotFound) : JObject.FromObject(result);
        }
        /// <summary>
        /// Each selection row supplies a caseId, a runId and the assignment the caller expects to
        /// be current. The service can then report ExpectationChanged when the stored assignment
        /// differs.
        /// </summary>
        JObject AssignRunCases(McpAccessContext context, JObject arguments)
        {
            var access = PersonalWriteActor(context);
            var selection = arguments["selection"].Cast<JObject>().Select(row => new PlannedCaseAssignmentSelection(
                row.Value<int>("caseId"), row.Value<int>("runId"), ReadExpectedAssignment(row["expected"]))).ToArray();
            // recipientUserId is optional and passed as null when absent.
            var result = PlannedCaseAssignments.Assign(access.Project, access.User, selection, arguments.Value<int?>("recipientUserId"));
            // Assigned and AlreadyAssigned both succeed, and the changed flag tells them apart.
            // Forbidden is reported as NotFound. StaleTarget and ExpectationChanged become
            // ConcurrencyConflict, and any other outcome becomes ValidationFailed.
            return result.Outcome switch
            {
                PlannedCaseAssignmentOutcome.Assigned or PlannedCaseAssignmentOutcome.AlreadyAssigned => new JObject
                { ["outcome"] = result.Outcome.DeclaredName(), ["changed"] = result.Changed },
                PlannedCaseAssignmentOutcome.Forbidden => throw new AiActionException(AiActionErrorCode.NotFound),
                PlannedCaseAssignmentOutcome.Unavailable => throw new AiActionException(AiActionErrorCode.ProtocolLimit, SybeNix.WebMvcApplication.Localization.RunAssignmentRes.Get("UpgradeRequired")),
                PlannedCaseAssignmentOutcome.StaleTarget or PlannedCaseAssignmentOutcome.ExpectationChanged => throw new AiActionException(AiActionErrorCode.ConcurrencyConflict),
                _ => throw new AiActionException(AiActionErrorCode.ValidationFailed)
            };
        }
        /// <summary>
        /// An explicit JSON null means no assignment is expected. A missing "expected" property is
        /// not JSON null and not an object, so it throws ValidationFailed. An object needs an
        /// assignedUtc that DateTimeOffset can parse. Its instant is stored as a UTC DateTime
        /// together with userId and assignedByUserId.
        /// </summary>
        static PlannedCaseAssignment? ReadExpectedAssignment(JToken token) =>
            token?.Type == JTokenType.Null ? null
            : token is JObject value && DateTimeOffset.TryParse(value.Value<string>("assignedUtc"),
                System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var assigned)
                ? new PlannedCaseAssignment(value.Value<int>("userId"), assigned.UtcDateTime, value.Value<int>("assignedByUserId"))
                : throw new AiActionException(AiActionErrorCode.ValidationFailed);
        /// <summary>
        /// Global admin key callers get NotFound, as does a plan for which the service returns
        /// null. Rows are passed through unchanged inside RunWorkloadReceipt.
        /// </summary>
        static JObject ReadRunWorkload(McpProjectAccessContext access, JObject arguments)
        {
            if (access.AuthenticatedViaGlobalAdminKey) throw new AiActionException(AiActionErrorCode.NotFound);
            var result = PlannedCaseAssignments.ReadWorkload(access.Project, access.User, arguments.Value<int>("planId"));
            return result is null ? throw new AiActionException(AiActionErrorCode.NotFound)
                : JObject.FromObject(new RunWorkloadReceipt(result.PlanId, result.PlanTitle, result.Rows));
        }
        /// <summary>
        /// Requires an active HTTP request scope and throws InvalidOperationException outside one.
        /// It rejects the global admin key, an enabled demo AI budget and shared demo visitors, all
        /// with NotFound. The async visitor check is awaited synchronously.
        /// </summary>
        McpProjectAccessContext PersonalWriteActor(McpAccessContext context)
        {
            var httpContext = _httpContextAccessor.HttpContext ?? throw new InvalidOperationException("Request scope required.");
            var access = context.ProjectAccess;
            if (access.AuthenticatedViaGlobalAdminKey || httpContext.RequestServices.GetRequiredService<DemoAiBudgetOptions>().Enabled ||
                PublicDemoAccessMiddleware.IsSharedVisitorAsync(httpContext).GetAwaiter().GetResult())
                throw new AiActionException(AiActionErrorCode.NotFound);
            return access;
        }
        /// <summary>
        /// Follows the same checks as ReadRunAssignmentContext, except that the itemId token is not
        /// required to be a JSON integer type.
        /// </summary>
        JObject ReadHandoverContext(McpAccessContext context, JObject arguments)
        {
            var access = PersonalWriteActor(context);
            EnsureProjectActionProperties(arguments, "capabilityId", "itemId", "itemKind", "projectUniqueId", "projectPath");
            if (arguments.Value<string>("itemKind") != "test-run" ||
                arguments.Value<long?>("itemId") is not (>= 1 and <= int.MaxValue)) throw new AiActionException(AiActionErrorCode.ValidationFailed);
            // A null handover context is reported as NotFound.
            var result = RunHandoverService.ReadContext(access.Project, access.User, arguments.Value<int>("itemId"));
            return result is null ? throw new AiActionException(AiActionErrorCode.NotFound) : JObject.FromObject(result);
        }
    }
}
