/*
 * Works out the server-website administration rights of the person signed in to a project session.
 * Resolve checks that an HTTP context exists and that the principal is authenticated and carries a
 * name claim of "ProjectUser". It then reads project and user ids from the claims, finds the
 * project by its unique id through a ProjectAppManager built from the injected services, loads the
 * full project and passes the project and user to
 * ServerAdministrationProjectAccessPolicy.Evaluate. Any failed step returns the default access
 * value instead.
 */
using System.Security.Claims;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Administration;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;

namespace SybeNix.WebMvcApplication.Code.Administration;

/// <summary>
/// Löst den in einer Projektsitzung dauerhaft gespeicherten Anmeldenamen gegen aktuelle Projektrechte auf.
/// </summary>
public sealed class ProjectServerAdministrationAccessResolver
{
	public ProjectServerAdministrationAccessResolver(
		Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor,
		RuntimeWebMain.Services.IAppSettings settings,
		IProjectAppRepositories repositories,
		RuntimeWebMain.Services.IAppEnvironment environment,
		Microsoft.Extensions.Logging.ILogger<ProjectServerAdministrationAccessResolver> logger,
		RuntimeWebMain.Services.IMemoryCaching memoryCaching)
	{
		this.httpContextAccessor = httpContextAccessor;
		this.settings = settings;
		this.repositories = repositories;
		this.environment = environment;
		this.logger = logger;
		this.memoryCaching = memoryCaching;
	}

	/// <summary>
	/// Bestimmt die Server-Website-Rechte der aktuell am Projektserver angemeldeten Person.
	/// </summary>
	/// <param name="principal">Aktueller HTTP-Benutzer. Ist dieser nicht authentifiziert, bleiben alle Rechte verweigert.</param>
	/// <returns>Unveränderlicher Snapshot der Server-Website-Rechte.</returns>
	public ServerAdministrationProjectAccess Resolve(ClaimsPrincipal? principal)
	{
		// HasClaim checks both the claim type and the value, so a user whose name is anything
		// other than "ProjectUser" is turned away.
		if (httpContextAccessor.HttpContext == null ||
			principal?.Identity?.IsAuthenticated != true ||
			!principal.HasClaim(System.Security.Claims.ClaimsIdentity.DefaultNameClaimType, "ProjectUser"))
		{
			return default;
		}
		ProjectAndUserSignedInInfo? claimInfo = ProjectSignInHelper.GetProjectAndUserInfo(principal);
		if (claimInfo == null)
		{
			return default;
		}
		// A new manager is built on every call from the same injected services, which are stored
		// only for this purpose and, for the accessor, for the checks above.
		ProjectAppManager manager = new(httpContextAccessor, settings, repositories,
			environment, logger, memoryCaching);
		Areas.Client.Code.BusinessLogic.Projects.ServerProjectInfo? projectInfo =
			ServerProjectInfoCentral.GetProjectInfoByUniqueId(claimInfo.ProjectUnique, manager, true);
		if (projectInfo == null)
		{
			return default;
		}
		// Project and user may still be null here; the null-conditional lookup passes them
		// unchanged to the policy.
		Runtime.Code.BusinessLogic.Projects.Project? project =
			FullProjectLoader.GetFullLoadedProjectInfo(projectInfo, httpContextAccessor).Project;
		Runtime.Code.BusinessLogic.UserManagement.User? user =
			project?.UserManager.GetUserByID(claimInfo.UserId);
		return ServerAdministrationProjectAccessPolicy.Evaluate(project, user);
	}

	private readonly Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor;
	private readonly RuntimeWebMain.Services.IAppSettings settings;
	private readonly IProjectAppRepositories repositories;
	private readonly RuntimeWebMain.Services.IAppEnvironment environment;
	private readonly ILogger<ProjectServerAdministrationAccessResolver> logger;
	private readonly RuntimeWebMain.Services.IMemoryCaching memoryCaching;
}
