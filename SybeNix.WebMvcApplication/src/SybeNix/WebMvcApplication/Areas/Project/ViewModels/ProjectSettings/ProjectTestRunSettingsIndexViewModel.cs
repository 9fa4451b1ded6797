/*
 * Holds the test run settings shown for editing, together with the cumulation mode choices. Most
 * members are independent on/off switches. The strings default to empty rather than null.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestRunSettingsIndexViewModel
{
    public bool CanManageProjectSettings { get; set; }
    /// <summary>
    /// Stored as an int so it can be matched against the Id of the entries in
    /// TestRunCumulationModeOptions.
    /// </summary>
    public int TestRunCumulationMode { get; set; }
    public List<ProjectTestRunCumulationModeOptionViewModel> TestRunCumulationModeOptions { get; set; } = new();
    public bool AllowFilteringDuringTestRun { get; set; }
    public bool AskFullTestRunsToClose { get; set; }
    public bool UseFlatTestRunJumpSelectorMenu { get; set; }
    public bool AllowStateIconsInTestRunWizardJumpSelectorMenu { get; set; }
    public bool ShowTestRunJumpSelectorMenu { get; set; }
    public bool TestRunAllowEmptyResults { get; set; }
    public bool AllowReopenTestRun { get; set; }
    public bool UseTestingTimer { get; set; }
    public bool CreateTestRunsWithWizard { get; set; }
    public string NewTestRunDefaultName { get; set; } = string.Empty;
    /// <summary>
    /// Paired with the tab name below; the flag and the name are stored separately, and nothing
    /// here requires a name when the flag is set.
    /// </summary>
    public bool ShowTestRunPromotedAttributesOnSeparateTab { get; set; }
    public string TestRunPromotedAttributesSeparateTabName { get; set; } = string.Empty;
    public bool CanEditFinishedTestRuns { get; set; }
    public bool EnableExternalToolCallingDuringTestRuns { get; set; }
    public bool TestRunStoreOnlyWhenTestResultChanged { get; set; }
    public bool AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans { get; set; }
    public bool CanDeletePoolElementsThatHaveTestPlanReferences { get; set; }
}
