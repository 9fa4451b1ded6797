/*
 * Holds the string ids of the project actions the assistant can reach, plus the enums that
 * classify those actions. Most ids sit in AiCapabilityIds and the rest in small per-feature
 * classes below it. Every id is a dotted value that starts with project, followed by segments
 * naming the area, and the last segment usually names the action. The enums describe an action by
 * its entity operation, its coverage, access mode, risk class, implementation status and the
 * surfaces that expose it. All members are constants with no behaviour, so callers depend only on
 * their values.
 */
#nullable disable

namespace RuntimeWebMain.AI.Capabilities;

/// <summary>
/// Stable string identifiers for project actions exposed to the assistant; the ids are values that
/// are compared, so renaming a constant is harmless but changing its string breaks every caller
/// that matches on it.
/// </summary>
public static class AiCapabilityIds {
    /// <summary>
    /// These ids start with project.release-review even though the constant names say acceptance
    /// invitation.
    /// </summary>
    public const string AcceptanceInvitationRead = "project.release-review.invitation-read";
    /// <summary>
    /// Like the read id, this one sits under project.release-review, next to ReleaseReviewRead and
    /// the other release-review ids further down.
    /// </summary>
    public const string AcceptanceInvitationRevoke = "project.release-review.invitation-revoke";
    /// <summary>
    /// This id must stay equal to AiAnswerPassportContract.CapabilityId, which repeats the same
    /// literal.
    /// </summary>
    public const string ProjectKnowledgeQuery = "project.knowledge.query";
    /// <summary>
    /// Content search is a separate value from ProjectKnowledgeQuery, although both sit under
    /// project.knowledge. An exact string match tells them apart, while a prefix match on
    /// project.knowledge takes both.
    /// </summary>
    public const string ProjectContentSearch = "project.knowledge.content-search";
    /// <summary>
    /// The other library actions, import among them, use the same project.test-library area further
    /// down.
    /// </summary>
    public const string ProjectTestLibraryExport = "project.test-library.export";
    /// <summary>
    /// Preparation ids for the AI workbench all carry the ai-workbench segment and a prepare
    /// suffix.
    /// </summary>
    public const string RequirementReviewPrepare = "project.ai-workbench.requirement-review.prepare";
    public const string TestCaseReviewPrepare = "project.ai-workbench.test-case-review.prepare";
    /// <summary>
    /// The constant name says RequirementTestGeneration, but the id segment is only
    /// test-generation.
    /// </summary>
    public const string RequirementTestGenerationPrepare = "project.ai-workbench.test-generation.prepare";
    public const string TestDesignPrepare = "project.ai-workbench.test-design.prepare";
    public const string TestSelectionPrepare = "project.ai-workbench.test-selection.prepare";
    public const string TestPlanningPrepare = "project.ai-workbench.test-planning.prepare";
    /// <summary>
    /// The quality-lens, glossary and knowledge-guideline groups each follow the read, create,
    /// update, delete pattern, and glossary adds import.
    /// </summary>
    public const string QualityLensRead = "project.quality-lens.read";
    public const string QualityLensCreate = "project.quality-lens.create";
    public const string QualityLensUpdate = "project.quality-lens.update";
    public const string QualityLensDelete = "project.quality-lens.delete";
    public const string ProjectGlossaryRead = "project.glossary.read";
    public const string ProjectGlossaryCreate = "project.glossary.create";
    public const string ProjectGlossaryUpdate = "project.glossary.update";
    public const string ProjectGlossaryDelete = "project.glossary.delete";
    public const string ProjectGlossaryImport = "project.glossary.import";
    public const string KnowledgeGuidelineRead = "project.knowledge-guideline.read";
    public const string KnowledgeGuidelineCreate = "project.knowledge-guideline.create";
    public const string KnowledgeGuidelineUpdate = "project.knowledge-guideline.update";
    public const string KnowledgeGuidelineDelete = "project.knowledge-guideline.delete";
    /// <summary>
    /// Investigation is a single run id under its own ai-investigation segment, apart from the
    /// ai-workbench prepare ids.
    /// </summary>
    public const string InvestigationRun = "project.ai-investigation.run";
    /// <summary>
    /// Test units and test cases share the create, update, copy, move, reorder, delete set. The
    /// same six actions repeat for requirement folders, documents and chapters, test containers and
    /// test plans, and containers and plans add archive and restore.
    /// </summary>
    public const string TestUnitCreate = "project.test-unit.create";
    public const string TestUnitUpdate = "project.test-unit.update";
    public const string TestUnitCopy = "project.test-unit.copy";
    public const string TestUnitMove = "project.test-unit.move";
    public const string TestUnitReorder = "project.test-unit.reorder";
    public const string TestUnitDelete = "project.test-unit.delete";
    public const string TestCaseCreate = "project.test-case.create";
    public const string TestCaseUpdate = "project.test-case.update";
    public const string TestCaseCopy = "project.test-case.copy";
    public const string TestCaseMove = "project.test-case.move";
    public const string TestCaseReorder = "project.test-case.reorder";
    public const string TestCaseDelete = "project.test-case.delete";
    /// <summary>
    /// These three act on parts of a test case and carry an extra segment between test-case and the
    /// action, so matching on project.test-case.update does not catch them.
    /// </summary>
    public const string TestCaseVariantsReplace = "project.test-case.variants.replace";
    public const string TestCaseVariantTextsUpdate = "project.test-case.variant-texts.update";
    public const string TestCaseQuickRowsReplace = "project.test-case.quick-rows.replace";
    /// <summary>
    /// Promoted attributes for library cases are addressed under test-library rather than
    /// test-case.
    /// </summary>
    public const string TestLibraryPromotedAttributesUpdate = "project.test-library.promoted-attributes.update";
    /// <summary>
    /// Quick capture, automation draft, similar cases, bulk update and merge all sit under
    /// project.test-library. The automation draft id nests a further automation-draft segment
    /// before create.
    /// </summary>
    public const string LibraryQuickCapture = "project.test-library.quick-capture";
    public const string AutomationDraftCreate = "project.test-library.automation-draft.create";
    public const string LibrarySimilarCasesRead = "project.test-library.similar-cases.read";
    public const string LibraryBulkUpdate = "project.test-library.bulk-update";
    public const string LibraryMergeCases = "project.test-library.merge-cases";
    /// <summary>
    /// Trash has only read and restore ids in this class.
    /// </summary>
    public const string TrashRead = "project.trash.read";
    public const string TrashRestore = "project.trash.restore";
    /// <summary>
    /// The comments segment is plural, unlike the singular entity segments most other ids use.
    /// </summary>
    public const string CommentRead = "project.comments.read";
    public const string CommentAdd = "project.comments.add";
    /// <summary>
    /// Notification ids use the plural notifications segment, and channels.read nests one level
    /// deeper than read and mark-read.
    /// </summary>
    public const string NotificationChannelsRead = "project.notifications.channels.read";
    public const string NotificationsRead = "project.notifications.read";
    public const string NotificationsMarkRead = "project.notifications.mark-read";
    /// <summary>
    /// This retest id is under test-library, while RetestCreate further down uses its own
    /// project.retest segment.
    /// </summary>
    public const string LibraryRetest = "project.test-library.retest";
    public const string TestLibraryObjectAttributesApply = "project.test-library.object-attributes.apply";
    public const string ProjectTestLibraryImportFromProject = "project.test-library.import-from-project";
    /// <summary>
    /// Requirement links are created and deleted under project.test-case, so they belong to the
    /// test-case area rather than a requirement one.
    /// </summary>
    public const string TestCaseRequirementLinkCreate = "project.test-case.requirement-link.create";
    public const string TestCaseRequirementLinkDelete = "project.test-case.requirement-link.delete";
    /// <summary>
    /// Together with the invitation ids at the top of the class, these share the one
    /// project.release-review prefix.
    /// </summary>
    public const string ReleaseReviewRead = "project.release-review.read";
    public const string ReleaseReviewEvidencePackage = "project.release-review.evidence-package";
    /// <summary>
    /// The constant name follows the id segment jira-link, which is an integration name in plain
    /// use.
    /// </summary>
    public const string ReleaseReviewJiraLink = "project.release-review.jira-link";
    /// <summary>
    /// Snapshot creation and decision records use hyphenated actions (snapshot-create,
    /// decision-record) instead of a separate entity segment.
    /// </summary>
    public const string ReleaseSnapshotCreate = "project.release-review.snapshot-create";
    public const string ReleaseDecisionRecord = "project.release-review.decision-record";
    /// <summary>
    /// Attachment ids exist per owner: project-level here, then test-case, requirement, test-result
    /// and planning sets below, each with its own prefix. One kind of attachment action therefore
    /// has several ids.
    /// </summary>
    public const string ProjectAttachmentRead = "project.attachment.read";
    public const string ProjectAttachmentUpload = "project.attachment.upload";
    public const string ProjectAttachmentUpdate = "project.attachment.update";
    public const string ProjectAttachmentDelete = "project.attachment.delete";
    /// <summary>
    /// Retest-ready and prerequisites sit under project.test-execution, while my-work has its own
    /// area segment.
    /// </summary>
    public const string RetestReadyRead = "project.test-execution.retest-ready.read";
    public const string MyWorkRead = "project.my-work.read";
    public const string TestPrerequisiteRead = "project.test-execution.prerequisites.read";
    /// <summary>
    /// Dependency ids use set-rule where other groups use update, alongside create, reorder and
    /// delete.
    /// </summary>
    public const string TestCaseDependencySetRule = "project.test-case.dependency.set-rule";
    public const string TestCaseDependencyCreate = "project.test-case.dependency.create";
    public const string TestCaseDependencyReorder = "project.test-case.dependency.reorder";
    public const string TestCaseDependencyDelete = "project.test-case.dependency.delete";
    public const string TestCaseAttachmentUpload = "project.test-case.attachment.upload";
    public const string TestCaseAttachmentUpdate = "project.test-case.attachment.update";
    public const string TestCaseAttachmentDelete = "project.test-case.attachment.delete";
    public const string RequirementFolderCreate = "project.requirement-folder.create";
    public const string RequirementFolderUpdate = "project.requirement-folder.update";
    public const string RequirementFolderCopy = "project.requirement-folder.copy";
    public const string RequirementFolderMove = "project.requirement-folder.move";
    public const string RequirementFolderReorder = "project.requirement-folder.reorder";
    public const string RequirementFolderDelete = "project.requirement-folder.delete";
    public const string RequirementDocumentCreate = "project.requirement-document.create";
    public const string RequirementDocumentUpdate = "project.requirement-document.update";
    public const string RequirementDocumentCopy = "project.requirement-document.copy";
    public const string RequirementDocumentMove = "project.requirement-document.move";
    public const string RequirementDocumentReorder = "project.requirement-document.reorder";
    public const string RequirementDocumentDelete = "project.requirement-document.delete";
    public const string RequirementChapterCreate = "project.requirement-chapter.create";
    public const string RequirementChapterUpdate = "project.requirement-chapter.update";
    public const string RequirementChapterCopy = "project.requirement-chapter.copy";
    public const string RequirementChapterMove = "project.requirement-chapter.move";
    public const string RequirementChapterReorder = "project.requirement-chapter.reorder";
    public const string RequirementChapterDelete = "project.requirement-chapter.delete";
    /// <summary>
    /// Requirement attachments put a dot between requirement and attachment, unlike the hyphenated
    /// requirement-folder style above.
    /// </summary>
    public const string RequirementAttachmentUpload = "project.requirement.attachment.upload";
    public const string RequirementAttachmentUpdate = "project.requirement.attachment.update";
    public const string RequirementAttachmentDelete = "project.requirement.attachment.delete";
    /// <summary>
    /// Word import and word export both live under project.requirement; the export sits further
    /// down beside the coverage matrix.
    /// </summary>
    public const string RequirementWordImport = "project.requirement.word-import";
    /// <summary>
    /// Automation import is split into separate read, inbox, preview, commit and project-mapping
    /// ids, and each is its own value to match.
    /// </summary>
    public const string AutomationImportRead = "project.automation-import.read";
    public const string AutomationImportInbox = "project.automation-import.inbox";
    public const string AutomationImportPreview = "project.automation-import.preview";
    public const string AutomationImportCommit = "project.automation-import.commit";
    public const string AutomationImportProjectMapping = "project.automation-import.project-mapping";
    /// <summary>
    /// Release overview has read and export ids only.
    /// </summary>
    public const string ReleaseOverviewRead = "project.release-overview.read";
    public const string ReleaseOverviewExport = "project.release-overview.export";
    public const string RequirementWordExport = "project.requirement.word-export";
    public const string RequirementCoverageMatrixRead = "project.requirement.coverage-matrix.read";
    /// <summary>
    /// These two ids use the plural segment requirements, while most requirement ids above use the
    /// singular.
    /// </summary>
    public const string RequirementExternalPreview = "project.requirements.external-preview";
    public const string RequirementExternalApply = "project.requirements.external-apply";
    public const string TestContainerCreate = "project.test-container.create";
    public const string TestContainerUpdate = "project.test-container.update";
    public const string TestContainerCopy = "project.test-container.copy";
    public const string TestContainerMove = "project.test-container.move";
    public const string TestContainerReorder = "project.test-container.reorder";
    public const string TestContainerDelete = "project.test-container.delete";
    public const string TestContainerArchive = "project.test-container.archive";
    public const string TestContainerRestore = "project.test-container.restore";
    public const string TestPlanCreate = "project.test-plan.create";
    public const string TestPlanUpdate = "project.test-plan.update";
    public const string TestPlanCopy = "project.test-plan.copy";
    public const string TestPlanMove = "project.test-plan.move";
    public const string TestPlanReorder = "project.test-plan.reorder";
    public const string TestPlanDelete = "project.test-plan.delete";
    public const string TestPlanArchive = "project.test-plan.archive";
    public const string TestPlanRestore = "project.test-plan.restore";
    /// <summary>
    /// Predefined test environments have create, update, reorder and delete but no copy or move id.
    /// The three updates that follow each use a different segment.
    /// </summary>
    public const string PredefinedTestEnvironmentCreate = "project.predefined-test-environment.create";
    public const string PredefinedTestEnvironmentUpdate = "project.predefined-test-environment.update";
    public const string PredefinedTestEnvironmentReorder = "project.predefined-test-environment.reorder";
    public const string PredefinedTestEnvironmentDelete = "project.predefined-test-environment.delete";
    public const string TestEnvironmentUpdate = "project.test-environment.update";
    public const string TestEnvironmentPolicyUpdate = "project.test-environment-policy.update";
    public const string AllowedTestEnvironmentsUpdate = "project.allowed-test-environments.update";
    /// <summary>
    /// Planned test units and cases take update, copy, move, reorder and delete, and this class has
    /// no create id for either.
    /// </summary>
    public const string PlannedTestUnitUpdate = "project.planned-test-unit.update";
    public const string PlannedTestUnitCopy = "project.planned-test-unit.copy";
    public const string PlannedTestUnitMove = "project.planned-test-unit.move";
    public const string PlannedTestUnitReorder = "project.planned-test-unit.reorder";
    public const string PlannedTestUnitDelete = "project.planned-test-unit.delete";
    public const string PlannedTestCaseUpdate = "project.planned-test-case.update";
    public const string PlannedTestCaseCopy = "project.planned-test-case.copy";
    public const string PlannedTestCaseMove = "project.planned-test-case.move";
    public const string PlannedTestCaseReorder = "project.planned-test-case.reorder";
    public const string PlannedTestCaseDelete = "project.planned-test-case.delete";
    /// <summary>
    /// These are the two ids that take planning content from the library: one adds content, the
    /// other synchronizes a planned case.
    /// </summary>
    public const string PlannedTestContentAddFromLibrary = "project.planned-test-content.add-from-library";
    public const string PlannedTestCaseSynchronizeFromLibrary = "project.planned-test-case.synchronize-from-library";
    /// <summary>
    /// Here the segment is planned-test-case-variant followed by texts.update, unlike the
    /// variant-texts form used for library test cases.
    /// </summary>
    public const string PlannedTestCaseVariantTextsUpdate = "project.planned-test-case-variant.texts.update";
    /// <summary>
    /// The other planned variant ids repeat the planned-test-case-variant segment and put
    /// quick-rows or promoted-attributes before the action.
    /// </summary>
    public const string PlannedTestCaseVariantQuickRowsReplace = "project.planned-test-case-variant.quick-rows.replace";
    public const string PlannedTestCaseVariantPromotedAttributesUpdate = "project.planned-test-case-variant.promoted-attributes.update";
    /// <summary>
    /// RetestCreate uses the project.retest segment, not test-run like TestRunCreate.
    /// </summary>
    public const string RetestCreate = "project.retest.create";
    public const string TestRunCreate = "project.test-run.create";
    /// <summary>
    /// Regression suites have read, save and run-create, and run-create lives under
    /// regression-suite, not test-run.
    /// </summary>
    public const string RegressionSuiteRead = "project.regression-suite.read";
    public const string RegressionSuiteSave = "project.regression-suite.save";
    /// <summary>
    /// Team query views use a plural segment and a single change id instead of create, update and
    /// delete.
    /// </summary>
    public const string TeamQueryViewRead = "project.team-query-views.read";
    public const string TeamQueryViewChange = "project.team-query-views.change";
    public const string RegressionSuiteRunCreate = "project.regression-suite.run-create";
    /// <summary>
    /// Reading data rows nests under test-run.
    /// </summary>
    public const string TestRunDataRowsRead = "project.test-run.data-rows.read";
    /// <summary>
    /// Share links have create and revoke only.
    /// </summary>
    public const string ShareLinkCreate = "project.share-link.create";
    public const string ShareLinkRevoke = "project.share-link.revoke";
    /// <summary>
    /// Status report schedules use set and stop instead of the create, update, delete wording used
    /// elsewhere.
    /// </summary>
    public const string StatusReportScheduleRead = "project.status-report-schedule.read";
    public const string StatusReportScheduleSet = "project.status-report-schedule.set";
    public const string StatusReportScheduleStop = "project.status-report-schedule.stop";
    /// <summary>
    /// Guest tester ids pair invite with revoke, as the share-link ids pair create with revoke.
    /// </summary>
    public const string GuestTesterRead = "project.guest-tester.read";
    public const string GuestTesterInvite = "project.guest-tester.invite";
    public const string GuestTesterRevoke = "project.guest-tester.revoke";
    /// <summary>
    /// Handover, assign and workload all nest under project.test-run, beside update, clone, finish,
    /// reopen and delete.
    /// </summary>
    public const string RunHandover = "project.test-run.handover";
    public const string RunAssign = "project.test-run.assign";
    public const string RunWorkloadRead = "project.test-run.workload.read";
    public const string TestRunUpdate = "project.test-run.update";
    public const string TestRunClone = "project.test-run.clone";
    public const string TestRunFinish = "project.test-run.finish";
    public const string TestRunReopen = "project.test-run.reopen";
    public const string TestRunDelete = "project.test-run.delete";
    /// <summary>
    /// Quick test results have their own quick-test-result segment, so project.test-result.update
    /// does not match them.
    /// </summary>
    public const string TestResultUpdate = "project.test-result.update";
    public const string QuickTestResultUpdate = "project.quick-test-result.update";
    public const string TestResultAttachmentUpload = "project.test-result.attachment.upload";
    public const string TestResultAttachmentUpdate = "project.test-result.attachment.update";
    public const string TestResultAttachmentDelete = "project.test-result.attachment.delete";
    /// <summary>
    /// Planning attachments repeat the upload, update, delete set of the other attachment owners.
    /// </summary>
    public const string PlanningAttachmentUpload = "project.planning.attachment.upload";
    public const string PlanningAttachmentUpdate = "project.planning.attachment.update";
    public const string PlanningAttachmentDelete = "project.planning.attachment.delete";
    /// <summary>
    /// Start and perform are the only ids under project.review.
    /// </summary>
    public const string ReviewStart = "project.review.start";
    public const string ReviewPerform = "project.review.perform";
    /// <summary>
    /// These two use the plural requirements segment, like the external preview and apply ids,
    /// while review settings go under requirement-chapter.
    /// </summary>
    public const string RequirementPromotedAttributesUpdate = "project.requirements.promoted-attributes.update";
    public const string RequirementObjectAttributesApply = "project.requirements.object-attributes.apply";
    public const string RequirementChapterReviewSettingsUpdate = "project.requirement-chapter.review-settings.update";
    /// <summary>
    /// Release contexts, change manifests and change mappings each have create, update and delete,
    /// with no read id in this class.
    /// </summary>
    public const string ReleaseContextCreate = "project.release-context.create";
    public const string ReleaseContextUpdate = "project.release-context.update";
    public const string ReleaseContextDelete = "project.release-context.delete";
    public const string ChangeManifestCreate = "project.change-manifest.create";
    public const string ChangeManifestUpdate = "project.change-manifest.update";
    public const string ChangeManifestDelete = "project.change-manifest.delete";
    public const string ChangeMappingCreate = "project.change-mapping.create";
    public const string ChangeMappingUpdate = "project.change-mapping.update";
    public const string ChangeMappingDelete = "project.change-mapping.delete";
    /// <summary>
    /// The entity segment is defect-link and the actions are link and unlink.
    /// </summary>
    public const string DefectLinkLink = "project.defect-link.link";
    public const string DefectLinkUnlink = "project.defect-link.unlink";
    /// <summary>
    /// Defect ids cover create, adding a comment and refreshing status.
    /// </summary>
    public const string DefectCreate = "project.defect.create";
    public const string DefectCommentAdd = "project.defect.comment.add";
    public const string DefectStatusRefresh = "project.defect.status.refresh";
    /// <summary>
    /// User, object-permission and user-group ids each have create, update and delete, and user
    /// groups add members.add and members.remove.
    /// </summary>
    public const string ProjectUserCreate = "project.user.create";
    public const string ProjectUserUpdate = "project.user.update";
    public const string ProjectUserDelete = "project.user.delete";
    public const string ProjectObjectPermissionCreate = "project.object-permission.create";
    public const string ProjectObjectPermissionUpdate = "project.object-permission.update";
    public const string ProjectObjectPermissionDelete = "project.object-permission.delete";
    /// <summary>
    /// Presentation settings have a single update id.
    /// </summary>
    public const string ProjectPresentationSettingsUpdate = "project.presentation-settings.update";
    public const string ProjectUserGroupCreate = "project.user-group.create";
    public const string ProjectUserGroupUpdate = "project.user-group.update";
    public const string ProjectUserGroupDelete = "project.user-group.delete";
    public const string ProjectUserGroupMembersAdd = "project.user-group.members.add";
    public const string ProjectUserGroupMembersRemove = "project.user-group.members.remove";
}

