/*
 * Keeps a per-user, per-project height for text editors in project settings, stored in the user's
 * dynamic settings under a key built from the project, area and editor. Loading and saving both
 * first normalize the area and editor keys against fixed lists, falling back to the default height
 * when either is unknown. Heights are clamped to the minimum and maximum range before being
 * returned or written, and saving flushes the settings after the write.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.ProjectSettings
{
  using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
  using System;

  using SybeNix.Runtime.Code.BusinessLogic.Projects;
  using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

  public static class ProjectSettingsEditorHeightPreferences
  {
    public const string ProjectDescriptionAreaKey = "projectDescription";
    public const string ProjectEnvironmentsAreaKey = "projectEnvironments";
    public const string ProjectTestResultsAreaKey = "projectTestResults";
    public const string DescriptionKey = "description";

    public const int MinHeight = 160;
    public const int MaxHeight = 900;
    public const int DefaultDescriptionHeight = 220;

    /// <summary>
    /// Matches after trimming and ignoring case, but returns the canonical constant, so storage
    /// keys never vary with caller casing; for example " ProjectEnvironments " yields
    /// "projectEnvironments". Any other value yields false with an empty key.
    /// </summary>
    public static bool TryNormalizeAreaKey(string? areaKey, out string normalizedKey)
    {
      normalizedKey = string.Empty;
      if (string.IsNullOrWhiteSpace(areaKey))
      {
        return false;
      }

      var trimmed = areaKey.Trim();
      normalizedKey = string.Equals(trimmed, ProjectDescriptionAreaKey, StringComparison.OrdinalIgnoreCase)
        ? ProjectDescriptionAreaKey
        : string.Equals(trimmed, ProjectEnvironmentsAreaKey, StringComparison.OrdinalIgnoreCase)
          ? ProjectEnvironmentsAreaKey
          : string.Equals(trimmed, ProjectTestResultsAreaKey, StringComparison.OrdinalIgnoreCase)
            ? ProjectTestResultsAreaKey
            : string.Empty;

      return normalizedKey.Length > 0;
    }

    /// <summary>
    /// Only the description editor is recognized; every other key is rejected the same way as an
    /// unknown area.
    /// </summary>
    public static bool TryNormalizeEditorKey(string? editorKey, out string normalizedKey)
    {
      normalizedKey = string.Empty;
      if (string.IsNullOrWhiteSpace(editorKey))
      {
        return false;
      }

      var trimmed = editorKey.Trim();
      normalizedKey = string.Equals(trimmed, DescriptionKey, StringComparison.OrdinalIgnoreCase)
        ? DescriptionKey
        : string.Empty;

      return normalizedKey.Length > 0;
    }

    public static int LoadHeight(Project project, User user, string areaKey, string editorKey)
    {
      if (!TryNormalizeAreaKey(areaKey, out var normalizedArea) ||
          !TryNormalizeEditorKey(editorKey, out var normalizedEditor))
      {
        return DefaultDescriptionHeight;
      }

      // A null setting becomes a null string through the ?. operator, which fails the parse below
      // and yields the default height.
      var rawValue = user.DynamicSettings[CreateStorageKey(project, normalizedArea, normalizedEditor)]?.ToString();
      if (!int.TryParse(rawValue, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var height))
      {
        return DefaultDescriptionHeight;
      }

      // Clamping again on load keeps values stored outside the range from reaching the view; a
      // stored 2000 is returned as 900.
      return ClampHeight(height);
    }

    public static int SaveHeight(Project project, User user, string areaKey, string editorKey, int height)
    {
      if (!TryNormalizeAreaKey(areaKey, out var normalizedArea) ||
          !TryNormalizeEditorKey(editorKey, out var normalizedEditor))
      {
        return DefaultDescriptionHeight;
      }

      // For example 50 becomes 160 and 1200 becomes 900, and the clamped value is what gets stored
      // and returned.
      var normalizedHeight = ClampHeight(height);
      // Written with the invariant culture so that LoadHeight's invariant parse reads it back
      // under any UI culture.
      user.DynamicSettings[CreateStorageKey(project, normalizedArea, normalizedEditor)] = normalizedHeight.ToString(System.Globalization.CultureInfo.InvariantCulture);
      user.DynamicSettings.Flush();
      return normalizedHeight;
    }

    public static int ClampHeight(int height)
    {
      return Math.Clamp(height, MinHeight, MaxHeight);
    }

    private static string CreateStorageKey(Project project, string areaKey, string editorKey)
    {
      // Including the project's unique ID keeps heights separate per project for the same user.
      return $"WebClient.ProjectSettings.EditorHeight.{project.UniqueIDAsString}.{areaKey}.{editorKey}";
    }
  }
}
