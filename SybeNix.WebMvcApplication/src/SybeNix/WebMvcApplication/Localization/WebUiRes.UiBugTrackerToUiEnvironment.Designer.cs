#pragma warning disable 1591

namespace SybeNix.WebMvcApplication.Localization {
    
    
    /// <summary>
    ///   Provides localized web UI text for the MVC application.
    ///</summary>
    public partial class WebUiRes {

        public static string UiBugTrackerItemCreated_68FBDCD5 {
            get {
                return ResourceManager.GetString("UiBugTrackerItemCreated_68FBDCD5", resourceCulture);
            }
        }

        public static string UiBugTrackerItemId_FE7AFEE5 {
            get {
                return ResourceManager.GetString("UiBugTrackerItemId_FE7AFEE5", resourceCulture);
            }
        }

        public static string UiBugTrackerLinkRemoved_AF0FC948 {
            get {
                return ResourceManager.GetString("UiBugTrackerLinkRemoved_AF0FC948", resourceCulture);
            }
        }

        public static string UiBugTrackerLinks_0E096A6E {
            get {
                return ResourceManager.GetString("UiBugTrackerLinks_0E096A6E", resourceCulture);
            }
        }

        public static string UiBugTrackerLinksFor0_098B7284 {
            get {
                return ResourceManager.GetString("UiBugTrackerLinksFor0_098B7284", resourceCulture);
            }
        }

        public static string UiBugTrackerLinksForTestLibrary_094B07B1 {
            get {
                return ResourceManager.GetString("UiBugTrackerLinksForTestLibrary_094B07B1", resourceCulture);
            }
        }

        public static string UiBugTrackerProject_07171BFB {
            get {
                return ResourceManager.GetString("UiBugTrackerProject_07171BFB", resourceCulture);
            }
        }

        public static string UiBugTrackerProjectId_57881746 {
            get {
                return ResourceManager.GetString("UiBugTrackerProjectId_57881746", resourceCulture);
            }
        }

        public static string UiBugTrackerSettingsSaved_50138422 {
            get {
                return ResourceManager.GetString("UiBugTrackerSettingsSaved_50138422", resourceCulture);
            }
        }

        public static string UiBugTrackerSettingsRefreshed_Manual {
            get {
                return ResourceManager.GetString("UiBugTrackerSettingsRefreshed_Manual", resourceCulture);
            }
        }

        public static string UiTheBugTrackerSettingsCouldNotBeLoaded_Manual {
            get {
                return ResourceManager.GetString("UiTheBugTrackerSettingsCouldNotBeLoaded_Manual", resourceCulture);
            }
        }

        public static string UiTheBugTrackerSettingsCouldNotBeSaved_Manual {
            get {
                return ResourceManager.GetString("UiTheBugTrackerSettingsCouldNotBeSaved_Manual", resourceCulture);
            }
        }

        public static string UiBugTrackerProjectIdMustBeZeroOrPositive_Manual {
            get {
                return ResourceManager.GetString("UiBugTrackerProjectIdMustBeZeroOrPositive_Manual", resourceCulture);
            }
        }

        public static string UiBugTrackerBugEnteringFieldsAreInvalid_Manual {
            get {
                return ResourceManager.GetString("UiBugTrackerBugEnteringFieldsAreInvalid_Manual", resourceCulture);
            }
        }

        public static string UiProjectBugTrackerIsActiveHint_Manual {
            get {
                return ResourceManager.GetString("UiProjectBugTrackerIsActiveHint_Manual", resourceCulture);
            }
        }

        public static string UiProjectBugTrackerIsDisabledHint_Manual {
            get {
                return ResourceManager.GetString("UiProjectBugTrackerIsDisabledHint_Manual", resourceCulture);
            }
        }

        public static string UiFieldType_Manual {
            get {
                return ResourceManager.GetString("UiFieldType_Manual", resourceCulture);
            }
        }

        public static string UiListValues_Manual {
            get {
                return ResourceManager.GetString("UiListValues_Manual", resourceCulture);
            }
        }

        public static string UiRows_Manual {
            get {
                return ResourceManager.GetString("UiRows_Manual", resourceCulture);
            }
        }

