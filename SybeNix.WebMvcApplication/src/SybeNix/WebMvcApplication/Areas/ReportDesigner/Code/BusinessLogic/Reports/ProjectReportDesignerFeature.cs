/*
 * Resolves the signed-in project user for the report designer and checks their access, and
 * supplies a DevExpress data serializer that stores only a dataset's schema.
 * ProjectReportDesignerContext reads the project and user identifiers from the current HTTP
 * context, loads the full project through ProjectAppManager and the project info loaders, and
 * returns both as a session. GetRequiredSession then adds the role check from CanDesignReports.
 * Every failed lookup on that path throws UnauthorizedAccessException instead of returning null.
 * The serializer is registered under a fixed name, and RemoveTransientDataSource later strips the
 * stored dataset from reports saved with it.
 */
using System.Data;
using System.IO;
using System.Security.Claims;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Core.Logging;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.ReportDesigner;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;

namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Pairs the fully loaded project with the user resolved inside that project.
/// </summary>
public sealed record ProjectReportDesignerSession(Project Project, User User);

public sealed class ProjectReportDesignerContext
{
    private IHttpContextAccessor _httpContextAccessor;
    private IAppEnvironment _environment;
    private IAppSettings _settings;
    private IProjectAppRepositories _repositories;
    private ILogger<ProjectReportDesignerContext> _logger;
    private IMemoryCaching _memoryCaching;

    public ProjectReportDesignerContext(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        ILogger<ProjectReportDesignerContext> logger,
        IMemoryCaching memoryCaching)
    {
        this._httpContextAccessor = httpContextAccessor;
        this._environment = environment;
        this._settings = settings;
        this._repositories = repositories;
        this._logger = logger;
        this._memoryCaching = memoryCaching;
    }

    /// <summary>
    /// Loads the session first, because the role check needs the loaded project's GUI settings and
    /// the resolved user.
    /// </summary>
    public ProjectReportDesignerSession GetRequiredSession()
    {
        var session = GetRequiredProjectSession();
        if (!CanDesignReports(session.Project, session.User)) {
            throw new UnauthorizedAccessException();
        }

        return session;
    }

    /// <summary>
    /// Each step depends on the one before it: HTTP context, sign-in info, server project info,
    /// full project, then user. A missing result at any step becomes UnauthorizedAccessException. A
    /// new ProjectAppManager is built from the injected services on every call.
    /// </summary>
    public ProjectReportDesignerSession GetRequiredProjectSession()
    {
        var httpContext = _httpContextAccessor.HttpContext
            ?? throw new UnauthorizedAccessException();

        var info = ProjectSignInHelper.GetProjectAndUserInfo(httpContext)
            ?? throw new UnauthorizedAccessException();

        var manager = new ProjectAppManager(
            _httpContextAccessor,
            _settings,
            _repositories,
            _environment,
            _logger,
            _memoryCaching);

        var serverInfo = ServerProjectInfoCentral.GetProjectInfoByUniqueId(
            info.ProjectUnique,
            manager,
            loadTranslation: true)
            ?? throw new UnauthorizedAccessException();

        var fullInfo = FullProjectLoader.GetFullLoadedProjectInfo(
            serverInfo,
            _httpContextAccessor);

        var project = fullInfo.Project
            ?? throw new UnauthorizedAccessException();

        var user = project.UserManager.GetUserByID(info.UserId)
            ?? throw new UnauthorizedAccessException();

        // Sets the resolved user on the loaded project info before the session is returned.
        fullInfo.TrySetCurrentUser(user);

        return new ProjectReportDesignerSession(project, user);
    }

    /// <summary>
    /// Only requires a signed-in project user; report read/design rights are not checked here.
    /// </summary>
    public void RequireProjectSignIn()
    {
        var httpContext = _httpContextAccessor.HttpContext
            ?? throw new UnauthorizedAccessException();

        var info = ProjectSignInHelper.GetProjectAndUserInfo(httpContext);
        // Checks only the authentication flag, a positive user id and a non-blank project
        // identifier. Unlike GetRequiredProjectSession, it loads no project.
        if (httpContext.User.Identity?.IsAuthenticated != true ||
            info == null ||
            info.UserId <= 0 ||
            string.IsNullOrWhiteSpace(info.ProjectUnique)) {
            throw new UnauthorizedAccessException();
        }
    }

