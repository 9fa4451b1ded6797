using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.Authorization.CompanySignIn;

namespace SybeNix.WebMvcApplication.Code.Authorization.ScimOffboarding;

/// <summary>
/// Opens the configured project for SCIM operations when the company sign-in provider matches
/// the requested authority.
/// </summary>
internal sealed class ScimOffboardingDirectory : IScimOffboardingDirectory {
    private readonly CompanySignInStore providers;
    private readonly IHttpContextAccessor accessor;
    private readonly IAppSettings settings;
    private readonly IProjectAppRepositories repositories;
    private readonly IAppEnvironment environment;
    private readonly ILogger<ScimOffboardingDirectory> logger;
    private readonly IMemoryCaching cache;

    public ScimOffboardingDirectory(
        CompanySignInStore providers,
        IHttpContextAccessor accessor,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAppEnvironment environment,
        ILogger<ScimOffboardingDirectory> logger,
        IMemoryCaching cache) {
        this.providers = providers;
        this.accessor = accessor;
        this.settings = settings;
        this.repositories = repositories;
        this.environment = environment;
        this.logger = logger;
        this.cache = cache;
    }

    public IScimOffboardingProject Open(Guid projectId, string authority) {
        CompanySignInProvider? provider = providers.Read();
        // Authority is compared ordinally, so a trailing slash or a difference in case is enough
        // to refuse the project; a missing provider also refuses it.
        if (provider == null || !string.Equals(provider.Authority, authority, StringComparison.Ordinal)) return null!;

        ProjectAppManager storage = new(accessor, settings, repositories, environment, logger, cache);
        FullLoadedProjectInfo? loaded = FullProjectLoader.GetInfoByUnique(
            projectId.ToString("D"), storage,
            new GetInfoOfProjectParameters { ThrowOnException = false, CheckForIgnore = true });
        try {
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project? project = loaded.Project;
            // The loader is asked not to throw, so the project may be absent; the unique id is
            // checked again so that only the exact requested project is accepted.
            if (project == null || project.UniqueID != projectId
                || project.Settings.CompanySignInMode is not ("optional" or "required")) return null!;
            SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading.ProjectUpgradeStatus upgrade =
                SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading.ProjectUpgradeConverter.ReadStatus(project);
            // Projects that need an upgrade, or that come from a newer format, are refused rather
            // than changed through SCIM.
            if (upgrade.RequiresUpgrade || upgrade.IsNewer) return null!;
            LoadedDirectory directory = new(loaded, provider);
            // Ownership of the loaded project moves to the directory; clearing the local keeps the
            // finally block from disposing what the returned object still uses. On every early
            // return the local is still set, so the load is released.
            loaded = null;
            return directory;
        } finally {
            loaded?.Dispose();
        }
    }

    private sealed class LoadedDirectory : IScimOffboardingProject, IDisposable {
        private readonly FullLoadedProjectInfo loaded;
        private readonly CompanySignInProvider provider;

        public LoadedDirectory(FullLoadedProjectInfo loaded, CompanySignInProvider provider) {
            this.loaded = loaded;
            this.provider = provider;
        }

        public ProjectScimAccount Read(Guid userId) => ProjectScimOffboarding.Read(loaded.Project!, userId);

        public ProjectScimAccount Deactivate(Guid userId)
            => ProjectScimOffboarding.Deactivate(loaded.Project!, userId);

        /// <summary>
        /// Users not marked for provisioning get null rather than an account. When the provider
        /// matches by "email", the binding is flagged for email matching.
        /// </summary>
        public ProjectScimProvisionedAccount Provision(ScimOffboardingBinding binding)
            => binding.AllowProvisioning
                ? ProjectScimOffboarding.Provision(loaded.Project!, new ProjectScimProvisioningBinding(
                    binding.UserId, binding.ExternalId, binding.UserName, provider.Authority,
                    provider.ClientId, binding.CompanySubject, provider.MatchBy == "email"))
                : null!;

        public ProjectScimGroup ReadGroup(ProjectScimGroupBinding binding, IReadOnlyList<Guid> users)
            => ProjectScimOffboarding.ReadGroup(loaded.Project!, binding, users);

        public ProjectScimGroup ChangeGroup(string authority, ProjectScimGroupBinding binding,
            IReadOnlyList<Guid> users, ProjectScimGroupChange change, IReadOnlyList<Guid> members)
            => ProjectScimOffboarding.ChangeGroup(loaded.Project!, authority, binding, users, change, members);

        /// <summary>
        /// Disposing the directory releases the loaded project it took over from Open.
        /// </summary>
        public void Dispose() => loaded.Dispose();
    }
}

/// <summary>
/// Configures the SCIM profile deactivation endpoint.
/// </summary>
public sealed class ScimOffboardingOptions {
    /// <summary>
    /// The appsettings section name.
    /// </summary>
    public const string SectionName = "ScimOffboarding";

    /// <summary>
    /// This caps both the user list and the group list.
    /// </summary>
    internal const int MaximumUsers = 100;

    /// <summary>
    /// Enables the endpoint; it only takes effect once every configuration check has passed.
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// The project Guid accepted by the endpoint.
    /// </summary>
    public Guid ProjectId { get; set; }

    /// <summary>
    /// The company sign-in authority; an absolute https URI without user info, query or fragment.
    /// </summary>
    public string Authority { get; set; } = "";

    /// <summary>
    /// Hex SHA-256 of the bearer token accepted by the endpoint.
    /// </summary>
    public string TokenSha256 { get; set; } = "";

    /// <summary>
    /// Bounded allow-list of SCIM users (at most 100), each with a unique GUID, external
    /// identifier and user name.
    /// </summary>
    public ScimOffboardingBinding[] Users { get; set; } = [];

