/*
 * Turns an incoming request into a loaded project and an acting user, wrapped in an
 * McpProjectAccessContext. Each of the three resolve methods loads the project by unique id
 * through LoadProject and then picks a user. The user comes from the signed-in session, from an
 * API key validated by the key store, or, for a global key, is the first eligible administrator.
 * The user is set on the loaded project, and the loaded info is handed to the returned context.
 * Once a project is loaded, every rejection disposes the loaded info and returns null.
 * ResolveProjectUniqueIdFromPath maps a file-system path to a unique id, but only for folders
 * under the configured project search roots.
 */
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    public sealed class McpProjectResolver
    {
        /// <summary>
        /// All six services are passed to CreateAppManager for every operation; the logger is also
        /// used to report rejected project paths.
        /// </summary>
        private readonly Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor;
        private readonly RuntimeWebMain.Services.IAppSettings settings;
        private readonly SybeNix.WebMvcApplication.Areas.Project.Code.Services.IProjectAppRepositories repositories;
        private readonly RuntimeWebMain.Services.IAppEnvironment environment;
        private readonly Microsoft.Extensions.Logging.ILogger<McpProjectResolver> logger;
        private readonly RuntimeWebMain.Services.IMemoryCaching memoryCaching;

        public McpProjectResolver(
            Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor,
            RuntimeWebMain.Services.IAppSettings settings,
            SybeNix.WebMvcApplication.Areas.Project.Code.Services.IProjectAppRepositories repositories,
            RuntimeWebMain.Services.IAppEnvironment environment,
            Microsoft.Extensions.Logging.ILogger<McpProjectResolver> logger,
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
        /// Uses the project and user ids stored in the request's sign-in info. A missing sign-in
        /// gives null, as does a project that does not load. A user who is missing, inactive, empty
        /// or offboarded from that project also gives null.
        /// </summary>
        public McpProjectAccessContext ResolveCurrentProject(Microsoft.AspNetCore.Http.HttpContext httpContext)
        {
            SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ProjectAndUserSignedInInfo info =
                SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ProjectSignInHelper
                    .GetProjectAndUserInfo(httpContext);

            if (info == null)
            {
                return null;
            }

            SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full.FullLoadedProjectInfo loadedInfo =
                LoadProject(info.ProjectUnique);

            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = loadedInfo.Project;
            if (project == null)
            {
                loadedInfo.Dispose();
                return null;
            }

            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(info.UserId);
            if (user == null ||
                !user.IsActive ||
                SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(user) ||
                SybeNix.Runtime.Code.BusinessLogic.UserManagement.ProjectScimOffboarding.IsOffboarded(
                    project,
                    user.ID))
            {
                loadedInfo.Dispose();
                return null;
            }

            // On success the loaded info is not disposed here but passed into the returned
            // context. The other arguments are an empty string, null where the key paths pass
            // allowed write capabilities, and false for both flags.
            loadedInfo.TrySetCurrentUser(user);
            return new McpProjectAccessContext(
                loadedInfo,
                project,
                user,
                string.Empty,
                false,
                null,
                false);
        }

        /// <summary>
        /// The secret is validated against this project only after the project has loaded, so an
        /// unknown project id and a wrong secret both end in null. A validation that succeeds but
        /// names an empty user is rejected as well.
        /// </summary>
        public McpProjectAccessContext ResolveProjectApiKey(
            string projectUniqueId,
            string secret,
            McpProjectApiKeyStore keyStore)
        {
            SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full.FullLoadedProjectInfo loadedInfo =
                LoadProject(projectUniqueId);

            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = loadedInfo.Project;
            if (project == null)
            {
                loadedInfo.Dispose();
                return null;
            }

            SybeNix.WebMvcApplication.Areas.Mcp.Code.Models.McpApiKeyValidationResult validation =
                keyStore.Validate(project, secret);

            if (!validation.IsValid || SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(validation.User))
            {
                loadedInfo.Dispose();
                return null;
            }

            loadedInfo.TrySetCurrentUser(validation.User);
            // A valid result without a record still succeeds: an empty string replaces the record
            // id and the capabilities become null.
            return new McpProjectAccessContext(
                loadedInfo,
                project,
                validation.User,
                validation.Record?.Id ?? string.Empty,
                false,
                validation.Record?.AllowedWriteCapabilities,
                false);
        }

        /// <summary>
        /// The global key names no user, so the method acts as the first user in GetAllUsers order
        /// who is non-null, active, non-empty, has the Administrator role and is not offboarded. A
        /// project without such a user gives null. This is the only resolve path that passes true
        /// for both flags, together with the global key's id and its allowed write capabilities.
        /// </summary>
        public McpProjectAccessContext ResolveGlobalAdminProjectAccess(
            string projectUniqueId,
            SybeNix.WebMvcApplication.Areas.Mcp.Code.Models.McpApiKeyRecord globalKey)
        {
            SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full.FullLoadedProjectInfo info =
                LoadProject(projectUniqueId);

            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = info.Project;
            if (project == null)
            {
                info.Dispose();
                return null;
            }

            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User sourceUser =
                project.UserManager.GetAllUsers()
                    .Where(user => user != null &&
                                   user.IsActive &&
                                   !SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(user))
                    .FirstOrDefault(
                        user => user.HasRole(
                                    SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserRole.Administrator) &&
                                !SybeNix.Runtime.Code.BusinessLogic.UserManagement.ProjectScimOffboarding.IsOffboarded(
                                    project,
                                    user.ID));

            if (sourceUser == null)
            {
                info.Dispose();
                return null;
            }

            info.TrySetCurrentUser(sourceUser);
            return new McpProjectAccessContext(
                info,
                project,
                sourceUser,
                globalKey.Id,
                true,
                globalKey.AllowedWriteCapabilities,
                true);
        }

        /// <summary>
        /// Example: D:\Repo\Demo\Demo.ztproj normalizes to D:\Repo\Demo and is mapped through
        /// ClientServerPathMapping. The mapped path is checked against the search roots and then
        /// read with ServerProjectHelper.GetInfo, and the unique id found is returned trimmed. One
        /// app manager instance serves the mapping, the root check and the lookup. An empty path, a
        /// failed mapping, a path outside every root or an info without an id all give null.
        /// </summary>
        public string ResolveProjectUniqueIdFromPath(string projectPath)
        {
            RuntimeWebMain.Services.IAppManager appManager = CreateAppManager();
            string folderPath = McpProjectPathHelper.NormalizeProjectFolderPath(projectPath);
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                return null;
            }

            string mappedFolderPath =
                SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew.ClientServerPathMapping
                    .TryMapPath(folderPath, appManager);

            if (string.IsNullOrWhiteSpace(mappedFolderPath))
            {
                return null;
            }

            // The check runs on the mapped path, and IsAllowedProjectFolderPath maps the roots the
            // same way, so both sides are compared in the same path space. A rejection logs the
            // raw input and the unmapped configured roots.
            if (!IsAllowedProjectFolderPath(mappedFolderPath, appManager))
            {
                Microsoft.Extensions.Logging.LoggerExtensions.LogWarning(
                    logger,
                    "Rejected MCP project path '{ProjectPath}' because it is outside configured projectSearchFolderPaths. " +
                    "Configured roots: {ProjectSearchFolderPaths}.",
                    projectPath,
                    string.Join(
                        "; ",
                        SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew
                            .ServerProjectInfoCentral.ProjectSearchFolderPaths));
                return null;
            }

            SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.ServerProjectInfo serverProjectInfo =
                SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.ServerProjectHelper.GetInfo(
                    mappedFolderPath,
                    appManager,
                    true,
                    false);

            if (!string.IsNullOrWhiteSpace(serverProjectInfo?.ProjectUniqueID))
            {
                return serverProjectInfo.ProjectUniqueID.Trim();
            }

            return null;
        }

        /// <summary>
        /// Project loading shared by the three resolve methods. It builds a new app manager on each
        /// call. The callers treat a null Project on the result as failure and dispose the result
        /// themselves.
        /// </summary>
        private SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full.FullLoadedProjectInfo
            LoadProject(string projectUniqueId)
        {
            return SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full.FullProjectLoader
                .GetInfoByUnique(
                    projectUniqueId,
                    CreateAppManager(),
                    new SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full
                        .GetInfoOfProjectParameters
                    {
                        ThrowOnException = false,
                        CheckForIgnore = true
                    });
        }

        /// <summary>
        /// Returns true as soon as the folder equals, or lies under, one configured root; with no
        /// roots configured, every path is rejected. A root whose mapping comes back null or blank
        /// matches nothing, because IsSameOrChildPath returns false for it.
        /// </summary>
        private static bool IsAllowedProjectFolderPath(string folderPath, RuntimeWebMain.Services.IAppManager appManager)
        {
            foreach (string configuredRootPath in
                     SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew.ServerProjectInfoCentral
                         .ProjectSearchFolderPaths)
            {
                string mappedRootPath =
                    SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew.ClientServerPathMapping
                        .TryMapPath(configuredRootPath, appManager);

                if (McpProjectPathHelper.IsSameOrChildPath(folderPath, mappedRootPath))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a new ProjectAppManager from the injected services on every call rather than
        /// keeping one.
        /// </summary>
        private RuntimeWebMain.Services.IAppManager CreateAppManager()
        {
            return new SybeNix.WebMvcApplication.Areas.Project.Code.Services.ProjectAppManager(
                httpContextAccessor,
                settings,
                repositories,
                environment,
                logger,
                memoryCaching);
        }
    }
}