/// <summary>
/// Capability ids for some features live in separate small classes rather than in AiCapabilityIds,
/// so a search for all capabilities has to cover every such class.
/// </summary>
public static class LdapRoleRuleCapabilities {
    /// <summary>
    /// This group spells its read action get, not read as most other groups do.
    /// </summary>
    public const string Get = "project.ldap-role-rules.get";
    public const string Save = "project.ldap-role-rules.save";
    public const string Preview = "project.ldap-role-rules.preview";
    /// <summary>
    /// Import uses the ldap-import segment, not ldap-role-rules like the other three members.
    /// </summary>
    public const string Import = "project.ldap-import.run";
}

/// <summary>
/// Test selection reading has one id here, while the ai-workbench test-selection prepare id is in
/// AiCapabilityIds.
/// </summary>
public static class TestSelectionCapabilities {
    public const string Read = "project.test-selection.read";
}

/// <summary>
/// Vendor migration has a preview id and an apply id.
/// </summary>
public static class VendorMigrationCapabilities {
    public const string Preview = "project.vendor-migration.preview";
    public const string Apply = "project.vendor-migration.apply";
}

/// <summary>
/// Change impact has a single read id.
/// </summary>
public static class ChangeImpactCapabilities {
    public const string Read = "project.change-impact.read";
}

