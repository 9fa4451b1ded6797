namespace SybeNix.WebMvcApplication.Localization {
    public partial class WebUiRes {
        
        public static string UiReportDataSourceHint_Manual {
            get {
                return ResourceManager.GetString("UiReportDataSourceHint_Manual", resourceCulture);
            }
        }
        
        public static string UiUnavailable_Manual {
            get {
                return ResourceManager.GetString("UiUnavailable_Manual", resourceCulture);
            }
        }
        
        public static string UiReportDatabaseSchema_Manual {
            get {
                return ResourceManager.GetString("UiReportDatabaseSchema_Manual", resourceCulture);
            }
        }
        
        public static string UiReportSchemaLoading_Manual {
            get {
                return ResourceManager.GetString("UiReportSchemaLoading_Manual", resourceCulture);
            }
        }
        
        public static string UiReportSchemaEmpty_Manual {
            get {
                return ResourceManager.GetString("UiReportSchemaEmpty_Manual", resourceCulture);
            }
        }
        
        public static string UiReportSchemaFilter_Manual {
            get {
                return ResourceManager.GetString("UiReportSchemaFilter_Manual", resourceCulture);
            }
        }
        
        public static string UiReportRelationColumnsHint_Manual {
            get {
                return ResourceManager.GetString("UiReportRelationColumnsHint_Manual", resourceCulture);
            }
        }
        
        public static string UiSelectValidRepxFile_Manual {
            get {
                return ResourceManager.GetString("UiSelectValidRepxFile_Manual", resourceCulture);
            }
        }
        
        public static string UiReportQuerySqlRequired_Manual {
            get {
                return ResourceManager.GetString("UiReportQuerySqlRequired_Manual", resourceCulture);
            }
        }
        
        public static string UiReportDataSourceUnavailable_Manual {
            get {
                return ResourceManager.GetString("UiReportDataSourceUnavailable_Manual", resourceCulture);
            }
        }
        
        public static string UiReportQueryNamesUnique_Manual {
            get {
                return ResourceManager.GetString("UiReportQueryNamesUnique_Manual", resourceCulture);
            }
        }
        
        public static string UiReportEveryQueryNeedsSql_Manual {
            get {
                return ResourceManager.GetString("UiReportEveryQueryNeedsSql_Manual", resourceCulture);
            }
        }
        
        public static string UiReportSelectAtLeastOneRole_Manual {
            get {
                return ResourceManager.GetString("UiReportSelectAtLeastOneRole_Manual", resourceCulture);
            }
        }
        
        public static string UiReportRelationsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiReportRelationsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectExport_Manual {
            get {
                return ResourceManager.GetString("UiProjectExport_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectExportDescription_Manual {
            get {
                return ResourceManager.GetString("UiProjectExportDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiExportAttachments_Manual {
            get {
                return ResourceManager.GetString("UiExportAttachments_Manual", resourceCulture);
            }
        }
        
        public static string UiCreateZetaAdministratorInExportPackage_Manual {
            get {
                return ResourceManager.GetString("UiCreateZetaAdministratorInExportPackage_Manual", resourceCulture);
            }
        }
        
        public static string UiUploadAndSendExportPackage_Manual {
            get {
                return ResourceManager.GetString("UiUploadAndSendExportPackage_Manual", resourceCulture);
            }
        }
        
        public static string UiSendExportToSybeNixSupport_Manual {
            get {
                return ResourceManager.GetString("UiSendExportToSybeNixSupport_Manual", resourceCulture);
            }
        }
        
        public static string UiSendExportToEmailAddress_Manual {
            get {
                return ResourceManager.GetString("UiSendExportToEmailAddress_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectExportUploadPrivacyNotice_Manual {
            get {
                return ResourceManager.GetString("UiProjectExportUploadPrivacyNotice_Manual", resourceCulture);
            }
        }
        
        public static string UiStorageFolder_Manual {
            get {
                return ResourceManager.GetString("UiStorageFolder_Manual", resourceCulture);
            }
        }
        
        public static string UiCreateExportPackage_Manual {
            get {
                return ResourceManager.GetString("UiCreateExportPackage_Manual", resourceCulture);
            }
        }
        
        public static string UiCreateAndSendExportPackage_Manual {
            get {
                return ResourceManager.GetString("UiCreateAndSendExportPackage_Manual", resourceCulture);
            }
        }
        
        public static string UiOnlyAdministratorsAndProjectManagersCanExportProjects_Manual {
            get {
                return ResourceManager.GetString("UiOnlyAdministratorsAndProjectManagersCanExportProjects_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectExportIsBeingCreated_Manual {
            get {
                return ResourceManager.GetString("UiProjectExportIsBeingCreated_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectExportReady_Manual {
            get {
                return ResourceManager.GetString("UiProjectExportReady_Manual", resourceCulture);
            }
        }
        
        public static string UiUpload_Manual {
            get {
                return ResourceManager.GetString("UiUpload_Manual", resourceCulture);
            }
        }
        
        public static string UiRecipient_Manual {
            get {
                return ResourceManager.GetString("UiRecipient_Manual", resourceCulture);
            }
        }
        
        public static string UiSybeNixSupport_Manual {
            get {
                return ResourceManager.GetString("UiSybeNixSupport_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectExportSendConfirmTitle_Manual {
            get {
                return ResourceManager.GetString("UiProjectExportSendConfirmTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectExportSendConfirmText_Manual {
            get {
                return ResourceManager.GetString("UiProjectExportSendConfirmText_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectExportCouldNotBeCreated_Manual {
            get {
                return ResourceManager.GetString("UiProjectExportCouldNotBeCreated_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectExportCreatedAndUploaded_Manual {
            get {
                return ResourceManager.GetString("UiProjectExportCreatedAndUploaded_Manual", resourceCulture);
            }
        }
        
        public static string UiProjectExportCreated_Manual {
            get {
                return ResourceManager.GetString("UiProjectExportCreated_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnAttributes_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnAttributes_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnQuickRows_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnQuickRows_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnReqChapterID_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnReqChapterID_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnReviewState_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnReviewState_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnReviewUserGroup_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnReviewUserGroup_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestCaseDateModified_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestCaseDateModified_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestCaseDescription_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestCaseDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestCaseExpectedResults_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestCaseExpectedResults_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestCaseHierarchy_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestCaseHierarchy_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestCaseID_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestCaseID_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestCasePrerequisites_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestCasePrerequisites_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestCaseTestSteps_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestCaseTestSteps_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestCaseTitle_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestCaseTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestCaseUserCreated_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestCaseUserCreated_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestCaseUserModified_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestCaseUserModified_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestCaseVariantTitle_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestCaseVariantTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestUnitDescription_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestUnitDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiTestLibraryExportColumnTestUnitTitle_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryExportColumnTestUnitTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiAllReports_Manual {
            get {
                return ResourceManager.GetString("UiAllReports_Manual", resourceCulture);
            }
        }
        
        public static string UiFavoriteReports_Manual {
            get {
                return ResourceManager.GetString("UiFavoriteReports_Manual", resourceCulture);
            }
        }
        
        public static string UiRecentlyUsedReports_Manual {
            get {
                return ResourceManager.GetString("UiRecentlyUsedReports_Manual", resourceCulture);
            }
        }
        
        public static string UiSearchReports_Manual {
            get {
                return ResourceManager.GetString("UiSearchReports_Manual", resourceCulture);
            }
        }
        
        public static string UiNoReportsMatchCurrentFilter_Manual {
            get {
                return ResourceManager.GetString("UiNoReportsMatchCurrentFilter_Manual", resourceCulture);
            }
        }
        
        public static string UiAddToFavorites_Manual {
            get {
                return ResourceManager.GetString("UiAddToFavorites_Manual", resourceCulture);
            }
        }
        
        public static string UiRemoveFromFavorites_Manual {
            get {
                return ResourceManager.GetString("UiRemoveFromFavorites_Manual", resourceCulture);
            }
        }
        
        public static string UiResetReportFilters_Manual {
            get {
                return ResourceManager.GetString("UiResetReportFilters_Manual", resourceCulture);
            }
        }
        
        public static string UiChooseReportSection_Manual {
            get {
                return ResourceManager.GetString("UiChooseReportSection_Manual", resourceCulture);
            }
        }
        
        public static string UiReportItems_Manual {
            get {
                return ResourceManager.GetString("UiReportItems_Manual", resourceCulture);
            }
        }
        
        public static string UiTraceability_Manual {
            get {
                return ResourceManager.GetString("UiTraceability_Manual", resourceCulture);
            }
        }
        
        public static string UiTraceabilityLoading_Manual {
            get {
                return ResourceManager.GetString("UiTraceabilityLoading_Manual", resourceCulture);
            }
        }
        
        public static string UiTraceabilityUnavailable_Manual {
            get {
                return ResourceManager.GetString("UiTraceabilityUnavailable_Manual", resourceCulture);
            }
        }
        
        public static string UiCoverageNotCovered_Manual {
            get {
                return ResourceManager.GetString("UiCoverageNotCovered_Manual", resourceCulture);
            }
        }
        
        public static string UiCoverageByTestCases_Manual {
            get {
                return ResourceManager.GetString("UiCoverageByTestCases_Manual", resourceCulture);
            }
        }
        
        public static string UiCoverageScheduled_Manual {
            get {
                return ResourceManager.GetString("UiCoverageScheduled_Manual", resourceCulture);
            }
        }
        
        public static string UiCoverageResultAvailable_Manual {
            get {
                return ResourceManager.GetString("UiCoverageResultAvailable_Manual", resourceCulture);
            }
        }
        
        public static string UiCoverageVerified_Manual {
            get {
                return ResourceManager.GetString("UiCoverageVerified_Manual", resourceCulture);
            }
        }
        
        public static string UiCoveragePartiallyVerified_Manual {
            get {
                return ResourceManager.GetString("UiCoveragePartiallyVerified_Manual", resourceCulture);
            }
        }
        
        public static string UiCoverageVerificationFailed_Manual {
            get {
                return ResourceManager.GetString("UiCoverageVerificationFailed_Manual", resourceCulture);
            }
        }
        
        public static string UiPlannedTests_Manual {
            get {
                return ResourceManager.GetString("UiPlannedTests_Manual", resourceCulture);
            }
        }
        
        public static string UiDefects_Manual {
            get {
                return ResourceManager.GetString("UiDefects_Manual", resourceCulture);
            }
        }
        
        public static string UiPlanningExecution_Manual {
            get {
                return ResourceManager.GetString("UiPlanningExecution_Manual", resourceCulture);
            }
        }
        
        public static string UiWorkbook_Manual {
            get {
                return ResourceManager.GetString("UiWorkbook_Manual", resourceCulture);
            }
        }
        
        public static string UiWebClientExperienceProfile_Manual {
            get {
                return ResourceManager.GetString("UiWebClientExperienceProfile_Manual", resourceCulture);
            }
        }
        
        public static string UiWebClientExperienceProfileDescription_Manual {
            get {
                return ResourceManager.GetString("UiWebClientExperienceProfileDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiWebClientExperienceFull_Manual {
            get {
                return ResourceManager.GetString("UiWebClientExperienceFull_Manual", resourceCulture);
            }
        }
        
        public static string UiWebClientExperienceFullDescription_Manual {
            get {
                return ResourceManager.GetString("UiWebClientExperienceFullDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiWebClientExperienceTestExecutionFocused_Manual {
            get {
                return ResourceManager.GetString("UiWebClientExperienceTestExecutionFocused_Manual", resourceCulture);
            }
        }
        
        public static string UiWebClientExperienceTestExecutionFocusedDescription_Manual {
            get {
                return ResourceManager.GetString("UiWebClientExperienceTestExecutionFocusedDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiTheWebClientExperienceProfileIsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiTheWebClientExperienceProfileIsInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiBackToProjectSettings_Manual {
            get {
                return ResourceManager.GetString("UiBackToProjectSettings_Manual", resourceCulture);
            }
        }
        
        public static string UiEditReleaseContext_Manual {
            get {
                return ResourceManager.GetString("UiEditReleaseContext_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextAdd_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextAdd_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextConflict_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextConflict_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextDataQualityEmpty_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextDataQualityEmpty_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextDataQualityExplicit_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextDataQualityExplicit_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextDeleteConfirmText_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextDeleteConfirmText_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextDeleteConfirmTitle_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextDeleteConfirmTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextDeleted_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextDeleted_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextEditorDescription_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextEditorDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextEditorEyebrow_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextEditorEyebrow_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextEmptyDescription_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextEmptyDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextEmptyTitle_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextEmptyTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextEndDate_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextEndDate_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextExplicitOnlyDescription_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextExplicitOnlyDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextExplicitOnlyTitle_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextExplicitOnlyTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextExternalReference_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextExternalReference_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextExternalReferenceHint_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextExternalReferenceHint_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextGuideDescription_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextGuideDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextGuideTitle_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextGuideTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextKindBuild_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextKindBuild_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextKindMilestone_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextKindMilestone_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextKindRelease_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextKindRelease_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextKindSprint_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextKindSprint_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextKindVersion_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextKindVersion_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextKnowledgeEmpty_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextKnowledgeEmpty_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextKnowledgeInvalid_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextKnowledgeInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextNewTitle_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextNewTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextNotFound_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextNotFound_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextNoVisibleOptions_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextNoVisibleOptions_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextOverview_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextOverview_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextReadOnly_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextReadOnly_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextRequestInvalid_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextRequestInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextRequirements_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextRequirements_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextRequirementsShort_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextRequirementsShort_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextSaved_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextSaved_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextsDescription_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextsEyebrow_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextsEyebrow_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextsSettingsDescription_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextsSettingsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextStartDate_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextStartDate_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextStatusActive_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextStatusActive_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextStatusArchived_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextStatusArchived_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextStatusCompleted_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextStatusCompleted_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextStatusFrozen_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextStatusFrozen_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextStatusPlanned_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextStatusPlanned_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextsTitle_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextsTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextStoredDataInvalid_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextStoredDataInvalid_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextStoredDataInvalidTitle_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextStoredDataInvalidTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextTestPlans_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextTestPlans_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextTestPlansShort_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextTestPlansShort_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextTestRuns_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextTestRuns_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextTestRunsShort_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextTestRunsShort_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextTitleLabel_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextTitleLabel_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextUnavailableLinks_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextUnavailableLinks_Manual", resourceCulture);
            }
        }
        
        public static string UiReleaseContextVisibleAssignmentsHint_Manual {
            get {
                return ResourceManager.GetString("UiReleaseContextVisibleAssignmentsHint_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningAssumptions_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningAssumptions_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningConflict_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningConflict_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningDataGaps_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningDataGaps_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningDelete_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningDelete_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningDeleted_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningDeleted_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningDeleteText_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningDeleteText_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningDeleteTitle_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningDeleteTitle_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningDescription_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningEditableText_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningEditableText_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningEntryCriteria_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningEntryCriteria_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningEnvironments_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningEnvironments_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningEvidenceNote_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningEvidenceNote_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningExitCriteria_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningExitCriteria_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningExport_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningExport_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningExportGenerated_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningExportGenerated_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningEyebrow_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningEyebrow_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningGapChanges_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningGapChanges_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningGapDates_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningGapDates_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningGapReference_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningGapReference_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningGapRequirements_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningGapRequirements_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningGapRisks_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningGapRisks_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningGapTestPlans_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningGapTestPlans_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningGapTestRuns_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningGapTestRuns_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningGapUnavailable_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningGapUnavailable_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningGoals_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningGoals_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningInitialGoals_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningInitialGoals_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningInitialTestTypes_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningInitialTestTypes_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningInScope_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningInScope_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningMissing_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningMissing_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningNew_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningNew_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningNoPlans_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningNoPlans_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningNotFound_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningNotFound_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningOpenSelection_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningOpenSelection_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningOutOfScope_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningOutOfScope_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningPackages_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningPackages_Manual", resourceCulture);
            }
        }
        
        public static string UiAiTestPlanningPlanTitle_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningPlanTitle_Manual", resourceCulture);
            }
        }
    }
}
