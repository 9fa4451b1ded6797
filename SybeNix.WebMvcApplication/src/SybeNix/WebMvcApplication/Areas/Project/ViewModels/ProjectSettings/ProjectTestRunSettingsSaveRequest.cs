/*
 * Carries the project's test-run settings as submitted. It holds a default name for new test runs
 * and a cumulation mode as a bare integer. It also holds switches for jump menus, timers,
 * reopening, editing, empty results and external tools. No member has an initializer, so strings
 * that are not bound stay null and flags that are not bound stay false.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestRunSettingsSaveRequest
{
	public string NewTestRunDefaultName { get; set; }

	/// <summary>
	/// This is a plain int with no range check in this type.
	/// </summary>
	public int TestRunCumulationMode { get; set; }

	public bool AllowFilteringDuringTestRun { get; set; }

	public bool AskFullTestRunsToClose { get; set; }

	public bool UseFlatTestRunJumpSelectorMenu { get; set; }

	public bool AllowStateIconsInTestRunWizardJumpSelectorMenu { get; set; }

	public bool ShowTestRunJumpSelectorMenu { get; set; }

	public bool TestRunAllowEmptyResults { get; set; }

	public bool AllowReopenTestRun { get; set; }

	public bool UseTestingTimer { get; set; }

	public bool CreateTestRunsWithWizard { get; set; }

	public bool ShowTestRunPromotedAttributesOnSeparateTab { get; set; }

	public string TestRunPromotedAttributesSeparateTabName { get; set; }

	public bool CanEditFinishedTestRuns { get; set; }

	public bool EnableExternalToolCallingDuringTestRuns { get; set; }

	public bool TestRunStoreOnlyWhenTestResultChanged { get; set; }

	public bool AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans { get; set; }

	public bool CanDeletePoolElementsThatHaveTestPlanReferences { get; set; }
}
