/*
 * Builds the admin evaluation page's view model from the feedback evaluation suite manifest,
 * recent stored runs, the ratings of one selected run, feedback trends and evaluation candidates.
 * Each source is awaited in turn with the same cancellation token. The current reviewer's own
 * scores are picked out of the selected run's ratings.
 */
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Http;

using RuntimeWebMain;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Evaluation;
using RuntimeWebMain.AI.Feedback;
using RuntimeWebMain.Services;

using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Evaluation;
using SybeNix.WebMvcApplication.Code.AI.Feedback;
using SybeNix.WebMvcApplication.Code.AI.Governance;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using Microsoft.AspNetCore.Antiforgery;
using System.Linq;

namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public sealed partial class AiAdminService
{
    public async Task<AdminAiEvaluationViewModel> BuildEvaluationAsync(Guid? selectedRunId, string? currentReviewer, CancellationToken cancellationToken = default)
    {
        var suite = await aiFeedbackEvaluationSuiteBuilder.BuildAsync(cancellationToken);
        var manifest = suite.Manifest;
        var runs = await evaluationReportStore.ListRecentRunsAsync(50, cancellationToken);
        // With an id, the run is fetched directly, so it need not be among the 50 listed; without
        // one, the first listed run is used, or null if none exist.
        var selectedRun = selectedRunId.HasValue
            ? await evaluationReportStore.GetRunAsync(selectedRunId.Value, cancellationToken)
            : runs.FirstOrDefault();
        // With no selected run, ratings stay empty, so the current reviewer's scores become an
        // empty dictionary.
        var ratings = selectedRun == null
            ? Array.Empty<AiEvaluationStoredRating>()
            : await evaluationReportStore.ListRatingsAsync(selectedRun.RunId, cancellationToken);
        var reviewer = NormalizeActor(currentReviewer);
        // The reviewer name is normalized with NormalizeActor and then matched ignoring case; if
        // several ratings match, the first one is used.
        var currentReviewerRating = ratings.FirstOrDefault(item => string.Equals(item.Reviewer, reviewer, StringComparison.OrdinalIgnoreCase));

        // Candidates are capped at 100, and score keys compare ordinally by dimension id.
        return new AdminAiEvaluationViewModel
        {
            Manifest = manifest,
            Runs = runs.Select(ToEvaluationRunViewModel).ToArray(),
            SelectedRun = selectedRun == null ? null : ToEvaluationRunViewModel(selectedRun),
            Ratings = ratings.Select(ToEvaluationRatingViewModel).ToArray(),
            CurrentReviewerScores = currentReviewerRating?.Result.Scores.ToDictionary(item => item.DimensionId, item => item.Score, StringComparer.Ordinal) ?? new Dictionary<string, int>(),
            FeedbackTrends = await GetFeedbackTrendsAsync(cancellationToken),
            EvaluationCandidates = (await aiFeedbackEvaluationCandidateStore.ListAsync(100, cancellationToken)).Select(ToEvaluationCandidateViewModel).ToArray()
        };
    }
}
