using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
	/// <summary>
	/// The resolved aggregate behind one result view: the run the result belongs to and the
	/// variant that carries the result.
	/// </summary>
	internal sealed record TestResultAttachmentResolved(
		TestRun Run,
		PlannedTestCaseVariant Variant);
}
