namespace SybeNix.WebMvcApplication.Areas.Project.Code.Http;

/// <summary>
/// Home of the project area's shared responses, which controllers import statically. The responses
/// they use today (forbidden, project or user not found) stand on <see cref="ProjectMvcBaseController"/>.
/// </summary>
public static class ProjectMvcResponseFactory;
