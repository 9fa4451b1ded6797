namespace SybeNix.WebMvcApplication.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class WebUiRes {

        public static string UiEmailTextTemplates_Manual {
            get {
                return ResourceManager.GetString("UiEmailTextTemplates_Manual", resourceCulture);
            }
        }
        
        public static string UiNewEmailTextTemplate_Manual {
            get {
                return ResourceManager.GetString("UiNewEmailTextTemplate_Manual", resourceCulture);
            }
        }
        
        public static string UiDeleteEmailTextTemplate_Manual {
            get {
                return ResourceManager.GetString("UiDeleteEmailTextTemplate_Manual", resourceCulture);
            }
        }
        
        public static string UiTheSelectedEmailTextTemplateWillBeDeleted_Manual {
            get {
                return ResourceManager.GetString("UiTheSelectedEmailTextTemplateWillBeDeleted_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectWideEmailTextTemplatesDescription_Manual {
            get {
                return ResourceManager.GetString("UiProjectWideEmailTextTemplatesDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiNoEmailTextTemplatesAvailable_Manual {
            get {
                return ResourceManager.GetString("UiNoEmailTextTemplatesAvailable_Manual", resourceCulture);
            }
        }
        
        public static string UiOneEmailTextTemplateAvailable_Manual {
            get {
                return ResourceManager.GetString("UiOneEmailTextTemplateAvailable_Manual", resourceCulture);
            }
        }
        
        public static string UiEmailTextTemplatesAvailable_Manual {
            get {
                return ResourceManager.GetString("UiEmailTextTemplatesAvailable_Manual", resourceCulture);
            }
        }
        
        public static string UiAnEmailTextTemplateWithThisNameAlreadyExists_Manual {
            get {
                return ResourceManager.GetString("UiAnEmailTextTemplateWithThisNameAlreadyExists_Manual", resourceCulture);
            }
        }
        
        public static string UiTheEmailTextTemplateWasNotFound_Manual {
            get {
                return ResourceManager.GetString("UiTheEmailTextTemplateWasNotFound_Manual", resourceCulture);
            }
        }
        
        public static string UiTemplatesForEmailSubjectAndBody_Manual {
            get {
                return ResourceManager.GetString("UiTemplatesForEmailSubjectAndBody_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectWideTextModulesForHtmlAndMarkdownEditors_Manual {
            get {
                return ResourceManager.GetString("UiProjectWideTextModulesForHtmlAndMarkdownEditors_Manual", resourceCulture);
            }
        }
        
        public static string UiNewTextModule_Manual {
            get {
                return ResourceManager.GetString("UiNewTextModule_Manual", resourceCulture);
            }
        }
        
        public static string UiDeleteTextModule_Manual {
            get {
                return ResourceManager.GetString("UiDeleteTextModule_Manual", resourceCulture);
            }
        }
        
        public static string UiTheSelectedTextModuleWillBeDeleted_Manual {
            get {
                return ResourceManager.GetString("UiTheSelectedTextModuleWillBeDeleted_Manual", resourceCulture);
            }
        }
        
        public static string UiNoTextModulesAvailable_Manual {
            get {
                return ResourceManager.GetString("UiNoTextModulesAvailable_Manual", resourceCulture);
            }
        }
        
        public static string UiSelectAValidTextModuleCategory_Manual {
            get {
                return ResourceManager.GetString("UiSelectAValidTextModuleCategory_Manual", resourceCulture);
            }
        }
        
        public static string UiATextModuleWithThisNameAlreadyExists_Manual {
            get {
                return ResourceManager.GetString("UiATextModuleWithThisNameAlreadyExists_Manual", resourceCulture);
            }
        }
        
        public static string UiTheReviewEmailTextStateIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheReviewEmailTextStateIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiTheReviewEmailTextSubjectIsRequired_Manual {
            get {
                return ResourceManager.GetString("UiTheReviewEmailTextSubjectIsRequired_Manual", resourceCulture);
            }
        }
        
        public static string UiTheReviewEmailTextContentIsRequired_Manual {
            get {
                return ResourceManager.GetString("UiTheReviewEmailTextContentIsRequired_Manual", resourceCulture);
            }
        }
        
        public static string UiTheSelectedReviewEmailTextWillBeDeleted_Manual {
            get {
                return ResourceManager.GetString("UiTheSelectedReviewEmailTextWillBeDeleted_Manual", resourceCulture);
            }
        }
        
        public static string UiText0SelectedReviewEmailTextsWillBeDeleted_Manual {
            get {
                return ResourceManager.GetString("UiText0SelectedReviewEmailTextsWillBeDeleted_Manual", resourceCulture);
            }
        }
        
        public static string UiReportSettings_Manual {
            get {
                return ResourceManager.GetString("UiReportSettings_Manual", resourceCulture);
            }
        }
        
        public static string UiReportBranding_Manual {
            get {
                return ResourceManager.GetString("UiReportBranding_Manual", resourceCulture);
            }
        }
        
        public static string UiReportSettingsDescription_Manual {
            get {
                return ResourceManager.GetString("UiReportSettingsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiReportLogoAndStandardFooterName_Manual {
            get {
                return ResourceManager.GetString("UiReportLogoAndStandardFooterName_Manual", resourceCulture);
            }
        }
        
        public static string UiCompanyLogo_Manual {
            get {
                return ResourceManager.GetString("UiCompanyLogo_Manual", resourceCulture);
            }
        }
        
        public static string UiSelectReportLogo_Manual {
            get {
                return ResourceManager.GetString("UiSelectReportLogo_Manual", resourceCulture);
            }
        }
        
        public static string UiRemoveStoredReportLogo_Manual {
            get {
                return ResourceManager.GetString("UiRemoveStoredReportLogo_Manual", resourceCulture);
            }
        }
        
        public static string UiRemoveStoredReportLogoConfirmText_Manual {
            get {
                return ResourceManager.GetString("UiRemoveStoredReportLogoConfirmText_Manual", resourceCulture);
            }
        }
        
        public static string UiNoCompanyLogoConfigured_Manual {
            get {
                return ResourceManager.GetString("UiNoCompanyLogoConfigured_Manual", resourceCulture);
            }
        }
        
        public static string UiCompanyLogoHint_Manual {
            get {
                return ResourceManager.GetString("UiCompanyLogoHint_Manual", resourceCulture);
            }
        }
        
        public static string UiStandardReportFooterName_Manual {
            get {
                return ResourceManager.GetString("UiStandardReportFooterName_Manual", resourceCulture);
            }
        }
        
        public static string UiStandardReportFooterNameHint_Manual {
            get {
                return ResourceManager.GetString("UiStandardReportFooterNameHint_Manual", resourceCulture);
            }
        }
        
        public static string UiReportSettingsSaved_Manual {
            get {
                return ResourceManager.GetString("UiReportSettingsSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiReportSettingsRefreshed_Manual {
            get {
                return ResourceManager.GetString("UiReportSettingsRefreshed_Manual", resourceCulture);
            }
        }
        
        public static string UiTheReportSettingsCouldNotBeLoaded_Manual {
            get {
                return ResourceManager.GetString("UiTheReportSettingsCouldNotBeLoaded_Manual", resourceCulture);
            }
        }
        
        public static string UiReportLogoRemoved_Manual {
            get {
                return ResourceManager.GetString("UiReportLogoRemoved_Manual", resourceCulture);
            }
        }
        
        public static string UiTheReportSettingsCouldNotBeSaved_Manual {
            get {
                return ResourceManager.GetString("UiTheReportSettingsCouldNotBeSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiTheSelectedReportLogoIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheSelectedReportLogoIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiTheSelectedReportLogoIsTooLarge_Manual {
            get {
                return ResourceManager.GetString("UiTheSelectedReportLogoIsTooLarge_Manual", resourceCulture);
            }
        }
        
        public static string UiTheReportLogoFileCouldNotBeRead_Manual {
            get {
                return ResourceManager.GetString("UiTheReportLogoFileCouldNotBeRead_Manual", resourceCulture);
            }
        }
        
        public static string UiReportSettingsCanBeChangedByProjectManagers_Manual {
            get {
                return ResourceManager.GetString("UiReportSettingsCanBeChangedByProjectManagers_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardSettings_Manual {
            get {
                return ResourceManager.GetString("UiDashboardSettings_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardDefaults_Manual {
            get {
                return ResourceManager.GetString("UiDashboardDefaults_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardDefaultsForProjectAndTestRuns_Manual {
            get {
                return ResourceManager.GetString("UiDashboardDefaultsForProjectAndTestRuns_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardsAreEnabledForThisProject_Manual {
            get {
                return ResourceManager.GetString("UiDashboardsAreEnabledForThisProject_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardsAreDisabledForThisProject_Manual {
            get {
                return ResourceManager.GetString("UiDashboardsAreDisabledForThisProject_Manual", resourceCulture);
            }
        }
        
        public static string UiResetDashboardDefaults_Manual {
            get {
                return ResourceManager.GetString("UiResetDashboardDefaults_Manual", resourceCulture);
            }
        }
        
        public static string UiLayout_Manual {
            get {
                return ResourceManager.GetString("UiLayout_Manual", resourceCulture);
            }
        }
        
        public static string UiResetLayout_Manual {
            get {
                return ResourceManager.GetString("UiResetLayout_Manual", resourceCulture);
            }
        }
        
        public static string UiExportLayout_Manual {
            get {
                return ResourceManager.GetString("UiExportLayout_Manual", resourceCulture);
            }
        }
        
        public static string UiImportLayout_Manual {
            get {
                return ResourceManager.GetString("UiImportLayout_Manual", resourceCulture);
            }
        }
        
        public static string UiTheDashboardLayoutFileIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheDashboardLayoutFileIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiResetChildEnvironmentSettings_Manual {
            get {
                return ResourceManager.GetString("UiResetChildEnvironmentSettings_Manual", resourceCulture);
            }
        }
        
        public static string UiResetChildQuickStyleDefaults_Manual {
            get {
                return ResourceManager.GetString("UiResetChildQuickStyleDefaults_Manual", resourceCulture);
            }
        }
        
        public static string UiResetChildQuickStyleDefaultsConfirmText_Manual {
            get {
                return ResourceManager.GetString("UiResetChildQuickStyleDefaultsConfirmText_Manual", resourceCulture);
            }
        }
        
        public static string UiChildQuickStyleDefaultsReset_Manual {
            get {
                return ResourceManager.GetString("UiChildQuickStyleDefaultsReset_Manual", resourceCulture);
            }
        }
        
        public static string UiChildEnvironmentSettingsWillBeResetOnSave_Manual {
            get {
                return ResourceManager.GetString("UiChildEnvironmentSettingsWillBeResetOnSave_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardSettingsSaved_Manual {
            get {
                return ResourceManager.GetString("UiDashboardSettingsSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardSettingsRefreshed_Manual {
            get {
                return ResourceManager.GetString("UiDashboardSettingsRefreshed_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardDefaultsResetToStandard_Manual {
            get {
                return ResourceManager.GetString("UiDashboardDefaultsResetToStandard_Manual", resourceCulture);
            }
        }
        
        public static string UiTheDashboardSettingsCouldNotBeSaved_Manual {
            get {
                return ResourceManager.GetString("UiTheDashboardSettingsCouldNotBeSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiTheDashboardSettingsCouldNotBeLoaded_Manual {
            get {
                return ResourceManager.GetString("UiTheDashboardSettingsCouldNotBeLoaded_Manual", resourceCulture);
            }
        }
        
        public static string UiTheDashboardUsageValueIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheDashboardUsageValueIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardSettingsCanBeChangedByProjectManagers_Manual {
            get {
                return ResourceManager.GetString("UiDashboardSettingsCanBeChangedByProjectManagers_Manual", resourceCulture);
            }
        }
        
        public static string UiTestContainer_Manual {
            get {
                return ResourceManager.GetString("UiTestContainer_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardSettingProjectHelp_Manual {
            get {
                return ResourceManager.GetString("UiDashboardSettingProjectHelp_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardSettingTestContainerHelp_Manual {
            get {
                return ResourceManager.GetString("UiDashboardSettingTestContainerHelp_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardSettingTestEnvironmentHelp_Manual {
            get {
                return ResourceManager.GetString("UiDashboardSettingTestEnvironmentHelp_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardSettingTestPlanHelp_Manual {
            get {
                return ResourceManager.GetString("UiDashboardSettingTestPlanHelp_Manual", resourceCulture);
            }
        }
        
        public static string UiDashboardSettingTestRunHelp_Manual {
            get {
                return ResourceManager.GetString("UiDashboardSettingTestRunHelp_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunSettings_Manual {
            get {
                return ResourceManager.GetString("UiTestRunSettings_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunSettingsTimerAndAssistant_Manual {
            get {
                return ResourceManager.GetString("UiTestRunSettingsTimerAndAssistant_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunSettingsTimerIsDisabled_Manual {
            get {
                return ResourceManager.GetString("UiTestRunSettingsTimerIsDisabled_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunCreation_Manual {
            get {
                return ResourceManager.GetString("UiTestRunCreation_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunAssistant_Manual {
            get {
                return ResourceManager.GetString("UiTestRunAssistant_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunResultsAndCumulation_Manual {
            get {
                return ResourceManager.GetString("UiTestRunResultsAndCumulation_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunAdvancedBehavior_Manual {
            get {
                return ResourceManager.GetString("UiTestRunAdvancedBehavior_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunSettingsCreationDescription_Manual {
            get {
                return ResourceManager.GetString("UiTestRunSettingsCreationDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunSettingsAssistantDescription_Manual {
            get {
                return ResourceManager.GetString("UiTestRunSettingsAssistantDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunSettingsResultsDescription_Manual {
            get {
                return ResourceManager.GetString("UiTestRunSettingsResultsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunSettingsAdvancedDescription_Manual {
            get {
                return ResourceManager.GetString("UiTestRunSettingsAdvancedDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunSettingsSaved_Manual {
            get {
                return ResourceManager.GetString("UiTestRunSettingsSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunSettingsRefreshed_Manual {
            get {
                return ResourceManager.GetString("UiTestRunSettingsRefreshed_Manual", resourceCulture);
            }
        }
        
        public static string UiTheTestRunSettingsCouldNotBeSaved_Manual {
            get {
                return ResourceManager.GetString("UiTheTestRunSettingsCouldNotBeSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiTheTestRunSettingsCouldNotBeLoaded_Manual {
            get {
                return ResourceManager.GetString("UiTheTestRunSettingsCouldNotBeLoaded_Manual", resourceCulture);
            }
        }
        
        public static string UiTheTestRunCumulationModeIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheTestRunCumulationModeIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiTestRunSettingsCanBeChangedByProjectManagers_Manual {
            get {
                return ResourceManager.GetString("UiTestRunSettingsCanBeChangedByProjectManagers_Manual", resourceCulture);
            }
        }
        
        public static string UiGuiSettings_Manual {
            get {
                return ResourceManager.GetString("UiGuiSettings_Manual", resourceCulture);
            }
        }
        
        public static string UiGuiSettingsDescription_Manual {
            get {
                return ResourceManager.GetString("UiGuiSettingsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiGuiVisibilityRolesForWindowsClient_Manual {
            get {
                return ResourceManager.GetString("UiGuiVisibilityRolesForWindowsClient_Manual", resourceCulture);
            }
        }
        
        public static string UiDisplayAndEditorSettings_Manual {
            get {
                return ResourceManager.GetString("UiDisplayAndEditorSettings_Manual", resourceCulture);
            }
        }
        
        public static string UiNavigationModulesAndEditorRules_Manual {
            get {
                return ResourceManager.GetString("UiNavigationModulesAndEditorRules_Manual", resourceCulture);
            }
        }
        
        public static string UiRequirementsAndTestContainersAreActive_Manual {
            get {
                return ResourceManager.GetString("UiRequirementsAndTestContainersAreActive_Manual", resourceCulture);
            }
        }
        
        public static string UiDisplayAndEditorSettingsSaved_Manual {
            get {
                return ResourceManager.GetString("UiDisplayAndEditorSettingsSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiDisplayAndEditorSettingsRefreshed_Manual {
            get {
                return ResourceManager.GetString("UiDisplayAndEditorSettingsRefreshed_Manual", resourceCulture);
            }
        }
        
        public static string UiTheDisplayAndEditorSettingsCouldNotBeSaved_Manual {
            get {
                return ResourceManager.GetString("UiTheDisplayAndEditorSettingsCouldNotBeSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiTheDisplayAndEditorSettingsCouldNotBeLoaded_Manual {
            get {
                return ResourceManager.GetString("UiTheDisplayAndEditorSettingsCouldNotBeLoaded_Manual", resourceCulture);
            }
        }
        
        public static string UiTheTextEditorModeIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheTextEditorModeIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiDisplayAndEditorSettingsCanBeChangedByProjectManagers_Manual {
            get {
                return ResourceManager.GetString("UiDisplayAndEditorSettingsCanBeChangedByProjectManagers_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectDescription_Manual {
            get {
                return ResourceManager.GetString("UiProjectDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectDescriptionDescription_Manual {
            get {
                return ResourceManager.GetString("UiProjectDescriptionDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectDescriptionSaved_Manual {
            get {
                return ResourceManager.GetString("UiProjectDescriptionSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectDescriptionRefreshed_Manual {
            get {
                return ResourceManager.GetString("UiProjectDescriptionRefreshed_Manual", resourceCulture);
            }
        }
        
        public static string UiTheProjectDescriptionCouldNotBeSaved_Manual {
            get {
                return ResourceManager.GetString("UiTheProjectDescriptionCouldNotBeSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiTheProjectDescriptionCouldNotBeLoaded_Manual {
            get {
                return ResourceManager.GetString("UiTheProjectDescriptionCouldNotBeLoaded_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectDescriptionCanBeChangedByProjectManagers_Manual {
            get {
                return ResourceManager.GetString("UiProjectDescriptionCanBeChangedByProjectManagers_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectDescriptionConfigured_Manual {
            get {
                return ResourceManager.GetString("UiProjectDescriptionConfigured_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectDescriptionForProjectInformation_Manual {
            get {
                return ResourceManager.GetString("UiProjectDescriptionForProjectInformation_Manual", resourceCulture);
            }
        }
        
        public static string UiCurrentEditorMode_Manual {
            get {
                return ResourceManager.GetString("UiCurrentEditorMode_Manual", resourceCulture);
            }
        }
        
        public static string UiRawMarkdown_Manual {
            get {
                return ResourceManager.GetString("UiRawMarkdown_Manual", resourceCulture);
            }
        }
        
        public static string UiSystemSettings_Manual {
            get {
                return ResourceManager.GetString("UiSystemSettings_Manual", resourceCulture);
            }
        }
        
        public static string UiSystemSettingsDescription_Manual {
            get {
                return ResourceManager.GetString("UiSystemSettingsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiSecurityPermissionsPerformanceAndResources_Manual {
            get {
                return ResourceManager.GetString("UiSecurityPermissionsPerformanceAndResources_Manual", resourceCulture);
            }
        }
        
        public static string UiXssProtectionIsActive_Manual {
            get {
                return ResourceManager.GetString("UiXssProtectionIsActive_Manual", resourceCulture);
            }
        }
        
        public static string UiSecurityAndPermissions_Manual {
            get {
                return ResourceManager.GetString("UiSecurityAndPermissions_Manual", resourceCulture);
            }
        }
        
        public static string UiSecurityAndPermissionsDescription_Manual {
            get {
                return ResourceManager.GetString("UiSecurityAndPermissionsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiPerformanceAndResources_Manual {
            get {
                return ResourceManager.GetString("UiPerformanceAndResources_Manual", resourceCulture);
            }
        }
        
        public static string UiPerformanceAndResourcesDescription_Manual {
            get {
                return ResourceManager.GetString("UiPerformanceAndResourcesDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiAlternativeResourcesFolderPathWebHelp_Manual {
            get {
                return ResourceManager.GetString("UiAlternativeResourcesFolderPathWebHelp_Manual", resourceCulture);
            }
        }
        
        public static string UiAlternativeConnectionStringHandling_Manual {
            get {
                return ResourceManager.GetString("UiAlternativeConnectionStringHandling_Manual", resourceCulture);
            }
        }
        
        public static string UiKeepExistingAlternativeConnectionString_Manual {
            get {
                return ResourceManager.GetString("UiKeepExistingAlternativeConnectionString_Manual", resourceCulture);
            }
        }
        
        public static string UiReplaceAlternativeConnectionString_Manual {
            get {
                return ResourceManager.GetString("UiReplaceAlternativeConnectionString_Manual", resourceCulture);
            }
        }
        
        public static string UiClearAlternativeConnectionString_Manual {
            get {
                return ResourceManager.GetString("UiClearAlternativeConnectionString_Manual", resourceCulture);
            }
        }
        
        public static string UiAlternativeConnectionStringIsStored_Manual {
            get {
                return ResourceManager.GetString("UiAlternativeConnectionStringIsStored_Manual", resourceCulture);
            }
        }
        
        public static string UiNoAlternativeConnectionStringStored_Manual {
            get {
                return ResourceManager.GetString("UiNoAlternativeConnectionStringStored_Manual", resourceCulture);
            }
        }
        
        public static string UiAlternativeConnectionStringIsNeverShownInTheBrowser_Manual {
            get {
                return ResourceManager.GetString("UiAlternativeConnectionStringIsNeverShownInTheBrowser_Manual", resourceCulture);
            }
        }
        
        public static string UiTheAlternativeConnectionStringModeIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheAlternativeConnectionStringModeIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiTheAlternativeConnectionStringIsRequired_Manual {
            get {
                return ResourceManager.GetString("UiTheAlternativeConnectionStringIsRequired_Manual", resourceCulture);
            }
        }
        
        public static string UiSystemSettingsSaved_Manual {
            get {
                return ResourceManager.GetString("UiSystemSettingsSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiSystemSettingsRefreshed_Manual {
            get {
                return ResourceManager.GetString("UiSystemSettingsRefreshed_Manual", resourceCulture);
            }
        }
        
        public static string UiTheSystemSettingsCouldNotBeSaved_Manual {
            get {
                return ResourceManager.GetString("UiTheSystemSettingsCouldNotBeSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiTheSystemSettingsCouldNotBeLoaded_Manual {
            get {
                return ResourceManager.GetString("UiTheSystemSettingsCouldNotBeLoaded_Manual", resourceCulture);
            }
        }
        
        public static string UiSystemSettingsCanBeChangedByProjectManagers_Manual {
            get {
                return ResourceManager.GetString("UiSystemSettingsCanBeChangedByProjectManagers_Manual", resourceCulture);
            }
        }
        
        public static string UiLogChanges_Manual {
            get {
                return ResourceManager.GetString("UiLogChanges_Manual", resourceCulture);
            }
        }
        
        public static string UiChangeLogWebHelp_Manual {
            get {
                return ResourceManager.GetString("UiChangeLogWebHelp_Manual", resourceCulture);
            }
        }
        
        public static string UiShowChangeLog_Manual {
            get {
                return ResourceManager.GetString("UiShowChangeLog_Manual", resourceCulture);
            }
        }
        
        public static string UiClearChangeLog_Manual {
            get {
                return ResourceManager.GetString("UiClearChangeLog_Manual", resourceCulture);
            }
        }
        
        public static string UiChangeLogCleared_Manual {
            get {
                return ResourceManager.GetString("UiChangeLogCleared_Manual", resourceCulture);
            }
        }
        
        public static string UiTheChangeLogCouldNotBeLoaded_Manual {
            get {
                return ResourceManager.GetString("UiTheChangeLogCouldNotBeLoaded_Manual", resourceCulture);
            }
        }
        
        public static string UiTheChangeLogCouldNotBeCleared_Manual {
            get {
                return ResourceManager.GetString("UiTheChangeLogCouldNotBeCleared_Manual", resourceCulture);
            }
        }
        
        public static string UiNavigationAndTree_Manual {
            get {
                return ResourceManager.GetString("UiNavigationAndTree_Manual", resourceCulture);
            }
        }
        
        public static string UiNavigationAndTreeDescription_Manual {
            get {
                return ResourceManager.GetString("UiNavigationAndTreeDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiModulesAndRelations_Manual {
            get {
                return ResourceManager.GetString("UiModulesAndRelations_Manual", resourceCulture);
            }
        }
        
        public static string UiModulesAndRelationsDescription_Manual {
            get {
                return ResourceManager.GetString("UiModulesAndRelationsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiEditorsAndDetailViews_Manual {
            get {
                return ResourceManager.GetString("UiEditorsAndDetailViews_Manual", resourceCulture);
            }
        }
        
        public static string UiEditorsAndDetailViewsDescription_Manual {
            get {
                return ResourceManager.GetString("UiEditorsAndDetailViewsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiRequirementFoldersDependOnRequirements_Manual {
            get {
                return ResourceManager.GetString("UiRequirementFoldersDependOnRequirements_Manual", resourceCulture);
            }
        }
        
        public static string UiToolbarFontChangeDependsOnToolbar_Manual {
            get {
                return ResourceManager.GetString("UiToolbarFontChangeDependsOnToolbar_Manual", resourceCulture);
            }
        }
        
        public static string UiWindowsGuiVisibilityMatrix_Manual {
            get {
                return ResourceManager.GetString("UiWindowsGuiVisibilityMatrix_Manual", resourceCulture);
            }
        }
        
        public static string UiGuiElement_Manual {
            get {
                return ResourceManager.GetString("UiGuiElement_Manual", resourceCulture);
            }
        }
        
        public static string UiVisibleForRole_Manual {
            get {
                return ResourceManager.GetString("UiVisibleForRole_Manual", resourceCulture);
            }
        }
        
        public static string UiDefaultRole_Manual {
            get {
                return ResourceManager.GetString("UiDefaultRole_Manual", resourceCulture);
            }
        }
        
        public static string UiResetGuiSettings_Manual {
            get {
                return ResourceManager.GetString("UiResetGuiSettings_Manual", resourceCulture);
            }
        }
        
        public static string UiGuiSettingsSaved_Manual {
            get {
                return ResourceManager.GetString("UiGuiSettingsSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiGuiSettingsReset_Manual {
            get {
                return ResourceManager.GetString("UiGuiSettingsReset_Manual", resourceCulture);
            }
        }
        
        public static string UiTheGuiSettingsCouldNotBeSaved_Manual {
            get {
                return ResourceManager.GetString("UiTheGuiSettingsCouldNotBeSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiTheGuiSettingElementIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheGuiSettingElementIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiTheGuiSettingRoleIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheGuiSettingRoleIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiGuiSettingsCanBeChangedByProjectManagers_Manual {
            get {
                return ResourceManager.GetString("UiGuiSettingsCanBeChangedByProjectManagers_Manual", resourceCulture);
            }
        }
        
        public static string UiTheGuiSettingsWillBeReset_Manual {
            get {
                return ResourceManager.GetString("UiTheGuiSettingsWillBeReset_Manual", resourceCulture);
            }
        }
        
        public static string UiDatabaseStrings_Manual {
            get {
                return ResourceManager.GetString("UiDatabaseStrings_Manual", resourceCulture);
            }
        }
        
        public static string UiDatabaseStringsDescription_Manual {
            get {
                return ResourceManager.GetString("UiDatabaseStringsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiDatabaseStringOverridesForLocalizedRuntimeTexts_Manual {
            get {
                return ResourceManager.GetString("UiDatabaseStringOverridesForLocalizedRuntimeTexts_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectDatabaseStringOverrides_Manual {
            get {
                return ResourceManager.GetString("UiProjectDatabaseStringOverrides_Manual", resourceCulture);
            }
        }
        
        public static string UiValueEn_Manual {
            get {
                return ResourceManager.GetString("UiValueEn_Manual", resourceCulture);
            }
        }
    }
}