/// <summary>
/// Values are explicit and run from 0 to 14, with Merge added last as 14, so anything stored or
/// serialized by number keeps its meaning; append new values instead of renumbering.
/// </summary>
public enum AiEntityOperation {
    /// <summary>
    /// Read is zero, so an operation left unset reads as Read.
    /// </summary>
    Read = 0,
    Create = 1,
    Update = 2,
    Copy = 3,
    Move = 4,
    Reorder = 5,
    Delete = 6,
    Archive = 7,
    Restore = 8,
    Link = 9,
    Unlink = 10,
    Import = 11,
    Export = 12,
    DomainAction = 13,
    Merge = 14
}

/// <summary>
/// Supported is zero, so a default value claims the operation is supported; set the status
/// explicitly for every entry.
/// </summary>
public enum AiEntityOperationCoverageStatus {
    Supported = 0,
    ReadOnlyProjection = 1,
    NotApplicable = 2,
    Deferred = 3,
    /// <summary>
    /// Forbidden has the highest number, but these values are plain codes, and nothing here orders
    /// them by meaning.
    /// </summary>
    Forbidden = 4
}

/// <summary>
/// The modes are ordered Read, Draft, Write by how much they change, from reading only to changing
/// data.
/// </summary>
public enum AiCapabilityAccessMode {
    /// <summary>
    /// Read is zero, so an unset access mode reads as read-only. A check such as mode &gt;= Draft
    /// picks out Draft and Write.
    /// </summary>
    Read = 0,
    Draft = 1,
    Write = 2
}

