using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

/// <summary>
/// What a list-values request of the performed-tests bug tracker dialog asks the tracker for: the
/// kind of list (a DorbevanHandlingModes value), the field and the issue type it belongs to.
/// </summary>
public sealed record PerformedTestsBugTrackerListValueSelection(
    ProjectPropertyGridProvider Provider,
    string ListValueItemType,
    string? ListValueFieldName,
    string? BugTrackerOperation);

public static class PerformedTestsBugTrackerListValueHelper
{
    /// <summary>
    /// The tracker is asked through the project's connection. Target "components" (any casing)
    /// lists the tracker's components, any other target the values of the named field.
    /// </summary>
    public static PerformedTestsBugTrackerListValueSelection CreateSelectionSettingsForRequest(
        Runtime.Code.BusinessLogic.Projects.Project project,
        IDynamicSettingsProvider? settingsProvider,
        BugTrackerPropertyGridProviderBase? itemProvider,
        ProjectPropertyGridProvider projectProvider,
        TestLibraryBugTrackerConfigurationListValuesRequest request) =>
        new(projectProvider,
            request.Target?.Trim().ToUpperInvariant() is "COMPONENTS" or "COMPONENT"
                ? DorbevanHandlingModes.ListValues
                : DorbevanHandlingModes.ListValuesAsGenericJsonEncodedFields,
            string.IsNullOrWhiteSpace(request.Name) ? request.FieldId : request.Name,
            request.Issuetype);
}

public static class BugTrackerConfigurationSelectionHelper
{
    /// <summary>
    /// Key is the value stored in the settings, Value the name shown; an entry without a value
    /// takes its name as key.
    /// </summary>
    public static IReadOnlyList<KeyValuePair<string, string?>> ResolveListValues(
        global::BugTrackerApi.Common.BugTrackerApi api,
        string listValueItemType,
        string? fieldName,
        string? issueType,
        string searchFilter,
        int bugTrackerProjectId,
        Dictionary<string, string> advancedSettings)
    {
        var result = api.GetListValues(new DorbevanListValuesInformation
        {
            Name = fieldName,
            Issuetype = issueType,
            Project = bugTrackerProjectId.ToString(System.Globalization.CultureInfo.InvariantCulture),
            HandlingMode = listValueItemType,
            SearchFilter = searchFilter,
            AdvancedSettings = advancedSettings
        });
        var holder = listValueItemType == DorbevanHandlingModes.ListValuesAsGenericJsonEncodedFields
            ? result.GenericJsonEncodedFields
            : result.ListValues;
        return (holder?.Infos ?? [])
            .Where(item => !string.IsNullOrWhiteSpace(item.Value) || !string.IsNullOrWhiteSpace(item.Name))
            .Select(item => new KeyValuePair<string, string?>(item.Value ?? item.Name!, item.Name))
            .ToArray();
    }
}