        public static string UiReadOnly_Manual {
            get {
                return ResourceManager.GetString("UiReadOnly_Manual", resourceCulture);
            }
        }

        public static string UiNoCustomSettingsAvailableForThisBugTrackerType_Manual {
            get {
                return ResourceManager.GetString("UiNoCustomSettingsAvailableForThisBugTrackerType_Manual", resourceCulture);
            }
        }

        public static string UiLeaveEmptyToKeepExistingPasswordUnchanged_Manual {
            get {
                return ResourceManager.GetString("UiLeaveEmptyToKeepExistingPasswordUnchanged_Manual", resourceCulture);
            }
        }

        public static string UiNoPasswordIsCurrentlyStored_Manual {
            get {
                return ResourceManager.GetString("UiNoPasswordIsCurrentlyStored_Manual", resourceCulture);
            }
        }

        public static string UiRemoveStoredPassword_Manual {
            get {
                return ResourceManager.GetString("UiRemoveStoredPassword_Manual", resourceCulture);
            }
        }

        public static string UiMcpApiKeys_Manual {
            get {
                return ResourceManager.GetString("UiMcpApiKeys_Manual", resourceCulture);
            }
        }

        public static string UiLeaveEmptyToKeepExistingTokenUnchanged_Manual {
            get {
                return ResourceManager.GetString("UiLeaveEmptyToKeepExistingTokenUnchanged_Manual", resourceCulture);
            }
        }

        public static string UiNoTokenIsCurrentlyStored_Manual {
            get {
                return ResourceManager.GetString("UiNoTokenIsCurrentlyStored_Manual", resourceCulture);
            }
        }

        public static string UiRemoveStoredToken_Manual {
            get {
                return ResourceManager.GetString("UiRemoveStoredToken_Manual", resourceCulture);
            }
        }

        public static string UiAddToBugTrackerByDefault_Manual {
            get {
                return ResourceManager.GetString("UiAddToBugTrackerByDefault_Manual", resourceCulture);
            }
        }

        public static string UiAddToBugTrackerByDefaultHint_Manual {
            get {
                return ResourceManager.GetString("UiAddToBugTrackerByDefaultHint_Manual", resourceCulture);
            }
        }

        public static string UiBugTrackerStatusRefreshed_7DA79B8C {
            get {
                return ResourceManager.GetString("UiBugTrackerStatusRefreshed_7DA79B8C", resourceCulture);
            }
        }

        public static string UiBugTrackerStatusRefreshedWithErrors_42FAC3A8 {
            get {
                return ResourceManager.GetString("UiBugTrackerStatusRefreshedWithErrors_42FAC3A8", resourceCulture);
            }
        }

        public static string UiCancel_30FFF70F {
            get {
                return ResourceManager.GetString("UiCancel_30FFF70F", resourceCulture);
            }
        }

        public static string UiCategory_5DA02B97 {
            get {
                return ResourceManager.GetString("UiCategory_5DA02B97", resourceCulture);
            }
        }

        public static string UiChangeEditorHeight_B4422EB7 {
            get {
                return ResourceManager.GetString("UiChangeEditorHeight_B4422EB7", resourceCulture);
            }
        }

        public static string UiChangePassword_7FA6C328 {
            get {
                return ResourceManager.GetString("UiChangePassword_7FA6C328", resourceCulture);
            }
        }

        public static string UiChapter_B776106E {
            get {
                return ResourceManager.GetString("UiChapter_B776106E", resourceCulture);
            }
        }

        public static string UiChapters_D041FF06 {
            get {
                return ResourceManager.GetString("UiChapters_D041FF06", resourceCulture);
            }
        }

        public static string UiChaptersToImport_1D125C0D {
            get {
                return ResourceManager.GetString("UiChaptersToImport_1D125C0D", resourceCulture);
            }
        }

        public static string UiChartColor_DDA629D6 {
            get {
                return ResourceManager.GetString("UiChartColor_DDA629D6", resourceCulture);
            }
        }

        public static string UiClear_089DC748 {
            get {
                return ResourceManager.GetString("UiClear_089DC748", resourceCulture);
            }
        }