    /// <summary>
    /// Runtime role groups exposed to SCIM; each group stands for a single role.
    /// </summary>
    public ScimGroupBinding[] Groups { get; set; } = [];

    /// <summary>
    /// Every check must pass or the endpoint stays off. User ids, external ids (ordinal) and user
    /// names (ignoring case) must each be unique among at most 100 users. Provisionable users also
    /// need a user name of no more than 250 characters and a distinct company subject.
    /// </summary>
    internal bool IsConfigured
        => Enabled && ProjectId != Guid.Empty
            && Uri.TryCreate(Authority, UriKind.Absolute, out Uri? authority)
            && authority.Scheme == Uri.UriSchemeHttps
            && authority.UserInfo.Length == 0
            && authority.Query.Length == 0
            && authority.Fragment.Length == 0
            && TokenSha256 is { Length: 64 }
            && TokenSha256.All(char.IsAsciiHexDigit)
            && Users is { Length: > 0 } and { Length: <= MaximumUsers }
            && Users.All(binding => binding is not null && binding.UserId != Guid.Empty
                && IsIdentifier(binding.ExternalId) && IsIdentifier(binding.UserName))
            && Users.Select(binding => binding.UserId).Distinct().Count() == Users.Length
            && Users.Select(binding => binding.ExternalId).Distinct(StringComparer.Ordinal).Count() == Users.Length
            && Users.Select(binding => binding.UserName).Distinct(StringComparer.OrdinalIgnoreCase).Count() == Users.Length
            && Users.Where(binding => binding.AllowProvisioning)
                .All(binding => binding.UserName.Length <= 250 && IsIdentifier(binding.CompanySubject))
            && Users.Where(binding => binding.AllowProvisioning).Select(binding => binding.CompanySubject).Distinct(StringComparer.Ordinal)
                .Count() == Users.Count(binding => binding.AllowProvisioning);

    /// <summary>
    /// Groups follow the same bounds and uniqueness rules as users. Each must map to a defined role
    /// other than AccessDenied or Deleted, so a group can never be used to revoke or delete access.
    /// </summary>
    internal bool GroupsConfigured
        => Groups is { Length: > 0 } and { Length: <= MaximumUsers }
            && Groups.All(binding => binding is not null && binding.GroupId != Guid.Empty
                && IsIdentifier(binding.ExternalId) && IsIdentifier(binding.DisplayName)
                && Enum.IsDefined(binding.ExpectedRole)
                && binding.ExpectedRole is not UserRole.AccessDenied and not UserRole.Deleted)
            && Groups.Select(binding => binding.GroupId).Distinct().Count() == Groups.Length
            && Groups.Select(binding => binding.ExternalId).Distinct(StringComparer.Ordinal).Count() == Groups.Length
            && Groups.Select(binding => binding.DisplayName).Distinct(StringComparer.OrdinalIgnoreCase).Count() == Groups.Length;

    internal bool Authorizes(HttpRequest request) {
        // Exactly one Authorization header is accepted. Its length is capped at the scheme plus a
        // space (7) plus the longest token (128), which is 135, so oversized input is rejected
        // before parsing.
        if (request.Headers.Authorization.Count != 1
            || request.Headers.Authorization[0] is not { Length: <= 7 + 128 } header
            || !System.Net.Http.Headers.AuthenticationHeaderValue.TryParse(
                header, out System.Net.Http.Headers.AuthenticationHeaderValue? scheme)
            || !scheme.Scheme.Equals("Bearer", StringComparison.OrdinalIgnoreCase)
            || scheme.Parameter is not { Length: >= 43 and <= 128 } token
            || token.Any(character => !char.IsAsciiLetterOrDigit(character) && character != '-'
                && character != '_')) return false;
        // Only the SHA-256 of the presented token is compared against the configured hash, in
        // fixed time, so comparison time does not depend on where the bytes differ. TokenSha256
        // must be 64 hex characters for FromHexString to give 32 bytes; IsConfigured enforces
        // this.
        return CryptographicOperations.FixedTimeEquals(Convert.FromHexString(TokenSha256),
            SHA256.HashData(Encoding.ASCII.GetBytes(token)));
    }

    /// <summary>
    /// Identifiers must be 1 to 256 characters, with no surrounding whitespace and no control
    /// characters. A null or empty string fails.
    /// </summary>
    internal static bool IsIdentifier(string? value)
        => value is { Length: > 0 and <= 256 } && value == value.Trim() && !value.Any(char.IsControl);
}

/// <summary>
/// A SCIM group bound to a single runtime role.
/// </summary>
public sealed class ScimGroupBinding {
    /// <summary>The SCIM group id.</summary>
    public Guid GroupId { get; set; }

    /// <summary>The unique external identifier of the group.</summary>
    public string ExternalId { get; set; } = "";

    /// <summary>The unique display name of the group.</summary>
    public string DisplayName { get; set; } = "";

    /// <summary>The single runtime role this SCIM group represents.</summary>
    public UserRole ExpectedRole { get; set; }

    internal ProjectScimGroupBinding Mapping => new(GroupId, ExternalId, ExpectedRole);
}

/// <summary>
/// One SCIM user the endpoint may manage.
/// </summary>
public sealed class ScimOffboardingBinding {
    /// <summary>The SCIM user id.</summary>
    public Guid UserId { get; set; }

    /// <summary>
    /// The unique external identifier of this user.
    /// </summary>
    public string ExternalId { get; set; } = "";

    /// <summary>
    /// The unique user name of this user.
    /// </summary>
    public string UserName { get; set; } = "";

    /// <summary>The company sign-in subject used when provisioning.</summary>
    public string CompanySubject { get; set; } = "";
    /// <summary>
    /// Whether this user may be provisioned.
    /// </summary>
    public bool AllowProvisioning { get; set; }
}
