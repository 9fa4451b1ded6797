/*
 * Immutable records that carry data for synchronizing planned test cases: a request naming a test
 * plan, case ids and a sync kind, and a context with candidate cases and selectable kinds.
 */
using System.Text.Json.Serialization;

using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record PlannedTestCaseSynchronizationRequest(int TestPlanId,
	IReadOnlyCollection<int> PlannedTestCaseIds, TestCaseSynchronizeKind Kind)
{
}

public sealed record PlannedTestCaseSynchronizationPlanItem(int Id, string Title, string Path)
{
}

public sealed record PlannedTestCaseSynchronizationCandidate(int Id, int SourceTestCaseId, string Title,
	string? Path, string SourceTitle, int AssociatedTestRunCaseCount, int AssociatedTestRunCount,
	PlannedTestCase PlannedCase)
{
	/// <summary>
	/// The positional parameter is redeclared as a property so both attributes can hide the domain
	/// object from System.Text.Json and Newtonsoft.Json alike; only the flat fields get serialized.
	/// </summary>
	[JsonIgnore]
	[Newtonsoft.Json.JsonIgnore]
	public PlannedTestCase PlannedCase { get; init; } = PlannedCase;
}

public sealed record PlannedTestCaseSynchronizationContext(int TestPlanId, string Title, string Path,
	IReadOnlyList<PlannedTestCaseSynchronizationCandidate> Candidates, int MaximumExplicitCaseCount,
	IReadOnlyList<PlannedTestCaseSynchronizationKindItem> SyncKinds, string DefaultSyncKind)
{
}

public sealed record PlannedTestCaseSynchronizationKindItem(string Value, string Text)
{
}
