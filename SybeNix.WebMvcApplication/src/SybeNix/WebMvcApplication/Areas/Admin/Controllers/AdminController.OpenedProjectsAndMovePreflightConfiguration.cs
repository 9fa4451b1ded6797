/*
 * Lists the projects that clients have opened and lets an administrator act on them: a JSON
 * endpoint returns a project's active users, and a posted form signs the caller into the project
 * as one of those users. The opened-projects page joins database rows of opened projects with the
 * projects this server knows about, keyed case-insensitively on the project unique ID. The rest
 * builds and checks the destination configuration for a project move preflight, either SQL Server
 * or VistaDB. Each Try method returns false with a user-facing message, or true with an
 * initialized IMoveConfiguration the caller then owns.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Encryption;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseModels;
namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers
{
  public sealed partial class AdminController : AdminMvcBaseController
  {
    private IActionResult ShowOpenedProjects(
      AdminCreateProjectRequest? draft = null,
      string? createProjectError = null)
    {
      return DoCallExceptionWrapped(
        () =>
        {
          // Registered and available projects are merged, and each ID keeps the entry with the
          // alphabetically first BaseFolderPath. For example, "abc" at "D:\b" and "ABC" at "C:\a"
          // collapse to one key holding the "C:\a" entry. Entries with a blank ID are dropped so
          // the dictionary key is never null.
          var knownProjects = ServerProjectInfoCentral.GetRegisteredProjects()
            .Concat(GetAvailableProjectsSafely())
            .Where(project => !string.IsNullOrWhiteSpace(project.ProjectUniqueID))
            .GroupBy(project => project.ProjectUniqueID, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(
              group => group.Key!,
              group => group.OrderBy(project => project.BaseFolderPath, StringComparer.CurrentCultureIgnoreCase).First(),
              StringComparer.OrdinalIgnoreCase);

          // Several database rows may exist per project unique. Only the one with the latest
          // TimeStamp is kept, and a null TimeStamp counts as DateTime.MinValue, so undated rows
          // lose to any dated one.
          var projects = AdminDatabaseLoadedProjectsManager.GetAll()
            .Where(project => !string.IsNullOrWhiteSpace(project.ProjectUnique))
            .GroupBy(project => project.ProjectUnique!, StringComparer.OrdinalIgnoreCase)
            .Select(group =>
            {
              var databaseProject = group
                .OrderByDescending(project => project.TimeStamp ?? DateTime.MinValue)
                .First();

              // When the project is not known on this server, knownProject stays null, so name and
              // folder are null and IsKnownOnServer is false.
              knownProjects.TryGetValue(databaseProject.ProjectUnique!, out var knownProject);

              return new AdminLoadedProjectInListViewModel
              {
                ProjectUnique = databaseProject.ProjectUnique!,
                ProjectName = GetProjectDisplayName(knownProject?.BaseFolderPath),
                FolderPath = knownProject?.BaseFolderPath,
                TimeStamp = databaseProject.TimeStamp,
                ClientMachineUnique = databaseProject.ClientMachineUnique,
                UserUnique = databaseProject.UserUnique,
                IsKnownOnServer = knownProject != null,
              };
            })
            .OrderByDescending(project => project.TimeStamp ?? DateTime.MinValue)
            .ThenBy(project => project.ProjectUnique, StringComparer.OrdinalIgnoreCase)
            .ToArray();

          return View("~/Areas/Admin/Views/Home/OpenedProjects.cshtml", new AdminLoadedProjectsViewModel
          {
            Projects = projects,
            CreateProject = draft ?? new AdminCreateProjectRequest(),
            CreateProjectError = createProjectError,
            ProjectsFolderPath = GetCreateProjectProjectsFolderPathSafely(),
            ProjectCreationDefaults = GetOpenedProjectsCreationDefaults(),
          });
        });
    }

    [HttpGet("opened-projects/users")]
    [Produces("application/json")]
    public IActionResult OpenedProjectUsers(
      string? projectUnique)
    {
      return DoCallExceptionWrapped(
        () =>
        {
          // A blank ID is answered with 400 and the same success/message JSON shape the client
          // reads on success.
          if (string.IsNullOrWhiteSpace(projectUnique))
          {
            return BadRequest(new { success = false, message = WebUiRes.UiProjectuniqueidIsMissing_E4F11E90 });
          }

          var projectUniqueValue = projectUnique!;

          // ThrowOnException is false, so a project that cannot be loaded comes back as a null
          // Project and is answered with 404 instead of an exception. The using block disposes the
          // loaded info after the response is built.
          using (var projectInfo = FullProjectLoader.GetInfoByUnique(projectUniqueValue, Am,
                   new GetInfoOfProjectParameters
                   {
                     ThrowOnException = false,
                     CheckForIgnore = true,
                   }))
          {
            var project = projectInfo.Project;
            if (project == null)
            {
              return NotFound(new
                {
                  success = false,
                  message = WebUiRes.UiTheProjectCannotBeResolvedOnThisServer_95A53A2F,
                });
            }

            // Only non-null, non-empty, active users are offered, sorted by display name and then
            // access name. Their IDs are what SignInOpenedProject later accepts.
            var users = project.UserManager.GetAllUsers()
              .Where(user => user != null && !user.IsNull && !user.IsEmpty && user.IsActive)
              .OrderBy(user => user.NameIntelli, StringComparer.CurrentCultureIgnoreCase)
              .ThenBy(user => user.SamName, StringComparer.CurrentCultureIgnoreCase)
              .Select(user => new
              {
                userId = user.ID,
                name = user.NameIntelli,
                accessName = user.SamName,
                email = user.EMail,
                roles = ProjectUserViewModelHelper.FormatRoles(user.Groups),
              })
              .ToArray();

            return Json(new
            {
              success = true,
              users,
            });
          }
        });
    }

    [HttpPost("opened-projects/sign-in")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SignInOpenedProject(
      AdminOpenedProjectSignInRequest request)
    {
      try
      {
        // A UserId of zero or less is rejected before any project is loaded.
        if (string.IsNullOrWhiteSpace(request.ProjectUnique) || request.UserId <= 0)
        {
          return BadRequest(WebUiRes.UiProjectAndUserAreRequired_DAC5F39D);
        }

        using (var projectInfo = FullProjectLoader.GetInfoByUnique(request.ProjectUnique, Am,
                 new GetInfoOfProjectParameters
                 {
                   ThrowOnException = false,
                   CheckForIgnore = true,
                 }))
        {
          var project = projectInfo.Project;
          if (project == null)
          {
            return NotFound(WebUiRes.UiTheProjectCannotBeResolvedOnThisServer_95A53A2F);
          }

          // A project that needs an upgrade, or is newer than this runtime, is sent to the
          // maintenance page before the user is checked or any sign-in happens.
          var upgradeStatus = ProjectUpgradeConverter.ReadStatus(project);
          if (upgradeStatus.RequiresUpgrade || upgradeStatus.IsNewer)
          {
            return RedirectToAction(nameof(ProjectMaintenance), new
            {
              project = request.ProjectUnique,
            });
          }

          var user = project.UserManager.GetUserByID(request.UserId);
          // The user is checked again with the same filter as the users list, because the posted
          // ID may be stale or hand-made.
          if (user == null || user.IsNull || user.IsEmpty || !user.IsActive)
          {
            return BadRequest(WebResources.UserNotFound);
          }

          await global::SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ProjectSignInHelper.SignInProjectAsync(
            HttpContext,
            project.UniqueIDAsString,
            user.ID);

          // After sign-in, the caller is redirected into the Project area's home page.
          return RedirectToAction("Index", "Home", new { area = "Project" });
        }
      }
      catch (Exception exception)
      {
        // Any failure is logged to both the ASP.NET logger and LogCentral and returned as 400 with
        // the exception message.
        Logger.LogError(exception, exception.Message);
        LogCentral.Current.Warn(exception.Message);

        return BadRequest(exception.Message);
      }
    }

    private ServerProjectInfo[] GetAvailableProjectsSafely()
    {
      try
      {
        // If enumerating available projects throws, the list falls back to registered projects
        // only and the page still renders.
        return ServerProjectInfoCentral.GetAllAvailableProjects(Am);
      }
      catch (Exception exception)
      {
        Logger.LogWarning(exception, exception.Message);
        LogCentral.Current.Warn(exception.Message);

        return Array.Empty<ServerProjectInfo>();
      }
    }

    private static string? GetProjectDisplayName(string? folderPath)
    {
      if (string.IsNullOrWhiteSpace(folderPath))
      {
        return null;
      }

      try
      {
        // The display name is the last path segment, so "C:\Projects\Alpha" gives "Alpha". If the
        // path cannot be parsed, the raw path is shown.
        return new DirectoryInfo(folderPath).Name;
      }
      catch (Exception)
      {
        return folderPath;
      }
    }

    private static bool TryCreateMovePreflightDestinationConfiguration(
      global::SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
      AdminProjectMovePreflightValidationRequest request,
      AdminProjectMovePreflightDirectionViewModel direction,
      out IMoveConfiguration? destinationConfiguration,
      out string errorMessage)
    {
      // The direction's input kind picks the builder. Any kind other than the SQL Server and
      // VistaDB ones fails with a fixed message and no configuration.
      switch (direction.DestinationConfigurationInputKind)
      {
        case MovePreflightSqlServerInputKind:
          return TryCreateMovePreflightSqlServerDestinationConfiguration(
            request,
            out destinationConfiguration,
            out errorMessage);

        case MovePreflightVistaDbInputKind:
          return TryCreateMovePreflightVistaDbDestinationConfiguration(
            project,
            request,
            out destinationConfiguration,
            out errorMessage);

        default:
          return CreateUnsupportedMovePreflightDestinationConfiguration(
            out destinationConfiguration,
            out errorMessage);
      }
    }

    private static bool TryCreateMovePreflightSqlServerDestinationConfiguration(
      AdminProjectMovePreflightValidationRequest request,
      out IMoveConfiguration? destinationConfiguration,
      out string errorMessage)
    {
      destinationConfiguration = null;
      // Checks run in order: server name, database name, then user name, which is needed only
      // without integrated security. The first missing value sets the message and stops.
      if (string.IsNullOrWhiteSpace(request.DestinationSqlServerName))
      {
        errorMessage = "Bitte geben Sie den SQL-Servernamen an.";
        return false;
      }

      if (string.IsNullOrWhiteSpace(request.DestinationSqlServerDatabaseName))
      {
        errorMessage = "Bitte geben Sie die SQL-Datenbank an.";
        return false;
      }

      if (!request.DestinationSqlServerUseIntegratedSecurity
        && string.IsNullOrWhiteSpace(request.DestinationSqlServerUserName))
      {
        errorMessage = "Bitte geben Sie den SQL-Benutzernamen an.";
        return false;
      }

      var connectionStringBuilder = CreateMovePreflightSqlServerConnectionStringBuilder(request);

      try
      {
        // This may create the target database when the request asks for it, so it runs before the
        // emptiness check that opens a connection to that database.
        SqlServerDatabaseProvisioningHelper.EnsureDatabaseExistsIfRequested(
          connectionStringBuilder,
          request.DestinationSqlServerCreateDatabase);

        var tableCount = GetSqlServerTargetTableCount(connectionStringBuilder);
        // A target with any base table is refused, so a move never writes into a database that
        // already holds tables.
        if (tableCount > 0)
        {
          errorMessage = "Die SQL-Zieldatenbank muss leer sein.";
          return false;
        }

        // The connection string for the config file is built separately so that it holds a
        // protected password rather than the plain one. The live builder keeps the plain password
        // for Initialize.
        var configuration = new SqlServerMoveConfiguration
        {
          AlternativeConnectionStringForConfigFile =
            CreateMovePreflightSqlServerConfigConnectionString(
              connectionStringBuilder,
              request),
        };
        configuration.Initialize(connectionStringBuilder);

        destinationConfiguration = configuration;
        errorMessage = string.Empty;
        return true;
      }
      catch (Exception exception)
      {
        destinationConfiguration?.Dispose();
        destinationConfiguration = null;
        // With a stored password, a generic localized message is shown instead of the exception
        // text. Otherwise the exception message is appended to the German prefix.
        errorMessage = request.UseStoredSqlPassword
          ? ProjectCreationOperationLocalization.Get("SqlUnavailable")
          : "Die SQL-Zieldatenbank konnte nicht geprüft werden: " + exception.Message;
        return false;
      }
    }

    private static bool TryCreateMovePreflightVistaDbDestinationConfiguration(
      global::SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
      AdminProjectMovePreflightValidationRequest request,
      out IMoveConfiguration? destinationConfiguration,
      out string errorMessage)
    {
      destinationConfiguration = null;
      // A null path becomes an empty string, and surrounding spaces are trimmed before validation
      // and the same-file check.
      var dataSource = request.DestinationVistaDbFilePath?.Trim() ?? string.Empty;
      if (!global::SybeNix.Runtime.Code.BusinessLogic.Projects.Project.IsValidDatabaseFilePath(dataSource))
      {
        errorMessage = "Bitte geben Sie eine vorhandene VistaDB-Ziel-Projektdatei an.";
        return false;
      }

      // Moving a project into its own source file is refused before the file is touched.
      if (IsSameVistaDbProjectDatabase(project, dataSource))
      {
        errorMessage = "Die VistaDB-Zieldatei muss sich von der Quelldatenbank unterscheiden.";
        return false;
      }

      try
      {
        var fileInfo = new FileInfo(dataSource);
        // The target's folder is passed to the VistaDB conversion check before the file is opened.
        VistaDBConvertHelper.CheckConvertToVistaDBLatest(fileInfo.Directory);

        // The destination is opened in exclusive read-write mode, so nothing else can hold the
        // file open while the move configuration uses it.
        var connectionStringBuilder = new VistaDB.Provider.VistaDBConnectionStringBuilder
        {
          DataSource = dataSource,
          OpenMode = VistaDB.VistaDBDatabaseOpenMode.ExclusiveReadWrite,
          Pooling = true,
        };

        var configuration = new VistaDBMoveConfiguration();
        configuration.Initialize(connectionStringBuilder);

        destinationConfiguration = configuration;
        errorMessage = string.Empty;
        return true;
      }
      catch (Exception exception)
      {
        destinationConfiguration?.Dispose();
        destinationConfiguration = null;
        errorMessage = "Die VistaDB-Zieldatei konnte nicht geprüft werden: " + exception.Message;
        return false;
      }
    }

    private static bool CreateUnsupportedMovePreflightDestinationConfiguration(
      out IMoveConfiguration? destinationConfiguration,
      out string errorMessage)
    {
      destinationConfiguration = null;
      // Returns false with a fixed message so callers handle an unknown direction like any other
      // failed check.
      errorMessage = "Für diese Umzugsrichtung ist keine Zielprüfung verfügbar.";
      return false;
    }

    private static SqlConnectionStringBuilder CreateMovePreflightSqlServerConnectionStringBuilder(
      AdminProjectMovePreflightValidationRequest request)
    {
      // Server, database and user name are trimmed, but the password is used exactly as entered.
      // Null values become empty strings, so the builder never receives null.
      var builder = new SqlConnectionStringBuilder
      {
        DataSource = request.DestinationSqlServerName?.Trim() ?? string.Empty,
        InitialCatalog = request.DestinationSqlServerDatabaseName?.Trim() ?? string.Empty,
        IntegratedSecurity = request.DestinationSqlServerUseIntegratedSecurity,
      };

      // SQL credentials are set only without integrated security. Otherwise the connection string
      // carries no user or password.
      if (!request.DestinationSqlServerUseIntegratedSecurity)
      {
        builder.UserID = request.DestinationSqlServerUserName?.Trim() ?? string.Empty;
        builder.Password = request.DestinationSqlServerPassword ?? string.Empty;
      }

      return builder;
    }

    private static string CreateMovePreflightSqlServerConfigConnectionString(
      SqlConnectionStringBuilder connectionStringBuilder,
      AdminProjectMovePreflightValidationRequest request)
    {
      if (request.DestinationSqlServerUseIntegratedSecurity)
      {
        // With integrated security there is no password, so the live connection string is used
        // unchanged.
        return connectionStringBuilder.ConnectionString;
      }

      var builderForConfig = new SqlConnectionStringBuilder(connectionStringBuilder.ConnectionString);
      var plainPassword = request.DestinationSqlServerPassword ?? string.Empty;
      // An empty password has nothing to protect, so a copy of the string is returned as is.
      if (string.IsNullOrEmpty(plainPassword))
      {
        return builderForConfig.ConnectionString;
      }

      // A random GUID first takes the password's place, and then the formatted text of that GUID
      // is replaced. This way the protected password enters the string exactly as CheckProtect
      // returns it, without the builder quoting or escaping it.
      var placeholder = Guid.NewGuid().ToString("N");
      builderForConfig.Password = placeholder;
      return builderForConfig.ConnectionString.Replace(
        placeholder,
        EncryptionHelper.CheckProtect(plainPassword, true, true));
    }

    /// <summary>
    /// Opens a short-lived connection to the InitialCatalog database and counts only base tables,
    /// so views do not make a target count as non-empty. The connection and command are disposed
    /// when the method returns.
    /// </summary>
    private static int GetSqlServerTargetTableCount(SqlConnectionStringBuilder connectionStringBuilder)
    {
      using var connection = new SqlConnection(connectionStringBuilder.ConnectionString);
      connection.Open();

      using var command = connection.CreateCommand();
      command.CommandText =
        "SELECT COUNT(1) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'";

      return Convert.ToInt32(command.ExecuteScalar());
    }
  }
}
