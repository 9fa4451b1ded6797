/*
 * Turns the property grid data of an information provider into flat rows for the performed tests
 * information panel. The provider writes into a fresh property table. Each named property is then
 * paired with its value from the table's value map and formatted as display text. When the panel
 * is hidden, the provider is not called at all.
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;

/// <summary>
/// Converts the shared information provider output into view models for the performed tests information panel.
/// </summary>
public static class PerformedTestsInformationViewModelHelper
{
    public static List<PerformedTestsInformationItemViewModel> CreateInformationItems(
        IPropertyGridInformationProvider infoProvider,
        bool showInformation)
    {
        // Skipping the provider here avoids building the property table when nothing will be
        // shown.
        if (!showInformation)
        {
            return new List<PerformedTestsInformationItemViewModel>();
        }

        // The provider fills this table; names come from its property specs and values from its
        // PropValues map, looked up by name.
        var propertyTable = new ExtendedPropertyTable();
        infoProvider.AddToPropertyGrid(propertyTable);

        // Properties with a blank name are dropped before the lookup, so every row has a key to
        // match on.
        return ((PropertyBag)propertyTable).Properties
            .Cast<PropertySpec>()
            .Where(property => !string.IsNullOrWhiteSpace(property.Name))
            .Select(property =>
            {
                // A property with no entry in the value map keeps a null value, which
                // FormatInformationValue renders as an empty string; a blank category falls back
                // to the standard localized group name.
                var propertyName = property.Name ?? string.Empty;
                ((PropertyTable)propertyTable).PropValues.TryGetValue(propertyName, out var value);

                return new PerformedTestsInformationItemViewModel
                {
                    Group = string.IsNullOrWhiteSpace(property.Category) ? WebUiRes.UiStandard_9B297F1A : property.Category ?? string.Empty,
                    Key = propertyName,
                    Value = FormatInformationValue(value),
                    ToolTip = property.Description ?? string.Empty
                };
            })
            .Where(item => !string.IsNullOrWhiteSpace(item.Key))
            .ToList();
    }

    private static string FormatInformationValue(object? value)
    {
        // MinValue and MaxValue dates count as unset and are shown empty. Other formattable values
        // use the UI culture.
        return value switch
        {
            null => string.Empty,
            DateTime dateTimeValue when dateTimeValue > DateTime.MinValue && dateTimeValue < DateTime.MaxValue
                => dateTimeValue.ToString("g", CultureInfo.CurrentUICulture),
            DateTime => string.Empty,
            IFormattable formattableValue => formattableValue.ToString(null, CultureInfo.CurrentUICulture) ?? string.Empty,
            _ => value.ToString() ?? string.Empty,
        };
    }
}
