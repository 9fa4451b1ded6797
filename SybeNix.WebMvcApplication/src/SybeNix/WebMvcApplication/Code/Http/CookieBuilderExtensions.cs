/*
 * Applies shared cookie defaults: strict same-site and HTTP-only, plus, unless insecure cookies
 * are allowed, the Secure policy and a __Secure- name prefix.
 */
using Microsoft.AspNetCore.Http;

namespace SybeNix.WebMvcApplication.Code.Http;

public static class CookieBuilderExtensions
{
    public static void SetDefaultSettings(this CookieBuilder @this, bool allowInsecureCookies)
    {
        @this.SameSite = SameSiteMode.Strict;
        @this.HttpOnly = true;
        @this.SecurePolicy = allowInsecureCookies ? CookieSecurePolicy.None : CookieSecurePolicy.Always;
        @this.Name = allowInsecureCookies ? "GarravioAntiforgery" : "__Secure-GarravioAntiforgery";
    }
}
