namespace SybeNix.WebMvcApplication.Localization {
    public partial class WebUiRes {
        public static string UiText0TestCasesCreated1RequirementChaptersSkipped_0A9C4781 {
            get {
                return ResourceManager.GetString("UiText0TestCasesCreated1RequirementChaptersSkipped_0A9C4781", resourceCulture);
            }
        }
        
        public static string UiText0TestCasesWereImported_338016E4 {
            get {
                return ResourceManager.GetString("UiText0TestCasesWereImported_338016E4", resourceCulture);
            }
        }
        
        public static string UiText0TestRuns_11D8179E {
            get {
                return ResourceManager.GetString("UiText0TestRuns_11D8179E", resourceCulture);
            }
        }
        
        public static string UiText0UsesTheInheritedProjectId_E00763BC {
            get {
                return ResourceManager.GetString("UiText0UsesTheInheritedProjectId_E00763BC", resourceCulture);
            }
        }
        
        public static string UiText0VariantCombinationsAdded_393F165F {
            get {
                return ResourceManager.GetString("UiText0VariantCombinationsAdded_393F165F", resourceCulture);
            }
        }
        
        public static string UiText0WillBeDeletedChildItemsAreDeleted_3DB391FD {
            get {
                return ResourceManager.GetString("UiText0WillBeDeletedChildItemsAreDeleted_3DB391FD", resourceCulture);
            }
        }
        
        public static string UiText0WillBeDuplicatedIntoTheSelectedTarget_BF41BE04 {
            get {
                return ResourceManager.GetString("UiText0WillBeDuplicatedIntoTheSelectedTarget_BF41BE04", resourceCulture);
            }
        }
        
        public static string UiText0WillBeMovedIntoTheSelectedArchive_4DBD9F61 {
            get {
                return ResourceManager.GetString("UiText0WillBeMovedIntoTheSelectedArchive_4DBD9F61", resourceCulture);
            }
        }
        
        public static string UiTextColor_98C4D5A5 {
            get {
                return ResourceManager.GetString("UiTextColor_98C4D5A5", resourceCulture);
            }
        }
        
        public static string UiTextOptions_Manual {
            get {
                return ResourceManager.GetString("UiTextOptions_Manual", resourceCulture);
            }
        }
        
        public static string UiTrimWhitespace_Manual {
            get {
                return ResourceManager.GetString("UiTrimWhitespace_Manual", resourceCulture);
            }
        }
        
        public static string UiEncodeHtml_Manual {
            get {
                return ResourceManager.GetString("UiEncodeHtml_Manual", resourceCulture);
            }
        }
        
        public static string UiConvertLineBreaksToHtml_Manual {
            get {
                return ResourceManager.GetString("UiConvertLineBreaksToHtml_Manual", resourceCulture);
            }
        }
        
        public static string UiDetectUrls_Manual {
            get {
                return ResourceManager.GetString("UiDetectUrls_Manual", resourceCulture);
            }
        }
        
        public static string UiTheActionCouldNotBeCompleted_51910132 {
            get {
                return ResourceManager.GetString("UiTheActionCouldNotBeCompleted_51910132", resourceCulture);
            }
        }
        
        public static string UiTheAdvancedSettingWasNotFound_8E7B3D90 {
            get {
                return ResourceManager.GetString("UiTheAdvancedSettingWasNotFound_8E7B3D90", resourceCulture);
            }
        }
        
        public static string UiTheArchiveFolderWasNotFound_4B151AC1 {
            get {
                return ResourceManager.GetString("UiTheArchiveFolderWasNotFound_4B151AC1", resourceCulture);
            }
        }
        
        public static string UiTheAttachmentFileWillBeRemovedFromThis_10B06B97 {
            get {
                return ResourceManager.GetString("UiTheAttachmentFileWillBeRemovedFromThis_10B06B97", resourceCulture);
            }
        }
        
