namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed class TestLibraryBugTrackerConfigurationListValueOption
{
    public string Value { get; set; }
    public string Label { get; set; }
}
