/*
 * Finds test cases that resemble a reference test case and turns the closest ones into review
 * sources. Rank scores each candidate field by field with weighted word similarity, drops weak or
 * self matches, and orders the rest by score and then by id. Materialize calls Rank twice over one
 * bounded array: once for the four sources it emits, and once with the larger prefilter limit to
 * learn whether more matches were left out. Each emitted source holds HTML-normalized field text
 * in a newline-separated key=value block, and a truncation flag that combines every limit hit
 * along the way.
 */
using System.Globalization;
using System.Threading;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using RuntimeWebMain.AI.TestCaseReview;
using SybeNix.WebMvcApplication.Code.AI.Review;
using SybeNix.WebMvcApplication.Code.Text;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>
/// Deterministic near-duplicate retrieval that produces only structured source fields and
/// UI evidence. Similar test cases are not automatically confirmed duplicates.
/// </summary>
public static class GarravioTestCaseReviewDuplicateCandidateFinder
{
    /// <summary>
    /// Number of sources Materialize emits.
    /// </summary>
    public const int MaximumCandidates = 4;
    /// <summary>
    /// Cap on how many candidates are scored; input beyond this is not read.
    /// </summary>
    public const int MaximumCandidatesEvaluated = 10000;
    /// <summary>
    /// Upper bound for maximumCandidates, and the limit of the second Rank call in Materialize.
    /// </summary>
    public const int MaximumPrefilterCandidates = 12;
    public const int MaximumContentCharactersPerCandidate = 3000;
    /// <summary>
    /// Weighted similarity threshold; a title similarity of 0.75 or more bypasses it.
    /// </summary>
    private const double MinimumSimilarity = 0.38;

    /// <summary>
    /// Ranks at most <paramref name="maximumCandidates"/> candidates. The caller must supply only a bounded, project-filtered
    /// test-case selection and apply repository/tenant visibility before calling this method.
    /// </summary>
    public static IReadOnlyList<TestCaseReviewDuplicateCandidateMatch> Rank(
        TestCaseReviewDuplicateCandidateValue reference,
        IEnumerable<TestCaseReviewDuplicateCandidateValue> candidates,
        int maximumCandidates,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(reference);
        ArgumentNullException.ThrowIfNull(candidates);
        if (reference.TestCaseId <= 0) throw new ArgumentOutOfRangeException(nameof(reference));
        // Accepts limits from 1 through 12 only.
        if (maximumCandidates is < 1 or > MaximumPrefilterCandidates)
            throw new ArgumentOutOfRangeException(nameof(maximumCandidates));

        // Enumeration happens once, in ToArray. Ties in similarity sort by ascending id, so equal
        // inputs always yield the same order.
        return candidates
            .Take(MaximumCandidatesEvaluated)
            .Select(candidate =>
            {
                // Cancellation is checked before each candidate is scored, so a long input can
                // stop partway.
                cancellationToken.ThrowIfCancellationRequested();
                return Score(reference, candidate);
            })
            .Where(match => match is not null)
            .Cast<TestCaseReviewDuplicateCandidateMatch>()
            .OrderByDescending(match => match.Similarity)
            .ThenBy(match => match.Candidate.TestCaseId)
            .Take(maximumCandidates)
            .ToArray();
    }

    public static TestCaseReviewSourceMaterialization Materialize(
        string projectReference,
        int testCaseId,
        TestCaseReviewDuplicateCandidateValue reference,
        IEnumerable<TestCaseReviewDuplicateCandidateValue> candidates,
        string outputLanguage,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);
        ArgumentNullException.ThrowIfNull(reference);
        ArgumentNullException.ThrowIfNull(candidates);
        if (testCaseId <= 0 || reference.TestCaseId != testCaseId) throw new ArgumentOutOfRangeException(nameof(testCaseId));
        if (outputLanguage is not ("de" or "en")) throw new ArgumentException("Die Ausgabesprache muss 'de' oder 'en' sein.", nameof(outputLanguage));