        public static string UiClearDirectValues_87DAFF0B {
            get {
                return ResourceManager.GetString("UiClearDirectValues_87DAFF0B", resourceCulture);
            }
        }

        public static string UiClipboardImageUploaded_6DBAE591 {
            get {
                return ResourceManager.GetString("UiClipboardImageUploaded_6DBAE591", resourceCulture);
            }
        }

        public static string UiClonePreset_5B156287 {
            get {
                return ResourceManager.GetString("UiClonePreset_5B156287", resourceCulture);
            }
        }

        public static string UiCodexConfigurationExample_63C302FC {
            get {
                return ResourceManager.GetString("UiCodexConfigurationExample_63C302FC", resourceCulture);
            }
        }

        public static string UiCollapseAll_40015CB7 {
            get {
                return ResourceManager.GetString("UiCollapseAll_40015CB7", resourceCulture);
            }
        }

        public static string UiCollapseAll_52912711 {
            get {
                return ResourceManager.GetString("UiCollapseAll_52912711", resourceCulture);
            }
        }

        public static string UiCollapseNavigation_Manual {
            get {
                return ResourceManager.GetString("UiCollapseNavigation_Manual", resourceCulture);
            }
        }

        public static string UiColumnMapping_2F0B0843 {
            get {
                return ResourceManager.GetString("UiColumnMapping_2F0B0843", resourceCulture);
            }
        }

        public static string UiColumns_CD4D0A85 {
            get {
                return ResourceManager.GetString("UiColumns_CD4D0A85", resourceCulture);
            }
        }

        public static string UiCombination_04F1E489 {
            get {
                return ResourceManager.GetString("UiCombination_04F1E489", resourceCulture);
            }
        }

        public static string UiCombinations_EC884AC6 {
            get {
                return ResourceManager.GetString("UiCombinations_EC884AC6", resourceCulture);
            }
        }

        public static string UiComment_A1AA2CFA {
            get {
                return ResourceManager.GetString("UiComment_A1AA2CFA", resourceCulture);
            }
        }

        public static string UiConfigureTheScriptThatIsOfferedForThis_DD456A94 {
            get {
                return ResourceManager.GetString("UiConfigureTheScriptThatIsOfferedForThis_DD456A94", resourceCulture);
            }
        }

        public static string UiConnectMcpServer_BCD1922B {
            get {
                return ResourceManager.GetString("UiConnectMcpServer_BCD1922B", resourceCulture);
            }
        }

        public static string UiContent_8C5DD14D {
            get {
                return ResourceManager.GetString("UiContent_8C5DD14D", resourceCulture);
            }
        }

        public static string UiContext_066EBD08 {
            get {
                return ResourceManager.GetString("UiContext_066EBD08", resourceCulture);
            }
        }

        public static string UiControlsWhetherTestCasesAndRequirementsCanBe_A2D99A08 {
            get {
                return ResourceManager.GetString("UiControlsWhetherTestCasesAndRequirementsCanBe_A2D99A08", resourceCulture);
            }
        }

        public static string UiCopied_BDCC8FAB {
            get {
                return ResourceManager.GetString("UiCopied_BDCC8FAB", resourceCulture);
            }
        }

        public static string UiCopiedToTheWebClipboard_88D47D36 {
            get {
                return ResourceManager.GetString("UiCopiedToTheWebClipboard_88D47D36", resourceCulture);
            }
        }

        public static string UiCopy_E53FBB3B {
            get {
                return ResourceManager.GetString("UiCopy_E53FBB3B", resourceCulture);
            }
        }

        public static string UiCopyLink_1BD912EE {
            get {
                return ResourceManager.GetString("UiCopyLink_1BD912EE", resourceCulture);
            }
        }

        public static string UiCopyPermissions_DF53DBD1 {
            get {
                return ResourceManager.GetString("UiCopyPermissions_DF53DBD1", resourceCulture);
            }
        }

        public static string UiCopyProjectuniqueid_72926CF2 {
            get {
                return ResourceManager.GetString("UiCopyProjectuniqueid_72926CF2", resourceCulture);
            }
        }

        public static string UiCopyShortProjectId_BA64A986 {
            get {
                return ResourceManager.GetString("UiCopyShortProjectId_BA64A986", resourceCulture);
            }
        }

