/*
 * Turns a test result into the list view model for the project settings page, copying its display
 * fields and converting mode text, image, colors and HTML description through helpers. Information
 * items come from the result's property grid and are only built when the user's
 * ShowInformationTabPages setting is on; the overload without a user never builds them. Bug
 * tracker fields are added after the model exists, and only when the host's bug tracker module is
 * enabled, the result supplies dynamic settings, and the module reports the result as
 * configurable.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.ProjectSettings
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;

  using SybeNix.Runtime.Code.BusinessLogic.Projects;
  using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
  using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
  using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
  using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
  using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
  using SybeNix.WebMvcApplication.Localization;

  /// <summary>
  /// Creates list models for project settings evaluations.
  /// </summary>
  public static class ProjectTestResultViewModelHelper
  {
    /// <summary>
    /// Reads the information-tab preference from the user's project settings.
    /// </summary>
    public static ProjectTestResultInListViewModel ToInListViewModel(this TestResult result, User user, CultureInfo? culture = null, bool canMoveUp = false, bool canMoveDown = false)
    {
      return CreateInListViewModel(result, culture, canMoveUp, canMoveDown, user.ProjectSettings.ShowInformationTabPages);
    }

    /// <summary>
    /// Passes false for information items, so callers without a user get an empty list.
    /// </summary>
    public static ProjectTestResultInListViewModel ToInListViewModel(this TestResult result, CultureInfo? culture = null, bool canMoveUp = false, bool canMoveDown = false)
    {
      return CreateInListViewModel(result, culture, canMoveUp, canMoveDown, false);
    }

    private static ProjectTestResultInListViewModel CreateInListViewModel(
      TestResult result,
      CultureInfo? culture,
      bool canMoveUp,
      bool canMoveDown,
      bool showInformation)
    {
      // CanMoveFirst and CanMoveLast reuse the up and down flags, so an item that can move one
      // step can also jump to that end. DescriptionHtml goes through the project's XSS check when
      // a project exists, otherwise the description is used unchanged.
      var model = new ProjectTestResultInListViewModel
      {
        Id = result.ID,
        Name = result.Name,
        ShortName = result.ShortName,
        Mode = result.Mode,
        ModeText = ProjectTestResultBasicsHelper.GetModeText(result.Mode, culture),
        ImageKey = result.ImageKey,
        ImageSrcAsDataUrl = ProjectTestResultBasicsHelper.GetImageSrcFromBase64(result.ImageSrcAsBase64),
        TextColor = ProjectTestResultBasicsHelper.GetDefinedColorHtmlOrEmpty(result.TextColorInfo),
        ChartColor = ProjectTestResultBasicsHelper.GetDefinedColorHtmlOrEmpty(result.ChartColorInfo),
        IsSelectableByEndUser = result.IsSelectableByEndUser,
        OrderPosition = result.OrderPosition,
        CanMoveUp = canMoveUp,
        CanMoveDown = canMoveDown,
        CanMoveFirst = canMoveUp,
        CanMoveLast = canMoveDown,
        Description = result.PlainTextDescription,
        DescriptionHtml = result.Project == null
          ? result.Description
          : result.Project.CheckPreventXss(result.Description),
        InformationItems = CreateInformationItems(result, showInformation)
      };

      PopulateBugTrackerConfiguration(result, model);
      return model;
    }

    private static void PopulateBugTrackerConfiguration(TestResult result, ProjectTestResultInListViewModel model)
    {
      // A result without a project makes the pattern match fail, so the method returns with all
      // bug tracker fields left at their defaults.
      if ((result.Project?.Context.Host.BugTrackerModule is not IBugTrackerModule module) || !module.IsEnabled || result is not IDynamicSettingsProvider settingsProvider)
      {
        return;
      }

      if (!module.IsConfigurable(result))
      {
        return;
      }

      var provider = module.GetPropertyGridProvider(settingsProvider);
      model.HasBugTrackerConfiguration = true;
      // The direct ID is the value set on the result itself, while the effective ID is resolved
      // through the module's provider.
      model.BugTrackerProjectId = Areas.Project.ViewModelHelpers.TestLibrary.TestLibraryBugTrackerSettingsHelper.ReadDirectProjectId(settingsProvider);
      model.BugTrackerEffectiveProjectId = provider.LookupBugTrackerProjectID();

      // When the result-level lookup gives no positive ID, the project-level provider's lookup is
      // used as the effective ID.
      if (model.BugTrackerEffectiveProjectId <= 0 &&
          module.GetPropertyGridProvider(result.Project) is SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider projectProvider)
      {
        model.BugTrackerEffectiveProjectId = projectProvider.LookupBugTrackerProjectID();
      }

      model.BugTrackerSummaryText = CreateBugTrackerSummaryText(provider);
      model.BugTrackerAdvancedSettings = Areas.Project.ViewModelHelpers.TestLibrary.TestLibraryBugTrackerSettingsHelper.ReadDirectAdvancedSettings(settingsProvider);
      model.BugTrackerEffectiveAdvancedSettings = Areas.Project.ViewModelHelpers.TestLibrary.TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(provider);

      // The default for the add-to-bug-tracking checkbox is only read when the provider is the
      // test-result-specific type.
      if (provider is SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.TestResultPropertyGridProvider resultProvider)
      {
        model.AddToBugTrackingByDefault = resultProvider.IsAddToBugTrackingCheckBoxCheckedByDefault;
      }
    }

    /// <summary>
    /// The first line is always the manual hint, and the project ID line is added only for a
    /// positive ID; an ID of 42 gives two lines joined by the platform newline.
    /// </summary>
    private static string CreateBugTrackerSummaryText(SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.BugTrackerPropertyGridProviderBase provider)
    {
      var lines = new List<string>
      {
        WebUiRes.UiProjectBugTrackerIsActiveHint_Manual
      };

      var projectId = provider.LookupBugTrackerProjectID();
      if (projectId > 0)
      {
        lines.Add($"{WebUiRes.UiBugTrackerProjectId_57881746}: {projectId}");
      }

      return string.Join(System.Environment.NewLine, lines);
    }

    /// <summary>
    /// Returns an empty list when information is turned off, without building a property table.
    /// Otherwise each property with a non-blank name becomes one item, and properties with a blank
    /// category are grouped under the standard label.
    /// </summary>
    private static List<ProjectTestResultInformationItemViewModel> CreateInformationItems(Runtime.Code.BusinessLogic.Base.DBObjectBase infoProvider, bool showInformation)
    {
      if (!showInformation)
      {
        return new List<ProjectTestResultInformationItemViewModel>();
      }

      var propertyTable = new Runtime.Code.Sys.Properties.ExtendedPropertyTable();
      infoProvider.AddToPropertyGrid(propertyTable);

      return propertyTable.Properties.Cast<Runtime.Code.Sys.Properties.PropertySpec>()
        .Where((property) => !string.IsNullOrWhiteSpace(property.Name))
        .Select
        (
          (property) =>
          {
            var key = property.Name ?? string.Empty;
            // A missing value leaves value null, which FormatInformationValue turns into an empty
            // string.
            propertyTable.PropValues.TryGetValue(key, out var value);

            return new ProjectTestResultInformationItemViewModel
            {
              Group = string.IsNullOrWhiteSpace(property.Category) ? WebUiRes.UiStandard_9B297F1A : property.Category ?? string.Empty,
              Key = key,
              Value = FormatInformationValue(value),
              ToolTip = property.Description ?? string.Empty
            };
          }
        )
        .Where((item) => !string.IsNullOrWhiteSpace(item.Key))
        .ToList();
    }

    /// <summary>
    /// Checks run in order: null gives empty, an in-range DateTime uses the short "g" pattern, any
    /// other DateTime gives empty, other formattable values use the current UI culture, and the
    /// rest fall back to ToString.
    /// </summary>
    private static string FormatInformationValue(object? value)
    {
      if (value == null)
      {
        return string.Empty;
      }

      // Extreme DateTime values count as uninitialized dates and are shown empty.
      if ((value is DateTime dateTime) && (dateTime > DateTime.MinValue) && (dateTime < DateTime.MaxValue))
      {
        return dateTime.ToString("g", System.Globalization.CultureInfo.CurrentUICulture);
      }

      if (value is DateTime)
      {
        return string.Empty;
      }

      if (value is IFormattable formattable)
      {
        return formattable.ToString(null, System.Globalization.CultureInfo.CurrentUICulture) ?? string.Empty;
      }

      return value.ToString() ?? string.Empty;
    }
  }
}
