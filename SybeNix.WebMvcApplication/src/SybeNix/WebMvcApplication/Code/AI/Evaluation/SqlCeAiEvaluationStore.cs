using System.Text.Json;
using Dapper;
using RuntimeWebMain.AI.Evaluation;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Evaluation;

/// <summary>
/// Durable snapshot of one completed evaluation run.
/// </summary>
public sealed record AiEvaluationStoredRun
{
    public Guid RunId { get; init; }
    public string ManifestVersion { get; init; } = string.Empty;
    public string RubricVersion { get; init; } = string.Empty;
    public DateTime StartedUtc { get; init; }
    public string StartedBy { get; init; } = string.Empty;
    /// <summary>
    /// The whole report is stored with the run, so it can be read back without re-running the
    /// evaluation.
    /// </summary>
    public AiEvaluationReport Report { get; init; } = new();
}

/// <summary>
/// Durable rating produced by a human reviewer for a stored run.
/// </summary>
public sealed record AiEvaluationStoredRating
{
    /// <summary>The reviewer under the name the admin pages read.</summary>
    public string Reviewer => ReviewerReference;

    public Guid RatingId { get; init; }
    public Guid RunId { get; init; }
    /// <summary>
    /// Ratings link to a run only by RunId. Several ratings may exist for one run.
    /// </summary>
    public string ReviewerReference { get; init; } = string.Empty;
    public DateTime RatedUtc { get; init; }
    public AiEvaluationRatingResult Result { get; init; } = new();
}
