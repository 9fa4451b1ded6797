namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Coverage;

// The read shape of the coverage page: the selectable releases and the chosen one,
// the environment columns, one row per requirement and the totals.
public sealed record CoverageMatrix(
    IReadOnlyList<CoverageRelease> Releases,
    Guid? ReleaseId,
    IReadOnlyList<CoverageEnvironment> Environments,
    IReadOnlyList<CoverageRow> Rows,
    CoverageTotals Totals);

// A release that can be chosen as the scope
public sealed record CoverageRelease(Guid Id, string Name);

// An environment column
public sealed record CoverageEnvironment(int Id, string Name);

// A requirement and its test cases, flagged for whether it can be linked and planned
public sealed record CoverageRow(
    int RequirementId,
    string Title,
    IReadOnlyList<CoverageTestCase> TestCases,
    bool CanLink,
    bool CanPlan);

/// <summary>
/// A test case on a requirement row, with one result cell per environment column.
/// </summary>
public sealed record CoverageTestCase(
    int Id,
    string Title,
    IReadOnlyList<CoverageCell> Cells);
