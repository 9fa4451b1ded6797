/*
 * Finds other server projects that a user may import test-library content from, and opens one of
 * them for import. ListAllAccessible merges the available and registered project lists and removes
 * duplicate IDs and the destination. It then loads each project and keeps those whose name matches
 * the query and where the user maps to an active source user, or where user management is off.
 * ListAccessible pages that list. Resolve opens one source project as a handle the caller must
 * dispose, and ResolveControlled first requires the ID to point at exactly one storage location.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Carries selected test units and test cases, plus a flag telling whether every requested item was
/// accessible.
/// </summary>
internal sealed record TestLibraryProjectImportSelection(IReadOnlyList<TestUnit> Units, IReadOnlyList<SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase> Cases, bool AllRequestedItemsAccessible);

public sealed class TestLibraryProjectImportSourceResolver
{
    /// <summary>
    /// Page length for ListAccessible; HasMore is set when matches remain past the current page.
    /// </summary>
    public const int PageSize = 30;
    /// <summary>
    /// A longer query gets an empty result rather than being truncated.
    /// </summary>
    public const int MaximumQueryLength = 200;

    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IAppSettings _settings;
    private readonly IProjectAppRepositories _repositories;
    private readonly IAppEnvironment _environment;
    private readonly ILogger<TestLibraryProjectImportSourceResolver> _logger;
    private readonly IMemoryCaching _memoryCaching;
    public TestLibraryProjectImportSourceResolver(IHttpContextAccessor httpContextAccessor, IAppSettings settings, IProjectAppRepositories repositories, IAppEnvironment environment, ILogger<TestLibraryProjectImportSourceResolver> logger, IMemoryCaching memoryCaching) { _httpContextAccessor = httpContextAccessor; _settings = settings; _repositories = repositories; _environment = environment; _logger = logger; _memoryCaching = memoryCaching; }
    public TestLibraryProjectImportSourcePage ListAccessible(SybeNix.Runtime.Code.BusinessLogic.Projects.Project destination, User destinationUser, string query, int offset, bool requireReferenceBaselines = false)
    {
        // An inactive user, a negative offset or an overlong query gives an empty page with
        // HasMore false; a null query is allowed and means no filter.
        if (!destinationUser.IsActive || offset < 0 || query?.Length > MaximumQueryLength) return new TestLibraryProjectImportSourcePage([], false);
        var ka = ListAllAccessible(destination, destinationUser, query, requireReferenceBaselines);
        // The full list is rebuilt on every call. For example, with 65 matches and offset 30 this
        // returns items 30 to 59, and HasMore is true because 65 > 60; offset 60 returns 5 items
        // with HasMore false.
        return new TestLibraryProjectImportSourcePage(ka.Skip(offset).Take(PageSize).ToArray(), ka.Count > offset + PageSize);
    }
    public IReadOnlyList<TestLibraryProjectImportSourceProject> ListAllAccessible(SybeNix.Runtime.Code.BusinessLogic.Projects.Project destination, User destinationUser, string query = null, bool requireReferenceBaselines = false)
    {
        if (!destinationUser.IsActive || query?.Length > MaximumQueryLength) return [];
        // An empty term turns off the title filter below.
        var term = query?.Trim() ?? string.Empty;
        // Only the first entry per ID is kept, case-insensitively, so an available project wins
        // over a registered one with the same ID.
        var candidates = ServerProjectInfoCentral.GetAllAvailableProjects(CreateAppManager()).Concat(ServerProjectInfoCentral.GetRegisteredProjects()).Where(info => !string.IsNullOrWhiteSpace(info.ProjectUniqueID)).Where(info => !string.Equals(info.ProjectUniqueID, destination.UniqueIDAsString, StringComparison.OrdinalIgnoreCase)).GroupBy(info => info.ProjectUniqueID, StringComparer.OrdinalIgnoreCase).Select(group => group.First()).ToArray();
        var result = new List<TestLibraryProjectImportSourceProject>();
        foreach (var info in candidates)
        {
            // Each candidate is fully loaded, and the using declaration disposes it on every exit
            // from this block, including continue. A project that fails to load is logged and
            // skipped, so the rest can still be listed. The title match is a case-insensitive
            // substring test in the current culture.
            try { using var loaded = FullProjectLoader.GetFullLoadedProjectInfo(info, _httpContextAccessor); var source = loaded.Project; if (source == null || requireReferenceBaselines && !source.Settings.ReferenceBaselinesEnabled) continue; var user = ResolveSourceUser(source, destinationUser); if (!source.Settings.IsUserManagementDisabled && (DBObjectBase.IsNullOrEmpty(user) || !user.IsActive)) continue; var title = source.Name?.Trim() ?? string.Empty; if (term.Length > 0 && !title.Contains(term, StringComparison.CurrentCultureIgnoreCase)) continue; result.Add(new(source.UniqueIDAsString, title)); }
            catch (Exception ex) { _logger.LogWarning(ex, "Could not inspect source project {ProjectUniqueId} for test-library import.", info.ProjectUniqueID); }
        }
        // Ties on title are broken by ID, so page boundaries stay stable between calls.
        return result.OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase).ThenBy(item => item.ProjectId, StringComparer.Ordinal).ToArray();
    }
    public TestLibraryProjectImportSourceHandle Resolve(SybeNix.Runtime.Code.BusinessLogic.Projects.Project destination, User destinationUser, string sourceProjectId)
    {
        // Bad input gives null instead of an exception.
        if (!destinationUser.IsActive || string.IsNullOrWhiteSpace(sourceProjectId) || string.Equals(sourceProjectId, destination.UniqueIDAsString, StringComparison.OrdinalIgnoreCase)) return null;
        var info = ServerProjectInfoCentral.GetProjectInfoByUniqueId(sourceProjectId.Trim(), CreateAppManager(), false); if (info == null) return null;
        // Declared outside the try so the catch can dispose a load that fails part way through.
        FullLoadedProjectInfo loaded = null;
        try
        {
            loaded = FullProjectLoader.GetFullLoadedProjectInfo(info, _httpContextAccessor);
            // Each rejecting path disposes the load itself, because no handle takes ownership of
            // it.
            var source = loaded.Project; if (source == null) { loaded.Dispose(); return null; }
            var user = ResolveSourceUser(source, destinationUser);
            if (!source.Settings.IsUserManagementDisabled && (DBObjectBase.IsNullOrEmpty(user) || !user.IsActive)) { loaded.Dispose(); return null; }
            // With user management off, User stays NullElement and no current user is set.
            if (!source.Settings.IsUserManagementDisabled) loaded.TrySetCurrentUser(user);
            // From here the handle owns the loaded project, and disposing the handle releases it.
            return new(loaded, source, user);
        }
        catch (Exception ex) { _logger.LogWarning(ex, "Could not load source project {ProjectUniqueId} for test-library import.", sourceProjectId.Trim()); try { loaded?.Dispose(); } catch (Exception disposeEx) { _logger.LogWarning(disposeEx, "Could not dispose failed source project load {ProjectUniqueId} for test-library import.", sourceProjectId.Trim()); } return null; }
    }
    /// <summary>
    /// Resolve only the frozen controlled-cases import source project, with no candidate fallback.
    /// </summary>
    public TestLibraryProjectImportSourceHandle ResolveControlled(SybeNix.Runtime.Code.BusinessLogic.Projects.Project destination, User destinationUser, Guid sourceProjectId)
    {
        // Formats the Guid with hyphens; matching below ignores case.
        var projectId = sourceProjectId.ToString("D");
        // Builds a location key from the base folder with trailing slashes trimmed plus the
        // connection string; two keys are enough to detect ambiguity.
        var candidates = ServerProjectInfoCentral.GetAllAvailableProjects(CreateAppManager()).Concat(ServerProjectInfoCentral.GetRegisteredProjects())
            .Where(info => string.Equals(info.ProjectUniqueID, projectId, StringComparison.OrdinalIgnoreCase))
            .Select(info => (info.BaseFolderPath ?? "").TrimEnd('\\', '/') + "\n" + info.ConnectionString)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Take(2).ToArray();
        // No match, or one ID found at two different locations, gives null; paths that differ only
        // by case or a trailing slash count as one location.
        return candidates.Length != 1 ? null : Resolve(destination, destinationUser, projectId);
    }
    /// <summary>
    /// Maps the destination user to a source-project user by SAM name first, then by e-mail. An
    /// empty match falls back to NullElement, which callers treat as no access.
    /// </summary>
    private static User ResolveSourceUser(SybeNix.Runtime.Code.BusinessLogic.Projects.Project source, User destinationUser)
    {
        if (source.Settings.IsUserManagementDisabled) return User.NullElement;
        // SAM names are treated as source-project local names; a destination
        // project's GUID is deliberately not used as an authority.
        if (!string.IsNullOrWhiteSpace(destinationUser.SamName)) { var byName = source.UserManager.GetUserBySamName(destinationUser.SamName); if (!DBObjectBase.IsNullOrEmpty(byName)) return byName; }
        // Reached when the SAM name is blank or matches nobody in the source project.
        if (string.IsNullOrWhiteSpace(destinationUser.EMail)) return User.NullElement;
        var byMail = source.UserManager.GetUserByEMail(destinationUser.EMail);
        return DBObjectBase.IsNullOrEmpty(byMail) ? User.NullElement : byMail;
    }
    /// <summary>
    /// Builds a fresh manager from the injected services on every call.
    /// </summary>
    private IAppManager CreateAppManager() => new ProjectAppManager(_httpContextAccessor, _settings, _repositories, _environment, _logger, _memoryCaching);
}

public sealed record TestLibraryProjectImportSourceProject(string ProjectId, string Title);
public sealed record TestLibraryProjectImportSourcePage(IReadOnlyList<TestLibraryProjectImportSourceProject> Projects, bool HasMore);
/// <summary>
/// Wraps a loaded source project together with the mapped user; Dispose releases the underlying
/// load.
/// </summary>
public sealed class TestLibraryProjectImportSourceHandle : IDisposable
{
    private readonly FullLoadedProjectInfo _loaded;
    public TestLibraryProjectImportSourceHandle(FullLoadedProjectInfo loaded, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user) { _loaded = loaded; Project = project; User = user; }
    public SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project { get; }
    public User User { get; }
    public void Dispose() => _loaded.Dispose();
}
