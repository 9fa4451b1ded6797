namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed class AllowedTestEnvironmentSettingsContext
{
}
