namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

public sealed class WebRetestExecution
{
    public int UserId { get; set; }
    public string Evidence { get; set; }
}