        public static string UiCount_07317F31 {
            get {
                return ResourceManager.GetString("UiCount_07317F31", resourceCulture);
            }
        }

        public static string UiCount_42B6BD81 {
            get {
                return ResourceManager.GetString("UiCount_42B6BD81", resourceCulture);
            }
        }

        public static string UiCoverage_D355E227 {
            get {
                return ResourceManager.GetString("UiCoverage_D355E227", resourceCulture);
            }
        }

        public static string UiCreate_6FE9CC40 {
            get {
                return ResourceManager.GetString("UiCreate_6FE9CC40", resourceCulture);
            }
        }

        public static string UiCreateApiKey_C2AFBB64 {
            get {
                return ResourceManager.GetString("UiCreateApiKey_C2AFBB64", resourceCulture);
            }
        }

        public static string UiCreateBugTrackerTicket_C11F078F {
            get {
                return ResourceManager.GetString("UiCreateBugTrackerTicket_C11F078F", resourceCulture);
            }
        }

        public static string UiCreated_35123654 {
            get {
                return ResourceManager.GetString("UiCreated_35123654", resourceCulture);
            }
        }

        public static string UiCreated_E436CD6A {
            get {
                return ResourceManager.GetString("UiCreated_E436CD6A", resourceCulture);
            }
        }

        public static string UiCreated0G_E5814A94 {
            get {
                return ResourceManager.GetString("UiCreated0G_E5814A94", resourceCulture);
            }
        }

        public static string UiCreatedBy_5B9C8164 {
            get {
                return ResourceManager.GetString("UiCreatedBy_5B9C8164", resourceCulture);
            }
        }

        public static string UiCreatedBy_66A489B4 {
            get {
                return ResourceManager.GetString("UiCreatedBy_66A489B4", resourceCulture);
            }
        }

        public static string UiCreatedOn_FD0499D7 {
            get {
                return ResourceManager.GetString("UiCreatedOn_FD0499D7", resourceCulture);
            }
        }

        public static string UiCreateTestCases_3447C905 {
            get {
                return ResourceManager.GetString("UiCreateTestCases_3447C905", resourceCulture);
            }
        }

        public static string UiCreateTestCasesFromRequirements_63452FE9 {
            get {
                return ResourceManager.GetString("UiCreateTestCasesFromRequirements_63452FE9", resourceCulture);
            }
        }

        public static string UiCreateTicket_BE0ECC7A {
            get {
                return ResourceManager.GetString("UiCreateTicket_BE0ECC7A", resourceCulture);
            }
        }

        public static string UiCreatingTestCases_797E46DB {
            get {
                return ResourceManager.GetString("UiCreatingTestCases_797E46DB", resourceCulture);
            }
        }

        public static string UiCumulatedResults_72E499FB {
            get {
                return ResourceManager.GetString("UiCumulatedResults_72E499FB", resourceCulture);
            }
        }

        public static string UiCurrentVariant_E71659F2 {
            get {
                return ResourceManager.GetString("UiCurrentVariant_E71659F2", resourceCulture);
            }
        }

        public static string UiCut_51C18243 {
            get {
                return ResourceManager.GetString("UiCut_51C18243", resourceCulture);
            }
        }

        public static string UiDashboard_D3951D86 {
            get {
                return ResourceManager.GetString("UiDashboard_D3951D86", resourceCulture);
            }
        }

        public static string UiDate_1675B89B {
            get {
                return ResourceManager.GetString("UiDate_1675B89B", resourceCulture);
            }
        }

        public static string UiDefault_0061AEBF {
            get {
                return ResourceManager.GetString("UiDefault_0061AEBF", resourceCulture);
            }
        }

        public static string UiDefaultAttributeStyle_2F077990 {
            get {
                return ResourceManager.GetString("UiDefaultAttributeStyle_2F077990", resourceCulture);
            }
        }

        public static string UiDefaultPresetSaved_157E8B10 {
            get {
                return ResourceManager.GetString("UiDefaultPresetSaved_157E8B10", resourceCulture);
            }
        }

