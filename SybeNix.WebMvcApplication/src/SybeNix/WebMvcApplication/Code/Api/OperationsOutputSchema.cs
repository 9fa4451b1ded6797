/*
 * Builds JSON Schema documents that describe the result of each named operation, with For as the
 * only public entry point. For picks a schema per name: most come from Model, which walks the
 * Newtonsoft.Json contract of a CLR type, and the rest are assembled by hand with Object and
 * ArrayOf, sometimes by patching a derived schema with fixed string enums. The project action
 * prepare and commit schemas are chains of if/then conditionals in one allOf, each keyed on
 * data.capabilityId. Each builder calls the previous link and then adds its own entry. The class
 * keeps no fields, and each call builds a new JObject tree.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using SybeNix.Runtime.Code.BusinessLogic.Comments;
using SybeNix.Runtime.Code.BusinessLogic.ChangeImpact;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
using SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Coverage;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Code.NotificationChannels;
using SybeNix.WebMvcApplication.Code.Services.VendorImports;
using SybeNix.WebMvcApplication.Code.CiIntegration;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ReleaseRisk;
using RuntimeWebMain.AI.TestSelection;
using RuntimeWebMain.QualityReports;

namespace SybeNix.WebMvcApplication.Code.Api;

/// <summary>
/// The class has no fields, so a schema depends only on the operation name and the CLR types it
/// reflects over. Asking for the same name twice builds the tree twice, and the builders below may
/// mutate what a lower builder returned without affecting any other call.
/// </summary>
internal static class OperationsOutputSchema
{
    /// <summary>
    /// The patched context sits under a data key next to agentHelp, and Object makes both keys
    /// required in that first alternative. The next two alternatives come straight from Model, so
    /// they keep the CLR property names and any enums Model derives.
    /// </summary>
    private static JObject AttributeActionContextOutput()
    {
        // Model returns a new tree, so the SourceKind edits below touch only this schema. The
        // walked path properties, list name, items, properties, Metadata exists only when both
        // list properties derive as arrays of object contracts, because only the array branch of
        // Model writes an items key.
        var context = Model(typeof(TestLibraryAttributeContext));
        // The same Metadata patch is applied to both PromotedFields and ObjectAttributes, so the
        // item types of both lists must expose a Metadata object with a SourceKind member. The
        // type Model derived for SourceKind is left as it is and only the enum is replaced.
        // Because null is not among the three values, a null SourceKind fails the enum.
        foreach (var list in new[] { "PromotedFields", "ObjectAttributes" })
        {
            // The null-forgiving chain depends on the shape of TestLibraryAttributeContext. If a
            // list property, its item type or Metadata.SourceKind is renamed, the indexer returns
            // null and the next step throws NullReferenceException when the schema is built, not
            // at compile time.
            var metadata = context["properties"]![list]!["items"]!["properties"]!["Metadata"]!;
            // This overwrites whatever Model produced for SourceKind, so these three strings
            // become the only allowed values.
            metadata["properties"]!["SourceKind"]!["enum"] = new JArray("direct", "inherited", "default");
        }
        // The last anyOf entry accepts any object, so this schema never rejects an object. The
        // first three entries document the known context shapes for agents.
        return new()
        {
            ["type"] = "object",
            ["anyOf"] = new JArray(
                Object(new()
                {
                    ["data"] = context,
                    ["agentHelp"] = Model(typeof(McpAgentHelp))
                }),
                Model(typeof(RunHandoverContext)),
                Model(typeof(PlannedCaseAssignmentContext)),
                new JObject { ["type"] = "object" }),
            ["description"] = "Attribute action contexts include value-free Metadata for promoted and object attributes. Metadata describes the selected direct, inherited or unsaved default attribute; it does not claim copy history. Other capabilities return their own context fields. Existing action permissions and password exclusions apply."
        };
    }

    /// <summary>
    /// Every ci operation name is routed here from For. The fallback "discarded" shape is reached
    /// only by names that For sends here but that are not matched above, which is "garravio_ci_discard".
    /// </summary>
    private static JObject CiIntegrationOutput(string operation) => operation switch
    {
        "garravio_ci_connections" => Object(new() { ["items"] = Model(typeof(CiProjectConnectionView[])) }),
        "garravio_ci_status" or "garravio_ci_start" or "garravio_ci_refresh" => Model(typeof(CiOperation)),
        "garravio_ci_preview" or "garravio_ci_repreview" => Model(typeof(AutomationImportPreview)),
        "garravio_ci_commit" or "garravio_ci_receipt" => Model(typeof(AutomationImportOutcome)),
        _ => Object(new() { ["discarded"] = Model(typeof(bool)) })
    };

    /// <summary>
    /// This maps an operation name to the JSON Schema of its result. Names are compared ordinally
    /// and case-sensitively. Any name not listed gets the generic object schema from the last arm,
    /// so a typo silently yields a description-only schema instead of an error.
    /// </summary>
    public static JObject For(string operation) =>
        operation switch
        {
            "garravio_query_plan_run" => Model(typeof(ProjectKnowledgeResult)),
            "garravio_team_query_views_list" => TeamQueryViewListOutput(),
            "garravio_team_query_view_run" => TeamQueryViewRunOutput(),
            "garravio_team_query_view_change" => TeamQueryViewOutput(true),
            "garravio_project_action_context" => AttributeActionContextOutput(),
            "garravio_project_planning_tree_read" => PlanningTreeOutput(),
            "garravio_project_action_prepare" => RegressionSuitePrepareOutput(),
            "garravio_project_action_commit" => RegressionSuiteCommitOutput(),
            "garravio_regression_suite_list" => Object(new JObject { ["revisions"] = Model(typeof(RegressionSuiteRevision[])) }),
            "garravio_regression_suite_preview" => Model(typeof(RegressionSuitePreview)),
            "garravio_regression_suite_save" => Model(typeof(RegressionSuiteRevision)),
            "garravio_regression_suite_receipt" => Model(typeof(RegressionSuiteReceipt)),
            "garravio_project_standards_lookup" => StandardsLookupOutput(),
            "garravio_project_standards_preview" => Model(typeof(ProjectStandardImportPreview)),
            "garravio_project_standards_receipt" => Model(typeof(ProjectStandardImportReceipt)),
            "garravio_project_standards_imported" => Model(typeof(ProjectStandardImportedPage)),
            "garravio_project_standards_origin" => Model(typeof(ProjectStandardImportOrigin)),
            "garravio_project_standards_compare" => Model(typeof(ProjectStandardImportComparison)),
            "garravio_project_test_data_matrix" => new()
            {
                ["oneOf"] = new JArray(
                    Model(typeof(TestDataMatrixContext)),
                    Model(typeof(TestDataMatrixPreview)))
            },
            "garravio_library_baseline_options" => Object(new()
            {
                ["CanCreate"] = Model(typeof(bool)),
                ["Options"] = Model(typeof(LibraryBaselineOptions))
            }),
            "garravio_library_baseline_list" => Model(typeof(LibraryBaselinePage)),
            "garravio_library_baseline_read" => Model(typeof(LibraryBaseline)),
            "garravio_library_baseline_compare" => Model(typeof(LibraryBaselineComparison)),
            "garravio_library_baseline_asset" => Model(typeof(LibraryBaselineAssetContent)),
            "garravio_change_impact_source_options" => Model(typeof(ChangeImpactSourceOptionsPage)),
            "garravio_change_impact_read" => Model(typeof(ChangeImpactReport)),
            "garravio_exploratory_sessions_list" => Model(typeof(ExploratorySessionList)),
            "garravio_exploratory_session_read" => Model(typeof(ExploratorySessionDetail)),
            "garravio_exploratory_evidence_read" => Model(typeof(ExploratoryEvidenceDownload)),
            "garravio_exploratory_finding_conversion_context" => FindingConversionContextOutput(),
            "garravio_exploratory_finding_conversion_origin" => Model(typeof(ExploratoryFindingConversionOrigin)),
            "garravio_test_selection_read" => TestSelectionOutput(),
            _ when operation.StartsWith("garravio_test_data_set_", StringComparison.Ordinal) => TestDataSetOutput(operation[23..]),
            "garravio_project_attachments_read" => new()
            {
                ["oneOf"] = new JArray(
                    Object(new()
                    {
                        ["ownerId"] = Model(typeof(int)),
                        ["total"] = Model(typeof(int)),
                        ["items"] = new JObject
                        {
                            ["type"] = "array",
                            ["items"] = Object(new()
                            {
                                ["attachmentId"] = Model(typeof(int)),
                                ["displayName"] = Model(typeof(string)),
                                ["fileName"] = Model(typeof(string)),
                                ["remarks"] = Model(typeof(string)),
                                ["isLinked"] = Model(typeof(bool))
                            })
                        }
                    }),
                    Object(new()
                    {
                        ["attachmentId"] = Model(typeof(int)),
                        ["fileName"] = Model(typeof(string)),
                        ["mimeType"] = Model(typeof(string)),
                        ["contentBase64"] = new JObject { ["type"] = "string", ["contentEncoding"] = "base64" }
                    }))
            },
            "garravio_project_archive_import" => Model(typeof(SybeNix.Runtime.Code.BusinessLogic.Projects.PortableArchive.PortableArchiveReceipt)),
            "garravio_vendor_migration_result_run_read" => Model(typeof(ImportedResultRunViewModel)),
            "garravio_vendor_migration_preview" or
            "garravio_vendor_migration_background_preview" => Model(typeof(VendorMigrationPreview)),
            "garravio_vendor_migration_apply" or
            "garravio_vendor_migration_background_receipt" => Model(typeof(VendorMigrationReceipt)),
            "garravio_vendor_migration_background_list" => Model(typeof(VendorImportJobList)),
            "garravio_vendor_migration_background_apply" or
            "garravio_vendor_migration_background_status" or
            "garravio_vendor_migration_background_cancel" or
            "garravio_vendor_migration_background_resume" => Model(typeof(VendorImportJobStatus)),
            "garravio_requirements_external_preview" => Model(typeof(TicketRequirementImportPreview)),
            "garravio_requirements_external_apply" => Model(typeof(TicketRequirementImportResult)),
            "garravio_admin_office_preview_settings_get" => Object(new()
            {
                ["xlsxPreviewMode"] = new JObject
                {
                    ["type"] = "string",
                    ["enum"] = new JArray("HtmlTable", "DevExpressPdf")
                }
            }),
            "garravio_automation_import_inbox" => Model(typeof(AutomationImportInboxPage)),
            "garravio_ci_connections" or
            "garravio_ci_status" or
            "garravio_ci_commit" or
            "garravio_ci_start" or
            "garravio_ci_refresh" or
            "garravio_ci_preview" or
            "garravio_ci_receipt" or
            "garravio_ci_discard" or
            "garravio_ci_repreview" => CiIntegrationOutput(operation),
            "garravio_release_jira_link" => Model(typeof(ReleaseReviewJiraLinkResult)),
            "garravio_retest_create" => new()
            {
                ["oneOf"] = new JArray(
                    Model(typeof(DashboardRetestPreview)),
                    Object(new()
                    {
                        ["sourceRunId"] = Model(typeof(int)),
                        ["testRunId"] = Model(typeof(int)),
                        ["testerId"] = Model(typeof(int)),
                        ["environment"] = Model(typeof(string)),
                        ["state"] = Model(typeof(string))
                    }))
            },
            "garravio_issue_create_from_result" => new()
            {
                ["oneOf"] = new JArray(
                    Model(typeof(McpToolService.ResultIssueApiDraft)),
                    Model(typeof(McpToolService.ResultIssueApiReceipt)))
            },
            "garravio_share_link_create" => Object(new()
            {
                ["shareId"] = Model(typeof(Guid)),
                ["url"] = Model(typeof(string)),
                ["expiresUtc"] = Model(typeof(DateTime)),
                ["mailStatus"] = new JObject
                {
                    ["type"] = "string",
                    ["enum"] = new JArray("NotRequested", "Sent", "Failed")
                }
            }),
            "garravio_share_link_revoke" => Object(new()
            {
                ["shareId"] = Model(typeof(Guid)),
                ["revokedUtc"] = Model(typeof(DateTime))
            }),
            "garravio_ai_automation_draft_create" => Model(typeof(AutomationDraftOperationResult)),
            "garravio_status_report_schedule_read" => StatusReportReadOutput(),
            "garravio_status_report_schedule_set" => StatusReportSetOutput(),
            "garravio_status_report_schedule_stop" => Object(new()
            {
                ["scheduleId"] = Model(typeof(long)),
                ["stopped"] = Model(typeof(bool))
            }),
            "garravio_trash_read" => new()
            {
                ["oneOf"] = new JArray(
                    Model(typeof(ProjectTrashPage)),
                    Model(typeof(ProjectTrashContents)),
                    Model(typeof(ProjectTrashDestinationSelection)))
            },
            "garravio_trash_restore" => new()
            {
                ["oneOf"] = new JArray(
                    Model(typeof(ProjectTrashRestorePreview)),
                    Model(typeof(ProjectTrashRestoreReceipt)))
            },
            "garravio_comment_read" => Model(typeof(ObjectCommentPage)),
            "garravio_comment_add" => Model(typeof(ObjectCommentsController.AddReceipt)),
            "garravio_notification_channels_read" => Object(new()
            {
                ["items"] = Model(typeof(NotificationChannelInfo[]))
            }),
            "garravio_notifications_read" => Model(typeof(NotificationInbox)),
            "garravio_notifications_mark_read" => Model(typeof(NotificationReadReceipt)),
            "garravio_library_retest" => new()
            {
                ["oneOf"] = new JArray(
                    Model(typeof(LibraryMaintenanceOptions)),
                    Model(typeof(LibraryMaintenancePreview)),
                    Model(typeof(LibraryMaintenanceReceipt)))
            },
            "garravio_library_similar_cases_read" => Model(typeof(SimilarTestCaseResult)),
            "garravio_library_merge_cases" => Model(typeof(LibraryDuplicateMergeResult)),
            "garravio_library_quick_capture" => new()
            {
                ["oneOf"] = new JArray(
                    Model(typeof(QuickCaptureApiPreview)),
                    Model(typeof(QuickCaptureApiReceipt)))
            },
            "garravio_library_bulk_update" => new()
            {
                ["oneOf"] = new JArray(
                    Model(typeof(LibraryBulkPreview)),
                    Model(typeof(LibraryBulkApiReceipt)))
            },
            "garravio_guest_tester_read" => Model(typeof(GuestTesterApiRun)),
            "garravio_guest_tester_invite" => Model(typeof(GuestTesterApiReceipt)),
            "garravio_guest_tester_revoke" => Model(typeof(GuestTesterApiRevocation)),
            "garravio_run_handover" => Object(new()
            {
                ["outcome"] = new JObject
                {
                    ["type"] = "string",
                    ["enum"] = new JArray("Applied", "AlreadyApplied")
                },
                ["mailStatus"] = new JObject
                {
                    ["enum"] = new JArray("Sent", "NotConfigured", "MissingAddress", "MissingLink", "Failed", JValue.CreateNull())
                }
            }),
            "garravio_run_assign" => Object(new()
            {
                ["outcome"] = new JObject
                {
                    ["type"] = "string",
                    ["enum"] = new JArray("Applied", "AlreadyApplied")
                },
                ["changed"] = Model(typeof(int))
            }),
            "garravio_run_workload_read" => Model(typeof(McpToolService.RunWorkloadReceipt)),
            "garravio_coverage_matrix_read" => Model(typeof(CoverageMatrix)),
            "garravio_retest_ready_read" => Object(new() { ["items"] = Model(typeof(RetestReadyItem[])) }),
            "garravio_my_work_read" => Model(typeof(MyWorkSnapshot)),
            "garravio_library_health_read" => Model(typeof(LibraryHealthReport)),
            "garravio_test_stability_read" => Model(typeof(TestStabilityReport)),
            "garravio_test_stability_triage_save" => Model(typeof(TestStabilityFailureGroup)),
            "garravio_result_feedback_read" => Model(typeof(ResultFeedbackSelection)),
            "garravio_test_run_data_rows_read" => Model(typeof(TestRunDataRowResultsPage)),
            "garravio_result_feedback_preview" => Model(typeof(ResultFeedbackPreview)),
            "garravio_result_feedback_export" => Model(typeof(ResultFeedbackExport)),
            "garravio_ldap_role_rules_get" or
            "garravio_ldap_role_rules_save" => Model(typeof(UserLdapRoleRuleSnapshot)),
            "garravio_ldap_role_rules_preview" => Model(typeof(UserLdapRoleRulePreview)),
            "garravio_ldap_import_run" => Model(typeof(UserLdapImportResultInfo)),
            "garravio_project_test_case_versions" => new()
            {
                ["oneOf"] = new JArray(
                    Model(typeof(TestCaseVersionPage)),
                    Model(typeof(TestCaseRevision)),
                    Model(typeof(TestCaseVersionComparison)),
                    Model(typeof(TestCaseVersionAssetContent)),
                    Model(typeof(TestCaseVersionRestorePreview)))
            },
            "garravio_project_reusable_test_steps" => new()
            {
                ["oneOf"] = new JArray(
                    Object(new() { ["Items"] = Model(typeof(ReusableTestStepBlock[])) }),
                    Object(new()
                    {
                        ["Block"] = Model(typeof(ReusableTestStepBlock)),
                        ["Revisions"] = Model(typeof(ReusableTestStepBlock[])),
                        ["Usages"] = Model(typeof(ReusableTestStepUsage[]))
                    }),
                    Model(typeof(ReusableTestStepComposition)))
            },
            "garravio_acceptance_invitation_preview" => Model(typeof(ReleaseAcceptanceGuestProjection)),
            "garravio_acceptance_invitations_list" => Object(new()
            {
                ["items"] = Model(typeof(ReleaseAcceptanceInvitationSummary[]))
            }),
            "garravio_release_evidence_package_export" => Object(new()
            {
                ["fileName"] = Model(typeof(string)),
                ["mimeType"] = new JObject
                {
                    ["type"] = "string",
                    ["const"] = "application/zip"
                },
                ["contentBase64"] = new JObject { ["type"] = "string", ["contentEncoding"] = "base64" },
                ["sha256"] = new JObject { ["type"] = "string", ["pattern"] = "^[A-F0-9]{64}$" }
            }),
            "garravio_release_evidence_package_attachments" => Object(new()
            {
                ["attachments"] = new JObject
                {
                    ["type"] = "array",
                    ["items"] = Object(new()
                    {
                        ["id"] = Model(typeof(int)),
                        ["name"] = Model(typeof(string)),
                        ["resultItemId"] = Model(typeof(int))
                    })
                }
            }),
            "garravio_release_compare" => Model(typeof(ProjectReleaseComparisonResult)),
            "garravio_release_overview_read" => Object(new()
            {
                ["data"] = Object(new()
                {
                    ["reportId"] = Model(typeof(Guid)),
                    ["report"] = Model(typeof(ProjectReleaseOverviewReport)),
                    ["assessment"] = Model(typeof(ProjectReleaseOverviewRiskAssessment)),
                    ["snapshotId"] = Model(typeof(Guid?)),
                    ["baselineSnapshotId"] = Model(typeof(Guid?)),
                    ["decision"] = Model(typeof(ReleaseAcceptanceDecision)),
                    ["decisionRevision"] = Model(typeof(long)),
                    ["decisionChanged"] = Model(typeof(bool)),
                    ["historicalCopy"] = Model(typeof(bool)),
                    ["expiresUtc"] = Model(typeof(DateTime)),
                    ["expiresAfterMinutes"] = Model(typeof(int)),
                    ["nextTool"] = Model(typeof(string))
                }),
                ["agentHelp"] = Model(typeof(McpAgentHelp))
            }),
            "garravio_release_gate_read" => Model(typeof(ReleaseCiGateResult)),
            "garravio_release_evidence_read" or
            "garravio_release_evidence_observe" or
            "garravio_release_evidence_configure" => Model(typeof(ProjectReleaseEvidencePolicy)),
            "garravio_release_snapshots_list" => Model(typeof(ReleaseReviewSnapshotPage)),
            "garravio_release_snapshot_read" => Object(new()
            {
                ["snapshotId"] = Model(typeof(Guid)),
                ["name"] = Model(typeof(string)),
                ["comparison"] = Model(typeof(ProjectReleaseComparisonResult)),
                ["decisionRevision"] = Model(typeof(long)),
                ["history"] = Model(typeof(ReleaseAcceptanceDecision[])),
                ["nextHistoryBeforeRevision"] = Model(typeof(long?)),
                ["hasDrift"] = Model(typeof(bool?)),
                ["historicalCopy"] = Model(typeof(bool))
            }),
            "garravio_project_archive_export" => Object(new()
            {
                ["contentBase64"] = new JObject
                {
                    ["type"] = "string",
                    ["contentEncoding"] = "base64"
                },
                ["sha256"] = Model(typeof(string))
            }),
            _ => new()
            {
                ["type"] = "object",
                ["description"] = "Operation-specific JSON; see the operation contract and capability documentation."
            }
        };

    /// <summary>
    /// Object marks every listed property as required and does not restrict extra properties.
    /// Callers that need optional members must overwrite "required", as done at 500.
    /// </summary>
    private static JObject Object(JObject properties) => new()
    {
        ["type"] = "object",
        ["properties"] = properties,
        ["required"] = new JArray(properties.Properties().Select(p => p.Name))
    };

    /// <summary>
    /// This derives a schema from the CLR type the way Newtonsoft.Json would serialize it with a
    /// default contract resolver. Property names are the CLR names unchanged, which is why
    /// overrides elsewhere use "Status", "Coverage" and similar.
    /// </summary>
    private static JObject Model(Type type)
    {
        // Nullable.GetUnderlyingType gives null for anything that is not Nullable<T>, so reference
        // types and plain value types skip the next line. For DateTimeOffset? the recursion yields
        // an anyOf of a date-time string and null.
        var underlying = Nullable.GetUnderlyingType(type);
        // Nullable<T> becomes T's schema or null. For example, int? allows 5 or null but not "5".
        if (underlying != null) return new() { ["anyOf"] = new JArray(Model(underlying), new JObject { ["type"] = "null" }) };
        // byte[] is matched before any contract lookup because the serializer writes it as one
        // base64 string. The result is the same shape the hand-built contentBase64 fields in For
        // use.
        if (type == typeof(byte[])) return new() { ["type"] = "string", ["contentEncoding"] = "base64" };
        // Strings are always nullable in the derived schema, because a reference-typed string can
        // serialize as null.
        if (type == typeof(string)) return new() { ["type"] = new JArray("string", "null") };
        // Guid maps to a uuid-format string, matching the text form the serializer writes. Guid?
        // reaches this line through the Nullable branch and then gains a null alternative.
        if (type == typeof(Guid)) return new() { ["type"] = "string", ["format"] = "uuid" };
        // DateTime and DateTimeOffset share one date-time string schema, so the schema does not
        // record whether a value carries an offset.
        if (type == typeof(DateTime) || type == typeof(DateTimeOffset)) return new() { ["type"] = "string", ["format"] = "date-time" };
        // bool must be tested before the IsPrimitive check below, because typeof(bool).IsPrimitive
        // is true and bool would otherwise be described as "integer".
        if (type == typeof(bool)) return new() { ["type"] = "boolean" };
        // Enums are described by their numeric values, matching the default serializer with no
        // string-enum converter. Convert.ToInt64 throws OverflowException for a ulong-backed value
        // above long.MaxValue.
        if (type.IsEnum) return new() { ["type"] = "integer", ["enum"] = new JArray(Enum.GetValues(type).Cast<object>().Select(Convert.ToInt64)) };
        // float, double and decimal map to "number". Every other primitive maps to "integer".
        if (type.IsPrimitive || type == typeof(decimal)) return new() { ["type"] = type == typeof(double) || type == typeof(float) || type == typeof(decimal) ? "number" : "integer" };
        // A new resolver is created on each call, so contracts are resolved without a shared
        // cache.
        var contract = new DefaultContractResolver().ResolveContract(type);
        // Arrays and lists allow null as well as an array. The item schema comes from the
        // collection's element type.
        if (contract is JsonArrayContract array) return new() { ["type"] = new JArray("array", "null"), ["items"] = Model(array.CollectionItemType!) };
        // Dictionaries describe only their values. Keys appear as JSON property names and are not
        // constrained.
        if (contract is JsonDictionaryContract dictionary) return new() { ["type"] = "object", ["additionalProperties"] = Model(dictionary.DictionaryValueType!) };
        // Any other contract kind gets an unconstrained object schema with no properties.
        if (contract is not JsonObjectContract obj) return new() { ["type"] = "object" };
        // [JsonIgnore]d and write-only members are left out, matching what the serializer emits.
        var members = obj.Properties.Where(p => !p.Ignored && p.Readable).ToArray();
        // Each member is keyed by PropertyName, which the resolver takes from a JsonProperty
        // attribute name when one is set and from the CLR name otherwise. Nested object types are
        // expanded inline by recursion, so the finished schema has no $ref entries.
        var properties = new JObject();
        // Members keep the contract's property order, so the properties object and the required
        // list name them in the same order.
        foreach (var member in members)
            properties[member.PropertyName!] = Model(member.PropertyType!);
        // The object itself may be null, matching a reference-typed member left unset. required
        // lists every member whose NullValueHandling is not Ignore. A member with no setting has a
        // null NullValueHandling, which is not equal to Ignore, so it counts as required. For a
        // class with int Id and string Name and no attributes, this yields properties Id (integer)
        // and Name (string or null), with required [Id, Name].
        return new()
        {
            ["type"] = new JArray("object", "null"),
            ["properties"] = properties,
            ["required"] = new JArray(members.Where(member => member.NullValueHandling != NullValueHandling.Ignore).Select(member => member.PropertyName))
        };
    }

    /// <summary>
    /// Status is narrowed from the model's derived type to the three conversion states.
    /// </summary>
    private static JObject FindingConversionContextOutput()
    {
        // Only Status is narrowed. The type Model derived for it is kept, and because null is not
        // one of the three strings, a null Status fails. TestSelectionOutput, by contrast, puts
        // null into its enum on purpose.
        var output = Model(typeof(ExploratoryFindingConversionContext));
        ((JObject)output["properties"]!)["Status"]!["enum"] = new JArray(
            "available",
            "converted",
            "target-unavailable");
        // Every other property of the context keeps the schema Model derived, including the
        // required list, so the enum patch does not change which keys must be present.
        return output;
    }

    /// <summary>
    /// The conditional applies only when data.capabilityId equals the finding-conversion id.
    /// Responses for any other capability pass this entry unchecked.
    /// </summary>
    private static JObject FindingConversionPrepareOutput()
    {
        // This is the first link of the prepare chain. allOf starts with one entry, the
        // finding-conversion conditional, and StandardsPrepareOutput and
        // RegressionSuitePrepareOutput append after it. Inside the preview, requiresExplicitCommit
        // is a const true, so once the capability matches, a preview reporting false fails.
        return new()
        {
            ["type"] = "object",
            ["allOf"] = new JArray(FindingConversionConditional(Object(new()
            {
                ["capabilityId"] = Model(typeof(string)),
                ["previewToken"] = Model(typeof(string)),
                ["expiresAtUtc"] = Model(typeof(DateTimeOffset)),
                ["idempotentReplay"] = Model(typeof(bool)),
                ["preview"] = Object(new()
                {
                    ["operation"] = Model(typeof(string)),
                    ["entityType"] = Model(typeof(string)),
                    ["requiresExplicitCommit"] = new JObject { ["const"] = true },
                    ["affectedObjectCount"] = Model(typeof(int)),
                    ["changes"] = Model(typeof(ExploratoryFindingConversionPreview))
                })
            })))
        };
    }

    /// <summary>
    /// This builds on the library-baseline and test-data-matrix commit conditionals, so one schema
    /// validates the commit result of every capability in the chain. Each call builds new JObjects,
    /// so the mutations here do not leak into other operations.
    /// </summary>
    private static JObject FindingConversionCommitOutput()
    {
        // LibraryBaselineCommitOutput returns allOf as [test-data-matrix, library-baseline]. The
        // insert below turns it into [test-data-matrix, finding-conversion, library-baseline].
        var output = LibraryBaselineCommitOutput();
        // The four commit states replace the enum derived from the receipt's Status type.
        var conversion = Model(typeof(ExploratoryFindingConversionReceipt));
        ((JObject)conversion["properties"]!)["Status"]!["enum"] = new JArray(
            "created",
            "idempotent-replay",
            "already-converted",
            "target-unavailable");
        // entityType is pinned to "test-case", so a result naming another entity type fails under
        // this conditional even when conversion itself matches. itemId derives as a plain integer
        // and url as a string-or-null.
        var result = Object(new()
        {
            ["entityType"] = new JObject { ["const"] = "test-case" },
            ["conversion"] = conversion,
            ["itemId"] = Model(typeof(int)),
            ["url"] = Model(typeof(string))
        });
        // This replaces the required list that Object() built from all four properties. itemId and
        // url are required only by the else branch below, because a target-unavailable conversion
        // carries neither.
        result["required"] = new JArray("entityType", "conversion");
        // When conversion.Status is "target-unavailable", the false schemas forbid itemId and url,
        // and Target and CreatedUtc must be null. For every other status, both itemId and url must
        // be present.
        result["allOf"] = new JArray(new JObject
        {
            ["if"] = new JObject
            {
                ["properties"] = new JObject
                {
                    ["conversion"] = new JObject
                    {
                        ["properties"] = new JObject
                        {
                            ["Status"] = new JObject { ["const"] = "target-unavailable" }
                        },
                        ["required"] = new JArray("Status")
                    }
                },
                ["required"] = new JArray("conversion")
            },
            ["then"] = new JObject
            {
                ["properties"] = new JObject
                {
                    ["itemId"] = false,
                    ["url"] = false,
                    ["conversion"] = new JObject
                    {
                        ["properties"] = new JObject
                        {
                            ["Target"] = new JObject { ["type"] = "null" },
                            ["CreatedUtc"] = new JObject { ["type"] = "null" }
                        }
                    }
                }
            },
            ["else"] = new JObject
            {
                ["required"] = new JArray("itemId", "url")
            }
        });
        // allOf is a JArray because TestDataMatrixCommitOutput creates it as one and each later
        // link only adds to it. At this point it holds two entries, so Count - 1 is 1.
        var allOf = (JArray)output["allOf"]!;
        // Insert at Count - 1 keeps the library-baseline conditional as the last allOf entry, and
        // this one sits just before it. JSON Schema applies every allOf entry regardless of order,
        // so the position changes only the layout of the document, not what validates.
        allOf.Insert(allOf.Count - 1, FindingConversionConditional(Object(new()
        {
            ["capabilityId"] = Model(typeof(string)),
            ["idempotentReplay"] = Model(typeof(bool)),
            ["result"] = result
        })));
        // Callers keep building on this array. StandardsCommitOutput inserts before the last entry
        // again, giving [matrix, finding, standards, baseline], and RegressionSuiteCommitOutput
        // then gives [matrix, finding, standards, regression, baseline].
        return output;
    }

    /// <summary>
    /// This wraps a data schema in an if/then keyed on data.capabilityId. Both data and
    /// capabilityId must be present for the "then" part to apply.
    /// </summary>
    private static JObject FindingConversionConditional(JObject data) => new()
    {
        ["if"] = new JObject
        {
            ["properties"] = new JObject
            {
                ["data"] = new JObject
                {
                    ["properties"] = new JObject
                    {
                        ["capabilityId"] = new JObject
                        {
                            ["const"] = "project.exploratory-testing.convert-finding"
                        }
                    },
                    ["required"] = new JArray("capabilityId")
                }
            },
            ["required"] = new JArray("data")
        },
        ["then"] = new JObject
        {
            ["properties"] = new JObject
            {
                ["data"] = data
            }
        }
    };

    /// <summary>
    /// This appends the library-baseline conditional after the test-data-matrix one. Later builders
    /// insert before it, so it stays last in the allOf array.
    /// </summary>
    private static JObject LibraryBaselineCommitOutput()
    {
        // TestDataMatrixCommitOutput returns a new object whose allOf holds only the matrix
        // conditional, so this link is second in the commit chain.
        var output = TestDataMatrixCommitOutput();
        // Add, not Insert, puts the baseline conditional at the end. Every later commit link
        // inserts at Count - 1 to keep it there.
        var allOf = (JArray)output["allOf"]!;
        // The then part applies only when data.capabilityId is "project.library-baseline.create".
        // Here result.itemId is a uuid string, unlike the integer itemId in the matrix,
        // finding-conversion and regression-suite results, so a numeric itemId fails for this
        // capability.
        allOf.Add(new JObject
        {
            ["if"] = new JObject
            {
                ["properties"] = new JObject
                {
                    ["data"] = new JObject
                    {
                        ["properties"] = new JObject
                        {
                            ["capabilityId"] = new JObject { ["const"] = "project.library-baseline.create" }
                        },
                        ["required"] = new JArray("capabilityId")
                    }
                },
                ["required"] = new JArray("data")
            },
            ["then"] = new JObject
            {
                ["properties"] = new JObject
                {
                    ["data"] = Object(new()
                    {
                        ["capabilityId"] = Model(typeof(string)),
                        ["idempotentReplay"] = Model(typeof(bool)),
                        ["result"] = Object(new()
                        {
                            ["entityType"] = Model(typeof(string)),
                            ["itemId"] = Model(typeof(Guid)),
                            ["summary"] = Model(typeof(LibraryBaselineSummary))
                        })
                    })
                }
            }
        });
        // The returned schema has type object and two allOf entries. A response whose capabilityId
        // matches neither conditional is checked only against type object.
        return output;
    }

    /// <summary>
    /// The id, parentId and objectId values are strings, while itemId and the run and case ids are
    /// integers. The three planned or run ids may be null.
    /// </summary>
    private static JObject PlanningTreeOutput() => Object(new()
    {
        ["resultDefinitions"] = ArrayOf(Object(new()
        {
            ["id"] = Model(typeof(int)),
            ["title"] = Model(typeof(string)),
            ["mode"] = Model(typeof(int))
        })),
        ["treeFilters"] = ArrayOf(Object(new()
        {
            ["objectId"] = Model(typeof(string)),
            ["title"] = Model(typeof(string))
        })),
        ["filter"] = Object(new()
        {
            ["resultDefinitionIds"] = ArrayOf(Model(typeof(int))),
            ["includeNoResult"] = Model(typeof(bool)),
            ["treeFilterObjectId"] = Model(typeof(string))
        }),
        ["items"] = ArrayOf(Object(new()
        {
            ["id"] = Model(typeof(string)),
            ["parentId"] = Model(typeof(string)),
            ["kind"] = Model(typeof(string)),
            ["itemId"] = Model(typeof(int)),
            ["title"] = Model(typeof(string)),
            ["testRunId"] = Model(typeof(int?)),
            ["plannedTestCaseId"] = Model(typeof(int?)),
            ["plannedTestCaseVariantId"] = Model(typeof(int?))
        }))
    });

    /// <summary>
    /// Unlike Model for CLR arrays, ArrayOf does not allow null in place of the array.
    /// </summary>
    private static JObject ArrayOf(JObject items) => new()
    {
        ["type"] = "array",
        ["items"] = items
    };

    /// <summary>
    /// oneOf requires exactly one branch to match. kind separates the branches, because "items" and
    /// "units" are not in the first branch's enum.
    /// </summary>
    private static JObject StandardsLookupOutput()
    {
        // All three branches require kind and page because they are built with Object. A response
        // with kind "units" can match only the third branch, and its page must then fit
        // StandardSourceUnitPage. A response without kind fails every branch, and so fails oneOf.
        return new()
        {
            ["oneOf"] = new JArray(
                Object(new()
                {
                    ["kind"] = new JObject
                    {
                        ["type"] = "string",
                        ["enum"] = new JArray("sources", "baselines", "targets")
                    },
                    ["page"] = Model(typeof(StandardLookupPage))
                }),
                Object(new()
                {
                    ["kind"] = new JObject { ["const"] = "items" },
                    ["page"] = Model(typeof(StandardSourceItemPage))
                }),
                Object(new()
                {
                    ["kind"] = new JObject { ["const"] = "units" },
                    ["page"] = Model(typeof(StandardSourceUnitPage))
                }))
        };
    }

    /// <summary>
    /// This extends the finding-conversion prepare schema with the standards-apply conditional, so
    /// the project action prepare schema covers both capabilities and the regression suite below.
    /// </summary>
    private static JObject StandardsPrepareOutput()
    {
        // FindingConversionPrepareOutput returns allOf holding only the finding-conversion
        // conditional. The standards conditional is appended after it, giving two entries.
        var output = FindingConversionPrepareOutput();
        // Prepare links use Add throughout, since no prepare entry has to stay last the way the
        // library-baseline entry does in the commit chain.
        var allOf = (JArray)output["allOf"]!;
        // For "project.standards.apply", the preview pins entityType to "project-standard" and
        // requiresExplicitCommit to true. changes must fit ProjectStandardImportPreview, the same
        // type For returns for garravio_project_standards_preview.
        allOf.Add(StandardsConditional(Object(new()
        {
            ["capabilityId"] = Model(typeof(string)),
            ["previewToken"] = Model(typeof(string)),
            ["expiresAtUtc"] = Model(typeof(DateTimeOffset)),
            ["idempotentReplay"] = Model(typeof(bool)),
            ["preview"] = Object(new()
            {
                ["operation"] = Model(typeof(string)),
                ["entityType"] = new JObject { ["const"] = "project-standard" },
                ["requiresExplicitCommit"] = new JObject { ["const"] = true },
                ["affectedObjectCount"] = Model(typeof(int)),
                ["changes"] = Model(typeof(ProjectStandardImportPreview))
            })
        })));
        // The returned allOf is [finding-conversion, standards]. RegressionSuitePrepareOutput adds
        // the third entry.
        return output;
    }

    /// <summary>
    /// Inserting before the last entry keeps the library-baseline conditional at the end of allOf.
    /// </summary>
    private static JObject StandardsCommitOutput()
    {
        // FindingConversionCommitOutput returns allOf [matrix, finding-conversion,
        // library-baseline], three entries in all.
        var output = FindingConversionCommitOutput();
        var allOf = (JArray)output["allOf"]!;
        // Count - 1 is 2 here, so the standards conditional lands between finding-conversion and
        // library-baseline. The committed result carries a receipt of the same type For returns
        // for garravio_project_standards_receipt.
        allOf.Insert(allOf.Count - 1, StandardsConditional(Object(new()
        {
            ["capabilityId"] = Model(typeof(string)),
            ["idempotentReplay"] = Model(typeof(bool)),
            ["result"] = Object(new()
            {
                ["entityType"] = new JObject { ["const"] = "project-standard" },
                ["receipt"] = Model(typeof(ProjectStandardImportReceipt))
            })
        })));
        // allOf now holds four conditionals, each on a different capabilityId const, so a response
        // can match the then part of at most one of them.
        return output;
    }

    /// <summary>
    /// The "then" part applies only when data.capabilityId is "project.standards.apply".
    /// </summary>
    private static JObject StandardsConditional(JObject data) => new()
    {
        ["if"] = new JObject
        {
            ["properties"] = new JObject
            {
                ["data"] = new JObject
                {
                    ["properties"] = new JObject
                    {
                        ["capabilityId"] = new JObject
                        {
                            ["const"] = "project.standards.apply"
                        }
                    },
                    ["required"] = new JArray("capabilityId")
                }
            },
            ["required"] = new JArray("data")
        },
        ["then"] = new JObject
        {
            ["properties"] = new JObject
            {
                ["data"] = data
            }
        }
    };

    /// <summary>
    /// This is the full prepare schema for garravio_project_action_prepare: finding conversion,
    /// standards and regression suite conditionals, each keyed on its own capabilityId.
    /// </summary>
    private static JObject RegressionSuitePrepareOutput()
    {
        // StandardsPrepareOutput supplies [finding-conversion, standards]. The regression-suite
        // conditional is appended as the third entry, and its preview pins operation to "create",
        // entityType to "test-run" and requiresExplicitCommit to true.
        var output = StandardsPrepareOutput();
        ((JArray)output["allOf"]!).Add(RegressionSuiteActionOutput(Object(new()
        {
            ["capabilityId"] = Model(typeof(string)),
            ["previewToken"] = Model(typeof(string)),
            ["expiresAtUtc"] = Model(typeof(DateTimeOffset)),
            ["idempotentReplay"] = Model(typeof(bool)),
            ["preview"] = Object(new()
            {
                ["summary"] = Model(typeof(string)),
                ["operation"] = new JObject { ["const"] = "create" },
                ["entityType"] = new JObject { ["const"] = "test-run" },
                ["testPlanId"] = Model(typeof(int)),
                ["revision"] = Model(typeof(long)),
                ["title"] = Model(typeof(string)),
                ["environment"] = Model(typeof(string)),
                ["plannedTestCaseIds"] = Model(typeof(int[])),
                ["impact"] = RegressionSuiteRunImpact(),
                ["affectedObjectCount"] = Model(typeof(int)),
                ["requiresExplicitCommit"] = new JObject { ["const"] = true }
            })
        })));
        // The prepare schema has no test-data-matrix or library-baseline conditional. Prepare
        // responses for those capabilityIds are therefore checked only against type object.
        return output;
    }

    /// <summary>
    /// This is the full commit schema for garravio_project_action_commit. It chains through standards,
    /// finding conversion, library baseline and test-data matrix.
    /// </summary>
    private static JObject RegressionSuiteCommitOutput()
    {
        // StandardsCommitOutput supplies four conditionals. After the insert at Count - 1, which
        // is 3, the regression-suite entry is fourth and library-baseline stays fifth.
        var output = StandardsCommitOutput();
        var allOf = (JArray)output["allOf"]!;
        // For "project.regression-suite.run-create", the committed result pins entityType to
        // "test-run" and requires all nine result keys, with itemId an integer and revision a
        // long.
        allOf.Insert(allOf.Count - 1, RegressionSuiteActionOutput(Object(new()
        {
            ["capabilityId"] = Model(typeof(string)),
            ["idempotentReplay"] = Model(typeof(bool)),
            ["result"] = Object(new()
            {
                ["entityType"] = new JObject { ["const"] = "test-run" },
                ["itemId"] = Model(typeof(int)),
                ["message"] = Model(typeof(string)),
                ["title"] = Model(typeof(string)),
                ["state"] = Model(typeof(string)),
                ["revision"] = Model(typeof(long)),
                ["createdCaseCount"] = Model(typeof(int)),
                ["createdVariantCount"] = Model(typeof(int)),
                ["url"] = Model(typeof(string))
            })
        })));
        // For returns this tree for garravio_project_action_commit. A response whose capabilityId
        // matches none of the five consts is checked only against type object.
        return output;
    }

    /// <summary>
    /// All six counts are required integers, and this shape is used only inside the
    /// regression-suite prepare preview. The schema does not relate the counts to each other, so an
    /// effectiveCaseCount larger than selectedCaseCount still validates.
    /// </summary>
    private static JObject RegressionSuiteRunImpact() => Object(new()
    {
        ["unitCount"] = Model(typeof(int)),
        ["selectedCaseCount"] = Model(typeof(int)),
        ["effectiveCaseCount"] = Model(typeof(int)),
        ["filteredOutCaseCount"] = Model(typeof(int)),
        ["selectedVariantCombinationCount"] = Model(typeof(int)),
        ["effectiveVariantCount"] = Model(typeof(int))
    });

    /// <summary>
    /// This conditional is keyed on "project.regression-suite.run-create". Another capabilityId
    /// leaves this entry unchecked.
    /// </summary>
    private static JObject RegressionSuiteActionOutput(JObject data) => new()
    {
        ["if"] = new JObject
        {
            ["properties"] = new JObject
            {
                ["data"] = new JObject
                {
                    ["properties"] = new JObject
                    {
                        ["capabilityId"] = new JObject { ["const"] = "project.regression-suite.run-create" }
                    },
                    ["required"] = new JArray("capabilityId")
                }
            },
            ["required"] = new JArray("data")
        },
        ["then"] = new JObject
        {
            ["properties"] = new JObject
            {
                ["data"] = data
            }
        }
    };

    /// <summary>
    /// items is a plain array that cannot be null, and each entry requires all nine keys.
    /// nextSendUtc is DateTimeOffset?, so the key must be present but may be null: {"nextSendUtc":
    /// null} passes, while leaving the key out fails the required list.
    /// </summary>
    private static JObject StatusReportReadOutput()
    {
        // targetKind accepts only "run", "plan" and "release", while targetId is a string-or-null,
        // so the id's form is not checked against the kind. Both this schema and the set schema
        // take configuration from the same McpToolCatalog method.
        return Object(new()
        {
            ["items"] = new JObject
            {
                ["type"] = "array",
                ["items"] = Object(new()
                {
                    ["scheduleId"] = Model(typeof(long)),
                    ["revision"] = Model(typeof(long)),
                    ["targetKind"] = new JObject
                    {
                        ["type"] = "string",
                        ["enum"] = new JArray("run", "plan", "release")
                    },
                    ["targetId"] = Model(typeof(string)),
                    ["title"] = Model(typeof(string)),
                    ["configuration"] = McpToolCatalog.StatusReportConfigurationSchema(),
                    ["enabled"] = Model(typeof(bool)),
                    ["nextSendUtc"] = Model(typeof(DateTimeOffset?)),
                    ["createdBy"] = Model(typeof(string))
                })
            }
        });
    }

    /// <summary>
    /// Both branches require idempotentReplay. In the preview branch, scheduleId and revision are
    /// long?, so they may be null while still required. In the schedule branch they are plain
    /// longs. An object carrying previewToken, expiresAtUtc, preview and schedule together would
    /// satisfy both branches, and oneOf rejects it.
    /// </summary>
    private static JObject StatusReportSetOutput()
    {
        // The first branch is a preview that carries a previewToken. The second is the committed
        // schedule. Neither branch allows additional-property exclusion, so the distinct required
        // members keep the oneOf unambiguous.
        return new()
        {
            ["oneOf"] = new JArray(
                Object(new()
                {
                    ["previewToken"] = Model(typeof(string)),
                    ["expiresAtUtc"] = Model(typeof(DateTimeOffset)),
                    ["idempotentReplay"] = Model(typeof(bool)),
                    ["preview"] = Object(new()
                    {
                        ["scheduleId"] = Model(typeof(long?)),
                        ["revision"] = Model(typeof(long?)),
                        ["targetKind"] = new JObject
                        {
                            ["type"] = "string",
                            ["enum"] = new JArray("run", "plan", "release")
                        },
                        ["targetId"] = Model(typeof(string)),
                        ["configuration"] = McpToolCatalog.StatusReportConfigurationSchema()
                    })
                }),
                Object(new()
                {
                    ["schedule"] = Object(new()
                    {
                        ["scheduleId"] = Model(typeof(long)),
                        ["revision"] = Model(typeof(long)),
                        ["nextSendUtc"] = Model(typeof(DateTimeOffset?))
                    }),
                    ["idempotentReplay"] = Model(typeof(bool))
                }))
        };
    }

    /// <summary>
    /// List items use the summary shape without plan and history. The single-view branch uses the
    /// detailed shape and adds owners.
    /// </summary>
    private static JObject TeamQueryViewListOutput() => new()
    {
        ["oneOf"] = new JArray(
            Object(new()
            {
                ["views"] = new JObject
                {
                    ["type"] = "array",
                    ["items"] = TeamQueryViewOutput(false)
                }
            }),
            Object(new()
            {
                ["view"] = TeamQueryViewOutput(true),
                ["owners"] = new JObject
                {
                    ["type"] = "array",
                    ["items"] = Object(new()
                    {
                        ["id"] = Model(typeof(Guid)),
                        ["name"] = Model(typeof(string))
                    })
                }
            }))
    };

    /// <summary>
    /// The run result pairs the detailed view shape, which includes plan and history, with a
    /// ProjectKnowledgeResult, the same type For returns for garravio_query_plan_run. Both keys are
    /// required.
    /// </summary>
    private static JObject TeamQueryViewRunOutput() => Object(new()
    {
        ["view"] = TeamQueryViewOutput(true),
        ["result"] = Model(typeof(ProjectKnowledgeResult))
    });

    /// <summary>
    /// details selects between the summary shape used for list items and the detailed shape. For
    /// uses the detailed shape for a single view, for a run result and for
    /// garravio_team_query_view_change.
    /// </summary>
    private static JObject TeamQueryViewOutput(bool details)
    {
        // These three keys appear in both shapes. id is a uuid string, and current is a full
        // revision record from TeamQueryViewRevisionOutput.
        var value = new JObject
        {
            ["id"] = Model(typeof(Guid)),
            ["current"] = TeamQueryViewRevisionOutput(),
            ["canManage"] = Model(typeof(bool))
        };
        // plan and history are added before Object runs, so they become required only in the
        // detailed shape.
        if (details)
        {
            // The plan schema comes from McpToolCatalog rather than from Model, so its shape is
            // defined there and not by a CLR type.
            value["plan"] = McpToolCatalog.TeamQueryViewPlanSchema();
            // history is an array that cannot be null and holds the same revision shape as
            // current. An empty array passes.
            value["history"] = new JObject
            {
                ["type"] = "array",
                ["items"] = TeamQueryViewRevisionOutput()
            };
        }
        // Object runs last, so the required list matches the keys present: three when details is
        // false and five when it is true.
        return Object(value);
    }

    /// <summary>
    /// Each revision requires all nine keys. ownerId and actorId are uuid strings, while the
    /// matching names are string-or-null. operation is limited to four strings. restoredFrom is
    /// long?, so it must be present but may be null.
    /// </summary>
    private static JObject TeamQueryViewRevisionOutput() => Object(new()
    {
        ["revision"] = Model(typeof(long)),
        ["name"] = Model(typeof(string)),
        ["ownerId"] = Model(typeof(Guid)),
        ["ownerName"] = Model(typeof(string)),
        ["actorId"] = Model(typeof(Guid)),
        ["actorName"] = Model(typeof(string)),
        ["changedUtc"] = Model(typeof(DateTime)),
        ["operation"] = new JObject
        {
            ["type"] = "string",
            ["enum"] = new JArray("create", "update", "transfer", "restore")
        },
        ["restoredFrom"] = Model(typeof(long?))
    });

    /// <summary>
    /// This is the root of the commit conditional chain. It starts allOf with the test-data-matrix
    /// apply conditional, and later builders add entries to it.
    /// </summary>
    private static JObject TestDataMatrixCommitOutput()
    {
        // The allOf built here is the array every later commit link extends, so it must stay a
        // JArray. For "project.test-data-matrix.apply", result.itemId is an integer and model must
        // fit TestDataMatrixApplyResult. The outer type object applies to every response
        // regardless of capabilityId.
        return new()
        {
            ["type"] = "object",
            ["allOf"] = new JArray(
                new JObject
                {
                    ["if"] = new JObject
                    {
                        ["properties"] = new JObject
                        {
                            ["data"] = new JObject
                            {
                                ["properties"] = new JObject { ["capabilityId"] = new JObject { ["const"] = "project.test-data-matrix.apply" } },
                                ["required"] = new JArray("capabilityId")
                            }
                        },
                        ["required"] = new JArray("data")
                    },
                    ["then"] = new JObject
                    {
                        ["properties"] = new JObject
                        {
                            ["data"] = Object(new()
                            {
                                ["capabilityId"] = Model(typeof(string)),
                                ["idempotentReplay"] = Model(typeof(bool)),
                                ["result"] = Object(new()
                                {
                                    ["entityType"] = Model(typeof(string)),
                                    ["itemId"] = Model(typeof(int)),
                                    ["message"] = Model(typeof(string)),
                                    ["model"] = Model(typeof(TestDataMatrixApplyResult))
                                })
                            })
                        }
                    }
                })
        };
    }

    /// <summary>
    /// This receives only the suffix after "garravio_test_data_set_". Every suffix not listed throws, so
    /// adding an operation with that prefix needs a case here.
    /// </summary>
    private static JObject TestDataSetOutput(string operation) => operation switch
    {
        "list" => Object(new()
        {
            ["items"] = Model(typeof(TestDataSet[]))
        }),
        "read" or "save" or "import_preview" => Model(typeof(global::SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData.TestDataSet)),
        "preview" or "apply" => Model(typeof(TestDataBindingPreview)),
        "binding" => Object(new()
        {
            ["binding"] = new JObject
            {
                ["oneOf"] = new JArray(
                    Model(typeof(TestDataBindingPreview)),
                    new JObject { ["type"] = "null" })
            }
        }),
        "export" => Object(new()
        {
            ["fileName"] = Model(typeof(string)),
            ["mimeType"] = Model(typeof(string)),
            ["contentBase64"] = new JObject { ["type"] = "string", ["contentEncoding"] = "base64" }
        }),
        "delete" => Object(new() { ["deleted"] = Model(typeof(bool)) }),
        "unbind" => Object(new() { ["unbound"] = Model(typeof(bool)) }),
        _ => throw new ArgumentOutOfRangeException(nameof(operation))
    };
    /// <summary>
    /// This starts from the derived model and narrows Scope and OpenReason to fixed string sets.
    /// </summary>
    private static JObject TestSelectionOutput()
    {
        // Model gives the base result schema. The two patches below change only enum keywords and
        // leave the derived types and required lists as they are.
        var output = Model(typeof(ProjectAiTestSelectionResult));
        // The path relies on Coverage and its Requirements items being object contracts with CLR
        // property names. If either is renamed, schema building throws here.
        var coverage = output["properties"]!["Coverage"]!["properties"]!;
        ((JObject)coverage["Scope"]!)["enum"] = new JArray("focus", "release-context", "project", "disabled");
        // The null entry is kept in the enum because OpenReason can be absent, and the enum check
        // would otherwise reject a null value.
        var reason = ((JObject)coverage["Requirements"]!["items"]!["properties"]!)["OpenReason"]!;
        // This enum replaces any enum Model derived for OpenReason. A value outside these four,
        // such as "other", fails.
        reason["enum"] = new JArray(
            JValue.CreateNull(),
            "not-selected",
            "no-visible-candidate",
            "candidate-limit");
        // Apart from the Scope and OpenReason enums, the returned schema is what Model derives for
        // ProjectAiTestSelectionResult.
        return output;
    }

}
