namespace SybeNix.WebMvcApplication.Localization {
    public partial class WebUiRes {

        public static string UiUseThisStableValueForMcpProjectTools_158FD44E {
            get {
                return ResourceManager.GetString("UiUseThisStableValueForMcpProjectTools_158FD44E", resourceCulture);
            }
        }
        
        
        public static string UiValidFrom_6801FD46 {
            get {
                return ResourceManager.GetString("UiValidFrom_6801FD46", resourceCulture);
            }
        }
        
        public static string UiValidity_47847211 {
            get {
                return ResourceManager.GetString("UiValidity_47847211", resourceCulture);
            }
        }
        
        
        public static string UiValidUntil_2B61DD63 {
            get {
                return ResourceManager.GetString("UiValidUntil_2B61DD63", resourceCulture);
            }
        }
        
        public static string UiValue_7A3EA124 {
            get {
                return ResourceManager.GetString("UiValue_7A3EA124", resourceCulture);
            }
        }
        
        public static string UiValueGroups_E43EADA1 {
            get {
                return ResourceManager.GetString("UiValueGroups_E43EADA1", resourceCulture);
            }
        }
        
        public static string UiValues_3E48FB82 {
            get {
                return ResourceManager.GetString("UiValues_3E48FB82", resourceCulture);
            }
        }

        public static string UiVariant_BCEB847A {
            get {
                return ResourceManager.GetString("UiVariant_BCEB847A", resourceCulture);
            }
        }
        
        
        public static string UiVariantContent_99239908 {
            get {
                return ResourceManager.GetString("UiVariantContent_99239908", resourceCulture);
            }
        }
        
        public static string UiVariantDashboard_AB25D06B {
            get {
                return ResourceManager.GetString("UiVariantDashboard_AB25D06B", resourceCulture);
            }
        }
        
        
        public static string UiVariantDetails_2E8BBF6E {
            get {
                return ResourceManager.GetString("UiVariantDetails_2E8BBF6E", resourceCulture);
            }
        }
        
        public static string UiVariantExpectedResults_CDD8A1F8 {
            get {
                return ResourceManager.GetString("UiVariantExpectedResults_CDD8A1F8", resourceCulture);
            }
        }
        
        
        public static string UiVariantFields_07202087 {
            get {
                return ResourceManager.GetString("UiVariantFields_07202087", resourceCulture);
            }
        }
        
        public static string UiVariantFilter_79EC4CA6 {
            get {
                return ResourceManager.GetString("UiVariantFilter_79EC4CA6", resourceCulture);
            }
        }
        
        
        public static string UiVariantId_44A66BA8 {
            get {
                return ResourceManager.GetString("UiVariantId_44A66BA8", resourceCulture);
            }
        }
        
        public static string UiVariantPrerequisites_86524F2C {
            get {
                return ResourceManager.GetString("UiVariantPrerequisites_86524F2C", resourceCulture);
            }
        }
        
        
        public static string UiVariantPreset_284E0312 {
            get {
                return ResourceManager.GetString("UiVariantPreset_284E0312", resourceCulture);
            }
        }
        
        public static string UiVariantPresetAppliedCheckedTestCases0Created_52CD7222 {
            get {
                return ResourceManager.GetString("UiVariantPresetAppliedCheckedTestCases0Created_52CD7222", resourceCulture);
            }
        }
        
        
        public static string UiVariantPresetAppliedCreatedVariants0_2DD47C50 {
            get {
                return ResourceManager.GetString("UiVariantPresetAppliedCreatedVariants0_2DD47C50", resourceCulture);
            }
        }
        
        public static string UiVariants_19E19942 {
            get {
                return ResourceManager.GetString("UiVariants_19E19942", resourceCulture);
            }
        }
        
        
        public static string UiVariantsCannotBeRemovedBecauseTheyAreAlready_B45C396E {
            get {
                return ResourceManager.GetString("UiVariantsCannotBeRemovedBecauseTheyAreAlready_B45C396E", resourceCulture);
            }
        }
        