        public static string UiTheAttachmentFileWillBeRemovedFromThis_DBDA6A1A {
            get {
                return ResourceManager.GetString("UiTheAttachmentFileWillBeRemovedFromThis_DBDA6A1A", resourceCulture);
            }
        }
        
        public static string UiTheAttachmentWasNotFound_22585B02 {
            get {
                return ResourceManager.GetString("UiTheAttachmentWasNotFound_22585B02", resourceCulture);
            }
        }
        
        public static string UiTheAttachmentFileCouldNotBeRead_Manual {
            get {
                return ResourceManager.GetString("UiTheAttachmentFileCouldNotBeRead_Manual", resourceCulture);
            }
        }
        
        public static string UiTheBrowserBlockedOpeningTheWorkflowInA_5C4BE95E {
            get {
                return ResourceManager.GetString("UiTheBrowserBlockedOpeningTheWorkflowInA_5C4BE95E", resourceCulture);
            }
        }
        
        public static string UiTheBrowserDeniedClipboardAccessCopyTheSelected_5E470AA0 {
            get {
                return ResourceManager.GetString("UiTheBrowserDeniedClipboardAccessCopyTheSelected_5E470AA0", resourceCulture);
            }
        }
        
        public static string UiTheBrowserDeniedClipboardAccessCopyTheSelected_F17C487A {
            get {
                return ResourceManager.GetString("UiTheBrowserDeniedClipboardAccessCopyTheSelected_F17C487A", resourceCulture);
            }
        }
        
        public static string UiTheBrowserDoesNotAllowReadingImagesFrom_D4232B74 {
            get {
                return ResourceManager.GetString("UiTheBrowserDoesNotAllowReadingImagesFrom_D4232B74", resourceCulture);
            }
        }
        
        public static string UiTheBugTrackerIsNotActiveForThis_EDD14B86 {
            get {
                return ResourceManager.GetString("UiTheBugTrackerIsNotActiveForThis_EDD14B86", resourceCulture);
            }
        }
        
        public static string UiTheBugTrackerIsNotEnabled_157BEF5F {
            get {
                return ResourceManager.GetString("UiTheBugTrackerIsNotEnabled_157BEF5F", resourceCulture);
            }
        }
        
        public static string UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB {
            get {
                return ResourceManager.GetString("UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB", resourceCulture);
            }
        }
        
        public static string UiTheBugTrackerItemWasNotFoundFor_09D28299 {
            get {
                return ResourceManager.GetString("UiTheBugTrackerItemWasNotFoundFor_09D28299", resourceCulture);
            }
        }
        
        public static string UiTheBugTrackerItemWasNotFoundFor_A30DD2E5 {
            get {
                return ResourceManager.GetString("UiTheBugTrackerItemWasNotFoundFor_A30DD2E5", resourceCulture);
            }
        }
        
        public static string UiTheChildItemOrderWasUnchanged_9E45FBBC {
            get {
                return ResourceManager.GetString("UiTheChildItemOrderWasUnchanged_9E45FBBC", resourceCulture);
            }
        }
        
        public static string UiTheChildItemsWereSorted_BD4088B4 {
            get {
                return ResourceManager.GetString("UiTheChildItemsWereSorted_BD4088B4", resourceCulture);
            }
        }
        
        public static string UiTheClipboardContainsNoImage_FE6421A0 {
            get {
                return ResourceManager.GetString("UiTheClipboardContainsNoImage_FE6421A0", resourceCulture);
            }
        }
        
        public static string UiTheClipboardItemTypeIsInvalid_36AC595A {
            get {
                return ResourceManager.GetString("UiTheClipboardItemTypeIsInvalid_36AC595A", resourceCulture);
            }
        }
        
        public static string UiTheClipboardItemTypeIsInvalid_7C135576 {
            get {
                return ResourceManager.GetString("UiTheClipboardItemTypeIsInvalid_7C135576", resourceCulture);
            }
        }
        