        public static string UiDefaultQuickStyle_D5594740 {
            get {
                return ResourceManager.GetString("UiDefaultQuickStyle_D5594740", resourceCulture);
            }
        }

        public static string UiDefaultReviewGroup_7C88003D {
            get {
                return ResourceManager.GetString("UiDefaultReviewGroup_7C88003D", resourceCulture);
            }
        }

        public static string UiDefaults_1C5A860D {
            get {
                return ResourceManager.GetString("UiDefaults_1C5A860D", resourceCulture);
            }
        }

        public static string UiDefaultVariantPreset_55A43194 {
            get {
                return ResourceManager.GetString("UiDefaultVariantPreset_55A43194", resourceCulture);
            }
        }

        public static string UiDelete_A64DA348 {
            get {
                return ResourceManager.GetString("UiDelete_A64DA348", resourceCulture);
            }
        }

        public static string UiDeleteAttachment_1A05E071 {
            get {
                return ResourceManager.GetString("UiDeleteAttachment_1A05E071", resourceCulture);
            }
        }

        public static string UiDeleted_A361CD91 {
            get {
                return ResourceManager.GetString("UiDeleted_A361CD91", resourceCulture);
            }
        }

        public static string UiDeleteExternalProgram_2B158205 {
            get {
                return ResourceManager.GetString("UiDeleteExternalProgram_2B158205", resourceCulture);
            }
        }

        public static string UiDeleteItem_89C5A62A {
            get {
                return ResourceManager.GetString("UiDeleteItem_89C5A62A", resourceCulture);
            }
        }

        public static string UiDeletePermission_B5299C9C {
            get {
                return ResourceManager.GetString("UiDeletePermission_B5299C9C", resourceCulture);
            }
        }

        public static string UiDeletePreset_3E824A93 {
            get {
                return ResourceManager.GetString("UiDeletePreset_3E824A93", resourceCulture);
            }
        }

        public static string UiDeleteProfile_482245EF {
            get {
                return ResourceManager.GetString("UiDeleteProfile_482245EF", resourceCulture);
            }
        }

        public static string UiDeleteReferencedVariants_Manual {
            get {
                return ResourceManager.GetString("UiDeleteReferencedVariants_Manual", resourceCulture);
            }
        }

        public static string UiDeleteTestResult_6C4C0D9F {
            get {
                return ResourceManager.GetString("UiDeleteTestResult_6C4C0D9F", resourceCulture);
            }
        }

        public static string UiDeleteTestVariant_62A0E89D {
            get {
                return ResourceManager.GetString("UiDeleteTestVariant_62A0E89D", resourceCulture);
            }
        }

        public static string UiDeleteThisDirectPermission_3A3A4837 {
            get {
                return ResourceManager.GetString("UiDeleteThisDirectPermission_3A3A4837", resourceCulture);
            }
        }

        public static string UiDeleteThisMcpApiKey_18440EFA {
            get {
                return ResourceManager.GetString("UiVrhffcUltiBrkOjzMyo_92946HOI", resourceCulture);
            }
        }

        public static string UiDeleteThisRequirementItem_3EDA2BFB {
            get {
                return ResourceManager.GetString("UiDeleteThisRequirementItem_3EDA2BFB", resourceCulture);
            }
        }

        public static string UiDeletingAnEnvironmentCanDamageYourProject_BF3D4D8B {
            get {
                return ResourceManager.GetString("UiDeletingAnEnvironmentCanDamageYourProject_BF3D4D8B", resourceCulture);
            }
        }

        public static string UiDeletingAPresetRemovesItsSavedCombinationsExisting_B447745B {
            get {
                return ResourceManager.GetString("UiDeletingAPresetRemovesItsSavedCombinationsExisting_B447745B", resourceCulture);
            }
        }

        public static string UiDeletingATestResultCanDamageYourProject_79062C4B {
            get {
                return ResourceManager.GetString("UiDeletingATestResultCanDamageYourProject_79062C4B", resourceCulture);
            }
        }

        public static string UiDeletingATestVariantAlsoAffectsTheAvailable_8DA91C59 {
            get {
                return ResourceManager.GetString("UiDeletingATestVariantAlsoAffectsTheAvailable_8DA91C59", resourceCulture);
            }
        }

