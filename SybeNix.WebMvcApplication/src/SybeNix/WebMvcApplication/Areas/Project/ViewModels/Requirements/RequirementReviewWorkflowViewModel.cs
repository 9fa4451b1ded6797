using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

/// <summary>
/// Antwort auf das Einreichen einer KI-Anforderungsprüfung.
/// </summary>
/// <param name="ExecutionId">Stabile Ausführungskennung.</param>
/// <param name="Status">Asynchroner Ausführungsstatus.</param>
/// <param name="CreatedUtc">Erstellungszeitpunkt in UTC.</param>
public sealed record RequirementAiReviewSubmitResponse(Guid ExecutionId,
    AiExecutionStatus Status,
    DateTime CreatedUtc);

/// <summary>
/// Anfrage zum Erfassen eines Feedbacks zu einem KI-Finding einer Anforderungsprüfung.
/// </summary>
public sealed class RequirementAiReviewFeedbackRequest
{
    /// <summary>Anforderungs-ID.</summary>
    public int RequirementId { get; init; }

    /// <summary>Feedback-Kennung.</summary>
    public Guid FeedbackId { get; init; }

    /// <summary>Feedback-Entscheidung.</summary>
    [JsonConverter(typeof(JsonStringEnumConverter<RequirementReviewFeedbackDecision>))]
    public RequirementReviewFeedbackDecision Decision { get; init; }

    /// <summary>Optionale Bemerkung.</summary>
    public string? Comment { get; init; }

    /// <summary>Kennung des betroffenen Findings.</summary>
    public string FindingId { get; init; } = string.Empty;
}

/// <summary>
/// Antwort mit aktuellem KI-Prüfzustand für UI-Polling.
/// </summary>
/// <param name="ExecutionId">Stabile Ausführungskennung.</param>
/// <param name="Status">Asynchroner Ausführungsstatus.</param>
/// <param name="CanCancel">Gibt an, ob der Lauf aktuell noch abbrechbar ist.</param>
/// <param name="IsOutdated">Gibt an, ob das Ergebnis gegen neue Requirement-Inhalte veraltet ist.</param>
/// <param name="Summary">Sanitisierte Zusammenfassung.</param>
/// <param name="Findings">Sanitisierte Findings.</param>
/// <param name="Sources">Quellen-Liste.</param>
/// <param name="Feedback">Feedback-Einträge.</param>
/// <param name="ErrorCode">Stabiler sanitisierter Fehlercode.</param>
/// <param name="IsRetryable">Gibt an, ob ein erneuter Versuch sinnvoll ist.</param>
/// <param name="RetryAfterSeconds">Optionale Wartezeit vor erneutem Versuch.</param>
/// <param name="ProviderCaption">Anzeigbarer Bezeichner des genutzten LLM-Anbieters.</param>
/// <param name="ModelCaption">Anzeigbarer Bezeichner des genutzten LLM-Modells.</param>
public sealed record RequirementAiReviewStatusResponse(Guid ExecutionId,
    AiExecutionStatus Status,
    bool CanCancel,
    bool IsOutdated,
    string? Summary,
    IReadOnlyList<RequirementAiReviewFindingResponse> Findings,
    IReadOnlyList<RequirementAiReviewSourceResponse> Sources,
    IReadOnlyList<RequirementAiReviewFeedbackResponse> Feedback,
    string? ErrorCode,
    bool IsRetryable,
    int? RetryAfterSeconds,
    string? ProviderCaption,
    string? ModelCaption);

/// <summary>
/// Einzelnes Finding einer KI-Anforderungsprüfung.
/// </summary>
/// <param name="FindingId">Stabile Finding-Kennung.</param>
/// <param name="Category">Bereinigte Kategorie.</param>
/// <param name="Severity">Bereinigter Schweregrad für Anzeige.</param>
/// <param name="SeverityCode">Bereinigter Schweregrad-Code.</param>
/// <param name="Location">Anforderungsort.</param>
/// <param name="Fact">Festgestellter Sachverhalt.</param>
/// <param name="Interpretation">Bewertung des Sachverhalts.</param>
/// <param name="Recommendation">Empfehlung.</param>
/// <param name="SuggestedChange">Optionaler Änderungsvorschlag.</param>
/// <param name="Confidence">Konfidenz der Bewertung.</param>
/// <param name="SourceIds">Quellverknüpfungen.</param>
public sealed record RequirementAiReviewFindingResponse(string FindingId,
    string Category,
    string Severity,
    string SeverityCode,
    string Location,
    string Fact,
    string Interpretation,
    string Recommendation,
    string? SuggestedChange,
    double Confidence,
    IReadOnlyList<string> SourceIds);
