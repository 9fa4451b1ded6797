/*
 * Resolves which provider profile a scenario request may use. It reads the enabled assignments in
 * the admin database that match either the request's project or the whole installation. It ranks
 * them so the project match comes first, then the newest change. It picks the requested or
 * top-ranked profile, loads its stored configuration and builds the policy the Gateway enforces.
 * Any unresolved case returns null rather than throwing.
 */
using System.Data;
using System.Net.Http.Json;
using System.Text.Json;
using Dapper;
using Microsoft.Extensions.Logging;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using RuntimeWebMain.AI;
using SybeNix.WebMvcApplication.Code.AI.Governance;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Execution;

/// <summary>
/// Effective scenario resolution returned to the Gateway.
/// </summary>
public sealed class AiScenarioResolution
{
    /// <summary>The scenario policy enforced for the request.</summary>
    public required AiScenarioPolicy Policy { get; init; }
    /// <summary>The exactly assigned provider profile.</summary>
    public required AiProviderProfile Profile { get; init; }
    /// <summary>Version of the verified profile configuration.</summary>
    public required Guid ConfigurationVersion { get; init; }
}

/// <summary>
/// Row shape of one AI scenario-to-profile assignment in the administration database.
/// </summary>
internal sealed class AiProfileAssignmentRow
{
    public Guid AssignmentId { get; set; }
    public string ScenarioId { get; set; } = string.Empty;
    public string ProfileId { get; set; } = string.Empty;
    /// <summary>
    /// Stored as the integer value of AiAssignmentScopeKind; the query compares it against the cast
    /// enum values.
    /// </summary>
    public int ScopeKind { get; set; }
    public string? ProjectReference { get; set; }
    public bool IsEnabled { get; set; }
    /// <summary>
    /// Cast directly to AiSensitivity when the policy is built.
    /// </summary>
    public int MaximumSensitivity { get; set; }
    public DateTime ModifiedUtc { get; set; }
}

/// <summary>
/// Loads the scenario assignment from the administration database in the consuming application.
/// </summary>
public sealed class SqlCeAiScenarioResolver : IAiScenarioResolver
{
    private readonly IAiAdminDatabaseConnectionFactory connectionFactory;
    private readonly IAiProfileAdministrationStore profileStore;
    /// <summary>
    /// Optional; every log call is null-conditional, so the resolver works without a logger.
    /// </summary>
    private readonly Microsoft.Extensions.Logging.ILogger<SqlCeAiScenarioResolver>? logger;

    /// <summary>Initialises a new instance.</summary>
    public SqlCeAiScenarioResolver(IAiAdminDatabaseConnectionFactory connectionFactory,
        IAiProfileAdministrationStore profileStore, Microsoft.Extensions.Logging.ILogger<SqlCeAiScenarioResolver>? logger = null)
    {
        this.connectionFactory = connectionFactory;
        this.profileStore = profileStore;
        this.logger = logger;
    }

    /// <inheritdoc/>
    public async Task<AiScenarioResolution?> ResolveAsync(string scenarioId, string? requestedProfileId,
        AiRequestContext context, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ArgumentNullException.ThrowIfNull(context);
        // Blank ids and ids over 200 characters are treated as unresolvable, not as errors.
        if (string.IsNullOrWhiteSpace(scenarioId) || scenarioId.Length > 200)
        {
            return null;
        }

        using Microsoft.Data.Sqlite.SqliteConnection db = connectionFactory.CreateConnection();
        // Project rows must carry the caller's reference; installation rows must have none. The
        // first ordering key puts the exact project match ahead of installation rows. Example: a
        // project row changed on day 1 ranks above an installation row changed on day 5. If the
        // context has no project reference, installation rows compare equal to it, so only
        // ModifiedUtc decides.
        IEnumerable<AiProfileAssignmentRow> assignments = db.Query<AiProfileAssignmentRow>(
            @"SELECT * FROM [AiProfileAssignments]
WHERE [ScenarioId] = @ScenarioId AND [IsEnabled] = 1
AND
(
	([ScopeKind] = @ProjectScope AND [ProjectReference] = @ProjectReference) OR
	([ScopeKind] = @InstallationScope AND [ProjectReference] IS NULL)
)",
            new
            {
                ScenarioId = scenarioId,
                context.ProjectReference,
                ProjectScope = (int)AiAssignmentScopeKind.Project,
                InstallationScope = (int)AiAssignmentScopeKind.Installation
            }).OrderByDescending(row => string.Equals(row.ProjectReference, context.ProjectReference, StringComparison.Ordinal))
            .ThenByDescending(row => row.ModifiedUtc);
        // Materialised once, because the rows are read again for selection and for the allowed
        // list.
        AiProfileAssignmentRow[] assignmentRows = assignments.ToArray();
        if (assignmentRows.Length == 0)
        {
            logger?.LogInformation("No active AI profile assignment was found for scenario {ScenarioId} in admin database {DataSource}.",
                scenarioId, db.DataSource);
            return null;
        }

        // Without a requested id, the top-ranked row wins. With one, it must match an assigned
        // profile ignoring case, otherwise the result is null.
        AiProfileAssignmentRow? selected = string.IsNullOrWhiteSpace(requestedProfileId)
            ? assignmentRows[0]
            : assignmentRows.FirstOrDefault(row => string.Equals(row.ProfileId, requestedProfileId, StringComparison.OrdinalIgnoreCase));
        if (selected is null)
        {
            return null;
        }

        AiStoredProviderProfile? stored = await profileStore.GetStoredAsync(selected.ProfileId, cancellationToken);
        if (stored is null)
        {
            logger?.LogWarning("AI profile {ProfileId} assigned to scenario {ScenarioId} was not found in admin database {DataSource}.",
                selected.ProfileId, scenarioId, db.DataSource);
            return null;
        }

        // The allowed list covers all matching assignments, not just the selected one. Example:
        // project row A and installation row B give [A, B], and profile override is allowed. With
        // one row, override is off. The data zone and the sensitivity come only from the selected
        // profile and row.
        string[] allowedProfileIds = assignmentRows.Select(row => row.ProfileId).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        return new AiScenarioResolution
        {
            Profile = stored.Profile,
            ConfigurationVersion = stored.ConfigurationVersion,
            Policy = new AiScenarioPolicy
            {
                ScenarioId = scenarioId,
                AllowedProfileIds = allowedProfileIds,
                AllowedDataZones = [stored.Profile.DataZone],
                MaximumSensitivity = (AiSensitivity)selected.MaximumSensitivity,
                AllowProfileOverride = allowedProfileIds.Length > 1,
                AllowModelOverride = false
            }
        };
    }
}
