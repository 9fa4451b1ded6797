namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

/// <summary>
/// Body limits of the test library's JSON endpoints.
/// </summary>
public static class TestLibraryRequestBodyLimits
{
    public const long MaxJsonBytes = 1024 * 1024;
}
