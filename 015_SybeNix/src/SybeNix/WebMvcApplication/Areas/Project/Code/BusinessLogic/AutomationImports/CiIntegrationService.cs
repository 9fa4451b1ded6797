namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;

public sealed class CiIntegrationService
{
}
