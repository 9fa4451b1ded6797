/*
 * Reads and stores per-user, per-project heights for the rich-text editors on the performed tests
 * page. Six fixed editor keys each have a default height, and every stored or loaded value is held
 * between MinHeight and MaxHeight. Any incoming key goes through TryNormalizeEditorKey first.
 * LoadHeight and SaveHeight then build the same storage key from the project's unique ID and the
 * canonical editor key, and read or write the string in the user's DynamicSettings. Apply fills
 * all six editor heights on the index view model by calling LoadHeight once per key.
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;

public static class PerformedTestsEditorHeightPreferences
{
    /// <summary>
    /// Canonical editor keys; they are the only accepted values and also the last part of each
    /// storage key, so renaming one loses heights that were already saved.
    /// </summary>
    public const string BasicsDescriptionKey = "basicsDescription";
    public const string PlannedUnitDescriptionKey = "plannedUnitDescription";
    public const string PlannedCaseDescriptionKey = "plannedCaseDescription";
    public const string PlannedCasePrerequisitesKey = "plannedCasePrerequisites";
    public const string PlannedCaseTestStepsKey = "plannedCaseTestSteps";
    public const string PlannedCaseExpectedResultsKey = "plannedCaseExpectedResults";

    /// <summary>
    /// Bounds used by ClampHeight on both load and save, so a hand-edited stored value outside the
    /// range is still pulled into it.
    /// </summary>
    public const int MinHeight = 160;
    public const int MaxHeight = 900;

    public const int DefaultBasicsDescriptionHeight = 300;
    public const int DefaultPlannedUnitDescriptionHeight = 360;
    public const int DefaultPlannedCaseDescriptionHeight = 260;
    public const int DefaultPlannedCasePrerequisitesHeight = 280;
    public const int DefaultPlannedCaseTestStepsHeight = 320;
    public const int DefaultPlannedCaseExpectedResultsHeight = 320;

    /// <summary>
    /// Reads each editor height separately; an editor with no usable stored value gets its own
    /// default rather than a shared one.
    /// </summary>
    public static void Apply(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        Areas.Project.ViewModels.PerformedTests.PerformedTestsIndexViewModel model)
    {
        model.BasicsDescriptionEditorHeight = LoadHeight(project, user, BasicsDescriptionKey);
        model.PlannedUnitDescriptionEditorHeight = LoadHeight(project, user, PlannedUnitDescriptionKey);
        model.PlannedCaseDescriptionEditorHeight = LoadHeight(project, user, PlannedCaseDescriptionKey);
        model.PlannedCasePrerequisitesEditorHeight = LoadHeight(project, user, PlannedCasePrerequisitesKey);
        model.PlannedCaseTestStepsEditorHeight = LoadHeight(project, user, PlannedCaseTestStepsKey);
        model.PlannedCaseExpectedResultsEditorHeight = LoadHeight(project, user, PlannedCaseExpectedResultsKey);
    }

    /// <summary>
    /// Maps a key to its canonical constant by trimming it and comparing without regard to case, so
    /// " BasicsDescription " yields "basicsDescription"; null, blank or unknown keys return false
    /// with an empty key.
    /// </summary>
    public static bool TryNormalizeEditorKey(string? editorKey, out string normalizedKey)
    {
        normalizedKey = string.Empty;

        if (string.IsNullOrWhiteSpace(editorKey))
        {
            return false;
        }

        normalizedKey = editorKey.Trim() switch
        {
            var key when string.Equals(key, BasicsDescriptionKey, StringComparison.OrdinalIgnoreCase) => BasicsDescriptionKey,
            var key when string.Equals(key, PlannedUnitDescriptionKey, StringComparison.OrdinalIgnoreCase) => PlannedUnitDescriptionKey,
            var key when string.Equals(key, PlannedCaseDescriptionKey, StringComparison.OrdinalIgnoreCase) => PlannedCaseDescriptionKey,
            var key when string.Equals(key, PlannedCasePrerequisitesKey, StringComparison.OrdinalIgnoreCase) => PlannedCasePrerequisitesKey,
            var key when string.Equals(key, PlannedCaseTestStepsKey, StringComparison.OrdinalIgnoreCase) => PlannedCaseTestStepsKey,
            var key when string.Equals(key, PlannedCaseExpectedResultsKey, StringComparison.OrdinalIgnoreCase) => PlannedCaseExpectedResultsKey,
            _ => string.Empty,
        };

        return normalizedKey.Length > 0;
    }

    /// <summary>
    /// Resolution order is: unknown key gives the expected-results default of 320, an unparsable or
    /// absent stored value gives the per-editor default, otherwise the stored value clamped.
    /// </summary>
    public static int LoadHeight(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        string editorKey)
    {
        if (!TryNormalizeEditorKey(editorKey, out var normalizedEditorKey))
        {
            return DefaultPlannedCaseExpectedResultsHeight;
        }

        // A missing entry gives null here, which int.TryParse rejects, so absent and malformed
        // settings both fall back to the default.
        var rawValue = user.DynamicSettings[CreateStorageKey(project, normalizedEditorKey)]?.ToString();
        if (!int.TryParse(rawValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var height))
        {
            return GetDefaultHeight(normalizedEditorKey);
        }

        return ClampHeight(height);
    }

    /// <summary>
    /// Returns the height actually stored so the caller can reflect the clamped value, e.g. 1200 is
    /// saved and returned as 900, and 50 as 160; an unknown key stores nothing.
    /// </summary>
    public static int SaveHeight(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        string editorKey,
        int height)
    {
        if (!TryNormalizeEditorKey(editorKey, out var normalizedEditorKey))
        {
            return DefaultPlannedCaseExpectedResultsHeight;
        }

        var normalizedHeight = ClampHeight(height);
        user.DynamicSettings[CreateStorageKey(project, normalizedEditorKey)] = normalizedHeight.ToString(CultureInfo.InvariantCulture);
        // The settings are flushed after each single write.
        user.DynamicSettings.Flush();

        return normalizedHeight;
    }

    public static int ClampHeight(int height)
    {
        return Math.Clamp(height, MinHeight, MaxHeight);
    }

    public static int GetDefaultHeight(string editorKey)
    {
        if (!TryNormalizeEditorKey(editorKey, out var normalizedEditorKey))
        {
            return DefaultPlannedCaseExpectedResultsHeight;
        }

        // The discard arm covers the expected-results key, whose default of 320 is also the
        // fallback for unknown keys.
        return normalizedEditorKey switch
        {
            BasicsDescriptionKey => DefaultBasicsDescriptionHeight,
            PlannedUnitDescriptionKey => DefaultPlannedUnitDescriptionHeight,
            PlannedCaseDescriptionKey => DefaultPlannedCaseDescriptionHeight,
            PlannedCasePrerequisitesKey => DefaultPlannedCasePrerequisitesHeight,
            PlannedCaseTestStepsKey => DefaultPlannedCaseTestStepsHeight,
            _ => DefaultPlannedCaseExpectedResultsHeight,
        };
    }

    /// <summary>
    /// Including the project ID keeps heights separate per project for the same user.
    /// </summary>
    private static string CreateStorageKey(
        Runtime.Code.BusinessLogic.Projects.Project project,
        string editorKey)
    {
        return "WebClient.PerformedTests.EditorHeight." + project.UniqueIDAsString + "." + editorKey;
    }
}