        public static string UiVariantSelection_861C9A1C {
            get {
                return ResourceManager.GetString("UiVariantSelection_861C9A1C", resourceCulture);
            }
        }
        
        
        public static string UiVariantsUpdated_A2F4F5D2 {
            get {
                return ResourceManager.GetString("UiVariantsUpdated_A2F4F5D2", resourceCulture);
            }
        }
        
        public static string UiVariantTestSteps_427D9772 {
            get {
                return ResourceManager.GetString("UiVariantTestSteps_427D9772", resourceCulture);
            }
        }
        
        
        public static string UiVariantValueGroupsAndPresets_4A77DE46 {
            get {
                return ResourceManager.GetString("UiVariantValueGroupsAndPresets_4A77DE46", resourceCulture);
            }
        }
        
        public static string UiVariantValues_E9931D08 {
            get {
                return ResourceManager.GetString("UiVariantValues_E9931D08", resourceCulture);
            }
        }
        
        
        public static string UiVisible_B651775B {
            get {
                return ResourceManager.GetString("UiVisible_B651775B", resourceCulture);
            }
        }
        
        public static string UiVisibleFoldersDocumentsChaptersAttachmentsLinkedTestCases_7D1F5FF2 {
            get {
                return ResourceManager.GetString("UiVisibleFoldersDocumentsChaptersAttachmentsLinkedTestCases_7D1F5FF2", resourceCulture);
            }
        }
        
        
        public static string UiVisibleLinkedTestCases_DEBBF24D {
            get {
                return ResourceManager.GetString("UiVisibleLinkedTestCases_DEBBF24D", resourceCulture);
            }
        }
        
        public static string UiVisibleTestUnitsTestCasesVariantsAndReview_E77C3771 {
            get {
                return ResourceManager.GetString("UiVisibleTestUnitsTestCasesVariantsAndReview_E77C3771", resourceCulture);
            }
        }

        public static string UiVisibleTestRunsWithStateEnvironmentProgressAndResult_Manual {
            get {
                return ResourceManager.GetString("UiVisibleTestRunsWithStateEnvironmentProgressAndResult_Manual", resourceCulture);
            }
        }
        
        public static string UiWebBackupActionsAreNotActiveYet_7CE6547B {
            get {
                return ResourceManager.GetString("UiWebBackupActionsAreNotActiveYet_7CE6547B", resourceCulture);
            }
        }
        
        
        public static string UiWhenDisabledMcpRejectsAllApiKeyBased_7A561EFB {
            get {
                return ResourceManager.GetString("UiWhenDisabledMcpRejectsAllApiKeyBased_7A561EFB", resourceCulture);
            }
        }
        
        public static string UiWhenDisabledUnapprovedReviewItemsAreBlockedIn_A831A462 {
            get {
                return ResourceManager.GetString("UiWhenDisabledUnapprovedReviewItemsAreBlockedIn_A831A462", resourceCulture);
            }
        }
        
        
        public static string UiWithoutBugTrackerLink_0EAEC093 {
            get {
                return ResourceManager.GetString("UiWithoutBugTrackerLink_0EAEC093", resourceCulture);
            }
        }
        
        public static string UiWithoutEnvironment_8B28CD7A {
            get {
                return ResourceManager.GetString("UiWithoutEnvironment_8B28CD7A", resourceCulture);
            }
        }
        
        
        public static string UiWithoutRequirementLink_6C62C4BB {
            get {
                return ResourceManager.GetString("UiWithoutRequirementLink_6C62C4BB", resourceCulture);
            }
        }
        
        public static string UiWord_79D19EAF {
            get {
                return ResourceManager.GetString("UiWord_79D19EAF", resourceCulture);
            }
        }
        
        
        public static string UiWord972003DocumentDoc_A865CBFC {
            get {
                return ResourceManager.GetString("UiWord972003DocumentDoc_A865CBFC", resourceCulture);
            }
        }
        
        public static string UiWord972003TemplateDot_32A69974 {
            get {
                return ResourceManager.GetString("UiWord972003TemplateDot_32A69974", resourceCulture);
            }
        }
        
        
        public static string UiWordDocument_C11D2619 {
            get {
                return ResourceManager.GetString("UiWordDocument_C11D2619", resourceCulture);
            }
        }
        
