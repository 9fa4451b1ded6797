namespace SybeNix.WebMvcApplication.Localization {
    public partial class WebUiRes {

        public static string UiEnvironmentSettingsInheritedFromParent_Manual {
            get {
                return ResourceManager.GetString("UiEnvironmentSettingsInheritedFromParent_Manual", resourceCulture);
            }
        }
        
        public static string UiEnvironmentsCanBeEnabledOrDisabled_466157F5 {
            get {
                return ResourceManager.GetString("UiEnvironmentsCanBeEnabledOrDisabled_466157F5", resourceCulture);
            }
        }
        
        public static string UiErrorImportingBugTrackerFeedback_8DC5144F {
            get {
                return ResourceManager.GetString("UiErrorImportingBugTrackerFeedback_8DC5144F", resourceCulture);
            }
        }
        
        public static string UiErrorRefreshingBugTrackerStatus_AAB48B74 {
            get {
                return ResourceManager.GetString("UiErrorRefreshingBugTrackerStatus_AAB48B74", resourceCulture);
            }
        }
        
        public static string UiEstimatedDuration_328B0A57 {
            get {
                return ResourceManager.GetString("UiEstimatedDuration_328B0A57", resourceCulture);
            }
        }
        
        public static string UiEstimatedDurationInMinutes_87B96F60 {
            get {
                return ResourceManager.GetString("UiEstimatedDurationInMinutes_87B96F60", resourceCulture);
            }
        }
        
        public static string UiExcelDocument_9E675288 {
            get {
                return ResourceManager.GetString("UiExcelDocument_9E675288", resourceCulture);
            }
        }
        
        public static string UiExcelImport_0C2716BA {
            get {
                return ResourceManager.GetString("UiExcelImport_0C2716BA", resourceCulture);
            }
        }
        
        public static string UiExcelImportCompleted_C45C1254 {
            get {
                return ResourceManager.GetString("UiExcelImportCompleted_C45C1254", resourceCulture);
            }
        }
        
        public static string UiExecuted_2BE781DE {
            get {
                return ResourceManager.GetString("UiExecuted_2BE781DE", resourceCulture);
            }
        }
        
        public static string UiExistingApiKeys_107B4F2E {
            get {
                return ResourceManager.GetString("UiExistingApiKeys_107B4F2E", resourceCulture);
            }
        }
        
        public static string UiExistingChapters_2B905DDE {
            get {
                return ResourceManager.GetString("UiExistingChapters_2B905DDE", resourceCulture);
            }
        }
        
        public static string UiExpandAll_18EDC4B1 {
            get {
                return ResourceManager.GetString("UiExpandAll_18EDC4B1", resourceCulture);
            }
        }
        
        public static string UiExpandAll_DC38B1BA {
            get {
                return ResourceManager.GetString("UiExpandAll_DC38B1BA", resourceCulture);
            }
        }

        public static string UiExpandNavigation_Manual {
            get {
                return ResourceManager.GetString("UiExpandNavigation_Manual", resourceCulture);
            }
        }
        
        public static string UiExpectedResults_4F95E6DC {
            get {
                return ResourceManager.GetString("UiExpectedResults_4F95E6DC", resourceCulture);
            }
        }
        
        public static string UiExpiration_ADD3646E {
            get {
                return ResourceManager.GetString("UiExpiration_ADD3646E", resourceCulture);
            }
        }
        
        public static string UiExpirationOptional_C11491E4 {
            get {
                return ResourceManager.GetString("UiExpirationOptional_C11491E4", resourceCulture);
            }
        }
        
        public static string UiExpired_C9F3D9E1 {
            get {
                return ResourceManager.GetString("UiExpired_C9F3D9E1", resourceCulture);
            }
        }
        
        public static string UiExpires_B349D823 {
            get {
                return ResourceManager.GetString("UiExpires_B349D823", resourceCulture);
            }
        }
        
        public static string UiExpiresAtOptional_2BC52E1C {
            get {
                return ResourceManager.GetString("UiExpiresAtOptional_2BC52E1C", resourceCulture);
            }
        }
        
        public static string UiExport_D494F8F5 {
            get {
                return ResourceManager.GetString("UiExport_D494F8F5", resourceCulture);
            }
        }
        
        public static string UiExportCsv_A36A5287 {
            get {
                return ResourceManager.GetString("UiExportCsv_A36A5287", resourceCulture);
            }
        }
        
        public static string UiExportDashboardCsv_754C7FC4 {
            get {
                return ResourceManager.GetString("UiExportDashboardCsv_754C7FC4", resourceCulture);
            }
        }
        
        public static string UiExportDashboardExcel_754C7FC4 {
            get {
                return ResourceManager.GetString("UiExportDashboardExcel_754C7FC4", resourceCulture);
            }
        }

        public static string UiExportDashboardResultsExcel_Manual {
            get {
                return ResourceManager.GetString("UiExportDashboardResultsExcel_Manual", resourceCulture);
            }
        }

        public static string UiExportExcel_2D10D386 {
            get {
                return ResourceManager.GetString("UiExportExcel_2D10D386", resourceCulture);
            }
        }
        
        public static string UiExportFormat_D863E019 {
            get {
                return ResourceManager.GetString("UiExportFormat_D863E019", resourceCulture);
            }
        }
        
        public static string UiExportProgressExcel_17DD2CD6 {
            get {
                return ResourceManager.GetString("UiExportProgressExcel_17DD2CD6", resourceCulture);
            }
        }
        
        public static string UiExportReportDataZip_B3D415F3 {
            get {
                return ResourceManager.GetString("UiExportReportDataZip_B3D415F3", resourceCulture);
            }
        }
        
        public static string UiExportRequirementsReport_9A50DEE7 {
            get {
                return ResourceManager.GetString("UiExportRequirementsReport_9A50DEE7", resourceCulture);
            }
        }
        
        public static string UiExportTestLibraryAsExcel_5C33098F {
            get {
                return ResourceManager.GetString("UiExportTestLibraryAsExcel_5C33098F", resourceCulture);
            }
        }
        
        public static string UiExportTestUnitProgressCsv_3CD28FA3 {
            get {
                return ResourceManager.GetString("UiExportTestUnitProgressCsv_3CD28FA3", resourceCulture);
            }
        }
        
        public static string UiExportTestUnitProgressExcel_3CD28FA3 {
            get {
                return ResourceManager.GetString("UiExportTestUnitProgressExcel_3CD28FA3", resourceCulture);
            }
        }
        
        public static string UiExportTreeCsv_5DC5C9F2 {
            get {
                return ResourceManager.GetString("UiExportTreeCsv_5DC5C9F2", resourceCulture);
            }
        }
        
        public static string UiExportTreeExcel_5DC5C9F2 {
            get {
                return ResourceManager.GetString("UiExportTreeExcel_5DC5C9F2", resourceCulture);
            }
        }

        public static string UiPerformedTestsDashboardCsvDescription_Manual {
            get {
                return ResourceManager.GetString("UiPerformedTestsDashboardCsvDescription_Manual", resourceCulture);
            }
        }

        public static string UiPerformedTestsDashboardExcelDescription_Manual {
            get {
                return ResourceManager.GetString("UiPerformedTestsDashboardExcelDescription_Manual", resourceCulture);
            }
        }

        public static string UiPerformedTestsProgressExcelDescription_Manual {
            get {
                return ResourceManager.GetString("UiPerformedTestsProgressExcelDescription_Manual", resourceCulture);
            }
        }

        public static string UiPerformedTestsReportDataZipDescription_Manual {
            get {
                return ResourceManager.GetString("UiPerformedTestsReportDataZipDescription_Manual", resourceCulture);
            }
        }

        public static string UiPerformedTestsRootReportsDescription_Manual {
            get {
                return ResourceManager.GetString("UiPerformedTestsRootReportsDescription_Manual", resourceCulture);
            }
        }

        public static string UiPerformedTestsTreeCsvDescription_Manual {
            get {
                return ResourceManager.GetString("UiPerformedTestsTreeCsvDescription_Manual", resourceCulture);
            }
        }

        public static string UiPerformedTestsTreeExcelDescription_Manual {
            get {
                return ResourceManager.GetString("UiPerformedTestsTreeExcelDescription_Manual", resourceCulture);
            }
        }

        public static string UiExportWordDocument_7F761A03 {
            get {
                return ResourceManager.GetString("UiExportWordDocument_7F761A03", resourceCulture);
            }
        }
        
        public static string UiExternalProgram_DB078726 {
            get {
                return ResourceManager.GetString("UiExternalProgram_DB078726", resourceCulture);
            }
        }
        
        public static string UiExternalPrograms_27C1DAFF {
            get {
                return ResourceManager.GetString("UiExternalPrograms_27C1DAFF", resourceCulture);
            }
        }
        
        public static string UiExternalProgramsAreDisabledForThisProject_1D0FEAEE {
            get {
                return ResourceManager.GetString("UiExternalProgramsAreDisabledForThisProject_1D0FEAEE", resourceCulture);
            }
        }

        public static string UiExternalProgramConfiguration_Manual {
            get {
                return ResourceManager.GetString("UiExternalProgramConfiguration_Manual", resourceCulture);
            }
        }

        public static string UiExternalProgramConfigurationDescription_Manual {
            get {
                return ResourceManager.GetString("UiExternalProgramConfigurationDescription_Manual", resourceCulture);
            }
        }

        public static string UiExternalProgramCodingGuidelines_Manual {
            get {
                return ResourceManager.GetString("UiExternalProgramCodingGuidelines_Manual", resourceCulture);
            }
        }

        public static string UiExternalProgramsDisabledHint_Manual {
            get {
                return ResourceManager.GetString("UiExternalProgramsDisabledHint_Manual", resourceCulture);
            }
        }

        public static string UiExternalProgramsEnabledHint_Manual {
            get {
                return ResourceManager.GetString("UiExternalProgramsEnabledHint_Manual", resourceCulture);
            }
        }

        public static string UiEnableExternalPrograms_Manual {
            get {
                return ResourceManager.GetString("UiEnableExternalPrograms_Manual", resourceCulture);
            }
        }

        public static string UiExternalProgramSaved_3A5D631A {
            get {
                return ResourceManager.GetString("UiExternalProgramSaved_3A5D631A", resourceCulture);
            }
        }

        public static string UiExternalProgramSettingsUpdated_Manual {
            get {
                return ResourceManager.GetString("UiExternalProgramSettingsUpdated_Manual", resourceCulture);
            }
        }
        
        public static string UiExternalTicketsLinkedToThisRequirementChapter_7BBA4D17 {
            get {
                return ResourceManager.GetString("UiExternalTicketsLinkedToThisRequirementChapter_7BBA4D17", resourceCulture);
            }
        }
        
        public static string UiExternalToolsAreNotEnabledForThisTest_0C722B2D {
            get {
                return ResourceManager.GetString("UiExternalToolsAreNotEnabledForThisTest_0C722B2D", resourceCulture);
            }
        }

        public static string UiRunExternalProgram_Manual {
            get {
                return ResourceManager.GetString("UiRunExternalProgram_Manual", resourceCulture);
            }
        }

        public static string UiRunningExternalProgram_Manual {
            get {
                return ResourceManager.GetString("UiRunningExternalProgram_Manual", resourceCulture);
            }
        }

        public static string UiExternalProgramExecuted_Manual {
            get {
                return ResourceManager.GetString("UiExternalProgramExecuted_Manual", resourceCulture);
            }
        }

        public static string UiExternalProgramExecutionFailed_Manual {
            get {
                return ResourceManager.GetString("UiExternalProgramExecutionFailed_Manual", resourceCulture);
            }
        }

        public static string UiLocalBridgeRequiredForExternalTool_Manual {
            get {
                return ResourceManager.GetString("UiLocalBridgeRequiredForExternalTool_Manual", resourceCulture);
            }
        }

        public static string UiLocalBridgeLegacyExternalToolRequiresMigration_Manual {
            get {
                return ResourceManager.GetString("UiLocalBridgeLegacyExternalToolRequiresMigration_Manual", resourceCulture);
            }
        }

        public static string UiLocalBridgeExternalToolConfigurationInvalid_Manual {
            get {
                return ResourceManager.GetString("UiLocalBridgeExternalToolConfigurationInvalid_Manual", resourceCulture);
            }
        }

        public static string UiLocalBridgeExternalToolResultNotFound_Manual {
            get {
                return ResourceManager.GetString("UiLocalBridgeExternalToolResultNotFound_Manual", resourceCulture);
            }
        }

        public static string UiLocalBridgeTemplate_Manual {
            get {
                return ResourceManager.GetString("UiLocalBridgeTemplate_Manual", resourceCulture);
            }
        }

        public static string UiLocalBridgeTemplateReplaceConfirmation_Manual {
            get {
                return ResourceManager.GetString("UiLocalBridgeTemplateReplaceConfirmation_Manual", resourceCulture);
            }
        }

        public static string UiSaveTheCurrentTestCaseBeforeRunningExternalProgram_Manual {
            get {
                return ResourceManager.GetString("UiSaveTheCurrentTestCaseBeforeRunningExternalProgram_Manual", resourceCulture);
            }
        }

        public static string UiTheExternalProgramSettingsCouldNotBeSaved_Manual {
            get {
                return ResourceManager.GetString("UiTheExternalProgramSettingsCouldNotBeSaved_Manual", resourceCulture);
            }
        }

        public static string UiFailed_91A65916 {
            get {
                return ResourceManager.GetString("UiFailed_91A65916", resourceCulture);
            }
        }
        
        public static string UiFailedIssues_E8CDC54F {
            get {
                return ResourceManager.GetString("UiFailedIssues_E8CDC54F", resourceCulture);
            }
        }
        
        public static string UiFeedback_FD65E7B8 {
            get {
                return ResourceManager.GetString("UiFeedback_FD65E7B8", resourceCulture);
            }
        }
        
        public static string UiFieldMapping_66A2382A {
            get {
                return ResourceManager.GetString("UiFieldMapping_66A2382A", resourceCulture);
            }
        }
        
        public static string UiFileChangedOn_2E860943 {
            get {
                return ResourceManager.GetString("UiFileChangedOn_2E860943", resourceCulture);
            }
        }
        
        public static string UiFileExists_FAC2B0D5 {
            get {
                return ResourceManager.GetString("UiFileExists_FAC2B0D5", resourceCulture);
            }
        }
        
        public static string UiFileName_E2AF9D48 {
            get {
                return ResourceManager.GetString("UiFileName_E2AF9D48", resourceCulture);
            }
        }
        
        public static string UiFileSize_C841032F {
            get {
                return ResourceManager.GetString("UiFileSize_C841032F", resourceCulture);
            }
        }
        
        public static string UiFileSizeBytes_3E123D2F {
            get {
                return ResourceManager.GetString("UiFileSizeBytes_3E123D2F", resourceCulture);
            }
        }
        
        public static string UiFileType_29CA23D7 {
            get {
                return ResourceManager.GetString("UiFileType_29CA23D7", resourceCulture);
            }
        }
        
        public static string UiFileTypes_D1DCDE22 {
            get {
                return ResourceManager.GetString("UiFileTypes_D1DCDE22", resourceCulture);
            }
        }
        
        public static string UiFileWasNotFound_00B47C06 {
            get {
                return ResourceManager.GetString("UiFileWasNotFound_00B47C06", resourceCulture);
            }
        }
        
        public static string UiFinished_D2F1F78A {
            get {
                return ResourceManager.GetString("UiFinished_D2F1F78A", resourceCulture);
            }
        }
        
        public static string UiFinished0G_7323E8E7 {
            get {
                return ResourceManager.GetString("UiFinished0G_7323E8E7", resourceCulture);
            }
        }
        
        public static string UiFinishTestRun_4BF8FA29 {
            get {
                return ResourceManager.GetString("UiFinishTestRun_4BF8FA29", resourceCulture);
            }
        }
        
        public static string UiFinishTestRun_EBE7A92B {
            get {
                return ResourceManager.GetString("UiFinishTestRun_EBE7A92B", resourceCulture);
            }
        }
        
        public static string UiFirstRowContainsHeadings_3E8DD37D {
            get {
                return ResourceManager.GetString("UiFirstRowContainsHeadings_3E8DD37D", resourceCulture);
            }
        }
        
        public static string UiFolder_A6922C2C {
            get {
                return ResourceManager.GetString("UiFolder_A6922C2C", resourceCulture);
            }
        }
        
        public static string UiForPerCallProjectSelectionPreferTheTarget_7E43869D {
            get {
                return ResourceManager.GetString("UiForPerCallProjectSelectionPreferTheTarget_7E43869D", resourceCulture);
            }
        }
        
        public static string UiFullAccess_EE01841D {
            get {
                return ResourceManager.GetString("UiFullAccess_EE01841D", resourceCulture);
            }
        }
        
        public static string UiFurtherAffectedItemsAreNotShown_A194D2AE {
            get {
                return ResourceManager.GetString("UiFurtherAffectedItemsAreNotShown_A194D2AE", resourceCulture);
            }
        }
        
        public static string UiFurtherDetails_52AFFCD6 {
            get {
                return ResourceManager.GetString("UiFurtherDetails_52AFFCD6", resourceCulture);
            }
        }
        
        public static string UiGeneral_0DDEFCE0 {
            get {
                return ResourceManager.GetString("UiGeneral_0DDEFCE0", resourceCulture);
            }
        }
        
        public static string UiGlobalDefault_FA038CEA {
            get {
                return ResourceManager.GetString("UiGlobalDefault_FA038CEA", resourceCulture);
            }
        }
        
        public static string UiGlobalDefaultPreset_2C6BD865 {
            get {
                return ResourceManager.GetString("UiGlobalDefaultPreset_2C6BD865", resourceCulture);
            }
        }
        
        public static string UiGloballyDisabled_227A69F8 {
            get {
                return ResourceManager.GetString("UiGloballyDisabled_227A69F8", resourceCulture);
            }
        }
        
        public static string UiGlobalMcpAccessIsDisabledByAnAdministrator_76765E48 {
            get {
                return ResourceManager.GetString("UiGlobalMcpAccessIsDisabledByAnAdministrator_76765E48", resourceCulture);
            }
        }
        
        public static string UiGlobalMcpDisabled_2273C41B {
            get {
                return ResourceManager.GetString("UiGlobalMcpDisabled_2273C41B", resourceCulture);
            }
        }
        
        public static string UiGlobalMcpEnabled_ACEB677C {
            get {
                return ResourceManager.GetString("UiGlobalMcpEnabled_ACEB677C", resourceCulture);
            }
        }
        
        public static string UiGroup_A10AC8C5 {
            get {
                return ResourceManager.GetString("UiGroup_A10AC8C5", resourceCulture);
            }
        }
        
        public static string UiGroupQuickTestRowsBy_0BF9E6F9 {
            get {
                return ResourceManager.GetString("UiGroupQuickTestRowsBy_0BF9E6F9", resourceCulture);
            }
        }
        
        public static string UiGroups_5132E00C {
            get {
                return ResourceManager.GetString("UiGroups_5132E00C", resourceCulture);
            }
        }
        
        public static string UiHasBugTrackerLink_BF435B37 {
            get {
                return ResourceManager.GetString("UiHasBugTrackerLink_BF435B37", resourceCulture);
            }
        }
        
        public static string UiHasRequirementLink_97385B49 {
            get {
                return ResourceManager.GetString("UiHasRequirementLink_97385B49", resourceCulture);
            }
        }
        
        public static string UiHiddenLinkedTestCases_808A9D25 {
            get {
                return ResourceManager.GetString("UiHiddenLinkedTestCases_808A9D25", resourceCulture);
            }
        }
        
        public static string UiHiddenOrMissingDependencies_973ED793 {
            get {
                return ResourceManager.GetString("UiHiddenOrMissingDependencies_973ED793", resourceCulture);
            }
        }
        
        public static string UiHiddenRequirementLinks_1EB0A895 {
            get {
                return ResourceManager.GetString("UiHiddenRequirementLinks_1EB0A895", resourceCulture);
            }
        }
        
        public static string UiHierarchy_4EC979A9 {
            get {
                return ResourceManager.GetString("UiHierarchy_4EC979A9", resourceCulture);
            }
        }
        
        public static string UiHistory_725A38FE {
            get {
                return ResourceManager.GetString("UiHistory_725A38FE", resourceCulture);
            }
        }
        
        public static string UiHtmlDocumentHtml_4505CB4B {
            get {
                return ResourceManager.GetString("UiHtmlDocumentHtml_4505CB4B", resourceCulture);
            }
        }
        
        public static string UiId_39D0A03C {
            get {
                return ResourceManager.GetString("UiId_39D0A03C", resourceCulture);
            }
        }
        
        public static string UiImport_96F0BCC3 {
            get {
                return ResourceManager.GetString("UiImport_96F0BCC3", resourceCulture);
            }
        }
        
        public static string UiImportAnyway_6867E6A5 {
            get {
                return ResourceManager.GetString("UiImportAnyway_6867E6A5", resourceCulture);
            }
        }
        
        public static string UiImportAsAdditionalChapters_3AFF84AC {
            get {
                return ResourceManager.GetString("UiImportAsAdditionalChapters_3AFF84AC", resourceCulture);
            }
        }
        
        public static string UiImportAttachments_018E0EF4 {
            get {
                return ResourceManager.GetString("UiImportAttachments_018E0EF4", resourceCulture);
            }
        }
        
        public static string UiImportBugTrackerFeedback_D85BA107 {
            get {
                return ResourceManager.GetString("UiImportBugTrackerFeedback_D85BA107", resourceCulture);
            }
        }
        
        public static string UiImportedField_CBA57F5D {
            get {
                return ResourceManager.GetString("UiImportedField_CBA57F5D", resourceCulture);
            }
        }
        
        public static string UiImportedItem_2EF46F43 {
            get {
                return ResourceManager.GetString("UiImportedItem_2EF46F43", resourceCulture);
            }
        }
        
        public static string UiImportedTestCase0_4204CFAB {
            get {
                return ResourceManager.GetString("UiImportedTestCase0_4204CFAB", resourceCulture);
            }
        }
        
        public static string UiImportFromAnotherProject_40A9A74C {
            get {
                return ResourceManager.GetString("UiImportFromAnotherProject_40A9A74C", resourceCulture);
            }
        }
        
        public static string UiImportFromBugTracker_AC2D08FD {
            get {
                return ResourceManager.GetString("UiImportFromBugTracker_AC2D08FD", resourceCulture);
            }
        }
        
        public static string UiImportFromExcel_463AE403 {
            get {
                return ResourceManager.GetString("UiImportFromExcel_463AE403", resourceCulture);
            }
        }
        
        public static string UiImportingWordDocument_50491635 {
            get {
                return ResourceManager.GetString("UiImportingWordDocument_50491635", resourceCulture);
            }
        }
        
        public static string UiImportProfile_0F273B18 {
            get {
                return ResourceManager.GetString("UiImportProfile_0F273B18", resourceCulture);
            }
        }
        
        public static string UiImportProfileApplied_D4923094 {
            get {
                return ResourceManager.GetString("UiImportProfileApplied_D4923094", resourceCulture);
            }
        }
        
        public static string UiImportProfileDeleted_CBDCDB22 {
            get {
                return ResourceManager.GetString("UiImportProfileDeleted_CBDCDB22", resourceCulture);
            }
        }
        
        public static string UiImportProfiles_CB3C5DF7 {
            get {
                return ResourceManager.GetString("UiImportProfiles_CB3C5DF7", resourceCulture);
            }
        }
        
        public static string UiImportProfileSaved_666942EF {
            get {
                return ResourceManager.GetString("UiImportProfileSaved_666942EF", resourceCulture);
            }
        }
        
        public static string UiImportWordDocument_9D21B1C0 {
            get {
                return ResourceManager.GetString("UiImportWordDocument_9D21B1C0", resourceCulture);
            }
        }
        
        public static string UiInactive_4186A6CD {
            get {
                return ResourceManager.GetString("UiInactive_4186A6CD", resourceCulture);
            }
        }
        
        public static string UiInactive_CAC36FDC {
            get {
                return ResourceManager.GetString("UiInactive_CAC36FDC", resourceCulture);
            }
        }
        
        public static string UiIncludeChildTestUnits_4350FD3E {
            get {
                return ResourceManager.GetString("UiIncludeChildTestUnits_4350FD3E", resourceCulture);
            }
        }
        
        public static string UiInformation_C711FF13 {
            get {
                return ResourceManager.GetString("UiInformation_C711FF13", resourceCulture);
            }
        }
        
        public static string UiInheritDefault_B9677D94 {
            get {
                return ResourceManager.GetString("UiInheritDefault_B9677D94", resourceCulture);
            }
        }
        
        public static string UiInherited_D4104297 {
            get {
                return ResourceManager.GetString("UiInherited_D4104297", resourceCulture);
            }
        }
        
        public static string UiInheritedProject_650DA791 {
            get {
                return ResourceManager.GetString("UiInheritedProject_650DA791", resourceCulture);
            }
        }
        
        public static string UiInheritedToChildren_A7783698 {
            get {
                return ResourceManager.GetString("UiInheritedToChildren_A7783698", resourceCulture);
            }
        }

        public static string UiInvertSelection_Manual {
            get {
                return ResourceManager.GetString("UiInvertSelection_Manual", resourceCulture);
            }
        }
        
        public static string UiInvalidId_4D1CE6D5 {
            get {
                return ResourceManager.GetString("UiInvalidId_4D1CE6D5", resourceCulture);
            }
        }
        
        public static string UiInYourCodexConfiguration_E30B736E {
            get {
                return ResourceManager.GetString("UiInYourCodexConfiguration_E30B736E", resourceCulture);
            }
        }
        
        public static string UiIssueAlternativeId_F2FEE2DA {
            get {
                return ResourceManager.GetString("UiIssueAlternativeId_F2FEE2DA", resourceCulture);
            }
        }
        
        public static string UiIssueDescription_0A235D16 {
            get {
                return ResourceManager.GetString("UiIssueDescription_0A235D16", resourceCulture);
            }
        }
        
        public static string UiIssueDisplayId_24D6A4A2 {
            get {
                return ResourceManager.GetString("UiIssueDisplayId_24D6A4A2", resourceCulture);
            }
        }
        
        public static string UiIssueId_35B02840 {
            get {
                return ResourceManager.GetString("UiIssueId_35B02840", resourceCulture);
            }
        }
        
        public static string UiIssueIds_E6A363D9 {
            get {
                return ResourceManager.GetString("UiIssueIds_E6A363D9", resourceCulture);
            }
        }
        
        public static string UiIssueIdsOrSearchText_7EF71A90 {
            get {
                return ResourceManager.GetString("UiIssueIdsOrSearchText_7EF71A90", resourceCulture);
            }
        }
        
        public static string UiIssueKey_E1423D61 {
            get {
                return ResourceManager.GetString("UiIssueKey_E1423D61", resourceCulture);
            }
        }
        
        public static string UiIssues_3A300356 {
            get {
                return ResourceManager.GetString("UiIssues_3A300356", resourceCulture);
            }
        }
        
        public static string UiIssueStatus_2436E177 {
            get {
                return ResourceManager.GetString("UiIssueStatus_2436E177", resourceCulture);
            }
        }
        
        public static string UiIssueStatus_4DA22061 {
            get {
                return ResourceManager.GetString("UiIssueStatus_4DA22061", resourceCulture);
            }
        }
        
        public static string UiIssueSummary_9B63CC31 {
            get {
                return ResourceManager.GetString("UiIssueSummary_9B63CC31", resourceCulture);
            }
        }
        
        public static string UiIssueType_BCE276B5 {
            get {
                return ResourceManager.GetString("UiIssueType_BCE276B5", resourceCulture);
            }
        }
        
        public static string UiItem_BDE6427F {
            get {
                return ResourceManager.GetString("UiItem_BDE6427F", resourceCulture);
            }
        }
        
        public static string UiItemsCanOnlyBePastedIntoTheRoot_770CA588 {
            get {
                return ResourceManager.GetString("UiItemsCanOnlyBePastedIntoTheRoot_770CA588", resourceCulture);
            }
        }
        
        public static string UiKeepChapterStructureAsTestUnits_4D1BF808 {
            get {
                return ResourceManager.GetString("UiKeepChapterStructureAsTestUnits_4D1BF808", resourceCulture);
            }
        }
        
        public static string UiKeepRequirementTreeStructure_CB7AF5BC {
            get {
                return ResourceManager.GetString("UiKeepRequirementTreeStructure_CB7AF5BC", resourceCulture);
            }
        }

        public static string UiKeepTreeStructure_Manual {
            get {
                return ResourceManager.GetString("UiKeepTreeStructure_Manual", resourceCulture);
            }
        }
        
        public static string UiKeys_F88A1CD5 {
            get {
                return ResourceManager.GetString("UiKeys_F88A1CD5", resourceCulture);
            }
        }
        
        public static string UiLabel_5EA4B3C0 {
            get {
                return ResourceManager.GetString("UiLabel_5EA4B3C0", resourceCulture);
            }
        }
        
        public static string UiLabelOptional_41DF0239 {
            get {
                return ResourceManager.GetString("UiLabelOptional_41DF0239", resourceCulture);
            }
        }
        
        public static string UiLastBugTrackerFeedbackImport_8F6E0009 {
            get {
                return ResourceManager.GetString("UiLastBugTrackerFeedbackImport_8F6E0009", resourceCulture);
            }
        }
        
        public static string UiLastComment_DCF02E3E {
            get {
                return ResourceManager.GetString("UiLastComment_DCF02E3E", resourceCulture);
            }
        }
        
        public static string UiLastDurationMinutes_FA898B58 {
            get {
                return ResourceManager.GetString("UiLastDurationMinutes_FA898B58", resourceCulture);
            }
        }
        
        public static string UiLastExecution_AE923528 {
            get {
                return ResourceManager.GetString("UiLastExecution_AE923528", resourceCulture);
            }
        }
        
        public static string UiLastModifiedBy_7C452C64 {
            get {
                return ResourceManager.GetString("UiLastModifiedBy_7C452C64", resourceCulture);
            }
        }
        
        public static string UiLastModifiedOn_52826207 {
            get {
                return ResourceManager.GetString("UiLastModifiedOn_52826207", resourceCulture);
            }
        }
        
        public static string UiLastPlannedTestCase_56E67166 {
            get {
                return ResourceManager.GetString("UiLastPlannedTestCase_56E67166", resourceCulture);
            }
        }
        
        public static string UiLastResult_68030BE9 {
            get {
                return ResourceManager.GetString("UiLastResult_68030BE9", resourceCulture);
            }
        }
        
        public static string UiLastReviewComment_4F65112B {
            get {
                return ResourceManager.GetString("UiLastReviewComment_4F65112B", resourceCulture);
            }
        }
        
        public static string UiLastSeen_115BE08B {
            get {
                return ResourceManager.GetString("UiLastSeen_115BE08B", resourceCulture);
            }
        }
        
        public static string UiLastTester_CA8EAA60 {
            get {
                return ResourceManager.GetString("UiLastTester_CA8EAA60", resourceCulture);
            }
        }
        
        public static string UiLastTestRun_58AC5761 {
            get {
                return ResourceManager.GetString("UiLastTestRun_58AC5761", resourceCulture);
            }
        }
        
        public static string UiLastUsed_7B3D5595 {
            get {
                return ResourceManager.GetString("UiLastUsed_7B3D5595", resourceCulture);
            }
        }
        
        public static string UiLeaveCheckedForAnApiKeyWithoutExpiration_AA1B3220 {
            get {
                return ResourceManager.GetString("UiLeaveCheckedForAnApiKeyWithoutExpiration_AA1B3220", resourceCulture);
            }
        }
        
        public static string UiLimitCopiedTestCaseVariantsToSelectedVariant_FB33FFBC {
            get {
                return ResourceManager.GetString("UiLimitCopiedTestCaseVariantsToSelectedVariant_FB33FFBC", resourceCulture);
            }
        }
        
        public static string UiLimitsActiveTestRunsToOneRunPer_2B1738B0 {
            get {
                return ResourceManager.GetString("UiLimitsActiveTestRunsToOneRunPer_2B1738B0", resourceCulture);
            }
        }
        
        public static string UiLink_AA9460F2 {
            get {
                return ResourceManager.GetString("UiLink_AA9460F2", resourceCulture);
            }
        }

        public static string UiLinkServerFileAsAttachment_Manual {
            get {
                return ResourceManager.GetString("UiLinkServerFileAsAttachment_Manual", resourceCulture);
            }
        }

        public static string UiLinkServerFileAsAttachmentDescription_Manual {
            get {
                return ResourceManager.GetString("UiLinkServerFileAsAttachmentDescription_Manual", resourceCulture);
            }
        }
    }
}
