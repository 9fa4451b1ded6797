/*
 * Carries a project's web UI presentation settings as one immutable value: the experience profile,
 * names for the tree's root and workbook nodes, the text editor mode, and a set of display and
 * feature switches.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.WebExperience;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings
{
    /// <summary>
    /// As a positional sealed record it compares by value, and a change means copying it with a
    /// with-expression. Callers may omit the parameters from ShowWindowsWebLinks onward: web links
    /// then default to shown, while the nullable switches and TrashRetentionDays default to null,
    /// which the record keeps distinct from false or zero.
    /// </summary>
    public sealed record ProjectPresentationUiSettings(
        ProjectWebExperienceProfile WebClientExperienceProfile,
        bool ShowNumbersInTree,
        string TestPlanRootNodeName,
        string TestUnitRootNodeName,
        string RequirementRootNodeName,
        string WorkbookNodeName,
        bool PrefixCopyText,
        bool ShowTestCaseIds,
        bool TestContainersEnabled,
        bool? RequirementsEnabled,
        bool RequirementFoldersEnabled,
        bool ShowAdditionalColumns,
        bool EnableTestCaseDependencies,
        bool ShowChainedItems,
        bool ShowDetailTabs,
        bool ShowTestCaseAdvancedFields,
        bool ShowTestCasePrerequisites,
        bool ShowTestCaseSteps,
        bool ShowTestCaseExpectedResults,
        Runtime.Code.BusinessLogic.Projects.Settings.TextEditorMode TextEditorMode,
        bool UseSpellchecking,
        bool IsHtmlEditorToolbarVisible,
        bool AllowHtmlEditorToolbarFontChange,
        bool ShowWindowsWebLinks = true,
        bool? ExploratoryTestingEnabled = null,
        bool? ReferenceBaselinesEnabled = null,
        bool? ReusableTestStepsEnabled = null,
        bool? LibraryHealthEnabled = null,
        bool? CommentsEnabled = null,
        int? TrashRetentionDays = null);
}
