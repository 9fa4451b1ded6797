/*
 * Holds the experimental area keys and decides whether an area is enabled. The decision comes from
 * the ExperimentalWebAreas section of AppSettings: a global switch plus a list of disabled keys.
 * Keys are matched after trimming, with underscores turned into hyphens, ignoring case.
 */
using System;

using System.Linq;

using RuntimeWebMain.Services;

using SybeNix.WebMvcApplication.Code.Services;

using SybeNix.WebMvcApplication.Localization;



namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;



public static class ProjectExperimentalWebAreas

{

    public const string Requirements = "requirements";

    public const string TestLibrary = "test-library";

    public const string PerformedTests = "performed-tests";

    public const string Reviews = "reviews";

    public const string Reports = "reports";

    public const string TestVariants = "test-variants";

    public const string Packages = "packages";



    public static bool IsEnabled(IAppSettings settings, string areaKey)

    {

        // Settings of any other IAppSettings type have no such section, so every area counts as
        // enabled.
        if (settings is not AppSettings systemSettings)

        {

            return true;

        }



        ExperimentalWebAreaSettings governance = systemSettings.ExperimentalWebAreas;

        return governance.Enabled && !ContainsArea(governance.DisabledAreas, areaKey);

    }



    public static string GetDisabledMessage()

    {

        return WebUiRes.UiExperimentalAreaDisabled_Manual;

    }



    private static bool ContainsArea(string[] areaKeys, string areaKey)

    {

        // A missing disabled list means no area is disabled.
        if (areaKeys is null)

        {

            return false;

        }



        return areaKeys.Any(x => string.Equals(Normalize(x), Normalize(areaKey), StringComparison.OrdinalIgnoreCase));

    }



    private static string Normalize(string value)

    {

        // Example: " Test_Library " becomes "Test-Library", which matches TestLibrary when
        // compared case-insensitively.
        return (value ?? string.Empty).Trim().Replace("_", "-");

    }

}