        public static string UiWordDocumentDocx_1C96A850 {
            get {
                return ResourceManager.GetString("UiWordDocumentDocx_1C96A850", resourceCulture);
            }
        }
        
        
        public static string UiWordDocumentImported_5210FCD9 {
            get {
                return ResourceManager.GetString("UiWordDocumentImported_5210FCD9", resourceCulture);
            }
        }
        
        public static string UiWordDocumentImported0ChaptersImported_EACC508C {
            get {
                return ResourceManager.GetString("UiWordDocumentImported0ChaptersImported_EACC508C", resourceCulture);
            }
        }
        
        
        public static string UiWordDocumentImported0ChaptersImported1Chapters_022D9561 {
            get {
                return ResourceManager.GetString("UiWordDocumentImported0ChaptersImported1Chapters_022D9561", resourceCulture);
            }
        }
        
        public static string UiWordDocumentPrepared_385A1AD1 {
            get {
                return ResourceManager.GetString("UiWordDocumentPrepared_385A1AD1", resourceCulture);
            }
        }
        
        
        public static string UiWordTemplateDotx_0B5D2B6B {
            get {
                return ResourceManager.GetString("UiWordTemplateDotx_0B5D2B6B", resourceCulture);
            }
        }
        
        public static string UiWork_2956AF14 {
            get {
                return ResourceManager.GetString("UiWork_2956AF14", resourceCulture);
            }
        }
        
        
        public static string UiWorkAreas_26C57BEC {
            get {
                return ResourceManager.GetString("UiWorkAreas_26C57BEC", resourceCulture);
            }
        }
        
        public static string UiWorkflowDefaultGroupAndCommentRules_0F58EA14 {
            get {
                return ResourceManager.GetString("UiWorkflowDefaultGroupAndCommentRules_0F58EA14", resourceCulture);
            }
        }
        
        
        public static string UiWorksheet_0E809A64 {
            get {
                return ResourceManager.GetString("UiWorksheet_0E809A64", resourceCulture);
            }
        }
        
        public static string UiYes_B8DDDC66 {
            get {
                return ResourceManager.GetString("UiYes_B8DDDC66", resourceCulture);
            }
        }
        
        
        public static string UiYouDoNotHavePermissionForThisAction_C73B9982 {
            get {
                return ResourceManager.GetString("UiYouDoNotHavePermissionForThisAction_C73B9982", resourceCulture);
            }
        }
        
        public static string UiYouDoNotHavePermissionToPerformThis_8969728C {
            get {
                return ResourceManager.GetString("UiYouDoNotHavePermissionToPerformThis_8969728C", resourceCulture);
            }
        }
        
        
        public static string UiYouDoNotHavePermissionToViewThis_B2E98D7A {
            get {
                return ResourceManager.GetString("UiYouDoNotHavePermissionToViewThis_B2E98D7A", resourceCulture);
            }
        }
        
        public static string UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C {
            get {
                return ResourceManager.GetString("UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C", resourceCulture);
            }
        }

        public static string UiAttachmentFileForIdWasNotFound_Manual {
            get {
                return ResourceManager.GetString("UiAttachmentFileForIdWasNotFound_Manual", resourceCulture);
            }
        }

        public static string UiAttachmentWithIdWasNotFound_Manual {
            get {
                return ResourceManager.GetString("UiAttachmentWithIdWasNotFound_Manual", resourceCulture);
            }
        }

        public static string UiBugTrackerFeedbackImportManyFormat_Manual {
            get {
                return ResourceManager.GetString("UiBugTrackerFeedbackImportManyFormat_Manual", resourceCulture);
            }
        }

        public static string UiBugTrackerFeedbackImportNone_Manual {
            get {
                return ResourceManager.GetString("UiBugTrackerFeedbackImportNone_Manual", resourceCulture);
            }
        }

        public static string UiBugTrackerFeedbackImportOne_Manual {
            get {
                return ResourceManager.GetString("UiBugTrackerFeedbackImportOne_Manual", resourceCulture);
            }
        }

