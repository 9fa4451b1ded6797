namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public sealed class AllowedTestEnvironmentSettingsService
{
}
