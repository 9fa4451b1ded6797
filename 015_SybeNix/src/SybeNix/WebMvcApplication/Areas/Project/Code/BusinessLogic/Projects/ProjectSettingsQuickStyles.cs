namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class ProjectSettingsQuickStyles
{
    public bool AllowQuickTestCases { get; set; }
    public string QuickStyleForNewTestCases { get; set; }
}