        public static string UiBugTrackerLastFeedbackImportManyFormat_Manual {
            get {
                return ResourceManager.GetString("UiBugTrackerLastFeedbackImportManyFormat_Manual", resourceCulture);
            }
        }

        public static string UiBugTrackerLastFeedbackImportNone_Manual {
            get {
                return ResourceManager.GetString("UiBugTrackerLastFeedbackImportNone_Manual", resourceCulture);
            }
        }

        public static string UiBugTrackerLastFeedbackImportOne_Manual {
            get {
                return ResourceManager.GetString("UiBugTrackerLastFeedbackImportOne_Manual", resourceCulture);
            }
        }

        public static string UiBugTrackerNoEntriesFound_Manual {
            get {
                return ResourceManager.GetString("UiBugTrackerNoEntriesFound_Manual", resourceCulture);
            }
        }

        public static string UiBugTrackerStatusRefreshedFormat_Manual {
            get {
                return ResourceManager.GetString("UiBugTrackerStatusRefreshedFormat_Manual", resourceCulture);
            }
        }

        public static string UiMcpGlobalKeyLimit_Manual {
            get {
                return ResourceManager.GetString("UiMcpGlobalKeyLimit_Manual", resourceCulture);
            }
        }

        public static string UiMcpFutureExpiry_Manual {
            get {
                return ResourceManager.GetString("UiMcpFutureExpiry_Manual", resourceCulture);
            }
        }

        public static string UiClose_Manual {
            get {
                return ResourceManager.GetString("UiClose_Manual", resourceCulture);
            }
        }

        public static string UiCopyOfFormat_Manual {
            get {
                return ResourceManager.GetString("UiCopyOfFormat_Manual", resourceCulture);
            }
        }

        public static string UiCopyNameFormat_Manual {
            get {
                return ResourceManager.GetString("UiCopyNameFormat_Manual", resourceCulture);
            }
        }

        public static string UiDownload_Manual {
            get {
                return ResourceManager.GetString("UiDownload_Manual", resourceCulture);
            }
        }

        public static string UiExperimentalAreaDisabled_Manual {
            get {
                return ResourceManager.GetString("UiExperimentalAreaDisabled_Manual", resourceCulture);
            }
        }

        public static string UiImage_Manual {
            get {
                return ResourceManager.GetString("UiImage_Manual", resourceCulture);
            }
        }

        public static string UiNextAttachment_Manual {
            get {
                return ResourceManager.GetString("UiNextAttachment_Manual", resourceCulture);
            }
        }

        public static string UiNoPreviewAvailableForAttachmentId_Manual {
            get {
                return ResourceManager.GetString("UiNoPreviewAvailableForAttachmentId_Manual", resourceCulture);
            }
        }

        public static string UiNoPreviewAvailableForThisAttachment_Manual {
            get {
                return ResourceManager.GetString("UiNoPreviewAvailableForThisAttachment_Manual", resourceCulture);
            }
        }

        public static string UiPathWasNotFound_Manual {
            get {
                return ResourceManager.GetString("UiPathWasNotFound_Manual", resourceCulture);
            }
        }

        public static string UiPrepared_Manual {
            get {
                return ResourceManager.GetString("UiPrepared_Manual", resourceCulture);
            }
        }

        public static string UiPreview_Manual {
            get {
                return ResourceManager.GetString("UiPreview_Manual", resourceCulture);
            }
        }

        public static string UiPreviousAttachment_Manual {
            get {
                return ResourceManager.GetString("UiPreviousAttachment_Manual", resourceCulture);
            }
        }

        public static string UiTestCaseWithIdWasNotFound_Manual {
            get {
                return ResourceManager.GetString("UiTestCaseWithIdWasNotFound_Manual", resourceCulture);
            }
        }

        public static string UiTestResultModeFailure_Manual {
            get {
                return ResourceManager.GetString("UiTestResultModeFailure_Manual", resourceCulture);
            }
        }

        public static string UiTestResultModeNone_Manual {
            get {
                return ResourceManager.GetString("UiTestResultModeNone_Manual", resourceCulture);
            }
        }

        public static string UiTestResultModePartially_Manual {
            get {
                return ResourceManager.GetString("UiTestResultModePartially_Manual", resourceCulture);
            }
        }

