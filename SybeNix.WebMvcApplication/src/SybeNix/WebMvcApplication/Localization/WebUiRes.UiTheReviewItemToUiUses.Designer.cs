namespace SybeNix.WebMvcApplication.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class WebUiRes {

        public static string UiTheReviewItemTypeIsInvalid_205C63E5 {
            get {
                return ResourceManager.GetString("UiTheReviewItemTypeIsInvalid_205C63E5", resourceCulture);
            }
        }
        
        public static string UiTheReviewItemWasNotFound_CF791D07 {
            get {
                return ResourceManager.GetString("UiTheReviewItemWasNotFound_CF791D07", resourceCulture);
            }
        }
        
        public static string UiTheReviewSettingsCouldNotBeSaved_40119F46 {
            get {
                return ResourceManager.GetString("UiTheReviewSettingsCouldNotBeSaved_40119F46", resourceCulture);
            }
        }
        
        public static string UiTheseDynamicFieldsBelongToTheSelectedVariant_2CBFE088 {
            get {
                return ResourceManager.GetString("UiTheseDynamicFieldsBelongToTheSelectedVariant_2CBFE088", resourceCulture);
            }
        }
        
        public static string UiTheSelectedExternalToolTemplateWasNotFound_EDBFBD53 {
            get {
                return ResourceManager.GetString("UiTheSelectedExternalToolTemplateWasNotFound_EDBFBD53", resourceCulture);
            }
        }
        
        public static string UiTheSelectedItemsWereAdded_0C328861 {
            get {
                return ResourceManager.GetString("UiTheSelectedItemsWereAdded_0C328861", resourceCulture);
            }
        }
        
        public static string UiTheSelectedItemsWereAddedEmptyTestUnits_D8B06DAF {
            get {
                return ResourceManager.GetString("UiTheSelectedItemsWereAddedEmptyTestUnits_D8B06DAF", resourceCulture);
            }
        }
        
        public static string UiTheSelectedNamedRangeIsEmpty_EDF38673 {
            get {
                return ResourceManager.GetString("UiTheSelectedNamedRangeIsEmpty_EDF38673", resourceCulture);
            }
        }
        
        public static string UiTheSelectedNamedRangeWasNotFound_786EE14A {
            get {
                return ResourceManager.GetString("UiTheSelectedNamedRangeWasNotFound_786EE14A", resourceCulture);
            }
        }
        
        public static string UiTheSelectedReviewGroupWasNotFound_19F31924 {
            get {
                return ResourceManager.GetString("UiTheSelectedReviewGroupWasNotFound_19F31924", resourceCulture);
            }
        }
        
        public static string UiTheSelectedSourceItemsWereNotFoundOr_59D75E91 {
            get {
                return ResourceManager.GetString("UiTheSelectedSourceItemsWereNotFoundOr_59D75E91", resourceCulture);
            }
        }
        
        public static string UiTheSelectedTemplateWillBeDeleted_F4E97413 {
            get {
                return ResourceManager.GetString("UiTheSelectedTemplateWillBeDeleted_F4E97413", resourceCulture);
            }
        }
        
        public static string UiTheSelectedWorksheetDoesNotContainImportableRows_240105A3 {
            get {
                return ResourceManager.GetString("UiTheSelectedWorksheetDoesNotContainImportableRows_240105A3", resourceCulture);
            }
        }
        
        public static string UiTheSelectedWorksheetDoesNotContainRowsAt_659CF34C {
            get {
                return ResourceManager.GetString("UiTheSelectedWorksheetDoesNotContainRowsAt_659CF34C", resourceCulture);
            }
        }
        
        public static string UiTheSelectedWorksheetDoesNotContainColumnsAt_Manual {
            get {
                return ResourceManager.GetString("UiTheSelectedWorksheetDoesNotContainColumnsAt_Manual", resourceCulture);
            }
        }
        
        public static string UiTheSelectedWorksheetIsEmpty_0FB7E53E {
            get {
                return ResourceManager.GetString("UiTheSelectedWorksheetIsEmpty_0FB7E53E", resourceCulture);
            }
        }
        
        public static string UiTheSelectedWorksheetWasNotFound_899ED873 {
            get {
                return ResourceManager.GetString("UiTheSelectedWorksheetWasNotFound_899ED873", resourceCulture);
            }
        }
        
        public static string UiTheseSettingsAreUsedForNewlyCreatedChild_E6E474BE {
            get {
                return ResourceManager.GetString("UiTheseSettingsAreUsedForNewlyCreatedChild_E6E474BE", resourceCulture);
            }
        }
        
        public static string UiTheSourceProjectCouldNotBeLoaded_AAAACD45 {
            get {
                return ResourceManager.GetString("UiTheSourceProjectCouldNotBeLoaded_AAAACD45", resourceCulture);
            }
        }
        
        public static string UiTheSourceProjectWasNotFound_4FADB569 {
            get {
                return ResourceManager.GetString("UiTheSourceProjectWasNotFound_4FADB569", resourceCulture);
            }
        }
        
        public static string UiTheStartDateIsInvalid_102EBD24 {
            get {
                return ResourceManager.GetString("UiTheStartDateIsInvalid_102EBD24", resourceCulture);
            }
        }
        
        public static string UiTheStatusIsInvalid_FCD195A2 {
            get {
                return ResourceManager.GetString("UiTheStatusIsInvalid_FCD195A2", resourceCulture);
            }
        }
        
        public static string UiTheStatusOfAllLinkedBugTrackerEntries_932C8BA8 {
            get {
                return ResourceManager.GetString("UiTheStatusOfAllLinkedBugTrackerEntries_932C8BA8", resourceCulture);
            }
        }
        
        public static string UiTheStatusOfAllLinkedBugTrackerEntries_FE07B38C {
            get {
                return ResourceManager.GetString("UiTheStatusOfAllLinkedBugTrackerEntries_FE07B38C", resourceCulture);
            }
        }
        
        public static string UiTheStatusOfTheLinkedBugTrackerEntries_B7C5FDED {
            get {
                return ResourceManager.GetString("UiTheStatusOfTheLinkedBugTrackerEntries_B7C5FDED", resourceCulture);
            }
        }
        
        public static string UiTheTargetItemTypeIsInvalid_AA872B1F {
            get {
                return ResourceManager.GetString("UiTheTargetItemTypeIsInvalid_AA872B1F", resourceCulture);
            }
        }
        
        public static string UiTheTargetItemWasNotFound_E228575C {
            get {
                return ResourceManager.GetString("UiTheTargetItemWasNotFound_E228575C", resourceCulture);
            }
        }
        
        public static string UiTheTargetPlannedTestUnitWasNotFound_F607DA54 {
            get {
                return ResourceManager.GetString("UiTheTargetPlannedTestUnitWasNotFound_F607DA54", resourceCulture);
            }
        }
        
        public static string UiTheTargetRequirementChapterWasNotFound_9ED1D3DA {
            get {
                return ResourceManager.GetString("UiTheTargetRequirementChapterWasNotFound_9ED1D3DA", resourceCulture);
            }
        }
        
        public static string UiTheTargetRequirementDocumentWasNotFound_1FB53CE5 {
            get {
                return ResourceManager.GetString("UiTheTargetRequirementDocumentWasNotFound_1FB53CE5", resourceCulture);
            }
        }
        
        public static string UiTheTargetRequirementFolderWasNotFound_5788EEBA {
            get {
                return ResourceManager.GetString("UiTheTargetRequirementFolderWasNotFound_5788EEBA", resourceCulture);
            }
        }
        
        public static string UiTheTargetStatusIsInvalid_8FC4BD56 {
            get {
                return ResourceManager.GetString("UiTheTargetStatusIsInvalid_8FC4BD56", resourceCulture);
            }
        }
        
        public static string UiTheTargetTestFolderWasNotFound_68343EC4 {
            get {
                return ResourceManager.GetString("UiTheTargetTestFolderWasNotFound_68343EC4", resourceCulture);
            }
        }
        
        public static string UiTheTargetTestPlanWasNotFound_AC1626E1 {
            get {
                return ResourceManager.GetString("UiTheTargetTestPlanWasNotFound_AC1626E1", resourceCulture);
            }
        }
        
        public static string UiTheTargetTestUnitWasNotFound_2AF1989D {
            get {
                return ResourceManager.GetString("UiTheTargetTestUnitWasNotFound_2AF1989D", resourceCulture);
            }
        }

        public static string UiTheTestCaseIsUsedInTestPlans_2CE105C2 {
            get {
                return ResourceManager.GetString("UiTheTestCaseIsUsedInTestPlans_2CE105C2", resourceCulture);
            }
        }
        
        public static string UiTheTestCaseOrderWasChanged_D5F5E731 {
            get {
                return ResourceManager.GetString("UiTheTestCaseOrderWasChanged_D5F5E731", resourceCulture);
            }
        }
        
        public static string UiTheTestCaseOrderWasUnchanged_241B83BA {
            get {
                return ResourceManager.GetString("UiTheTestCaseOrderWasUnchanged_241B83BA", resourceCulture);
            }
        }
        
        public static string UiTheTestCaseVariantWasNotFound_A63460E4 {
            get {
                return ResourceManager.GetString("UiTheTestCaseVariantWasNotFound_A63460E4", resourceCulture);
            }
        }
        
        public static string UiTheTestCaseWasCopied_FBB90EE3 {
            get {
                return ResourceManager.GetString("UiTheTestCaseWasCopied_FBB90EE3", resourceCulture);
            }
        }
        
        public static string UiTheTestCaseWasCreated_A539E1C5 {
            get {
                return ResourceManager.GetString("UiTheTestCaseWasCreated_A539E1C5", resourceCulture);
            }
        }
        
        public static string UiTheTestCaseWasDeleted_A613CDD5 {
            get {
                return ResourceManager.GetString("UiTheTestCaseWasDeleted_A613CDD5", resourceCulture);
            }
        }
        
        public static string UiTheTestCaseWasDuplicated_4D8CBA81 {
            get {
                return ResourceManager.GetString("UiTheTestCaseWasDuplicated_4D8CBA81", resourceCulture);
            }
        }
        
        public static string UiTheTestCaseWasLinked_B4C6CBA3 {
            get {
                return ResourceManager.GetString("UiTheTestCaseWasLinked_B4C6CBA3", resourceCulture);
            }
        }
        
        public static string UiTheTestCaseWasMoved_F68DEB06 {
            get {
                return ResourceManager.GetString("UiTheTestCaseWasMoved_F68DEB06", resourceCulture);
            }
        }
        
        public static string UiTheTestCaseWasNotFound_003D5394 {
            get {
                return ResourceManager.GetString("UiTheTestCaseWasNotFound_003D5394", resourceCulture);
            }
        }
        
        public static string UiTheTestEnvironmentIsNotAllowedForThis_668172A8 {
            get {
                return ResourceManager.GetString("UiTheTestEnvironmentIsNotAllowedForThis_668172A8", resourceCulture);
            }
        }
        
        public static string UiTheTestEnvironmentIsRequired_D06824FE {
            get {
                return ResourceManager.GetString("UiTheTestEnvironmentIsRequired_D06824FE", resourceCulture);
            }
        }
        
        public static string UiTheTestEnvironmentWasNotFound_76CFDA77 {
            get {
                return ResourceManager.GetString("UiTheTestEnvironmentWasNotFound_76CFDA77", resourceCulture);
            }
        }
        
        public static string UiTheTestVariantSettingsCouldNotBeSaved_Manual {
            get {
                return ResourceManager.GetString("UiTheTestVariantSettingsCouldNotBeSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiTheTestEnvironmentWasSaved_E500A034 {
            get {
                return ResourceManager.GetString("UiTheTestEnvironmentWasSaved_E500A034", resourceCulture);
            }
        }
        
        public static string UiTheTestFolderOrderWasChanged_03B14A08 {
            get {
                return ResourceManager.GetString("UiTheTestFolderOrderWasChanged_03B14A08", resourceCulture);
            }
        }
        
        public static string UiTheTestFolderOrderWasUnchanged_9ACAA984 {
            get {
                return ResourceManager.GetString("UiTheTestFolderOrderWasUnchanged_9ACAA984", resourceCulture);
            }
        }
        
        public static string UiTheTestFolderWasAlreadyInThisLocation_16967EC3 {
            get {
                return ResourceManager.GetString("UiTheTestFolderWasAlreadyInThisLocation_16967EC3", resourceCulture);
            }
        }
        
        public static string UiTheTestFolderWasArchived_41A499BD {
            get {
                return ResourceManager.GetString("UiTheTestFolderWasArchived_41A499BD", resourceCulture);
            }
        }
        
        public static string UiTheTestFolderWasCopied_F44D0295 {
            get {
                return ResourceManager.GetString("UiTheTestFolderWasCopied_F44D0295", resourceCulture);
            }
        }
        
        public static string UiTheTestFolderWasDeleted_7633F6C9 {
            get {
                return ResourceManager.GetString("UiTheTestFolderWasDeleted_7633F6C9", resourceCulture);
            }
        }
        
        public static string UiTheTestFolderWasDuplicated_CA18005F {
            get {
                return ResourceManager.GetString("UiTheTestFolderWasDuplicated_CA18005F", resourceCulture);
            }
        }
        
        public static string UiTheTestFolderWasMoved_CA9128C0 {
            get {
                return ResourceManager.GetString("UiTheTestFolderWasMoved_CA9128C0", resourceCulture);
            }
        }
        
        public static string UiTheTestFolderWasNotFound_CA783D04 {
            get {
                return ResourceManager.GetString("UiTheTestFolderWasNotFound_CA783D04", resourceCulture);
            }
        }
        
        public static string UiTheTestFolderWasSaved_A5BC0D67 {
            get {
                return ResourceManager.GetString("UiTheTestFolderWasSaved_A5BC0D67", resourceCulture);
            }
        }
        
        public static string UiTheTestLibraryHasNoDownloadableAttachmentsIn_F00A5438 {
            get {
                return ResourceManager.GetString("UiTheTestLibraryHasNoDownloadableAttachmentsIn_F00A5438", resourceCulture);
            }
        }

        public static string UiTheTestLibraryItemTypeIsInvalid_DE8D2006 {
            get {
                return ResourceManager.GetString("UiTheTestLibraryItemTypeIsInvalid_DE8D2006", resourceCulture);
            }
        }
        
        public static string UiTheTestLibraryItemWasNotFound_04A3D410 {
            get {
                return ResourceManager.GetString("UiTheTestLibraryItemWasNotFound_04A3D410", resourceCulture);
            }
        }
        
        public static string UiTheTestPlanOrderWasChanged_5DE48459 {
            get {
                return ResourceManager.GetString("UiTheTestPlanOrderWasChanged_5DE48459", resourceCulture);
            }
        }
        
        public static string UiTheTestPlanOrderWasUnchanged_FF5EFC4D {
            get {
                return ResourceManager.GetString("UiTheTestPlanOrderWasUnchanged_FF5EFC4D", resourceCulture);
            }
        }
        
        public static string UiTheTestPlanWasAlreadyInThisLocation_008D1296 {
            get {
                return ResourceManager.GetString("UiTheTestPlanWasAlreadyInThisLocation_008D1296", resourceCulture);
            }
        }
        
        public static string UiTheTestPlanWasArchived_B6289C5C {
            get {
                return ResourceManager.GetString("UiTheTestPlanWasArchived_B6289C5C", resourceCulture);
            }
        }
        
        public static string UiTheTestPlanWasCopied_41734601 {
            get {
                return ResourceManager.GetString("UiTheTestPlanWasCopied_41734601", resourceCulture);
            }
        }
        
        public static string UiTheTestPlanWasDeleted_DB1BAFC4 {
            get {
                return ResourceManager.GetString("UiTheTestPlanWasDeleted_DB1BAFC4", resourceCulture);
            }
        }
        
        public static string UiTheTestPlanWasDuplicated_4F57D07D {
            get {
                return ResourceManager.GetString("UiTheTestPlanWasDuplicated_4F57D07D", resourceCulture);
            }
        }
        
        public static string UiTheTestPlanWasMoved_716779D2 {
            get {
                return ResourceManager.GetString("UiTheTestPlanWasMoved_716779D2", resourceCulture);
            }
        }
        
        public static string UiTheTestPlanWasNotFound_FDE3D852 {
            get {
                return ResourceManager.GetString("UiTheTestPlanWasNotFound_FDE3D852", resourceCulture);
            }
        }
        
        public static string UiTheTestPlanWasSaved_2C17FF96 {
            get {
                return ResourceManager.GetString("UiTheTestPlanWasSaved_2C17FF96", resourceCulture);
            }
        }
        
        public static string UiTheTestResultCannotBeMovedAnyFurther_AD17A7EF {
            get {
                return ResourceManager.GetString("UiTheTestResultCannotBeMovedAnyFurther_AD17A7EF", resourceCulture);
            }
        }
        
        public static string UiTheTestResultNameIsRequired_19DB5229 {
            get {
                return ResourceManager.GetString("UiTheTestResultNameIsRequired_19DB5229", resourceCulture);
            }
        }
        
        public static string UiTheTestResultTypeIsRequired_9D0D1C54 {
            get {
                return ResourceManager.GetString("UiTheTestResultTypeIsRequired_9D0D1C54", resourceCulture);
            }
        }
        
        public static string UiTheTestResultWasNotFound_823C83B8 {
            get {
                return ResourceManager.GetString("UiTheTestResultWasNotFound_823C83B8", resourceCulture);
            }
        }
        
        public static string UiTheTestRunCouldNotBeSaved_D8AA064F {
            get {
                return ResourceManager.GetString("UiTheTestRunCouldNotBeSaved_D8AA064F", resourceCulture);
            }
        }
        
        public static string UiTheTestRunWasNotFound_EBEACF31 {
            get {
                return ResourceManager.GetString("UiTheTestRunWasNotFound_EBEACF31", resourceCulture);
            }
        }
        
        public static string UiTheTestRunWasSaved_3B8C748D {
            get {
                return ResourceManager.GetString("UiTheTestRunWasSaved_3B8C748D", resourceCulture);
            }
        }
        
        public static string UiTheTestRunWillBeMarkedAsFinished_56D58D07 {
            get {
                return ResourceManager.GetString("UiTheTestRunWillBeMarkedAsFinished_56D58D07", resourceCulture);
            }
        }
        
        public static string UiTheTestRunWillBeMarkedAsRunning_29A1085D {
            get {
                return ResourceManager.GetString("UiTheTestRunWillBeMarkedAsRunning_29A1085D", resourceCulture);
            }
        }
        
        public static string UiTheTestUnitIsUsedInTestPlans_B63939B8 {
            get {
                return ResourceManager.GetString("UiTheTestUnitIsUsedInTestPlans_B63939B8", resourceCulture);
            }
        }
        
        public static string UiTheTestUnitOrderWasChanged_88B7FCDB {
            get {
                return ResourceManager.GetString("UiTheTestUnitOrderWasChanged_88B7FCDB", resourceCulture);
            }
        }
        
        public static string UiTheTestUnitOrderWasUnchanged_D69DF255 {
            get {
                return ResourceManager.GetString("UiTheTestUnitOrderWasUnchanged_D69DF255", resourceCulture);
            }
        }
        
        public static string UiTheTestUnitWasCopied_127321B8 {
            get {
                return ResourceManager.GetString("UiTheTestUnitWasCopied_127321B8", resourceCulture);
            }
        }
        
        public static string UiTheTestUnitWasCreated_C449212F {
            get {
                return ResourceManager.GetString("UiTheTestUnitWasCreated_C449212F", resourceCulture);
            }
        }
        
        public static string UiTheTestUnitWasDeleted_FE890C25 {
            get {
                return ResourceManager.GetString("UiTheTestUnitWasDeleted_FE890C25", resourceCulture);
            }
        }
        
        public static string UiTheTestUnitWasDuplicated_98C9BA25 {
            get {
                return ResourceManager.GetString("UiTheTestUnitWasDuplicated_98C9BA25", resourceCulture);
            }
        }
        
        public static string UiTheTestUnitWasMoved_113E76EE {
            get {
                return ResourceManager.GetString("UiTheTestUnitWasMoved_113E76EE", resourceCulture);
            }
        }
        
        public static string UiTheTestUnitWasNotFound_4FA6B0EE {
            get {
                return ResourceManager.GetString("UiTheTestUnitWasNotFound_4FA6B0EE", resourceCulture);
            }
        }
        
        public static string UiTheTestVariantCannotBeMovedAnyFurther_71DDFDE3 {
            get {
                return ResourceManager.GetString("UiTheTestVariantCannotBeMovedAnyFurther_71DDFDE3", resourceCulture);
            }
        }
        
        public static string UiTheTestVariantIsStillUsedInVariant_42CE1BC3 {
            get {
                return ResourceManager.GetString("UiTheTestVariantIsStillUsedInVariant_42CE1BC3", resourceCulture);
            }
        }
        
        public static string UiTheTestVariantNameIsRequired_83E8660B {
            get {
                return ResourceManager.GetString("UiTheTestVariantNameIsRequired_83E8660B", resourceCulture);
            }
        }
        
        public static string UiTheTestVariantWasNotFound_2451C8D0 {
            get {
                return ResourceManager.GetString("UiTheTestVariantWasNotFound_2451C8D0", resourceCulture);
            }
        }
        
        public static string UiTheUploadedExcelDocumentIsNoLongerAvailable_684A6B0B {
            get {
                return ResourceManager.GetString("UiTheUploadedExcelDocumentIsNoLongerAvailable_684A6B0B", resourceCulture);
            }
        }
        
        public static string UiTheUploadedWordDocumentIsNoLongerAvailable_9EAA211E {
            get {
                return ResourceManager.GetString("UiTheUploadedWordDocumentIsNoLongerAvailable_9EAA211E", resourceCulture);
            }
        }
        
        public static string UiTheUserGroupWasNotFound_9211BEE9 {
            get {
                return ResourceManager.GetString("UiTheUserGroupWasNotFound_9211BEE9", resourceCulture);
            }
        }

        public static string UiTheValidFromDateIsInvalid_7B7A6E51 {
            get {
                return ResourceManager.GetString("UiTheValidFromDateIsInvalid_7B7A6E51", resourceCulture);
            }
        }
        
        public static string UiTheValidUntilDateIsInvalid_380B3A67 {
            get {
                return ResourceManager.GetString("UiTheValidUntilDateIsInvalid_380B3A67", resourceCulture);
            }
        }
        
        public static string UiTheValidUntilDateMustBeAfterThe_C46DA256 {
            get {
                return ResourceManager.GetString("UiTheValidUntilDateMustBeAfterThe_C46DA256", resourceCulture);
            }
        }
        
        public static string UiTheVariantIsRemovedWhenYouSaveThe_99000A24 {
            get {
                return ResourceManager.GetString("UiTheVariantIsRemovedWhenYouSaveThe_99000A24", resourceCulture);
            }
        }
        
        public static string UiTheVariantPresetIsStillUsedAsGlobal_7D08B0E1 {
            get {
                return ResourceManager.GetString("UiTheVariantPresetIsStillUsedAsGlobal_7D08B0E1", resourceCulture);
            }
        }
        
        public static string UiTheVariantPresetIsStillUsedAsTest_40AAC1FA {
            get {
                return ResourceManager.GetString("UiTheVariantPresetIsStillUsedAsTest_40AAC1FA", resourceCulture);
            }
        }
        
        public static string UiTheVariantPresetWasNotFound_B68B1BC5 {
            get {
                return ResourceManager.GetString("UiTheVariantPresetWasNotFound_B68B1BC5", resourceCulture);
            }
        }
        
        public static string UiTheVariantValuesMustBeUnique_FDA90608 {
            get {
                return ResourceManager.GetString("UiTheVariantValuesMustBeUnique_FDA90608", resourceCulture);
            }
        }
        
        public static string UiWhenSavingTheTestVariantSomeVariantValues_Manual {
            get {
                return ResourceManager.GetString("UiWhenSavingTheTestVariantSomeVariantValues_Manual", resourceCulture);
            }
        }

        public static string UiTheVariantWasNotFound_9594AA6B {
            get {
                return ResourceManager.GetString("UiTheVariantWasNotFound_9594AA6B", resourceCulture);
            }
        }
        
        public static string UiTheWebClipboardDoesNotContainAMatching_F0A8F11E {
            get {
                return ResourceManager.GetString("UiTheWebClipboardDoesNotContainAMatching_F0A8F11E", resourceCulture);
            }
        }
        
        public static string UiTheWebClipboardIsEmpty_644C01E2 {
            get {
                return ResourceManager.GetString("UiTheWebClipboardIsEmpty_644C01E2", resourceCulture);
            }
        }
        
        public static string UiTheWordDocumentCouldNotBeExported_1FD45D33 {
            get {
                return ResourceManager.GetString("UiTheWordDocumentCouldNotBeExported_1FD45D33", resourceCulture);
            }
        }
        
        public static string UiThisActionIsNotAvailableForTheCurrent_53C6272F {
            get {
                return ResourceManager.GetString("UiThisActionIsNotAvailableForTheCurrent_53C6272F", resourceCulture);
            }
        }
        
        public static string UiThisAdds0MissingCombinationsContinue_A362252D {
            get {
                return ResourceManager.GetString("UiThisAdds0MissingCombinationsContinue_A362252D", resourceCulture);
            }
        }
        
        public static string UiThisBugTrackerDoesNotExposeIssueSearch_EC0E8FE4 {
            get {
                return ResourceManager.GetString("UiThisBugTrackerDoesNotExposeIssueSearch_EC0E8FE4", resourceCulture);
            }
        }
        
        public static string UiThisCannotBeUndone_2C795E3A {
            get {
                return ResourceManager.GetString("UiThisCannotBeUndone_2C795E3A", resourceCulture);
            }
        }
        
        public static string UiThisItemIsUsedInTestPlansDeleteAnyway_Manual {
            get {
                return ResourceManager.GetString("UiThisItemIsUsedInTestPlansDeleteAnyway_Manual", resourceCulture);
            }
        }
        
        public static string UiThisCombinationAlreadyExists_BA18574A {
            get {
                return ResourceManager.GetString("UiThisCombinationAlreadyExists_BA18574A", resourceCulture);
            }
        }
        
        public static string UiThisDependencyWouldCreateACycleOrIs_0C387656 {
            get {
                return ResourceManager.GetString("UiThisDependencyWouldCreateACycleOrIs_0C387656", resourceCulture);
            }
        }
        
        public static string UiThisFieldTypeIsCurrentlyDisplayedReadOnly_95009D45 {
            get {
                return ResourceManager.GetString("UiThisFieldTypeIsCurrentlyDisplayedReadOnly_95009D45", resourceCulture);
            }
        }
        
        public static string UiThisFieldTypeIsCurrentlyReadOnlyIn_2E6DCBED {
            get {
                return ResourceManager.GetString("UiThisFieldTypeIsCurrentlyReadOnlyIn_2E6DCBED", resourceCulture);
            }
        }
        
        public static string UiThisPlannedTestCaseCannotBeEditedIn_90E08E8E {
            get {
                return ResourceManager.GetString("UiThisPlannedTestCaseCannotBeEditedIn_90E08E8E", resourceCulture);
            }
        }
        
        public static string UiThisPlannedTestUnitCannotBeEditedIn_3525582D {
            get {
                return ResourceManager.GetString("UiThisPlannedTestUnitCannotBeEditedIn_3525582D", resourceCulture);
            }
        }
        
        public static string UiThisPreviewAreaIsDisabledInTheWeb_CA2D8FCD {
            get {
                return ResourceManager.GetString("UiThisPreviewAreaIsDisabledInTheWeb_CA2D8FCD", resourceCulture);
            }
        }
        
        public static string UiThisRequirementItemHasNoDownloadableAttachments_B27F7484 {
            get {
                return ResourceManager.GetString("UiThisRequirementItemHasNoDownloadableAttachments_B27F7484", resourceCulture);
            }
        }
        
        public static string UiThisTemplateIsStillUsedByTestCases_60EF9637 {
            get {
                return ResourceManager.GetString("UiThisTemplateIsStillUsedByTestCases_60EF9637", resourceCulture);
            }
        }
        
        public static string UiThisTestCaseAlreadyHasALinkedBug_29E6F5AF {
            get {
                return ResourceManager.GetString("UiThisTestCaseAlreadyHasALinkedBug_29E6F5AF", resourceCulture);
            }
        }
        
        public static string UiThisTestCaseHasNoDownloadableAttachments_2AA25C36 {
            get {
                return ResourceManager.GetString("UiThisTestCaseHasNoDownloadableAttachments_2AA25C36", resourceCulture);
            }
        }
        
        public static string UiThisTestUnitHasNoDownloadableAttachmentsIn_EF966227 {
            get {
                return ResourceManager.GetString("UiThisTestUnitHasNoDownloadableAttachmentsIn_EF966227", resourceCulture);
            }
        }
        
        public static string UiTicketUrl_32D3BC68 {
            get {
                return ResourceManager.GetString("UiTicketUrl_32D3BC68", resourceCulture);
            }
        }
        
        public static string UiTooManyVariantCombinationsWouldBeCreatedNarrow_68FBCCEB {
            get {
                return ResourceManager.GetString("UiTooManyVariantCombinationsWouldBeCreatedNarrow_68FBCCEB", resourceCulture);
            }
        }
        
        public static string UiTopLevel_AAC91889 {
            get {
                return ResourceManager.GetString("UiTopLevel_AAC91889", resourceCulture);
            }
        }
        
        public static string UiTotalSize_A3E62167 {
            get {
                return ResourceManager.GetString("UiTotalSize_A3E62167", resourceCulture);
            }
        }
        
        public static string UiTransferNewLinkedTicketFeedback_F18CCD18 {
            get {
                return ResourceManager.GetString("UiTransferNewLinkedTicketFeedback_F18CCD18", resourceCulture);
            }
        }
        
        public static string UiType_4085BBF8 {
            get {
                return ResourceManager.GetString("UiType_4085BBF8", resourceCulture);
            }
        }
        
        public static string UiUnknown_DBD54EFA {
            get {
                return ResourceManager.GetString("UiUnknown_DBD54EFA", resourceCulture);
            }
        }
        
        public static string UiUnresolvedProjects_AA28578D {
            get {
                return ResourceManager.GetString("UiUnresolvedProjects_AA28578D", resourceCulture);
            }
        }
        
        public static string UiUntitledChapter_F7FFDF42 {
            get {
                return ResourceManager.GetString("UiUntitledChapter_F7FFDF42", resourceCulture);
            }
        }
        
        public static string UiUp_AAE215F0 {
            get {
                return ResourceManager.GetString("UiUp_AAE215F0", resourceCulture);
            }
        }
        
        public static string UiUsage_F4389C9D {
            get {
                return ResourceManager.GetString("UiUsage_F4389C9D", resourceCulture);
            }
        }
        
        public static string UiUsages_45E1D17E {
            get {
                return ResourceManager.GetString("UiUsages_45E1D17E", resourceCulture);
            }
        }
        
        public static string UiUsedInGarravioLinksAndShortProjectReferences_92B94493 {
            get {
                return ResourceManager.GetString("UiUsedInGarravioLinksAndShortProjectReferences_92B94493", resourceCulture);
            }
        }
        
        public static string UiUsedWhenAnItemHasNoExplicitReview_6322C1F3 {
            get {
                return ResourceManager.GetString("UiUsedWhenAnItemHasNoExplicitReview_6322C1F3", resourceCulture);
            }
        }
        
        public static string UiUseExistingResultFiltersForProjectWideAnalysis_B0E9C5D9 {
            get {
                return ResourceManager.GetString("UiUseExistingResultFiltersForProjectWideAnalysis_B0E9C5D9", resourceCulture);
            }
        }
        
        public static string UiUseParentEnvironmentSettings_Manual {
            get {
                return ResourceManager.GetString("UiUseParentEnvironmentSettings_Manual", resourceCulture);
            }
        }
        
        public static string UiUser_13912A5F {
            get {
                return ResourceManager.GetString("UiUser_13912A5F", resourceCulture);
            }
        }
        
        public static string UiUserGroup_7E969E38 {
            get {
                return ResourceManager.GetString("UiUserGroup_7E969E38", resourceCulture);
            }
        }
        
        public static string UiUserGroups_6D42F379 {
            get {
                return ResourceManager.GetString("UiUserGroups_6D42F379", resourceCulture);
            }
        }
        
        public static string UiUserInactive_2D5A4071 {
            get {
                return ResourceManager.GetString("UiUserInactive_2D5A4071", resourceCulture);
            }
        }
        
        public static string UiUsersGroupsAndProjectRoles_A2AF23AF {
            get {
                return ResourceManager.GetString("UiUsersGroupsAndProjectRoles_A2AF23AF", resourceCulture);
            }
        }
        
        public static string UiUses_E9231480 {
            get {
                return ResourceManager.GetString("UiUses_E9231480", resourceCulture);
            }
        }
    }
}
