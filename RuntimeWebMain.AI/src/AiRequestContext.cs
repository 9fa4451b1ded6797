using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI;

/// <summary>
/// Anforderungskontext nach der Authentifizierung. Aufrufer dürfen keine Profil- oder
/// Berechtigungsentscheidung in diesen Kontext schreiben.
/// </summary>
public sealed class AiRequestContext
{
    public AiCallerKind CallerKind { get; init; }

    public string? UserReference { get; init; }

    public string? ProjectReference { get; init; }

    public bool IsServerAdministrator { get; init; }

    public bool AllowTestProvider { get; init; }

    public string? ServerResolvedScenarioId { get; init; }
}

/// <summary>
/// Fachliche Grenzen eines registrierten KI-Szenarios.
/// </summary>
public sealed class AiScenarioPolicy
{
    public string ScenarioId { get; init; } = string.Empty;

    public bool AllowProfileOverride { get; init; }

    /// <summary>
    /// Profile IDs allowed for this scenario.
    /// </summary>
    public IReadOnlyList<string> AllowedProfileIds { get; init; } = [];

    /// <summary>
    /// By default a scenario permits only the on-premises zone, so external zones must be listed
    /// explicitly.
    /// </summary>
    public IReadOnlyList<AiDataZone> AllowedDataZones { get; init; } = [AiDataZone.OnPremises];

    public AiSensitivity MaximumSensitivity { get; init; } = AiSensitivity.Internal;

    public bool AllowModelOverride { get; init; }

    public int? MaximumOutputTokens { get; init; }
}
