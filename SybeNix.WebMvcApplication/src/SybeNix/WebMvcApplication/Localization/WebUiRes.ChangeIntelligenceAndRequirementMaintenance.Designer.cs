namespace SybeNix.WebMvcApplication.Localization {
    public partial class WebUiRes {
        
        /// <summary>
        ///   Looks up a localized string similar to AI Context: {0}.
        /// </summary>
        public static string UiAiTestPlanningReleaseContext_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningReleaseContext_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please check the highlighted required fields.
        /// </summary>
        public static string UiAiTestPlanningRequestInvalid_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningRequestInvalid_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Risks.
        /// </summary>
        public static string UiAiTestPlanningRisks_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningRisks_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save as draft.
        /// </summary>
        public static string UiAiTestPlanningSave_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSave_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Draft version {0} of {1} was saved.
        /// </summary>
        public static string UiAiTestPlanningSaved_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSaved_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose exactly one release context to generate a planning draft.
        /// </summary>
        public static string UiAiTestPlanningSelectContext_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSelectContext_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Analysis: {0}.
        /// </summary>
        public static string UiAiTestPlanningSourceChange_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSourceChange_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Guideline: {0}.
        /// </summary>
        public static string UiAiTestPlanningSourceGuideline_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSourceGuideline_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Release Context: {0}.
        /// </summary>
        public static string UiAiTestPlanningSourceReleaseContext_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSourceReleaseContext_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requirement: {0} {1}.
        /// </summary>
        public static string UiAiTestPlanningSourceRequirement_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSourceRequirement_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Known Risk: {0}.
        /// </summary>
        public static string UiAiTestPlanningSourceRisk_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSourceRisk_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Curated Sources.
        /// </summary>
        public static string UiAiTestPlanningSources_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSources_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Existing Plan: {0}.
        /// </summary>
        public static string UiAiTestPlanningSourceTestPlan_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSourceTestPlan_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run Reference: {0}.
        /// </summary>
        public static string UiAiTestPlanningSourceTestRun_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSourceTestRun_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Approved.
        /// </summary>
        public static string UiAiTestPlanningStatusApproved_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningStatusApproved_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Archived.
        /// </summary>
        public static string UiAiTestPlanningStatusArchived_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningStatusArchived_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Draft.
        /// </summary>
        public static string UiAiTestPlanningStatusDraft_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningStatusDraft_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In Review.
        /// </summary>
        public static string UiAiTestPlanningStatusReview_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningStatusReview_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stored proposal could not be read. View the saved planning draft instead.
        /// </summary>
        public static string UiAiTestPlanningStoredInvalid_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningStoredInvalid_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Suggestion.
        /// </summary>
        public static string UiAiTestPlanningSuggestion_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningSuggestion_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recommended Test Types.
        /// </summary>
        public static string UiAiTestPlanningTestTypes_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningTestTypes_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to AI Test Planning.
        /// </summary>
        public static string UiAiTestPlanningTitle_Manual {
            get {
                return ResourceManager.GetString("UiAiTestPlanningTitle_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add impact rule.
        /// </summary>
        public static string UiChangeIntelligenceAddManifest_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceAddManifest_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add mapping.
        /// </summary>
        public static string UiChangeIntelligenceAddMapping_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceAddMapping_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Branch.
        /// </summary>
        public static string UiChangeIntelligenceBranch_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceBranch_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Build.
        /// </summary>
        public static string UiChangeIntelligenceBuild_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceBuild_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changed Paths.
        /// </summary>
        public static string UiChangeIntelligenceChangedPaths_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceChangedPaths_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One changed path per line. Backslashes are accepted and stored as forward slashes..
        /// </summary>
        public static string UiChangeIntelligenceChangedPathsHint_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceChangedPathsHint_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changed.
        /// </summary>
        public static string UiChangeIntelligenceChangedUtc_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceChangedUtc_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Commit.
        /// </summary>
        public static string UiChangeIntelligenceCommit_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceCommit_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Component.
        /// </summary>
        public static string UiChangeIntelligenceComponent_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceComponent_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} was changed by another administrator. Reload the page and check the current settings.
        /// </summary>
        public static string UiChangeIntelligenceConflict_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceConflict_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Created.
        /// </summary>
        public static string UiChangeIntelligenceCreated_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceCreated_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The selected impact rule was deleted.
        /// </summary>
        public static string UiChangeIntelligenceDeleted_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceDeleted_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This removes the impact rule, its discarded review decisions, and its review task. Knowledge links and their materialized mapping baselines will be rebuilt. Continue?.
        /// </summary>
        public static string UiChangeIntelligenceDeleteManifestText_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceDeleteManifestText_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete the selected impact rule?.
        /// </summary>
        public static string UiChangeIntelligenceDeleteManifestTitle_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceDeleteManifestTitle_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This removes the mapping and its discarded review decisions. Continue?.
        /// </summary>
        public static string UiChangeIntelligenceDeleteMappingText_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceDeleteMappingText_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete the selected path mapping?.
        /// </summary>
        public static string UiChangeIntelligenceDeleteMappingTitle_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceDeleteMappingTitle_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string UiChangeIntelligenceDescription_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceDescription_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit impact rule.
        /// </summary>
        public static string UiChangeIntelligenceEditManifest_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceEditManifest_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit mapping.
        /// </summary>
        public static string UiChangeIntelligenceEditMapping_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceEditMapping_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to External Source ID.
        /// </summary>
        public static string UiChangeIntelligenceExternalId_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceExternalId_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Administration.
        /// </summary>
        public static string UiChangeIntelligenceEyebrow_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceEyebrow_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rules map changed implementation areas to subordinate requirements and current active test cases in the same project. Path matching is evaluated from the immutable snapshot submitted for each Change Analysis run, so analyses remain reproducible after later rule edits..
        /// </summary>
        public static string UiChangeIntelligenceGuideDescription_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceGuideDescription_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to How impact rules work.
        /// </summary>
        public static string UiChangeIntelligenceGuideTitle_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceGuideTitle_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No mapped requirements or active test cases.
        /// </summary>
        public static string UiChangeIntelligenceKnowledgeEmpty_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceKnowledgeEmpty_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to More items are hidden. Refine project permissions or knowledge links to narrow the list..
        /// </summary>
        public static string UiChangeIntelligenceKnowledgeTruncated_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceKnowledgeTruncated_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A linked item is no longer visible to your account.
        /// </summary>
        public static string UiChangeIntelligenceKnowledgeUnauthorized_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceKnowledgeUnauthorized_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit the selected impact rule.
        /// </summary>
        public static string UiChangeIntelligenceManifestEditorHint_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceManifestEditorHint_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create a rule for each application, package, or project whose changes should produce analysis tasks..
        /// </summary>
        public static string UiChangeIntelligenceManifestEmptyDescription_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceManifestEmptyDescription_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No impact rules yet.
        /// </summary>
        public static string UiChangeIntelligenceManifestEmptyTitle_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceManifestEmptyTitle_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Impact rules.
        /// </summary>
        public static string UiChangeIntelligenceManifests_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceManifests_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit a path pattern and its target paths.
        /// </summary>
        public static string UiChangeIntelligenceMappingEditorHint_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceMappingEditorHint_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create a mapping when a changed path should advise review of a requirement or active test case..
        /// </summary>
        public static string UiChangeIntelligenceMappingEmptyDescription_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceMappingEmptyDescription_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No path mappings yet.
        /// </summary>
        public static string UiChangeIntelligenceMappingEmptyTitle_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceMappingEmptyTitle_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Path mappings.
        /// </summary>
        public static string UiChangeIntelligenceMappings_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceMappings_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string UiChangeIntelligenceName_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceName_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The selected impact rule or mapping could not be found in this project.
        /// </summary>
        public static string UiChangeIntelligenceNotFound_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceNotFound_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Path pattern.
        /// </summary>
        public static string UiChangeIntelligencePathPattern_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligencePathPattern_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A concrete changed path or a directory-like pattern ending with /**. Backslashes are accepted and stored as forward slashes..
        /// </summary>
        public static string UiChangeIntelligencePathPatternHint_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligencePathPatternHint_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paths.
        /// </summary>
        public static string UiChangeIntelligencePaths_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligencePaths_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mapped paths.
        /// </summary>
        public static string UiChangeIntelligencePathsMapped_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligencePathsMapped_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Your current project role can inspect existing rules, but only project administrators can change them..
        /// </summary>
        public static string UiChangeIntelligenceReadOnlyDescription_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceReadOnlyDescription_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Read-only access.
        /// </summary>
        public static string UiChangeIntelligenceReadOnlyTitle_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceReadOnlyTitle_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check the highlighted required fields and try again.
        /// </summary>
        public static string UiChangeIntelligenceRequestInvalid_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceRequestInvalid_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Requirements.
        /// </summary>
        public static string UiChangeIntelligenceRequirements_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceRequirements_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Req.
        /// </summary>
        public static string UiChangeIntelligenceRequirementsShort_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceRequirementsShort_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The impact rule was saved.
        /// </summary>
        public static string UiChangeIntelligenceSaved_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceSaved_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Map changed implementation paths to subordinate requirements and active test cases for Change Analysis. Analyses capture the mapping version used by each run..
        /// </summary>
        public static string UiChangeIntelligenceSettingsDescription_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceSettingsDescription_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Source system.
        /// </summary>
        public static string UiChangeIntelligenceSourceSystem_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceSourceSystem_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string UiChangeIntelligenceStatus_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceStatus_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Active.
        /// </summary>
        public static string UiChangeIntelligenceStatusActive_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceStatusActive_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Archived.
        /// </summary>
        public static string UiChangeIntelligenceStatusArchived_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceStatusArchived_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Some impact-rule data could not be loaded. Try reloading; if this persists, an administrator should review the stored records..
        /// </summary>
        public static string UiChangeIntelligenceStoredDataInvalid_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceStoredDataInvalid_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Some stored data needs attention.
        /// </summary>
        public static string UiChangeIntelligenceStoredDataInvalidTitle_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceStoredDataInvalidTitle_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Test Cases.
        /// </summary>
        public static string UiChangeIntelligenceTestCases_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceTestCases_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tests.
        /// </summary>
        public static string UiChangeIntelligenceTestCasesShort_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceTestCasesShort_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change Intelligence.
        /// </summary>
        public static string UiChangeIntelligenceTitle_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceTitle_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Related requirements and active test cases are currently unavailable..
        /// </summary>
        public static string UiChangeIntelligenceUnavailableLinks_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceUnavailableLinks_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unmapped paths.
        /// </summary>
        public static string UiChangeIntelligenceUnmapped_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceUnmapped_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only assignments you are authorized to view are shown. Archived or unauthorized linked items are hidden from this advisory surface..
        /// </summary>
        public static string UiChangeIntelligenceVisibleAssignmentsHint_Manual {
            get {
                return ResourceManager.GetString("UiChangeIntelligenceVisibleAssignmentsHint_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Added.
        /// </summary>
        public static string UiRequirementMaintenanceAdded_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceAdded_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to After.
        /// </summary>
        public static string UiRequirementMaintenanceAfter_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceAfter_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baseline.
        /// </summary>
        public static string UiRequirementMaintenanceBaseline_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceBaseline_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The selected maintenance baseline was removed.
        /// </summary>
        public static string UiRequirementMaintenanceBaselineDeleted_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceBaselineDeleted_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The current subordinate links were recorded as the baseline.
        /// </summary>
        public static string UiRequirementMaintenanceBaselineSaved_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceBaselineSaved_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Before.
        /// </summary>
        public static string UiRequirementMaintenanceBefore_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceBefore_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Candidates.
        /// </summary>
        public static string UiRequirementMaintenanceCandidates_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceCandidates_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changes reviewed.
        /// </summary>
        public static string UiRequirementMaintenanceChangesText_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceChangesText_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changes.
        /// </summary>
        public static string UiRequirementMaintenanceChangesTitle_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceChangesTitle_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to This item changed after the maintenance review page was loaded. Review the current changes and try again.
        /// </summary>
        public static string UiRequirementMaintenanceConflict_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceConflict_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create test case maintenance baseline.
        /// </summary>
        public static string UiRequirementMaintenanceCreateBaseline_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceCreateBaseline_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baseline decision.
        /// </summary>
        public static string UiRequirementMaintenanceDecision_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceDecision_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The maintenance baseline decision was recorded.
        /// </summary>
        public static string UiRequirementMaintenanceDecisionSaved_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceDecisionSaved_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete maintenance baseline.
        /// </summary>
        public static string UiRequirementMaintenanceDelete_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceDelete_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete the selected maintenance baseline? This action cannot be undone.
        /// </summary>
        public static string UiRequirementMaintenanceDeleteConfirmText_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceDeleteConfirmText_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete maintenance baseline?.
        /// </summary>
        public static string UiRequirementMaintenanceDeleteConfirmTitle_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceDeleteConfirmTitle_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Review changed fields and synchronized subordinate test cases after a requirement changes.
        /// </summary>
        public static string UiRequirementMaintenanceDescription_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceDescription_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to empty.
        /// </summary>
        public static string UiRequirementMaintenanceEmptyValue_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceEmptyValue_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up the localized product name shown above the requirement maintenance title.
        /// </summary>
        public static string UiRequirementMaintenanceEyebrow_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceEyebrow_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changed.
        /// </summary>
        public static string UiRequirementMaintenanceFieldChanges_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceFieldChanges_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check the highlighted fields and try again.
        /// </summary>
        public static string UiRequirementMaintenanceInvalid_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceInvalid_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Subordinate test cases.
        /// </summary>
        public static string UiRequirementMaintenanceLinkChanges_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceLinkChanges_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modified.
        /// </summary>
        public static string UiRequirementMaintenanceModified_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceModified_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create a baseline after reviewing the current subordinate test cases so future requirement changes can be compared.
        /// </summary>
        public static string UiRequirementMaintenanceNoBaselineText_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceNoBaselineText_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No maintenance baseline exists yet.
        /// </summary>
        public static string UiRequirementMaintenanceNoBaselineTitle_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceNoBaselineTitle_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No subordinate test-case candidates were found. Refresh this review only if the matching algorithm changes.
        /// </summary>
        public static string UiRequirementMaintenanceNoCandidates_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceNoCandidates_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create a baseline to review future requirement changes.
        /// </summary>
        public static string UiRequirementMaintenanceNoChangesText_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceNoChangesText_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No requirement changes recorded.
        /// </summary>
        public static string UiRequirementMaintenanceNoChangesTitle_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceNoChangesTitle_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Decision not required.
        /// </summary>
        public static string UiRequirementMaintenanceNotRequired_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceNotRequired_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open test case.
        /// </summary>
        public static string UiRequirementMaintenanceOpenTestCase_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceOpenTestCase_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Review outdated.
        /// </summary>
        public static string UiRequirementMaintenanceOutdated_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceOutdated_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Requirement field changed.
        /// </summary>
        public static string UiRequirementMaintenanceReasonFieldsChanged_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceReasonFieldsChanged_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to A new subordinate test case is linked to the requirement.
        /// </summary>
        public static string UiRequirementMaintenanceReasonLinkAdded_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceReasonLinkAdded_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to A subordinate test case link was removed.
        /// </summary>
        public static string UiRequirementMaintenanceReasonLinkRemoved_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceReasonLinkRemoved_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Refresh test case review.
        /// </summary>
        public static string UiRequirementMaintenanceRefresh_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceRefresh_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to This replaces the current best effort-ranked candidate list. Existing decisions are retained; continue?.
        /// </summary>
        public static string UiRequirementMaintenanceRefreshConfirmText_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceRefreshConfirmText_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Refresh review candidates?.
        /// </summary>
        public static string UiRequirementMaintenanceRefreshConfirmTitle_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceRefreshConfirmTitle_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Removed.
        /// </summary>
        public static string UiRequirementMaintenanceRemoved_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceRemoved_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Decision required.
        /// </summary>
        public static string UiRequirementMaintenanceRequired_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceRequired_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Review matched test cases with AI.
        /// </summary>
        public static string UiRequirementMaintenanceReviewWithAi_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceReviewWithAi_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Revision.
        /// </summary>
        public static string UiRequirementMaintenanceRevision_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceRevision_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Requirement Maintenance.
        /// </summary>
        public static string UiRequirementMaintenanceTitle_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceTitle_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The current candidate list is intentionally limited. Refine project permissions or refresh after narrowing the authorized candidate set..
        /// </summary>
        public static string UiRequirementMaintenanceTruncated_Manual {
            get { return ResourceManager.GetString("UiRequirementMaintenanceTruncated_Manual", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chat with AI.
        /// </summary>
        public static string UiProjectChatWithAi_Manual {
            get {
                return ResourceManager.GetString("UiProjectChatWithAi_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Formatting:.
        /// </summary>
        public static string UiMarkdownFormatting_Manual {
            get {
                return ResourceManager.GetString("UiMarkdownFormatting_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to **Bold**.
        /// </summary>
        public static string UiBold_Manual {
            get {
                return ResourceManager.GetString("UiBold_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to *Italic*.
        /// </summary>
        public static string UiItalic_Manual {
            get {
                return ResourceManager.GetString("UiItalic_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color.
        /// </summary>
        public static string UiColorTool_Manual {
            get {
                return ResourceManager.GetString("UiColorTool_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open the color tool.
        /// </summary>
        public static string UiOpenColorTool_Manual {
            get {
                return ResourceManager.GetString("UiOpenColorTool_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Transparent.
        /// </summary>
        public static string UiTransparent_Manual {
            get {
                return ResourceManager.GetString("UiTransparent_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Red.
        /// </summary>
        public static string UiRed_Manual {
            get {
                return ResourceManager.GetString("UiRed_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yellow.
        /// </summary>
        public static string UiYellow_Manual {
            get {
                return ResourceManager.GetString("UiYellow_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Green.
        /// </summary>
        public static string UiGreen_Manual {
            get {
                return ResourceManager.GetString("UiGreen_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Files:.
        /// </summary>
        public static string UiProjectAttachmentsCount_Manual {
            get {
                return ResourceManager.GetString("UiProjectAttachmentsCount_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Manage project-wide attachments.
        /// </summary>
        public static string UiManageProjectWideAttachments_Manual {
            get {
                return ResourceManager.GetString("UiManageProjectWideAttachments_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Users.
        /// </summary>
        public static string UiUsers_Manual {
            get {
                return ResourceManager.GetString("UiUsers_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personal AI access is controlled below for groups this user belongs to..
        /// </summary>
        public static string UiPersonalAiAccessRulesDescription_Manual {
            get {
                return ResourceManager.GetString("UiPersonalAiAccessRulesDescription_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inactive group rules are retained but excluded from user permission calculations..
        /// </summary>
        public static string UiInactiveGroupsIgnoredForAiAccess_Manual {
            get {
                return ResourceManager.GetString("UiInactiveGroupsIgnoredForAiAccess_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role rules apply through active group memberships..
        /// </summary>
        public static string UiRoleRulesApplyThroughActiveMemberships_Manual {
            get {
                return ResourceManager.GetString("UiRoleRulesApplyThroughActiveMemberships_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The rule applies to all active groups where this user has the selected role..
        /// </summary>
        public static string UiAiAccessRuleAppliesToAllActiveGroupsWithRole_Manual {
            get {
                return ResourceManager.GetString("UiAiAccessRuleAppliesToAllActiveGroupsWithRole_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected active group or role could not be found..
        /// </summary>
        public static string UiInvalidAiAccessRule_Manual {
            get {
                return ResourceManager.GetString("UiInvalidAiAccessRule_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project has no downloadable attachments..
        /// </summary>
        public static string UiProjectHasNoDownloadableAttachments_Manual {
            get {
                return ResourceManager.GetString("UiProjectHasNoDownloadableAttachments_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The selected project-wide attachments are no longer downloadable..
        /// </summary>
        public static string UiSelectedProjectAttachmentsNotDownloadable_Manual {
            get {
                return ResourceManager.GetString("UiSelectedProjectAttachmentsNotDownloadable_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} - {1}.
        /// </summary>
        public static string UiProjectExportSubjectFormat_Manual {
            get {
                return ResourceManager.GetString("UiProjectExportSubjectFormat_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        public static string UiProjectCopy_Manual {
            get {
                return ResourceManager.GetString("UiProjectCopy_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Theme.
        /// </summary>
        public static string UiTheme_Manual {
            get {
                return ResourceManager.GetString("UiTheme_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The scheduled backup is due. Create it now to keep the schedule on track..
        /// </summary>
        public static string UiBackupScheduledDue {
            get { return ResourceManager.GetString("UiBackupScheduledDue", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Automatic backups create a database snapshot and copy the configured backup files..
        /// </summary>
        public static string UiBackupScheduledExplanation {
            get { return ResourceManager.GetString("UiBackupScheduledExplanation", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Back up now.
        /// </summary>
        public static string UiBackupNow {
            get { return ResourceManager.GetString("UiBackupNow", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Translation coverage is incomplete. The application keeps English fallback text available..
        /// </summary>
        public static string UiPartialTranslation {
            get { return ResourceManager.GetString("UiPartialTranslation", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        public static string UiLanguagePreference {
            get {
                return ResourceManager.GetString("UiLanguagePreference", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto.
        /// </summary>
        public static string UiThemeAuto_Manual {
            get {
                return ResourceManager.GetString("UiThemeAuto_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Light.
        /// </summary>
        public static string UiThemeLight_Manual {
            get {
                return ResourceManager.GetString("UiThemeLight_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dark.
        /// </summary>
        public static string UiThemeDark_Manual {
            get {
                return ResourceManager.GetString("UiThemeDark_Manual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server administration.
        /// </summary>
        public static string UiServerAdministration_Manual {
            get { return ResourceManager.GetString("UiServerAdministration_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Setup required.
        /// </summary>
        public static string UiSetupRequired_Manual {
            get { return ResourceManager.GetString("UiSetupRequired_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure now.
        /// </summary>
        public static string UiConfigureNow_Manual {
            get { return ResourceManager.GetString("UiConfigureNow_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Later.
        /// </summary>
        public static string UiLater_Manual {
            get { return ResourceManager.GetString("UiLater_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Back to project.
        /// </summary>
        public static string UiBackToProject_Manual {
            get { return ResourceManager.GetString("UiBackToProject_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Initial administration is incomplete.
        /// </summary>
        public static string UiServerAdministrationSetupTitle_Manual {
            get { return ResourceManager.GetString("UiServerAdministrationSetupTitle_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure the SMTP service so the application can send notifications and credential setup links. The mail pickup directory remains available for development and diagnostics..
        /// </summary>
        public static string UiServerAdministrationSetupText_Manual {
            get { return ResourceManager.GetString("UiServerAdministrationSetupText_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Initial administration is incomplete.
        /// </summary>
        public static string UiServerAdministrationSetupRestrictedTitle_Manual {
            get { return ResourceManager.GetString("UiServerAdministrationSetupRestrictedTitle_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to SMTP delivery is not configured. Ask an administrator to configure it so notifications and credential setup links can be delivered..
        /// </summary>
        public static string UiServerAdministrationSetupRestrictedText_Manual {
            get { return ResourceManager.GetString("UiServerAdministrationSetupRestrictedText_Manual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The AI service connection succeeded and external AI access is available..
        /// </summary>
        public static string AiOpenRouterProbeSucceeded {
            get { return ResourceManager.GetString("AiOpenRouterProbeSucceeded", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to AI service access could not be confirmed. AI features remain unavailable..
        /// </summary>
        public static string AiOpenRouterProbeUnavailableOrInvalid {
            get { return ResourceManager.GetString("AiOpenRouterProbeUnavailableOrInvalid", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to AI service access could not be confirmed. The configured API key, model, or request data was rejected by the service..
        /// </summary>
        public static string AiOpenRouterProbeRejectedInvalid {
            get { return ResourceManager.GetString("AiOpenRouterProbeRejectedInvalid", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to AI service access could not be confirmed. The configured API credentials were rejected or are no longer valid..
        /// </summary>
        public static string AiOpenRouterProbeRejectedCredentials {
            get { return ResourceManager.GetString("AiOpenRouterProbeRejectedCredentials", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to AI service access could not be confirmed because the configured service account has insufficient credit..
        /// </summary>
        public static string AiOpenRouterProbeInsufficientCredit {
            get { return ResourceManager.GetString("AiOpenRouterProbeInsufficientCredit", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to AI service access could not be confirmed because the service is temporarily rate limiting requests..
        /// </summary>
        public static string AiOpenRouterProbeRateLimited {
            get { return ResourceManager.GetString("AiOpenRouterProbeRateLimited", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to AI service access could not be confirmed because the configured service endpoint is not available..
        /// </summary>
        public static string AiOpenRouterProbeEndpointUnavailable {
            get { return ResourceManager.GetString("AiOpenRouterProbeEndpointUnavailable", resourceCulture); }
        }

        public static string UiShowTheTestCasesAsAList_Manual {
            get { return ResourceManager.GetString("UiShowTheTestCasesAsAList_Manual", resourceCulture); }
        }

        public static string UiTheTestCaseWasLinkedToTheChapter_Manual {
            get { return ResourceManager.GetString("UiTheTestCaseWasLinkedToTheChapter_Manual", resourceCulture); }
        }
    }
}
