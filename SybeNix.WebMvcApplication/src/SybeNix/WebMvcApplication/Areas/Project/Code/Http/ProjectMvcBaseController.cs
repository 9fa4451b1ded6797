using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Infrastructure;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using static Ralvenor.VoyagerLibrary.Core.Logging.LogCentral;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.Http;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Base of the project-area controllers: the shared services, the exception wrapper and the
/// answers for a missing project, user, test plan or test run and for a refused request.
/// </summary>
[EnableCors("AllowAll")]
public abstract class ProjectMvcBaseController : Controller
{
    /// <summary>
    /// For controllers that take only their own services: the shared ones come from the request's
    /// services when first used.
    /// </summary>
    protected ProjectMvcBaseController()
    {
    }

    protected ProjectMvcBaseController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature)
    {
        am = new ProjectAppManager(httpContextAccessor, settings, repositories, environment, logger, memoryCaching);
        authorizationServiceField = authorizationService;
        toastNotificationField = toastNotification;
        viewRendererField = viewRenderer;
        webHostEnvironmentField = webHostEnvironment;
        anonymousIdFeatureField = anonymousIdFeature;
    }

    private ProjectAppManager? am;
    private IAuthorizationService? authorizationServiceField;
    private IToastNotification? toastNotificationField;
    private IViewRenderService? viewRendererField;
    private IWebHostEnvironment? webHostEnvironmentField;
    private IAnonymousIdFeature? anonymousIdFeatureField;

    private T Service<T>() where T : notnull => HttpContext.RequestServices.GetRequiredService<T>();

    public ProjectAppManager Am => am ??= new ProjectAppManager(
        Service<IHttpContextAccessor>(), Service<IAppSettings>(), Service<IProjectAppRepositories>(), Service<IAppEnvironment>(),
        Service<ILoggerFactory>().CreateLogger(GetType()), Service<IMemoryCaching>());
    public IHttpContextAccessor HttpContextAccessor => Am.HttpContextAccessor;
    public IAppSettings AppSettings => Am.Settings;
    public IProjectAppRepositories Repositories => Am.Repositories;
    public ILogger Logger => Am.Logger;
    public IMemoryCaching MemoryCaching => Am.MemoryCaching;
    public IAuthorizationService AuthorizationService => authorizationServiceField ??= Service<IAuthorizationService>();
    public IToastNotification ToastNotification => toastNotificationField ??= Service<IToastNotification>();
    public IViewRenderService ViewRenderer => viewRendererField ??= Service<IViewRenderService>();
    public IWebHostEnvironment WebHostEnvironment => webHostEnvironmentField ??= Service<IWebHostEnvironment>();
    public IAnonymousIdFeature AnonymousIdFeature => anonymousIdFeatureField ??= Service<IAnonymousIdFeature>();

    protected string? AnonymousId => AnonymousIdFeature.AnonymousId;

    protected bool IsAjaxRequest => HttpContext.Request.Headers.XRequestedWith == "XMLHttpRequest";

    /// <summary>
    /// Logs to the framework logger and the central log, then rethrows so the error pipeline
    /// still produces the response.
    /// </summary>
    protected async Task<T> DoCallExceptionWrapped<T>(Func<Task<T>> func) where T : IActionResult
    {
        try
        {
            return await func();
        }
        catch (Exception exc)
        {
            Logger.LogError(exc, exc.Message);
            Current.Error(exc, exc.Message);
            throw;
        }
    }

    protected T DoCallExceptionWrapped<T>(Func<T> func) where T : IActionResult
    {
        try
        {
            return func();
        }
        catch (Exception exc)
        {
            Logger.LogError(exc, exc.Message);
            Current.Error(exc, exc.Message);
            throw;
        }
    }

    protected IActionResult DoCallExceptionWrapped(Func<IActionResult> func) => DoCallExceptionWrapped<IActionResult>(func);

    /// <summary>
    /// An action that changes the project; runs wrapped like every other call.
    /// </summary>
    protected Task<IActionResult> DoProjectEdit(Func<Task<IActionResult>> func) => DoCallExceptionWrapped(func);

    /// <summary>
    /// The signed-in project and user, or the not-found answer for whichever is missing.
    /// </summary>
    protected ProjectAndUser GetProjectAndUser()
    {
        Project? project = this.GetCurrentProject();
        if (project == null) return new(null, null, ProjectNotFound());
        User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null) return new(project, null, UserNotFound());
        return new(project, user, null);
    }

    /// <summary>
    /// Runs the action when the signed-in user may see the run; otherwise forbidden, or the
    /// not-found answer when the project or user is gone. Updates are checked further by the
    /// callers (edit, continue).
    /// </summary>
    protected async Task<IActionResult> AuthorizeTestRunAccess(TestRun testRun, OperationAuthorizationRequirement operation, Func<TestRun, Task<IActionResult>> func)
    {
        var (project, user, errorResult) = GetProjectAndUser();
        if (errorResult != null) return errorResult;
        if (testRun == null) return TestRunNotFound();
        if (!new TestRunTreeController(project!, user!).CanViewTestRun(testRun)) return HttpForbiddenResult();
        return await func(testRun);
    }

    protected Project? GetCurrentProject() => ProjectExtensions.GetCurrentProject(this);

    protected int GetCurrentUserId() => ProjectExtensions.GetCurrentUserId(this);

    protected IActionResult JsonSuccess(string message) => Json(new { success = true, Message = message });

    protected IActionResult JsonError(string message) => Json(new { success = false, message });

    /// <summary>
    /// A real 403 with a JSON body, so the client still gets the success flag and a message.
    /// </summary>
    protected IActionResult JsonForbidden() =>
        StatusCode(StatusCodes.Status403Forbidden, new { success = false, message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C });

    protected IActionResult HttpForbiddenResult() => StatusCode(StatusCodes.Status403Forbidden);

    protected IActionResult ProjectNotFound(Project? project = null) => NotFound(WebResources.ErrorProjectNotFound);

    protected IActionResult UserNotFound(string? message = null) => NotFound(message ?? WebResources.ErrorUserNotFound);

    protected IActionResult TestRunNotFound(int? id = null) =>
        NotFound(id.HasValue ? string.Format(WebResources.ErrorTestRunWithIdNotFound, id) : WebResources.ErrorTestRunNotFound);

    protected IActionResult TestUnitNotFound(int id) => NotFound(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE);

    protected IActionResult TestCaseNotFound(int id) => NotFound(WebUiRes.UiTheTestCaseWasNotFound_003D5394);

    protected IActionResult TestCaseVariantNotFound(int id) => NotFound(WebUiRes.UiTheTestCaseVariantWasNotFound_A63460E4);

    protected IActionResult TestPlanNotFound(int? id = null) =>
        NotFound(id.HasValue ? string.Format(WebResources.ErrorTestPlanWithIdNotFound, id) : WebResources.ErrorTestPlanNotFound);
}

/// <summary>
/// The signed-in project and user; ErrorResult (also read as Result) is set when either is missing.
/// </summary>
public sealed record ProjectAndUser(Project? Project, User? User, IActionResult? ErrorResult)
{
    public IActionResult? Result => ErrorResult;
}
