namespace SybeNix.WebMvcApplication.Code.AI.Governance;

/// <summary>
/// Persistente Grenze einer anbieterneutralen KI-Ausführung.
/// </summary>
public sealed class AiGovernancePolicy
{
    /// <summary>
    /// Interne Installationsreferenz für eine globale Regel.
    /// </summary>
    public const string InstallationScopeReference = "installation";

    /// <summary>
    /// Stabile Kennung der Regel.
    /// </summary>
    public Guid PolicyId { get; init; }

    /// <summary>
    /// Anwendungsbereich der Regel.
    /// </summary>
    public AiGovernanceScopeKind ScopeKind { get; init; }

    /// <summary>
    /// Betroffene neutrale Referenz; global ist <see cref="InstallationScopeReference"/>.
    /// </summary>
    public string ScopeReference { get; init; } = string.Empty;

    /// <summary>
    /// Maximale Zahl akzeptierter Ausführungen je Zeitfenster.
    /// </summary>
    public int? MaximumRequestsPerMinute { get; init; }

    /// <summary>
    /// Maximale Zahl paralleler Ausführungen innerhalb des laufenden Prozesses.
    /// </summary>
    public int? MaximumConcurrentExecutions { get; init; }

    /// <summary>
    /// Maximale Zeichenzahl des kanonischen Eingabekontexts.
    /// </summary>
    public long? MaximumInputCharacters { get; init; }

    /// <summary>
    /// Maximale Byteanzahl des validierten neutralen Vertrags.
    /// </summary>
    public long? MaximumRequestBytes { get; init; }

    /// <summary>
    /// Maximale Anzahl angeforderter Ausgabetokens.
    /// </summary>
    public int? MaximumOutputTokens { get; init; }

    /// <summary>
    /// Monatlicher Warnwert für geschätzte Tokens.
    /// </summary>
    public long? MonthlyTokenWarningLimit { get; init; }

    /// <summary>
    /// Monatliche harte Tokengrenze.
    /// </summary>
    public long? MonthlyTokenHardLimit { get; init; }

    /// <summary>
    /// Monatlicher Warnwert für geschätzte Kosten.
    /// </summary>
    public decimal? MonthlyCostWarningLimit { get; init; }

    /// <summary>
    /// Monatliche harte Kostengrenze.
    /// </summary>
    public decimal? MonthlyCostHardLimit { get; init; }

    /// <summary>
    /// ISO-4217-Währung der Kostengrenzen.
    /// </summary>
    public string? CostCurrency { get; init; }

    /// <summary>
    /// Regelt widerrufbare Admin-Sperren ohne Historienverlust.
    /// </summary>
    public bool IsEnabled { get; init; } = true;

    /// <summary>
    /// Anlagezeitpunkt im UTC-Zeitmodell.
    /// </summary>
    public DateTime CreatedUtc { get; init; }

    /// <summary>
    /// Änderungszeitpunkt im UTC-Zeitmodell.
    /// </summary>
    public DateTime ModifiedUtc { get; init; }
}

/// <summary>
/// Bereits verbuchter Verbrauch im normalisierten Prüfzeitpunkt.
/// </summary>
public sealed class AiGovernanceConsumption
{
    /// <summary>
    /// Annahmen innerhalb des laufenden UTC-Minutenfensters.
    /// </summary>
    public int RequestsInCurrentMinute { get; init; }

    /// <summary>
    /// Geschätzte Tokens im UTC-Monat.
    /// </summary>
    public long TokensInCurrentMonth { get; init; }

    /// <summary>
    /// Geschätzte Kosten im UTC-Monat je ISO-4217-Währung.
    /// </summary>
    public IReadOnlyDictionary<string, decimal> CostByCurrency { get; init; }
        = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
}

/// <summary>
/// Ergebnis einer Governance-Prüfung.
/// </summary>
public sealed class AiGovernanceAdmission
{
    /// <summary>
    /// Zeigt an, ob die Ausführung technisch fortgesetzt werden darf.
    /// </summary>
    public bool IsAllowed { get; init; }

    /// <summary>
    /// Neutraler Fehler für eine abgelehnte Anfrage.
    /// </summary>
    public RuntimeClientServerShared.CommunicationModels.AI.AiErrorModel? Error { get; init; }

    /// <summary>
    /// Für Laufzeit, Warnung und Auditfolge relevante wirksame Regeln.
    /// </summary>
    public IReadOnlyList<AiGovernancePolicy> AppliedPolicies { get; init; }
        = Array.Empty<AiGovernancePolicy>();

    /// <summary>
    /// Aktive Soft-Limit-Treffer, die Audit und Diagnose erhalten.
    /// </summary>
    public IReadOnlyList<AiGovernanceWarning> Warnings { get; init; }
        = Array.Empty<AiGovernanceWarning>();
}

/// <summary>
/// Nicht-sensibler Soft-Limit-Treffer für Betrieb und Audit.
/// </summary>
public sealed class AiGovernanceWarning
{
    /// <summary>
    /// Anwendungsbereich des Limits.
    /// </summary>
    public required AiGovernanceScopeKind ScopeKind { get; init; }

    /// <summary>
    /// Betroffene neutrale Limitreferenz.
    /// </summary>
    public required string ScopeReference { get; init; }

    /// <summary>
    /// Getroffene Verbrauchsart.
    /// </summary>
    public required string LimitKind { get; init; }

    /// <summary>
    /// Aktueller vorhandener Verbrauch.
    /// </summary>
    public required string CurrentValue { get; init; }

    /// <summary>
    /// Konfigurierte Limitgrenze.
    /// </summary>
    public required string LimitValue { get; init; }
}
