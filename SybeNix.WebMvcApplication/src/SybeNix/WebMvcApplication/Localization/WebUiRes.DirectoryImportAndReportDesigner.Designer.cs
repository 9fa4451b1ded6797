namespace SybeNix.WebMvcApplication.Localization {
    public partial class WebUiRes {

        public static string UiActiveDirectoryImportCompleted_Manual {
            get {
                return ResourceManager.GetString("UiActiveDirectoryImportCompleted_Manual", resourceCulture);
            }
        }

        public static string UiCopyActiveDirectoryImportConfigurationQuestion_Manual {
            get {
                return ResourceManager.GetString("UiCopyActiveDirectoryImportConfigurationQuestion_Manual", resourceCulture);
            }
        }

        public static string UiDeleteThisActiveDirectoryImportConfiguration_Manual {
            get {
                return ResourceManager.GetString("UiDeleteThisActiveDirectoryImportConfiguration_Manual", resourceCulture);
            }
        }

        public static string UiActiveDirectoryImportConfigurationCopied_Manual {
            get {
                return ResourceManager.GetString("UiActiveDirectoryImportConfigurationCopied_Manual", resourceCulture);
            }
        }

        public static string UiActiveDirectoryImportConfigurationDeleted_Manual {
            get {
                return ResourceManager.GetString("UiActiveDirectoryImportConfigurationDeleted_Manual", resourceCulture);
            }
        }

        public static string UiNoActiveDirectoryImportConfigurations_Manual {
            get {
                return ResourceManager.GetString("UiNoActiveDirectoryImportConfigurations_Manual", resourceCulture);
            }
        }

        public static string UiNewActiveDirectoryImportConfiguration_Manual {
            get {
                return ResourceManager.GetString("UiNewActiveDirectoryImportConfiguration_Manual", resourceCulture);
            }
        }

        public static string UiEditActiveDirectoryImportConfiguration_Manual {
            get {
                return ResourceManager.GetString("UiEditActiveDirectoryImportConfiguration_Manual", resourceCulture);
            }
        }

        public static string UiActiveDirectoryImportConfigurationSaved_Manual {
            get {
                return ResourceManager.GetString("UiActiveDirectoryImportConfigurationSaved_Manual", resourceCulture);
            }
        }

        public static string UiFillAllRequiredActiveDirectoryImportFields_Manual {
            get {
                return ResourceManager.GetString("UiFillAllRequiredActiveDirectoryImportFields_Manual", resourceCulture);
            }
        }

        public static string UiSelectADirectoryTypeForTheActiveDirectoryImport_Manual {
            get {
                return ResourceManager.GetString("UiSelectADirectoryTypeForTheActiveDirectoryImport_Manual", resourceCulture);
            }
        }

        public static string UiTheActiveDirectoryImpersonationDomainIsRequired_Manual {
            get {
                return ResourceManager.GetString("UiTheActiveDirectoryImpersonationDomainIsRequired_Manual", resourceCulture);
            }
        }

        public static string UiLdapImportConfigurationNotFound_Manual {
            get {
                return ResourceManager.GetString("UiLdapImportConfigurationNotFound_Manual", resourceCulture);
            }
        }

        public static string UiDirectoryType_Manual {
            get {
                return ResourceManager.GetString("UiDirectoryType_Manual", resourceCulture);
            }
        }

        public static string UiAuthenticationType_Manual {
            get {
                return ResourceManager.GetString("UiAuthenticationType_Manual", resourceCulture);
            }
        }

        public static string UiConnection_Manual {
            get {
                return ResourceManager.GetString("UiConnection_Manual", resourceCulture);
            }
        }

        public static string UiLdapServer_Manual {
            get {
                return ResourceManager.GetString("UiLdapServer_Manual", resourceCulture);
            }
        }

        public static string UiLdapPort_Manual {
            get {
                return ResourceManager.GetString("UiLdapPort_Manual", resourceCulture);
            }
        }

        public static string UiBaseDn_Manual {
            get {
                return ResourceManager.GetString("UiBaseDn_Manual", resourceCulture);
            }
        }

        public static string UiAdditionalGroupDn_Manual {
            get {
                return ResourceManager.GetString("UiAdditionalGroupDn_Manual", resourceCulture);
            }
        }

        public static string UiAdditionalUserDn_Manual {
            get {
                return ResourceManager.GetString("UiAdditionalUserDn_Manual", resourceCulture);
            }
        }

        public static string UiLdapUserName_Manual {
            get {
                return ResourceManager.GetString("UiLdapUserName_Manual", resourceCulture);
            }
        }

        public static string UiLdapPassword_Manual {
            get {
                return ResourceManager.GetString("UiLdapPassword_Manual", resourceCulture);
            }
        }

        public static string UiUsePagedResults_Manual {
            get {
                return ResourceManager.GetString("UiUsePagedResults_Manual", resourceCulture);
            }
        }

        public static string UiPagedResultsSize_Manual {
            get {
                return ResourceManager.GetString("UiPagedResultsSize_Manual", resourceCulture);
            }
        }

        public static string UiUseActiveDirectoryImpersonation_Manual {
            get {
                return ResourceManager.GetString("UiUseActiveDirectoryImpersonation_Manual", resourceCulture);
            }
        }

        public static string UiActiveDirectoryImpersonationDomain_Manual {
            get {
                return ResourceManager.GetString("UiActiveDirectoryImpersonationDomain_Manual", resourceCulture);
            }
        }

        public static string UiAllowUnknownActiveDirectoryUsersToLogin_Manual {
            get {
                return ResourceManager.GetString("UiAllowUnknownActiveDirectoryUsersToLogin_Manual", resourceCulture);
            }
        }

        public static string UiDefaultForNewUserIsActive_Manual {
            get {
                return ResourceManager.GetString("UiDefaultForNewUserIsActive_Manual", resourceCulture);
            }
        }

        public static string UiDefaultForNewUserAllowImplicitWindowsLogin_Manual {
            get {
                return ResourceManager.GetString("UiDefaultForNewUserAllowImplicitWindowsLogin_Manual", resourceCulture);
            }
        }

        public static string UiDeactivateNotFoundUsers_Manual {
            get {
                return ResourceManager.GetString("UiDeactivateNotFoundUsers_Manual", resourceCulture);
            }
        }

        public static string UiDisconnectUsersFromNonMemberGroups_Manual {
            get {
                return ResourceManager.GetString("UiDisconnectUsersFromNonMemberGroups_Manual", resourceCulture);
            }
        }

        public static string UiConnectUsersWithGroups_Manual {
            get {
                return ResourceManager.GetString("UiConnectUsersWithGroups_Manual", resourceCulture);
            }
        }

        public static string UiConnectAndDisconnectOnlyNewlyImportedUsers_Manual {
            get {
                return ResourceManager.GetString("UiConnectAndDisconnectOnlyNewlyImportedUsers_Manual", resourceCulture);
            }
        }

        public static string UiGroupImportMode_Manual {
            get {
                return ResourceManager.GetString("UiGroupImportMode_Manual", resourceCulture);
            }
        }

        public static string UiUserImportMode_Manual {
            get {
                return ResourceManager.GetString("UiUserImportMode_Manual", resourceCulture);
            }
        }

        public static string UiImportBehavior_Manual {
            get {
                return ResourceManager.GetString("UiImportBehavior_Manual", resourceCulture);
            }
        }

        public static string UiImportToUserCategory_Manual {
            get {
                return ResourceManager.GetString("UiImportToUserCategory_Manual", resourceCulture);
            }
        }

        public static string UiImportToGroupCategory_Manual {
            get {
                return ResourceManager.GetString("UiImportToGroupCategory_Manual", resourceCulture);
            }
        }

        public static string UiUserMembershipLookup_Manual {
            get {
                return ResourceManager.GetString("UiUserMembershipLookup_Manual", resourceCulture);
            }
        }

        public static string UiSelectedGroupIdentifiers_Manual {
            get {
                return ResourceManager.GetString("UiSelectedGroupIdentifiers_Manual", resourceCulture);
            }
        }

        public static string UiSelectedUserIdentifiers_Manual {
            get {
                return ResourceManager.GetString("UiSelectedUserIdentifiers_Manual", resourceCulture);
            }
        }

        public static string UiObjectMapping_Manual {
            get {
                return ResourceManager.GetString("UiObjectMapping_Manual", resourceCulture);
            }
        }

        public static string UiUserObjectClass_Manual {
            get {
                return ResourceManager.GetString("UiUserObjectClass_Manual", resourceCulture);
            }
        }

        public static string UiUserObjectFilter_Manual {
            get {
                return ResourceManager.GetString("UiUserObjectFilter_Manual", resourceCulture);
            }
        }

        public static string UiUserNameAttribute_Manual {
            get {
                return ResourceManager.GetString("UiUserNameAttribute_Manual", resourceCulture);
            }
        }

        public static string UiUserNameRdnAttribute_Manual {
            get {
                return ResourceManager.GetString("UiUserNameRdnAttribute_Manual", resourceCulture);
            }
        }

        public static string UiUserFirstNameAttribute_Manual {
            get {
                return ResourceManager.GetString("UiUserFirstNameAttribute_Manual", resourceCulture);
            }
        }

        public static string UiUserLastNameAttribute_Manual {
            get {
                return ResourceManager.GetString("UiUserLastNameAttribute_Manual", resourceCulture);
            }
        }

        public static string UiUserDisplayNameAttribute_Manual {
            get {
                return ResourceManager.GetString("UiUserDisplayNameAttribute_Manual", resourceCulture);
            }
        }

        public static string UiUserEmailAttribute_Manual {
            get {
                return ResourceManager.GetString("UiUserEmailAttribute_Manual", resourceCulture);
            }
        }

        public static string UiUserPasswordAttribute_Manual {
            get {
                return ResourceManager.GetString("UiUserPasswordAttribute_Manual", resourceCulture);
            }
        }

        public static string UiGroupObjectClass_Manual {
            get {
                return ResourceManager.GetString("UiGroupObjectClass_Manual", resourceCulture);
            }
        }

        public static string UiGroupObjectFilter_Manual {
            get {
                return ResourceManager.GetString("UiGroupObjectFilter_Manual", resourceCulture);
            }
        }

        public static string UiGroupNameAttribute_Manual {
            get {
                return ResourceManager.GetString("UiGroupNameAttribute_Manual", resourceCulture);
            }
        }

        public static string UiGroupDescriptionAttribute_Manual {
            get {
                return ResourceManager.GetString("UiGroupDescriptionAttribute_Manual", resourceCulture);
            }
        }

        public static string UiGroupMembersAttribute_Manual {
            get {
                return ResourceManager.GetString("UiGroupMembersAttribute_Manual", resourceCulture);
            }
        }

        public static string UiUserMembershipAttribute_Manual {
            get {
                return ResourceManager.GetString("UiUserMembershipAttribute_Manual", resourceCulture);
            }
        }

        public static string UiImportAll_Manual {
            get {
                return ResourceManager.GetString("UiImportAll_Manual", resourceCulture);
            }
        }

        public static string UiImportSelectedOnly_Manual {
            get {
                return ResourceManager.GetString("UiImportSelectedOnly_Manual", resourceCulture);
            }
        }

        public static string UiImportExceptSelected_Manual {
            get {
                return ResourceManager.GetString("UiImportExceptSelected_Manual", resourceCulture);
            }
        }

        public static string UiImportNone_Manual {
            get {
                return ResourceManager.GetString("UiImportNone_Manual", resourceCulture);
            }
        }

        public static string UiLoadLdapDirectory_Manual {
            get {
                return ResourceManager.GetString("UiLoadLdapDirectory_Manual", resourceCulture);
            }
        }

        public static string UiLoadingLdapDirectory_Manual {
            get {
                return ResourceManager.GetString("UiLoadingLdapDirectory_Manual", resourceCulture);
            }
        }

        public static string UiLoaded0GroupsAnd1Users_Manual {
            get {
                return ResourceManager.GetString("UiLoaded0GroupsAnd1Users_Manual", resourceCulture);
            }
        }

        public static string UiLdapDirectoryCouldNotBeLoaded0_Manual {
            get {
                return ResourceManager.GetString("UiLdapDirectoryCouldNotBeLoaded0_Manual", resourceCulture);
            }
        }

        public static string UiDirectoryGroups_Manual {
            get {
                return ResourceManager.GetString("UiDirectoryGroups_Manual", resourceCulture);
            }
        }

        public static string UiDirectoryUsers_Manual {
            get {
                return ResourceManager.GetString("UiDirectoryUsers_Manual", resourceCulture);
            }
        }

        public static string UiSelectImported_Manual {
            get {
                return ResourceManager.GetString("UiSelectImported_Manual", resourceCulture);
            }
        }

        public static string UiImported_Manual {
            get {
                return ResourceManager.GetString("UiImported_Manual", resourceCulture);
            }
        }

        public static string UiDistinguishedName_Manual {
            get {
                return ResourceManager.GetString("UiDistinguishedName_Manual", resourceCulture);
            }
        }

        public static string UiNewGroups_Manual {
            get {
                return ResourceManager.GetString("UiNewGroups_Manual", resourceCulture);
            }
        }

        public static string UiUpdatedGroups_Manual {
            get {
                return ResourceManager.GetString("UiUpdatedGroups_Manual", resourceCulture);
            }
        }

        public static string UiNewUsers_Manual {
            get {
                return ResourceManager.GetString("UiNewUsers_Manual", resourceCulture);
            }
        }

        public static string UiUpdatedUsers_Manual {
            get {
                return ResourceManager.GetString("UiUpdatedUsers_Manual", resourceCulture);
            }
        }

        public static string UiDeactivatedUsers_Manual {
            get {
                return ResourceManager.GetString("UiDeactivatedUsers_Manual", resourceCulture);
            }
        }

        public static string UiDisconnectedMemberships_Manual {
            get {
                return ResourceManager.GetString("UiDisconnectedMemberships_Manual", resourceCulture);
            }
        }

        public static string UiConnectedMemberships_Manual {
            get {
                return ResourceManager.GetString("UiConnectedMemberships_Manual", resourceCulture);
            }
        }

        public static string UiImportBugTrackerIssuesAsTestCases_Manual {
            get {
                return ResourceManager.GetString("UiImportBugTrackerIssuesAsTestCases_Manual", resourceCulture);
            }
        }

        public static string UiProjectHtmlReports_Manual {
            get {
                return ResourceManager.GetString("UiProjectHtmlReports_Manual", resourceCulture);
            }
        }

        public static string UiProjectHtmlReportPreviewDescription_Manual {
            get {
                return ResourceManager.GetString("UiProjectHtmlReportPreviewDescription_Manual", resourceCulture);
            }
        }

        public static string UiPrint_Manual {
            get {
                return ResourceManager.GetString("UiPrint_Manual", resourceCulture);
            }
        }

        public static string UiTestLibraryHtmlReports_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryHtmlReports_Manual", resourceCulture);
            }
        }

        public static string UiTestLibraryHtmlReportPreviewDescription_Manual {
            get {
                return ResourceManager.GetString("UiTestLibraryHtmlReportPreviewDescription_Manual", resourceCulture);
            }
        }

        public static string UiPerformedTestsHtmlReports_Manual {
            get {
                return ResourceManager.GetString("UiPerformedTestsHtmlReports_Manual", resourceCulture);
            }
        }

        public static string UiPerformedTestsHtmlReportPreviewDescription_Manual {
            get {
                return ResourceManager.GetString("UiPerformedTestsHtmlReportPreviewDescription_Manual", resourceCulture);
            }
        }

        public static string UiRequirementsHtmlReports_Manual {
            get {
                return ResourceManager.GetString("UiRequirementsHtmlReports_Manual", resourceCulture);
            }
        }

        public static string UiRequirementsHtmlReportPreviewDescription_Manual {
            get {
                return ResourceManager.GetString("UiRequirementsHtmlReportPreviewDescription_Manual", resourceCulture);
            }
        }

        public static string UiReviewWorkbookHtmlReports_Manual {
            get {
                return ResourceManager.GetString("UiReviewWorkbookHtmlReports_Manual", resourceCulture);
            }
        }

        public static string UiReviewWorkbookHtmlReportPreviewDescription_Manual {
            get {
                return ResourceManager.GetString("UiReviewWorkbookHtmlReportPreviewDescription_Manual", resourceCulture);
            }
        }

        public static string UiStartCenter_Manual {
            get {
                return ResourceManager.GetString("UiStartCenter_Manual", resourceCulture);
            }
        }

        public static string UiOpenExistingProject_Manual {
            get {
                return ResourceManager.GetString("UiOpenExistingProject_Manual", resourceCulture);
            }
        }

        public static string UiNewProject_Manual {
            get {
                return ResourceManager.GetString("UiNewProject_Manual", resourceCulture);
            }
        }

        public static string UiTestCaseVariantHtmlReports_Manual {
            get {
                return ResourceManager.GetString("UiTestCaseVariantHtmlReports_Manual", resourceCulture);
            }
        }

        public static string UiWebReportDesigner_Manual {
            get {
                return ResourceManager.GetString("UiWebReportDesigner_Manual", resourceCulture);
            }
        }

        public static string UiProjectReports_Manual {
            get {
                return ResourceManager.GetString("UiProjectReports_Manual", resourceCulture);
            }
        }

        public static string UiStandardReports_Manual {
            get {
                return ResourceManager.GetString("UiStandardReports_Manual", resourceCulture);
            }
        }

        public static string UiInteractiveReports_Manual {
            get {
                return ResourceManager.GetString("UiInteractiveReports_Manual", resourceCulture);
            }
        }

        public static string UiNewReport_Manual {
            get {
                return ResourceManager.GetString("UiNewReport_Manual", resourceCulture);
            }
        }

        public static string UiReportName_Manual {
            get {
                return ResourceManager.GetString("UiReportName_Manual", resourceCulture);
            }
        }

        public static string UiReportArea_Manual {
            get {
                return ResourceManager.GetString("UiReportArea_Manual", resourceCulture);
            }
        }

        public static string UiCopyAsProjectReport_Manual {
            get {
                return ResourceManager.GetString("UiCopyAsProjectReport_Manual", resourceCulture);
            }
        }

        public static string UiNoReportsAvailable_Manual {
            get {
                return ResourceManager.GetString("UiNoReportsAvailable_Manual", resourceCulture);
            }
        }

        public static string UiBackToReports_Manual {
            get {
                return ResourceManager.GetString("UiBackToReports_Manual", resourceCulture);
            }
        }

        public static string UiEditReport_Manual {
            get {
                return ResourceManager.GetString("UiEditReport_Manual", resourceCulture);
            }
        }

        public static string UiReadOnlyStandardReport_Manual {
            get {
                return ResourceManager.GetString("UiReadOnlyStandardReport_Manual", resourceCulture);
            }
        }

        public static string UiReportLayout_Manual {
            get {
                return ResourceManager.GetString("UiReportLayout_Manual", resourceCulture);
            }
        }

        public static string UiReportDefinition_Manual {
            get {
                return ResourceManager.GetString("UiReportDefinition_Manual", resourceCulture);
            }
        }

        public static string UiDataSource_Manual {
            get {
                return ResourceManager.GetString("UiDataSource_Manual", resourceCulture);
            }
        }

        public static string UiCurrentProjectDatabase_Manual {
            get {
                return ResourceManager.GetString("UiCurrentProjectDatabase_Manual", resourceCulture);
            }
        }

        public static string UiShowReportParameters_Manual {
            get {
                return ResourceManager.GetString("UiShowReportParameters_Manual", resourceCulture);
            }
        }

        public static string UiPrecalculations_Manual {
            get {
                return ResourceManager.GetString("UiPrecalculations_Manual", resourceCulture);
            }
        }

        public static string UiQuantities_Manual {
            get {
                return ResourceManager.GetString("UiQuantities_Manual", resourceCulture);
            }
        }

        public static string UiHierarchyPath_Manual {
            get {
                return ResourceManager.GetString("UiHierarchyPath_Manual", resourceCulture);
            }
        }

        public static string UiItems_Manual {
            get {
                return ResourceManager.GetString("UiItems_Manual", resourceCulture);
            }
        }

        public static string UiQueries_Manual {
            get {
                return ResourceManager.GetString("UiQueries_Manual", resourceCulture);
            }
        }

        public static string UiAddQuery_Manual {
            get {
                return ResourceManager.GetString("UiAddQuery_Manual", resourceCulture);
            }
        }

        public static string UiQueryName_Manual {
            get {
                return ResourceManager.GetString("UiQueryName_Manual", resourceCulture);
            }
        }

        public static string UiRelations_Manual {
            get {
                return ResourceManager.GetString("UiRelations_Manual", resourceCulture);
            }
        }

        public static string UiAddRelation_Manual {
            get {
                return ResourceManager.GetString("UiAddRelation_Manual", resourceCulture);
            }
        }

        public static string UiRelationName_Manual {
            get {
                return ResourceManager.GetString("UiRelationName_Manual", resourceCulture);
            }
        }

        public static string UiParentQuery_Manual {
            get {
                return ResourceManager.GetString("UiParentQuery_Manual", resourceCulture);
            }
        }

        public static string UiChildQuery_Manual {
            get {
                return ResourceManager.GetString("UiChildQuery_Manual", resourceCulture);
            }
        }

        public static string UiParentColumns_Manual {
            get {
                return ResourceManager.GetString("UiParentColumns_Manual", resourceCulture);
            }
        }

        public static string UiChildColumns_Manual {
            get {
                return ResourceManager.GetString("UiChildColumns_Manual", resourceCulture);
            }
        }

        public static string UiPermissions_Manual {
            get {
                return ResourceManager.GetString("UiPermissions_Manual", resourceCulture);
            }
        }

        public static string UiEveryone_Manual {
            get {
                return ResourceManager.GetString("UiEveryone_Manual", resourceCulture);
            }
        }

        public static string UiSelectedRoles_Manual {
            get {
                return ResourceManager.GetString("UiSelectedRoles_Manual", resourceCulture);
            }
        }

        public static string UiAdministrator_Manual {
            get {
                return ResourceManager.GetString("UiAdministrator_Manual", resourceCulture);
            }
        }

        public static string UiProjectManager_Manual {
            get {
                return ResourceManager.GetString("UiProjectManager_Manual", resourceCulture);
            }
        }

        public static string UiRequirementsManager_Manual {
            get {
                return ResourceManager.GetString("UiRequirementsManager_Manual", resourceCulture);
            }
        }

        public static string UiTestManager_Manual {
            get {
                return ResourceManager.GetString("UiTestManager_Manual", resourceCulture);
            }
        }

        public static string UiTester_Manual {
            get {
                return ResourceManager.GetString("UiTester_Manual", resourceCulture);
            }
        }

        public static string UiDirectPermissions_Manual {
            get {
                return ResourceManager.GetString("UiDirectPermissions_Manual", resourceCulture);
            }
        }

        public static string UiSaveReportDefinition_Manual {
            get {
                return ResourceManager.GetString("UiSaveReportDefinition_Manual", resourceCulture);
            }
        }

        public static string UiQueryPreviewRows_Manual {
            get {
                return ResourceManager.GetString("UiQueryPreviewRows_Manual", resourceCulture);
            }
        }

        public static string UiSingleQuery_Manual {
            get {
                return ResourceManager.GetString("UiSingleQuery_Manual", resourceCulture);
            }
        }

        public static string UiWebReportStandard_Manual {
            get {
                return ResourceManager.GetString("UiWebReportStandard_Manual", resourceCulture);
            }
        }

        public static string UiWebReportCompareTestRuns_Manual {
            get {
                return ResourceManager.GetString("UiWebReportCompareTestRuns_Manual", resourceCulture);
            }
        }

        public static string UiWebReportCompareTestPlans_Manual {
            get {
                return ResourceManager.GetString("UiWebReportCompareTestPlans_Manual", resourceCulture);
            }
        }

        public static string UiWebReportSortBy_Manual {
            get {
                return ResourceManager.GetString("UiWebReportSortBy_Manual", resourceCulture);
            }
        }

        public static string UiWebReportDescending_Manual {
            get {
                return ResourceManager.GetString("UiWebReportDescending_Manual", resourceCulture);
            }
        }

        public static string UiWebReportHideRowsWithoutValues_Manual {
            get {
                return ResourceManager.GetString("UiWebReportHideRowsWithoutValues_Manual", resourceCulture);
            }
        }

        public static string UiWebReportTotal_Manual {
            get {
                return ResourceManager.GetString("UiWebReportTotal_Manual", resourceCulture);
            }
        }

        public static string UiWebReportGenerated_Manual {
            get {
                return ResourceManager.GetString("UiWebReportGenerated_Manual", resourceCulture);
            }
        }

        public static string UiWebReportNoResult_Manual {
            get {
                return ResourceManager.GetString("UiWebReportNoResult_Manual", resourceCulture);
            }
        }

        public static string UiWebReportSelectAtLeastTwo_Manual {
            get {
                return ResourceManager.GetString("UiWebReportSelectAtLeastTwo_Manual", resourceCulture);
            }
        }

        public static string UiWebReportGenerate_Manual {
            get {
                return ResourceManager.GetString("UiWebReportGenerate_Manual", resourceCulture);
            }
        }

        public static string UiLocalBridgeUserTools_Manual {
            get {
                return ResourceManager.GetString("UiLocalBridgeUserTools_Manual", resourceCulture);
            }
        }

        public static string UiLocalBridgeUserToolStarted_Manual {
            get {
                return ResourceManager.GetString("UiLocalBridgeUserToolStarted_Manual", resourceCulture);
            }
        }

        public static string UiLocalBridgeUserToolFailed_Manual {
            get {
                return ResourceManager.GetString("UiLocalBridgeUserToolFailed_Manual", resourceCulture);
            }
        }

        public static string UiSearchTestCases_Manual {
            get {
                return ResourceManager.GetString("UiSearchTestCases_Manual", resourceCulture);
            }
        }

        public static string UiEvaluationAndReports_Manual {
            get {
                return ResourceManager.GetString("UiEvaluationAndReports_Manual", resourceCulture);
            }
        }

        public static string UiProjectAndData_Manual {
            get {
                return ResourceManager.GetString("UiProjectAndData_Manual", resourceCulture);
            }
        }

        public static string UiHelpAndSession_Manual {
            get {
                return ResourceManager.GetString("UiHelpAndSession_Manual", resourceCulture);
            }
        }

        public static string UiUsersAndAccess_Manual {
            get {
                return ResourceManager.GetString("UiUsersAndAccess_Manual", resourceCulture);
            }
        }

        public static string UiProjectBasicsAndCommunication_Manual {
            get {
                return ResourceManager.GetString("UiProjectBasicsAndCommunication_Manual", resourceCulture);
            }
        }

        public static string UiDataAndExecution_Manual {
            get {
                return ResourceManager.GetString("UiDataAndExecution_Manual", resourceCulture);
            }
        }

        public static string UiTestDesignAndFields_Manual {
            get {
                return ResourceManager.GetString("UiTestDesignAndFields_Manual", resourceCulture);
            }
        }

        public static string UiInterfaceAndContent_Manual {
            get {
                return ResourceManager.GetString("UiInterfaceAndContent_Manual", resourceCulture);
            }
        }

        public static string UiServerSecurityAndAutomation_Manual {
            get {
                return ResourceManager.GetString("UiServerSecurityAndAutomation_Manual", resourceCulture);
            }
        }

        public static string UiToolsAndIntegrations_Manual {
            get {
                return ResourceManager.GetString("UiToolsAndIntegrations_Manual", resourceCulture);
            }
        }

        public static string UiProjectSettingsSections_Manual {
            get {
                return ResourceManager.GetString("UiProjectSettingsSections_Manual", resourceCulture);
            }
        }

        public static string UiBuildDate_Manual {
            get {
                return ResourceManager.GetString("UiBuildDate_Manual", resourceCulture);
            }
        }

        public static string UiFileVersion_Manual {
            get {
                return ResourceManager.GetString("UiFileVersion_Manual", resourceCulture);
            }
        }

        public static string UiProductWebsite_Manual {
            get {
                return ResourceManager.GetString("UiProductWebsite_Manual", resourceCulture);
            }
        }

        public static string UiSupport_Manual {
            get {
                return ResourceManager.GetString("UiSupport_Manual", resourceCulture);
            }
        }

        public static string UiReportDesignerHelp_Manual {
            get {
                return ResourceManager.GetString("UiReportDesignerHelp_Manual", resourceCulture);
            }
        }

        public static string UiReportDesignerIntroductionTitle_Manual {
            get {
                return ResourceManager.GetString("UiReportDesignerIntroductionTitle_Manual", resourceCulture);
            }
        }

        public static string UiReportDesignerIntroductionLead_Manual {
            get {
                return ResourceManager.GetString("UiReportDesignerIntroductionLead_Manual", resourceCulture);
            }
        }

        public static string UiReportDesignerIntroductionData_Manual {
            get {
                return ResourceManager.GetString("UiReportDesignerIntroductionData_Manual", resourceCulture);
            }
        }

        public static string UiReportDesignerIntroductionLayout_Manual {
            get {
                return ResourceManager.GetString("UiReportDesignerIntroductionLayout_Manual", resourceCulture);
            }
        }

        public static string UiReportDesignerIntroductionPreview_Manual {
            get {
                return ResourceManager.GetString("UiReportDesignerIntroductionPreview_Manual", resourceCulture);
            }
        }

        public static string UiReportDesignerOpenGuide_Manual {
            get {
                return ResourceManager.GetString("UiReportDesignerOpenGuide_Manual", resourceCulture);
            }
        }

        public static string UiReportDesignerIntroductionDone_Manual {
            get {
                return ResourceManager.GetString("UiReportDesignerIntroductionDone_Manual", resourceCulture);
            }
        }

        public static string UiImportReportDefinition_Manual {
            get {
                return ResourceManager.GetString("UiImportReportDefinition_Manual", resourceCulture);
            }
        }

        public static string UiImportReportDefinitionHint_Manual {
            get {
                return ResourceManager.GetString("UiImportReportDefinitionHint_Manual", resourceCulture);
            }
        }

        public static string UiReportDefinitionFile_Manual {
            get {
                return ResourceManager.GetString("UiReportDefinitionFile_Manual", resourceCulture);
            }
        }

        public static string UiExportReportDefinition_Manual {
            get {
                return ResourceManager.GetString("UiExportReportDefinition_Manual", resourceCulture);
            }
        }

        public static string UiReportVersions_Manual {
            get {
                return ResourceManager.GetString("UiReportVersions_Manual", resourceCulture);
            }
        }

        public static string UiNoReportVersions_Manual {
            get {
                return ResourceManager.GetString("UiNoReportVersions_Manual", resourceCulture);
            }
        }

        public static string UiReportVersionReasonLayout_Manual {
            get {
                return ResourceManager.GetString("UiReportVersionReasonLayout_Manual", resourceCulture);
            }
        }

        public static string UiReportVersionReasonDefinition_Manual {
            get {
                return ResourceManager.GetString("UiReportVersionReasonDefinition_Manual", resourceCulture);
            }
        }

        public static string UiReportVersionReasonRestore_Manual {
            get {
                return ResourceManager.GetString("UiReportVersionReasonRestore_Manual", resourceCulture);
            }
        }

        public static string UiReportVersionCreatedAt_Manual {
            get {
                return ResourceManager.GetString("UiReportVersionCreatedAt_Manual", resourceCulture);
            }
        }

        public static string UiReportVersionReason_Manual {
            get {
                return ResourceManager.GetString("UiReportVersionReason_Manual", resourceCulture);
            }
        }

        public static string UiRestoreReportVersion_Manual {
            get {
                return ResourceManager.GetString("UiRestoreReportVersion_Manual", resourceCulture);
            }
        }

        public static string UiRestoreReportVersionConfirm_Manual {
            get {
                return ResourceManager.GetString("UiRestoreReportVersionConfirm_Manual", resourceCulture);
            }
        }

        public static string UiBackToReportLayout_Manual {
            get {
                return ResourceManager.GetString("UiBackToReportLayout_Manual", resourceCulture);
            }
        }

        public static string UiReportDataSource_Manual {
            get {
                return ResourceManager.GetString("UiReportDataSource_Manual", resourceCulture);
            }
        }
    }
}
