using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebLoginProtection;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.LogIn;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Account;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Sign-in to a project with the project user's name and password, and sign-out.
/// </summary>
[Area("Project")]
[Route("project/account")]
public sealed class AccountController(
    IHttpContextAccessor httpContextAccessor,
    IAppSettings settings,
    IProjectAppRepositories repositories,
    IAppEnvironment environment,
    ILogger<AccountController> logger,
    IMemoryCaching memoryCaching,
    LoginProtectionService protection) : Controller
{
    public const string ProjectSharingCapabilityId = "project.account.sharing";
    public const string ClientAccessCapabilityId = "project.account.client-access";
    public const string GuestTesterInviteCapabilityId = "project.guest-tester.invite";
    public const string GuestTesterRevokeCapabilityId = "project.guest-tester.revoke";
    public const string AccountKeyCapabilityId = "project.account.key";

    private ProjectAppManager Am { get; } = new(httpContextAccessor, settings, repositories, environment, logger, memoryCaching);

    [AllowAnonymous]
    [HttpGet("login")]
    public IActionResult Login(string? projectId, string? project, string? projectUnique, string? returnUrl) =>
        View(CreateModel(new ProjectLoginViewModel { ProjectId = projectId ?? project ?? projectUnique, ReturnUrl = returnUrl }));

    [AllowAnonymous]
    [HttpPost("login")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Login([FromForm] ProjectLoginViewModel model)
    {
        if (string.IsNullOrWhiteSpace(model.ProjectId) || string.IsNullOrWhiteSpace(model.UserName))
        {
            model.Error = Resources.AccountRes.UserOrPasswordMissing;
            return View(CreateModel(model));
        }

        string remote = HttpContext.Connection.RemoteIpAddress?.ToString() ?? "unknown";
        using LoginAttempt attempt = protection.Begin("project:" + model.ProjectId.Trim(), model.UserName.Trim(), remote);
        if (!attempt.IsAllowed)
        {
            model.Error = WebLoginProtectionIntegration.Reject(Response, attempt);
            return View(CreateModel(model));
        }

        using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(model.ProjectId.Trim(), Am,
            new GetInfoOfProjectParameters { ThrowOnException = false, CheckForIgnore = true });
        var project = loaded.Project;
        User? user = project?.UserManager.GetUserBySamName(model.UserName.Trim(), DataCacheUsage.DefaultCacheUsage);
        string hint = Resources.AccountRes.LoginError_WrongUserOrPass;
        bool success = project != null && UserController.CanUserLogin(project, ref user, model.UserName, model.Password ?? string.Empty, false, out hint);
        if (!attempt.Complete(success) || !success)
        {
            model.Error = string.IsNullOrWhiteSpace(hint) ? Resources.AccountRes.LoginError_WrongUserOrPass : hint;
            Response.StatusCode = StatusCodes.Status401Unauthorized;
            return View(CreateModel(model));
        }

        await ProjectSignInHelper.SignInProjectAsync(HttpContext, project!.UniqueIDAsString, user!.ID);
        return LocalRedirect(Url.IsLocalUrl(model.ReturnUrl) ? model.ReturnUrl! : Url.Action("Index", "Home", new { area = "Project" })!);
    }

    [HttpPost("sign-out")]
    [ValidateAntiForgeryToken]
    public new async Task<IActionResult> SignOut(string? returnUrl)
    {
        await ProjectSignInHelper.SignOutProjectAsync(HttpContext);
        return RedirectToAction(nameof(Login), new { returnUrl = Url.IsLocalUrl(returnUrl) ? returnUrl : null });
    }

    /// <summary>
    /// The personal settings' "Change password": the signed-in user's own password.
    /// </summary>
    [Authorize(Policy = "project")]
    [HttpGet("change-password")]
    public IActionResult ChangePassword(string? returnUrl) =>
        View(new ProjectChangePasswordViewModel { ReturnUrl = Url.IsLocalUrl(returnUrl) ? returnUrl : null });

    /// <summary>
    /// Checked and stored as the users page sets a user's password.
    /// </summary>
    [Authorize(Policy = "project")]
    [HttpPost("change-password")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ChangePassword([FromForm] ProjectChangePasswordViewModel model)
    {
        if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext)) return StatusCode(StatusCodes.Status403Forbidden);
        model.ReturnUrl = Url.IsLocalUrl(model.ReturnUrl) ? model.ReturnUrl : null;
        ProjectAndUserSignedInInfo info = ProjectSignInHelper.GetProjectAndUserInfo(HttpContext)!;
        using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(info.ProjectUnique, Am, new GetInfoOfProjectParameters { ThrowOnException = false });
        var project = loaded.Project;
        User? user = project?.UserManager.GetUserByID(info.UserId);
        if (project == null || user == null || !user.CanChangePassword())
        {
            model.Error = GlobalRes.CannotChangePassword;
            return View(model);
        }

        string password = ProjectUserPasswordHelper.NormalizePassword(model.NewPassword);
        model.Error = ProjectUserPasswordHelper.CheckLength(project, password);
        if (model.Error == null && !new UserManagementPasswordComplexityController(project).DoesFulfillPasswordComplexity(password, out string? complexityMessage))
            model.Error = complexityMessage ?? Resources.AccountRes.PasswordTooShort;
        if (model.Error == null)
        {
            user.Password = password;
            user.Store();
            new WindowsClientUserManagementProcessor(Am).SyncChangedLocalPassword(project, user);
            model.Message = Resources.AccountRes.PasswordChanged;
        }
        model.NewPassword = null;
        return View(model);
    }

    /// <summary>
    /// The project menu's "Windows client": the page that hands the desktop client the link of this project, whose last
    /// part is a one-time token that the client exchanges for its user (the client service's LookupWindowsOpenToken).
    /// </summary>
    [Authorize(Policy = "project")]
    [HttpGet("windows-client")]
    public IActionResult GotoWinClient()
    {
        ProjectAndUserSignedInInfo info = ProjectSignInHelper.GetProjectAndUserInfo(HttpContext)!;
        using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(info.ProjectUnique, Am, new GetInfoOfProjectParameters { ThrowOnException = false });
        if (loaded.Project == null) return NotFound();
        string token = WinWebLogInHelper.InitiateLogIn(new WinWebInitiateLogInInformation { ProjectUnique = loaded.Project.UniqueIDAsString, ProjectUserID = info.UserId });
        return View("~/Views/GarravioLinkRedirect/Redirect.cshtml", new SybeNix.WebMvcApplication.ViewModels.GarravioLinkRedirect.GarravioLinkRedirectModel
        {
            RedirectToUrl = Runtime.Code.BusinessLogic.Linking.LinkingHelper.GetGarravioLinkToElement(loaded.Project) + "/" + token
        });
    }

    /// <summary>
    /// The form with the projects this server holds to choose from.
    /// </summary>
    private ProjectLoginViewModel CreateModel(ProjectLoginViewModel model)
    {
        model.Projects = ServerProjectInfoCentral.GetAllAvailableProjects(Am)
            .Select(p => new ProjectLoginProjectOption(p.ProjectUniqueID, Path.GetFileName(p.BaseFolderPath.TrimEnd('/', '\\'))))
            .OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToArray();
        return model;
    }
}
