/*
 * Serves the project pages for importing automated test results from an uploaded XML file. An
 * upload is read as text and previewed against a test run. The preview can then be refined with
 * per-request case mappings or with saved project mappings, and the token it yields is finally
 * committed. Each action first checks its input limits, then runs through Execute, which resolves
 * the current project and active user, fills shared view data, renders the single Index view, and
 * turns access or import failures into a forbidden result or an error view.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;
using System.IO;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.AutomationImports;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/automation-imports")]
[ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
public sealed class AutomationImportsController(
    ILogger<AutomationImportsController> logger,
    DemoAiBudgetOptions demoAiBudgetOptions) : ProjectMvcBaseController
{
    /// <summary>
    /// Every action renders this one view; which view model fields are set decides what it shows.
    /// </summary>
    private const string ViewPath = "~/Areas/Project/Views/AutomationImports/Index.cshtml";
    /// <summary>
    /// A new service is built with each controller instance instead of coming from dependency
    /// injection.
    /// </summary>
    private readonly AutomationImportWebService service = new();

    [HttpGet("")]
    public IActionResult Index(int? testRunId, string? source)
    {
        if (!ModelState.IsValid)
        {
            return BadRequest();
        }
        return Execute((project, user) =>
        {
            // The source is echoed only when it has 200 characters or fewer; a null source gives a
            // null length, and null <= 200 is false, so it stays null.
            if (testRunId is not null)
            {
                return new AutomationImportViewModel
                {
                    Context = this.service.Read(project, user, testRunId.Value),
                    UploadSource = source?.Length <= 200 ? source : null
                };
            }
            // In demo mode, a request without a run id gets the restricted message instead of a
            // run picker.
            if (demoAiBudgetOptions.Enabled)
            {
                return new AutomationImportViewModel
                {
                    Error = AutomationImportLocalization.Get("DemoRestricted")
                };
            }
            ViewData["RunOperationSelection"] = RunOperationSelection.Options(project, user, focusedSelect: true);
            return new AutomationImportViewModel();
        });
    }

    [HttpGet("inbox")]
    public IActionResult Inbox(int page = 1)
    {
        // The page must be between 1 and 200, so page=0 or page=201 returns 400 before any project
        // lookup.
        if (!ModelState.IsValid || page is < 1 or > 200)
        {
            return BadRequest();
        }
        return Execute((project, user) => new AutomationImportViewModel
        {
            Inbox = this.service.ReadInbox(project, user, page)
        });
    }

    /// <summary>
    /// The 2,300,000-byte request cap leaves room for multipart overhead above the 2,097,152-byte
    /// file cap checked below.
    /// </summary>
    [HttpPost("preview"), ValidateAntiForgeryToken, RequestSizeLimit(2_300_000), RequestFormLimits(MultipartBodyLengthLimit = 2_300_000)]
    public async Task<IActionResult> Preview(AutomationImportUpload request)
    {
        // Rejects a missing file, an empty file, or one larger than 2,097,152 bytes.
        if (!ModelState.IsValid || request.File is not { Length: > 0 and <= 2_097_152 })
        {
            return BadRequest(AutomationImportLocalization.Get("InvalidUpload"));
        }
        string xml;
        using (var stream = request.File.OpenReadStream())
        using (var reader = new StreamReader(stream, Encoding.UTF8, true))
        {
            // The read is awaited here because Execute takes a synchronous delegate, so the whole
            // upload is in memory before the project is resolved.
            xml = await reader.ReadToEndAsync(HttpContext.RequestAborted);
        }
        return Execute((project, user) =>
        {
            // No explicit mappings are sent, and UseProjectMappings makes the preview use the
            // project's saved mappings.
            var preview = this.service.Preview(
                project,
                user,
                new(
                    request.ImportId,
                    request.TestRunId,
                    xml,
                    request.Source,
                    request.BuildId,
                    Array.Empty<AutomationImportMapping>())
                {
                    UseProjectMappings = true
                },
                Identity());
            // The context is read for the run the preview settled on, not for request.TestRunId.
            return new AutomationImportViewModel { Context = this.service.Read(project, user, preview.TestRunId), Preview = preview };
        });
    }

    [HttpPost("mapping"), ValidateAntiForgeryToken, RequestFormLimits(ValueCountLimit = 5000)]
    public IActionResult Mapping(AutomationImportMapRequest request)
    {
        // A row must set both the variant and the result definition, or neither: variant 5 with a
        // null result definition returns 400.
        if (!ModelState.IsValid || request.Rows.Count > 1000 || request.Rows.Any(row => row.PlannedVariantId is null != row.ResultDefinitionId is null))
        {
            return BadRequest(AutomationImportLocalization.Get("InvalidMapping"));
        }
        return Execute((project, user) =>
        {
            // Rows with neither value are dropped, and the check above makes the null-forgiving
            // accesses hold.
            var mappings = request.Rows.Where(row => row.PlannedVariantId is not null)
                .Select(row => new AutomationImportMapping(row.ExternalCaseId, row.PlannedVariantId!.Value, row.ResultDefinitionId!.Value))
                .ToArray();
            // The token from the earlier preview stands in for re-sending the XML.
            var preview = this.service.Repreview(project, user, request.Token, mappings, Identity());
            return ReviewedPreview(project, user, preview);
        });
    }

    [HttpPost("project-mapping"), ValidateAntiForgeryToken]
    public IActionResult UpdateProjectMapping(AutomationImportProjectMappingRequest request)
    {
        if (!ModelState.IsValid)
        {
            return BadRequest(AutomationImportLocalization.Get("InvalidMapping"));
        }
        return Execute((project, user) =>
            {
                var preview = this.service.UpdateProjectMapping(project, user, request.Token, request.ExternalCaseId, request.Remove, Identity());
                return ReviewedPreview(project, user, preview, AutomationImportLocalization.Get(request.Remove ? "MappingRemoved" : "MappingSaved"));
            });
    }

    /// <summary>
    /// Shared by Mapping and UpdateProjectMapping to mark the preview as reviewed and to enable the
    /// project-mapping actions.
    /// </summary>
    private AutomationImportViewModel ReviewedPreview(Runtime.Code.BusinessLogic.Projects.Project project,
        User user, AutomationImportPreview preview, string? message = null) => new()
        {
            Context = this.service.Read(project, user, preview.TestRunId),
            Preview = preview,
            MappingReviewed = true,
            AllowProjectMappingActions = true,
            Message = message
        };

    [HttpPost("commit"), ValidateAntiForgeryToken]
    public IActionResult Commit(string? token)
    {
        // The token must be non-blank and at most 256 characters long.
        if (!ModelState.IsValid || string.IsNullOrWhiteSpace(token) || token.Length > 256)
        {
            return BadRequest(AutomationImportLocalization.Get("Unavailable"));
        }
        return Execute((project, user) =>
                {
                    var outcome = this.service.Commit(project, user, token, Identity());
                    return new AutomationImportViewModel
                    {
                        Context = this.service.Read(project, user, outcome.TestRunId),
                        Outcome = outcome
                    };
                });
    }

    /// <summary>
    /// Identity is only called inside Execute's delegates, so a missing session throws inside its
    /// try block and ends as 403.
    /// </summary>
    private string Identity()
        => ProjectSignInHelper.GetProjectAndUserInfo(HttpContext)?.SessionId is { } sessionId && !string.IsNullOrWhiteSpace(sessionId)
            ? "web:" + sessionId
            : throw new UnauthorizedAccessException();

    private IActionResult Execute(Func<Runtime.Code.BusinessLogic.Projects.Project, User, AutomationImportViewModel> action)
    {
        // A missing project or an absent or inactive user short-circuits before any view data is
        // set.
        var project = Areas.Project.Code.BusinessLogic.Projects.ProjectExtensions.GetCurrentProject(this);
        if (project is null)
        {
            return ProjectNotFound();
        }
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user is null || !user.IsActive)
        {
            return UserNotFound();
        }
        // Set before the try block so the title is also there for the error view.
        ViewData["PerformedTestsTitle"] = PerformedTestsTreeViewModelHelper.GetAreaTitle(project);
        try
        {
            // An UnauthorizedAccessException here yields a forbidden result just like one thrown
            // by the action.
            ViewData["CanReadAutomationImportInbox"] = this.service.CanReadInbox(project, user);
            return View(ViewPath, action(project, user));
        }
        catch (UnauthorizedAccessException exception)
        {
            logger.LogWarning(exception, "Automation import access rejected.");
            return HttpForbiddenResult();
        }
        catch (Exception exception) when (exception is AutomationImportException or AiActionException or InvalidDataException)
        {
            logger.LogWarning(exception, "Automation import request rejected.");
            return View(ViewPath, new AutomationImportViewModel { Error = AutomationImportLocalization.Error(exception) });
        }
    }
}
