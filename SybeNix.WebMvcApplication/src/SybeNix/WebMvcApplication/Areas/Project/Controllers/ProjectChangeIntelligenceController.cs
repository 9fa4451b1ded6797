/*
 * Serves the change-intelligence settings page and four form posts that save or delete manifests
 * and mappings. Each action first calls GetContext, which resolves project and user and returns a
 * ready-made denial on failure; the posts also require manage rights. Edits go to the editor
 * service, and CompleteMutationAsync turns its result into a toast and a redirect back to Index.
 * An audit event is written only after a successful mutation, and audit errors other than
 * cancellation are logged without changing the response.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/settings/change-intelligence")]
public sealed class ProjectChangeIntelligenceController : Code.Http.ProjectMvcBaseController
{
    private ILogger<ProjectChangeIntelligenceController> logger;
    private IAiAuditStore auditStore;
    private readonly ProjectChangeIntelligenceEditorService editor;

    public ProjectChangeIntelligenceController(ILogger<ProjectChangeIntelligenceController> logger, IAiAuditStore auditStore, ProjectChangeIntelligenceEditorService editor)
    {
        this.logger = logger;
        this.auditStore = auditStore;
        this.editor = editor;
    }

    [HttpGet("")]
    public IActionResult Index([FromQuery] Guid? editManifest = null, [FromQuery] Guid? editMapping = null)
    {
        (Runtime.Code.BusinessLogic.Projects.Project? project, Runtime.Code.BusinessLogic.UserManagement.User? user, var denied) = GetContext();
        if (denied != null)
        {
            return denied;
        }

        // Asking to open a manifest and a mapping editor in the same request is rejected with 400
        // before any model is built.
        if (editManifest.HasValue && editMapping.HasValue)
        {
            return BadRequest();
        }

        // Project and user are non-null here because GetContext returns a null denial only after
        // both were found.
        var model = editor.CreateModel(project!, user!, CanManage(project!, user!), editManifest, editMapping);
        // A requested manifest or mapping id that the service could not resolve yields 404 instead
        // of an empty editor.
        return model.RequestedEditorNotFound
            ? NotFound()
            : View("~/Areas/Project/Views/ProjectChangeIntelligence/Index.cshtml", model);
    }

    [HttpPost("manifest/save")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveManifest(ProjectChangeManifestSaveRequest? request, CancellationToken cancellationToken)
    {
        (Runtime.Code.BusinessLogic.Projects.Project? project, Runtime.Code.BusinessLogic.UserManagement.User? user, var denied) = GetContext(requireManage: true);
        if (denied != null)
        {
            return denied;
        }

        // The request is passed on unchanged even when model binding left it null.
        var result = editor.SaveManifest(project!, request);
        return await CompleteMutationAsync(result, project!, user!, cancellationToken);
    }

    [HttpPost("mapping/save")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveMapping(ProjectChangeMappingSaveRequest? request, CancellationToken cancellationToken)
    {
        (Runtime.Code.BusinessLogic.Projects.Project? project, Runtime.Code.BusinessLogic.UserManagement.User? user, var denied) = GetContext(requireManage: true);
        if (denied != null)
        {
            return denied;
        }

        // Unlike SaveManifest, mapping saves also receive the acting user.
        var result = editor.SaveMapping(project!, user!, request);
        return await CompleteMutationAsync(result, project!, user!, cancellationToken);
    }

    [HttpPost("manifest/delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteManifest(ProjectChangeEntityDeleteRequest? request, CancellationToken cancellationToken)
    {
        (Runtime.Code.BusinessLogic.Projects.Project? project, Runtime.Code.BusinessLogic.UserManagement.User? user, var denied) = GetContext(requireManage: true);
        if (denied != null)
        {
            return denied;
        }

        // wasDeleted makes a successful delete redirect to the bare Index, so no editor for the
        // removed entity is reopened.
        var result = editor.Delete(project!, request, ProjectChangeEntityKind.Manifest);
        return await CompleteMutationAsync(result, project!, user!, cancellationToken, wasDeleted: true);
    }

    [HttpPost("mapping/delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteMapping(ProjectChangeEntityDeleteRequest? request, CancellationToken cancellationToken)
    {
        (Runtime.Code.BusinessLogic.Projects.Project? project, Runtime.Code.BusinessLogic.UserManagement.User? user, var denied) = GetContext(requireManage: true);
        if (denied != null)
        {
            return denied;
        }

        var result = editor.Delete(project!, request, ProjectChangeEntityKind.Mapping);
        return await CompleteMutationAsync(result, project!, user!, cancellationToken, wasDeleted: true);
    }

    /// <summary>
    /// View rights follow the general project-settings rule.
    /// </summary>
    internal static bool CanViewProjectChangeIntelligence(Runtime.Code.BusinessLogic.UserManagement.User? user)
    {
        return ProjectSettingsController.CanViewProjectSettings(user);
    }

    /// <summary>
    /// Manage rights come from the same edit-settings check the dashboard settings controller uses.
    /// </summary>
    internal static bool CanManage(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
    {
        return new ProjectUserActionsController(project, user).CanEditProjectSettings();
    }

    /// <summary>
    /// Checks run in a fixed order: missing project gives ProjectNotFound with both values null,
    /// missing user gives UserNotFound, and a failed permission check gives 403. Callers inspect
    /// only Denied.
    /// </summary>
    private (Runtime.Code.BusinessLogic.Projects.Project? Project, Runtime.Code.BusinessLogic.UserManagement.User? User, IActionResult? Denied) GetContext(bool requireManage = false)
    {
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

        // CanManage is evaluated only when requireManage is true. A user with view rights but no
        // edit rights can load Index but gets 403 on every post.
        return CanViewProjectChangeIntelligence(user) && (!requireManage || CanManage(project, user))
            ? (project, user, null)
            : (project, user, HttpForbiddenResult());
    }

    private async Task<IActionResult> CompleteMutationAsync(
        ProjectChangeIntelligenceMutationResult result,
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        CancellationToken cancellationToken,
        bool wasDeleted = false)
    {
        // A failed mutation shows a mapped error toast and redirects to Index without editor ids.
        // No audit event is written.
        if (!result.IsSuccess)
        {
            ToastNotification.Error(MutationError(result.Code));
            return RedirectToAction(nameof(Index));
        }

        // The audit write is awaited before the toast. A cancellation there propagates, and no
        // toast or redirect follows.
        await WriteAuditBestEffortAsync(result, project, user, cancellationToken);
        // The delete flag takes precedence over WasCreated when choosing the success message.
        ToastNotification.Erfolg(ProjectChangeIntelligenceWebLocalization.Get(
            wasDeleted ? "UiChangeIntelligenceDeleted_Manual" :
            result.WasCreated ? "UiChangeIntelligenceCreated_Manual" : "UiChangeIntelligenceSaved_Manual"));
        // After a save, the redirect reopens the saved entity's editor through the matching Index
        // query parameter. For example, a manifest saved with EntityId X leads to ?editManifest=X.
        // The object cast gives both anonymous types a common type for the conditional.
        return wasDeleted
            ? RedirectToAction(nameof(Index))
            : RedirectToAction(nameof(Index),
                result.Kind == ProjectChangeEntityKind.Manifest
                    ? (object)new { editManifest = result.EntityId }
                    : new { editMapping = result.EntityId });
    }

    private async Task WriteAuditBestEffortAsync(
        ProjectChangeIntelligenceMutationResult result,
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        CancellationToken cancellationToken)
    {
        try
        {
            // The event carries the project and user references from the access subject. Its
            // metadata holds only the entity kind and the created flag.
            var subject = SybeNix.WebMvcApplication.Code.AI.Access.AiAccessEvaluator.CreateSubject(project, user);
            await auditStore.WriteAsync(
                new AiAuditEvent
                {
                    EventKind = "project-change-intelligence-mutated",
                    ScenarioId = "project-change-intelligence",
                    UserReference = subject.ProjectUserReference,
                    ProjectReference = subject.ProjectReference,
                    Metadata = new Dictionary<string, string>
                    {
                        ["entityKind"] = result.Kind.ToString(),
                        ["created"] = result.WasCreated.ToString()
                    }
                },
                cancellationToken);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            // Any exception except cancellation is logged as a warning and swallowed, so the user
            // still sees the success toast.
            logger.LogWarning(exception, "Could not write change-intelligence audit metadata.");
        }
    }

    private static string MutationError(string code)
    {
        // Only three known codes get specific messages. Any other code, for example "validation",
        // falls through to the generic invalid-request text.
        return ProjectChangeIntelligenceWebLocalization.Get(code switch
        {
            "conflict" => "UiChangeIntelligenceConflict_Manual",
            "invalid_stored_document" => "UiChangeIntelligenceStoredDataInvalid_Manual",
            "not_found" => "UiChangeIntelligenceNotFound_Manual",
            _ => "UiChangeIntelligenceRequestInvalid_Manual"
        });
    }
}
