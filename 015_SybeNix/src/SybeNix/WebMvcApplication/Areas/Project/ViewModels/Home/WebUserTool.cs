namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Home;

public sealed class WebUserTool
{
}
