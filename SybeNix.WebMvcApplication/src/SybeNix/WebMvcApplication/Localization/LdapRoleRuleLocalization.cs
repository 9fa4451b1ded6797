/*
 * Returns localized LdapRoleRuleRes strings by key for the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization
{
    public static class LdapRoleRuleLocalization
    {
        private static readonly ResourceManager Manager =
            new ResourceManager(
                "SybeNix.WebMvcApplication.Localization.LdapRoleRuleRes",
                typeof(LdapRoleRuleLocalization).Assembly);

        public static string Get(string key)
        {
            // GetString returns null for an unknown key, so the OperationFailed text is returned
            // instead, or null if that entry is missing too.
            return Manager.GetString(key, CultureInfo.CurrentUICulture) ??
                   Manager.GetString("OperationFailed", CultureInfo.CurrentUICulture);
        }
    }
}
