/*
 * Shows and saves the company's OpenID Connect sign-in provider for the admin area. The GET action
 * fills the form from the stored provider. The POST action either disables sign-in or validates
 * the form and saves it, keeping the stored secret when none is posted. After disabling or saving,
 * the cached options for the remote scheme are dropped, so the next sign-in builds them again.
 */
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Code.Authorization.CompanySignIn;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

public sealed partial class AdminController : AdminMvcBaseController
{
    /// <summary>
    /// The company's identity provider (OpenID Connect) that the projects may let their users sign in with
    /// (/project/settings/company-sign-in).
    /// </summary>
    [HttpGet("company-sign-in")]
    public IActionResult CompanySignIn()
    {
        CompanySignInProvider provider = HttpContext.RequestServices.GetRequiredService<CompanySignInStore>().Read();
        // Without a stored provider the form starts from defaults. Otherwise it shows only whether
        // a secret exists, never the secret itself.
        return View(CompanySignInView, provider == null ? new AdminCompanySignInModel() : new AdminCompanySignInModel
        {
            Enabled = true, Name = provider.Name, Authority = provider.Authority, ClientId = provider.ClientId,
            HasSecret = provider.ProtectedSecret.Length > 0, MatchBy = provider.MatchBy, Scopes = provider.Scopes
        });
    }

    /// <summary>
    /// Stores the provider (an empty secret keeps the stored one) or turns company sign-in off; the sign-in handler
    /// then works with what is stored.
    /// </summary>
    [HttpPost("company-sign-in")]
    [ValidateAntiForgeryToken]
    public IActionResult CompanySignIn(AdminCompanySignInModel model)
    {
        CompanySignInStore store = HttpContext.RequestServices.GetRequiredService<CompanySignInStore>();
        CompanySignInProvider current = store.Read();
        if (!model.Enabled)
            store.Disable();
        else
        {
            // An empty posted secret falls back to the stored one, so a missing secret is caught
            // below only when nothing is stored.
            string secret = string.IsNullOrEmpty(model.ClientSecret) && current?.ProtectedSecret.Length > 0 ? store.ReadSecret(current) : model.ClientSecret;
            // Scopes are split on single spaces: "openid profile" passes, "profile" or null fails.
            if (!CompanySignInProvider.IsHttpsEndpoint(model.Authority) || string.IsNullOrWhiteSpace(model.ClientId) || string.IsNullOrEmpty(secret)
                || model.MatchBy is not ("email" or "username") || model.Scopes?.Split(' ').Contains("openid") != true)
            {
                ViewData["Error"] = CompanySignInText.Get("InvalidProvider");
                // The form is shown again, so HasSecret comes from the stored record.
                model.HasSecret = current?.ProtectedSecret.Length > 0;
                return View(CompanySignInView, model);
            }
            store.Save(new CompanySignInProvider(model.Name ?? string.Empty, model.Authority, model.ClientId.Trim(), model.Scopes.Trim(), model.MatchBy), secret);
        }
        // This runs after both disabling and saving.
        HttpContext.RequestServices.GetRequiredService<IOptionsMonitorCache<OpenIdConnectOptions>>().TryRemove(CompanySignInAuthentication.RemoteScheme);
        ToastNotification.Erfolg(CompanySignInText.Get("Saved"));
        return RedirectToAction(nameof(CompanySignIn));
    }
}
