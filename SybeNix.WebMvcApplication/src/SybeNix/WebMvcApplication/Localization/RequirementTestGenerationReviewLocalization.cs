/*
 * Reads test-generation review texts from RequirementTestGenerationReviewRes in the current UI
 * culture, echoing the key itself when no entry exists.
 */
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization
{
    public static class RequirementTestGenerationReviewLocalization
    {
        private static readonly ResourceManager Manager = new("SybeNix.WebMvcApplication.Localization.RequirementTestGenerationReviewRes",
            typeof(RequirementTestGenerationReviewLocalization).Assembly);
        public static string Get(string key) => Manager.GetString(key, global::System.Globalization.CultureInfo.CurrentUICulture) ?? key;
    }
}