        public static string UiTestResultModeSuccess_Manual {
            get {
                return ResourceManager.GetString("UiTestResultModeSuccess_Manual", resourceCulture);
            }
        }

        public static string UiTestUnitWithIdWasNotFound_Manual {
            get {
                return ResourceManager.GetString("UiTestUnitWithIdWasNotFound_Manual", resourceCulture);
            }
        }

        public static string UiCreateBackup_Manual {
            get {
                return ResourceManager.GetString("UiCreateBackup_Manual", resourceCulture);
            }
        }

        public static string UiCreateProjectBackup_Manual {
            get {
                return ResourceManager.GetString("UiCreateProjectBackup_Manual", resourceCulture);
            }
        }

        public static string UiIncludeAttachmentsInBackup_Manual {
            get {
                return ResourceManager.GetString("UiIncludeAttachmentsInBackup_Manual", resourceCulture);
            }
        }

        public static string UiIncludeProjectResourcesInBackup_Manual {
            get {
                return ResourceManager.GetString("UiIncludeProjectResourcesInBackup_Manual", resourceCulture);
            }
        }

        public static string UiBackupDestinationFolder_Manual {
            get {
                return ResourceManager.GetString("UiBackupDestinationFolder_Manual", resourceCulture);
            }
        }

        public static string UiBackupConfiguration_Manual {
            get {
                return ResourceManager.GetString("UiBackupConfiguration_Manual", resourceCulture);
            }
        }

        public static string UiBackupConfigurationDescription_Manual {
            get {
                return ResourceManager.GetString("UiBackupConfigurationDescription_Manual", resourceCulture);
            }
        }

        public static string UiCreateScheduledBackups_Manual {
            get {
                return ResourceManager.GetString("UiCreateScheduledBackups_Manual", resourceCulture);
            }
        }

        public static string UiBackupDestinationFolderWebRestriction_Manual {
            get {
                return ResourceManager.GetString("UiBackupDestinationFolderWebRestriction_Manual", resourceCulture);
            }
        }

        public static string UiBackupFrequencyDays_Manual {
            get {
                return ResourceManager.GetString("UiBackupFrequencyDays_Manual", resourceCulture);
            }
        }

        public static string UiDeleteOldBackups_Manual {
            get {
                return ResourceManager.GetString("UiDeleteOldBackups_Manual", resourceCulture);
            }
        }

        public static string UiOnlyAdministratorsAndProjectManagersCanConfigureBackups_Manual {
            get {
                return ResourceManager.GetString("UiOnlyAdministratorsAndProjectManagersCanConfigureBackups_Manual", resourceCulture);
            }
        }

        public static string UiBackupSettingsSaved_Manual {
            get {
                return ResourceManager.GetString("UiBackupSettingsSaved_Manual", resourceCulture);
            }
        }

        public static string UiTheBackupSettingsCouldNotBeSaved_Manual {
            get {
                return ResourceManager.GetString("UiTheBackupSettingsCouldNotBeSaved_Manual", resourceCulture);
            }
        }

        public static string UiTheBackupFrequencyMustBeBetween1And50Days_Manual {
            get {
                return ResourceManager.GetString("UiTheBackupFrequencyMustBeBetween1And50Days_Manual", resourceCulture);
            }
        }

        public static string UiTheBackupDestinationFolderMustBeInsideTheBackupFolder_Manual {
            get {
                return ResourceManager.GetString("UiTheBackupDestinationFolderMustBeInsideTheBackupFolder_Manual", resourceCulture);
            }
        }

        public static string UiTheBackupDestinationFolderCouldNotBeCreated_Manual {
            get {
                return ResourceManager.GetString("UiTheBackupDestinationFolderCouldNotBeCreated_Manual", resourceCulture);
            }
        }

        public static string UiSavingBackupSettings_Manual {
            get {
                return ResourceManager.GetString("UiSavingBackupSettings_Manual", resourceCulture);
            }
        }

        public static string UiBackupCreatedSuccessfully_Manual {
            get {
                return ResourceManager.GetString("UiBackupCreatedSuccessfully_Manual", resourceCulture);
            }
        }

