/*
 * Produces trash-view labels: four item types reuse the shared WebUiRes titles, and every other
 * key is read from ProjectTrashRes in the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class ProjectTrashLocalization
{
    private static readonly ResourceManager Text = new(
        "SybeNix.WebMvcApplication.Localization.ProjectTrashRes",
        typeof(ProjectTrashLocalization).Assembly);

    /// <summary>
    /// Only these exact lowercase keys are redirected; a key missing from ProjectTrashRes throws
    /// MissingManifestResourceException.
    /// </summary>
    public static string Get(string key) => key switch
    {
        "planning-folder" => WebUiRes.UiTestFolder_50E50B6A,
        "test-plan" => WebUiRes.UiTestPlan_2AC5E22B,
        "test-run" => WebUiRes.UiTestRun_C5EEBE89,
        "test-environment" => WebUiRes.UiTestEnvironment_BE3DA553,
        _ => Text.GetString(key, CultureInfo.CurrentUICulture) ?? throw new MissingManifestResourceException(key)
    };
}
