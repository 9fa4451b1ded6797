/*
 * Lets administrators view, save, restore and test the SMTP settings held by AdminSmtpStore, and
 * answers 404 on every route while demo budget mode is enabled. Save and restore pass the caller's
 * credential-generation claim to the store, and the store can refuse the change. A failed save or
 * test re-renders the Index view through Page, which reloads the stored settings and flags. A
 * success stores a notice in TempData and redirects, so refreshing the browser does not resend the
 * form.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using SybeNix.WebMvcApplication.Areas.Admin.Code;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Recovery;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

[Area("Admin")]
[Authorize(Policy = "admin")]
[AutoValidateAntiforgeryToken]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
[Route("admin/smtp")]
public sealed class AdminSmtpController : Controller
{
    private readonly AdminSmtpStore _store;
    private readonly AdminRecoveryMail _mail;
    private readonly DemoAiBudgetOptions _demo;

    public AdminSmtpController(AdminSmtpStore store, AdminRecoveryMail mail, DemoAiBudgetOptions demo)
    {
        _store = store;
        _mail = mail;
        _demo = demo;
    }

    /// <summary>
    /// Setting context.Result short-circuits the action, so in demo mode no action here runs and
    /// each request gets 404.
    /// </summary>
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        if (_demo.Enabled)
        {
            context.Result = NotFound();
        }

        base.OnActionExecuting(context);
    }

    /// <summary>
    /// Null when the signed-in principal has no such claim; the value is passed unchanged to the
    /// store's save and restore calls.
    /// </summary>
    private string SessionGeneration => User.FindFirst("AdminCredentialGeneration")?.Value;

    [HttpGet("")]
    public IActionResult Index()
    {
        return Page();
    }

    [HttpPost("save")]
    public IActionResult Save([FromForm] AdminSmtpForm form, [FromForm] string password)
    {
        // Checks run in order and short-circuit: posted enum numbers outside the defined values
        // are rejected before the store is called, and a null host or from address becomes an
        // empty string.
        if (!ModelState.IsValid
            || !Enum.IsDefined(form.Security)
            || !Enum.IsDefined(form.Authentication)
            || !_store.TrySave(
                form.Host ?? "",
                form.Port,
                form.Security,
                form.Authentication,
                form.IgnoreCertificateErrors,
                form.FromAddress ?? "",
                form.UserName,
                password,
                form.ClearPassword,
                form.TenantId,
                form.ClientId,
                SessionGeneration))
        {
            // Re-renders with the posted form rather than the stored values, so the user's entries
            // stay on screen beside the error.
            return Page(form, AdminRes.SmtpInvalid);
        }

        TempData["AdminSavedNotice"] = AdminRes.SmtpSaved;
        // Returns to the page given by AdminPageNavigation.Origin; LocalRedirect accepts only
        // local URLs.
        return LocalRedirect(AdminPageNavigation.Origin(Request));
    }

    [HttpPost("restore")]
    public IActionResult Restore()
    {
        // When RestoreHost returns false, the response is a challenge on the AdminScheme scheme
        // rather than an error page.
        return _store.RestoreHost(SessionGeneration) ? Notice(AdminRes.SmtpRestored) : Challenge("AdminScheme");
    }

    [HttpPost("test")]
    public async Task<IActionResult> Test([FromForm] string recipient, CancellationToken cancellationToken)
    {
        // The address is checked before trimming, and the trimmed value is the one the test mail
        // is sent to.
        if (!AdminRecoveryStore.IsValidAddress(recipient))
        {
            return Page(error: AdminRes.RecoveryInvalidAddress);
        }

        AdminSmtpTestResult result = await _mail.TestDeliveryAsync(recipient.Trim(), cancellationToken);
        // Each non-accepted result maps to its own localized message, and any other value falls
        // back to the generic SmtpFailed text.
        return result == AdminSmtpTestResult.Accepted
            ? Notice(AdminRes.SmtpSuccess)
            : Page(
                error: result switch
                {
                    AdminSmtpTestResult.InvalidSettings => AdminRes.SmtpInvalid,
                    AdminSmtpTestResult.CertificateOrTls => AdminRes.SmtpTestTlsError,
                    AdminSmtpTestResult.AuthenticationRejected => AdminRes.SmtpTestAuthError,
                    AdminSmtpTestResult.RecipientRejected => AdminRes.SmtpTestRecipientError,
                    AdminSmtpTestResult.ConnectionFailed => AdminRes.SmtpTestConnectionError,
                    _ => AdminRes.SmtpFailed
                });
    }

    /// <summary>
    /// Shared render path: a null form is filled from the stored settings, so a GET shows the
    /// current values, while Override and HasPassword always come from storage even when a posted
    /// form is shown.
    /// </summary>
    private IActionResult Page(AdminSmtpForm form = null, string error = null)
    {
        AdminSmtpView settings = _store.GetSettings();
        ViewData["Error"] = error;
        ViewData["Override"] = settings.IsOverride;
        ViewData["HasPassword"] = settings.HasPassword;
        return View(
            "Index",
            form ?? new AdminSmtpForm
            {
                Host = settings.Host,
                Port = settings.Port,
                Security = settings.Security,
                Authentication = settings.Authentication,
                IgnoreCertificateErrors = settings.IgnoreCertificateErrors,
                FromAddress = settings.FromAddress,
                UserName = settings.UserName,
                TenantId = settings.TenantId,
                ClientId = settings.ClientId
            });
    }

    private IActionResult Notice(string message)
    {
        TempData["SmtpNotice"] = message;
        // Redirecting after the POST keeps the notice in TempData for the next request, and a
        // browser refresh then repeats only the GET.
        return RedirectToAction("Index", new { returnUrl = AdminPageNavigation.Origin(Request) });
    }
}