/// <summary>
/// The numeric order rises with impact, from DraftOnly at 0 to SecretWrite at 5, so any comparison
/// on the number depends on keeping that order.
/// </summary>
public enum AiActionRiskClass {
    DraftOnly = 0,
    NonDestructiveWrite = 1,
    StructuralWrite = 2,
    DestructiveWrite = 3,
    AdministrativeWrite = 4,
    SecretWrite = 5,
    /// <summary>
    /// From Administrative at 6 to WriteMutable at 55, the names are numbered in alphabetical
    /// order, so numbers above 5 carry no ranking. For example, risk &gt;= DestructiveWrite (3)
    /// also takes LowRiskWrite (36).
    /// </summary>
    Administrative = 6,
    AgentSecret = 7,
    ApplyWrite = 8,
    ApprovalGatedWrite = 9,
    ApprovalOrWorkflowRelevant = 10,
    BoundedExternalWrite = 11,
    BoundedMutation = 12,
    Configuration = 13,
    ConfiguredQaWrite = 14,
    ContentChange = 15,
    ContentMutation = 16,
    ContentWrite = 17,
    Create = 18,
    Critical = 19,
    Destructive = 20,
    DestructiveDataChange = 21,
    DestructiveDelete = 22,
    DestructiveExplicit = 23,
    DestructiveMutation = 24,
    DestructiveOrImpermanent = 25,
    DomainCommit = 26,
    DraftCreate = 27,
    EditableMutation = 28,
    ExplicitContentMutation = 29,
    ExplicitDestructive = 30,
    ExternalIntegration = 31,
    ExternalWriteOrLongRunning = 32,
    /// <summary>
    /// High (33) and Medium (37) are names, not a scale, since Medium has the larger number.
    /// </summary>
    High = 33,
    IrreversibleData = 34,
    LowRiskMutation = 35,
    LowRiskWrite = 36,
    Medium = 37,
    Mutate = 38,
    Mutating = 39,
    Mutation = 40,
    ProjectData = 41,
    ProjectModification = 42,
    ProjectWrite = 43,
    ReversibleProductWrite = 44,
    ReversibleWrite = 45,
    ReviewOrLifecycle = 46,
    ReviewSafeUpdate = 47,
    RunTransitionAndDependentChanges = 48,
    StateChanging = 49,
    StateTransition = 50,
    StatefulAdministrative = 51,
    Structural = 52,
    WorkflowTransition = 53,
    Write = 54,
    WriteMutable = 55
}