        public static string UiTheClipboardItemWasNotFound_69A0AE10 {
            get {
                return ResourceManager.GetString("UiTheClipboardItemWasNotFound_69A0AE10", resourceCulture);
            }
        }
        
        public static string UiTheClipboardItemWasNotFound_F7EB071F {
            get {
                return ResourceManager.GetString("UiTheClipboardItemWasNotFound_F7EB071F", resourceCulture);
            }
        }
        
        public static string UiTheClipboardOperationIsInvalid_EFC52A39 {
            get {
                return ResourceManager.GetString("UiTheClipboardOperationIsInvalid_EFC52A39", resourceCulture);
            }
        }
        
        public static string UiTheCommentMustContainAtLeast0Characters_0DCE82EE {
            get {
                return ResourceManager.GetString("UiTheCommentMustContainAtLeast0Characters_0DCE82EE", resourceCulture);
            }
        }
        
        public static string UiTheCurrentItemCannotBeRemovedFromItself_2A814D64 {
            get {
                return ResourceManager.GetString("UiTheCurrentItemCannotBeRemovedFromItself_2A814D64", resourceCulture);
            }
        }
        
        public static string UiTheCurrentProjectCannotBeSelectedAsSource_680525E3 {
            get {
                return ResourceManager.GetString("UiTheCurrentProjectCannotBeSelectedAsSource_680525E3", resourceCulture);
            }
        }
        
        public static string UiTheCurrentUserCannotDeactivateTheirOwnAccount_342400EF {
            get {
                return ResourceManager.GetString("UiTheCurrentUserCannotDeactivateTheirOwnAccount_342400EF", resourceCulture);
            }
        }
        
        public static string UiTheCurrentUserIsNotAvailableInThe_76EE45ED {
            get {
                return ResourceManager.GetString("UiTheCurrentUserIsNotAvailableInThe_76EE45ED", resourceCulture);
            }
        }
        
        public static string UiTheDashboardCouldNotBeLoaded_88926CB7 {
            get {
                return ResourceManager.GetString("UiTheDashboardCouldNotBeLoaded_88926CB7", resourceCulture);
            }
        }
        
        public static string UiTheDashboardIsNotAvailableForThisItem_965D571C {
            get {
                return ResourceManager.GetString("UiTheDashboardIsNotAvailableForThisItem_965D571C", resourceCulture);
            }
        }
        
        public static string UiTheDependencyWasNotFound_9F0F6B16 {
            get {
                return ResourceManager.GetString("UiTheDependencyWasNotFound_9F0F6B16", resourceCulture);
            }
        }
        
        public static string UiTheDependentTestCaseWasNotFound_93074C2C {
            get {
                return ResourceManager.GetString("UiTheDependentTestCaseWasNotFound_93074C2C", resourceCulture);
            }
        }
        
        public static string UiTheDesignationIsRequired_C94070AB {
            get {
                return ResourceManager.GetString("UiTheDesignationIsRequired_C94070AB", resourceCulture);
            }
        }
        
        public static string UiTheEditorHeightCouldNotBeSaved_74F2C077 {
            get {
                return ResourceManager.GetString("UiTheEditorHeightCouldNotBeSaved_74F2C077", resourceCulture);
            }
        }
        
        public static string UiTheEMailAddressIsInvalid_13E42224 {
            get {
                return ResourceManager.GetString("UiTheEMailAddressIsInvalid_13E42224", resourceCulture);
            }
        }
        
        public static string UiTheEnvironmentCannotBeMovedAnyFurther_A59F3F5E {
            get {
                return ResourceManager.GetString("UiTheEnvironmentCannotBeMovedAnyFurther_A59F3F5E", resourceCulture);
            }
        }
        
        public static string UiTheEnvironmentNameIsRequired_532D484A {
            get {
                return ResourceManager.GetString("UiTheEnvironmentNameIsRequired_532D484A", resourceCulture);
            }
        }
        