        public static string UiDependencies_4BB22E61 {
            get {
                return ResourceManager.GetString("UiDependencies_4BB22E61", resourceCulture);
            }
        }

        public static string UiDependenciesAdded0Skipped1_E49158A5 {
            get {
                return ResourceManager.GetString("UiDependenciesAdded0Skipped1_E49158A5", resourceCulture);
            }
        }

        public static string UiDependenciesFor0_052450EF {
            get {
                return ResourceManager.GetString("UiDependenciesFor0_052450EF", resourceCulture);
            }
        }

        public static string UiDependenciesForTestLibrary_F6EF0155 {
            get {
                return ResourceManager.GetString("UiDependenciesForTestLibrary_F6EF0155", resourceCulture);
            }
        }

        public static string UiDependencyId_FAC52126 {
            get {
                return ResourceManager.GetString("UiDependencyId_FAC52126", resourceCulture);
            }
        }

        public static string UiDependencyOrder_E356E664 {
            get {
                return ResourceManager.GetString("UiDependencyOrder_E356E664", resourceCulture);
            }
        }

        public static string UiDependencySelection_A9164D4B {
            get {
                return ResourceManager.GetString("UiDependencySelection_A9164D4B", resourceCulture);
            }
        }

        public static string UiDependentTestCase_765F1032 {
            get {
                return ResourceManager.GetString("UiDependentTestCase_765F1032", resourceCulture);
            }
        }

        public static string UiDependentTestCaseId_6DF6D6A7 {
            get {
                return ResourceManager.GetString("UiDependentTestCaseId_6DF6D6A7", resourceCulture);
            }
        }

        public static string UiDependentTestCasePath_3275E3F1 {
            get {
                return ResourceManager.GetString("UiDependentTestCasePath_3275E3F1", resourceCulture);
            }
        }

        public static string UiDependentTestCaseStatus_26CCC3B0 {
            get {
                return ResourceManager.GetString("UiDependentTestCaseStatus_26CCC3B0", resourceCulture);
            }
        }

        public static string UiDependentTestCaseVisible_589E7CB5 {
            get {
                return ResourceManager.GetString("UiDependentTestCaseVisible_589E7CB5", resourceCulture);
            }
        }

        public static string UiDependentTestUnit_DA2C80EF {
            get {
                return ResourceManager.GetString("UiDependentTestUnit_DA2C80EF", resourceCulture);
            }
        }

        public static string UiDescription_076F651B {
            get {
                return ResourceManager.GetString("UiDescription_076F651B", resourceCulture);
            }
        }

        public static string UiDesignation_362B481D {
            get {
                return ResourceManager.GetString("UiDesignation_362B481D", resourceCulture);
            }
        }

        public static string UiDestination_0BB7D0DF {
            get {
                return ResourceManager.GetString("UiDestination_0BB7D0DF", resourceCulture);
            }
        }

        public static string UiDetails_7DCF41A4 {
            get {
                return ResourceManager.GetString("UiDetails_7DCF41A4", resourceCulture);
            }
        }

        public static string UiDirect_7FD39342 {
            get {
                return ResourceManager.GetString("UiDirect_7FD39342", resourceCulture);
            }
        }

        public static string UiDirectAdvancedSettings_4C6EE103 {
            get {
                return ResourceManager.GetString("UiDirectAdvancedSettings_4C6EE103", resourceCulture);
            }
        }

        public static string UiDisabled_D993A176 {
            get {
                return ResourceManager.GetString("UiDisabled_D993A176", resourceCulture);
            }
        }

        public static string UiDocument_EB43E6A2 {
            get {
                return ResourceManager.GetString("UiDocument_EB43E6A2", resourceCulture);
            }
        }

        public static string UiDoNotImport_713820B8 {
            get {
                return ResourceManager.GetString("UiDoNotImport_713820B8", resourceCulture);
            }
        }

        public static string UiDown_75BDAEF0 {
            get {
                return ResourceManager.GetString("UiDown_75BDAEF0", resourceCulture);
            }
        }

        public static string UiDownload_C09CA61A {
            get {
                return ResourceManager.GetString("UiDownload_C09CA61A", resourceCulture);
            }
        }

