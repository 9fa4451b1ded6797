/*
 * Records passed between regression suite steps: a saved rule revision, a preview of the cases it
 * matches with a count and fingerprint, and a receipt naming the created test run and plan.
 */
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record RegressionSuiteRevision(long Revision, string Tag, DateTime SavedUtc, int SavedByUserId);

public sealed record RegressionSuitePreview(
    RegressionSuiteRevision Rule,
    IReadOnlyList<TestRunCreationCaseItem> Cases,
    int MatchCount,
    string Fingerprint,
    string Code);

public sealed record RegressionSuiteReceipt(
    Guid ProjectId,
    int TestRunId,
    int TestPlanId,
    long Revision,
    string Tag,
    DateTime CreatedUtc);

/// <summary>
/// Code is also passed to the base class as the message, so Message and Code carry the same text.
/// </summary>
public sealed class RegressionSuiteException(string code, Exception? innerException = null)
    : InvalidOperationException(code, innerException)
{
    public string Code { get; } = code;
}
