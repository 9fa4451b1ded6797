/*
 * Carries the count of issues imported from the bug tracker.
 */
namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
	public class BugTrackerImportIntoTestCasesResult
	{
		public int ImportedIssuesCount { get; set; }
	}
}
