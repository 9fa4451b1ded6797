/*
 * Describes a named connection to an AI provider and checks it before use.
 * AiProviderProfileValidator.Validate runs seven checks in a fixed order against one shared error
 * list. Every rule is tested and all failures are reported together instead of stopping at the
 * first; the order only decides the order of the messages. The checks cover identity and test-only
 * marking, the base URL, the data zone each provider kind may claim, the governance texts, model
 * IDs, OpenRouter routing options and the secret reference. AiResolvedProfile pairs a profile with
 * a resolved secret and a configuration version.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI;

/// <summary>
/// Benannte, versionierbare KI-Verbindung ohne Serverinterna der Runtime.
/// </summary>
public sealed class AiProviderProfile
{
    /// <summary>
    /// Must pass IsIdentifier: non-blank, at most 200 characters, and only letters, digits and - .
    /// / : _ are allowed, so the empty default fails validation.
    /// </summary>
    public string ProfileId { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    /// <summary>
    /// Unspecified, the default, is rejected; the kind decides which endpoint, data-zone and
    /// OpenRouter rules apply.
    /// </summary>
    public AiProviderKind ProviderKind { get; init; }

    public AiDataZone DataZone { get; init; }

    public bool IsEnabled { get; init; }

    /// <summary>
    /// Must be true for the Deterministic kind and false for every other kind.
    /// </summary>
    public bool IsTestOnly { get; init; }

    /// <summary>
    /// Optional except for OpenAiCompatible and AzureOpenAi; when set, it must be an absolute http
    /// or https URL with no user info, query or fragment.
    /// </summary>
    public string? BaseUrl { get; init; }

    public string ModelId { get; init; } = null!;

    public AiOpenAiApiMode OpenAiApiMode { get; init; } = AiOpenAiApiMode.ChatCompletions;

    public AiOpenRouterProfileOptions OpenRouterOptions { get; init; } = new();

    public AiProfileDataGovernance DataGovernance { get; init; } = new();

    /// <summary>
    /// Up to 20 distinct, case-sensitive, non-blank IDs of at most 300 characters each, none of
    /// them equal to ModelId.
    /// </summary>
    public IReadOnlyList<string> FallbackModelIds { get; init; } = [];

    public AiProviderCapabilitiesModel ConfiguredCapabilities { get; init; } = new();

    /// <summary>
    /// When this is null, all secret checks are skipped.
    /// </summary>
    public AiSecretReference? SecretReference { get; init; }
}

public sealed class AiResolvedProfile
{
    public required AiProviderProfile Profile { get; init; }

    /// <summary>
    /// Nullable, so a resolved profile may carry no secret at all.
    /// </summary>
    public string? Secret { get; init; }

    public required string ConfigurationVersion { get; init; }
}

public sealed class AiSecretReference
{
    public AiSecretSourceKind SourceKind { get; init; }

    public string Reference { get; init; } = string.Empty;
}

public sealed class AiProviderProfileValidator
{
    /// <summary>
    /// Returns a result whose Errors list holds German messages; an empty list means the profile is
    /// valid. Only a null profile throws.
    /// </summary>
    public AiProfileValidationResult Validate(AiProviderProfile profile)
    {
        ArgumentNullException.ThrowIfNull(profile);

        var errors = new List<string>();
        ValidateIdentity(profile, errors);
        ValidateEndpoint(profile, errors);
        ValidateDataZone(profile, errors);
        ValidateDataGovernance(profile, errors);
        ValidateModels(profile, errors);
        ValidateOpenRouter(profile, errors);
        ValidateSecretReference(profile, errors);

        return new AiProfileValidationResult { Errors = errors };
    }

    private static void ValidateIdentity(AiProviderProfile profile, ICollection<string> errors)
    {
        if (!IsIdentifier(profile.ProfileId))
        {
            errors.Add("Die Profil-ID ist ungültig.");
        }

        // The length is counted on the raw string, so leading and trailing spaces count toward the
        // 300-character limit.
        if (string.IsNullOrWhiteSpace(profile.DisplayName) || profile.DisplayName.Length > 300)
        {
            errors.Add("Der Profilname ist leer oder zu lang.");
        }

        if (profile.ProviderKind == AiProviderKind.Unspecified || profile.DataZone == AiDataZone.Unspecified)
        {
            errors.Add("Providerart und Datenzone müssen explizit festgelegt sein.");
        }

        // Enum.IsDefined rejects numeric values cast into the enum that match no named member.
        if (!Enum.IsDefined(profile.OpenAiApiMode))
        {
            errors.Add("Der OpenAI-API-Modus ist ungültig.");
        }

        // Together with the next check, this makes IsTestOnly and the Deterministic kind go hand
        // in hand: either both hold or neither does.
        if (profile.ProviderKind == AiProviderKind.Deterministic && !profile.IsTestOnly)
        {
            errors.Add("Der deterministische Provider muss als reines Testprofil markiert sein.");
        }

        if (profile.IsTestOnly && profile.ProviderKind != AiProviderKind.Deterministic)
        {
            errors.Add("Nur der deterministische Provider darf als Testprofil markiert sein.");
        }
    }

    private static void ValidateEndpoint(AiProviderProfile profile, ICollection<string> errors)
    {
        var needsEndpoint = profile.ProviderKind is AiProviderKind.OpenAiCompatible or AiProviderKind.AzureOpenAi;
        // A blank URL is an error only for the two kinds that have no fixed host. For every other
        // kind the method returns early here, so none of the host checks below run.
        if (string.IsNullOrWhiteSpace(profile.BaseUrl))
        {
            if (needsEndpoint)
            {
                errors.Add("Für diesen Provider ist eine Basis-URL erforderlich.");
            }

            return;
        }

        // The length check runs before parsing because || short-circuits. Any failure returns at
        // once, so the host checks below only ever see a parsed absolute URI. For example, a URL
        // with user and password before the host fails on UserInfo.
        if (profile.BaseUrl.Length > 1000 ||
            !Uri.TryCreate(profile.BaseUrl, UriKind.Absolute, out var uri) ||
            uri.Scheme is not ("http" or "https") ||
            !string.IsNullOrEmpty(uri.UserInfo) ||
            !string.IsNullOrEmpty(uri.Query) ||
            !string.IsNullOrEmpty(uri.Fragment))
        {
            errors.Add("Die Basis-URL muss eine absolute HTTP(S)-URL ohne Zugangsdaten, Query oder Fragment sein.");
            return;
        }

        // Plain http is accepted only in the OnPremises zone; every other zone, Unspecified
        // included, needs https.
        if (profile.DataZone != AiDataZone.OnPremises && uri.Scheme != Uri.UriSchemeHttps)
        {
            errors.Add("Externe Providerprofile müssen HTTPS verwenden.");
        }

        // && binds tighter than ||, so this reads: the host is neither of the two OpenRouter
        // hosts, or the port is not the scheme default, or the path is not /api/v1 after trimming
        // trailing slashes. A path of /api/v1/ passes; an explicit port 8443 fails.
        if (profile.ProviderKind == AiProviderKind.OpenRouter &&
            (!string.Equals(uri.Host, "openrouter.ai", StringComparison.OrdinalIgnoreCase) &&
             !string.Equals(uri.Host, "eu.openrouter.ai", StringComparison.OrdinalIgnoreCase) ||
             !uri.IsDefaultPort || !string.Equals(uri.AbsolutePath.TrimEnd('/'), "/api/v1", StringComparison.Ordinal)))
        {
            errors.Add("OpenRouter-Profile dürfen nur die offiziellen OpenRouter-Endpunkte verwenden.");
        }

        // This applies on top of the check above: in the EuropeanUnionControlled zone, only the EU
        // host is left.
        if (profile.ProviderKind == AiProviderKind.OpenRouter && profile.DataZone == AiDataZone.EuropeanUnionControlled && !string.Equals(uri.Host, "eu.openrouter.ai", StringComparison.OrdinalIgnoreCase))
        {
            errors.Add("OpenRouter-Profile in der EU-Datenzone müssen den EU-Endpunkt verwenden.");
        }

        // The single-host providers follow the same pattern: an exact host, the default port, and
        // a fixed version path compared case-sensitively after trailing slashes are trimmed.
        if (profile.ProviderKind == AiProviderKind.OpenAi &&
            (!string.Equals(uri.Host, "api.openai.com", StringComparison.OrdinalIgnoreCase) ||
             !uri.IsDefaultPort || !string.Equals(uri.AbsolutePath.TrimEnd('/'), "/v1", StringComparison.Ordinal)))
        {
            errors.Add("OpenAI-Profile dürfen nur den offiziellen API-Endpunkt verwenden.");
        }

        if (profile.ProviderKind == AiProviderKind.Anthropic &&
            (!string.Equals(uri.Host, "api.anthropic.com", StringComparison.OrdinalIgnoreCase) ||
             !uri.IsDefaultPort || !string.Equals(uri.AbsolutePath.TrimEnd('/'), "/v1", StringComparison.Ordinal)))
        {
            errors.Add("Anthropic-Profile dürfen nur den offiziellen API-Endpunkt verwenden.");
        }

        if (profile.ProviderKind == AiProviderKind.GoogleGemini &&
            (!string.Equals(uri.Host, "generativelanguage.googleapis.com", StringComparison.OrdinalIgnoreCase) ||
             !uri.IsDefaultPort || !string.Equals(uri.AbsolutePath.TrimEnd('/'), "/v1beta", StringComparison.Ordinal)))
        {
            errors.Add("Google-Gemini-Profile dürfen nur den offiziellen API-Endpunkt verwenden.");
        }

        // Here the && groups as "path non-empty and not /openai/v1". A bare host, whose path /
        // trims to empty, passes, as does /openai/v1 in any letter case; /openai/deployments
        // fails.
        if (profile.ProviderKind == AiProviderKind.AzureOpenAi &&
            (!IsAzureOpenAiHost(uri.Host) || !uri.IsDefaultPort ||
             uri.AbsolutePath.TrimEnd('/').Length > 0 &&
             !string.Equals(uri.AbsolutePath.TrimEnd('/'), "/openai/v1", StringComparison.OrdinalIgnoreCase)))
        {
            errors.Add("Der Azure-OpenAI-Endpunkt ist ungültig.");
        }
    }

    /// <summary>
    /// Azure-OpenAI- und Foundry-Endpunkte liefern unterschiedliche öffentliche Hostnamen
    /// je nach Ressourcentyp.
    /// </summary>
    private static bool IsAzureOpenAiHost(string host) =>
        host.EndsWith(".openai.azure.com", StringComparison.OrdinalIgnoreCase) ||
        host.EndsWith(".services.ai.azure.com", StringComparison.OrdinalIgnoreCase) ||
        host.EndsWith(".api.cognitive.microsoft.com", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Ties each cloud provider kind to the zones it may claim; other kinds, such as
    /// OpenAiCompatible and Deterministic, pass unchecked.
    /// </summary>
    private static void ValidateDataZone(AiProviderProfile profile, ICollection<string> errors)
    {
        // The "is ... or ..." pattern binds before &&, so the zone rule applies only to these
        // three kinds, which must use ExternalUnitedStates.
        if (profile.ProviderKind is AiProviderKind.OpenAi or AiProviderKind.Anthropic or AiProviderKind.GoogleGemini &&
            profile.DataZone != AiDataZone.ExternalUnitedStates)
        {
            errors.Add("Dieser globale Cloud-Provider muss als externe Datenzone außerhalb der EU klassifiziert werden.");
        }

        // OpenRouter and AzureOpenAi may use either EuropeanUnionControlled or
        // ExternalUnitedStates; OnPremises or Unspecified fails.
        if (profile.ProviderKind is AiProviderKind.OpenRouter or AiProviderKind.AzureOpenAi &&
            profile.DataZone is not (AiDataZone.EuropeanUnionControlled or AiDataZone.ExternalUnitedStates))
        {
            errors.Add("Dieser Cloud-Provider muss als externe Datenzone klassifiziert werden.");
        }
    }

    private static void ValidateOpenRouter(AiProviderProfile profile, ICollection<string> errors)
    {
        if (profile.ProviderKind != AiProviderKind.OpenRouter)
        {
            return;
        }

        if (profile.DataZone == AiDataZone.OnPremises)
        {
            errors.Add("OpenRouter kann nicht als On-Premises-Datenzone konfiguriert werden.");
        }

        var options = profile.OpenRouterOptions;
        // An empty AllowedProviders list means no restriction; otherwise every ProviderOrder entry
        // must appear in it, ignoring case. For example, with allowed [a, b] and order [B, c],
        // Except leaves c, so the error is added.
        if (!Enum.IsDefined(options.DataCollectionMode) ||
            !IsValidProviderList(options.ProviderOrder) ||
            !IsValidProviderList(options.AllowedProviders) ||
            options.AllowedProviders.Count > 0 && options.ProviderOrder.Except(options.AllowedProviders, StringComparer.OrdinalIgnoreCase).Any())
        {
            errors.Add("Die OpenRouter-Datenschutz- oder Routingoptionen sind ungültig.");
        }
    }

    private static void ValidateDataGovernance(AiProviderProfile profile, ICollection<string> errors)
    {
        // Covers a profile whose DataGovernance was explicitly set to null, so that the checks
        // below never dereference null.
        var governance = profile.DataGovernance ?? new AiProfileDataGovernance();
        if (IsTooLong(governance.DataDestination, 500) ||
            IsTooLong(governance.DataResidency, 300) ||
            IsTooLong(governance.RetentionPolicy, 500) ||
            IsTooLong(governance.ResponsibleParty, 300))
        {
            errors.Add("Die Angaben zur Datenfreigabe überschreiten die zulässige Länge.");
        }

        // Completeness is required only for enabled profiles outside OnPremises, so a disabled
        // profile may be saved with incomplete governance.
        if (profile.IsEnabled &&
            profile.DataZone != AiDataZone.OnPremises &&
            !governance.IsComplete)
        {
            errors.Add("Aktive externe Providerprofile benötigen Datenziel, Regionsentscheidung, Retention und verantwortliche Stelle.");
        }
    }

    /// <summary>
    /// For a null value the lifted comparison yields false, so missing texts never count as too
    /// long.
    /// </summary>
    private static bool IsTooLong(string? value, int maximumLength) => value?.Length > maximumLength;

    /// <summary>
    /// Allows at most 30 entries, unique ignoring case, each non-blank and up to 200 characters of
    /// letters, digits and - . / _. An empty list passes.
    /// </summary>
    private static bool IsValidProviderList(IReadOnlyList<string> values) =>
        values.Count <= 30 &&
        values.Distinct(StringComparer.OrdinalIgnoreCase).Count() == values.Count &&
        values.All(value => !string.IsNullOrWhiteSpace(value) && value.Length <= 200 &&
                            value.All(character => char.IsLetterOrDigit(character) ||
                                                   character is '-' or '.' or '/' or '_'));

    private static void ValidateModels(AiProviderProfile profile, ICollection<string> errors)
    {
        if (string.IsNullOrWhiteSpace(profile.ModelId) || profile.ModelId.Length > 300)
        {
            errors.Add("Eine gültige Modell-ID ist erforderlich.");
        }

        // Distinct here is case-sensitive, so m1 and M1 count as two different fallbacks; the
        // comparison with the main model is case-sensitive as well.
        if (profile.FallbackModelIds.Count > 20 ||
            profile.FallbackModelIds.Any(model => string.IsNullOrWhiteSpace(model) || model.Length > 300) ||
            profile.FallbackModelIds.Distinct(StringComparer.Ordinal).Count() != profile.FallbackModelIds.Count ||
            profile.FallbackModelIds.Contains(profile.ModelId ?? string.Empty, StringComparer.Ordinal))
        {
            errors.Add("Fallback-Modelle müssen gültig, eindeutig und vom Hauptmodell verschieden sein.");
        }
    }

    private static void ValidateSecretReference(AiProviderProfile profile, ICollection<string> errors)
    {
        if (profile.SecretReference is null)
        {
            return;
        }

        // The None kind must carry an empty reference, and the remaining checks are skipped for
        // it.
        if (profile.SecretReference.SourceKind == AiSecretSourceKind.None)
        {
            if (!string.IsNullOrEmpty(profile.SecretReference.Reference))
            {
                errors.Add("Eine Secret-Referenz vom Typ 'None' darf keinen Schlüssel enthalten.");
            }

            return;
        }

        if (profile.SecretReference.SourceKind == AiSecretSourceKind.AzureEntraIdentity)
        {
            // Microsoft Entra ID verwendet eine vom Betriebssystem bzw. von Azure
            // kontrollierte Identität, keine Secret-Zeichenfolge.
            return;
        }

        // Every other source kind, such as EnvironmentVariable, needs an identifier-shaped
        // reference.
        if (!IsIdentifier(profile.SecretReference.Reference)
            || profile.SecretReference.Reference.Length > 300)
        {
            errors.Add("Die Secret-Referenz ist ungültig.");
        }
    }

    /// <summary>
    /// Shared by profile IDs and secret references; unlike IsValidProviderList, it also allows ':'.
    /// </summary>
    private static bool IsIdentifier(string? value) =>
        !string.IsNullOrWhiteSpace(value) &&
        value.Length <= 200 &&
        value.All(character => char.IsLetterOrDigit(character) ||
                               character is '-' or '.' or '/' or ':' or '_');
}

public sealed class AiProfileValidationResult
{
    /// <summary>
    /// Computed from Errors on every read, so a result built without errors is valid.
    /// </summary>
    public bool IsValid => Errors.Count == 0;

    public IReadOnlyList<string> Errors { get; init; } = [];
}
