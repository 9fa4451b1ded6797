/*
 * Signs a visitor in to one of the server's projects, either by password with an optional
 * authenticator-app step or through the company identity provider. It also lets a signed-in user
 * manage that app, change the password, sign out and open the Windows client. Every action loads
 * its project afresh inside a using, so the project is disposed when the action returns and only
 * plain values reach the views. When the project requires the app, the password step returns the
 * form with a protected challenge, and a posted challenge alone routes the next POST to the code
 * step.
 */
using System.Security.Cryptography;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Mvc;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebLoginProtection;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.LogIn;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LogIn;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Account;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Authorization.CompanySignIn;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Sign-in to a project with the project user's name and password (and the code of the user's authenticator app where
/// the project requires it), the user's authenticator app, and sign-out.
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
    LoginProtectionService protection,
    IDataProtectionProvider dataProtection) : Controller
{
    public const string ProjectSharingCapabilityId = "project.account.sharing";
    public const string ClientAccessCapabilityId = "project.account.client-access";
    public const string GuestTesterInviteCapabilityId = "project.guest-tester.invite";
    public const string GuestTesterRevokeCapabilityId = "project.guest-tester.revoke";
    public const string AccountKeyCapabilityId = "project.account.key";

    /// <summary>
    /// MVC creates a controller per request, so this holds that request's services; every project
    /// load and the password sync below go through it.
    /// </summary>
    private ProjectAppManager Am { get; } = new(httpContextAccessor, settings, repositories, environment, logger, memoryCaching);

    /// <summary>
    /// The project can be named by any of three query parameters, and the first non-null one wins:
    /// ?project=A&amp;projectUnique=B gives A. CompanyComplete redirects here with companyError
    /// set, which shows the provider failure text.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("login")]
    public IActionResult Login(string? projectId, string? project, string? projectUnique, string? returnUrl, bool companyError = false) =>
        View(CreateModel(new ProjectLoginViewModel
        {
            ProjectId = projectId ?? project ?? projectUnique, ReturnUrl = returnUrl, Error = companyError ? CompanySignInText.Get("ProviderFailure") : null
        }));

    [AllowAnonymous]
    [HttpPost("login")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Login([FromForm] ProjectLoginViewModel model)
    {
        // The second step ignores the posted project id and user name and goes only by what the
        // challenge carries.
        if (model.FactorChallenge != null)
            return await LoginWithFactorCodeAsync(model);
        // Only project and user name are required here; a missing password is passed on below as
        // an empty string.
        if (string.IsNullOrWhiteSpace(model.ProjectId) || string.IsNullOrWhiteSpace(model.UserName))
        {
            model.Error = Resources.AccountRes.UserOrPasswordMissing;
            return View(CreateModel(model));
        }

        // The attempt is keyed by the trimmed project id with a fixed prefix, the trimmed user
        // name and the client address. All requests without a known address share the address
        // "unknown".
        string remote = HttpContext.Connection.RemoteIpAddress?.ToString() ?? "unknown";
        using LoginAttempt attempt = protection.Begin("project:" + model.ProjectId.Trim(), model.UserName.Trim(), remote);
        // A refused attempt never reaches the credential check; Reject is handed the response and
        // returns the message to show.
        if (!attempt.IsAllowed)
        {
            model.Error = WebLoginProtectionIntegration.Reject(Response, attempt);
            return View(CreateModel(model));
        }

        using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(model.ProjectId.Trim(), Am,
            new GetInfoOfProjectParameters { ThrowOnException = false, CheckForIgnore = true });
        // With ThrowOnException off, a project that is unknown or fails to load leaves Project
        // null rather than throwing.
        var project = loaded.Project;
        User? user = project?.UserManager.GetUserBySamName(model.UserName.Trim(), DataCacheUsage.DefaultCacheUsage);
        string hint = Resources.AccountRes.LoginError_WrongUserOrPass;
        // CanUserLogin gets the untrimmed typed name and takes the user by ref, so it may replace
        // it. It overwrites hint; when the project is null it is not called, and the preset hint
        // stands.
        bool success = project != null && UserController.CanUserLogin(project, ref user, model.UserName, model.Password ?? string.Empty, false, out hint);
        // Complete is always called first to record the outcome. If it returns false, even a right
        // password fails; a wrong password fails regardless.
        if (!attempt.Complete(success) || !success)
        {
            model.Error = string.IsNullOrWhiteSpace(hint) ? Resources.AccountRes.LoginError_WrongUserOrPass : hint;
            // The form is rendered again, but with a 401 status so clients can tell the failure
            // from the first GET.
            Response.StatusCode = StatusCodes.Status401Unauthorized;
            return View(CreateModel(model));
        }

        // Where the project requires the authenticator app, the password leads on to the code's form.
        if (new ProjectLocalSignInPolicy(project!).RequiresFactor && ProjectLocalFactorService.CanManage(project!, user!))
        {
            // The password is cleared so the second form does not carry it back.
            model.Password = null;
            // A user who has not set up the app gets no challenge: the form shows an error with a
            // 401 and the sign-in stops here. An enrolled user gets a challenge protecting
            // "<project unique id>|<user id>" for five minutes, for example "...|42".
            if (!FactorService(project!).IsEnrolled(user!.UniqueID))
            {
                model.Error = LocalFactorText.Get("RequiredForProject");
                Response.StatusCode = StatusCodes.Status401Unauthorized;
            }
            else
                model.FactorChallenge = SignInFactorProtector.Protect(project!.UniqueIDAsString + "|" + user.ID, TimeSpan.FromMinutes(5));
            return View(CreateModel(model));
        }

        // The sign-in itself is made only here, when the password was right and no app code is
        // needed.
        await ProjectSignInHelper.SignInProjectAsync(HttpContext, project!.UniqueIDAsString, user!.ID);
        // A null or non-local return URL falls back to the project home, so LocalRedirect is only
        // given local paths.
        return LocalRedirect(Url.IsLocalUrl(model.ReturnUrl) ? model.ReturnUrl! : Url.Action("Index", "Home", new { area = "Project" })!);
    }

    /// <summary>
    /// The second step of a sign-in whose password was right: the authenticator app's code, or a recovery code, of the
    /// user that the step's challenge names.
    /// </summary>
    private async Task<IActionResult> LoginWithFactorCodeAsync(ProjectLoginViewModel model)
    {
        string[] pending;
        try
        {
            // Unprotect throws CryptographicException for a changed or expired challenge.
            // Otherwise pending[0] is the project unique id and pending[1] the user id written by
            // the password step.
            pending = SignInFactorProtector.Unprotect(model.FactorChallenge!).Split('|');
        }
        catch (CryptographicException)
        {
            // Dropping the challenge puts the next post back on the password step.
            model.FactorChallenge = null;
            model.Error = LocalFactorText.Get("CodeInvalid");
            return View(CreateModel(model));
        }

        using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(pending[0], Am, new GetInfoOfProjectParameters { ThrowOnException = false });
        // The user is looked up by the id from the challenge; if the project is gone, the user is
        // null and the code check below fails.
        User? user = loaded.Project?.UserManager.GetUserByID(int.Parse(pending[1], System.Globalization.CultureInfo.InvariantCulture));
        using LoginAttempt attempt = protection.Begin("project:" + pending[0], user?.SamName ?? pending[1], HttpContext.Connection.RemoteIpAddress?.ToString() ?? "unknown");
        // This keys on the user's SamName, so it normally counts together with the password step's
        // attempts; if the user is gone, the id string takes its place.
        if (!attempt.IsAllowed)
        {
            model.Error = WebLoginProtectionIntegration.Reject(Response, attempt);
            return View(CreateModel(model));
        }
        // A missing or inactive user fails before TryConsume, so no code is used up. A non-null
        // user implies a loaded project, which the null-forgiving call relies on.
        bool success = user is { IsActive: true } && FactorService(loaded.Project!).TryConsume(user.UniqueID, model.Code);
        // The same rule as the password step applies: Complete's refusal fails even a right code.
        if (!attempt.Complete(success) || !success)
        {
            model.Error = LocalFactorText.Get("CodeInvalid");
            Response.StatusCode = StatusCodes.Status401Unauthorized;
            return View(CreateModel(model));
        }

        await ProjectSignInHelper.SignInProjectAsync(HttpContext, loaded.Project!.UniqueIDAsString, user!.ID);
        return LocalRedirect(Url.IsLocalUrl(model.ReturnUrl) ? model.ReturnUrl! : Url.Action("Index", "Home", new { area = "Project" })!);
    }

    /// <summary>
    /// Starts the sign-in with the company's identity provider for the chosen project, where the project allows it; the
    /// provider's answer comes back to the sign-in handler's callback, which goes on to CompanyComplete.
    /// </summary>
    [AllowAnonymous]
    [HttpPost("company-sign-in")]
    [ValidateAntiForgeryToken]
    public IActionResult CompanySignIn([FromForm] ProjectLoginViewModel model)
    {
        // Read returns null when no company provider is configured, which refuses this sign-in.
        CompanySignInProvider? provider = HttpContext.RequestServices.GetRequiredService<CompanySignInStore>().Read();
        using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(model.ProjectId?.Trim() ?? string.Empty, Am,
            new GetInfoOfProjectParameters { ThrowOnException = false, CheckForIgnore = true });
        // Only the modes "optional" and "required" allow company sign-in. A missing project or
        // provider shows the NotAllowed error on the login view.
        if (provider == null || loaded.Project?.Settings.CompanySignInMode is not ("optional" or "required"))
        {
            model.Error = CompanySignInText.Get("NotAllowed");
            return View(nameof(Login), CreateModel(model));
        }
        // The callback path sits under the app's path base. The items set below travel in the
        // authentication properties to CompanyComplete.
        var properties = new AuthenticationProperties { RedirectUri = Request.PathBase + CompanySignInAuthentication.Complete };
        // The provider revision is stored so CompanyComplete can refuse a sign-in started under a
        // provider configuration that has since changed.
        properties.Items[CompanySignInAuthentication.RevisionItem] = provider.Revision;
        properties.Items[CompanySignInAuthentication.ProjectItem] = loaded.Project.UniqueIDAsString;
        // A non-local return URL is stored as null, so CompanyComplete falls back to the project
        // home.
        properties.Items[CompanySignInAuthentication.ReturnItem] = Url.IsLocalUrl(model.ReturnUrl) ? model.ReturnUrl : null;
        return Challenge(properties, CompanySignInAuthentication.RemoteScheme);
    }

    /// <summary>
    /// Turns the company account that the identity provider signed in (the pending sign-in) into the sign-in of the
    /// project's user with that account, where the project still allows it and the account was not provisioned for
    /// another identity.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("company-complete")]
    public async Task<IActionResult> CompanyComplete()
    {
        // The pending result is read first and the pending scheme signed out right after, so the
        // pending sign-in is consumed whatever the outcome below.
        AuthenticateResult pending = await HttpContext.AuthenticateAsync(CompanySignInAuthentication.PendingScheme);
        await HttpContext.SignOutAsync(CompanySignInAuthentication.PendingScheme);
        CompanySignInProvider? provider = HttpContext.RequestServices.GetRequiredService<CompanySignInStore>().Read();
        // Returns null when the pending result has no properties or lacks the key.
        string? Item(string key) => pending.Properties?.Items.TryGetValue(key, out string? value) == true ? value : null;
        string? account = pending.Principal?.FindFirst(CompanySignInAuthentication.AccountClaim)?.Value;
        string? subject = pending.Principal?.FindFirst(CompanySignInAuthentication.SubjectClaim)?.Value;
        // Any missing piece or a revision mismatch redirects to the login GET with companyError,
        // which shows ProviderFailure.
        if (!pending.Succeeded || provider == null || account == null || subject == null
            || Item(CompanySignInAuthentication.RevisionItem) != provider.Revision)
            return RedirectToAction(nameof(Login), new { companyError = true });

        // Project and return URL come from the items stored at the challenge, not from this
        // request.
        var model = new ProjectLoginViewModel
        {
            ProjectId = Item(CompanySignInAuthentication.ProjectItem), ReturnUrl = Item(CompanySignInAuthentication.ReturnItem)
        };
        using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(model.ProjectId ?? string.Empty, Am,
            new GetInfoOfProjectParameters { ThrowOnException = false, CheckForIgnore = true });
        var project = loaded.Project;
        // The project's mode is checked again, since it may have changed between challenge and
        // callback. MatchProjectUser chooses among all users by the account and the provider's
        // MatchBy.
        User? user = project?.Settings.CompanySignInMode is "optional" or "required"
            ? CompanySignInAuthentication.MatchProjectUser(project.UserManager.GetAllUsers(DataCacheUsage.DefaultCacheUsage), account, provider.MatchBy)
            : null;
        // This hint stands when an earlier test fails; CanUserLogin overwrites it only when the
        // chain reaches it.
        string hint = CompanySignInText.Get("NoProjectUser");
        // The user is refused when offboarded, when the company identity does not fit the user's
        // recorded one, or when CanUserLogin fails. CanUserLogin is called with an empty password
        // and its flag set.
        if (user == null || ProjectScimOffboarding.IsOffboarded(project!, user.ID)
            || !ProjectScimOffboarding.AllowsCompanyIdentity(project!, user.UniqueID, provider.Authority, provider.ClientId, subject)
            || !UserController.CanUserLogin(project!, ref user, user.SamName, string.Empty, true, out hint))
        {
            model.Error = string.IsNullOrWhiteSpace(hint) ? CompanySignInText.Get("NoProjectUser") : hint;
            Response.StatusCode = StatusCodes.Status401Unauthorized;
            return View(nameof(Login), CreateModel(model));
        }

        // The matched user is signed in exactly as after a password sign-in.
        await ProjectSignInHelper.SignInProjectAsync(HttpContext, project!.UniqueIDAsString, user!.ID);
        return LocalRedirect(Url.IsLocalUrl(model.ReturnUrl) ? model.ReturnUrl! : Url.Action("Index", "Home", new { area = "Project" })!);
    }

    /// <summary>
    /// The signed-in user's authenticator app: whether it is turned on, and with setup a new key to add to the app, which
    /// the confirmation takes back as the form's challenge. Over HTTPS only, for users who sign in with a password of the
    /// project.
    /// </summary>
    [Authorize(Policy = "project")]
    [HttpGet("local-factor")]
    public IActionResult LocalFactor(bool setup = false) => WithLocalFactor((project, user, factor, required) =>
    {
        // The setup form with a fresh 20-byte key is shown only when setup is asked for and either
        // the project does not require the app or the user is already enrolled; every other case
        // shows the status view.
        bool enrolled = factor.IsEnrolled(user.UniqueID);
        return setup && (!required || enrolled)
            ? LocalFactorSetupView(project, user, enrolled, required, RandomNumberGenerator.GetBytes(20))
            : View(nameof(LocalFactor), new LocalFactorViewModel { Enrolled = enrolled, Required = required });
    });

    /// <summary>
    /// Turns the authenticator app on (or replaces it) with the key of the setup, once the user's password and the app's
    /// code for the new key (and, replacing it, the current code) are right; shows the recovery codes once.
    /// </summary>
    [Authorize(Policy = "project")]
    [HttpPost("local-factor/confirm")]
    [ValidateAntiForgeryToken]
    public IActionResult ConfirmLocalFactor([FromForm] LocalFactorRequest request) => WithLocalFactor((project, user, factor, required) =>
    {
        bool enrolled = factor.IsEnrolled(user.UniqueID);
        byte[]? seed;
        try
        {
            // The challenge is the Base64 seed, protected under a purpose that includes this
            // project and user. A challenge issued for another user, or older than ten minutes,
            // throws CryptographicException.
            seed = Convert.FromBase64String(SetupProtector(project, user).Unprotect(request.Challenge ?? string.Empty));
        }
        catch (CryptographicException)
        {
            ModelState.AddModelError(string.Empty, LocalFactorText.Get("SetupExpired"));
            return View(nameof(LocalFactor), new LocalFactorViewModel { Enrolled = enrolled, Required = required });
        }

        // A wrong password skips TryConfirmEnrollment entirely. The enrolled flag is passed on so
        // that replacing an existing app can also check the current code.
        string[]? codes = PasswordMatches(project, user, request.Password)
            ? factor.TryConfirmEnrollment(user.UniqueID, seed, request.NewCode, request.CurrentCode, enrolled)
            : null;
        if (codes != null)
            return View(nameof(LocalFactor), new LocalFactorViewModel { Enrolled = true, Required = required, RecoveryCodes = codes });
        ModelState.AddModelError(string.Empty, LocalFactorText.Get("ConfirmationFailed"));
        // On failure the same seed is shown again under a new ten-minute challenge, so a key
        // already added to the app stays usable for the retry.
        return LocalFactorSetupView(project, user, enrolled, required, seed);
    });

    /// <summary>Turns the authenticator app off with the user's password and a current code, unless the project requires it.</summary>
    [Authorize(Policy = "project")]
    [HttpPost("local-factor/disable")]
    [ValidateAntiForgeryToken]
    public IActionResult DisableLocalFactor([FromForm] LocalFactorRequest request) => WithLocalFactor((project, user, factor, required) =>
    {
        // TryDisable is reached only once the password matches; success redirects to the status
        // page instead of rendering.
        if (PasswordMatches(project, user, request.Password) && factor.TryDisable(user.UniqueID, request.CurrentCode))
            return RedirectToAction(nameof(LocalFactor));
        // The same message appears whether the password or the code was wrong.
        ModelState.AddModelError(string.Empty, LocalFactorText.Get("CodeInvalid"));
        return View(nameof(LocalFactor), new LocalFactorViewModel { Enrolled = factor.IsEnrolled(user.UniqueID), Required = required });
    });

    private IActionResult WithLocalFactor(Func<Runtime.Code.BusinessLogic.Projects.Project, User, ProjectLocalFactorService, bool, IActionResult> action)
    {
        // Every local factor action answers 400 unless the request came over HTTPS.
        if (!Request.IsHttps)
            return BadRequest(LocalFactorText.Get("SecureConnectionRequired"));
        ProjectAndUserSignedInInfo info = ProjectSignInHelper.GetProjectAndUserInfo(HttpContext)!;
        using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(info.ProjectUnique, Am, new GetInfoOfProjectParameters { ThrowOnException = false });
        User? user = loaded.Project?.UserManager.GetUserByID(info.UserId);
        // A gone project, a missing user or a user CanManage refuses all get 403.
        if (loaded.Project == null || user == null || !ProjectLocalFactorService.CanManage(loaded.Project, user))
            return StatusCode(StatusCodes.Status403Forbidden, LocalFactorText.Get("SetupUnavailable"));
        // The action runs inside the using scope, and the project is disposed when this returns.
        // The views are rendered later, so the action must pass them plain values only.
        return action(loaded.Project, user, FactorService(loaded.Project), new ProjectLocalSignInPolicy(loaded.Project).RequiresFactor);
    }

    /// <summary>
    /// The challenge carries the seed back to the confirm action for ten minutes; the seed is kept
    /// nowhere else.
    /// </summary>
    private ViewResult LocalFactorSetupView(Runtime.Code.BusinessLogic.Projects.Project project, User user, bool enrolled, bool required, byte[] seed) =>
        View(nameof(LocalFactor), new LocalFactorViewModel
        {
            Enrolled = enrolled, Required = required, SetupKey = ProjectAuthenticatorCode.GetSetupKey(seed),
            Challenge = SetupProtector(project, user).Protect(Convert.ToBase64String(seed), TimeSpan.FromMinutes(10))
        });

    /// <summary>
    /// A new service is built per call and reads the system clock.
    /// </summary>
    private ProjectLocalFactorService FactorService(Runtime.Code.BusinessLogic.Projects.Project project) => new(project, dataProtection, TimeProvider.System);

    /// <summary>
    /// Because project and user ids are part of the purpose, a challenge unprotects only for the
    /// same user of the same project.
    /// </summary>
    private ITimeLimitedDataProtector SetupProtector(Runtime.Code.BusinessLogic.Projects.Project project, User user) =>
        dataProtection.CreateProtector("SybeNix.ProjectLocalFactor.Setup.v1", project.UniqueIDAsString, user.UniqueID.ToString("D")).ToTimeLimitedDataProtector();

    /// <summary>
    /// The purpose is fixed; the binding to project and user lives in the protected payload
    /// instead.
    /// </summary>
    private ITimeLimitedDataProtector SignInFactorProtector => dataProtection.CreateProtector("SybeNix.ProjectLocalFactor.SignIn.v1").ToTimeLimitedDataProtector();

    private static bool PasswordMatches(Runtime.Code.BusinessLogic.Projects.Project project, User user, string? password)
    {
        // A separate variable is passed by ref, so a user that CanUserLogin swaps in does not
        // replace the caller's user. The hint is discarded.
        User? checkedUser = user;
        return UserController.CanUserLogin(project, ref checkedUser, user.SamName, password ?? string.Empty, false, out _);
    }

    /// <summary>
    /// "new" hides Controller.SignOut. A non-local return URL is dropped before it is passed on to
    /// the login GET.
    /// </summary>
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
        // Shared demo visitors get 403 before the project is loaded.
        if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext)) return StatusCode(StatusCodes.Status403Forbidden);
        model.ReturnUrl = Url.IsLocalUrl(model.ReturnUrl) ? model.ReturnUrl : null;
        ProjectAndUserSignedInInfo info = ProjectSignInHelper.GetProjectAndUserInfo(HttpContext)!;
        using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(info.ProjectUnique, Am, new GetInfoOfProjectParameters { ThrowOnException = false });
        var project = loaded.Project;
        User? user = project?.UserManager.GetUserByID(info.UserId);
        // The error is the same for a gone project, a gone user and a user whose password cannot
        // be changed.
        if (project == null || user == null || !user.CanChangePassword())
        {
            model.Error = GlobalRes.CannotChangePassword;
            return View(model);
        }

        // The password is first normalized and then length-checked, where null means it passed.
        // The complexity check runs only after the length passes, and a rule without its own
        // message falls back to PasswordTooShort.
        string password = ProjectUserPasswordHelper.NormalizePassword(model.NewPassword);
        model.Error = ProjectUserPasswordHelper.CheckLength(project, password);
        if (model.Error == null && !new UserManagementPasswordComplexityController(project).DoesFulfillPasswordComplexity(password, out string? complexityMessage))
            model.Error = complexityMessage ?? Resources.AccountRes.PasswordTooShort;
        if (model.Error == null)
        {
            // The password is stored in this project first; the sync then hands it to the user
            // with the same login in the server's other projects.
            user.Password = password;
            user.Store();
            new WindowsClientUserManagementProcessor(Am).SyncChangedLocalPassword(project, user);
            model.Message = Resources.AccountRes.PasswordChanged;
        }
        // The new password is cleared whether or not it was stored, so the form never shows it
        // again.
        model.NewPassword = null;
        return View(model);
    }

    /// <summary>
    /// The project menu's "Windows client": the page that hands the desktop client the link of this project (of its first
    /// test unit that the user sees, which the client selects in its tree), whose last part is a one-time token that the
    /// client exchanges for its user (the client service's LookupWindowsOpenToken).
    /// </summary>
    [Authorize(Policy = "project")]
    [HttpGet("windows-client")]
    public IActionResult GotoWinClient()
    {
        ProjectAndUserSignedInInfo info = ProjectSignInHelper.GetProjectAndUserInfo(HttpContext)!;
        using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(info.ProjectUnique, Am, new GetInfoOfProjectParameters { ThrowOnException = false });
        // A project that cannot be loaded gives 404 before any token is made.
        if (loaded.Project == null) return NotFound();
        // The token is issued before the user is looked up, so it exists even when the user is
        // missing.
        string token = WinWebLogInHelper.InitiateLogIn(new WinWebInitiateLogInInformation { ProjectUnique = loaded.Project.UniqueIDAsString, ProjectUserID = info.UserId });
        User? user = loaded.Project.UserManager.GetUserByID(info.UserId);
        // The link points to the first root test unit the user sees; with no user or no visible
        // unit it points to the project itself.
        DBObjectBase element = (user == null ? null : loaded.Project.TestUnitManager.GetRootTestUnitsAC(user).FirstOrDefault()) ?? (DBObjectBase)loaded.Project;
        // The token is appended as the link's last path segment.
        return View("~/Views/GarravioLinkRedirect/Redirect.cshtml", new SybeNix.WebMvcApplication.ViewModels.GarravioLinkRedirect.GarravioLinkRedirectModel
        {
            RedirectToUrl = Runtime.Code.BusinessLogic.Linking.LinkingHelper.GetGarravioLinkToElement(element) + "/" + token
        });
    }

    /// <summary>
    /// The form with the projects this server holds to choose from.
    /// </summary>
    private ProjectLoginViewModel CreateModel(ProjectLoginViewModel model)
    {
        // Each project option is named after the last folder of its base path, with trailing
        // slashes trimmed: "/data/projects/Alpha/" gives "Alpha". The options are sorted
        // case-insensitively in the current culture.
        model.Projects = ServerProjectInfoCentral.GetAllAvailableProjects(Am)
            .Select(p => new ProjectLoginProjectOption(p.ProjectUniqueID, Path.GetFileName(p.BaseFolderPath.TrimEnd('/', '\\'))))
            .OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToArray();
        // The company button appears only over HTTPS with a provider configured.
        model.CanSignInWithCompany = Request.IsHttps && HttpContext.RequestServices.GetRequiredService<CompanySignInStore>().Read() != null;
        return model;
    }
}
