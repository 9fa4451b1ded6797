/*
 * Signs the administrator into the admin area under the "AdminScheme" authentication scheme, and
 * signs out. A posted login is throttled per remote address and checked against the recovery
 * store. A correct password signs in with claims that carry the stamp the store returns. Blocked
 * or wrong attempts redisplay the login view with an error.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebLoginProtection;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

/// <summary>
/// Sign-in to the admin area with the admin password, and sign-out.
/// </summary>
[Area("Admin")]
[Route("admin/account")]
public sealed class AccountController(LoginProtectionService protection) : Controller
{
    private const string LoginView = "~/Areas/Admin/Views/Account/Login.cshtml";

    [AllowAnonymous]
    [HttpGet("login")]
    public IActionResult Login(string? returnUrl)
    {
        // Kept so the login form posts the return address back.
        ViewData["ReturnUrl"] = returnUrl;
        return View(LoginView);
    }

    [AllowAnonymous]
    [HttpPost("login")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Login([FromForm] string? password, [FromForm] string? returnUrl)
    {
        ViewData["ReturnUrl"] = returnUrl;
        // Connections with no known remote address share one "unknown" bucket.
        string remote = HttpContext.Connection.RemoteIpAddress?.ToString() ?? "unknown";
        // The same throttle bucket as the password re-check of sensitive admin actions.
        using LoginAttempt attempt = protection.Begin("admin", "administrator", remote);
        if (!attempt.IsAllowed)
        {
            ViewData["Error"] = WebLoginProtectionIntegration.Reject(Response, attempt);
            return View(LoginView);
        }

        // A blank password skips the store lookup and counts as a failed attempt.
        string? stamp = string.IsNullOrWhiteSpace(password)
            ? null
            : new AdminRecoveryStore().GetSessionStamp(password);
        // Complete runs before the stamp check, so every attempt is recorded. If it returns false,
        // even a correct password is refused.
        if (!attempt.Complete(stamp != null) || stamp == null)
        {
            ViewData["Error"] = AdminRes.WrongPassword;
            Response.StatusCode = StatusCodes.Status401Unauthorized;
            return View(LoginView);
        }

        // The credential generation lets a password change end the sessions signed in before it.
        var identity = new ClaimsIdentity(
            [
                new Claim(ClaimTypes.Name, "administrator"),
                new Claim("IsAdmin", "true"),
                new Claim("AdminCredentialGeneration", stamp)
            ],
            "AdminScheme");
        await HttpContext.SignInAsync("AdminScheme", new ClaimsPrincipal(identity));
        // Only local return addresses are followed; any other value falls back to /admin.
        return LocalRedirect(Url.IsLocalUrl(returnUrl) ? returnUrl! : "/admin");
    }

    [HttpPost("logout")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Logout()
    {
        await HttpContext.SignOutAsync("AdminScheme");
        return RedirectToAction(nameof(Login));
    }
}
