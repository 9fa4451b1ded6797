/*
 * Serves the first-time page for setting the admin password. Both actions fetch the server's
 * administration status on each request, so access is checked again when the form is posted. A
 * valid password is handed to a new AdminRecoveryStore, and success leads to the admin login.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery;
using SybeNix.WebMvcApplication.Code.Administration;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

/// <summary>
/// First setup of the server: assigns the admin password. Reachable only while no password is
/// stored, and then only from this machine or with project design rights.
/// </summary>
[Area("Admin")]
[Route("admin/initial-settings")]
public sealed class InitialSettingsController(ServerAdministrationStatusService statusService) : Controller
{
    private const string IndexView = "~/Areas/Admin/Views/InitialSettings/Index.cshtml";

    /// <summary>
    /// Anonymous access is needed because no admin account can sign in before setup, so the status
    /// check controls access instead.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("")]
    public async Task<IActionResult> Index(CancellationToken cancellationToken)
    {
        ServerAdministrationStatus status = await statusService.GetAsync(HttpContext, cancellationToken);
        if (!status.IsSetupRequired)
            return Redirect(ServerAdministrationStatus.EntryPath);
        // Setup is still pending but this caller may not perform it, so the page is refused.
        return status.CanInitialize ? View(IndexView) : StatusCode(StatusCodes.Status403Forbidden);
    }

    [AllowAnonymous]
    [HttpPost("")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Index([FromForm] string? password, [FromForm] string? repeatPassword, CancellationToken cancellationToken)
    {
        ServerAdministrationStatus status = await statusService.GetAsync(HttpContext, cancellationToken);
        if (!status.CanInitialize)
            return StatusCode(StatusCodes.Status403Forbidden);

        // Length counts the trimmed value, so "   abc   " counts as 3 and is rejected, while the
        // untrimmed text is what gets compared and stored.
        if (password is null || password.Trim().Length < 10)
            ViewData["Error"] = AdminRes.AdminPasswordTooShort;
        else if (password != repeatPassword)
            ViewData["Error"] = AdminRes.RecoveryMismatch;
        else if (new AdminRecoveryStore().TryInitializePassword(password))
            return RedirectToAction("Login", "Account", new { area = "Admin", returnUrl = "/admin" });
        else
            return Redirect(ServerAdministrationStatus.EntryPath);
        // Only the two validation failures reach here, and they show the form again with the
        // message in ViewData.
        return View(IndexView);
    }
}