        public static string UiDownload_CCBAD833 {
            get {
                return ResourceManager.GetString("UiDownload_CCBAD833", resourceCulture);
            }
        }

        public static string UiDownloadAllAttachments_319680BB {
            get {
                return ResourceManager.GetString("UiDownloadAllAttachments_319680BB", resourceCulture);
            }
        }

        public static string UiDownloadAttachments_FB0EC940 {
            get {
                return ResourceManager.GetString("UiDownloadAttachments_FB0EC940", resourceCulture);
            }
        }

        public static string UiDownloadVisibleTestLibraryAttachmentsAsZip_Manual {
            get {
                return ResourceManager.GetString("UiDownloadVisibleTestLibraryAttachmentsAsZip_Manual", resourceCulture);
            }
        }

        public static string UiDownloadExcel_51CFEE17 {
            get {
                return ResourceManager.GetString("UiDownloadExcel_51CFEE17", resourceCulture);
            }
        }

        public static string UiDragToChangeTheEditorHeight_BEAFED0E {
            get {
                return ResourceManager.GetString("UiDragToChangeTheEditorHeight_BEAFED0E", resourceCulture);
            }
        }

        public static string UiDuplicate_436520E0 {
            get {
                return ResourceManager.GetString("UiDuplicate_436520E0", resourceCulture);
            }
        }

        public static string UiDuration_2CC28C18 {
            get {
                return ResourceManager.GetString("UiDuration_2CC28C18", resourceCulture);
            }
        }

        public static string UiDynamicallyLinked_8FC9B074 {
            get {
                return ResourceManager.GetString("UiDynamicallyLinked_8FC9B074", resourceCulture);
            }
        }

        public static string UiDynamicField_21C70226 {
            get {
                return ResourceManager.GetString("UiDynamicField_21C70226", resourceCulture);
            }
        }

        public static string UiDynamicFields_26602109 {
            get {
                return ResourceManager.GetString("UiDynamicFields_26602109", resourceCulture);
            }
        }

        public static string UiDynamicFieldsAreDisabledForThisProject_F901BC0B {
            get {
                return ResourceManager.GetString("UiDynamicFieldsAreDisabledForThisProject_F901BC0B", resourceCulture);
            }
        }

        public static string UiEdit_FA637D1A {
            get {
                return ResourceManager.GetString("UiEdit_FA637D1A", resourceCulture);
            }
        }

        public static string UiEditExternalProgram_AD06062E {
            get {
                return ResourceManager.GetString("UiEditExternalProgram_AD06062E", resourceCulture);
            }
        }

        public static string UiEditPermission_C140E383 {
            get {
                return ResourceManager.GetString("UiEditPermission_C140E383", resourceCulture);
            }
        }

        public static string UiEditPreset_8A2FE89E {
            get {
                return ResourceManager.GetString("UiEditPreset_8A2FE89E", resourceCulture);
            }
        }

        public static string UiEditTestCase_3534D67A {
            get {
                return ResourceManager.GetString("UiEditTestCase_3534D67A", resourceCulture);
            }
        }

        public static string UiEditTestEnvironment_4265FE75 {
            get {
                return ResourceManager.GetString("UiEditTestEnvironment_4265FE75", resourceCulture);
            }
        }

        public static string UiEditTestFolder_6F04D34A {
            get {
                return ResourceManager.GetString("UiEditTestFolder_6F04D34A", resourceCulture);
            }
        }

        public static string UiEditTestPlan_09404FB1 {
            get {
                return ResourceManager.GetString("UiEditTestPlan_09404FB1", resourceCulture);
            }
        }

        public static string UiEditTestResult_A7485E29 {
            get {
                return ResourceManager.GetString("UiEditTestResult_A7485E29", resourceCulture);
            }
        }

        public static string UiEditTestRun_34C9207F {
            get {
                return ResourceManager.GetString("UiEditTestRun_34C9207F", resourceCulture);
            }
        }

        public static string UiEditTestUnit_1C0E7A80 {
            get {
                return ResourceManager.GetString("UiEditTestUnit_1C0E7A80", resourceCulture);
            }
        }

