/*
 * Checks whether a provider profile answers a test request and returns an outcome object, so
 * expected failures come back as data. ProbeAsync first applies the settings switches, then takes
 * the first adapter whose Kind matches the profile, resolves a secret if one is referenced, and
 * calls the adapter's probe.
 */
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public sealed class AiProfileProbeOutcome
{
    public bool IsSuccess { get; init; }
    public string Message { get; init; } = string.Empty;
    public AiProviderCapabilitiesModel? Capabilities { get; init; }
}

/// <summary>
/// Sends a profile's bounded test request through the adapter of its provider kind, with the
/// profile's secret resolved; every failure becomes an unsuccessful outcome with its message.
/// </summary>
public sealed class AiProfileProbeService(IEnumerable<IAiProviderAdapter> adapters, IAiSecretStore secretStore)
{
    public async Task<AiProfileProbeOutcome> ProbeAsync(AiProviderProfile profile, IAiSettings settings, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(profile);
        if (!settings.Enabled)
            return new AiProfileProbeOutcome { Message = "Die KI-Funktionen sind ausgeschaltet." };
        // Both external data zones are refused while egress is off; any other zone passes this
        // check.
        if (profile.DataZone is AiDataZone.PrivateCloud or AiDataZone.BodConfidentialityAccepted && !settings.ExternalEgressEnabled)
            return new AiProfileProbeOutcome { Message = "Externe KI-Aufrufe sind ausgeschaltet." };
        IAiProviderAdapter? adapter = adapters.FirstOrDefault(item => item.Kind == profile.ProviderKind);
        if (adapter is null)
            return new AiProfileProbeOutcome { Message = "Es ist kein KI-Provider verfügbar." };

        try
        {
            // With no reference, or a None source kind, the adapter gets a null secret and the
            // store is never asked.
            string? secret = profile.SecretReference is null || profile.SecretReference.SourceKind == AiSecretSourceKind.None
                ? null
                : await secretStore.ResolveAsync(profile.SecretReference, cancellationToken);
            // A fresh GUID is the configuration version, so no two probes share one.
            AiProviderProbeResult result = await adapter.ProbeAsync(new AiResolvedProfile
            {
                Profile = profile,
                Secret = secret,
                ConfigurationVersion = Guid.NewGuid().ToString("N")
            }, cancellationToken);
            // Capabilities are kept only on success, even if a failed result carries some.
            return new AiProfileProbeOutcome { IsSuccess = result.IsSuccess, Message = result.Message, Capabilities = result.IsSuccess ? result.Capabilities : null };
        }
        catch (Exception exception) when (exception is AiProviderException or HttpRequestException or InvalidOperationException or KeyNotFoundException or TaskCanceledException && !cancellationToken.IsCancellationRequested)
        {
            // Cancellation through the caller's own token is excluded by the filter and
            // propagates; any other TaskCanceledException, such as an HttpClient timeout, becomes
            // an outcome.
            return new AiProfileProbeOutcome { Message = exception.Message };
        }
    }
}
