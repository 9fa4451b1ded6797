using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
namespace RuntimeWebMain.AI.RequirementReview;
/// <summary>Validierter, fachlich ausgewählter Review-Scope.</summary>
public sealed class RequirementReviewInput
{
    /// <summary>Aktives Projekt.</summary>
    public required string ProjectReference { get; init; }
    /// <summary>Stabile Anforderungsreferenz.</summary>
    public required string RequirementReference { get; init; }
    /// <summary>Optimistische Objektversion.</summary>
    public required string ObjectVersion { get; init; }
    /// <summary>Titel im serverseitig aufgelösten Projektkontext.</summary>
    public required string Title { get; init; }
    /// <summary>Primäre Grounding-Quellen-ID.</summary>
    public required string PrimarySourceId { get; init; }
    /// <summary>Optionale Prüfperspektive.</summary>
    public string? Focus { get; init; }
    /// <summary>Ausgabesprache des Reviews.</summary>
    public string OutputLanguage { get; init; } = "de";
    /// <summary>Freigegebene Untrusted-Quellen.</summary>
    public IReadOnlyList<RequirementReviewSource> Sources { get; init; }
        = Array.Empty<RequirementReviewSource>();
    /// <summary>True, falls der Kontext gekürzt wurde.</summary>
    public bool IsContextTruncated { get; init; }
}
/// <summary>Untrusted Projektkontext für die KI-Ausführung.</summary>
public sealed class RequirementReviewSource
{
    /// <summary>Stabile Quellen-ID.</summary>
    public required string SourceId { get; init; }
    /// <summary>Fachliche Anzeigebezeichnung.</summary>
    public required string DisplayName { get; init; }
    /// <summary>Fachlicher Quellentyp.</summary>
    public required string SourceKind { get; init; }
    /// <summary>Projektreferenz der Quelle.</summary>
    public required string ProjectReference { get; init; }
    /// <summary>Fachliche Objektreferenz.</summary>
    public required string ObjectReference { get; init; }
    /// <summary>Typisierter Textinhalt.</summary>
    public required string Content { get; init; }
    /// <summary>True, falls die Quelle gekürzt wurde.</summary>
    public bool IsTruncated { get; init; }
    /// <summary>Sensitivität der Quelle.</summary>
    public AiSensitivity Sensitivity { get; init; } = AiSensitivity.Internal;
}
/// <summary>Vom Modell geliefertes Review-Ergebnis.</summary>
public sealed class RequirementReviewModelResult
{
    /// <summary>Vertragsversion.</summary>
    public required string ContractVersion { get; init; }
    /// <summary>Kurze Gesamteinschätzung.</summary>
    public required string Summary { get; init; }
    /// <summary>Strukturierte Befunde.</summary>
    public required IReadOnlyList<RequirementReviewFinding> Findings { get; init; }
}
/// <summary>Einzelner Review-Befund des Modells.</summary>
public sealed class RequirementReviewFinding
{
    /// <summary>Stabile Finding-ID.</summary>
    public required string FindingId { get; init; }
    /// <summary>Fachliche Kategorie.</summary>
    public RequirementReviewCategory Category { get; init; }
    /// <summary>Fachliche Bedeutung.</summary>
    public RequirementReviewSeverity Severity { get; init; }
    /// <summary>Ort innerhalb des gelieferten Requirements.</summary>
    public required string Location { get; init; }
    /// <summary>Beobachteter Fakt aus dem gelieferten Kontext.</summary>
    public required string Fact { get; init; }
    /// <summary>Begründete Auslegung.</summary>
    public required string Interpretation { get; init; }
    /// <summary>Konkrete nachvollziehbare Empfehlung.</summary>
    public required string Recommendation { get; init; }
    /// <summary>Optionaler korrigierter Text.</summary>
    public required string SuggestedChange { get; init; }
    /// <summary>Konfidenz des Befunds.</summary>
    public double Confidence { get; init; }
    /// <summary>Genutzte Quellen-IDs.</summary>
    public required IReadOnlyList<string> SourceIds { get; init; }
    /// <summary>True, falls fachliche Bewertung erforderlich ist.</summary>
    public bool RequiresHumanDecision { get; init; }
}
/// <summary>Serverseitige Ausnahme für einen ungültigen Modellvertrag.</summary>
public sealed class RequirementReviewResponseException : Exception
{
    /// <summary>Erstellt eine neutrale Vertragsverletzung.</summary>
    public RequirementReviewResponseException(string message, Exception? innerException = null)
        : base(message, innerException)
    {
    }
}
