/*
 * Serves the project-settings pages for AI knowledge guidelines. These are a read-only view of one
 * guideline as resolved for chat, an index/editor page, and save and delete posts. Failed project,
 * user, role or AI-access checks end with a not-found result rather than a forbidden status.
 * Index, Save and Delete share GetContextAsync, whose tuple carries either a ready error result or
 * null, and callers must return that result before using the project and user. A successful
 * mutation runs through the editor service, then a best-effort audit write, a toast message and a
 * redirect back to Index.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
  /// <summary>
  /// Every action sits under this route prefix and needs the "project" authorization policy, and
  /// each action adds its own role and AI-access checks on top.
  /// </summary>
  [Area("Project")]
  [Route("project/settings/ai-knowledge-guidelines")]
  [Authorize(Policy = "project")]
  public sealed class ProjectAiKnowledgeGuidelinesController : ProjectMvcBaseController
  {
    private readonly ILogger<ProjectAiKnowledgeGuidelinesController> logger;
    private readonly AiAccessEvaluator accessEvaluator;
    private readonly AiApiRequestContextResolver requestContextResolver;
    private readonly AiKnowledgeGuidelineResolutionService resolutionService;
    private readonly ProjectAiKnowledgeGuidelineEditorService editorService;
    private readonly IAiAuditStore auditStore;

    public ProjectAiKnowledgeGuidelinesController(
      ILogger<ProjectAiKnowledgeGuidelinesController> logger,
      AiAccessEvaluator accessEvaluator,
      AiApiRequestContextResolver requestContextResolver,
      AiKnowledgeGuidelineResolutionService resolutionService,
      ProjectAiKnowledgeGuidelineEditorService editorService,
      IAiAuditStore auditStore)
    {
      this.logger = logger;
      this.accessEvaluator = accessEvaluator;
      this.requestContextResolver = requestContextResolver;
      this.resolutionService = resolutionService;
      this.editorService = editorService;
      this.auditStore = auditStore;
    }

    /// <summary>
    /// Unlike the editor actions, this view skips the role check and relies on chat access plus a
    /// matching request context.
    /// </summary>
    [HttpGet("source/{id:guid}")]
    public async Task<IActionResult> Source(Guid id, CancellationToken cancellationToken)
    {
      var project = this.GetCurrentProject();
      if (project == null)
      {
        return ProjectNotFound();
      }

      var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
      if (user == null)
      {
        return UserNotFound();
      }

      // Checks the Chat action rather than Execution, so a user allowed to chat can open a
      // guideline source without the manager roles that CanView demands.
      var decision = await accessEvaluator.EvaluateAsync(project, user, AiAccessAction.Chat, true, cancellationToken);
      if (!decision.IsAllowed)
      {
        return NotFound();
      }

      var requestContext = requestContextResolver.Resolve(HttpContext);
      // The resolved context must be a user session for this same project and user: the project
      // reference is compared case-insensitively, and the user reference ordinally against the
      // invariant-culture ID, so user 42 must appear as exactly "42".
      if (requestContext == null
        || requestContext.CallerKind != RuntimeClientServerShared.CommunicationModels.AI.AiCallerKind.UserSession
        || !string.Equals(requestContext.ProjectReference, project.UniqueIDAsString, StringComparison.OrdinalIgnoreCase)
        || !string.Equals(requestContext.UserReference, user.ID.ToString(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal))
      {
        return NotFound();
      }

      // Guidelines are resolved for the fixed scenario "project-ai-chat-v1" with this request
      // context, so only guidelines in that resolution can be shown.
      var resolution = await resolutionService.ResolveAsync(
        project,
        "project-ai-chat-v1",
        requestContext,
        cancellationToken);
      // An id outside the resolved set yields NotFound. If several items share the id, the first
      // one wins.
      var guideline = System.Linq.Enumerable.FirstOrDefault(resolution.Guidelines, item => item.Id == id);
      // GlobalDefault scope maps to the global label, and every other scope maps to the project
      // label.
      return guideline == null
        ? NotFound()
        : View(
          "~/Areas/Project/Views/ProjectAiKnowledgeGuidelines/Source.cshtml",
          new ProjectAiKnowledgeGuidelineSourceViewModel(
            guideline.Id,
            guideline.Title,
            guideline.Content,
            guideline.ScopeKind == RuntimeWebMain.AI.KnowledgeGuidelines.AiKnowledgeGuidelineResolutionScope.GlobalDefault
              ? ProjectAiKnowledgeGuidelineLocalization.ScopeGlobal
              : ProjectAiKnowledgeGuidelineLocalization.ScopeProject,
            guideline.ContentVersion,
            guideline.Priority,
            guideline.OnPremisesOnly));
    }

    /// <summary>
    /// Needs view rights and Execution access but not manage rights. Whether editing is offered
    /// depends on the CanManage flag passed to the editor service.
    /// </summary>
    [HttpGet("")]
    public async Task<IActionResult> Index([FromQuery] Guid? edit = null, [FromQuery] bool createNew = false, CancellationToken cancellationToken = default)
    {
      var context = await GetContextAsync(false, cancellationToken);
      if (context.Item3 != null)
      {
        return context.Item3;
      }

      var model = await editorService.CreateModelAsync(
        context.Item1,
        CanManage(context.Item1, context.Item2),
        edit,
        createNew,
        cancellationToken);
      // When the editor service reports that the requested edit target was not found, this returns
      // 404 instead of rendering an empty editor.
      return model.RequestedEditorNotFound
        ? NotFound()
        : View("~/Areas/Project/Views/ProjectAiKnowledgeGuidelines/Index.cshtml", model);
    }

    [HttpPost("save"), ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(ProjectAiKnowledgeGuidelineSaveRequest request, CancellationToken cancellationToken)
    {
      // Passing true adds the CanManage check, so viewers who cannot edit project settings get
      // NotFound.
      var context = await GetContextAsync(true, cancellationToken);
      if (context.Item3 != null)
      {
        return context.Item3;
      }

      if (!ModelState.IsValid)
      {
        ToastNotification.Error(ProjectAiKnowledgeGuidelineLocalization.Invalid);
        // An existing id returns to its editor, and Guid.Empty returns to a blank create form. The
        // cast to object is needed because the two anonymous types differ.
        return RedirectToAction("Index", request.Id != Guid.Empty ? (object)new { edit = request.Id } : new { createNew = true });
      }

      var result = editorService.Save(context.Item1, request);
      if (!result.IsSuccess)
      {
        ToastNotification.Error(Error(result.Code));
        return RedirectToAction("Index", request.Id != Guid.Empty ? (object)new { edit = request.Id } : new { createNew = true });
      }

      // The audit runs only after a successful save and cannot undo it, since its failures are
      // only logged.
      await AuditBestEffortAsync("ai-project-knowledge-guideline-saved", context.Item1, context.Item2, result, cancellationToken);
      ToastNotification.Erfolg(ProjectAiKnowledgeGuidelineLocalization.Saved);
      // Redirects to the editor of result.Id, so a newly created guideline opens with its assigned
      // id.
      return RedirectToAction("Index", new { edit = result.Id });
    }

    [HttpPost("delete"), ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(ProjectAiKnowledgeGuidelineDeleteRequest request, CancellationToken cancellationToken)
    {
      var context = await GetContextAsync(true, cancellationToken);
      if (context.Item3 != null)
      {
        return context.Item3;
      }

      var result = editorService.Delete(context.Item1, request);
      if (!result.IsSuccess)
      {
        ToastNotification.Error(Error(result.Code));
        // A failed delete returns to the plain index without an edit target.
        return RedirectToAction("Index");
      }

      await AuditBestEffortAsync("ai-project-knowledge-guideline-deleted", context.Item1, context.Item2, result, cancellationToken);
      ToastNotification.Erfolg(ProjectAiKnowledgeGuidelineLocalization.Deleted);
      return RedirectToAction("Index");
    }

    internal static bool CanView(Runtime.Code.BusinessLogic.UserManagement.User user)
    {
      // A null user yields false before HasRole is called.
      return user != null
        && user.HasRole(
          Runtime.Code.BusinessLogic.UserManagement.UserRole.ProjectManager,
          Runtime.Code.BusinessLogic.UserManagement.UserRole.SystemManager);
    }

    internal static bool CanManage(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
    {
      // Adds the project's own settings-edit permission, evaluated through
      // ProjectUserActionsController, on top of the role check.
      return CanView(user) && new ProjectUserActionsController(project, user).CanEditProjectSettings();
    }

    /// <summary>
    /// Checks run in order: project, user, roles (plus manage rights when requireManage is true),
    /// then Execution access. The first failure fills the third tuple item, and the earlier items
    /// stay set as far as they were resolved.
    /// </summary>
    private async Task<(Runtime.Code.BusinessLogic.Projects.Project, Runtime.Code.BusinessLogic.UserManagement.User, IActionResult)> GetContextAsync(bool requireManage, CancellationToken cancellationToken)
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

      if (!CanView(user) || (requireManage && !CanManage(project, user)))
      {
        return (project, user, NotFound());
      }

      var decision = await accessEvaluator.EvaluateAsync(project, user, AiAccessAction.Execution, true, cancellationToken);
      return decision.IsAllowed
        ? (project, user, null)
        : (project, user, NotFound());
    }

    private async Task AuditBestEffortAsync(string eventKind, Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, ProjectAiKnowledgeGuidelineMutationResult result, CancellationToken cancellationToken)
    {
      // Any exception except cancellation is logged as a warning and swallowed, so the user's save
      // or delete still counts as done, while cancellation propagates to the caller.
      try
      {
        // The subject supplies the project and project-user references recorded in the audit
        // event.
        var subject = AiAccessEvaluator.CreateSubject(project, user);
        await auditStore.WriteAsync(new AiAuditEvent
        {
          EventKind = eventKind,
          ScenarioId = "knowledge-guidelines",
          UserReference = subject.ProjectUserReference,
          ProjectReference = subject.ProjectReference,
          Metadata = new Dictionary<string, string>
          {
            ["guidelineId"] = result.Id.ToString("N"),
            ["created"] = result.WasCreated.ToString()
          }
        }, cancellationToken);
      }
      catch (Exception ex) when (!(ex is OperationCanceledException))
      {
        logger.LogWarning(ex, "Could not write project AI knowledge-guideline audit metadata.");
      }
    }

    private static string Error(string code)
    {
      // Maps the editor service's result codes to localized toast text. Any unknown code,
      // including null, falls back to the generic invalid message.
      switch (code)
      {
        case "conflict":
          return ProjectAiKnowledgeGuidelineLocalization.RevisionConflict;

        case "invalid_stored_document":
          return ProjectAiKnowledgeGuidelineLocalization.InvalidDocument;

        case "not_found":
          return ProjectAiKnowledgeGuidelineLocalization.NotFound;

        default:
          return ProjectAiKnowledgeGuidelineLocalization.Invalid;
      }
    }
  }
}
