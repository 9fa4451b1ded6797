namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;

public sealed class GetBugTrackerSettings
{
    public Dictionary<string, string> AdvancedSettings { get; set; } = new();
    public string ProjectID { get; set; }
    public bool WantStates { get; set; }
    public bool WantResolutions { get; set; }
    public bool WantPriorities { get; set; }
    public bool WantSeverities { get; set; }
}
