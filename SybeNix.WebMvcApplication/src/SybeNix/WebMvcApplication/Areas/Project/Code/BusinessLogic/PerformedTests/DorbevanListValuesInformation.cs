using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// A list-values query of the run details' bug tracker editor: the field (Name, else FieldId) names the tracker's
/// list; HandlingMode tells in which holder of the answer the values come back.
/// </summary>
public sealed class DorbevanListValuesInformation
{
    public string? Name { get; set; }
    public string? FieldId { get; set; }
    public string? Project { get; set; }
    public string? Issuetype { get; set; }
    public string? RequiredIssueTypeFieldId { get; set; }
    public string[] ValuesOnlyForAnyOfTheseNames { get; set; } = [];
    public string HandlingMode { get; set; } = DorbevanHandlingModes.ListValues;
    public string? SearchFilter { get; set; }
    public int RecordCount { get; set; }
    public Dictionary<string, string> AdvancedSettings { get; set; } = new();
}

public static class DorbevanHandlingModes
{
    public const string ListValues = "ListValues";
    public const string ListValuesAsGenericJsonEncodedFields = "ListValuesAsGenericJsonEncodedFields";
}

public sealed class DorbevanListValues
{
    public DorbevanProject[]? Infos { get; set; }
}

public sealed class DorbevanListValuesResult
{
    public DorbevanListValues? ListValues { get; set; }
    public DorbevanListValues? GenericJsonEncodedFields { get; set; }
}

public static class DorbevanListValuesExtensions
{
    /// <summary>
    /// Hands on to the tracker's list query for the field, then keeps the names asked for and those containing the
    /// search text (ignoring case), at most RecordCount of them.
    /// </summary>
    public static DorbevanListValuesResult GetListValues(this global::BugTrackerApi.Common.BugTrackerApi api, DorbevanListValuesInformation information)
    {
        var result = api.GetListValues(new FieldListValuesInformation
        {
            ProjectID = int.TryParse(information.Project, out var projectId) ? projectId : 0,
            SettingKey = information.Name ?? information.FieldId,
            AdvancedSettings = information.AdvancedSettings
        });
        var items = (result?.Values ?? [])
            .Where(x => information.ValuesOnlyForAnyOfTheseNames.Length == 0
                || information.ValuesOnlyForAnyOfTheseNames.Contains(x.Name, StringComparer.OrdinalIgnoreCase))
            .Where(x => string.IsNullOrEmpty(information.SearchFilter)
                || (x.Name ?? string.Empty).Contains(information.SearchFilter, StringComparison.OrdinalIgnoreCase))
            .Take(information.RecordCount > 0 ? information.RecordCount : int.MaxValue)
            .Select(x => new DorbevanProject { Name = x.Name, Value = x.Value })
            .ToArray();
        var values = new DorbevanListValues { Infos = items };
        return information.HandlingMode == DorbevanHandlingModes.ListValuesAsGenericJsonEncodedFields
            ? new DorbevanListValuesResult { GenericJsonEncodedFields = values }
            : new DorbevanListValuesResult { ListValues = values };
    }
}
