namespace SybeNix.WebMvcApplication.Localization {
    public partial class WebUiRes {

        public static string UiSaveContent_68F77CFB {
            get {
                return ResourceManager.GetString("UiSaveContent_68F77CFB", resourceCulture);
            }
        }
        
        public static string UiSaved_B3F1BC21 {
            get {
                return ResourceManager.GetString("UiSaved_B3F1BC21", resourceCulture);
            }
        }
        
        public static string UiSaveDefaults_6C5A7626 {
            get {
                return ResourceManager.GetString("UiSaveDefaults_6C5A7626", resourceCulture);
            }
        }
        
        public static string UiSaveExternalProgram_12D404AC {
            get {
                return ResourceManager.GetString("UiSaveExternalProgram_12D404AC", resourceCulture);
            }
        }
        
        public static string UiSaveFields_7C888DB8 {
            get {
                return ResourceManager.GetString("UiSaveFields_7C888DB8", resourceCulture);
            }
        }
        
        public static string UiSaveProfile_306ED5A6 {
            get {
                return ResourceManager.GetString("UiSaveProfile_306ED5A6", resourceCulture);
            }
        }

        public static string UiSaveProfileAsFile_Manual {
            get {
                return ResourceManager.GetString("UiSaveProfileAsFile_Manual", resourceCulture);
            }
        }

        public static string UiLoadProfileFromFile_Manual {
            get {
                return ResourceManager.GetString("UiLoadProfileFromFile_Manual", resourceCulture);
            }
        }

        public static string UiProfileFileLoaded_Manual {
            get {
                return ResourceManager.GetString("UiProfileFileLoaded_Manual", resourceCulture);
            }
        }

        public static string UiTheSelectedFileDoesNotContainAValidProfile_Manual {
            get {
                return ResourceManager.GetString("UiTheSelectedFileDoesNotContainAValidProfile_Manual", resourceCulture);
            }
        }

        public static string UiSaveQuickTest_27AAA520 {
            get {
                return ResourceManager.GetString("UiSaveQuickTest_27AAA520", resourceCulture);
            }
        }
        
        public static string UiSaveReviewSettings_88B357E2 {
            get {
                return ResourceManager.GetString("UiSaveReviewSettings_88B357E2", resourceCulture);
            }
        }
        
        public static string UiSaveSettings_397FC5AF {
            get {
                return ResourceManager.GetString("UiSaveSettings_397FC5AF", resourceCulture);
            }
        }
        
        public static string UiSavingPlannedTestCase_574A8B98 {
            get {
                return ResourceManager.GetString("UiSavingPlannedTestCase_574A8B98", resourceCulture);
            }
        }
        
        public static string UiSavingPlannedTestUnit_FA4D9AFD {
            get {
                return ResourceManager.GetString("UiSavingPlannedTestUnit_FA4D9AFD", resourceCulture);
            }
        }
        
        public static string UiScriptCanBeCancelled_69330163 {
            get {
                return ResourceManager.GetString("UiScriptCanBeCancelled_69330163", resourceCulture);
            }
        }
        
        public static string UiScriptTemplatesForTestCaseExecution_EE6A3F16 {
            get {
                return ResourceManager.GetString("UiScriptTemplatesForTestCaseExecution_EE6A3F16", resourceCulture);
            }
        }
        
        public static string UiSearch_880DA455 {
            get {
                return ResourceManager.GetString("UiSearch_880DA455", resourceCulture);
            }
        }
        
        public static string UiSearch_AAE137CA {
            get {
                return ResourceManager.GetString("UiSearch_AAE137CA", resourceCulture);
            }
        }
        
        public static string UiSearchBy_47578C44 {
            get {
                return ResourceManager.GetString("UiSearchBy_47578C44", resourceCulture);
            }
        }
        
        public static string UiSearchMode_AA56CF66 {
            get {
                return ResourceManager.GetString("UiSearchMode_AA56CF66", resourceCulture);
            }
        }
        
