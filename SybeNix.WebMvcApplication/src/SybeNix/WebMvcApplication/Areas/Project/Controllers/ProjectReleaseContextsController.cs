/*
 * Serves the project-area pages for viewing, creating, saving and deleting release contexts, and
 * forwards the older settings-area routes to the newer release routes. Each action starts with
 * GetContext, which resolves the current project and user, checks view or manage rights, and
 * returns an error result in its third element when the request must stop. Saves and deletes go
 * through the injected editor service. On success, an audit event is written best-effort, a
 * success toast is queued and the user is redirected to the release review pages. CreateRelease
 * also stores a review comparison when both a run and a baseline are chosen, and still redirects
 * if that step fails.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;
using SybeNix.WebMvcApplication.Code.AI;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
	[Authorize(Policy = "project")]
	[Route("project/settings/release-contexts")]
	[Area("Project")]
	public sealed class ProjectReleaseContextsController
		: ProjectMvcBaseController
	{
		/// <summary>
		/// Used only to record audit-write and review-scope failures as warnings.
		/// </summary>
		private ILogger<ProjectReleaseContextsController> logger;
		/// <summary>
		/// Receives one metadata event after each successful save, delete or creation; a failure
		/// here never fails the request.
		/// </summary>
		private IAiAuditStore auditStore;
		private readonly ProjectReleaseContextEditorService editor;

		public ProjectReleaseContextsController(ILogger<ProjectReleaseContextsController> logger, IAiAuditStore auditStore, ProjectReleaseContextEditorService editor)
		{
			this.logger = logger;
			this.auditStore = auditStore;
			this.editor = editor;
		}

		[HttpGet("")]
		public IActionResult LegacyIndex([FromQuery] Guid? edit = null)
		{
			if (!ModelState.IsValid)
			{
				return BadRequest();
			}
			// A missing edit value leads to the release list, Guid.Empty to the new-release page,
			// and any other id to that release's edit page, e.g. edit=<id> gives
			// "~/project/releases/<id>/edit".
			var path = edit is { } id
				? id == Guid.Empty ? "~/project/releases/new"
					: "~/project/releases/" + id.ToString("D") + "/edit"
				: "~/project/releases";
			// Appending Request.QueryString keeps the remaining query parameters across the
			// redirect; LocalRedirect only accepts local URLs.
			return LocalRedirect(
				Url.Content(path) + Request.QueryString);
		}

		/// <summary>
		/// LocalRedirectPreserveMethod keeps the POST method and body, so forms posted to the old
		/// URL still reach Save with their fields and antiforgery token.
		/// </summary>
		[HttpPost("save")]
		[ValidateAntiForgeryToken]
		public IActionResult LegacySave() => LocalRedirectPreserveMethod(
			Url.Content("~/project/releases/context/save")
				+ Request.QueryString);

		[HttpPost("delete")]
		[ValidateAntiForgeryToken]
		public IActionResult LegacyDelete() => LocalRedirectPreserveMethod(
			Url.Content("~/project/releases/context/delete")
				+ Request.QueryString);

		[HttpGet("~/project/releases/{edit:guid}/edit")]
		public IActionResult Index([FromRoute] Guid edit)
		{
			// Passing false means read-only users may open the editor; CanManage is passed into
			// the model so the view can tell whether editing is allowed.
			var context = GetContext(false);
			if (context.Item3 != null)
			{
				return context.Item3;
			}
			var model = editor.CreateModel(
				context.Item1,
				context.Item2,
				CanManage(context.Item1, context.Item2),
				edit);
			// The editor service flags an id it cannot resolve, which becomes a 404 rather than an
			// empty editor.
			return model.RequestedEditorNotFound
				? NotFound()
				: View(
					"~/Areas/Project/Views/ProjectReleaseContexts/Index.cshtml",
					model);
		}

		[HttpPost("~/project/releases/context/save")]
		[ValidateAntiForgeryToken]
		public async Task<IActionResult> Save(
			ProjectReleaseContextSaveRequest request,
			CancellationToken cancellationToken)
		{
			// Saving requires both view and manage rights.
			var context = GetContext(true);
			if (context.Item3 != null)
			{
				return context.Item3;
			}
			var result = editor.Save(
				context.Item1,
				context.Item2,
				request);
			if (!result.IsSuccess)
			{
				ToastNotification.Error(MutationError(result.Code));
				// A failed save of a new context (Id is Guid.Empty) returns to the new-release
				// page; an existing one returns to its own edit page.
				return request.Id == Guid.Empty
					? RedirectToAction(
						"NewRelease", "ReleaseReview")
					: RedirectToAction(
						"Index", new { edit = request.Id });
			}
			await WriteAuditBestEffortAsync(
				"release-context-saved",
				context.Item1,
				context.Item2,
				result,
				cancellationToken);
			ToastNotification.Erfolg(
				ProjectReleaseContextWebLocalization.Get(
					"UiReleaseContextSaved_Manual"));
			return RedirectToAction(
				"Detail", "ReleaseReview", new { releaseId = result.ContextId });
		}

		[HttpPost("~/project/releases/context/delete")]
		[ValidateAntiForgeryToken]
		public async Task<IActionResult> Delete(
			ProjectReleaseContextDeleteRequest request,
			CancellationToken cancellationToken)
		{
			var context = GetContext(true);
			if (context.Item3 != null)
			{
				return context.Item3;
			}
			// Unlike Save, the editor's Delete receives only the project, not the user.
			var result = editor.Delete(context.Item1, request);
			if (!result.IsSuccess)
			{
				ToastNotification.Error(MutationError(result.Code));
				return RedirectToAction("Workspace", "ReleaseReview");
			}
			await WriteAuditBestEffortAsync(
				"release-context-deleted",
				context.Item1,
				context.Item2,
				result,
				cancellationToken);
			ToastNotification.Erfolg(
				ProjectReleaseContextWebLocalization.Get(
					"UiReleaseContextDeleted_Manual"));
			return RedirectToAction("Workspace", "ReleaseReview");
		}

		/// <summary>
		/// View rights for release contexts are the same as for project settings.
		/// </summary>
		internal static bool CanViewProjectReleaseContexts(User user)
			=> ProjectSettingsController.CanViewProjectSettings(user);

		internal static bool CanManage(
			SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
			User user)
			=> new ProjectUserActionsController(project, user)
				.CanEditProjectSettings();

		/// <summary>
		/// Checks run in order: project, then user, then rights. A null third element means the
		/// caller may continue with the project and user in the first two.
		/// </summary>
		private (
			SybeNix.Runtime.Code.BusinessLogic.Projects.Project,
			User,
			IActionResult
		) GetContext(bool requireManage)
		{
			var project = this.GetCurrentProject();
			if (project == null)
			{
				return (null, null, ProjectNotFound());
			}
			var user = project.UserManager.GetUserByID(
				this.GetCurrentUserId());
			if (user == null)
			{
				return (project, null, UserNotFound());
			}
			// When requireManage is false, only view rights are checked.
			if (!CanViewProjectReleaseContexts(user)
				|| (requireManage && !CanManage(project, user)))
			{
				return (project, user, HttpForbiddenResult());
			}
			return (project, user, null);
		}

		private async Task WriteAuditBestEffortAsync(
			string eventKind,
			SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
			User user,
			ProjectReleaseContextMutationResult result,
			CancellationToken cancellationToken)
		{
			// The audit write is best-effort: the save or delete has already happened, so a
			// failing store must not turn it into an error response.
			try
			{
				var subject = AiAccessEvaluator.CreateSubject(project, user);
				// The metadata records a fixed contract version of 1, the context kind and whether
				// the context was newly created, all as strings.
				await this.auditStore.WriteAsync(new AiAuditEvent
				{
					EventKind = eventKind,
					ScenarioId = "project-release-context",
					UserReference = subject.ProjectUserReference,
					ProjectReference = subject.ProjectReference,
					Metadata = new System.Collections.Generic.Dictionary<string, string>
					{
						["contractVersion"] =
							1.ToString(CultureInfo.InvariantCulture),
						["contextKind"] = result.Kind.ToString(),
						["created"] =
							result.WasCreated.ToString()
					}
				}, cancellationToken);
			}
			catch (Exception ex)
				when (ex is not OperationCanceledException)
			{
				logger.LogWarning(
					ex,
					"Could not write release-context audit metadata.");
			}
		}

		/// <summary>
		/// Maps an editor result code to a localized message key; any unrecognised code, including
		/// null, falls back to the invalid-request message.
		/// </summary>
		private static string MutationError(string code) => ProjectReleaseContextWebLocalization.Get(code switch
		{
			"conflict" => "UiReleaseContextConflict_Manual",
			"invalid_stored_document" =>
				"UiReleaseContextStoredDataInvalid_Manual",
			"not_found" => "UiReleaseContextNotFound_Manual",
			_ => "UiReleaseContextRequestInvalid_Manual"
		});

		/// <summary>Create a snapshot-bound context from the guided workspace.</summary>
		[HttpPost("~/project/releases/new")]
		[ValidateAntiForgeryToken]
		public async Task<IActionResult> CreateRelease(
			string title,
			int? runId,
			string baseline,
			long revision,
			CancellationToken cancellationToken)
		{
			var context = GetContext(true);
			if (context.Item3 != null)
			{
				return context.Item3;
			}

			// The workspace form is rebuilt from the project so that the posted run and baseline
			// can be checked against the options actually offered.
			var review = new ReleaseReviewWebService();
			var form = review.CreateWorkspaceForm(
				context.Item1,
				context.Item2);
			form.Title = title;
			form.RunId = runId;
			form.Baseline = baseline;

			// Re-renders the create view with the user's input kept and the given error shown,
			// instead of redirecting.
			IActionResult Fail(string message)
			{
				form.Error = message;
				return View(
					"~/Areas/Project/Views/ReleaseReview/Workspace/Create.cshtml", form);
			}

			// An empty baseline leaves reference null without being an error; only a non-empty key
			// that matches no offered baseline is rejected below.
			var reference = form.Baselines.FirstOrDefault(item =>
				item.Key == baseline);
			// The title must not be blank, and a given runId must be one of form.Runs; for
			// example, runId=7 fails when no listed run has Id 7.
			if (!ModelState.IsValid || string.IsNullOrWhiteSpace(title)
				|| (runId.HasValue && form.Runs.All(item =>
					item.Id != runId.Value))
				|| (!string.IsNullOrEmpty(baseline) && reference == null))
			{
				return Fail(
					ReleaseReviewLocalization.Get(
						"InvalidSelection"));
			}
			// Contexts created here are always a draft of kind TestRunScope, holding the chosen
			// run or no run at all; the posted revision is passed through unchanged.
			var request = new ProjectReleaseContextSaveRequest
			{
				Title = title,
				TestRunIds = runId.HasValue
					? [runId.Value] : [],
				Revision = revision,
				Kind = (int)ProjectReleaseContextKind.TestRunScope,
				Status = (int)ProjectReleaseContextStatus.Draft
			};
			var result = editor.Save(
				context.Item1,
				context.Item2,
				request);
			if (!result.IsSuccess)
			{
				return Fail(MutationError(result.Code));
			}
			await WriteAuditBestEffortAsync(
				"release-context-saved",
				context.Item1,
				context.Item2,
				result,
				cancellationToken);
			ToastNotification.Erfolg(
				ProjectReleaseContextWebLocalization.Get(
					"UiReleaseContextSaved_Manual"));
			// A comparison is only stored when both a run and a matching baseline were chosen; the
			// baseline's own run becomes the base side.
			if (runId.HasValue && reference != null)
			{
				var queryValue = new ReleaseReviewQuery
				{
					TargetId = result.ContextId,
					BaseId = reference.ContextId,
					TargetRunIds = [runId.Value],
					BaseRunIds = [reference.RunId]
				};
				// The release context is already saved at this point, so the listed failures only
				// log a warning and show an error toast before falling through to the plain
				// redirect.
				try
				{
					var comparison = review.Capture(
						context.Item1,
						context.Item2,
						queryValue);
					var saved = review.Save(
						context.Item1,
						context.Item2,
						new ReleaseReviewSaveRequest
						{
							Name = title.Trim(),
							Query = queryValue,
							Fingerprint = comparison.Fingerprint
						});
					return RedirectToAction(
						"Detail",
						"ReleaseReview",
						new { releaseId = result.ContextId, reviewId = saved.Id });
				}
				catch (Exception ex) when (ex is
					ProjectReleaseComparisonException
					or SybeNix.Runtime.Code.BusinessLogic.Projects
						.ReleaseContexts.Acceptance
						.ReleaseReviewConflictException
					or UnauthorizedAccessException)
				{
					logger.LogWarning(
						ex,
						"Release created but its review scope could not be saved.");
					ToastNotification.Error(
						ReleaseReviewLocalization.Error(ex));
				}
			}
			// Without a stored review, the redirect opens the new release and carries runId in the
			// route values when one was chosen.
			return RedirectToAction(
				"Detail",
				"ReleaseReview",
				new { releaseId = result.ContextId, runId });
		}
	}
}
