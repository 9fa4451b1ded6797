namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed class DorbevanListValuesInformation
{
    public string Name { get; set; }
    public int FieldId { get; set; }
    public string Project { get; set; }
    public string Issuetype { get; set; }
    public int RequiredIssueTypeFieldId { get; set; }
    public string ValuesOnlyForAnyOfTheseNames { get; set; }
    public string HandlingMode { get; set; }
    public string SearchFilter { get; set; }
    public int RecordCount { get; set; }
    public Dictionary<string, string> AdvancedSettings { get; set; } = new();
}