        public static string UiSearchTestResults_AAD6D58C {
            get {
                return ResourceManager.GetString("UiSearchTestResults_AAD6D58C", resourceCulture);
            }
        }
        
        public static string UiSearchText_70B9EA87 {
            get {
                return ResourceManager.GetString("UiSearchText_70B9EA87", resourceCulture);
            }
        }
        
        public static string UiSecret_D21C70CD {
            get {
                return ResourceManager.GetString("UiSecret_D21C70CD", resourceCulture);
            }
        }
        
        public static string UiSections_713AC78C {
            get {
                return ResourceManager.GetString("UiSections_713AC78C", resourceCulture);
            }
        }
        
        public static string UiSelectable_6AB9FA2A {
            get {
                return ResourceManager.GetString("UiSelectable_6AB9FA2A", resourceCulture);
            }
        }
        
        public static string UiSelectABugTrackerProject_AC5A1A1E {
            get {
                return ResourceManager.GetString("UiSelectABugTrackerProject_AC5A1A1E", resourceCulture);
            }
        }
        
        public static string UiSelectAGroupingColumnForQuickTestRows_8C8C4D62 {
            get {
                return ResourceManager.GetString("UiSelectAGroupingColumnForQuickTestRows_8C8C4D62", resourceCulture);
            }
        }
        
        public static string UiSelectAll_EA69618F {
            get {
                return ResourceManager.GetString("UiSelectAll_EA69618F", resourceCulture);
            }
        }
        
        public static string UiSelectAMappingProfile_59CB1F1D {
            get {
                return ResourceManager.GetString("UiSelectAMappingProfile_59CB1F1D", resourceCulture);
            }
        }
        
        public static string UiSelectAnExcelDocument_FA88E34F {
            get {
                return ResourceManager.GetString("UiSelectAnExcelDocument_FA88E34F", resourceCulture);
            }
        }
        
        public static string UiSelectAnImportProfile_A5C5A875 {
            get {
                return ResourceManager.GetString("UiSelectAnImportProfile_A5C5A875", resourceCulture);
            }
        }
        
        public static string UiSelectARequirementChapter_8802441B {
            get {
                return ResourceManager.GetString("UiSelectARequirementChapter_8802441B", resourceCulture);
            }
        }
        
        public static string UiSelectASourceProject_69353D24 {
            get {
                return ResourceManager.GetString("UiSelectASourceProject_69353D24", resourceCulture);
            }
        }
        
        public static string UiSelectAStatus_B5A3521B {
            get {
                return ResourceManager.GetString("UiSelectAStatus_B5A3521B", resourceCulture);
            }
        }
        