        public static string UiTheEnvironmentWasNotFound_D2EB4593 {
            get {
                return ResourceManager.GetString("UiTheEnvironmentWasNotFound_D2EB4593", resourceCulture);
            }
        }
        
        public static string UiTheExcelDocumentDoesNotContainWorksheets_F71B13B5 {
            get {
                return ResourceManager.GetString("UiTheExcelDocumentDoesNotContainWorksheets_F71B13B5", resourceCulture);
            }
        }
        
        public static string UiTheExistingDynamicField0CannotBeEdited_AEEEF958 {
            get {
                return ResourceManager.GetString("UiTheExistingDynamicField0CannotBeEdited_AEEEF958", resourceCulture);
            }
        }
        
        public static string UiTheExportFormatIsNotSupported_D9B2091F {
            get {
                return ResourceManager.GetString("UiTheExportFormatIsNotSupported_D9B2091F", resourceCulture);
            }
        }
        
        public static string UiTheExternalProgramTemplateWasNotFound_AD6A1612 {
            get {
                return ResourceManager.GetString("UiTheExternalProgramTemplateWasNotFound_AD6A1612", resourceCulture);
            }
        }
        
        public static string UiTheExternalTicketRemainsUnchanged_EF8862B4 {
            get {
                return ResourceManager.GetString("UiTheExternalTicketRemainsUnchanged_EF8862B4", resourceCulture);
            }
        }
        
        public static string UiTheFeedbackImportIsNotActiveForThis_4DF51080 {
            get {
                return ResourceManager.GetString("UiTheFeedbackImportIsNotActiveForThis_4DF51080", resourceCulture);
            }
        }
        
        public static string UiTheFinishDateIsInvalid_E2468B6C {
            get {
                return ResourceManager.GetString("UiTheFinishDateIsInvalid_E2468B6C", resourceCulture);
            }
        }
        
        public static string UiTheIssueId0CouldNotBeLinked_2546334D {
            get {
                return ResourceManager.GetString("UiTheIssueId0CouldNotBeLinked_2546334D", resourceCulture);
            }
        }
        
        public static string UiTheItemIsAlreadyInReview_83F78F78 {
            get {
                return ResourceManager.GetString("UiTheItemIsAlreadyInReview_83F78F78", resourceCulture);
            }
        }
        
        public static string UiTheItemTypeIsInvalid_0F09AD48 {
            get {
                return ResourceManager.GetString("UiTheItemTypeIsInvalid_0F09AD48", resourceCulture);
            }
        }
        
        public static string UiTheItemWasArchived_6756BEC0 {
            get {
                return ResourceManager.GetString("UiTheItemWasArchived_6756BEC0", resourceCulture);
            }
        }
        
        public static string UiTheItemWasCopiedToTheWebClipboard_BFA1139D {
            get {
                return ResourceManager.GetString("UiTheItemWasCopiedToTheWebClipboard_BFA1139D", resourceCulture);
            }
        }
        
        public static string UiTheItemWasCreated_6EBA1F39 {
            get {
                return ResourceManager.GetString("UiTheItemWasCreated_6EBA1F39", resourceCulture);
            }
        }
        
        public static string UiTheItemWasCutToTheWebClipboard_01F618D8 {
            get {
                return ResourceManager.GetString("UiTheItemWasCutToTheWebClipboard_01F618D8", resourceCulture);
            }
        }
        
        public static string UiTheItemWasDeleted_9420420C {
            get {
                return ResourceManager.GetString("UiTheItemWasDeleted_9420420C", resourceCulture);
            }
        }
        
        public static string UiTheItemWasNotFound_F120834D {
            get {
                return ResourceManager.GetString("UiTheItemWasNotFound_F120834D", resourceCulture);
            }
        }
        
        public static string UiTheItemWillBeSentToTheConfigured_F0E0437D {
            get {
                return ResourceManager.GetString("UiTheItemWillBeSentToTheConfigured_F0E0437D", resourceCulture);
            }
        }
        
