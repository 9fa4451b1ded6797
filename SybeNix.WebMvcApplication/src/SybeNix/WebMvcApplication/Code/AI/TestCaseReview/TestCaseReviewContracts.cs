using System.Text.Json.Serialization;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>Supported, bounded outcomes from an already loaded test-run result list.</summary>
public static class TestCaseReviewExecutionOutcomes
{
    public const string Success = "success";
    public const string Partial = "partial";
    public const string Failure = "failure";

    /// <summary>
    /// Matching is exact and case-sensitive; null and any other spelling are unsupported.
    /// </summary>
    public static bool IsSupported(string? value)
    {
        return value is Success or Partial or Failure;
    }
}

/// <summary>A single test-run result of the reviewed test case.</summary>
public sealed record TestCaseReviewExecutionEvidenceValue(
    int ResultId,
    int TestRunId,
    string TestRunTitle,
    DateTime TestRunCompletedUtc,
    int TestCaseVariantId,
    string Outcome);
