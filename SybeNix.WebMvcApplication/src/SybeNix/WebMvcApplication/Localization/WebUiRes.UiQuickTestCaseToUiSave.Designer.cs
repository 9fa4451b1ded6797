namespace SybeNix.WebMvcApplication.Localization {
    public partial class WebUiRes {

        public static string UiQuickTestCasesAreNotEditedInThis_8A9F60BF {
            get {
                return ResourceManager.GetString("UiQuickTestCasesAreNotEditedInThis_8A9F60BF", resourceCulture);
            }
        }
        
        public static string UiQuickTestCasesNeedAParentTestUnit_508031AF {
            get {
                return ResourceManager.GetString("UiQuickTestCasesNeedAParentTestUnit_508031AF", resourceCulture);
            }
        }

        public static string UiCopyQuickTestCaseVariantsFromPrimaryVariant_Manual {
            get { return ResourceManager.GetString("UiCopyQuickTestCaseVariantsFromPrimaryVariant_Manual", resourceCulture); }
        }
        public static string UiCopiesQuickRowsWhenCreatingAdditionalVariants_Manual {
            get { return ResourceManager.GetString("UiCopiesQuickRowsWhenCreatingAdditionalVariants_Manual", resourceCulture); }
        }
        public static string UiDefaultQuickStyleForNewQuickTestCases_Manual {
            get { return ResourceManager.GetString("UiDefaultQuickStyleForNewQuickTestCases_Manual", resourceCulture); }
        }
        public static string UiEnableQuickTestCases_Manual {
            get { return ResourceManager.GetString("UiEnableQuickTestCases_Manual", resourceCulture); }
        }
        public static string UiNoDefaultQuickStyle_Manual {
            get { return ResourceManager.GetString("UiNoDefaultQuickStyle_Manual", resourceCulture); }
        }
        public static string UiNoQuickStylesAvailable_Manual {
            get { return ResourceManager.GetString("UiNoQuickStylesAvailable_Manual", resourceCulture); }
        }
        public static string UiAQuickStyleWithThisNameAlreadyExists_Manual {
            get { return ResourceManager.GetString("UiAQuickStyleWithThisNameAlreadyExists_Manual", resourceCulture); }
        }
        public static string UiAddInputField_Manual {
            get { return ResourceManager.GetString("UiAddInputField_Manual", resourceCulture); }
        }
        public static string UiAddQuickStyle_Manual {
            get { return ResourceManager.GetString("UiAddQuickStyle_Manual", resourceCulture); }
        }
        public static string UiAddResultField_Manual {
            get { return ResourceManager.GetString("UiAddResultField_Manual", resourceCulture); }
        }
        public static string UiAllowMarkdown_Manual {
            get { return ResourceManager.GetString("UiAllowMarkdown_Manual", resourceCulture); }
        }
        public static string UiChecked_Manual {
            get { return ResourceManager.GetString("UiChecked_Manual", resourceCulture); }
        }
        public static string UiCheckedResult_Manual {
            get { return ResourceManager.GetString("UiCheckedResult_Manual", resourceCulture); }
        }
        public static string UiDefaultValue_Manual {
            get { return ResourceManager.GetString("UiDefaultValue_Manual", resourceCulture); }
        }
        public static string UiDefaultWidth_Manual {
            get { return ResourceManager.GetString("UiDefaultWidth_Manual", resourceCulture); }
        }
        public static string UiDeleteField_Manual {
            get { return ResourceManager.GetString("UiDeleteField_Manual", resourceCulture); }
        }
        public static string UiDeleteQuickStyle_Manual {
            get { return ResourceManager.GetString("UiDeleteQuickStyle_Manual", resourceCulture); }
        }
        public static string UiDropDownItems_Manual {
            get { return ResourceManager.GetString("UiDropDownItems_Manual", resourceCulture); }
        }
        public static string UiEditField_Manual {
            get { return ResourceManager.GetString("UiEditField_Manual", resourceCulture); }
        }
        public static string UiEditQuickStyle_Manual {
            get { return ResourceManager.GetString("UiEditQuickStyle_Manual", resourceCulture); }
        }
        public static string UiFixedWidth_Manual {
            get { return ResourceManager.GetString("UiFixedWidth_Manual", resourceCulture); }
        }
        public static string UiHeightInLines_Manual {
            get { return ResourceManager.GetString("UiHeightInLines_Manual", resourceCulture); }
        }
        public static string UiHistoryOfDistinctValues_Manual {
            get { return ResourceManager.GetString("UiHistoryOfDistinctValues_Manual", resourceCulture); }
        }
        public static string UiIndeterminate_Manual {
            get { return ResourceManager.GetString("UiIndeterminate_Manual", resourceCulture); }
        }
        public static string UiIndeterminateResult_Manual {
            get { return ResourceManager.GetString("UiIndeterminateResult_Manual", resourceCulture); }
        }
        public static string UiInputFields_Manual {
            get { return ResourceManager.GetString("UiInputFields_Manual", resourceCulture); }
        }
        public static string UiLabelText_Manual {
            get { return ResourceManager.GetString("UiLabelText_Manual", resourceCulture); }
        }
        public static string UiListColumn_Manual {
            get { return ResourceManager.GetString("UiListColumn_Manual", resourceCulture); }
        }
        public static string UiMarkdownCanBeEnabledForTextFields_Manual {
            get { return ResourceManager.GetString("UiMarkdownCanBeEnabledForTextFields_Manual", resourceCulture); }
        }
        public static string UiMaximumValue_Manual {
            get { return ResourceManager.GetString("UiMaximumValue_Manual", resourceCulture); }
        }
        public static string UiMinimumValue_Manual {
            get { return ResourceManager.GetString("UiMinimumValue_Manual", resourceCulture); }
        }
        public static string UiNoFieldsYet_Manual {
            get { return ResourceManager.GetString("UiNoFieldsYet_Manual", resourceCulture); }
        }
        public static string UiNoQuickStylesYet_Manual {
            get { return ResourceManager.GetString("UiNoQuickStylesYet_Manual", resourceCulture); }
        }
        public static string UiOneDropDownItemPerLine_Manual {
            get { return ResourceManager.GetString("UiOneDropDownItemPerLine_Manual", resourceCulture); }
        }
        public static string UiQuickStyleConfiguration_Manual {
            get { return ResourceManager.GetString("UiQuickStyleConfiguration_Manual", resourceCulture); }
        }
        public static string UiQuickStyleDefinitionsForQuickTestCases_Manual {
            get { return ResourceManager.GetString("UiQuickStyleDefinitionsForQuickTestCases_Manual", resourceCulture); }
        }
        public static string UiQuickStyleDeleted_Manual {
            get { return ResourceManager.GetString("UiQuickStyleDeleted_Manual", resourceCulture); }
        }
        public static string UiQuickStyleFieldDeleted_Manual {
            get { return ResourceManager.GetString("UiQuickStyleFieldDeleted_Manual", resourceCulture); }
        }
        public static string UiQuickStyleFieldSaved_Manual {
            get { return ResourceManager.GetString("UiQuickStyleFieldSaved_Manual", resourceCulture); }
        }
        public static string UiQuickStyleNeedsInputAndResultFields_Manual {
            get { return ResourceManager.GetString("UiQuickStyleNeedsInputAndResultFields_Manual", resourceCulture); }
        }
        public static string UiQuickStyleSaved_Manual {
            get { return ResourceManager.GetString("UiQuickStyleSaved_Manual", resourceCulture); }
        }
        public static string UiQuickStyles_Manual {
            get { return ResourceManager.GetString("UiQuickStyles_Manual", resourceCulture); }
        }
        public static string UiQuickStylesCanBeManagedWhenQuickTestCases_Manual {
            get { return ResourceManager.GetString("UiQuickStylesCanBeManagedWhenQuickTestCases_Manual", resourceCulture); }
        }
        public static string UiRequiredField_Manual {
            get { return ResourceManager.GetString("UiRequiredField_Manual", resourceCulture); }
        }
        public static string UiResultColumnsComeFirst_Manual {
            get { return ResourceManager.GetString("UiResultColumnsComeFirst_Manual", resourceCulture); }
        }
        public static string UiResultFields_Manual {
            get { return ResourceManager.GetString("UiResultFields_Manual", resourceCulture); }
        }
        public static string UiSelectAQuickStyleFieldType_Manual {
            get { return ResourceManager.GetString("UiSelectAQuickStyleFieldType_Manual", resourceCulture); }
        }
        public static string UiSelectAQuickStyleToEditItsFields_Manual {
            get { return ResourceManager.GetString("UiSelectAQuickStyleToEditItsFields_Manual", resourceCulture); }
        }
        public static string UiShowHtmlPreviewDuringTesting_Manual {
            get { return ResourceManager.GetString("UiShowHtmlPreviewDuringTesting_Manual", resourceCulture); }
        }
        public static string UiTextEnterable_Manual {
            get { return ResourceManager.GetString("UiTextEnterable_Manual", resourceCulture); }
        }
        public static string UiTheQuickStyleFieldNameIsRequired_Manual {
            get { return ResourceManager.GetString("UiTheQuickStyleFieldNameIsRequired_Manual", resourceCulture); }
        }
        public static string UiTheQuickStyleFieldWasNotFound_Manual {
            get { return ResourceManager.GetString("UiTheQuickStyleFieldWasNotFound_Manual", resourceCulture); }
        }
        public static string UiTheQuickStyleNameIsRequired_Manual {
            get { return ResourceManager.GetString("UiTheQuickStyleNameIsRequired_Manual", resourceCulture); }
        }
        public static string UiTheQuickStyleWasNotFound_Manual {
            get { return ResourceManager.GetString("UiTheQuickStyleWasNotFound_Manual", resourceCulture); }
        }
        public static string UiTheSelectedQuickStyleFieldWillBeDeleted_Manual {
            get { return ResourceManager.GetString("UiTheSelectedQuickStyleFieldWillBeDeleted_Manual", resourceCulture); }
        }
        public static string UiTheSelectedQuickStyleWillBeDeleted_Manual {
            get { return ResourceManager.GetString("UiTheSelectedQuickStyleWillBeDeleted_Manual", resourceCulture); }
        }
        public static string UiThisQuickStyleFieldIsStillUsed_Manual {
            get { return ResourceManager.GetString("UiThisQuickStyleFieldIsStillUsed_Manual", resourceCulture); }
        }
        public static string UiThisQuickStyleIsStillUsed_Manual {
            get { return ResourceManager.GetString("UiThisQuickStyleIsStillUsed_Manual", resourceCulture); }
        }
        public static string UiUnchecked_Manual {
            get { return ResourceManager.GetString("UiUnchecked_Manual", resourceCulture); }
        }
        public static string UiUncheckedResult_Manual {
            get { return ResourceManager.GetString("UiUncheckedResult_Manual", resourceCulture); }
        }
        public static string UiUrl_Manual {
            get { return ResourceManager.GetString("UiUrl_Manual", resourceCulture); }
        }
        public static string UiQuickTestCases_Manual {
            get { return ResourceManager.GetString("UiQuickTestCases_Manual", resourceCulture); }
        }
        public static string UiQuickTestCasesAreDisabledForThisProject_Manual {
            get { return ResourceManager.GetString("UiQuickTestCasesAreDisabledForThisProject_Manual", resourceCulture); }
        }
        public static string UiQuickTestCasesCanBeCreatedAndEdited_Manual {
            get { return ResourceManager.GetString("UiQuickTestCasesCanBeCreatedAndEdited_Manual", resourceCulture); }
        }
        public static string UiQuickTestSettingsSaved_Manual {
            get { return ResourceManager.GetString("UiQuickTestSettingsSaved_Manual", resourceCulture); }
        }
        public static string UiQuickTestSettingsRefreshed_Manual {
            get { return ResourceManager.GetString("UiQuickTestSettingsRefreshed_Manual", resourceCulture); }
        }
        public static string UiTheQuickTestSettingsCouldNotBeSaved_Manual {
            get { return ResourceManager.GetString("UiTheQuickTestSettingsCouldNotBeSaved_Manual", resourceCulture); }
        }
        public static string UiTheQuickTestSettingsCouldNotBeLoaded_Manual {
            get { return ResourceManager.GetString("UiTheQuickTestSettingsCouldNotBeLoaded_Manual", resourceCulture); }
        }
        public static string UiTheSelectedQuickStyleWasNotFound_Manual {
            get { return ResourceManager.GetString("UiTheSelectedQuickStyleWasNotFound_Manual", resourceCulture); }
        }
        public static string UiUsedForNewQuickTestCasesWithoutA_Manual {
            get { return ResourceManager.GetString("UiUsedForNewQuickTestCasesWithoutA_Manual", resourceCulture); }
        }
        public static string UiRead_C4CE1375 {
            get { return ResourceManager.GetString("UiRead_C4CE1375", resourceCulture); }
        }
        public static string UiReadLinkedTicketStatesAgain_6F8F6DA0 {
            get { return ResourceManager.GetString("UiReadLinkedTicketStatesAgain_6F8F6DA0", resourceCulture); }
        }
        public static string UiReadStructure_9326C5D4 {
            get { return ResourceManager.GetString("UiReadStructure_9326C5D4", resourceCulture); }
        }
        public static string UiRefresh_6A77E2E3 {
            get { return ResourceManager.GetString("UiRefresh_6A77E2E3", resourceCulture); }
        }
        public static string UiRefreshBugTrackerStatus_8791D4BB {
            get { return ResourceManager.GetString("UiRefreshBugTrackerStatus_8791D4BB", resourceCulture); }
        }
        public static string UiRefreshStatus_6D583FA3 {
            get { return ResourceManager.GetString("UiRefreshStatus_6D583FA3", resourceCulture); }
        }
        public static string UiRelatedActions_B372A10F {
            get { return ResourceManager.GetString("UiRelatedActions_B372A10F", resourceCulture); }
        }
        public static string UiRemove_CE1AEC9B {
            get { return ResourceManager.GetString("UiRemove_CE1AEC9B", resourceCulture); }
        }
        public static string UiRemoveChildPermissions_27ACD3D5 {
            get { return ResourceManager.GetString("UiRemoveChildPermissions_27ACD3D5", resourceCulture); }
        }
        public static string UiRemoveChildPermissions_396FECBD {
            get { return ResourceManager.GetString("UiRemoveChildPermissions_396FECBD", resourceCulture); }
        }
        public static string UiRemoveCombination_3115F8F1 {
            get { return ResourceManager.GetString("UiRemoveCombination_3115F8F1", resourceCulture); }
        }
        public static string UiRemoveAllCombinations_Manual {
            get { return ResourceManager.GetString("UiRemoveAllCombinations_Manual", resourceCulture); }
        }
        public static string UiRemoveLink_41016DE8 {
            get { return ResourceManager.GetString("UiRemoveLink_41016DE8", resourceCulture); }
        }
        public static string UiRemoveThisBugTrackerLink_A67304D1 {
            get { return ResourceManager.GetString("UiRemoveThisBugTrackerLink_A67304D1", resourceCulture); }
        }
        public static string UiRemoveThisDependency_F7F1B77E {
            get { return ResourceManager.GetString("UiRemoveThisDependency_F7F1B77E", resourceCulture); }
        }
        public static string UiRemoveAllVariants_7C53EF38 {
            get { return ResourceManager.GetString("UiRemoveAllVariants_7C53EF38", resourceCulture); }
        }
        public static string UiAllVariantsAreRemovedWhenYouSaveTheTestCase_5D56A6D3 {
            get { return ResourceManager.GetString("UiAllVariantsAreRemovedWhenYouSaveTheTestCase_5D56A6D3", resourceCulture); }
        }
        public static string UiAllCombinationsAreRemovedWhenYouSaveThePreset_Manual {
            get { return ResourceManager.GetString("UiAllCombinationsAreRemovedWhenYouSaveThePreset_Manual", resourceCulture); }
        }
        public static string UiRemoveVariant_2F3DF739 {
            get { return ResourceManager.GetString("UiRemoveVariant_2F3DF739", resourceCulture); }
        }
        public static string UiRenameAutomatically_F6AF64EA {
            get { return ResourceManager.GetString("UiRenameAutomatically_F6AF64EA", resourceCulture); }
        }
        public static string UiRename_6B1A4E2D {
            get { return ResourceManager.GetString("UiRename_6B1A4E2D", resourceCulture); }
        }
        public static string UiRenamingAnEnvironmentCanDamageYourProject_B51F9AFD {
            get { return ResourceManager.GetString("UiRenamingAnEnvironmentCanDamageYourProject_B51F9AFD", resourceCulture); }
        }
        public static string UiRenamingATestResultAffectsExistingAndFuture_8757CEBE {
            get { return ResourceManager.GetString("UiRenamingATestResultAffectsExistingAndFuture_8757CEBE", resourceCulture); }
        }
        public static string UiReopenTestRun_A038FE02 {
            get { return ResourceManager.GetString("UiReopenTestRun_A038FE02", resourceCulture); }
        }
        public static string UiReopenTestRun_A05047AC {
            get { return ResourceManager.GetString("UiReopenTestRun_A05047AC", resourceCulture); }
        }
        public static string UiRepeatPassword_4F1C38D0 {
            get { return ResourceManager.GetString("UiRepeatPassword_4F1C38D0", resourceCulture); }
        }
        public static string UiReportedByClient_D5FC5E97 {
            get { return ResourceManager.GetString("UiReportedByClient_D5FC5E97", resourceCulture); }
        }
        public static string UiReporter_E7F53A78 {
            get { return ResourceManager.GetString("UiReporter_E7F53A78", resourceCulture); }
        }
        public static string UiReports_48CC01A0 {
            get { return ResourceManager.GetString("UiReports_48CC01A0", resourceCulture); }
        }
        public static string UiReportDesigner_Manual {
            get { return ResourceManager.GetString("UiReportDesigner_Manual", resourceCulture); }
        }
        public static string UiReportDesignerWindowsClientHint_Manual {
            get { return ResourceManager.GetString("UiReportDesignerWindowsClientHint_Manual", resourceCulture); }
        }
        public static string UiReports_5EB21518 {
            get { return ResourceManager.GetString("UiReports_5EB21518", resourceCulture); }
        }
        public static string UiRequirementChapter_78341250 {
            get { return ResourceManager.GetString("UiRequirementChapter_78341250", resourceCulture); }
        }
        public static string UiRequirementChapterId_84CCDBEC {
            get { return ResourceManager.GetString("UiRequirementChapterId_84CCDBEC", resourceCulture); }
        }
        public static string UiRequirementChapterLinked_C661E272 {
            get { return ResourceManager.GetString("UiRequirementChapterLinked_C661E272", resourceCulture); }
        }
        public static string UiRequirementChapterPath_FADC920E {
            get { return ResourceManager.GetString("UiRequirementChapterPath_FADC920E", resourceCulture); }
        }
        public static string UiRequirementChaptersCanOnlyBePastedIntoA_C217AD14 {
            get { return ResourceManager.GetString("UiRequirementChaptersCanOnlyBePastedIntoA_C217AD14", resourceCulture); }
        }
        public static string UiRequirementChaptersNeedAParentDocumentOrChapter_06E94639 {
            get { return ResourceManager.GetString("UiRequirementChaptersNeedAParentDocumentOrChapter_06E94639", resourceCulture); }
        }
        public static string UiRequirementChapterStatus_BE3F84C1 {
            get { return ResourceManager.GetString("UiRequirementChapterStatus_BE3F84C1", resourceCulture); }
        }
        public static string UiRequirementChapterVisible_012EBFE8 {
            get { return ResourceManager.GetString("UiRequirementChapterVisible_012EBFE8", resourceCulture); }
        }
        public static string UiRequirementDocument_45C0A0F6 {
            get { return ResourceManager.GetString("UiRequirementDocument_45C0A0F6", resourceCulture); }
        }
        public static string UiRequirementFoldersAndDocumentsCanOnlyBePasted_C12B7946 {
            get { return ResourceManager.GetString("UiRequirementFoldersAndDocumentsCanOnlyBePasted_C12B7946", resourceCulture); }
        }
        public static string UiRequirementItem_CEA0D685 {
            get { return ResourceManager.GetString("UiRequirementItem_CEA0D685", resourceCulture); }
        }
        public static string UiRequirementLinks_AF28D98F {
            get { return ResourceManager.GetString("UiRequirementLinks_AF28D98F", resourceCulture); }
        }
        public static string UiRequirementLinksFor0_00F586E2 {
            get { return ResourceManager.GetString("UiRequirementLinksFor0_00F586E2", resourceCulture); }
        }
        public static string UiRequirementLinksForTestLibrary_2A1DAFCA {
            get { return ResourceManager.GetString("UiRequirementLinksForTestLibrary_2A1DAFCA", resourceCulture); }
        }
        public static string UiRequirementParentPath_14069F55 {
            get { return ResourceManager.GetString("UiRequirementParentPath_14069F55", resourceCulture); }
        }
        public static string UiRequirements_E1BB1EEC {
            get { return ResourceManager.GetString("UiRequirements_E1BB1EEC", resourceCulture); }
        }
        public static string UiRequirementsAreDisabledForThisProject_7F5C21E7 {
            get { return ResourceManager.GetString("UiRequirementsAreDisabledForThisProject_7F5C21E7", resourceCulture); }
        }
        public static string UiRequirementsAreNotActive_4605549B {
            get { return ResourceManager.GetString("UiRequirementsAreNotActive_4605549B", resourceCulture); }
        }
        public static string UiRequirementsAreNotActiveForThisProject_78C19CF1 {
            get { return ResourceManager.GetString("UiRequirementsAreNotActiveForThisProject_78C19CF1", resourceCulture); }
        }
        public static string UiRequirementsIn0_E03CD8E6 {
            get { return ResourceManager.GetString("UiRequirementsIn0_E03CD8E6", resourceCulture); }
        }
        public static string UiRequirementsReport_63F081FD {
            get { return ResourceManager.GetString("UiRequirementsReport_63F081FD", resourceCulture); }
        }
        public static string UiResolvable_82438D46 {
            get { return ResourceManager.GetString("UiResolvable_82438D46", resourceCulture); }
        }
        public static string UiResolvedProjects_398362B0 {
            get { return ResourceManager.GetString("UiResolvedProjects_398362B0", resourceCulture); }
        }
        public static string UiRestore_404C9763 {
            get { return ResourceManager.GetString("UiRestore_404C9763", resourceCulture); }
        }
        public static string UiRestoreRemainsLimitedToTheWindowsClientUntil_FB772635 {
            get { return ResourceManager.GetString("UiRestoreRemainsLimitedToTheWindowsClientUntil_FB772635", resourceCulture); }
        }
        public static string UiResult_55B76C55 {
            get { return ResourceManager.GetString("UiResult_55B76C55", resourceCulture); }
        }
        public static string UiResultDistribution_2B353A42 {
            get { return ResourceManager.GetString("UiResultDistribution_2B353A42", resourceCulture); }
        }
        public static string UiResultStatesUsedByTestRuns_A2F2C22B {
            get { return ResourceManager.GetString("UiResultStatesUsedByTestRuns_A2F2C22B", resourceCulture); }
        }
        public static string UiResultStatusUnavailable_4333C53C {
            get { return ResourceManager.GetString("UiResultStatusUnavailable_4333C53C", resourceCulture); }
        }
        public static string UiReturn_FCFF3906 {
            get { return ResourceManager.GetString("UiReturn_FCFF3906", resourceCulture); }
        }
        public static string UiReturnReviewItem_7B886530 {
            get { return ResourceManager.GetString("UiReturnReviewItem_7B886530", resourceCulture); }
        }
        public static string UiReview_6B204D9E {
            get { return ResourceManager.GetString("UiReview_6B204D9E", resourceCulture); }
        }
        public static string UiReviewGroup_6D3AAAEC {
            get { return ResourceManager.GetString("UiReviewGroup_6D3AAAEC", resourceCulture); }
        }
        public static string UiReviewGroups_CE14F4E2 {
            get { return ResourceManager.GetString("UiReviewGroups_CE14F4E2", resourceCulture); }
        }
        public static string UiReviewHistory_6DE6B24F {
            get { return ResourceManager.GetString("UiReviewHistory_6DE6B24F", resourceCulture); }
        }
        public static string UiReviewIsNotActiveForThisProject_EAC11BE0 {
            get { return ResourceManager.GetString("UiReviewIsNotActiveForThisProject_EAC11BE0", resourceCulture); }
        }
        public static string UiReviewIsNotEnabled_5C9D448D {
            get { return ResourceManager.GetString("UiReviewIsNotEnabled_5C9D448D", resourceCulture); }
        }
        public static string UiReviewItem_42AB9402 {
            get { return ResourceManager.GetString("UiReviewItem_42AB9402", resourceCulture); }
        }
        public static string UiReviews_77FB302B {
            get { return ResourceManager.GetString("UiReviews_77FB302B", resourceCulture); }
        }
        public static string UiReviewSaved_13D18EB7 {
            get { return ResourceManager.GetString("UiReviewSaved_13D18EB7", resourceCulture); }
        }
        public static string UiReviewSettings_B5BB1791 {
            get { return ResourceManager.GetString("UiReviewSettings_B5BB1791", resourceCulture); }
        }
        public static string UiReviewSettingsSaved_6DAFC4EE {
            get { return ResourceManager.GetString("UiReviewSettingsSaved_6DAFC4EE", resourceCulture); }
        }
        public static string UiReviewSettingsRefreshed_Manual {
            get { return ResourceManager.GetString("UiReviewSettingsRefreshed_Manual", resourceCulture); }
        }
        public static string UiTheReviewSettingsCouldNotBeLoaded_Manual {
            get { return ResourceManager.GetString("UiTheReviewSettingsCouldNotBeLoaded_Manual", resourceCulture); }
        }
        public static string UiReviewStarted_53EE13A2 {
            get { return ResourceManager.GetString("UiReviewStarted_53EE13A2", resourceCulture); }
        }
        public static string UiReviewState_E96F38E0 {
            get { return ResourceManager.GetString("UiReviewState_E96F38E0", resourceCulture); }
        }
        public static string UiReviewStatus_B0E9D733 {
            get { return ResourceManager.GetString("UiReviewStatus_B0E9D733", resourceCulture); }
        }
        public static string UiReviewStatuses_6BA61095 {
            get { return ResourceManager.GetString("UiReviewStatuses_6BA61095", resourceCulture); }
        }
        public static string UiReviewStatusFor0_2D559B12 {
            get { return ResourceManager.GetString("UiReviewStatusFor0_2D559B12", resourceCulture); }
        }
        public static string UiReviewStatusForTestLibrary_07303D9E {
            get { return ResourceManager.GetString("UiReviewStatusForTestLibrary_07303D9E", resourceCulture); }
        }
        public static string UiReviewStatusKey_7EA6A29A {
            get { return ResourceManager.GetString("UiReviewStatusKey_7EA6A29A", resourceCulture); }
        }
        public static string UiReviewStatusLastCommentAndWorkflowActionsFor_92044716 {
            get { return ResourceManager.GetString("UiReviewStatusLastCommentAndWorkflowActionsFor_92044716", resourceCulture); }
        }
        public static string UiReviewStatusLastCommentAndWorkflowActionsFor_B710612A {
            get { return ResourceManager.GetString("UiReviewStatusLastCommentAndWorkflowActionsFor_B710612A", resourceCulture); }
        }
        public static string UiReviewUser_7098566D {
            get { return ResourceManager.GetString("UiReviewUser_7098566D", resourceCulture); }
        }
        public static string UiRevoke_B90C176F {
            get { return ResourceManager.GetString("UiRevoke_B90C176F", resourceCulture); }
        }
        public static string UiRevoked_EEA96074 {
            get { return ResourceManager.GetString("UiRevoked_EEA96074", resourceCulture); }
        }
        public static string UiRevokeThisMcpApiKey_2F13DCCF {
            get { return ResourceManager.GetString("UiInzwyfPxnoVkhQggFvt_9K35GGEX", resourceCulture); }
        }
        public static string UiRevokeThisMcpApiKey_6DFAB924 {
            get { return ResourceManager.GetString("UiNefntcQgxqXmyTozMew_7HNBZ445", resourceCulture); }
        }
        public static string UiRichTextRtf_017E9A59 {
            get { return ResourceManager.GetString("UiRichTextRtf_017E9A59", resourceCulture); }
        }
        public static string UiRole_531BD6B9 {
            get { return ResourceManager.GetString("UiRole_531BD6B9", resourceCulture); }
        }
        public static string UiRoles_65A84165 {
            get { return ResourceManager.GetString("UiRoles_65A84165", resourceCulture); }
        }
        public static string UiRootReportWithVisibleDirectTestCaseDependencies_FC44622E {
            get { return ResourceManager.GetString("UiRootReportWithVisibleDirectTestCaseDependencies_FC44622E", resourceCulture); }
        }
        public static string UiRootReportWithVisibleTestCasesAndTheir_429BAF2D {
            get { return ResourceManager.GetString("UiRootReportWithVisibleTestCasesAndTheir_429BAF2D", resourceCulture); }
        }
        public static string UiRootReportWithVisibleTestCasesAndTheir_5CA52E93 {
            get { return ResourceManager.GetString("UiRootReportWithVisibleTestCasesAndTheir_5CA52E93", resourceCulture); }
        }
        public static string UiRootReportWithVisibleTestCasesAndTheir_B16C68FF {
            get { return ResourceManager.GetString("UiRootReportWithVisibleTestCasesAndTheir_B16C68FF", resourceCulture); }
        }
        public static string UiRootReportWithVisibleTestCasesGroupedBy_CF4A7C0E {
            get { return ResourceManager.GetString("UiRootReportWithVisibleTestCasesGroupedBy_CF4A7C0E", resourceCulture); }
        }
        public static string UiRootReportWithVisibleTestCasesVariantsAnd_EBE14E89 {
            get { return ResourceManager.GetString("UiRootReportWithVisibleTestCasesVariantsAnd_EBE14E89", resourceCulture); }
        }
        public static string UiRootTestUnits_DD037C7B {
            get { return ResourceManager.GetString("UiRootTestUnits_DD037C7B", resourceCulture); }
        }
        public static string UiRunning_2ADD9EAE {
            get { return ResourceManager.GetString("UiRunning_2ADD9EAE", resourceCulture); }
        }
        public static string UiRunTest_ABF0BBD6 {
            get { return ResourceManager.GetString("UiRunTest_ABF0BBD6", resourceCulture); }
        }
        public static string UiSave_054D1003 {
            get { return ResourceManager.GetString("UiSave_054D1003", resourceCulture); }
        }
    }
}
