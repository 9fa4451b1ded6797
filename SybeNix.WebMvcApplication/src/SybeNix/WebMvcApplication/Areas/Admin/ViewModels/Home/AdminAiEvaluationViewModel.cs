/*
 * Carries the data for the admin AI evaluation page: the suite manifest, past runs with one of
 * them selected along with its per-case results, human ratings of that run, and the current
 * reviewer's own scores. It also holds feedback trend rows and evaluation candidates. The rating
 * edit model posts one reviewer's scores for a single run back to the server, keyed by criterion
 * name.
 */
using RuntimeWebMain.AI.Evaluation;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

public sealed class AdminAiEvaluationViewModel
{
    public AiEvaluationSuiteManifest Manifest { get; init; } = new();
    public IReadOnlyList<AdminAiEvaluationRunViewModel> Runs { get; init; } = [];
    /// <summary>
    /// May be null, so views must check it before reading the run's cases or gate data.
    /// </summary>
    public AdminAiEvaluationRunViewModel? SelectedRun { get; init; }
    public IReadOnlyList<AdminAiEvaluationRatingViewModel> Ratings { get; init; } = [];
    /// <summary>
    /// Score values keyed by name for the current reviewer, so the rating form can be pre-filled.
    /// Empty when nothing is set.
    /// </summary>
    public IReadOnlyDictionary<string, int> CurrentReviewerScores { get; init; } =
        new Dictionary<string, int>();
    public IReadOnlyList<AdminAiFeedbackTrendViewModel> FeedbackTrends { get; init; } = [];
    public IReadOnlyList<AdminAiEvaluationCandidateViewModel> EvaluationCandidates { get; init; } = [];
}

public sealed class AdminAiEvaluationRunViewModel
{
    public Guid RunId { get; init; }
    public string SuiteId { get; init; } = string.Empty;
    public string SuiteVersion { get; init; } = string.Empty;
    public string ManifestVersion { get; init; } = string.Empty;
    public string RubricVersion { get; init; } = string.Empty;
    public DateTime StartedUtc { get; init; }
    public DateTime CompletedUtc { get; init; }
    public string StartedBy { get; init; } = string.Empty;
    public AiEvaluationGateStatus GateStatus { get; init; }
    /// <summary>
    /// Lists the failure kinds behind GateStatus; an empty list is the default.
    /// </summary>
    public IReadOnlyList<AiEvaluationGateFailureKind> GateFailures { get; init; } = [];
    public int CaseCount { get; init; }
    public int PassedCaseCount { get; init; }
    public double PassRate { get; init; }
    public int CriticalFailureCount { get; init; }
    public TimeSpan AverageDuration { get; init; }
    public decimal KnownCost { get; init; }
    public int UnknownCostCaseCount { get; init; }
    public IReadOnlyList<AiEvaluationCaseResult> Cases { get; init; } = [];
}

public sealed class AdminAiEvaluationRatingViewModel
{
    public Guid RatingId { get; init; }
    public DateTime RatedUtc { get; init; }
    public string ReviewerReference { get; init; } = string.Empty;
    public IReadOnlyDictionary<string, int> Scores { get; init; } =
        new Dictionary<string, int>();
    public AiEvaluationHumanGateStatus GateStatus { get; init; }
    public double WeightedAverageScore { get; init; }
}

public sealed class AdminAiEvaluationRatingEditModel
{
    public Guid RunId { get; set; }

    /// <summary>
    /// Ordinal comparison makes score keys case-sensitive, so a posted key must match the rubric's
    /// name exactly to line up with it.
    /// </summary>
    public Dictionary<string, int> Scores { get; set; } =
        new(StringComparer.Ordinal);
}