        public static string UiEditTestVariant_03BC5B53 {
            get {
                return ResourceManager.GetString("UiEditTestVariant_03BC5B53", resourceCulture);
            }
        }

        public static string UiEditUser_485E1237 {
            get {
                return ResourceManager.GetString("UiEditUser_485E1237", resourceCulture);
            }
        }

        public static string UiEditVariant_5D006993 {
            get {
                return ResourceManager.GetString("UiEditVariant_5D006993", resourceCulture);
            }
        }

        public static string UiEditVariants_300A2AEE {
            get {
                return ResourceManager.GetString("UiEditVariants_300A2AEE", resourceCulture);
            }
        }

        public static string UiEffectiveAdvancedSettings_7232F982 {
            get {
                return ResourceManager.GetString("UiEffectiveAdvancedSettings_7232F982", resourceCulture);
            }
        }

        public static string UiEffectiveProjectId_0B18D7D1 {
            get {
                return ResourceManager.GetString("UiEffectiveProjectId_0B18D7D1", resourceCulture);
            }
        }

        public static string UiEffectiveValue_3CFE666B {
            get {
                return ResourceManager.GetString("UiEffectiveValue_3CFE666B", resourceCulture);
            }
        }

        public static string UiEffectiveValue_86144E8D {
            get {
                return ResourceManager.GetString("UiEffectiveValue_86144E8D", resourceCulture);
            }
        }

        public static string UiEffectiveValuesAreRefreshedAfterSaving_430C2EB1 {
            get {
                return ResourceManager.GetString("UiEffectiveValuesAreRefreshedAfterSaving_430C2EB1", resourceCulture);
            }
        }

        public static string UiEnabled_7B113DCB {
            get {
                return ResourceManager.GetString("UiEnabled_7B113DCB", resourceCulture);
            }
        }

        public static string UiEnableDynamicFieldCreationOrRemoveTheNew_BE492CDD {
            get {
                return ResourceManager.GetString("UiEnableDynamicFieldCreationOrRemoveTheNew_BE492CDD", resourceCulture);
            }
        }

        public static string UiEnableMcpForThisProject_BCE27354 {
            get {
                return ResourceManager.GetString("UiEnableMcpForThisProject_BCE27354", resourceCulture);
            }
        }

        public static string UiEnableMcpGlobally_B69AD6BD {
            get {
                return ResourceManager.GetString("UiEnableMcpGlobally_B69AD6BD", resourceCulture);
            }
        }

        public static string UiEnableReviewWorkflow_DAD00A65 {
            get {
                return ResourceManager.GetString("UiEnableReviewWorkflow_DAD00A65", resourceCulture);
            }
        }

        public static string UiEnableTestVariants_Manual {
            get {
                return ResourceManager.GetString("UiEnableTestVariants_Manual", resourceCulture);
            }
        }

        public static string UiEnterACommentOrSelectAtLeastOne_EEDDF514 {
            get {
                return ResourceManager.GetString("UiEnterACommentOrSelectAtLeastOne_EEDDF514", resourceCulture);
            }
        }

        public static string UiEnterAProfileName_C63640A7 {
            get {
                return ResourceManager.GetString("UiEnterAProfileName_C63640A7", resourceCulture);
            }
        }

        public static string UiEnterIssueIdsOrASearchText_A849F7F9 {
            get {
                return ResourceManager.GetString("UiEnterIssueIdsOrASearchText_A849F7F9", resourceCulture);
            }
        }

        public static string UiEnterTheNewlyCreatedApiKeyInsteadOf_6E57BDBA {
            get {
                return ResourceManager.GetString("UiEnterTheNewlyCreatedApiKeyInsteadOf_6E57BDBA", resourceCulture);
            }
        }

        public static string UiEntireWorksheet_B311F8C4 {
            get {
                return ResourceManager.GetString("UiEntireWorksheet_B311F8C4", resourceCulture);
            }
        }

        public static string UiEnvironment_BDF4469D {
            get {
                return ResourceManager.GetString("UiEnvironment_BDF4469D", resourceCulture);
            }
        }

        public static string UiEnvironmentDashboard_9080A40A {
            get {
                return ResourceManager.GetString("UiEnvironmentDashboard_9080A40A", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
