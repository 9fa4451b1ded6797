using System;
using System.Text.Json.Serialization;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Governance;

namespace SybeNix.WebMvcApplication.Code.AI.Execution
{
  /// <summary>
  /// Friert ein veröffentlichtes KI-Profil samt Konfigurationsversion für einen Ausführungsversuch ein.
  /// </summary>
  public sealed class AiExecutionConfigurationSnapshot
  {
    /// <summary>
    /// Stellt das zum Startzeitpunkt veröffentlichte Profil dar.
    /// </summary>
    public required AiProviderProfile Profile { get; init; }

    /// <summary>
    /// Identifiziert die eingefrorene Konfigurationsversion robust.
    /// </summary>
    public required System.Guid ConfigurationVersion { get; init; }

    /// <summary>
    /// Stellt gegebenenfalls während des Starts gültiges Governance-Regelwerk mit der Ausführung ein.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<AiGovernancePolicy> GovernancePolicies { get; init; } = Array.Empty<AiGovernancePolicy>();

    /// <inheritdoc/>
    public string Serialize()
    {
      // The snapshot is stored as JSON on the claim and read back by the limiter, so property
      // names must stay stable across both directions.
      return AiContractJson.Serialize<AiExecutionConfigurationSnapshot>(this);
    }
    /// <inheritdoc/>
    public static AiExecutionConfigurationSnapshot Deserialize(string? json)
    {
      // A snapshot written without policies falls back to the empty list, meaning no governance
      // gate is taken.
      return AiContractJson.Deserialize<AiExecutionConfigurationSnapshot>(json);
    }
    }
}
