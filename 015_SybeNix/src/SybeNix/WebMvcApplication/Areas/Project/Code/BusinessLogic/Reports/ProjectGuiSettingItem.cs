namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;

public sealed class ProjectGuiSettingItem
{
}