        // One element past the cap is taken so that bounded.Length exceeding the cap shows the
        // input was cut. Rank then scores only the first 10000 items.
        var bounded = candidates.Take(MaximumCandidatesEvaluated + 1).ToArray();
        var matches = Rank(reference, bounded, MaximumCandidates, cancellationToken);
        var sources = matches.Select(match => MaterializeOne(projectReference, testCaseId, match, outputLanguage)).ToArray();
        // The truncation flag is true if the input overflowed, if at least five candidates
        // qualified (the 12-limit probe returns more than four), or if any emitted source was
        // shortened.
        return new TestCaseReviewSourceMaterialization(
            sources,
            bounded.Length > MaximumCandidatesEvaluated
            || Rank(reference, bounded, MaximumPrefilterCandidates, cancellationToken).Count > MaximumCandidates
            || sources.Any(source => source.IsTruncated));
    }

    private static TestCaseReviewDuplicateCandidateMatch? Score(
        TestCaseReviewDuplicateCandidateValue reference,
        TestCaseReviewDuplicateCandidateValue candidate)
    {
        // Skips the reference itself and non-positive ids.
        if (candidate.TestCaseId <= 0 || candidate.TestCaseId == reference.TestCaseId) return null;

        var values = new Dictionary<string, double>(StringComparer.Ordinal)
        {
            ["title"] = Similarity(reference.Title, candidate.Title),
            ["description"] = Similarity(reference.Description, candidate.Description),
            ["steps"] = Similarity(reference.Steps, candidate.Steps),
            ["expected_results"] = Similarity(reference.ExpectedResults, candidate.ExpectedResults)
        };
        var weights = new Dictionary<string, double>(StringComparer.Ordinal)
        {
            ["title"] = 0.45,
            ["description"] = 0.20,
            ["steps"] = 0.20,
            ["expected_results"] = 0.15
        };
        // Negative similarities are treated as unusable and leave both numerator and denominator.
        // Example: title 0.8, description 0.4, steps negative, expected 0.2 gives
        // (0.36+0.08+0.03)/0.80 = 0.5875.
        var usable = values.Where(field => field.Value >= 0).ToArray();
        if (usable.Length == 0) return null;
        var denominator = usable.Sum(field => weights[field.Key]);
        var similarity = usable.Sum(field => field.Value * weights[field.Key]) / denominator;
        var titleSimilarity = values["title"];
        // A candidate passes if either its weighted score or its title alone is high enough.
        if (similarity < MinimumSimilarity && titleSimilarity < 0.75) return null;
        // Also requires at least one usable field of 0.50 or more. A 0.5875 average built only
        // from 0.45 fields would still be rejected.
        if (!usable.Any(field => field.Value >= 0.50)) return null;

        // The score is rounded to four places, away from zero. Only usable fields go into the
        // per-field map.
        return new TestCaseReviewDuplicateCandidateMatch(
            candidate,
            Math.Round(similarity, 4, MidpointRounding.AwayFromZero),
            usable.ToDictionary(field => field.Key, field => field.Value, StringComparer.Ordinal));
    }

    private static TestCaseReviewSource MaterializeOne(
        string projectReference,
        int testCaseId,
        TestCaseReviewDuplicateCandidateMatch match,
        string outputLanguage)
    {
        var candidate = match.Candidate;
        var title = Normalize(candidate.Title, 400);
        // A blank title after normalization falls back to a numbered label in the output language.
        if (string.IsNullOrWhiteSpace(title.Value))
        {
            title = new MaterializedReviewText(
                outputLanguage == "en" ? $"Test case {candidate.TestCaseId}" : $"Testfall {candidate.TestCaseId}",
                false);
        }
        var description = Normalize(candidate.Description, 900);
        var steps = Normalize(candidate.Steps, 900);
        var expectedResults = Normalize(candidate.ExpectedResults, 700);
        // Lists fields at 0.25 or above, highest first and then by key, as for example
        // "title:0.800" with invariant formatting.
        var matchingFields = match.FieldSimilarities
            .Where(field => field.Value >= 0.25)
            .OrderByDescending(field => field.Value)
            .ThenBy(field => field.Key, StringComparer.Ordinal)
            .Select(field => field.Key + ":" + field.Value.ToString("0.000", CultureInfo.InvariantCulture));
        // Field text is JSON-encoded, so embedded quotes and line breaks are escaped. Each
        // key=value pair then stays on one line of the block.
        var normalized = string.Join(
            '\n',
            $"candidate_reference=test-case:{candidate.TestCaseId}",
            "overall_similarity=" + match.Similarity.ToString("0.000", CultureInfo.InvariantCulture),
            "matching_fields=" + string.Join(',', matchingFields),
            "title=" + Json(title.Value),
            "description=" + Json(description.Value),
            "steps=" + Json(steps.Value),
            "expected_results=" + Json(expectedResults.Value));
        // The whole block is limited again after each field was limited on its own. Either limit
        // sets IsTruncated below.
        var content = GarravioAiReviewTextMaterializer.LimitNormalizedText(normalized, MaximumContentCharactersPerCandidate);
        return new TestCaseReviewSource
        {
            SourceId = $"test-case:{testCaseId}:duplicate:{candidate.TestCaseId}",
            DisplayName = outputLanguage == "en" ? "Similar test case: " + title.Value : "Ähnlicher Testfall: " + title.Value,
            SourceKind = "test_case_duplicate_candidate",
            ProjectReference = projectReference,
            ObjectReference = $"test-case:{candidate.TestCaseId}",
            Content = content.Value,
            IsTruncated = title.IsTruncated || description.IsTruncated || steps.IsTruncated || expectedResults.IsTruncated || content.IsTruncated,
            Sensitivity = AiSensitivity.Internal
        };
    }

    private static double Similarity(string left, string right)
    {
        // Both sides are tokenized the same way before comparison.
        return TestCaseWordSimilarity.Compare(
            TestCaseWordSimilarity.Tokenize(left, false),
            TestCaseWordSimilarity.Tokenize(right, false));
    }

    private static MaterializedReviewText Normalize(string value, int maximumCharacters)
    {
        return GarravioAiReviewTextMaterializer.NormalizeHtml(value, maximumCharacters);
    }

    private static string Json(string value)
    {
        // Returns a quoted, escaped JSON string literal of the value.
        return System.Text.Json.JsonSerializer.Serialize(value);
    }
}
