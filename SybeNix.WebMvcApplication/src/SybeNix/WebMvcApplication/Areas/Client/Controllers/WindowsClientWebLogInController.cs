using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.LogIn;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;

namespace SybeNix.WebMvcApplication.Areas.Client.Controllers;

/// <summary>
/// Opens the browser session for a desktop client's link: the one-time token made by
/// <see cref="WinWebLogInHelper.InitiateLogIn"/> signs the project user in.
/// </summary>
[Area("Client")]
[AllowAnonymous]
public sealed class WindowsClientWebLogInController : Controller
{
    [HttpGet("project/account/win-login/{token}")]
    public async Task<IActionResult> WinLogIn(string token, string? returnUrl)
    {
        // Without a local page to go on to, the signed-in user lands on the project's start page, as after the sign-in form.
        string target = Url.IsLocalUrl(returnUrl) ? returnUrl! : Url.Action("Index", "Home", new { area = "Project" })!;
        WinWebInitiateLogInInformation? identity = WinWebLogInHelper.CompleteLogIn(token);
        if (identity == null)
        {
            // A used or expired link falls back to the normal sign-in.
            return LocalRedirect("~/project/account/login?returnUrl=" + Uri.EscapeDataString(target));
        }
        await ProjectSignInHelper.SignInProjectAsync(HttpContext, identity.ProjectUnique, identity.ProjectUserID);
        return LocalRedirect(target);
    }
}