/// <summary>
/// Planned is zero, so an entry that leaves the status unset defaults to not yet available.
/// </summary>
public enum AiCapabilityImplementationStatus {
    Planned = 0,
    /// <summary>
    /// Available is 1 and is the only value besides Planned.
    /// </summary>
    Available = 1
}

/// <summary>
/// The surfaces are bit flags that can be combined; WebChat | Mcp is 3, and None (0) means the
/// capability is exposed on no surface.
/// </summary>
[Flags]
public enum AiCapabilitySurface {
    None = 0,
    WebChat = 1 << 0,
    Mcp = 1 << 1,
    /// <summary>
    /// AiWorkbench is 4 and AppAi is 8, so WebChat | AiWorkbench is 5. Test a surface with HasFlag
    /// or a bitwise and, not with equality.
    /// </summary>
    AiWorkbench = 1 << 2,
    AppAi = 1 << 3,
    AutonomousOrchestration = 1 << 4,
    Chat = 1 << 5,
    CommandCenter = 1 << 6,
    /// <summary>
    /// ProjectChat and Web share WebChat's value 1, so they are the same flag, and the enum cannot
    /// tell the three names apart. Which name Enum.ToString prints for 1 is not fixed.
    /// </summary>
    ProjectAssistant = 1 << 7,
    // The project chat page is the catalog's web chat surface.
    ProjectChat = WebChat,
    /// <summary>
    /// ProjectDescription is 512 (bit 9) and Workbench is 2048 (bit 11); no member uses bits 8 or
    /// 10.
    /// </summary>
    ProjectDescription = 1 << 9,
    // The web pages' own actions (chat, glossary, reusable steps, versions) name the web surface Web; the catalog
    // offers it as WebChat.
    Web = WebChat,
    /// <summary>
    /// Workbench and AiWorkbench are separate bits (2048 and 4), so testing for one does not match
    /// the other.
    /// </summary>
    Workbench = 1 << 11
}

