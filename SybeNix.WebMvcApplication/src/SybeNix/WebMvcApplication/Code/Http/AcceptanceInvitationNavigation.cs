/*
 * Builds route values for an invitation acceptance link, with the root area and the current
 * language as both the culture and the UI culture.
 */
using Microsoft.AspNetCore.Routing;
using RuntimeWebMain.BusinessLogic.Internationalization;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Code.Http;

public static class AcceptanceInvitationNavigation
{
    public static RouteValueDictionary RouteValues(Guid projectId, Guid invitationId, IAppSettings settings)
    {
        // The language is read once so that both culture entries carry the same value.
        var currentCulture = new LanguageHelper(settings).CurrentLanguage;
        return new RouteValueDictionary
        {
            ["area"] = string.Empty,
            ["projectId"] = projectId,
            ["invitationId"] = invitationId,
            ["culture"] = currentCulture,
            ["ui-culture"] = currentCulture,
        };
    }
}