        public static string UiSelectATestCase_482D0279 {
            get {
                return ResourceManager.GetString("UiSelectATestCase_482D0279", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOneBugTrackerIssue_37DAC734 {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOneBugTrackerIssue_37DAC734", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOneChapter_A2EB9DF7 {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOneChapter_A2EB9DF7", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOneColumnMapping_BAFC75E7 {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOneColumnMapping_BAFC75E7", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOneDestinationTestUnit_A65F19DA {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOneDestinationTestUnit_A65F19DA", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOneIssue_BD974CBD {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOneIssue_BD974CBD", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOnePermission_A3EAFD16 {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOnePermission_A3EAFD16", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOneRequirementChapter_164DDE09 {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOneRequirementChapter_164DDE09", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOneSourceItem_4516D311 {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOneSourceItem_4516D311", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOneTestCaseOrTest_291C4014 {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOneTestCaseOrTest_291C4014", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOneTestUnitOrTest_C2B2AEE3 {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOneTestUnitOrTest_C2B2AEE3", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOneVariantCombination_061CCF09 {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOneVariantCombination_061CCF09", resourceCulture);
            }
        }
        
        public static string UiSelectAtLeastOneVisibleTestUnitOr_2117562E {
            get {
                return ResourceManager.GetString("UiSelectAtLeastOneVisibleTestUnitOr_2117562E", resourceCulture);
            }
        }
        
        public static string UiSelectAUserFirst_3808E404 {
            get {
                return ResourceManager.GetString("UiSelectAUserFirst_3808E404", resourceCulture);
            }
        }
        
        public static string UiSelectAWordDocument_44B5D81B {
            get {
                return ResourceManager.GetString("UiSelectAWordDocument_44B5D81B", resourceCulture);
            }
        }
        
        public static string UiSelectDependencies_46927FE6 {
            get {
                return ResourceManager.GetString("UiSelectDependencies_46927FE6", resourceCulture);
            }
        }
        
        public static string UiSelectFile_FD771528 {
            get {
                return ResourceManager.GetString("UiSelectFile_FD771528", resourceCulture);
            }
        }
        
        public static string UiSelectIndividualTestCasesOrWholeTestUnits_41CB0E4F {
            get {
                return ResourceManager.GetString("UiSelectIndividualTestCasesOrWholeTestUnits_41CB0E4F", resourceCulture);
            }
        }
        
        public static string UiSelection0TestUnits1DirectTestCases_77A88FB8 {
            get {
                return ResourceManager.GetString("UiSelection0TestUnits1DirectTestCases_77A88FB8", resourceCulture);
            }
        }
        
        public static string UiSelectMultiple_3261E7C4 {
            get {
                return ResourceManager.GetString("UiSelectMultiple_3261E7C4", resourceCulture);
            }
        }
        
        public static string UiSelectNone_FC282598 {
            get {
                return ResourceManager.GetString("UiSelectNone_FC282598", resourceCulture);
            }
        }
        
        public static string UiSelectTestCase_B7912817 {
            get {
                return ResourceManager.GetString("UiSelectTestCase_B7912817", resourceCulture);
            }
        }
        
        public static string UiSelectTestCasesOrTestUnits_C973B266 {
            get {
                return ResourceManager.GetString("UiSelectTestCasesOrTestUnits_C973B266", resourceCulture);
            }
        }
        
        public static string UiSelectTestUnitsOrTestCasesFromThe_F93B58CC {
            get {
                return ResourceManager.GetString("UiSelectTestUnitsOrTestCasesFromThe_F93B58CC", resourceCulture);
            }
        }
        
        public static string UiSelectWordDocument_D7378C5C {
            get {
                return ResourceManager.GetString("UiSelectWordDocument_D7378C5C", resourceCulture);
            }
        }
        
        public static string UiServerPath_3BE7D399 {
            get {
                return ResourceManager.GetString("UiServerPath_3BE7D399", resourceCulture);
            }
        }
        
        public static string UiSetAsPrimary_BBA4685D {
            get {
                return ResourceManager.GetString("UiSetAsPrimary_BBA4685D", resourceCulture);
            }
        }
        
        public static string UiSetAsPrimaryVariant_8DDF0547 {
            get {
                return ResourceManager.GetString("UiSetAsPrimaryVariant_8DDF0547", resourceCulture);
            }
        }
        
        public static string UiSetInitialReviewState_9395CB59 {
            get {
                return ResourceManager.GetString("UiSetInitialReviewState_9395CB59", resourceCulture);
            }
        }
        
        public static string UiSetPrimary_64412A60 {
            get {
                return ResourceManager.GetString("UiSetPrimary_64412A60", resourceCulture);
            }
        }
        
        public static string UiShortName_D75B050B {
            get {
                return ResourceManager.GetString("UiShortName_D75B050B", resourceCulture);
            }
        }
        
        public static string UiShortProjectId_F0C81DE1 {
            get {
                return ResourceManager.GetString("UiShortProjectId_F0C81DE1", resourceCulture);
            }
        }
        
        public static string UiShowKnownProjectIds_2B34BF74 {
            get {
                return ResourceManager.GetString("UiShowKnownProjectIds_2B34BF74", resourceCulture);
            }
        }
        
        public static string UiShowLastBugTrackerFeedbackImport_EE8AD4BC {
            get {
                return ResourceManager.GetString("UiShowLastBugTrackerFeedbackImport_EE8AD4BC", resourceCulture);
            }
        }
        
        public static string UiShowLinkedItems_0CB7C94B {
            get {
                return ResourceManager.GetString("UiShowLinkedItems_0CB7C94B", resourceCulture);
            }
        }
        
        public static string UiShowProjectUserApiKeys_A6E6A40F {
            get {
                return ResourceManager.GetString("UiShowProjectUserApiKeys_A6E6A40F", resourceCulture);
            }
        }
        
        public static string UiSignIn_32F3C2E1 {
            get {
                return ResourceManager.GetString("UiSignIn_32F3C2E1", resourceCulture);
            }
        }
        
        public static string UiSignInToProject_AA3F4579 {
            get {
                return ResourceManager.GetString("UiSignInToProject_AA3F4579", resourceCulture);
            }
        }
        
        public static string UiSkipConflictingItems_3C9A89AB {
            get {
                return ResourceManager.GetString("UiSkipConflictingItems_3C9A89AB", resourceCulture);
            }
        }
        
        public static string UiSkipExistingChapters_A7C06AA5 {
            get {
                return ResourceManager.GetString("UiSkipExistingChapters_A7C06AA5", resourceCulture);
            }
        }
        
        public static string UiSomeIssuesCouldNotBeImported_6EAFE176 {
            get {
                return ResourceManager.GetString("UiSomeIssuesCouldNotBeImported_6EAFE176", resourceCulture);
            }
        }
        
        public static string UiSortAlphabetically_A0764464 {
            get {
                return ResourceManager.GetString("UiSortAlphabetically_A0764464", resourceCulture);
            }
        }
        
        public static string UiSource_A2E151DB {
            get {
                return ResourceManager.GetString("UiSource_A2E151DB", resourceCulture);
            }
        }
        
        public static string UiSourceItems_470E9FBA {
            get {
                return ResourceManager.GetString("UiSourceItems_470E9FBA", resourceCulture);
            }
        }
        
        public static string UiSourceProject_EFA530FC {
            get {
                return ResourceManager.GetString("UiSourceProject_EFA530FC", resourceCulture);
            }
        }
        
        public static string UiSpreadsheetExportWithTheSameVisibleLibraryScope_3CE1BAAE {
            get {
                return ResourceManager.GetString("UiSpreadsheetExportWithTheSameVisibleLibraryScope_3CE1BAAE", resourceCulture);
            }
        }
        
        public static string UiStandard_9B297F1A {
            get {
                return ResourceManager.GetString("UiStandard_9B297F1A", resourceCulture);
            }
        }
        
        public static string UiStarted_99DAA933 {
            get {
                return ResourceManager.GetString("UiStarted_99DAA933", resourceCulture);
            }
        }
        
        public static string UiStarted0G_38D3D330 {
            get {
                return ResourceManager.GetString("UiStarted0G_38D3D330", resourceCulture);
            }
        }
        
        public static string UiStartReview_0F31A8A2 {
            get {
                return ResourceManager.GetString("UiStartReview_0F31A8A2", resourceCulture);
            }
        }
        
        public static string UiStartReview_B17495B1 {
            get {
                return ResourceManager.GetString("UiStartReview_B17495B1", resourceCulture);
            }
        }
        
        public static string UiStartTestRun_9217122E {
            get {
                return ResourceManager.GetString("UiStartTestRun_9217122E", resourceCulture);
            }
        }

        public static string UiStartupCode_8CF9182F {
            get {
                return ResourceManager.GetString("UiStartupCode_8CF9182F", resourceCulture);
            }
        }

        public static string UiTheStartupCodeIsRequired_Manual {
            get {
                return ResourceManager.GetString("UiTheStartupCodeIsRequired_Manual", resourceCulture);
            }
        }

        public static string UiState_96366425 {
            get {
                return ResourceManager.GetString("UiState_96366425", resourceCulture);
            }
        }
        
        public static string UiStatus_1087D119 {
            get {
                return ResourceManager.GetString("UiStatus_1087D119", resourceCulture);
            }
        }
        
        public static string UiStopExternalProgramOnCancel_16B035C6 {
            get {
                return ResourceManager.GetString("UiStopExternalProgramOnCancel_16B035C6", resourceCulture);
            }
        }
        
        public static string UiStorageFileName_1A15AE0B {
            get {
                return ResourceManager.GetString("UiStorageFileName_1A15AE0B", resourceCulture);
            }
        }
        
        public static string UiStoreTheSecretNowItCannotBeShown_47BAD8ED {
            get {
                return ResourceManager.GetString("UiStoreTheSecretNowItCannotBeShown_47BAD8ED", resourceCulture);
            }
        }
        
        public static string UiStoreThisSecretNowItCannotBeShown_11F10D70 {
            get {
                return ResourceManager.GetString("UiStoreThisSecretNowItCannotBeShown_11F10D70", resourceCulture);
            }
        }
        
        public static string UiSuccessful_80955CB4 {
            get {
                return ResourceManager.GetString("UiSuccessful_80955CB4", resourceCulture);
            }
        }
        
        public static string UiSuffix_7EF62B1F {
            get {
                return ResourceManager.GetString("UiSuffix_7EF62B1F", resourceCulture);
            }
        }
        
        public static string UiSummary_399379A3 {
            get {
                return ResourceManager.GetString("UiSummary_399379A3", resourceCulture);
            }
        }

        public static string UiSupportedKeysAndValues_2C114EFE {
            get {
                return ResourceManager.GetString("UiSupportedKeysAndValues_2C114EFE", resourceCulture);
            }
        }
        
        public static string UiTableColumnCount_Manual {
            get {
                return ResourceManager.GetString("UiTableColumnCount_Manual", resourceCulture);
            }
        }
        
        public static string UiTableRowCount_Manual {
            get {
                return ResourceManager.GetString("UiTableRowCount_Manual", resourceCulture);
            }
        }
        
        public static string UiTableStartsAtColumn_Manual {
            get {
                return ResourceManager.GetString("UiTableStartsAtColumn_Manual", resourceCulture);
            }
        }
        
        public static string UiTableStartsAtRow_FBEF48FD {
            get {
                return ResourceManager.GetString("UiTableStartsAtRow_FBEF48FD", resourceCulture);
            }
        }
        
        public static string UiTags_C47E7EDC {
            get {
                return ResourceManager.GetString("UiTags_C47E7EDC", resourceCulture);
            }
        }
        
        public static string UiTarget_15298FDD {
            get {
                return ResourceManager.GetString("UiTarget_15298FDD", resourceCulture);
            }
        }
        
        public static string UiTemplate_76D71DFF {
            get {
                return ResourceManager.GetString("UiTemplate_76D71DFF", resourceCulture);
            }
        }
        
        public static string UiTemplateDashboard_3A372957 {
            get {
                return ResourceManager.GetString("UiTemplateDashboard_3A372957", resourceCulture);
            }
        }
        
        public static string UiTestCase_926CE325 {
            get {
                return ResourceManager.GetString("UiTestCase_926CE325", resourceCulture);
            }
        }
        
        public static string UiTestCaseCoverage_586D54DC {
            get {
                return ResourceManager.GetString("UiTestCaseCoverage_586D54DC", resourceCulture);
            }
        }
        
        public static string UiTestCaseCoverageFor0_2838C3B1 {
            get {
                return ResourceManager.GetString("UiTestCaseCoverageFor0_2838C3B1", resourceCulture);
            }
        }
        
        public static string UiTestCaseDependenciesAreDisabledForThisProject_DCBC1571 {
            get {
                return ResourceManager.GetString("UiTestCaseDependenciesAreDisabledForThisProject_DCBC1571", resourceCulture);
            }
        }
        
        public static string UiTestCaseDescription_F5284B28 {
            get {
                return ResourceManager.GetString("UiTestCaseDescription_F5284B28", resourceCulture);
            }
        }
        
        public static string UiTestCaseEstimatedDuration_8CB89F9D {
            get {
                return ResourceManager.GetString("UiTestCaseEstimatedDuration_8CB89F9D", resourceCulture);
            }
        }
        
        public static string UiTestCaseId_7B4A3C25 {
            get {
                return ResourceManager.GetString("UiTestCaseId_7B4A3C25", resourceCulture);
            }
        }
        
        public static string UiTestCaseLinked_8A70B76F {
            get {
                return ResourceManager.GetString("UiTestCaseLinked_8A70B76F", resourceCulture);
            }
        }
        
        public static string UiTestCasePath_348C94BC {
            get {
                return ResourceManager.GetString("UiTestCasePath_348C94BC", resourceCulture);
            }
        }
        
        public static string UiTestCasePrefix_A14A91AC {
            get {
                return ResourceManager.GetString("UiTestCasePrefix_A14A91AC", resourceCulture);
            }
        }
        
        public static string UiTestCases_C69B7AD7 {
            get {
                return ResourceManager.GetString("UiTestCases_C69B7AD7", resourceCulture);
            }
        }
        
        public static string UiTestCasesCanOnlyBeImportedIntoA_0DA2EAD9 {
            get {
                return ResourceManager.GetString("UiTestCasesCanOnlyBeImportedIntoA_0DA2EAD9", resourceCulture);
            }
        }
        
        public static string UiTestCasesCanOnlyBePastedIntoA_38CB5441 {
            get {
                return ResourceManager.GetString("UiTestCasesCanOnlyBePastedIntoA_38CB5441", resourceCulture);
            }
        }
        
        public static string UiTestCasesCreated_2258820F {
            get {
                return ResourceManager.GetString("UiTestCasesCreated_2258820F", resourceCulture);
            }
        }
        
        public static string UiTestCasesCreatedFromOverwrittenChaptersMayNeed_2C5914A8 {
            get {
                return ResourceManager.GetString("UiTestCasesCreatedFromOverwrittenChaptersMayNeed_2C5914A8", resourceCulture);
            }
        }
        
        public static string UiTestCasesListedHereMustRunSuccessfullyBefore_F24C16C6 {
            get {
                return ResourceManager.GetString("UiTestCasesListedHereMustRunSuccessfullyBefore_F24C16C6", resourceCulture);
            }
        }
        
        public static string UiTestCasesNeedAParentTestUnit_4BE6AD5C {
            get {
                return ResourceManager.GetString("UiTestCasesNeedAParentTestUnit_4BE6AD5C", resourceCulture);
            }
        }
        
        public static string UiTestCaseSuffix_A1D6F54A {
            get {
                return ResourceManager.GetString("UiTestCaseSuffix_A1D6F54A", resourceCulture);
            }
        }
        
        public static string UiTestCasesWithAttachments_9FCA43ED {
            get {
                return ResourceManager.GetString("UiTestCasesWithAttachments_9FCA43ED", resourceCulture);
            }
        }
        
        public static string UiTestCaseTitle_9CC94B66 {
            get {
                return ResourceManager.GetString("UiTestCaseTitle_9CC94B66", resourceCulture);
            }
        }
        
        public static string UiTestCaseTitlePrefix_5D57A916 {
            get {
                return ResourceManager.GetString("UiTestCaseTitlePrefix_5D57A916", resourceCulture);
            }
        }
        
        public static string UiTestCaseTitleSuffix_5EA4399E {
            get {
                return ResourceManager.GetString("UiTestCaseTitleSuffix_5EA4399E", resourceCulture);
            }
        }
        
        public static string UiTestEnvironment_BE3DA553 {
            get {
                return ResourceManager.GetString("UiTestEnvironment_BE3DA553", resourceCulture);
            }
        }
        
        public static string UiTestEnvironments_D93AD005 {
            get {
                return ResourceManager.GetString("UiTestEnvironments_D93AD005", resourceCulture);
            }
        }
        
        public static string UiTester_5079AEF8 {
            get {
                return ResourceManager.GetString("UiTester_5079AEF8", resourceCulture);
            }
        }
        
        public static string UiTestFolder_50E50B6A {
            get {
                return ResourceManager.GetString("UiTestFolder_50E50B6A", resourceCulture);
            }
        }
        
        public static string UiTestFolderDashboard_9E985D9E {
            get {
                return ResourceManager.GetString("UiTestFolderDashboard_9E985D9E", resourceCulture);
            }
        }
        
        public static string UiTestFolders_255D9B6E {
            get {
                return ResourceManager.GetString("UiTestFolders_255D9B6E", resourceCulture);
            }
        }
        
        public static string UiTestFoldersCanOnlyBeCreatedInThe_44454322 {
            get {
                return ResourceManager.GetString("UiTestFoldersCanOnlyBeCreatedInThe_44454322", resourceCulture);
            }
        }
        
        public static string UiTestLibrary_2B8EE941 {
            get {
                return ResourceManager.GetString("UiTestLibrary_2B8EE941", resourceCulture);
            }
        }
        
        public static string UiTestLibraryCoverage_7866ACF5 {
            get {
                return ResourceManager.GetString("UiTestLibraryCoverage_7866ACF5", resourceCulture);
            }
        }
        
        public static string UiTestLibraryItem_5B61F25B {
            get {
                return ResourceManager.GetString("UiTestLibraryItem_5B61F25B", resourceCulture);
            }
        }
        
        public static string UiTestPlan_2AC5E22B {
            get {
                return ResourceManager.GetString("UiTestPlan_2AC5E22B", resourceCulture);
            }
        }
        
        public static string UiTestPlanDashboard_D34AA6D4 {
            get {
                return ResourceManager.GetString("UiTestPlanDashboard_D34AA6D4", resourceCulture);
            }
        }
        
        public static string UiTestPlanningExecution_68F8338D {
            get {
                return ResourceManager.GetString("UiTestPlanningExecution_68F8338D", resourceCulture);
            }
        }
        
        public static string UiTestPlans_8675F299 {
            get {
                return ResourceManager.GetString("UiTestPlans_8675F299", resourceCulture);
            }
        }
        
        public static string UiTestPlansCanOnlyBeCreatedInThe_62DF6024 {
            get {
                return ResourceManager.GetString("UiTestPlansCanOnlyBeCreatedInThe_62DF6024", resourceCulture);
            }
        }
        
        public static string UiTestResult_E320AD4F {
            get {
                return ResourceManager.GetString("UiTestResult_E320AD4F", resourceCulture);
            }
        }
        
        public static string UiTestResults_277FE25D {
            get {
                return ResourceManager.GetString("UiTestResults_277FE25D", resourceCulture);
            }
        }
        
        public static string UiTestRun_C5EEBE89 {
            get {
                return ResourceManager.GetString("UiTestRun_C5EEBE89", resourceCulture);
            }
        }
        
        public static string UiTestRunDashboard_F9C8BD7B {
            get {
                return ResourceManager.GetString("UiTestRunDashboard_F9C8BD7B", resourceCulture);
            }
        }
        
        public static string UiTestRunReports_CF1DBA4A {
            get {
                return ResourceManager.GetString("UiTestRunReports_CF1DBA4A", resourceCulture);
            }
        }
        
        public static string UiTestRuns_A44BDBD8 {
            get {
                return ResourceManager.GetString("UiTestRuns_A44BDBD8", resourceCulture);
            }
        }
        
        public static string UiTestSteps_55691109 {
            get {
                return ResourceManager.GetString("UiTestSteps_55691109", resourceCulture);
            }
        }
        
        public static string UiTestUnit_1F225811 {
            get {
                return ResourceManager.GetString("UiTestUnit_1F225811", resourceCulture);
            }
        }
        
        public static string UiTestUnitPath_95E4240A {
            get {
                return ResourceManager.GetString("UiTestUnitPath_95E4240A", resourceCulture);
            }
        }
        
        public static string UiTestUnitPrefix_35D71FCB {
            get {
                return ResourceManager.GetString("UiTestUnitPrefix_35D71FCB", resourceCulture);
            }
        }
        
        public static string UiTestUnits_86B993F2 {
            get {
                return ResourceManager.GetString("UiTestUnits_86B993F2", resourceCulture);
            }
        }
        
        public static string UiTestUnitSuffix_E80065FE {
            get {
                return ResourceManager.GetString("UiTestUnitSuffix_E80065FE", resourceCulture);
            }
        }
        
        public static string UiTestVariant_5CD532C8 {
            get {
                return ResourceManager.GetString("UiTestVariant_5CD532C8", resourceCulture);
            }
        }
        
        public static string UiTestVariants_3C72E5F6 {
            get {
                return ResourceManager.GetString("UiTestVariants_3C72E5F6", resourceCulture);
            }
        }

        public static string UiTestVariantsAreDisabledForThisProject_87DF056E {
            get {
                return ResourceManager.GetString("UiTestVariantsAreDisabledForThisProject_87DF056E", resourceCulture);
            }
        }
        
        public static string UiTestVariantsDisabledHint_Manual {
            get {
                return ResourceManager.GetString("UiTestVariantsDisabledHint_Manual", resourceCulture);
            }
        }

        public static string UiTestVariantsEnabledHint_Manual {
            get {
                return ResourceManager.GetString("UiTestVariantsEnabledHint_Manual", resourceCulture);
            }
        }

        public static string UiTestVariantsEnabledWithoutValueGroups_Manual {
            get {
                return ResourceManager.GetString("UiTestVariantsEnabledWithoutValueGroups_Manual", resourceCulture);
            }
        }

        public static string UiText0BugTrackerIssueSLinked_CF3AB28B {
            get {
                return ResourceManager.GetString("UiText0BugTrackerIssueSLinked_CF3AB28B", resourceCulture);
            }
        }
        
        public static string UiText0BugTrackerIssueSLinked1Duplicate_BAAAE314 {
            get {
                return ResourceManager.GetString("UiText0BugTrackerIssueSLinked1Duplicate_BAAAE314", resourceCulture);
            }
        }
        
        public static string UiText0ChildPermissionsRemoved_D33CD2BC {
            get {
                return ResourceManager.GetString("UiText0ChildPermissionsRemoved_D33CD2BC", resourceCulture);
            }
        }
        
        public static string UiText0DirectChildPermissionsOn1ChildItems_CBE2329A {
            get {
                return ResourceManager.GetString("UiText0DirectChildPermissionsOn1ChildItems_CBE2329A", resourceCulture);
            }
        }
        
        public static string UiText0ExistingChaptersWereOverwritten_32504831 {
            get {
                return ResourceManager.GetString("UiText0ExistingChaptersWereOverwritten_32504831", resourceCulture);
            }
        }
        
        public static string UiText0MissingVariantCombinationsWillBeAddedExisting_8C1DADFF {
            get {
                return ResourceManager.GetString("UiText0MissingVariantCombinationsWillBeAddedExisting_8C1DADFF", resourceCulture);
            }
        }
        
        public static string UiText0More_1C54808E {
            get {
                return ResourceManager.GetString("UiText0More_1C54808E", resourceCulture);
            }
        }
        
        public static string UiText0More_8DAA2C75 {
            get {
                return ResourceManager.GetString("UiText0More_8DAA2C75", resourceCulture);
            }
        }
        
        public static string UiText0NameConflictsWithExistingTargetItems_6E025180 {
            get {
                return ResourceManager.GetString("UiText0NameConflictsWithExistingTargetItems_6E025180", resourceCulture);
            }
        }
        
        public static string UiText0Of1VariantCombinationsSelected_56D1FE93 {
            get {
                return ResourceManager.GetString("UiText0Of1VariantCombinationsSelected_56D1FE93", resourceCulture);
            }
        }
        
        public static string UiText0PermissionsPasted_FC1EF065 {
            get {
                return ResourceManager.GetString("UiText0PermissionsPasted_FC1EF065", resourceCulture);
            }
        }
        
        public static string UiText0PermissionsPasted1PermissionsWereSkipped_82EA2CBE {
            get {
                return ResourceManager.GetString("UiText0PermissionsPasted1PermissionsWereSkipped_82EA2CBE", resourceCulture);
            }
        }
    }
}
