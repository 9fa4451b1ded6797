/*
 * Serves anonymous requests to admin/entry and chooses where to send the visitor from an
 * administration status read on each request. While setup is required, the visitor goes to initial
 * settings if initialization is allowed, and otherwise sees an entry page or gets a 403. Once
 * setup is done, managers go to the admin home and everyone else goes to login with returnUrl
 * /admin.
 */
using System.Threading;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Code.Administration;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

[Area("Admin")]
[Route("admin/entry")]
public sealed class AdminEntryController : Controller
{
    private readonly ServerAdministrationStatusService _statusService;

    public AdminEntryController(ServerAdministrationStatusService statusService)
    {
        _statusService = statusService;
    }

    [AllowAnonymous]
    [HttpGet("")]
    public async Task<IActionResult> Index(CancellationToken cancellationToken)
    {
        ServerAdministrationStatus status = await _statusService.GetAsync(HttpContext, cancellationToken);
        if (status.IsSetupRequired)
        {
            if (status.CanInitialize)
            {
                return RedirectToAction("Index", "InitialSettings", new { area = "Admin" });
            }

            // Reached only when setup is required and CanInitialize is false; CanShow then decides
            // between rendering the status view and refusing with 403.
            return status.CanShow
                ? View("~/Areas/Admin/Views/Entry/Index.cshtml", status)
                : StatusCode(StatusCodes.Status403Forbidden);
        }

        return status.CanManage
            ? RedirectToAction("Index", "Admin", new { area = "Admin" })
            : RedirectToAction(
                "Login",
                "Account",
                new { area = "Admin", returnUrl = "/admin" });
    }
}
