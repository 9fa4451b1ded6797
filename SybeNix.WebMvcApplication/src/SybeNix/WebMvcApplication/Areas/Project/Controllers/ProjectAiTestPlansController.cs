/*
 * Serves the project AI test-plan pages: a list and editor, save, delete and Markdown export.
 * Every action first calls GetContextAsync, which resolves the current project and user, checks
 * roles (and edit rights for mutations) and asks the AI access evaluator; a non-null problem
 * result is returned unchanged. Loading and persisting plans is left to the editor service, while
 * this controller turns its results into redirects with toast messages. After a successful save or
 * delete it writes an audit event whose failure is logged instead of failing the request.
 */
using System.Globalization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestPlanning;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestPlanning;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// The "project" policy guards every action; the role and AI-access checks that follow are made per
/// request in GetContextAsync.
/// </summary>
[Authorize(Policy = "project")]
[Route("project/ai-test-plans")]
[Area("Project")]
public sealed class ProjectAiTestPlansController : ProjectMvcBaseController
{
    private readonly ILogger<ProjectAiTestPlansController> logger;
    private readonly AiAccessEvaluator accessEvaluator;
    private readonly ProjectAiTestPlanningEditorService service;
    /// <summary>
    /// Written only after a successful save or delete, through AuditBestEffortAsync.
    /// </summary>
    private readonly IAiAuditStore auditStore;

    public ProjectAiTestPlansController(
        ILogger<ProjectAiTestPlansController> logger,
        AiAccessEvaluator accessEvaluator,
        ProjectAiTestPlanningEditorService service,
        IAiAuditStore auditStore)
    {
        this.logger = logger;
        this.accessEvaluator = accessEvaluator;
        this.service = service;
        this.auditStore = auditStore;
    }

    [HttpGet("")]
    public async Task<IActionResult> Index(
        [FromQuery] Guid? edit = null,
        [FromQuery] Guid? newForContext = null,
        CancellationToken cancellationToken = default)
    {
        // Viewing passes false, so the view role alone is enough and edit rights are not required.
        var (project, user, problem) = await GetContextAsync(false, cancellationToken);
        if (problem != null)
        {
            return problem;
        }

        // The manage flag is computed here, from role plus project-settings rights, and handed to
        // the service; edit and newForContext may both be null.
        var model = await this.service.CreateModelAsync(
            project!,
            user!,
            CanManage(project!, user!),
            edit,
            newForContext,
            cancellationToken);

        // When the service cannot find the requested editor, the request answers 404 instead of
        // rendering an empty page.
        return model.RequestedEditorNotFound ? NotFound() : View("~/Areas/Project/Views/ProjectAiTestPlans/Index.cshtml", model);
    }

