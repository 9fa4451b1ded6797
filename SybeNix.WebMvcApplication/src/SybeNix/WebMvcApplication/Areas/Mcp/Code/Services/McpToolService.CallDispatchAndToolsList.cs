/*
 * Routes an MCP tool call by name to its handler, once the caller's access context meets the
 * tool's project, admin and write-access requirements and the arguments pass the tool's input
 * schema. Call is the single entry point. It looks the tool up in the shared _catalog, runs the
 * checks in a fixed order, then tries two switch statements in turn, each ending in a prefix
 * route, before it fails. Most handlers live in other parts of this partial class or in injected
 * services. The handlers shown here build discovery answers and a license summary, each wrapped by
 * WithAgentHelp into a data plus agentHelp envelope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SybeNix.LicensingV05;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseModels;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    /// <summary>
    /// Validates and dispatches one tool call. It throws McpInvalidParamsException for an unknown
    /// name or bad arguments, UnauthorizedAccessException when the context lacks the required
    /// scope, and InvalidOperationException when the catalog knows the tool but no branch here
    /// handles it.
    /// </summary>
    public JObject Call(McpAccessContext context, string toolName, JObject arguments)
    {
        // The first lookup ignores the context, so a name the catalog does not know is reported as
        // invalid parameters, not as an access failure.
        McpToolDefinition tool = _catalog.GetTool(toolName);
        if (tool is null) throw new McpInvalidParamsException("Unknown MCP tool.");
        // The access checks run in a fixed order: project, then admin, then write access. A tool
        // that needs both project and admin scope reports the missing project scope first.
        if (tool.RequiresProject && !context.IsProject) throw new UnauthorizedAccessException($"Tool '{toolName}' requires project MCP authentication. Provide a project reference via X-GARRAVIO-Project-UniqueId/projectUniqueId or X-GARRAVIO-Project-Path/projectPath and use a project key or a global key with project access enabled.");
        if (tool.RequiresAdmin && !context.IsAdmin) throw new UnauthorizedAccessException($"Tool '{toolName}' requires a global MCP API key.");
        // The write-access check only runs for tools flagged RequiresWriteAccess. For those tools,
        // _catalog.IsAvailable decides from the context whether the caller may use them.
        if (tool.RequiresWriteAccess && !_catalog.IsAvailable(tool, context)) throw new UnauthorizedAccessException($"Tool '{toolName}' requires explicitly enabled project write access for at least one of its capabilities.");
        // The second lookup passes the context and replaces the definition fetched above.
        // Everything after this point, including schema validation, uses the context-specific
        // definition. A null result still rejects the call even after every flag check has passed.
        tool = _catalog.GetTool(toolName, context) ?? throw new UnauthorizedAccessException("Tool unavailable for this project.");
        // Arguments are checked against the schema before any handler runs, so handlers receive
        // arguments that already match the definition's InputSchema. RequiresProject is passed
        // along to the validator.
        McpInputSchemaValidator.Validate(tool.InputSchema, arguments, tool.RequiresProject);

        // Each exact match returns at once. Only names that match no label here reach the default
        // branch and, through it, the second switch.
        switch (toolName)
        {
            case "garravio_capabilities_list": return CapabilitiesList(context, arguments);
            case "garravio_capability_search": return CapabilitySearch(context, arguments);
            case "garravio_capability_get": return CapabilityGet(context, arguments);
            case "garravio_catalog_call": return CatalogCall(context, arguments);
            // This route takes no access context and always fixes includeUnsupported to false.
            case "garravio_entity_operation_coverage": return EntityOperationCoverage(arguments, includeUnsupported: false);
            case "garravio_usage_guide": return UsageGuide(context);
            // The boolean selects the variant inside the shared handler: preview passes true and
            // the list passes false.
            case "garravio_acceptance_invitation_preview": return AcceptanceInvitationRead(context, arguments, true);
            case "garravio_acceptance_invitations_list": return AcceptanceInvitationRead(context, arguments, false);
            // Grouped labels share one handler and pass the tool name through, so the handler
            // chooses the operation from the full name.
            case "garravio_exploratory_sessions_list":
            case "garravio_exploratory_evidence_read":
            case "garravio_exploratory_session_read":
                return ExploratoryRead(context, arguments, toolName);
            case "garravio_exploratory_finding_conversion_context": return FindingConversionContextRead(context, arguments);
            case "garravio_exploratory_finding_conversion_origin": return FindingConversionOriginRead(context, arguments);
            case "garravio_test_selection_read": return TestSelectionRead(context, arguments);
            case "garravio_regression_suite_preview":
            case "garravio_regression_suite_receipt":
            case "garravio_regression_suite_list":
            case "garravio_regression_suite_save":
                return RegressionSuiteCall(context, arguments, toolName);
            case "garravio_project_standards_lookup": return StandardsLookup(context, arguments);
            case "garravio_project_standards_preview": return StandardsPreview(context, arguments);
            case "garravio_project_standards_receipt": return StandardsReceipt(context, arguments);
            case "garravio_project_standards_imported": return StandardsImported(context, arguments);
            case "garravio_project_standards_origin": return StandardsOrigin(context, arguments);
            case "garravio_project_standards_compare": return StandardsCompare(context, arguments);
            // The read flag separates the two uses of ReleaseReviewRead: compare passes false and
            // snapshot read passes true.
            case "garravio_release_compare": return ReleaseReviewRead(context, arguments, false);
            case "garravio_release_snapshots_list": return ReleaseSnapshotsList(context, arguments);
            case "garravio_release_snapshot_read": return ReleaseReviewRead(context, arguments, true);
            case "garravio_release_evidence_package_attachments": return ReleaseEvidencePackage(context, arguments, false);
            case "garravio_release_evidence_package_export": return ReleaseEvidencePackage(context, arguments, true);
            case "garravio_release_gate_read": return ReleaseGateRead(context, arguments);
            case "garravio_release_jira_link": return ReleaseJiraLink(context, arguments);
            case "garravio_project_archive_export": return ProjectArchive(context, arguments, false);
            case "garravio_project_archive_import": return ProjectArchive(context, arguments, true);
            case "garravio_project_attachments_read": return ReadProjectAttachments(context, arguments);
            case "garravio_retest_create": return DashboardRetest(context, arguments);
            case "garravio_issue_create_from_result": return ResultIssue(context, arguments);
            // Create passes true and revoke passes false to the shared share-link handler.
            case "garravio_share_link_create": return StatusShareCall(context, arguments, true);
            case "garravio_share_link_revoke": return StatusShareCall(context, arguments, false);
            case "garravio_status_report_schedule_read":
            case "garravio_status_report_schedule_stop":
            case "garravio_status_report_schedule_set":
                return StatusReportCall(context, arguments, toolName);
            case "garravio_library_quick_capture": return LibraryQuickCapture(context, arguments);
            case "garravio_ai_automation_draft_create": return AutomationDraft(context, arguments);
            case "garravio_library_similar_cases_read": return SimilarCasesRead(context, arguments);
            case "garravio_library_merge_cases": return MergeLibraryCases(context, arguments);
            case "garravio_library_bulk_update": return LibraryBulkUpdate(context, arguments);
            case "garravio_requirements_external_preview": return RequirementTicketImport(context, arguments, false);
            case "garravio_requirements_external_apply": return RequirementTicketImport(context, arguments, true);
            case "garravio_trash_read": return Trash(context, arguments, false);
            case "garravio_trash_restore": return Trash(context, arguments, true);
            case "garravio_comment_add": return Comment(context, arguments, true);
            case "garravio_comment_read": return Comment(context, arguments, false);
            case "garravio_notification_channels_read": return ReadNotificationChannels(context);
            case "garravio_notifications_read": return Notifications(context, arguments, false);
            case "garravio_notifications_mark_read": return Notifications(context, arguments, true);
            case "garravio_library_retest": return LibraryRetest(context, arguments);
            case "garravio_guest_tester_read":
            case "garravio_guest_tester_invite":
            case "garravio_guest_tester_revoke":
                return GuestTesterCall(context, arguments, toolName);
            case "garravio_run_handover": return HandoverRun(context, arguments);
            case "garravio_run_assign": return AssignRunCases(context, arguments);
            // These four routes receive only context.ProjectAccess, not the whole context, so
            // their handlers see just the project access part.
            case "garravio_run_workload_read": return ReadRunWorkload(context.ProjectAccess, arguments);
            case "garravio_retest_ready_read": return ReadRetestReady(context.ProjectAccess, arguments);
            case "garravio_coverage_matrix_read": return ReadCoverageMatrix(context.ProjectAccess, arguments);
            case "garravio_my_work_read": return ReadMyWork(context.ProjectAccess);
            case "garravio_test_prerequisites_read": return ReadPrerequisites(context, arguments);
            case "garravio_project_planning_tree_read": return ReadPlanningTree(context, arguments);
            case "garravio_tools_list": return ToolsList(context);
            case "garravio_mcp_search": return Search(context, arguments);
            case "garravio_admin_license_get": return AdminLicenseGet(context);
            // This case is handled inline. The result is the bare object with xlsxPreviewMode as
            // the enum's name, without the data and agentHelp envelope that WithAgentHelp gives
            // the other handlers shown here.
            case "garravio_admin_office_preview_settings_get":
                var appearance = new AdminSettingsManager().GetAppearance();
                return new JObject {["xlsxPreviewMode"] = appearance.XlsxPreviewMode.ToString()};
            case "garravio_query_plan_run": return RunQueryPlan(context, arguments);
            case "garravio_team_query_view_run":
            case "garravio_team_query_views_list":
            case "garravio_team_query_view_change":
                return TeamQueryViewCall(context, arguments, toolName);
            // These routes delegate straight to injected services, passing the project access and
            // the validated arguments.
            case "garravio_project_query": return _projectKnowledgeService.Query(context.ProjectAccess, arguments);
            case "garravio_project_content_search": return _projectKnowledgeService.SearchContent(context.ProjectAccess, arguments);
            case "garravio_project_answer_challenge": return _projectKnowledgeService.ChallengeAnswer(context.ProjectAccess, arguments);
            case "garravio_project_test_library_export": return _testLibraryExportService.Export(context.ProjectAccess, arguments);
            case "garravio_project_requirement_word_export": return RequirementWordExport(context, arguments);
            case "garravio_vendor_migration_result_run_read": return ReadVendorResultRun(context, arguments);
            // The first flag selects apply over preview and the second selects background
            // execution. For example, "garravio_vendor_migration_background_apply" passes true,
            // true.
            case "garravio_vendor_migration_preview": return VendorMigrationCall(context, arguments, false, false);
            case "garravio_vendor_migration_apply": return VendorMigrationCall(context, arguments, true, false);
            case "garravio_vendor_migration_background_preview": return VendorMigrationCall(context, arguments, false, true);
            case "garravio_vendor_migration_background_apply": return VendorMigrationCall(context, arguments, true, true);
            default:
                // This prefix route is only reached after the exact case labels above fail to
                // match. The explicit background preview and apply names therefore never get here.
                // For a name like "garravio_vendor_migration_background_status", the suffix passed on
                // is "status".
                if (toolName.StartsWith("garravio_vendor_migration_background_", StringComparison.Ordinal)) return VendorImportOperation(context, arguments, toolName.Substring("garravio_vendor_migration_background_".Length));
                // Leaves the first switch without returning, so control falls through to the
                // second switch with the same tool name.
                break;
        }

        // The second switch maps many names onto shared handlers with a literal operation string.
        // For example, "garravio_ci_commit" passes "commit" to CiIntegrationCall.
        switch (toolName)
        {
            case "garravio_automation_import_read": return AutomationImportCall(context, arguments, "read");
            case "garravio_automation_import_inbox": return AutomationImportCall(context, arguments, "inbox");
            case "garravio_ci_connections": return CiIntegrationCall(context, arguments, "connections");
            case "garravio_ci_status": return CiIntegrationCall(context, arguments, "status");
            case "garravio_ci_start": return CiIntegrationCall(context, arguments, "start");
            case "garravio_ci_refresh": return CiIntegrationCall(context, arguments, "refresh");
            case "garravio_ci_preview": return CiIntegrationCall(context, arguments, "preview");
            case "garravio_ci_repreview": return CiIntegrationCall(context, arguments, "repreview");
            case "garravio_ci_receipt": return CiIntegrationCall(context, arguments, "receipt");
            case "garravio_ci_commit": return CiIntegrationCall(context, arguments, "commit");
            case "garravio_ci_discard": return CiIntegrationCall(context, arguments, "discard");
            case "garravio_automation_import_preview": return AutomationImportCall(context, arguments, "preview");
            case "garravio_automation_import_commit": return AutomationImportCall(context, arguments, "commit");
            case "garravio_automation_import_project_mapping": return AutomationImportCall(context, arguments, "project_mapping");
            case "garravio_release_evidence_read": return ReleaseEvidence(context, arguments, "read");
            case "garravio_release_evidence_configure": return ReleaseEvidence(context, arguments, "configure");
            case "garravio_release_evidence_observe": return ReleaseEvidence(context, arguments, "observe");
            case "garravio_release_overview_read": return ReleaseOverviewRead(context, arguments);
            case "garravio_release_overview_export": return ReleaseOverviewExport(context, arguments);
            case "garravio_library_health_read": return LibraryHealthRead(context, arguments);
            case "garravio_test_stability_read": return TestStabilityRead(context, arguments);
            case "garravio_test_stability_triage_save": return TestStabilityTriageSave(context, arguments);
            case "garravio_result_feedback_read": return ResultFeedbackCall(context, arguments, "read");
            case "garravio_test_run_data_rows_read": return ReadTestRunDataRows(context, arguments);
            case "garravio_result_feedback_preview": return ResultFeedbackCall(context, arguments, "preview");
            case "garravio_result_feedback_export": return ResultFeedbackCall(context, arguments, "export");
            case "garravio_ldap_role_rules_get": return LdapRoleRules(context, arguments, "get");
            case "garravio_ldap_import_run": return LdapRoleRules(context, arguments, "run");
            case "garravio_ldap_role_rules_save": return LdapRoleRules(context, arguments, "save");
            case "garravio_ldap_role_rules_preview": return LdapRoleRules(context, arguments, "preview");
            case "garravio_project_attachment_stage": return ProjectAttachmentStage(context, arguments);
            case "garravio_project_action_context": return ProjectActionContext(context, arguments);
            case "garravio_project_action_prepare": return ProjectActionPrepare(context, arguments);
            case "garravio_project_action_commit": return ProjectActionCommit(context, arguments);
            case "garravio_ai_workbenches_describe": return WorkbenchesDescribe(context, arguments);
            case "garravio_ai_workbench_prepare": return WorkbenchPrepare(context, arguments);
            case "garravio_ai_workbench_result_get": return WorkbenchResultGet(context, arguments);
            case "garravio_quality_lenses_list": return QualityLensesList(context);
            case "garravio_quality_lens_get": return QualityLensGet(context, arguments);
            case "garravio_quality_lens_refresh": return QualityLensRefresh(context, arguments);
            case "garravio_quality_flight_recorder_list": return QualityFlightRecorderList(context, arguments);
            case "garravio_quality_flight_snapshot_get": return QualityFlightSnapshotGet(context, arguments);
            case "garravio_quality_flight_snapshot_capture": return QualityFlightSnapshotCapture(context, arguments);
            case "garravio_quality_flight_snapshots_compare": return QualityFlightSnapshotsCompare(context, arguments);
            case "garravio_project_glossary_list": return ProjectGlossaryList(context, arguments);
            case "garravio_project_glossary_resolve": return ProjectGlossaryResolve(context, arguments);
            case "garravio_project_reusable_test_steps": return ReusableTestSteps(context, arguments);
            case "garravio_project_test_case_versions": return TestCaseVersions(context, arguments);
            case "garravio_project_test_data_matrix": return TestDataMatrix(context, arguments);
            // All five baseline names share one handler, which chooses its behaviour from the full
            // tool name.
            case "garravio_library_baseline_asset":
            case "garravio_library_baseline_options":
            case "garravio_library_baseline_compare":
            case "garravio_library_baseline_list":
            case "garravio_library_baseline_read":
                return LibraryBaselineRead(context, arguments, toolName);
            // Source options pass false and the full read passes true.
            case "garravio_change_impact_source_options": return ChangeImpactRead(context, arguments, false);
            case "garravio_change_impact_read": return ChangeImpactRead(context, arguments, true);
            case "garravio_project_knowledge_guidelines_list": return ProjectKnowledgeGuidelinesList(context, arguments);
            case "garravio_project_knowledge_guideline_get": return ProjectKnowledgeGuidelineGet(context, arguments);
            case "garravio_ai_investigation_plan": return InvestigationPlan(context, arguments);
            case "garravio_ai_investigation_start": return InvestigationStart(context, arguments);
            case "garravio_ai_investigation_status_get": return InvestigationStatusGet(context, arguments);
            case "garravio_ai_investigation_advance": return InvestigationAdvance(context, arguments);
            case "garravio_ai_investigation_result_get": return InvestigationResultGet(context, arguments);
            case "garravio_ai_investigation_cancel": return InvestigationCancel(context, arguments);
            case "garravio_question_packs_list": return QuestionPacksList(context);
            case "garravio_question_pack_run": return QuestionPackRun(context, arguments);
            default:
                // The prefix is only tried after all exact names in this switch have missed. The
                // remainder after the prefix becomes the operation name: "garravio_test_data_set_list"
                // passes "list".
                if (toolName.StartsWith("garravio_test_data_set_", StringComparison.Ordinal)) return TestDataSetCall(context, arguments, toolName.Substring("garravio_test_data_set_".Length));
                // Reached only when both catalog lookups succeeded but no exact name or prefix in
                // either switch matched. The catalog and this dispatch then disagree about the
                // tool.
                throw new InvalidOperationException($"Tool '{toolName}' is registered but has no implementation.");
        }
    }

    /// <summary>
    /// Builds a static guide for the caller's scope: server purpose, how to authenticate globally
    /// or per project, and a first workflow. The scope and legacy-key values are the only parts
    /// that depend on the context.
    /// </summary>
    private JObject UsageGuide(McpAccessContext context)
    {
        // currentScope is "admin+project" when the context is both admin and project, "project"
        // when it is only project, and "admin" otherwise. legacyAdminApiKeyAccepted reports the
        // context's IsLegacyAdminKey flag.
        JObject data = new()
        {
            ["server"] = new JObject
            {
                ["name"] = "SybeNix Management MCP",
                ["purpose"] = "Expose selected global and project SybeNix Management functions to coding agents through MCP/JSON-RPC.",
                ["currentScope"] = context != null && context.IsAdmin && context.IsProject
                    ? "admin+project"
                    : context.IsProject ? "project" : "admin"
            },
            ["authentication"] = new JObject
            {
                ["globalAdmin"] = "Send a global MCP API key as Authorization: Bearer <key>.",
                ["project"] = "Send a project user MCP API key plus a project reference: X-GARRAVIO-Project-UniqueId/projectUniqueId or X-GARRAVIO-Project-Path/projectPath. The key inherits that user's project roles and permissions.",
                ["globalAdminProjectAccess"] = "A global MCP API key with project access enabled can also provide projectUniqueId or projectPath per call and is evaluated as an active administrator user in that project.",
                ["legacyAdminApiKeyAccepted"] = context.IsLegacyAdminKey
            },
            ["recommendedWorkflow"] = new JArray
            {
                "Call garravio_tools_list for the current authentication scope.",
                "Use garravio_mcp_search with task words before assuming a tool name.",
                "For smoke-test generation, call garravio_project_test_library_export with includePlainText=true."
            },
            ["firstProjectTool"] = "garravio_project_test_library_export"
        };
        // The same envelope as every shown discovery answer: the guide under data and the help
        // metadata under agentHelp.
        return WithAgentHelp(data, new McpAgentHelp
        {
            Description = "Built-in AGENTS-style guide for MCP clients.",
            RecommendedNextSteps = new[] { "Call garravio_tools_list or garravio_mcp_search." },
            RelatedFunctions = new[] { "garravio_tools_list", "garravio_mcp_search", "garravio_project_test_library_export" },
            BestPractices = new[] { "Keep project and admin keys separate.", "Treat exported test-library data as permission-filtered project data." }
        });
    }

    /// <summary>
    /// Lists the catalog tools returned for this context, each turned into its catalog item. The
    /// result can therefore differ between a project key and a global key.
    /// </summary>
    private JObject ToolsList(McpAccessContext context)
    {
        // _catalog.GetTools applies the context filter, so tools the caller may not use are
        // expected to be left out before projection.
        JObject data = new() { ["tools"] = new JArray(_catalog.GetTools(context).Select(t => t.ToCatalogItem())) };
        return WithAgentHelp(data, new McpAgentHelp
        {
            Description = "Curated MCP tool catalog for the current authentication scope.",
            RecommendedNextSteps = new[] { "Call the matching tool with arguments matching its inputSchema." },
            RelatedFunctions = new[] { "garravio_mcp_search", "garravio_usage_guide" },
            BestPractices = new[] { "Prefer read-only tools for discovery before calling future mutating tools." }
        });
    }

    /// <summary>
    /// Searches the catalog for tools matching the query, limited and filtered by the caller's
    /// context, and echoes the query in the result.
    /// </summary>
    private JObject Search(McpAccessContext context, JObject arguments)
    {
        // A missing query yields null, which is passed to the catalog search unchanged and echoed
        // back as null.
        string query = arguments["query"]?.Value<string>();
        // The limit falls back to 10 when the argument is absent or JSON null. For example,
        // {"query":"release"} searches with limit 10.
        int limit = arguments["limit"]?.Value<int?>() ?? 10;
        // Ranking, matching and any clamping of the limit happen inside _catalog.Search, which
        // also receives the context for filtering.
        IReadOnlyList<McpToolDefinition> matches = _catalog.Search(query, limit, context);
        JObject data = new() { ["query"] = query, ["matches"] = new JArray(matches.Select(t => t.ToCatalogItem())) };
        return WithAgentHelp(data, new McpAgentHelp
        {
            Description = "Search results over MCP tools, endpoints, and agent help metadata.",
            RecommendedNextSteps = new[] { "Read inputSchema and agentHelp before calling a returned tool." },
            RelatedFunctions = new[] { "garravio_tools_list" },
            BestPractices = new[] { "Use task nouns and domain terms rather than full sentences for best results." }
        });
    }

    /// <summary>
    /// Reports the stored license number, whether one is present, whether it could be parsed, and
    /// its expiry and user limit when parsing succeeded.
    /// </summary>
    private static JObject AdminLicenseGet(McpAccessContext context)
    {
        // The settings are read through a new manager instance on every call, so each call sees
        // the stored settings at that moment.
        SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseModels.AdminSettingsDatabaseModel settings = new AdminSettingsManager().GetSettings();
        // Extraction is skipped for a blank or whitespace license number, which leaves content
        // null.
        SybeNix.LicensingV05.LicenseKeyContent content = string.IsNullOrWhiteSpace(settings.LicenseNumber)
            ? null
            : SybeNix.LicensingV05.LicensingManager.ExtractLicenseKey(settings.LicenseNumber, false);
        // isPresent and isValid are derived separately. A non-blank number whose extraction
        // returns null gives isPresent true and isValid false. An empty number gives false for
        // both.
        JObject data = new()
        {
            ["licenseNumber"] = settings.LicenseNumber,
            ["isPresent"] = !string.IsNullOrWhiteSpace(settings.LicenseNumber),
            ["isValid"] = content != null
        };
        // The null-conditional access leaves expiresAt and maxUsers as JSON null whenever no
        // license content was extracted.
        data["expiresAt"] = content?.LicenseExpireDate;
        data["maxUsers"] = content?.MaxUsers;
        // Repeats the context's legacy-key flag so the caller can tell how the request was
        // authenticated.
        data["authenticatedWithLegacyAdminApiKey"] = context.IsLegacyAdminKey;
        return WithAgentHelp(data, new McpAgentHelp
        {
            Description = "Read-only global license information from the admin settings store.",
            RecommendedNextSteps = new[] { "Use the Admin web UI for license changes in this MVP." },
            RelatedFunctions = new[] { "garravio_usage_guide" },
            BestPractices = new[] { "Avoid copying license numbers into public issue trackers or logs." }
        });
    }

    /// <summary>
    /// Wraps every discovery payload shown here in the same two-field envelope, with agentHelp
    /// serialized through JObject.FromObject. Callers therefore find results under data and
    /// guidance under agentHelp.
    /// </summary>
    private static JObject WithAgentHelp(JObject data, McpAgentHelp agentHelp)
    {
        return new JObject
        {
            ["data"] = data,
            ["agentHelp"] = JObject.FromObject(agentHelp)
        };
    }

}
