using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using RuntimeWebMain.AI;
using SybeNix.Runtime.Code.BusinessLogic.Administration;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseModels;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Code.Administration;

/// <summary>
/// Calculates the server-administration authorization inputs without
/// writing to the response stream or changing a project/session context.
/// </summary>
public sealed class ServerAdministrationStatusService
{
    private readonly IAuthorizationService authorizationService;
    private readonly ProjectServerAdministrationAccessResolver projectAccessResolver;
    private readonly IAiProfileStore aiProfileStore;
    private readonly DemoAiBudgetOptions demoOptions;

    /// <summary>
    /// Initializes a new authorization-aware status service.
    /// </summary>
    /// <param name="authorizationService">
    /// ASP.NET Core authorization service used for the admin policy.
    /// </param>
    /// <param name="projectAccessResolver">
    /// Resolver for the current project/session access configuration.
    /// </param>
    /// <param name="aiProfileStore">
    /// Store used to inspect enabled server-owned AI provider profiles.
    /// </param>
    /// <param name="demoOptions">
    /// Demo-server policy that limits the menu to existing login access only.
    /// </param>
    public ServerAdministrationStatusService(
        IAuthorizationService authorizationService,
        ProjectServerAdministrationAccessResolver projectAccessResolver,
        IAiProfileStore aiProfileStore,
        DemoAiBudgetOptions demoOptions)
    {
        this.authorizationService = authorizationService;
        this.projectAccessResolver = projectAccessResolver;
        this.aiProfileStore = aiProfileStore;
        this.demoOptions = demoOptions;
    }

    /// <summary>
    /// Gets the server-administration decision for the current request without
    /// exposing or changing any administration setting.
    /// </summary>
    /// <param name="context">
    /// Current request used for both cookie scheme results.
    /// </param>
    /// <param name="cancellationToken">
    /// Cancellation token for the AI provider profile query when the admin password is assigned and the admin policy succeeds.
    /// </param>
    public async Task<ServerAdministrationStatus> GetAsync(
        HttpContext context,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(context);

        // Both admin and project cookies are read explicitly, so a visitor signed in only by a
        // non-default scheme is still seen by the admin policy and the project resolver below.
        var user = await AuthenticateKnownUsersAsync(context);
        var databasePasswordAssigned = new AdminSettingsManager().GetSettings().HasAdminPasswordAssigned();
        var canShow = (await authorizationService.AuthorizeAsync(user, "admin")).Succeeded;
        var projectAccess = projectAccessResolver.Resolve(user);
        var directLoopbackRequest = ServerAdministrationBootstrapPolicy.IsDirectLoopbackRequest(context.Request);
        // The AI profile store is only queried once a password exists and the admin policy
        // succeeds; otherwise this is true, so a missing provider never affects the result for
        // visitors who cannot administer anyway.
        var aiProviderProfilesConfigured = !(databasePasswordAssigned && canShow)
            || (await aiProfileStore.ListAsync(cancellationToken))
            .Any(profile => profile.IsEnabled);

        var status = ServerAdministrationStatus.Create(
            databasePasswordAssigned,
            canShow,
            directLoopbackRequest,
            projectAccess,
            aiProviderProfilesConfigured);

        // In demo mode the computed decision is overridden: the menu shows exactly when a password
        // is assigned, and initialization is never offered, whatever the admin policy or loopback
        // check said.
        return demoOptions.Enabled
            ? status with
            {
                CanShow = databasePasswordAssigned,
                CanInitialize = false
            }
            : status;
    }

    /// <summary>
    /// Merges identities from both cookie schemes into one principal, so a visitor signed in to
    /// both carries both sets of claims.
    /// </summary>
    private static async Task<ClaimsPrincipal> AuthenticateKnownUsersAsync(HttpContext context)
    {
        var principal = new ClaimsPrincipal();

        // A scheme that fails or has no cookie yields a null principal and is skipped, not treated
        // as an error.
        foreach (var scheme in new[] { "AdminScheme", "ProjectScheme" })
        {
            var result = await context.AuthenticateAsync(scheme);
            if (result.Principal is not null)
            {
                principal.AddIdentities(result.Principal.Identities);
            }
        }

        // When neither scheme produced an authenticated identity, the request's default user is
        // returned instead of an empty principal.
        return principal.Identities.Any(identity => identity.IsAuthenticated)
            ? principal
            : context.User;
    }
}
