/*
 * Builds a single AI-review source that describes a test case's execution history. The method
 * checks its arguments, then filters and deduplicates results. It keeps the newest twenty and
 * writes summary counts followed by one line per observation. The whole text is then capped.
 * Truncation is reported if more results existed, a run title was shortened, or the character cap
 * cut the text.
 */
using System.Globalization;
using System.Text.Json;
using RuntimeWebMain.AI.TestCaseReview;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Review;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

public static class GarravioTestCaseReviewExecutionEvidenceMaterializer
{
    public const int MaximumObservations = 20;
    public const int MaximumContentCharacters = 12000;

    public static TestCaseReviewSourceMaterialization Materialize(
        string projectReference,
        int testCaseId,
        IEnumerable<TestCaseReviewExecutionEvidenceValue> values,
        string outputLanguage,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(projectReference);
        ArgumentNullException.ThrowIfNull(values);
        if (testCaseId <= 0)
            throw new ArgumentOutOfRangeException(nameof(testCaseId));
        if (outputLanguage is not ("de" or "en"))
            throw new ArgumentException(
                "Die Ausgabesprache muss 'de' oder 'en' sein.",
                nameof(outputLanguage));

        // Rows with non-positive ids, no completion time or an unsupported outcome are dropped.
        // For a repeated ResultId, the first row in input order is kept. Taking one extra row lets
        // the code detect overflow without ordering more than needed. For example, 25 valid
        // results keep 21 rows here, select 20, and set truncated.
        var distinct = values
            .Where(value =>
                value.ResultId > 0 &&
                value.TestRunId > 0 &&
                value.TestRunCompletedUtc > DateTime.MinValue &&
                TestCaseReviewExecutionOutcomes.IsSupported(value.Outcome))
            .GroupBy(value => value.ResultId)
            .Select(group => group.First())
            .OrderByDescending(value => value.TestRunCompletedUtc)
            .ThenByDescending(value => value.ResultId)
            .Take(MaximumObservations + 1)
            .ToArray();
        // With no usable results, no source is returned and truncation is false.
        if (distinct.Length == 0)
            return new TestCaseReviewSourceMaterialization([], false);
        var selected = distinct.Take(MaximumObservations).ToArray();

        // The counts cover only the selected observations, not the extra row used to detect
        // overflow.
        var lines = new List<string>
        {
            "reliability=completed_visible_test_runs_with_persisted_results_only",
            $"observation_count={selected.Length}",
            $"success_count={selected.Count(value => value.Outcome == "success")}",
            $"partial_count={selected.Count(value => value.Outcome == "partial")}",
            $"failure_count={selected.Count(value => value.Outcome == "failure")}"
        };
        var truncated = distinct.Length > MaximumObservations;
        foreach (var value in selected)
        {
            // Cancellation is checked once per observation, before its title is normalized.
            cancellationToken.ThrowIfCancellationRequested();
            var title = GarravioAiReviewTextMaterializer.NormalizePlainText(
                value.TestRunTitle,
                500);
            // Invariant culture and the round-trip "O" format keep ids and timestamps the same on
            // any server culture. The title is JSON-encoded so quotes, semicolons or line breaks
            // cannot break the line format.
            lines.Add(
                $"observation: result={value.ResultId.ToString(CultureInfo.InvariantCulture)}; run={value.TestRunId.ToString(CultureInfo.InvariantCulture)}; completed_utc={ToUtc(value.TestRunCompletedUtc).ToString("O", CultureInfo.InvariantCulture)}; outcome={value.Outcome}; test_case_variant={value.TestCaseVariantId.ToString(CultureInfo.InvariantCulture)}; run_title={Json(title.Value)}");
            truncated |= title.IsTruncated;
        }
        var content = GarravioAiReviewTextMaterializer.LimitNormalizedText(
            string.Join('\n', lines),
            MaximumContentCharacters);
        return new TestCaseReviewSourceMaterialization(
            [
                new TestCaseReviewSource
                {
                    // Ids are derived from testCaseId, so 42 gives
                    // "test-case:42:execution-history" and object "test-case:42".
                    SourceId = $"test-case:{testCaseId}:execution-history",
                    DisplayName = outputLanguage == "en"
                        ? "Execution history"
                        : "Ausf\u00FChrungshistorie",
                    SourceKind = "test_case_execution_history",
                    ProjectReference = projectReference,
                    ObjectReference = $"test-case:{testCaseId}",
                    Content = content.Value,
                    IsTruncated = truncated || content.IsTruncated,
                    Sensitivity = AiSensitivity.SourceSharedWithConfiguredProvider
                }
            ],
            truncated || content.IsTruncated);
    }

    /// <summary>
    /// A value of unspecified kind is assumed to be local time before it is converted to UTC.
    /// </summary>
    private static DateTime ToUtc(DateTime value) => value.Kind switch
    {
        DateTimeKind.Utc => value,
        DateTimeKind.Local => value.ToUniversalTime(),
        _ => DateTime.SpecifyKind(value, DateTimeKind.Local).ToUniversalTime()
    };

    /// <summary>
    /// Produces a quoted, escaped JSON string literal.
    /// </summary>
    private static string Json(string value) => JsonSerializer.Serialize(value);
}