    /// <summary>
    /// The required role comes from the project's setting for the super reports menu item, or from
    /// the element's default role when no setting exists. Guest admits every user. Otherwise the
    /// mapped role must exist and the user must hold it or a higher one. A null mapping denies
    /// access.
    /// </summary>
    public static bool CanDesignReports(Project project, User user)
    {
        var setting = project.Settings.GuiSettings
            .FirstOrDefault(x => x.Element == GuiElement.HamburgerMenuSuperReports);

        var role = setting?.Role
            ?? GuiElementDefaultRoleAttribute.GetDefaultRole(GuiElement.HamburgerMenuSuperReports);

        var requiredRole = role.MapRole();

        return role == GuiUserRole.Guest ||
               (requiredRole is not null && user.HasRoleOrGreater(requiredRole.Value));
    }
}

/// <summary>
/// Stores the dataset's schema (without its rows) as XML, so a report can be saved and
/// edited without a project-specific [REPORT] data connection.
/// </summary>
internal sealed class ProjectReportDesignerDataSetSerializer : IDataSerializer
{
    /// <summary>
    /// This value is written into a report's DataSerializationExtension entry, and
    /// RemoveTransientDataSource compares against it.
    /// </summary>
    public const string Name = "SybeNixProjectReportDataSet";

    public static void Register()
    {
        SerializationService.RegisterSerializer(Name, new ProjectReportDesignerDataSetSerializer());
    }

    /// <summary>
    /// Does nothing unless the report was serialized by this serializer. ToArray takes a snapshot
    /// of the matching stored DataSet objects, so they can be removed from ObjectStorage while
    /// looping.
    /// </summary>
    public static void RemoveTransientDataSource(XtraReport report)
    {
        if (!report.Extensions.TryGetValue("DataSerializationExtension", out var name)
            || !string.Equals(name, Name, StringComparison.Ordinal)) {
            return;
        }

        report.DataSource = null;
        foreach (var storedObject in report.ObjectStorage.Where(
            static x => string.Equals(x.ObjectType, typeof(DataSet).FullName, StringComparison.Ordinal))
            .ToArray()) {
            report.ObjectStorage.Remove(storedObject);
        }
        report.Extensions.Remove("DataSerializationExtension");
    }

    public bool CanSerialize(object data, object extensionProvider)
    {
        return data is DataSet;
    }

    public string Serialize(object data, object extensionProvider)
    {
        if (data is not DataSet dataSet) {
            // Input that is not a DataSet serializes to an empty string.
            return string.Empty;
        }

        var builder = new StringBuilder();
        using var writer = XmlWriter.Create(builder, new XmlWriterSettings {
            OmitXmlDeclaration = true
        });
        // Clone copies the structure without rows, so WriteSchema emits the schema and no data.
        dataSet.Clone().WriteXml(writer, XmlWriteMode.WriteSchema);
        return builder.ToString();
    }

    public bool CanDeserialize(string value, string typeName, object extensionProvider)
    {
        // Matches on the type name alone; the serialized text is not inspected here.
        return string.Equals(typeName, typeof(DataSet).FullName, StringComparison.Ordinal);
    }

    public object Deserialize(string value, string typeName, object extensionProvider)
    {
        var dataSet = new DataSet();
        // DTD processing is prohibited and the resolver is null, so no external resources are
        // fetched while parsing.
        using var reader = XmlReader.Create(new StringReader(value), new XmlReaderSettings {
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null
        });
        // ReadSchema rebuilds the tables and columns and leaves them empty.
        dataSet.ReadXml(reader, XmlReadMode.ReadSchema);
        return dataSet;
    }
}