/// <summary>
/// Library baselines have read and create ids.
/// </summary>
public static class LibraryBaselineCapabilities {
    public const string Read = "project.library-baseline.read";
    public const string Create = "project.library-baseline.create";
}

/// <summary>
/// These ids are separate values from ProjectTestLibraryExport and
/// ProjectTestLibraryImportFromProject.
/// </summary>
public static class PortableArchiveCapabilities {
    public const string Export = "project.portable-archive.export";
    public const string Import = "project.portable-archive.import";
}

/// <summary>
/// Result feedback has read, preview and export ids.
/// </summary>
public static class ResultFeedbackCapabilities {
    public const string Read = "project.result-feedback.read";
    public const string Preview = "project.result-feedback.preview";
    public const string Export = "project.result-feedback.export";
}

/// <summary>
/// The planning tree id nests tree under test-planning, apart from the ai-workbench test-planning
/// prepare id in AiCapabilityIds.
/// </summary>
public static class PlanningTreeCapabilities {
    public const string Read = "project.test-planning.tree.read";
}

/// <summary>
/// Project standards have read and apply ids.
/// </summary>
public static class ProjectStandardsCapabilities {
    public const string Read = "project.standards.read";
    public const string Apply = "project.standards.apply";
}

/// <summary>
/// Version restore is a separate value from TrashRestore.
/// </summary>
public static class TestCaseVersionCapabilities {
    public const string Read = "project.test-case-version.read";
    public const string Restore = "project.test-case-version.restore";
}

/// <summary>
/// This class holds ids from two areas, library-health and test-stability, so the member names, not
/// the class name, give the area.
/// </summary>
public static class QualityReportCapabilities {
    public const string LibraryHealthRead = "project.library-health.read";
    public const string TestStabilityRead = "project.test-stability.read";
    public const string TestStabilityTriage = "project.test-stability.triage";
}

/// <summary>
/// Release evidence has read, configure and observe ids, each distinct from
/// ReleaseReviewEvidencePackage.
/// </summary>
public static class ReleaseEvidenceCapabilities {
    public const string Read = "project.release-evidence.read";
    public const string Configure = "project.release-evidence.configure";
    public const string Observe = "project.release-evidence.observe";
}

/// <summary>
/// Test data matrices have read and apply ids.
/// </summary>
public static class TestDataMatrixCapabilities {
    public const string Read = "project.test-data-matrix.read";
    public const string Apply = "project.test-data-matrix.apply";
}
