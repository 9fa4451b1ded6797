using System.Threading;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Code.AI.Health;

/// <summary>
/// Liefert minimale Liveness- und Readiness-Informationen für den KI-Grundbau.
/// </summary>
[ApiController]
[AllowAnonymous]
[Route("api/v1/ai/health")]
public sealed class AiFoundationHealthController : ControllerBase
{
    private readonly AiFoundationHealthService _healthService;

    /// <summary>
    /// Initialisiert den Health-Controller.
    /// </summary>
    /// <param name="healthService">Readiness-Auswertung des laufenden Prozesses.</param>
    public AiFoundationHealthController(AiFoundationHealthService healthService)
    {
        _healthService = healthService;
    }

    /// <summary>
    /// Prüft nur, ob der Prozess antwortet, ohne Datenbank- oder Providerzugriff auszuführen.
    /// </summary>
    /// <returns>Nicht-sensible Liveness-Informationen.</returns>
    [HttpGet("live")]
    [Produces("application/json")]
    public IActionResult Liveness()
    {
        // Liveness never touches the profile store, so it answers even when storage or providers
        // are unavailable.
        return Ok(_healthService.GetLiveness());
    }

    /// <summary>
    /// Kombiniert Grundkonfiguration, Datenbankbereitschaft und aktive Providerprofile.
    /// </summary>
    /// <param name="cancellationToken">Abbruchsignal des Aufrufers.</param>
    /// <returns>200 bei Betriebsbereitschaft, sonst 503 mit nicht-sensiblem Status.</returns>
    [HttpGet("ready")]
    [Produces("application/json")]
    public async Task<IActionResult> Readiness(CancellationToken cancellationToken)
    {
        AiFoundationHealthStatus status = await _healthService.GetReadinessAsync(cancellationToken);
        // Only Healthy maps to 200; Degraded (enabled but no active profile) returns 503 so load
        // balancers stop routing AI traffic here.
        return status.Status == AiHealthStatus.Healthy ? Ok(status) : StatusCode(503, status);
    }
}

/// <summary>
/// Fasst die nicht-sensiblen Voraussetzungen des KI-Grundbaus zusammen.
/// </summary>
public sealed class AiFoundationHealthService
{
    private readonly IAiSettings _settings;
    private readonly IAiProfileStore _profileStore;

    /// <summary>
    /// Initialisiert die Readiness-Auswertung.
    /// </summary>
    /// <param name="settings">Geprüfte KI-Grundkonfiguration.</param>
    /// <param name="profileStore">Providerprofil-Store.</param>
    public AiFoundationHealthService(IAiSettings settings, IAiProfileStore profileStore)
    {
        _settings = settings;
        _profileStore = profileStore;
    }

    /// <summary>
    /// Meldet ausschließlich, ob der Prozess antwortet.
    /// </summary>
    public AiFoundationHealthStatus GetLiveness() => new()
    {
        Status = AiHealthStatus.Healthy,
        Mode = "Running"
    };

    /// <summary>
    /// Meldet, ob die KI aktiviert ist und aktive Providerprofile vorhanden sind.
    /// </summary>
    /// <param name="cancellationToken">Abbruchsignal des Aufrufers.</param>
    /// <returns>Betriebsbereitschaft ohne Secrets oder Providertexte.</returns>
    public async Task<AiFoundationHealthStatus> GetReadinessAsync(CancellationToken cancellationToken)
    {
        // A disabled AI module counts as healthy, so readiness never fails just because the
        // feature is switched off; no profile lookup is done and ActiveProfileCount stays null.
        if (!_settings.Enabled)
        {
            return new AiFoundationHealthStatus
            {
                Status = AiHealthStatus.Healthy,
                Mode = "Disabled"
            };
        }

        IReadOnlyList<AiProviderProfile> profiles = await _profileStore.ListAsync(cancellationToken);
        // Disabled profiles are ignored; with zero active profiles the status becomes Degraded,
        // which the controller reports as 503.
        int activeProfiles = profiles.Count(profile => profile.IsEnabled);
        return new AiFoundationHealthStatus
        {
            Status = activeProfiles > 0 ? AiHealthStatus.Healthy : AiHealthStatus.Degraded,
            Mode = _settings.ExternalEgressEnabled ? "EnabledExternalEgress" : "EnabledRestrictedEgress",
            ActiveProfileCount = activeProfiles
        };
    }
}

/// <summary>
/// Nicht-sensibler Gesamtstatus des KI-Grundbaus.
/// </summary>
public sealed class AiFoundationHealthStatus
{
    /// <summary>
    /// Aggregierter Zustand.
    /// </summary>
    public AiHealthStatus Status { get; init; }

    /// <summary>
    /// Aktiver Laufzeitmodus ohne Secrets oder Zielwerten.
    /// </summary>
    public string Mode { get; init; } = string.Empty;

    /// <summary>
    /// Anzahl aktiver Profile; null, falls keine Readiness-Auswertung der Profile erfolgt ist.
    /// </summary>
    public int? ActiveProfileCount { get; init; }
}
