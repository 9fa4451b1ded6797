using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.ProjectSettings;

/// <summary>
/// Provides mapping helpers between test-variant backend entities and MVC view models.
/// </summary>
public static class ProjectTestVariantViewModelHelper
{
    #region public methods

    /// <summary>
    /// Converts one test variant into the view model used by the variant list popup.
    /// </summary>
    /// <param name="variant">Variant to map.</param>
    /// <param name="user">User whose UI behaviour settings influence the generated item shape.</param>
    /// <param name="canMoveUp">Indicates whether the item can be raised in the sort order.</param>
    /// <param name="canMoveDown">Indicates whether the item can be lowered in the sort order.</param>
    /// <returns>The mapped list view model.</returns>
    public static ProjectTestVariantInListViewModel ToInListViewModel(this TestVariant variant,
        User user, bool canMoveUp = false, bool canMoveDown = false)
    {
        // The user's ShowInformationTabPages setting decides whether the comparatively costly
        // property-grid data is built.
        return CreateInListViewModel(variant, canMoveUp, canMoveDown,
            user.ProjectSettings.ShowInformationTabPages);
    }

    /// <summary>
    /// Converts one test variant into the view model used by the variant list popup.
    /// </summary>
    /// <param name="variant">Variant to map.</param>
    /// <param name="canMoveUp">Indicates whether the item can be raised in the sort order.</param>
    /// <param name="canMoveDown">Indicates whether the item can be lowered in the sort order.</param>
    /// <returns>The mapped list view model.</returns>
    public static ProjectTestVariantInListViewModel ToInListViewModel(this TestVariant variant,
       bool canMoveUp = false, bool canMoveDown = false)
    {
        // This overload has no user settings to consult, so information items are never built
        // here.
        return CreateInListViewModel(variant, canMoveUp, canMoveDown, showInformation: false);
    }
    #endregion

    #region private methods

    /// <summary>
    /// Creates the full list-item view model for one variant.
    /// </summary>
    /// <param name="variant">Variant to map.</param>
    /// <param name="canMoveUp">Indicates whether the item can be raised in the sort order.</param>
    /// <param name="canMoveDown">Indicates whether the item can be lowered in the sort order.</param>
    /// <param name="showInformation">Indicates whether information-tab values should be mapped.</param>
    /// <returns>The prepared view-model entry.</returns>
    private static ProjectTestVariantInListViewModel CreateInListViewModel(TestVariant variant,
        bool canMoveUp, bool canMoveDown, bool showInformation)
    {
        // Values with the same OrderPosition are ordered by ID so the preview and line text stay
        // stable between requests. A null value name becomes an empty entry but still counts
        // toward ValueCount.
        var values = variant.Values
            .OrderBy(value => value.OrderPosition)
            .ThenBy(value => value.ID)
            .Select(value => value.Name ?? string.Empty).ToList();

        // The jump-to-first and jump-to-last flags mirror the single-step flags, because any item
        // that can move one step in a direction can also move to that end.
        return new ProjectTestVariantInListViewModel
        {
            Id = variant.ID,
            Name = variant.Name ?? string.Empty,
            ValueCount = values.Count,
            ValuesPreview = string.Join(", ", values),
            ValuesText = ProjectTestVariantBasicsHelper.JoinValueLines(values),
            OrderPosition = variant.OrderPosition,
            CanMoveFirst = canMoveUp,
            CanMoveUp = canMoveUp,
            CanMoveDown = canMoveDown,
            CanMoveLast = canMoveDown,
            InformationItems = CreateInformationItems(variant, showInformation)
        };
    }

    /// <summary>
    /// Builds the value/information pairs shown in the Information tab page.
    /// </summary>
    /// <param name="infoProvider">Business entity exposing display properties.</param>
    /// <param name="showInformation">Indicates whether information-tab values should be built.</param>
    /// <returns>The mapped information-tab value entries.</returns>
    private static List<ProjectTestVariantInformationItemViewModel> CreateInformationItems(
        DBObjectBase infoProvider, bool showInformation)
    {
        // When information is off, the list is empty rather than null, so callers and the
        // serialized view model can always enumerate it.
        if (!showInformation)
        {
            return [];
        }

        // The entity fills a fresh table each call, so the returned items reflect only this
        // variant's properties.
        var table = new ExtendedPropertyTable();
        infoProvider.AddToPropertyGrid(table);

        // Properties with blank names are dropped before mapping. After mapping, the key equals
        // the property name, so the later key filter never removes anything further.
        return table.Properties.Cast<PropertySpec>()
            .Where(property => !string.IsNullOrWhiteSpace(property.Name))
            .Select(property =>
            {
                var key = property.Name ?? string.Empty;
                // A property with no entry in PropValues leaves rawValue null, which formats as an
                // empty string rather than failing.
                table.PropValues.TryGetValue(key, out var rawValue);

                return new ProjectTestVariantInformationItemViewModel
                {
                    Group = string.IsNullOrWhiteSpace(property.Category)
                        ? WebUiRes.UiStandard_9B297F1A
                        : property.Category ?? string.Empty,
                    Key = key,
                    Value = FormatInformationValue(rawValue),
                    ToolTip = property.Description ?? string.Empty
                };
            })
            .Where(item => !string.IsNullOrWhiteSpace(item.Key))
            .ToList();
    }

    /// <summary>
    /// Formats one information-tab value for client-side display.
    /// </summary>
    /// <param name="value">Value to format.</param>
    /// <returns>The formatted value text.</returns>
    private static string FormatInformationValue(object? value)
    {
        // DateTime.MinValue and DateTime.MaxValue count as unset and are shown empty.
        return value switch
        {
            null => string.Empty,
            DateTime dateTimeValue when dateTimeValue > DateTime.MinValue && dateTimeValue < DateTime.MaxValue =>
                dateTimeValue.ToString("g", CultureInfo.CurrentUICulture),
            DateTime => string.Empty,
            IFormattable formattable => formattable.ToString(null, CultureInfo.CurrentUICulture) ?? string.Empty,
            _ => value.ToString() ?? string.Empty
        };
    }
    #endregion
}