        public static string UiBackupIsBeingCreated_Manual {
            get {
                return ResourceManager.GetString("UiBackupIsBeingCreated_Manual", resourceCulture);
            }
        }

        public static string UiBackupDownloadReady_Manual {
            get {
                return ResourceManager.GetString("UiBackupDownloadReady_Manual", resourceCulture);
            }
        }

        public static string UiBackupIsNotAvailableForThisHost_Manual {
            get {
                return ResourceManager.GetString("UiBackupIsNotAvailableForThisHost_Manual", resourceCulture);
            }
        }

        public static string UiBackupCouldNotBeCreated_Manual {
            get {
                return ResourceManager.GetString("UiBackupCouldNotBeCreated_Manual", resourceCulture);
            }
        }

        public static string UiTheBackupFileNameIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheBackupFileNameIsInvalid_Manual", resourceCulture);
            }
        }

        public static string UiBackupActionsAreAvailableInWeb_Manual {
            get {
                return ResourceManager.GetString("UiBackupActionsAreAvailableInWeb_Manual", resourceCulture);
            }
        }

        public static string UiProjectBackupExportCopyDescription_Manual {
            get {
                return ResourceManager.GetString("UiProjectBackupExportCopyDescription_Manual", resourceCulture);
            }
        }

        public static string UiCopyProject_Manual {
            get {
                return ResourceManager.GetString("UiCopyProject_Manual", resourceCulture);
            }
        }

        public static string UiCopyProjectDescription_Manual {
            get {
                return ResourceManager.GetString("UiCopyProjectDescription_Manual", resourceCulture);
            }
        }

        public static string UiCopyProjectConfirmText_Manual {
            get {
                return ResourceManager.GetString("UiCopyProjectConfirmText_Manual", resourceCulture);
            }
        }

        public static string UiCreateProjectCopy_Manual {
            get {
                return ResourceManager.GetString("UiCreateProjectCopy_Manual", resourceCulture);
            }
        }

        public static string UiCopyCreatesANewProjectFolder_Manual {
            get {
                return ResourceManager.GetString("UiCopyCreatesANewProjectFolder_Manual", resourceCulture);
            }
        }

        public static string UiCopyChoosesAUniqueProjectFolderName_Manual {
            get {
                return ResourceManager.GetString("UiCopyChoosesAUniqueProjectFolderName_Manual", resourceCulture);
            }
        }

        public static string UiProjectIsBeingCopied_Manual {
            get {
                return ResourceManager.GetString("UiProjectIsBeingCopied_Manual", resourceCulture);
            }
        }

        public static string UiProjectCopiedSuccessfully_Manual {
            get {
                return ResourceManager.GetString("UiProjectCopiedSuccessfully_Manual", resourceCulture);
            }
        }

        public static string UiProjectCouldNotBeCopied_Manual {
            get {
                return ResourceManager.GetString("UiProjectCouldNotBeCopied_Manual", resourceCulture);
            }
        }

        public static string UiDestinationDatabase_Manual {
            get {
                return ResourceManager.GetString("UiDestinationDatabase_Manual", resourceCulture);
            }
        }

        public static string UiVistaDbProjectFolder_Manual {
            get {
                return ResourceManager.GetString("UiVistaDbProjectFolder_Manual", resourceCulture);
            }
        }

        public static string UiSqlServerDatabase_Manual {
            get {
                return ResourceManager.GetString("UiSqlServerDatabase_Manual", resourceCulture);
            }
        }

        public static string UiSqlServerName_Manual {
            get {
                return ResourceManager.GetString("UiSqlServerName_Manual", resourceCulture);
            }
        }

        public static string UiSqlDatabaseName_Manual {
            get {
                return ResourceManager.GetString("UiSqlDatabaseName_Manual", resourceCulture);
            }
        }

        public static string UiWindowsAuthentication_Manual {
            get {
                return ResourceManager.GetString("UiWindowsAuthentication_Manual", resourceCulture);
            }
        }

        public static string UiSqlServerAuthentication_Manual {
            get {
                return ResourceManager.GetString("UiSqlServerAuthentication_Manual", resourceCulture);
            }
        }

        public static string UiUserName_Manual {
            get {
                return ResourceManager.GetString("UiUserName_Manual", resourceCulture);
            }
        }

        public static string UiPassword_Manual {
            get {
                return ResourceManager.GetString("UiPassword_Manual", resourceCulture);
            }
        }

        public static string UiSqlCopyRequiresEmptyTargetDatabase_Manual {
            get {
                return ResourceManager.GetString("UiSqlCopyRequiresEmptyTargetDatabase_Manual", resourceCulture);
            }
        }

        public static string UiOnlyAdministratorsAndProjectManagersCanCopyProjects_Manual {
            get {
                return ResourceManager.GetString("UiOnlyAdministratorsAndProjectManagersCanCopyProjects_Manual", resourceCulture);
            }
        }

        public static string UiOnlyAdministratorsAndProjectManagersCanCreateBackups_Manual {
            get {
                return ResourceManager.GetString("UiOnlyAdministratorsAndProjectManagersCanCreateBackups_Manual", resourceCulture);
            }
        }
        
        public static string UiRestoreProjectBackup_Manual {
            get {
                return ResourceManager.GetString("UiRestoreProjectBackup_Manual", resourceCulture);
            }
        }
        
        public static string UiRestoreBackupDescription_Manual {
            get {
                return ResourceManager.GetString("UiRestoreBackupDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiRestoreBackupConfirmText_Manual {
            get {
                return ResourceManager.GetString("UiRestoreBackupConfirmText_Manual", resourceCulture);
            }
        }
        
        public static string UiBackupArchive_Manual {
            get {
                return ResourceManager.GetString("UiBackupArchive_Manual", resourceCulture);
            }
        }
        
        public static string UiBackupArchivesAvailable_Manual {
            get {
                return ResourceManager.GetString("UiBackupArchivesAvailable_Manual", resourceCulture);
            }
        }
        
        public static string UiNewProjectFolderName_Manual {
            get {
                return ResourceManager.GetString("UiNewProjectFolderName_Manual", resourceCulture);
            }
        }
        
        public static string UiRestoreCreatesANewProjectFolder_Manual {
            get {
                return ResourceManager.GetString("UiRestoreCreatesANewProjectFolder_Manual", resourceCulture);
            }
        }
        
        public static string UiRestoreBackup_Manual {
            get {
                return ResourceManager.GetString("UiRestoreBackup_Manual", resourceCulture);
            }
        }
        
        public static string UiBackupIsBeingRestored_Manual {
            get {
                return ResourceManager.GetString("UiBackupIsBeingRestored_Manual", resourceCulture);
            }
        }
        
        public static string UiBackupRestoredSuccessfully_Manual {
            get {
                return ResourceManager.GetString("UiBackupRestoredSuccessfully_Manual", resourceCulture);
            }
        }
        
        public static string UiRestoreDestinationFolder_Manual {
            get {
                return ResourceManager.GetString("UiRestoreDestinationFolder_Manual", resourceCulture);
            }
        }
        
        public static string UiRestoreWarnings_Manual {
            get {
                return ResourceManager.GetString("UiRestoreWarnings_Manual", resourceCulture);
            }
        }
        
        public static string UiRestoreIsNotAvailableForThisHost_Manual {
            get {
                return ResourceManager.GetString("UiRestoreIsNotAvailableForThisHost_Manual", resourceCulture);
            }
        }
        
        public static string UiTheBackupCouldNotBeRestored_Manual {
            get {
                return ResourceManager.GetString("UiTheBackupCouldNotBeRestored_Manual", resourceCulture);
            }
        }
        
        public static string UiPleaseSelectABackupArchive_Manual {
            get {
                return ResourceManager.GetString("UiPleaseSelectABackupArchive_Manual", resourceCulture);
            }
        }
        
        public static string UiPleaseEnterANewProjectFolderName_Manual {
            get {
                return ResourceManager.GetString("UiPleaseEnterANewProjectFolderName_Manual", resourceCulture);
            }
        }
        
        public static string UiTheRestoreDestinationMustBeInsideTheProjectsFolder_Manual {
            get {
                return ResourceManager.GetString("UiTheRestoreDestinationMustBeInsideTheProjectsFolder_Manual", resourceCulture);
            }
        }
        
        public static string UiTheRestoreDestinationFolderAlreadyExists_Manual {
            get {
                return ResourceManager.GetString("UiTheRestoreDestinationFolderAlreadyExists_Manual", resourceCulture);
            }
        }
        
        public static string UiNoBackupArchivesAvailableForRestore_Manual {
            get {
                return ResourceManager.GetString("UiNoBackupArchivesAvailableForRestore_Manual", resourceCulture);
            }
        }
        
        public static string UiOtherBackup_Manual {
            get {
                return ResourceManager.GetString("UiOtherBackup_Manual", resourceCulture);
            }
        }
        
        public static string UiUploadBackupArchive_Manual {
            get {
                return ResourceManager.GetString("UiUploadBackupArchive_Manual", resourceCulture);
            }
        }
        
        public static string UiBackupArchiveIsBeingUploaded_Manual {
            get {
                return ResourceManager.GetString("UiBackupArchiveIsBeingUploaded_Manual", resourceCulture);
            }
        }
        
        public static string UiBackupArchiveUploaded_Manual {
            get {
                return ResourceManager.GetString("UiBackupArchiveUploaded_Manual", resourceCulture);
            }
        }
        
        public static string UiTheSelectedBackupArchiveIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheSelectedBackupArchiveIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiOnlyAdministratorsAndProjectManagersCanRestoreBackups_Manual {
            get {
                return ResourceManager.GetString("UiOnlyAdministratorsAndProjectManagersCanRestoreBackups_Manual", resourceCulture);
            }
        }
        
        public static string UiRemoveImage_Manual {
            get {
                return ResourceManager.GetString("UiRemoveImage_Manual", resourceCulture);
            }
        }
        
        public static string UiNoImage_Manual {
            get {
                return ResourceManager.GetString("UiNoImage_Manual", resourceCulture);
            }
        }
        
        public static string UiTheSelectedImageFileIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheSelectedImageFileIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiPredefinedImage_Manual {
            get {
                return ResourceManager.GetString("UiPredefinedImage_Manual", resourceCulture);
            }
        }
        
        public static string UiImageNumberFormat_Manual {
            get {
                return ResourceManager.GetString("UiImageNumberFormat_Manual", resourceCulture);
            }
        }
        
        public static string UiTestResultFlagImages_Manual {
            get {
                return ResourceManager.GetString("UiTestResultFlagImages_Manual", resourceCulture);
            }
        }
        
        public static string UiTestResultRoundImages_Manual {
            get {
                return ResourceManager.GetString("UiTestResultRoundImages_Manual", resourceCulture);
            }
        }
        
        public static string UiTestResultSquareImages_Manual {
            get {
                return ResourceManager.GetString("UiTestResultSquareImages_Manual", resourceCulture);
            }
        }
        
        public static string UiOrderPosition_Manual {
            get {
                return ResourceManager.GetString("UiOrderPosition_Manual", resourceCulture);
            }
        }
        
        public static string UiReviewEmailTexts_Manual {
            get {
                return ResourceManager.GetString("UiReviewEmailTexts_Manual", resourceCulture);
            }
        }
        
        public static string UiReviewEmailTextsDescription_Manual {
            get {
                return ResourceManager.GetString("UiReviewEmailTextsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiNewReviewEmailText_Manual {
            get {
                return ResourceManager.GetString("UiNewReviewEmailText_Manual", resourceCulture);
            }
        }
        
        public static string UiEditReviewEmailText_Manual {
            get {
                return ResourceManager.GetString("UiEditReviewEmailText_Manual", resourceCulture);
            }
        }
        
        public static string UiFromState_Manual {
            get {
                return ResourceManager.GetString("UiFromState_Manual", resourceCulture);
            }
        }
        
        public static string UiToState_Manual {
            get {
                return ResourceManager.GetString("UiToState_Manual", resourceCulture);
            }
        }
        
        public static string UiSubject_Manual {
            get {
                return ResourceManager.GetString("UiSubject_Manual", resourceCulture);
            }
        }
    }
}
