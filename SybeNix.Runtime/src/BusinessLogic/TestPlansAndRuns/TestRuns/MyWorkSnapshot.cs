using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

/// <summary>
/// Aggregated entry point data for the Phase 5A "My work" home screen.
/// </summary>
public sealed record MyWorkSnapshot(
    IReadOnlyList<MyWorkRun> OpenRuns,
    IReadOnlyList<MyWorkBlockedTest> BlockedTests,
    IReadOnlyList<MyWorkReview> Reviews,
    IReadOnlyList<MyWorkResult> RecentResults)
{
    /// <summary>
    /// Maximum number of recent results shown in the compact home view.
    /// </summary>
    public const int PreviewItemLimit = 5;

    /// <summary>
    /// True when at least one recent result is omitted by <see cref="PreviewItemLimit"/>.
    /// </summary>
    public bool HasMoreRecentResults { get; init; }
}

/// <summary>
/// Open test run summary with the next open variant and progress data exposed by the Phase 5A worklist.
/// </summary>
/// <param name="Id">Test run identifier.</param>
/// <param name="Name">Test run name.</param>
/// <param name="Total">Total number of variants in the run.</param>
/// <param name="Open">Number of still open variants.</param>
/// <param name="Blocked">Number of currently blocked variants.</param>
/// <param name="Failed">Number of currently failed variants.</param>
/// <param name="NextVariantId">Deep-link target for starting execution with the next open variant; null when no open variant remains.</param>
/// <param name="DateModified">Last modification timestamp of the test run.</param>
public sealed record MyWorkRun(
    int Id,
    string Name,
    int Total,
    int Open,
    int Blocked,
    int Failed,
    int? NextVariantId,
    DateTime DateModified)
{
    /// <summary>
    /// Open variants assigned to the current user in the Phase 5B scope. Defaults to an empty list.
    /// </summary>
    public IReadOnlyList<MyWorkAssignedCase> AssignedCases { get; init; } = Array.Empty<MyWorkAssignedCase>();

    /// <summary>
    /// Percent of variants no longer open, rounded to the nearest whole number; a run with no
    /// variants reports 0 so the division never sees a zero total. Example: Total 7, Open 2 gives
    /// 100.0 * 5 / 7 = 71.43, shown as 71. Math.Round uses banker's rounding by default, so an
    /// exact half goes to the even neighbour: Total 8, Open 3 gives 62.5, which shows as 62, not
    /// 63. Blocked and Failed are not subtracted, so they count as done only once they are no
    /// longer in Open. The result stays within 0..100 only while Open lies between 0 and Total.
    /// </summary>
    public int Progress => Total == 0 ? 0 : (int)Math.Round(100.0 * (Total - Open) / Total);
}

/// <summary>
/// Open variant assigned to the current user inside one of their open test runs.
/// </summary>
/// <param name="CaseId">Test case identifier.</param>
/// <param name="VariantId">Variant identifier, used as the deep-link target into the move environment.</param>
/// <param name="Name">Test case name.</param>
public sealed record MyWorkAssignedCase(int CaseId, int VariantId, string Name);

/// <summary>
/// Blocked variant owned by the current user across test runs.
/// </summary>
public sealed record MyWorkBlockedTest(int RunId, int VariantId, string Name, string Reason);

/// <summary>
/// Test case currently reserved by the current user for visual design or reservation review.
/// </summary>
public sealed record MyWorkReview(int ObjectId, string TableName, string Name);

/// <summary>
/// Open results owned by the current user, ordered outside this dumb data model.
/// </summary>
public sealed record MyWorkResult(int RunId, int VariantId, string Name, DateTime DateModified);