        public static string UiTheLinkCouldNotBeCopiedToThe_E50DC501 {
            get {
                return ResourceManager.GetString("UiTheLinkCouldNotBeCopiedToThe_E50DC501", resourceCulture);
            }
        }
        
        public static string UiTheLinkedItemWasNotFound_DA4D2579 {
            get {
                return ResourceManager.GetString("UiTheLinkedItemWasNotFound_DA4D2579", resourceCulture);
            }
        }
        
        public static string UiTheLinkWasRemoved_4E170402 {
            get {
                return ResourceManager.GetString("UiTheLinkWasRemoved_4E170402", resourceCulture);
            }
        }
        
        public static string UiTheMaximumNumberOfDependenciesHasBeenReached_76C80A47 {
            get {
                return ResourceManager.GetString("UiTheMaximumNumberOfDependenciesHasBeenReached_76C80A47", resourceCulture);
            }
        }
        
        public static string UiTheMoveDirectionIsInvalid_643D3909 {
            get {
                return ResourceManager.GetString("UiTheMoveDirectionIsInvalid_643D3909", resourceCulture);
            }
        }
        
        public static string UiTheNameIsRequired_727D7228 {
            get {
                return ResourceManager.GetString("UiTheNameIsRequired_727D7228", resourceCulture);
            }
        }
        
        public static string UiTheParentRequirementChapterWasNotFound_851EEDEB {
            get {
                return ResourceManager.GetString("UiTheParentRequirementChapterWasNotFound_851EEDEB", resourceCulture);
            }
        }
        
        public static string UiTheParentRequirementDocumentWasNotFound_F3855266 {
            get {
                return ResourceManager.GetString("UiTheParentRequirementDocumentWasNotFound_F3855266", resourceCulture);
            }
        }
        
        public static string UiTheParentRequirementFolderWasNotFound_DA77166C {
            get {
                return ResourceManager.GetString("UiTheParentRequirementFolderWasNotFound_DA77166C", resourceCulture);
            }
        }
        
        public static string UiTheParentTestFolderWasNotFound_2B7E9F79 {
            get {
                return ResourceManager.GetString("UiTheParentTestFolderWasNotFound_2B7E9F79", resourceCulture);
            }
        }
        
        public static string UiTheParentTestUnitWasNotFound_993E6EBC {
            get {
                return ResourceManager.GetString("UiTheParentTestUnitWasNotFound_993E6EBC", resourceCulture);
            }
        }
        
        public static string UiThePasswordsDoNotMatch_A0937ED6 {
            get {
                return ResourceManager.GetString("UiThePasswordsDoNotMatch_A0937ED6", resourceCulture);
            }
        }
        
        public static string UiThePermissionClipboardIsEmpty_88E05F26 {
            get {
                return ResourceManager.GetString("UiThePermissionClipboardIsEmpty_88E05F26", resourceCulture);
            }
        }
        
