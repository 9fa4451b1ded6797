/*
 * Checks a project's web features and exposes feature switches. CheckForNonSupportedWebFeatures
 * does its checks only for a non-null, loaded project; LogIn calls it after the project is loaded.
 * Each static Allow* property parses a "feature." app setting with ConvertHelper.ToBoolean and
 * shares no state with the instance part.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.RuntimeBase.Code.Config;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.WebMain.UI.Entrance
{
  public sealed class ProjectFeatureChecker
  {
    private readonly Project _project;

    public ProjectFeatureChecker(Project project)
    {
      _project = project;
    }

    public void CheckForNonSupportedWebFeatures()
    {
      // A null or not-yet-loaded project skips every check without raising an error.
      if (_project != null && _project.IsLoaded)
      {
        checkForQuickTests();
      }
    }

    private void checkForQuickTests()
    {
      var quickTestCasesAreAllowed =
        _project.Settings.SettingsQuickStyles.AllowQuickTestCases;
    }

    /// <summary>
    /// Each flag is read from configuration on every get; nothing is cached in this class.
    /// </summary>
    public static bool AllowEditingTestCases
    {
      get
      {
        return ConvertHelper.ToBoolean(
          FlexibleConfigurationManager.AppSettings["feature.AllowEditingTestCases"]);
      }
    }

    public static bool AllowEditingTestUnits
    {
      get
      {
        return ConvertHelper.ToBoolean(
          FlexibleConfigurationManager.AppSettings["feature.AllowEditingTestUnits"]);
      }
    }

    public static bool AllowPackages
    {
      get
      {
        return ConvertHelper.ToBoolean(
          FlexibleConfigurationManager.AppSettings["feature.AllowPackages"]);
      }
    }

    public static bool AllowReview
    {
      get
      {
        return ConvertHelper.ToBoolean(
          FlexibleConfigurationManager.AppSettings["feature.AllowReview"]);
      }
    }

    public static bool AllowFilters
    {
      get
      {
        return ConvertHelper.ToBoolean(
          FlexibleConfigurationManager.AppSettings["feature.AllowFilters"]);
      }
    }
  }
}
