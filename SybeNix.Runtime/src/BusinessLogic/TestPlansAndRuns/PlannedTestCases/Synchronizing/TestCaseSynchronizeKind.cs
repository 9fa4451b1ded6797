using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing
{
	/// <summary>
	/// For a syncronizing took what should be synchronized (only update template (e.g. change the caption),
	/// only update on the plantestcase (e.g. change the result caption) or both).
	/// </summary>
	public enum TestCaseSynchronizeKind
	{
		/// <summary>
		/// 0 changes only the template, 1 changes only the planned cases in test runs, and 2
		/// changes both. The values are explicit, so keep them stable when reordering.
		/// </summary>
		[LocalizableDescription("SR_TestCaseSynchronizeKind_OnlyTemplate", typeof(Resources))]
		OnlyTemplate = 0,

		[LocalizableDescription("SR_TestCaseSynchronizeKind_OnlyTestRuns", typeof(Resources))]
		OnlyTestRuns = 1,

		[LocalizableDescription("SR_TestCaseSynchronizeKind_All", typeof(Resources))]
		All = 2,

// Names the web server uses: template cases only, run cases only, or both.
		OnlyMissingResultsStatementsAndAttachments = OnlyTemplate,
		OnlyMissingAttachments = OnlyTestRuns,
		FrozenResultsFixedMissingResultsStatementsAndAttachments = All
	}
}