        public static string UiThePermissionWasNotFound_7771E9BA {
            get {
                return ResourceManager.GetString("UiThePermissionWasNotFound_7771E9BA", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseCouldNotBeCopied_20B54E6F {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseCouldNotBeCopied_20B54E6F", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseCouldNotBeDuplicated_C8C7BD03 {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseCouldNotBeDuplicated_C8C7BD03", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseOrderWasChanged_9BB6670B {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseOrderWasChanged_9BB6670B", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseOrderWasUnchanged_4DDBE1D3 {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseOrderWasUnchanged_4DDBE1D3", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseVariantWasNotFound_970AB7F8 {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseVariantWasNotFound_970AB7F8", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseWasAlreadyInThis_7316DE11 {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseWasAlreadyInThis_7316DE11", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseWasCopied_0F2D022C {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseWasCopied_0F2D022C", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseWasDeleted_8A9E5AFC {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseWasDeleted_8A9E5AFC", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseWasDuplicated_8B07AEDE {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseWasDuplicated_8B07AEDE", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseWasMoved_777AEAF1 {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseWasMoved_777AEAF1", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseWasNotFound_DB428A1E {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseWasNotFound_DB428A1E", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestCaseWasSaved_21672BB3 {
            get {
                return ResourceManager.GetString("UiThePlannedTestCaseWasSaved_21672BB3", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestUnitCouldNotBeCopied_9554503F {
            get {
                return ResourceManager.GetString("UiThePlannedTestUnitCouldNotBeCopied_9554503F", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestUnitCouldNotBeDuplicated_CB29B31F {
            get {
                return ResourceManager.GetString("UiThePlannedTestUnitCouldNotBeDuplicated_CB29B31F", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestUnitOrderWasChanged_37281173 {
            get {
                return ResourceManager.GetString("UiThePlannedTestUnitOrderWasChanged_37281173", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestUnitOrderWasUnchanged_0A8AAFE1 {
            get {
                return ResourceManager.GetString("UiThePlannedTestUnitOrderWasUnchanged_0A8AAFE1", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestUnitWasAlreadyInThis_9A8E6790 {
            get {
                return ResourceManager.GetString("UiThePlannedTestUnitWasAlreadyInThis_9A8E6790", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestUnitWasCopied_A09173DA {
            get {
                return ResourceManager.GetString("UiThePlannedTestUnitWasCopied_A09173DA", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestUnitWasDeleted_CE5D9290 {
            get {
                return ResourceManager.GetString("UiThePlannedTestUnitWasDeleted_CE5D9290", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestUnitWasDuplicated_4EC8CE04 {
            get {
                return ResourceManager.GetString("UiThePlannedTestUnitWasDuplicated_4EC8CE04", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestUnitWasMoved_0854B470 {
            get {
                return ResourceManager.GetString("UiThePlannedTestUnitWasMoved_0854B470", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestUnitWasNotFound_A81698BD {
            get {
                return ResourceManager.GetString("UiThePlannedTestUnitWasNotFound_A81698BD", resourceCulture);
            }
        }
        
        public static string UiThePlannedTestUnitWasSaved_92E3683B {
            get {
                return ResourceManager.GetString("UiThePlannedTestUnitWasSaved_92E3683B", resourceCulture);
            }
        }
        
        public static string UiThePresetCannotBeAppliedBecauseVariantsAre_68C0BE09 {
            get {
                return ResourceManager.GetString("UiThePresetCannotBeAppliedBecauseVariantsAre_68C0BE09", resourceCulture);
            }
        }
        
        public static string UiThePresetContainsDuplicateCombinations_FD356726 {
            get {
                return ResourceManager.GetString("UiThePresetContainsDuplicateCombinations_FD356726", resourceCulture);
            }
        }
        
        public static string UiThePresetContainsTooManyCombinations_CF795B01 {
            get {
                return ResourceManager.GetString("UiThePresetContainsTooManyCombinations_CF795B01", resourceCulture);
            }
        }
        
        public static string UiThePresetContainsTooManyCombinationsTheMaximum_5BD67E31 {
            get {
                return ResourceManager.GetString("UiThePresetContainsTooManyCombinationsTheMaximum_5BD67E31", resourceCulture);
            }
        }
        
        public static string UiThePresetNameIsRequired_7AFB4F07 {
            get {
                return ResourceManager.GetString("UiThePresetNameIsRequired_7AFB4F07", resourceCulture);
            }
        }

        public static string UiThePresetCategoryIsRequired_Manual
        {
            get { return ResourceManager.GetString("UiThePresetCategoryIsRequired_Manual", resourceCulture); }
        }
        
        public static string UiTheProfileNameMayContainAtMost0_46487E70 {
            get {
                return ResourceManager.GetString("UiTheProfileNameMayContainAtMost0_46487E70", resourceCulture);
            }
        }
        
        public static string UiTheProgressExportIsNotAvailableForThis_644124A4 {
            get {
                return ResourceManager.GetString("UiTheProgressExportIsNotAvailableForThis_644124A4", resourceCulture);
            }
        }
        
        public static string UiTheProjectCannotBeResolvedOnThisServer_95A53A2F {
            get {
                return ResourceManager.GetString("UiTheProjectCannotBeResolvedOnThisServer_95A53A2F", resourceCulture);
            }
        }
        
        public static string UiTheProjectUniqueIdCanBeSentAs_83CF92EF {
            get {
                return ResourceManager.GetString("UiTheProjectUniqueIdCanBeSentAs_83CF92EF", resourceCulture);
            }
        }
        
        public static string UiTheQuickTestCaseHasNoQuickStyle_8D989923 {
            get {
                return ResourceManager.GetString("UiTheQuickTestCaseHasNoQuickStyle_8D989923", resourceCulture);
            }
        }
        
        public static string UiTheQuickTestCaseWasCreated_4BE0B67F {
            get {
                return ResourceManager.GetString("UiTheQuickTestCaseWasCreated_4BE0B67F", resourceCulture);
            }
        }
        
        public static string UiTheQuickTestCaseWasDuplicated_5256B35A {
            get {
                return ResourceManager.GetString("UiTheQuickTestCaseWasDuplicated_5256B35A", resourceCulture);
            }
        }
        
        public static string UiTheQuickTestColumnMappingDoesNotMatch_72F9E9D7 {
            get {
                return ResourceManager.GetString("UiTheQuickTestColumnMappingDoesNotMatch_72F9E9D7", resourceCulture);
            }
        }
        
        public static string UiThereIsNoLastBugTrackerFeedbackImport_D1B9ED42 {
            get {
                return ResourceManager.GetString("UiThereIsNoLastBugTrackerFeedbackImport_D1B9ED42", resourceCulture);
            }
        }
        
        public static string UiTheReportDataExportIsNotAvailableFor_182C7394 {
            get {
                return ResourceManager.GetString("UiTheReportDataExportIsNotAvailableFor_182C7394", resourceCulture);
            }
        }
        
        public static string UiTheRequirementChapterCouldNotBeCreated_ED43907F {
            get {
                return ResourceManager.GetString("UiTheRequirementChapterCouldNotBeCreated_ED43907F", resourceCulture);
            }
        }
        
        public static string UiTheRequirementChapterHasNoParentDocument_0ADAD889 {
            get {
                return ResourceManager.GetString("UiTheRequirementChapterHasNoParentDocument_0ADAD889", resourceCulture);
            }
        }
        
        public static string UiTheRequirementChapterOrderWasChanged_FE976BF3 {
            get {
                return ResourceManager.GetString("UiTheRequirementChapterOrderWasChanged_FE976BF3", resourceCulture);
            }
        }
        
        public static string UiTheRequirementChapterOrderWasUnchanged_63B6DB83 {
            get {
                return ResourceManager.GetString("UiTheRequirementChapterOrderWasUnchanged_63B6DB83", resourceCulture);
            }
        }
        
        public static string UiTheRequirementChapterOrTestCaseWasNot_BCAD4DD2 {
            get {
                return ResourceManager.GetString("UiTheRequirementChapterOrTestCaseWasNot_BCAD4DD2", resourceCulture);
            }
        }
        
        public static string UiTheRequirementChapterWasCopied_3CC13142 {
            get {
                return ResourceManager.GetString("UiTheRequirementChapterWasCopied_3CC13142", resourceCulture);
            }
        }
        
        public static string UiTheRequirementChapterWasDeleted_D96BF44C {
            get {
                return ResourceManager.GetString("UiTheRequirementChapterWasDeleted_D96BF44C", resourceCulture);
            }
        }
        
        public static string UiTheRequirementChapterWasLinked_636A1D29 {
            get {
                return ResourceManager.GetString("UiTheRequirementChapterWasLinked_636A1D29", resourceCulture);
            }
        }
        
        public static string UiTheRequirementChapterWasMoved_9BFE8240 {
            get {
                return ResourceManager.GetString("UiTheRequirementChapterWasMoved_9BFE8240", resourceCulture);
            }
        }
        
        public static string UiTheRequirementChapterWasNotFound_880548CF {
            get {
                return ResourceManager.GetString("UiTheRequirementChapterWasNotFound_880548CF", resourceCulture);
            }
        }
        
        public static string UiTheRequirementDocumentOrderWasChanged_2CCB660B {
            get {
                return ResourceManager.GetString("UiTheRequirementDocumentOrderWasChanged_2CCB660B", resourceCulture);
            }
        }
        
        public static string UiTheRequirementDocumentOrderWasUnchanged_6DF176A1 {
            get {
                return ResourceManager.GetString("UiTheRequirementDocumentOrderWasUnchanged_6DF176A1", resourceCulture);
            }
        }
        
        public static string UiTheRequirementDocumentWasCopied_871F62D6 {
            get {
                return ResourceManager.GetString("UiTheRequirementDocumentWasCopied_871F62D6", resourceCulture);
            }
        }
        
        public static string UiTheRequirementDocumentWasDeleted_34B31372 {
            get {
                return ResourceManager.GetString("UiTheRequirementDocumentWasDeleted_34B31372", resourceCulture);
            }
        }
        
        public static string UiTheRequirementDocumentWasMoved_D166E88B {
            get {
                return ResourceManager.GetString("UiTheRequirementDocumentWasMoved_D166E88B", resourceCulture);
            }
        }
        
        public static string UiTheRequirementDocumentWasNotFound_C522CD55 {
            get {
                return ResourceManager.GetString("UiTheRequirementDocumentWasNotFound_C522CD55", resourceCulture);
            }
        }
        
        public static string UiTheRequirementFolderOrderWasChanged_C7078007 {
            get {
                return ResourceManager.GetString("UiTheRequirementFolderOrderWasChanged_C7078007", resourceCulture);
            }
        }
        
        public static string UiTheRequirementFolderOrderWasUnchanged_003BD5C7 {
            get {
                return ResourceManager.GetString("UiTheRequirementFolderOrderWasUnchanged_003BD5C7", resourceCulture);
            }
        }
        
        public static string UiTheRequirementFolderWasCopied_9CA028E0 {
            get {
                return ResourceManager.GetString("UiTheRequirementFolderWasCopied_9CA028E0", resourceCulture);
            }
        }
        
        public static string UiTheRequirementFolderWasDeleted_16EA73D0 {
            get {
                return ResourceManager.GetString("UiTheRequirementFolderWasDeleted_16EA73D0", resourceCulture);
            }
        }
        
        public static string UiTheRequirementFolderWasMoved_299A1D58 {
            get {
                return ResourceManager.GetString("UiTheRequirementFolderWasMoved_299A1D58", resourceCulture);
            }
        }
        
        public static string UiTheRequirementFolderWasNotFound_6B656E8E {
            get {
                return ResourceManager.GetString("UiTheRequirementFolderWasNotFound_6B656E8E", resourceCulture);
            }
        }
        
        public static string UiTheRequirementItemTypeIsInvalid_FF55E69B {
            get {
                return ResourceManager.GetString("UiTheRequirementItemTypeIsInvalid_FF55E69B", resourceCulture);
            }
        }
        
        public static string UiTheRequirementItemWasCreated_0AA69B25 {
            get {
                return ResourceManager.GetString("UiTheRequirementItemWasCreated_0AA69B25", resourceCulture);
            }
        }
        
        public static string UiTheRequirementItemWasNotFound_9556364D {
            get {
                return ResourceManager.GetString("UiTheRequirementItemWasNotFound_9556364D", resourceCulture);
            }
        }
        
        public static string UiTheReviewGroupWasNotFound_3C790B55 {
            get {
                return ResourceManager.GetString("UiTheReviewGroupWasNotFound_3C790B55", resourceCulture);
            }
        }
    }
}
