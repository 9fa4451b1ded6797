/*
 * Serves the project-area pages that list, create, edit, test, delete and show the history of a
 * project's notification channels. Every action runs through InProject, which resolves the current
 * project and user and refuses with a forbidden result when there is no project, the user may not
 * manage channels, or demo mode is on. Updates, test sends and deletes pass a revision to the
 * store, and a mismatch comes back as a 409 conflict. Rejected saves re-render the Edit view
 * through InvalidDraft with status 400 or 409, keeping the user's entered values.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.NotificationChannels;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using ProjectExtensions = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects.ProjectExtensions;

/// <summary>
/// Responses are marked no-store and uncached, so channel lists and edit forms are not served from
/// any cache.
/// </summary>
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/notification-channels")]
[ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
public sealed class ProjectNotificationChannelsController : ProjectMvcBaseController
{
    private ILogger<ProjectNotificationChannelsController> _logger;
    private NotificationChannelStore _store;
    private NotificationChannelTransport _transport;
    private DemoAiBudgetOptions _demo;

    public ProjectNotificationChannelsController(ILogger<ProjectNotificationChannelsController> logger, NotificationChannelStore store, NotificationChannelTransport transport, DemoAiBudgetOptions demo)
    {
        _logger = logger;
        _store = store;
        _transport = transport;
        _demo = demo;
    }
    [HttpGet("")]
    public IActionResult Index()
    {
        // Lists only the channels stored under the current project's UniqueID.
        return InProject(project => View(new ProjectNotificationChannelsPage(project.Name,
            _store.List(project.UniqueID))));
    }
    [HttpGet("new")]
    public IActionResult New()
    {
        // The draft starts at revision 0 with an empty name, kind "teams", no events and no route
        // id, and a new Guid is generated for its public id on each request.
        return InProject(project => View("Edit", new ProjectNotificationChannelEditor(project.Name,
            null, Guid.NewGuid(), 0, "", "teams", [], null)));
    }
    [HttpGet("{id:guid}/edit")]
    public IActionResult Edit([FromRoute] Guid id)
    {
        return InProject(project =>
        {
            var channel = Find(project, id);
            // A channel id that is not in this project's list yields 404 rather than an editor.
            return channel is null ? NotFound() : View(Editor(project, channel));
        });
    }
    /// <summary>
    /// One action serves both routes: on "new" the route id is null and the store's Create runs,
    /// otherwise Update runs with the posted revision. The form limits cap each value at 8 KiB and
    /// the form at 24 values.
    /// </summary>
    [HttpPost("new", Name = "ProjectNotificationChannelsCreate")]
    [HttpPost("{id:guid}/edit", Name = "ProjectNotificationChannelsUpdate")]
    [ValidateAntiForgeryToken]
    [RequestFormLimits(ValueLengthLimit = 8 * 1024, ValueCountLimit = 24)]
    public IActionResult Save([FromRoute] Guid? id, [FromForm] ProjectNotificationChannelInput input)
    {
        return InProject(project =>
        {
            // Blank entries are dropped and duplicates removed, so ["a", "", "a"] becomes ["a"],
            // and a missing list becomes empty.
            var events = input.Events?.Where(value => !string.IsNullOrWhiteSpace(value)).Distinct().ToArray() ?? [];
            var draft = new ProjectNotificationChannelEditor(project.Name, id, input.PublicId,
                input.Revision, input.Name?.Trim() ?? "", input.Kind?.Trim() ?? "", events, null);
            try
            {
                // Any submitted value not in the store's EventKinds rejects the whole form with
                // 400.
                if (input.Events?.Any(value => !NotificationChannelStore.EventKinds.Contains(value)) == true)
                {
                    ModelState.AddModelError(nameof(input.Events), "Invalid event selection.");
                    return InvalidDraft(draft, "Invalid");
                }
                if (!ModelState.IsValid)
                {
                    return InvalidDraft(draft, "Invalid");
                }
                // Create gets an empty string when no secret was posted, while Update receives the
                // posted secret as is, which may be null.
                var outcome = id is null
                    ? _store.Create(project.UniqueID, input.PublicId, draft.Name, draft.Kind, events, input.SecretValue ?? "")
                    : _store.Update(project.UniqueID, id.Value, input.Revision, draft.Name, draft.Kind, events,
                        input.SecretValue);
                // A non-success outcome is logged and re-rendered: Conflict maps to 409 and every
                // other result to 400.
                if (outcome.Result != NotificationChannelResult.Success)
                {
                    _logger.LogInformation("Channel form save was rejected for project {ProjectId}: {Result}.",
                        project.UniqueID, outcome.Result);
                    return InvalidDraft(draft, outcome.Result == NotificationChannelResult.Conflict
                        ? "Conflict" : "Invalid");
                }
            }
            catch (NotificationChannelStoreException exception) when
                (exception.Code is "Invalid" or "NotFound" or "Conflict")
            {
                // Handles store exceptions raised during the save itself: NotFound becomes 404,
                // Conflict 409 and Invalid 400 with the draft redisplayed. Other codes propagate
                // to InProject and then to DoCallExceptionWrapped.
                _logger.LogInformation(exception, "Channel mutation was rejected for project {ProjectId}.", project.UniqueID);
                ModelState.AddModelError(nameof(input.Kind), "Invalid channel.");
                return exception.Code == "NotFound"
                    ? NotFound()
                    : InvalidDraft(draft, exception.Code == "Conflict" ? "Conflict" : "Invalid");
            }
            // After a successful save the toast is set and the browser is redirected, so
            // refreshing does not repost the form.
            ToastNotification.Erfolg(ProjectNotificationChannelLocalization.Get("Saved"));
            return RedirectToAction(nameof(Index));
        });
    }
    [HttpGet("{id:guid}")]
    public IActionResult History([FromRoute] Guid id)
    {
        return InProject(project =>
        {
            var channel = Find(project, id);
            // History is only shown for a channel found in this project, and 404 otherwise.
            return channel is null ? NotFound() : View(new ProjectNotificationChannelHistory(project.Name,
                    channel, _store.History(project.UniqueID, id)));
        });
    }
    [HttpPost("{id:guid}/test")]
    [ValidateAntiForgeryToken]
    public IActionResult Test([FromRoute] Guid id, [FromForm] long revision)
    {
        return InProject(project =>
        {
            if (Find(project, id) is not { } channel) { return NotFound(); }
            // The test event uses the localized test title, the channel's name, the project name
            // or an empty string, and the current UTC time.
            var notification = new NotificationChannelEvent("test_message",
                    ProjectNotificationChannelLocalization.Get("TestMessageTitle"), channel.Name,
                    project.Name ?? "", null, DateTimeOffset.UtcNow, 1);
            // An unbindable revision invalidates ModelState, and a store refusal (for example a
            // stale revision) returns false. Both answer 409.
            if (!ModelState.IsValid || !_store.QueueTest(project.UniqueID, id, revision, notification))
            {
                return Conflict(ProjectNotificationChannelLocalization.Get("Conflict"));
            }
            ToastNotification.Erfolg(ProjectNotificationChannelLocalization.Get("Queued"));
            return RedirectToAction(nameof(History), new { id });
        });
    }
    [HttpPost("{id:guid}/delete")]
    [ValidateAntiForgeryToken]
    public IActionResult Delete([FromRoute] Guid id, [FromForm] long revision)
    {
        return InProject(project =>
        {
            // Existence is checked first, so an unknown id gives 404 before any revision
            // comparison.
            if (Find(project, id) is null) { return NotFound(); }
            if (!ModelState.IsValid || !_store.Delete(project.UniqueID, id, revision))
            {
                return Conflict(ProjectNotificationChannelLocalization.Get("Conflict"));
            }
            ToastNotification.Erfolg(ProjectNotificationChannelLocalization.Get("Removed"));
            return RedirectToAction(nameof(Index));
        });
    }
    /// <summary>
    /// Returns false for a null or inactive user, and otherwise defers to the project's
    /// settings-edit permission.
    /// </summary>
    internal static bool CanManageChannels(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        => user is not null && user.IsActive &&
           new ProjectUserActionsController(project, user).CanEditProjectSettings();
    private IActionResult InProject(Func<Runtime.Code.BusinessLogic.Projects.Project, IActionResult> action)
        => DoCallExceptionWrapped(() =>
        {
            // The header is set before the permission check, so forbidden responses carry it too.
            Response.Headers["Referrer-Policy"] = "no-referrer";
            var project = ProjectExtensions.GetCurrentProject(this);
            var user = project?.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
            // Demo mode blocks all channel management, even for users who could otherwise edit
            // settings.
            if (project is null || !CanManageChannels(project, user) || _demo.Enabled)
            {
                return HttpForbiddenResult();
            }
            // The scope is disposed when the action returns or throws.
            using var operation = new ProjectRequestOperationScope(HttpContext, project, user.ID);
            try
            {
                return action(project);
            }
            catch (NotificationChannelStoreException exception) when (exception.Code is "NotFound" or "Conflict")
            {
                // Catches NotFound and Conflict from any action and maps them to 404 and 409.
                // Invalid is not caught here.
                _logger.LogInformation(exception, "Channel operation was rejected for project {ProjectId}.", project.UniqueID);
                return exception.Code == "NotFound"
                    ? NotFound()
                    : Conflict(ProjectNotificationChannelLocalization.Get("Conflict"));
            }
        });
    /// <summary>
    /// Loads the project's full list and scans it, so an id belonging to another project is treated
    /// as absent.
    /// </summary>
    private NotificationChannelInfo? Find(Runtime.Code.BusinessLogic.Projects.Project project, Guid id)
        => _store.List(project.UniqueID).FirstOrDefault(channel => channel.Id == id);
    /// <summary>
    /// Existing channels are addressed by their route id, so the public id is left as Guid.Empty.
    /// </summary>
    private static ProjectNotificationChannelEditor Editor(Runtime.Code.BusinessLogic.Projects.Project project,
            NotificationChannelInfo channel)
        => new(project.Name, channel.Id, Guid.Empty, channel.Revision, channel.Name, channel.Kind,
            channel.Events, null);
    private IActionResult InvalidDraft(ProjectNotificationChannelEditor draft, string key)
    {
        // The status code is set on the response directly, and the returned view keeps it, so
        // re-rendered forms report 409 or 400 instead of 200.
        Response.StatusCode = key == "Conflict" ? 409 : 400;
        return View("Edit", draft with { Error = ProjectNotificationChannelLocalization.Get(key) });
    }
}
