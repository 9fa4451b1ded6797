/*
 * Stores or clears the user's UI language choice from form posts. Three routes for admin, project
 * and anonymous users share one handler, which accepts only supported UI cultures and redirects to
 * a local return URL.
 */
namespace SybeNix.WebMvcApplication.Controllers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

/// <summary>
/// Antiforgery validation applies to all three actions.
/// </summary>
[ValidateAntiForgeryToken]
public sealed class UiLanguageController(IOptions<RequestLocalizationOptions> localization) : Controller
{
    [HttpPost("admin/preferences/language")]
    [Authorize(AuthenticationSchemes = "AdminScheme")]
    public IActionResult SetAdmin([FromForm] string language, [FromForm] string returnUrl) => Set(language, returnUrl);

    [HttpPost("project/preferences/language")]
    [Authorize(AuthenticationSchemes = "ProjectScheme")]
    public IActionResult SetProject([FromForm] string language, [FromForm] string returnUrl) => Set(language, returnUrl);

    [HttpPost("preferences/language")]
    [AllowAnonymous]
    public IActionResult Set([FromForm] string language, [FromForm] string returnUrl)
    {
        // This is checked first, so a non-local returnUrl is rejected before any cookie changes.
        if (!Url.IsLocalUrl(returnUrl)) return BadRequest();
        if (language == "auto")
        {
            // "auto" deletes the culture cookie at the root path, so no stored choice is left.
            Response.Cookies.Delete(CookieRequestCultureProvider.DefaultCookieName, new CookieOptions { Path = "/" });
        }
        else
        {
            // The match ignores case, so "DE-de" finds "de-DE", and the saved culture is the
            // configured one, not the posted text.
            var supported = localization.Value.SupportedUICultures?.FirstOrDefault(candidate =>
                string.Equals(candidate.Name, language, StringComparison.OrdinalIgnoreCase));
            // A null SupportedUICultures list or no matching culture both give BadRequest.
            if (supported == null) return BadRequest();
            Code.Http.ExplicitRequestCultureCookie.Save(HttpContext, new RequestCulture(supported));
        }
        return LocalRedirect(returnUrl);
    }
}
