/*
 * Turns a predefined test environment into a list-row view model for the project settings page.
 * Both public extension methods call CreateInListViewModel and differ only in whether information
 * items are requested. That method copies the entity's fields and builds the information items. To
 * build them, it fills a new property table from the entity and maps each named property to a
 * group, key, formatted value and tooltip. FormatInformationValue renders each value with the
 * current UI culture.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.ProjectSettings
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using SybeNix.Runtime.Code.BusinessLogic.Projects;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
  using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
  using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
  using SybeNix.WebMvcApplication.Localization;

  public static class ProjectEnvironmentViewModelHelper
  {
    public static ProjectEnvironmentInListViewModel ToInListViewModel
    (
      this PredefinedTestEnvironment environment,
      User user,
      bool canMoveUp = false,
      bool canMoveDown = false)
    {
      // Information items are filled only when the user has information tab pages turned on.
      return CreateInListViewModel
      (
        environment,
        canMoveUp,
        canMoveDown,
        user.ProjectSettings.ShowInformationTabPages);
    }

    public static ProjectEnvironmentInListViewModel ToInListViewModel
    (
      this PredefinedTestEnvironment environment,
      bool canMoveUp = false,
      bool canMoveDown = false)
    {
      // Without a user, information items are never produced and the list is empty.
      return CreateInListViewModel(environment, canMoveUp, canMoveDown, false);
    }

    private static ProjectEnvironmentInListViewModel CreateInListViewModel
    (
      PredefinedTestEnvironment environment,
      bool canMoveUp,
      bool canMoveDown,
      bool showInformation)
    {
      // CanMoveFirst and CanMoveLast copy CanMoveUp and CanMoveDown, so an entry that can move one
      // step can also jump to that end. DescriptionHtml is passed through the project's
      // CheckPreventXss only when a project is attached; otherwise the raw Description is used.
      return new ProjectEnvironmentInListViewModel
      {
        Id = environment.ID,
        Name = environment.Name,
        Description = environment.PlainTextDescription,
        DescriptionHtml = environment.Project == null
          ? environment.Description
          : environment.Project.CheckPreventXss(environment.Description),
        OrderPosition = environment.OrderPosition,
        CanMoveUp = canMoveUp,
        CanMoveDown = canMoveDown,
        CanMoveFirst = canMoveUp,
        CanMoveLast = canMoveDown,
        InformationItems = CreateInformationItems(environment, showInformation)
      };
    }

    private static List<ProjectEnvironmentInformationItemViewModel> CreateInformationItems
    (
      Runtime.Code.BusinessLogic.Base.DBObjectBase infoProvider,
      bool showInformation)
    {
      // Returns an empty list rather than null, so views can enumerate it without checks.
      if (!showInformation)
      {
        return new List<ProjectEnvironmentInformationItemViewModel>();
      }

      // A new table is created on each call, so items from one entity never mix with another's.
      var propertyTable = new Runtime.Code.Sys.Properties.ExtendedPropertyTable();
      // AddToPropertyGrid fills both Properties and PropValues, and the mapping below reads values
      // from PropValues by property name.
      infoProvider.AddToPropertyGrid(propertyTable);

      // Properties with a blank name are skipped before mapping. A blank category falls back to
      // the localized standard group, so every item has a group.
      return propertyTable.Properties.Cast<Runtime.Code.Sys.Properties.PropertySpec>()
        .Where((property) => !string.IsNullOrWhiteSpace(property.Name))
        .Select
        (
          (property) =>
          {
            var key = property.Name ?? string.Empty;
            // A property with no entry in PropValues gets a null value, which formats as an empty
            // string rather than being dropped.
            propertyTable.PropValues.TryGetValue(key, out object value);

            return new ProjectEnvironmentInformationItemViewModel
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

    private static string FormatInformationValue(object value)
    {
      if (value == null)
      {
        return string.Empty;
      }

      // DateTime.MinValue and MaxValue count as unset dates and are shown empty.
      if ((value is DateTime dateTime) && (dateTime > DateTime.MinValue) && (dateTime < DateTime.MaxValue))
      {
        return dateTime.ToString("g", System.Globalization.CultureInfo.CurrentUICulture);
      }

      // Only DateTime.MinValue or DateTime.MaxValue reach this point, because every other date was
      // already returned above.
      if (value is DateTime)
      {
        return string.Empty;
      }

      // Numbers use their general format in the current UI culture, so 1234.5 shows as "1234,5"
      // under a German UI culture.
      if (value is IFormattable formattable)
      {
        return formattable.ToString(null, System.Globalization.CultureInfo.CurrentUICulture) ?? string.Empty;
      }

      // Other objects use their own ToString, and a null result becomes an empty string.
      return value.ToString() ?? string.Empty;
    }
  }
}
