/*
 * Gathers everything the project settings overview page needs: project identity, permission flags
 * for each settings area, feature switches, and counts and validity flags that summarise each
 * area. Callers set plain values. Three members are computed from the others:
 * HasMaintenanceActions, CanOpenTestVariantsMaintenance and HasInformationItems. Because
 * HasMaintenanceActions reads CanOpenTestVariantsMaintenance, the test variant flags feed into
 * whether a maintenance section appears at all.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectSettingsIndexViewModel
{
    /// <summary>
    /// Initialised with null!, so a caller must assign it before use; the other strings default to
    /// empty.
    /// </summary>
    public string ProjectName { get; set; } = null!;
    public string ProjectUniqueId { get; set; } = string.Empty;
    public string ProjectUniqueIdShort { get; set; } = string.Empty;
    public string ProjectFolderPath { get; set; } = string.Empty;
    public bool CanManageCompanySignIn { get; set; }
    public bool CanRecalculateProjectValues { get; set; }
    public bool CanResetProjectUniqueId { get; set; }
    public bool CanAdjustInlineImageUrls { get; set; }
    public bool CanClearProjectCaches { get; set; }
    public bool CanDeleteUnusedInlineImages { get; set; }
    public bool CanApplySqlServerOptimizations { get; set; }
    public bool CanAdjustExampleProjectDateValues { get; set; }

    /// <summary>
    /// True as soon as one of the seven maintenance permission flags or the derived test variants
    /// maintenance flag is true. Example: all seven flags false, but CanViewTestVariants,
    /// CanOpenExperimentalTestVariants and RawUseTestVariants all true gives true. A new
    /// maintenance permission needs adding to this chain, or it will not count.
    /// </summary>
    public bool HasMaintenanceActions =>
        CanRecalculateProjectValues ||
        CanResetProjectUniqueId ||
        CanAdjustInlineImageUrls ||
        CanClearProjectCaches ||
        CanDeleteUnusedInlineImages ||
        CanApplySqlServerOptimizations ||
        CanAdjustExampleProjectDateValues ||
        CanOpenTestVariantsMaintenance;
    public bool CanViewUsers { get; set; }
    public bool CanViewPersonalSettings { get; set; }
    public bool CanInviteWebAccessUsers { get; set; }
    public bool CanViewAccessSettings { get; set; }
    public bool CanOpenServerAdminDashboard { get; set; }
    public bool IsServerAdministrationSetupRequired { get; set; }
    public bool IsUserManagementDisabled { get; set; }
    public bool IsSingleUserMode { get; set; }
    public bool CanViewProjectDescription { get; set; }
    public bool IsProjectDescriptionEmpty { get; set; }
    public bool CanViewTestEnvironments { get; set; }
    public bool CanViewTestResults { get; set; }
    public bool CanManageNotificationChannels { get; set; }
    public bool CanViewMailSettings { get; set; }
    public bool IsSmtpClientConfigured { get; set; }
    public bool CanViewEmailTexts { get; set; }
    public int EmailTextCount { get; set; }
    public bool CanViewBackup { get; set; }
    public bool CanViewProjectAttachments { get; set; }
    public int ProjectAttachmentCount { get; set; }
    public bool CanViewAttachmentSettings { get; set; }
    public int MaxAttachmentSizeMB { get; set; }
    public int AllowedAttachmentExtensionCount { get; set; }
    public bool CanViewDashboardSettings { get; set; }
    public bool ShowDashboard { get; set; }
    public bool CanViewTestRunSettings { get; set; }
    public bool UseTestingTimer { get; set; }
    public bool CanViewReportSettings { get; set; }
    /// <summary>
    /// Each settings area that reports data pairs a count with a separate validity flag; the two
    /// are set independently, and nothing here ties one to the other.
    /// </summary>
    public bool CanViewReleaseContexts { get; set; }
    public int ReleaseContextCount { get; set; }
    public bool ReleaseContextDataValid { get; set; }
    public bool CanViewChangeIntelligence { get; set; }
    public int ChangeManifestCount { get; set; }
    public int ChangeMappingCount { get; set; }
    public bool ChangeIntelligenceDataValid { get; set; }
    public bool CanViewAiTestPlanning { get; set; }
    public int AiTestPlanCount { get; set; }
    public bool AiTestPlanningDataValid { get; set; }
    public bool CanViewAiKnowledgeGuidelines { get; set; }
    public int AiKnowledgeGuidelineCount { get; set; }
    public bool AiKnowledgeGuidelinesDataValid { get; set; }
    public bool CanViewProjectGlossary { get; set; }
    public int ProjectGlossaryEntryCount { get; set; }
    public bool ProjectGlossaryDataValid { get; set; }
    public bool CanViewGuiSettings { get; set; }
    public bool CanViewUiSettings { get; set; }
    public bool CanViewTextModules { get; set; }
    public bool CanViewSystemSettings { get; set; }
    public bool PreventXss { get; set; }
    public bool RequirementsEnabled { get; set; }
    public bool TestContainersEnabled { get; set; }
    public bool CanViewDbStrings { get; set; }
    public bool CanViewAttributeStyles { get; set; }
    public bool HasAttributeStyles { get; set; }
    public bool CanViewProjectAttributes { get; set; }
    public int ProjectAttributeCount { get; set; }
    public bool CanViewAttributeDefaultStyles { get; set; }
    public bool AttributesEnabled { get; set; }
    public bool AttributeTabsEnabled { get; set; }
    public bool CanViewQuickTests { get; set; }
    public bool CanViewQuickStyles { get; set; }
    public bool CanManageQuickStyles { get; set; }
    public bool AllowQuickTestCases { get; set; }
    public bool HasQuickStyles { get; set; }
    public bool CanViewTestVariants { get; set; }
    public bool CanOpenExperimentalTestVariants { get; set; }
    /// <summary>
    /// Two test-variant switches are kept side by side; only RawUseTestVariants takes part in the
    /// maintenance check below.
    /// </summary>
    public bool RawUseTestVariants { get; set; }
    public bool UseTestVariants { get; set; }
    /// <summary>
    /// Needs all three flags. Example: CanViewTestVariants true, CanOpenExperimentalTestVariants
    /// true, RawUseTestVariants false gives false, even if UseTestVariants is true.
    /// </summary>
    public bool CanOpenTestVariantsMaintenance =>
        CanViewTestVariants &&
        CanOpenExperimentalTestVariants &&
        RawUseTestVariants;
    public bool CanViewWebUserTools { get; set; }
    public int WebUserToolCount { get; set; }
    public bool CanViewUserTools { get; set; }
    public int UserToolCount { get; set; }
    public bool CanShowExternalToolsEntry { get; set; }
    public bool CanViewExternalTools { get; set; }
    public bool IsExternalToolCallingEnabled { get; set; }
    public bool CanViewReviewSettings { get; set; }
    public bool CanOpenExperimentalReviews { get; set; }
    public bool CanViewBugTrackerSettings { get; set; }
    public bool IsBugTrackerEnabled { get; set; }
    public bool IsBugTrackerCommentImportEnabled { get; set; }
    public bool CanImportBugTrackerTestCases { get; set; }
    public bool CanRefreshBugTrackerStatus { get; set; }
    public bool CanImportBugTrackerComments { get; set; }
    public bool CanShowLastBugTrackerCommentImportResult { get; set; }

    /// <summary>
    /// InformationItems starts as an empty list, so this stays false until items are added.
    /// </summary>
    public bool HasInformationItems => InformationItems.Count > 0;

    public List<ProjectSettingsInformationItemViewModel> InformationItems { get; set; } = new();
}
