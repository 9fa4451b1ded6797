namespace SybeNix.WebMvcApplication.Areas.Project.Code.Http;

/// <summary>
/// Names of the authorization policies the composition root registers.
/// </summary>
public static class PolicyNames
{
    public const string RequireProject = "project";
}
