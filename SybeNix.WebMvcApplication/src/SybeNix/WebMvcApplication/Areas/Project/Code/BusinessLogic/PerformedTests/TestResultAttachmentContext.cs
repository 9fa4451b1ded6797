using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
	/// <summary>
	/// Page-level shape for a test result view: the header data and the attachments list,
	/// in one immutable carrier.
	/// </summary>
	public sealed record TestResultAttachmentContext(
		int TestRunId,
		string TestRunTitle,
		string TestRunState,
		int PlannedTestCaseVariantId,
		string VariantTitle,
		string Path,
		int ResultItemId,
		bool IsQuick,
		IReadOnlyList<TestResultAttachmentItem> Attachments);
}
