namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;

public sealed class BugTrackerItemViewModel
{
    public string FieldType { get; set; }
    public string Name { get; set; }
    public string NameForCode { get; set; }
    public string DefaultValue { get; set; }
    public bool InputRequired { get; set; }
}