    [HttpPost("save")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(
        ProjectAiTestPlanSaveRequest request,
        CancellationToken cancellationToken)
    {
        // Mutations pass true, so a user who may only view gets the same 404 as an outsider.
        var (project, user, problem) = await GetContextAsync(true, cancellationToken);
        if (problem != null)
        {
            return problem;
        }

        // Failed model binding is rejected before the service is called and sends the user back to
        // the plain list.
        if (!this.ModelState.IsValid)
        {
            ToastNotification.Error(ProjectAiTestPlanningLocalization.InvalidRequest);
            return RedirectToAction(nameof(Index));
        }

        var result = await this.service.SaveAsync(project!, user!, request, cancellationToken);
        if (!result.IsSuccess)
        {
            ToastNotification.Error(MutationError(result.Code));
            // An existing plan reopens its editor after a failure. A new plan has Guid.Empty, so
            // there is no id to reopen and null route values lead to the plain list.
            return RedirectToAction(nameof(Index), request.Id == Guid.Empty ? null : new { edit = request.Id });
        }

        // Auditing happens only after a successful save and before the success toast and redirect.
        await this.AuditBestEffortAsync(
            "ai-test-plan-saved",
            project!,
            user!,
            result,
            cancellationToken);
        ToastNotification.Erfolg(ProjectAiTestPlanningLocalization.Saved);
        // The redirect uses result.PlanId instead of request.Id, so a newly created plan opens
        // under the id it was just given.
        return RedirectToAction(nameof(Index), new { edit = result.PlanId });
    }

    [HttpPost("delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(
        ProjectAiTestPlanDeleteRequest request,
        CancellationToken cancellationToken)
    {
        var (project, user, problem) = await GetContextAsync(true, cancellationToken);
        if (problem != null)
        {
            return problem;
        }

        // Unlike SaveAsync, this call is synchronous and receives neither the user nor the
        // cancellation token.
        var result = this.service.Delete(project!, request);
        if (!result.IsSuccess)
        {
            ToastNotification.Error(MutationError(result.Code));
            return RedirectToAction(nameof(Index));
        }

        await this.AuditBestEffortAsync(
            "ai-test-plan-deleted",
            project!,
            user!,
            result,
            cancellationToken);
        ToastNotification.Erfolg(ProjectAiTestPlanningLocalization.Deleted);
        return RedirectToAction(nameof(Index));
    }

    /// <summary>
    /// A plan the user may see, as Markdown (RuntimeWebMain.AI's exporter): its sections, test plans, data gaps
    /// and sources under the page's headings.
    /// </summary>
    [HttpGet("{id:guid}/export")]
    public async Task<IActionResult> Export([FromRoute] Guid id, CancellationToken cancellationToken)
    {
        var (project, user, problem) = await GetContextAsync(false, cancellationToken);
        if (problem != null)
        {
            return problem;
        }

        var plan = await this.service.GetVisiblePlanAsync(project!, user!, id, cancellationToken);
        if (plan == null)
        {
            return NotFound();
        }

        // Nine code and text pairs, one for each stored plan field; ExportSection turns each pair
        // into the localized section handed to the exporter.
        var sections = new (string Code, string Content)[]
        {
            ("goals", plan.Goals), ("in_scope", plan.InScope), ("out_of_scope", plan.OutOfScope), ("test_types", plan.TestTypes),
            ("environments", plan.Environments), ("risks", plan.Risks), ("assumptions", plan.Assumptions),
            ("entry", plan.EntryCriteria), ("exit", plan.ExitCriteria),
        };
        // Only selected packages are exported, and sources and data-gap codes are mapped to
        // localized text. The timestamp is taken in UTC at request time.
        var markdown = new RuntimeWebMain.AI.TestPlanning.ProjectAiTestPlanMarkdownExporter().Export(new(
            plan.Title,
            ProjectAiTestPlanningLocalization.Status(plan.Status),
            string.Format(System.Globalization.CultureInfo.CurrentUICulture, ProjectAiTestPlanningLocalization.ReleaseContext, plan.ReleaseContextTitle),
            ProjectAiTestPlanningLocalization.ExportGenerated,
            DateTime.UtcNow,
            sections.Select(section => ProjectAiTestPlanningLocalization.ExportSection(section.Code, section.Content)).ToArray(),
            ProjectAiTestPlanningLocalization.Packages,
            plan.Packages.Where(package => package.IsSelected).Select(package => package.Title).ToArray(),
            ProjectAiTestPlanningLocalization.Sources,
            plan.Sources.Select(source => new RuntimeWebMain.AI.TestPlanning.ProjectAiTestPlanExportSource(
                ProjectAiTestPlanningLocalization.SourceKind(source.Kind), source.Title, source.ObservedUtc)).ToArray(),
            ProjectAiTestPlanningLocalization.DataGaps,
            plan.DataGapCodes.Select(ProjectAiTestPlanningLocalization.DataGap).ToArray(),
            ProjectAiTestPlanningLocalization.Missing));
        // Characters invalid in file names become '_'. For example, "Release 2/3" gives "Release
        // 2_3.md", because '/' is invalid on every platform.
        var fileName = string.Concat(plan.Title.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c)) + ".md";
        // Encoding.GetBytes writes no byte-order mark; the charset is declared in the content type
        // instead.
        return File(System.Text.Encoding.UTF8.GetBytes(markdown), "text/markdown; charset=utf-8", fileName);
    }

    internal static bool CanViewProjectAiTestPlans(User? user)
    {
        // A null user is refused at once. Otherwise the decision rests on HasRole with the Planer
        // and Supervisor roles.
        return user != null && user.HasRole(UserRole.Planer, UserRole.Supervisor);
    }

    internal static bool CanManage(Project project, User user)
    {
        // Managing needs both the view role and the right to edit project settings for this
        // project.
        return CanViewProjectAiTestPlans(user) &&
               new ProjectUserActionsController(project, user).CanEditProjectSettings();
    }

    private async Task<(Project? project, User? user, IActionResult? problem)> GetContextAsync(
        bool requireManage,
        CancellationToken cancellationToken)
    {
        // The checks run in order: project, then user, then roles, then AI access. Each failure
        // stops the chain and returns what has been resolved so far.
        var project = this.GetCurrentProject();
        if (project == null)
        {
            return (null, null, ProjectNotFound());
        }

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
            return (project, null, UserNotFound());
        }

        // Missing rights produce 404 rather than 403, so the page looks as if it does not exist.
        if (!CanViewProjectAiTestPlans(user) || (requireManage && !CanManage(project, user)))
        {
            return (project, user, NotFound());
        }

        // The Execution action is asked even for read-only pages, so AI access must be allowed for
        // viewing too.
        var decision = await this.accessEvaluator.EvaluateAsync(
            project,
            user,
            AiAccessAction.Execution,
            true,
            cancellationToken);
        // A denied AI-access decision is also reported as 404.
        return decision.IsAllowed ? (project, user, null) : (project, user, NotFound());
    }

    private async Task AuditBestEffortAsync(
        string eventKind,
        Project project,
        User user,
        ProjectAiTestPlanMutationResult result,
        CancellationToken cancellationToken)
    {
        // Any exception other than cancellation is logged as a warning and swallowed. Cancellation
        // propagates, so an aborted request does not report success.
        try
        {
            var subject = AiAccessEvaluator.CreateSubject(project, user);
            await this.auditStore.WriteAsync(new AiAuditEvent
            {
                EventKind = eventKind,
                ScenarioId = "test-planning",
                UserReference = subject.ProjectUserReference,
                ProjectReference = subject.ProjectReference,
                Metadata = new Dictionary<string, string>
                {
                    ["contractVersion"] = 1.ToString(CultureInfo.InvariantCulture),
                    ["created"] = result.WasCreated.ToString(),
                },
            }, cancellationToken);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            this.logger.LogWarning(exception, "Could not write AI test-plan audit metadata.");
        }
    }

    private static string MutationError(string code)
    {
        // Codes not listed here, including empty ones, fall back to the generic invalid-request
        // message.
        return code switch
        {
            "conflict" => ProjectAiTestPlanningLocalization.Conflict,
            "not_found" => ProjectAiTestPlanningLocalization.NotFound,
            "invalid_stored_document" => ProjectAiTestPlanningLocalization.InvalidStoredDocument,
            _ => ProjectAiTestPlanningLocalization.InvalidRequest,
        };
    }
}
