/*
 * Looks up acceptance-invitation strings for the current UI culture and returns the key itself
 * when no resource exists, with Code adding the "Code_" prefix.
 */
using System.Globalization;
using SybeNix.Runtime.Code.Localization;

namespace SybeNix.WebMvcApplication.Localization;

public static class AcceptanceInvitationLocalization
{
    public static string Get(string key) =>
        AcceptanceInvitationRes.ResourceManager
            .GetString(key, CultureInfo.CurrentUICulture) ?? key;

    public static string Code(string key) => Get("Code_" + key);
}
