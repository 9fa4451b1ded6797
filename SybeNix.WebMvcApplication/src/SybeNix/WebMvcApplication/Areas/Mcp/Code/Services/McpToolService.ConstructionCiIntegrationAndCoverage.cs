/*
 * Implements three MCP tool handlers, for CI integration operations, object comments and coverage
 * matrix reads, and the constructor that stores the injected services they and the other handlers
 * use. Each handler reads its inputs from a JObject of arguments and takes the project and user
 * from the access context. It calls a project business service and returns that result serialized
 * with JObject.FromObject. Exceptions the services throw are rethrown as AiActionException, with
 * an error code chosen from the exception's type. The CI and comment paths resolve services or a
 * logger from the current HttpContext, so they need an active request scope; the coverage read
 * falls back to CancellationToken.None when there is none.
 */
using System;
using System.Threading;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.Comments;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Coverage;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Glossary;
using SybeNix.WebMvcApplication.Code.AI.Investigations;
using SybeNix.WebMvcApplication.Code.AI.QualityLenses;
using SybeNix.WebMvcApplication.Code.AI.QuestionPacks;
using SybeNix.WebMvcApplication.Code.AI.Workbenches;
using SybeNix.WebMvcApplication.Code.CiIntegration;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;
namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    /// <summary>
    /// Executes MCP tools through the request pipeline already used by MVC actions and API
    /// controllers, performing authorization, project context resolution, and business-service invocation.
    /// </summary>
    public sealed partial class McpToolService
    {
        public McpToolService(
            McpToolCatalog catalog,
            McpTestLibraryExportService testLibraryExportService,
            McpProjectKnowledgeService projectKnowledgeService,
            AiProjectActionService projectActionService,
            IAiWorkbenchRouter workbenchRouter,
            IAiWorkbenchLaunchTicketService workbenchLaunchTickets,
            AiWorkbenchResultReader workbenchResultReader,
            IQualityLensStore qualityLensStore,
            QualityLensExecutionService qualityLensExecution,
            QualityFlightRecorderService qualityFlightRecorder,
            AiAccessEvaluator aiAccessEvaluator,
            ProjectGlossaryResolutionService glossaryResolutionService,
            AiInvestigationExecutionService investigationService,
            AiQuestionPackRunner questionPackRunner,
            AiActionAttachmentStagingService actionAttachmentStagingService,
            RequirementWordExportService requirementWordExportService,
            RequirementWordExportTicketStore requirementWordExportTickets,
            IWebHostEnvironment environment,
            IHttpContextAccessor overviewHttpContext,
            IViewRenderService overviewViewRenderer,
            ILogger<McpToolService> overviewLogger)
        {
            this._catalog = catalog;
            this._testLibraryExportService = testLibraryExportService;
            this._projectKnowledgeService = projectKnowledgeService;
            this._aiActionService = projectActionService;
            this._aiWorkbenchRouter = workbenchRouter;
            this._aiWorkbenchLaunchTickets = workbenchLaunchTickets;
            this._aiWorkbenchResults = workbenchResultReader;
            this._aiQualityLensStore = qualityLensStore;
            this._aiQualityLensExecution = qualityLensExecution;
            this._aiFlightRecorder = qualityFlightRecorder;
            this._aiAccessEvaluator = aiAccessEvaluator;
            this._aiGlossaryResolution = glossaryResolutionService;
            this._aiInvestigationExecution = investigationService;
            this._aiQuestionPackRunner = questionPackRunner;
            this._aiActionAttachmentStaging = actionAttachmentStagingService;
            this._requirementWordExportService = requirementWordExportService;
            this._requirementWordExportTicketStore = requirementWordExportTickets;
            this._environment = environment;
            this._httpContextAccessor = overviewHttpContext;
            this._viewRenderService = overviewViewRenderer;
            this._logger = overviewLogger;
            // Assigned as a delegate, so each call builds a new UserLdapRoleRuleService for the
            // project and actor it is given.
            this.LdapRoleRuleServiceFactory = (project, actor) => new UserLdapRoleRuleService(project, actor);
        }

        /// <summary>
        /// Executes a CI integration operation on behalf of the project access key.
        /// </summary>
        private JObject CiIntegrationCall(
            McpAccessContext context,
            JObject arguments,
            string operation)
        {
            // Local helpers that read arguments only when a case needs them; a missing or
            // malformed id makes Guid.Parse throw, and that exception is not a
            // CiIntegrationException, so the catch below does not translate it.
            Guid Id(string key) => Guid.Parse(arguments.Value<string>(key)!);
            // Only the preview and repreview cases evaluate this, so other operations do not need
            // a "mappings" array.
            AutomationImportMapping[] Mappings() => arguments["mappings"]!.ToObject<AutomationImportMapping[]>()!;
            var access = context.ProjectAccess;
            var request = this._httpContextAccessor.HttpContext ?? throw new InvalidOperationException("Request scope required.");
            var ci = request.RequestServices.GetRequiredService<CiIntegrationService>();
            // Attributes every CI call to the access key, e.g. key id "k1" gives actor "mcp:k1".
            string actor = "mcp:" + access.KeyId;
            // Only connections, status and receipt skip the write checks; every other name,
            // including an unknown one, must first pass the read-only and "project.ci.<operation>"
            // capability checks, e.g. "project.ci.preview", so an unknown operation without write
            // rights fails as ReadOnly or Forbidden instead of Invalid.
            if (operation is not "connections" and not "status" and not "receipt")
            {
                if (!context.AreProjectWritesEnabled)
                    throw new AiActionException(AiActionErrorCode.ReadOnly);
                if (!context.CanWriteCapability("project.ci." + operation))
                    throw new AiActionException(AiActionErrorCode.Forbidden);
            }
            // Start and commit need an explicit confirmed flag of true; an absent, null or false
            // value is rejected as Invalid before any service call.
            if (operation is "start" or "commit")
            {
                if (arguments.Value<bool?>("confirmed") != true)
                    throw new AiActionException(AiActionErrorCode.Invalid);
            }
            try
            {
                switch (operation)
                {
                    case "connections":
                        return new JObject
                        {
                            ["items"] = JArray.FromObject(ci.ListConnections(
                                access.Project, access.User, arguments.Value<int>("testRunId")))
                        };
                    case "status":
                        return JObject.FromObject(ci.ReadOperation(
                            access.Project, access.User, Id("operationId"), actor));
                    case "start":
                        // The async service calls are blocked on with GetAwaiter().GetResult(),
                        // which rethrows the original exception rather than an AggregateException,
                        // so a CiIntegrationException still reaches the catch; the request's abort
                        // token is passed so a dropped client can cancel the work.
                        return JObject.FromObject(ci.StartAsync(
                            access.Project, access.User,
                            Id("connectionId"), arguments.Value<int>("testRunId"),
                            Id("operationId"), actor, request.RequestAborted).GetAwaiter().GetResult());
                    case "refresh":
                        return JObject.FromObject(ci.RefreshAsync(
                            access.Project, access.User, Id("operationId"), actor, request.RequestAborted)
                            .GetAwaiter().GetResult());
                    case "preview":
                        return JObject.FromObject(ci.PreviewArtifactAsync(
                            access.Project, access.User,
                            Id("connectionId"), arguments.Value<int>("testRunId"),
                            arguments.Value<long>("buildNumber"), Id("importId"), Mappings(),
                            actor, request.RequestAborted).GetAwaiter().GetResult());
                    case "repreview":
                        // Repreview takes a preview token and a fresh set of mappings instead of a
                        // connection, run and build number.
                        return JObject.FromObject(ci.Repreview(
                            access.Project, access.User, arguments.Value<string>("previewToken")!,
                            Mappings(), actor));
                    case "receipt":
                        return JObject.FromObject(ci.ReadOutcome(
                            access.Project, access.User, Id("importId"), actor));
                    case "commit":
                        // Commit is identified only by the preview token, together with the
                        // project, user and actor.
                        return JObject.FromObject(ci.Commit(
                            access.Project, access.User,
                            arguments.Value<string>("previewToken")!, actor));
                    case "discard":
                        ci.DiscardArtifact(access.Project, access.User, Id("importId"), actor);
                        // Discard returns no service result, so a fixed acknowledgement object is
                        // built.
                        return new JObject { ["discarded"] = true };
                    default:
                        throw new AiActionException(AiActionErrorCode.Invalid);
                }
            }
            catch (CiIntegrationException exception)
            {
                // Only CiIntegrationException is translated here; every such error becomes
                // Invalid, with its Code selecting the localized message and the original kept as
                // the inner exception.
                throw new AiActionException(AiActionErrorCode.Invalid,
                    CiIntegrationLocalization.Get(exception.Code), exception);
            }
        }

        /// <summary>
        /// Reads or adds a project object comment through the same path as the project comment
        /// controller. Add operations act as the personal write actor; reads act as the project key owner.
        /// </summary>
        private JObject Comment(McpAccessContext context, JObject args, bool add)
        {
            // Adding resolves its access through PersonalWriteActor, while reading uses the
            // project access directly; in both cases a global admin key is refused on the next
            // line.
            var access = add ? PersonalWriteActor(context) : context.ProjectAccess;
            if (access.AuthenticatedViaGlobalAdminKey)
                throw new AiActionException(AiActionErrorCode.AccessDenied);
            var target = new ObjectCommentTarget(args.Value<string>("kind")!, args.Value<int>("id"));
            try
            {
                if (add)
                {
                    // The whole arguments object is deserialized as the comment request, so its
                    // fields come from the same JSON that supplied kind and id; a null result is
                    // Invalid.
                    var request = args.ToObject<ObjectCommentsController.CommentRequest>()
                        ?? throw new AiActionException(AiActionErrorCode.Invalid);
                    return JObject.FromObject(ObjectCommentsController.AddComment(
                        access.Project, access.User, target, request));
                }
                var commentId = args.Value<string>("commentId");
                // An absent commentId reads with no reply parent; a malformed one makes Guid.Parse
                // throw FormatException, which the catch below turns into Invalid.
                Guid? replyParentId = commentId == null ? null : Guid.Parse(commentId);
                return JObject.FromObject(ObjectCommentService.Read(
                    access.Project, access.User, target,
                    args.Value<int?>("offset") ?? 0, replyParentId, args.Value<int?>("activityOffset") ?? 0));
            }
            catch (Exception exception) when (
                exception is UnauthorizedAccessException
                or ArgumentException
                or InvalidOperationException
                or FormatException)
            {
                // The rejection is logged at information level through a logger resolved from the
                // request services rather than the injected one, which needs a current
                // HttpContext.
                this._httpContextAccessor.HttpContext!.RequestServices.GetRequiredService<ILogger<McpToolService>>().LogInformation(
                    exception,
                    "Comment API operation rejected for {ObjectKind} {ObjectId}.",
                    target.Kind, target.Id);
                // The upgrade-required case is tested before the generic mapping so it gets its
                // own code and localized text instead of Conflict or Invalid.
                if (exception is ProjectSchemaUpgradeRequiredException)
                    throw new AiActionException(
                        AiActionErrorCode.ProjectUpgradeRequired, WorkflowText.AdminWeb_ProjectUpgradeRequired, exception);
                // UnauthorizedAccessException maps to AccessDenied and InvalidOperationException
                // to Conflict; ArgumentException, including derived types such as
                // ArgumentNullException, and FormatException map to Invalid.
                throw new AiActionException(exception is UnauthorizedAccessException
                    ? AiActionErrorCode.AccessDenied
                    : exception is InvalidOperationException
                        ? AiActionErrorCode.Conflict
                        : AiActionErrorCode.Invalid);
            }
        }

        /// <summary>
        /// Reads the coverage matrix for the key's project, refusing global admin keys, validating
        /// the optional release id and the filter, and treating a null matrix as denied access.
        /// </summary>
        private JObject ReadCoverageMatrix(McpProjectAccessContext access, JObject arguments)
        {
            if (access.AuthenticatedViaGlobalAdminKey)
                throw new AiActionException(AiActionErrorCode.AccessDenied);
            Guid? releaseId = null;
            string? releaseValue = arguments.Value<string>("releaseId");
            if (releaseValue is not null)
            {
                // A present releaseId must parse to a non-empty Guid, e.g. "abc" or the all-zero
                // Guid both give Invalid; an absent one leaves releaseId null.
                if (!Guid.TryParse(releaseValue, out Guid parsedReleaseId) || parsedReleaseId == Guid.Empty)
                    throw new AiActionException(AiActionErrorCode.Invalid);
                releaseId = parsedReleaseId;
            }
            // The filter text is converted by CoverageMatrixService.TryFilter, and a value it
            // rejects fails the call as Invalid before any matrix is read.
            if (!CoverageMatrixService.TryFilter(arguments.Value<string>("filter"), out CoverageFilter filter))
                throw new AiActionException(AiActionErrorCode.Invalid);
            // A new service instance is used per call, and the request's abort token is passed
            // when a request exists, otherwise CancellationToken.None.
            CoverageMatrix? matrix = new CoverageMatrixService().Read(
                access.Project, access.User, releaseId, filter,
                this._httpContextAccessor.HttpContext?.RequestAborted ?? CancellationToken.None,
                arguments.Value<bool>("fromTicketSystem"));
            // The service signals no result with null, which is reported as AccessDenied rather
            // than as an empty matrix.
            return matrix is null ? throw new AiActionException(AiActionErrorCode.AccessDenied) : JObject.FromObject(matrix);
        }
    }
}
