namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>Autorisierungstaxonomie fuer jede Action (ORD-27): Lesezugriff, Spezifikationsschreiben, Ausfuehren.</summary>
/// <param name="Actor">Gebundener Akteur.</param>
/// <param name="WritesEnabled">Schalter aus WebLLM-/Token-Konfiguration; true erlaubt Spezifikationsschreiben.</param>
/// <param name="AllowedCapabilities">Aus Token-Scopes abgeleitete durchsetzende Faehigkeits-IDs.</param>
/// <param name="IsAdministrator">True fuer Administrations-Credentials (Secret-Punkt ORD-5 bleibt im BusinessLogic-Service).</param>
/// <param name="AllowsSecretWrites">Nur bei administrativem Credential mit explizitem Secret-Scope.</param>
/// <param name="CanGrantNewObjectPermissions">True, wenn der Akteur neue Objektberechtigungen vergeben darf.</param>
public sealed record AiActionAuthorizationContext(
    AiActionActorBinding Actor,
    bool WritesEnabled,
    IReadOnlySet<string> AllowedCapabilities,
    bool IsAdministrator = false,
    bool AllowsSecretWrites = false,
    bool CanGrantNewObjectPermissions = false);
