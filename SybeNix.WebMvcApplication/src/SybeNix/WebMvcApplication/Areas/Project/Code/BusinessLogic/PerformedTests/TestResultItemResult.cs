namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// A single test result assigned to a run + variant.
/// </summary>
/// <param name="Code">Code used to resolve the run.</param>
/// <param name="TestRun">Resolved test run.</param>
/// <param name="Variant">Resolved variant.</param>
/// <param name="ResultItem">The result row.</param>
/// <param name="ChangedAttributeCount">Number of changed attributes.</param>
/// <param name="CreatedResultItem">True if the result row was newly created.</param>
public sealed record TestResultItemResult(TestResultItemCode Code,
	SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun TestRun,
	SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant Variant,
	SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem ResultItem,
	int ChangedAttributeCount,
	bool CreatedResultItem
	);
