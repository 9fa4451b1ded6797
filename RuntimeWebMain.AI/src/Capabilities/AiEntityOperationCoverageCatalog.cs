/*
 * Builds a fixed table that says, for every listed entity type and every AiEntityOperation value,
 * whether the AI layer can perform that operation, through which capability id, and why. Each
 * entity is first written as a compact profile: a tier, a read rule, one default status for all
 * other operations, and a dictionary of per-operation overrides. Helper factories such as Mutable,
 * Aggregate, Command, Projection and Administrative fill in the usual defaults. CreateProfiles
 * gathers the tier lists in a fixed order, and CreateEntries expands each profile into one entry
 * per enum value after rejecting entity names that repeat when case is ignored. Both steps run
 * once, on first use, behind Lazy fields, and GetAll, Get and EntityTypes only read those cached
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RuntimeWebMain.AI.Capabilities;

/// <summary>
/// All catalog content is declared in the profile-list methods. Adding an entity means adding a
/// profile to one of the lists that CreateProfiles concatenates. Its name must not collide with any
/// other profile name when case is ignored, or building the entries throws.
/// </summary>
public static class AiEntityOperationCoverageCatalog {
	/// <summary>
	/// These constants are ordinary profile names. Get ignores case, so their exact lower-case
	/// spelling matters only for what GetAll and EntityTypes report.
	/// </summary>
	private const string QualityLensEntity = "quality_lens";
	private const string ProjectGlossaryEntryEntity = "project_glossary_entry";
	private const string ProjectKnowledgeGuidelineEntity = "project_knowledge_guideline";
	private const string TestCaseAttachmentEntity = "test_case_attachment";
	private const string TestResultAttachmentEntity = "test_result_attachment";
	private const string RequirementAttachmentEntity = "requirement_attachment";
	private const string PlanningAttachmentEntity = "planning_attachment";
	private const string PlannedTestCaseVariantPromotedAttributeEntity = "planned_test_case_variant_promoted_attribute";

	/// <summary>
	/// Starts with the integration profiles, then adds profiles whose operations map onto dedicated
	/// capabilities. Several entries mix statuses. release_acceptance_invitation supports Delete
	/// but marks Create Forbidden with no capability id, and release_acceptance_guest_response
	/// supports only its read, with Create Forbidden. One capability id can back several
	/// operations: for vendor_migration, Import and DomainAction both resolve to the apply
	/// capability and Export to the preview one. dashboard_retest calls Profile directly so its
	/// read and default reasons differ from Command's.
	/// </summary>
	private static AiEntityCoverageProfile[] ApiParityProfiles() => [.. IntegrationProfiles(),
	Command("library_retest", 3, Supported(AiEntityOperation.Create,
	"project.test-library.retest")),
	Command("library_quick_capture", 1, Supported(AiEntityOperation.Create,
	"project.test-library.quick-capture")),
	Command("requirement_attributes", 2, Supported(AiEntityOperation.Create,
	"project.requirements.object-attributes.apply"), Supported(
		AiEntityOperation.Update, "project.requirements.object-attributes.apply"), Supported(
			AiEntityOperation.Delete, "project.requirements.object-attributes.apply"), Supported(
				AiEntityOperation.DomainAction,
				"project.requirements.promoted-attributes.update")),
	Aggregate("requirement_external_import", 2,
		"project.requirements.external-preview", Supported(
			AiEntityOperation.Import, "project.requirements.external-apply")),
	Command("share_link", 3, Supported(AiEntityOperation.Create,
	"project.share-link.create"), Supported(AiEntityOperation.DomainAction,
	"project.share-link.revoke")),
	Aggregate("status_report_schedule", 3,
		"project.status-report-schedule.read", Supported(
			AiEntityOperation.Update, "project.status-report-schedule.set"), Supported(
				AiEntityOperation.DomainAction,
				"project.status-report-schedule.stop")),
	Command("test_run_handover", 3, Supported(
		AiEntityOperation.DomainAction, "project.test-run.handover")),
	Command("planned_test_case_assignment", 3, Supported(
		AiEntityOperation.Update, "project.test-run.assign")),
	Aggregate("guest_tester_invitation", 3, "project.guest-tester.read",
		Supported(AiEntityOperation.Create, "project.guest-tester.invite"), Supported(
			AiEntityOperation.DomainAction, "project.guest-tester.revoke")),
	Aggregate("trash_entry", 4, "project.trash.read", Supported(
		AiEntityOperation.Restore, "project.trash.restore")),
	Aggregate("object_comment", 4, "project.comments.read", Supported(
		AiEntityOperation.Create, "project.comments.add")),
	Aggregate("notification", 4, "project.notifications.read", Supported(
		AiEntityOperation.DomainAction,
		"project.notifications.mark-read")),
	Profile("dashboard_retest", 3, AiEntityOperationCoverageStatus.NotApplicable, null,
		"preview-is-part-of-scoped-creation",
		AiEntityOperationCoverageStatus.NotApplicable,
		"ordinary-test-run-after-creation",
		Supported(AiEntityOperation.Create, "project.retest.create")),
	Aggregate("vendor_migration", 2,
		"project.vendor-migration.preview", Supported(
			AiEntityOperation.Import, "project.vendor-migration.apply"), Supported(
				AiEntityOperation.DomainAction, "project.vendor-migration.apply"),
	Supported(AiEntityOperation.Export, "project.vendor-migration.preview")),
	Aggregate("change_impact_report", 2, "project.change-impact.read"),
	Aggregate("test_selection_report", 3, "project.test-selection.read"),
	Aggregate("project_standard", 2, "project.standards.read", Supported(
		AiEntityOperation.Import, "project.standards.apply")),
	Aggregate("library_baseline", 2, "project.library-baseline.read",
		Supported(AiEntityOperation.Create, "project.library-baseline.create")),
	Aggregate("test_data_matrix", 2, "project.test-data-matrix.read",
		Supported(AiEntityOperation.DomainAction, "project.test-data-matrix.apply")),
	Aggregate("exploratory_session", 2, "project.exploratory-testing.read",
		Supported(AiEntityOperation.Create, "project.exploratory-testing.create"), Supported(
			AiEntityOperation.Update, "project.exploratory-testing.edit-planned"),
	Supported(AiEntityOperation.DomainAction,
	"project.exploratory-testing.transition")),
	Aggregate("exploratory_entry", 2, "project.exploratory-testing.read",
		Supported(AiEntityOperation.Create, "project.exploratory-testing.add-entry"),
	Supported(AiEntityOperation.DomainAction,
	"project.exploratory-testing.convert-finding")),
	Aggregate("project_attachment", 4, "project.attachment.read", Supported(
		AiEntityOperation.Create, "project.attachment.upload"), Supported(
			AiEntityOperation.Update, "project.attachment.update"), Supported(
				AiEntityOperation.Delete, "project.attachment.delete"), Supported(
					AiEntityOperation.Import, "project.attachment.upload"),
	Supported(AiEntityOperation.Export, "project.attachment.read"), Deferred(
		AiEntityOperation.Link, reasonCode:
		"linked-files-require-local-bridge-path-and-ticket-policy")),
	Aggregate("release_evidence", 2, "project.release-evidence.read", Supported(
		AiEntityOperation.Update, "project.release-evidence.configure"),
	Supported(AiEntityOperation.DomainAction, "project.release-evidence.observe")),
	Aggregate("release_review_snapshot", 2, "project.release-review.read",
		Supported(AiEntityOperation.Create, "project.release-review.snapshot-create")),
	Aggregate("release_acceptance_invitation", 2, "project.release-review.invitation-read",
		Supported(AiEntityOperation.Delete, "project.release-review.invitation-revoke"),
		new(AiEntityOperation.Create, AiEntityOperationCoverageStatus.Forbidden, null,
		"web-exact-disclosure-preview-and-no-persisted-bearer-secret")),
	Aggregate("release_acceptance_guest_response", 2, "project.release-review.invitation-read",
		new AiEntityOperationOverride(AiEntityOperation.Create, AiEntityOperationCoverageStatus.Forbidden,
			null, "explicit-human-guest-identity-and-consent-required")),
	Aggregate("release_acceptance_decision", 2, "project.release-review.read", Supported(
		AiEntityOperation.Create, "project.release-review.decision-record"))];

	/// <summary>
	/// Describes an entity reached only through commands: Read is NotApplicable with no capability
	/// id, and so is every operation that is not overridden. For example, library_retest yields
	/// Create as Supported with project.test-library.retest, Read as NotApplicable with
	/// no-independent-read-operation, and Update as NotApplicable with
	/// operation-not-defined-for-aggregate.
	/// </summary>
	private static AiEntityCoverageProfile Command(string entityType, int tier,
	params AiEntityOperationOverride[] overrides) =>
		Profile(entityType, tier, AiEntityOperationCoverageStatus.NotApplicable, null,
		"no-independent-read-operation",
		AiEntityOperationCoverageStatus.NotApplicable, "operation-not-defined-for-aggregate",
		overrides);

	/// <summary>
	/// Builds a new list on every access, with one name per profile in the order CreateProfiles
	/// assembled them, keeping each name's original casing.
	/// </summary>
	public static IReadOnlyList<string> EntityTypes =>
		[.. LazyProfiles.Value.Select(profile => profile.EntityType)];

	/// <summary>
	/// Returns the cached entry array itself, built by the first call to GetAll or Get. Its length
	/// is the number of profiles times the number of AiEntityOperation values.
	/// </summary>
	public static IReadOnlyList<AiEntityOperationCoverageEntry> GetAll() => LazyEntries.Value;

	/// <summary>
	/// A null, empty or whitespace name returns null before the entries are touched. Otherwise
	/// every entry is scanned in turn, matching the name while ignoring case and the operation
	/// exactly. CreateEntries rejects duplicate names and emits each operation once per profile, so
	/// at most one entry can match. An unknown name yields FirstOrDefault's default.
	/// </summary>
	public static AiEntityOperationCoverageEntry? Get(string entityType, AiEntityOperation operation) =>
		string.IsNullOrWhiteSpace(entityType) ? null : LazyEntries.Value.FirstOrDefault(entry =>
			entry.EntityType.Equals(entityType, StringComparison.OrdinalIgnoreCase) &&
			entry.Operation == operation);

	/// <summary>
	/// Factory behind LazyEntries: it checks the profile names first, then expands every profile
	/// against every operation value.
	/// </summary>
	private static AiEntityOperationCoverageEntry[] CreateEntries() {
		// Reading Value here forces LazyProfiles, so the profile lists are built now if nothing
		// read them earlier.
		var profiles = LazyProfiles.Value;
		// Grouping uses OrdinalIgnoreCase, so test_case and Test_Case count as the same entity.
		// Only the first repeated group is reported.
		var duplicate = profiles.GroupBy(profile => profile.EntityType,
			StringComparer.OrdinalIgnoreCase).FirstOrDefault(group => group.Count() > 1);
		// Stopping here matters because Get returns the first match. A second profile with the
		// same name would otherwise never be reached through Get while still appearing in GetAll.
		if (duplicate is not null) {
			throw new InvalidOperationException("Duplicate AI entity-coverage profile '" +
				duplicate.Key + "'.");
		}
		// Entries come out grouped by profile in catalog order, and within each profile in the
		// order Enum.GetValues lists the operations.
		return [.. profiles.SelectMany(profile =>
			Enum.GetValues<AiEntityOperation>().Select(operation =>
				ToEntry(profile, operation)))];
	}

	/// <summary>
	/// Resolves one cell of the table by precedence: an explicit override wins, then Read uses the
	/// profile's read fields, and every other operation falls back to the default mutation status.
	/// </summary>
	private static AiEntityOperationCoverageEntry ToEntry(AiEntityCoverageProfile profile,
	AiEntityOperation operation) {
		// Overrides are checked first, so an override for Read would also replace the profile's
		// read fields. Example: test_data_set overrides Import with NotApplicable. The status
		// equals the default, but the reason becomes xlsx-import-preview-requires-explicit-save
		// instead of operation-not-defined-for-aggregate.
		if (profile.Overrides.TryGetValue(operation, out var exception)) {
			// The override's status, capability id and reason replace the profile defaults as a
			// whole; no field is merged from the profile.
			return Entry(profile, operation, exception.Status, exception.CapabilityId,
				exception.ReasonCode);
		}
		// Non-overridden mutations always get a null capability id. A Command profile's Read also
		// ends with null, because that profile stores null as its read capability.
		return operation == AiEntityOperation.Read ?
			Entry(profile, operation, profile.ReadStatus, profile.ReadCapabilityId,
				profile.ReadReasonCode) :
			Entry(profile, operation, profile.DefaultMutationStatus, null,
				profile.DefaultMutationReasonCode);
	}

	/// <summary>
	/// The entity name and tier come from the profile, so every entry of one profile shares them
	/// whatever status the operation gets.
	/// </summary>
	private static AiEntityOperationCoverageEntry Entry(AiEntityCoverageProfile profile,
	AiEntityOperation operation, AiEntityOperationCoverageStatus status,
	string? capabilityId, string? reasonCode) =>
		new(profile.EntityType, profile.Tier, operation, status, capabilityId, reasonCode);

	/// <summary>
	/// Profile for entities read through the shared project.knowledge.query capability, with
	/// mutations NotApplicable unless overridden. For test_environment, the overrides restate
	/// NotApplicable for Create, Copy, Reorder and Delete only to give more specific reasons, while
	/// Update is Supported.
	/// </summary>
	private static AiEntityCoverageProfile Mutable(string entityType, int tier,
	params AiEntityOperationOverride[] overrides) =>
		Profile(entityType, tier, AiEntityOperationCoverageStatus.Supported,
		"project.knowledge.query", "project-knowledge-read",
		AiEntityOperationCoverageStatus.NotApplicable, "operation-not-defined-for-entity",
		overrides);

	/// <summary>
	/// Profile for derived data. Read is marked ReadOnlyProjection rather than Supported, and no
	/// overrides are accepted, so every mutation of, say, change_log is NotApplicable with
	/// derived-read-only-projection.
	/// </summary>
	private static AiEntityCoverageProfile Projection(string entityType, int tier) =>
		Profile(entityType, tier, AiEntityOperationCoverageStatus.ReadOnlyProjection,
			"project.knowledge.query", "derived-read-only-projection",
			AiEntityOperationCoverageStatus.NotApplicable, "derived-read-only-projection");

	/// <summary>
	/// Fixes the tier at 5 and makes every non-read operation Forbidden instead of NotApplicable.
	/// test_result_definition, project and email_template use it, so each of them allows only the
	/// restricted read.
	/// </summary>
	private static AiEntityCoverageProfile Administrative(string entityType) =>
		Profile(entityType, 5, AiEntityOperationCoverageStatus.Supported,
			"project.knowledge.query", "restricted-project-knowledge-read",
			AiEntityOperationCoverageStatus.Forbidden,
			"separate-administrative-security-model");

	/// <summary>
	/// Same defaults as Administrative, but the overrides lift chosen operations to Supported. For
	/// project_user, Create, Update and Delete are Supported while Copy, Move and the rest stay
	/// Forbidden.
	/// </summary>
	private static AiEntityCoverageProfile AdministrativeMutable(string entityType,
	params AiEntityOperationOverride[] overrides) =>
		Profile(entityType, 5, AiEntityOperationCoverageStatus.Supported,
		"project.knowledge.query", "restricted-project-knowledge-read",
		AiEntityOperationCoverageStatus.Forbidden,
		"separate-administrative-security-model", overrides);

	/// <summary>
	/// Profile for entities whose read capability is passed in by the caller and recorded with
	/// dedicated-product-read-service; unlisted mutations are NotApplicable. Attachment aggregates
	/// such as test_case_attachment pass project.knowledge.query here. Their read still uses the
	/// shared query, but the reason code differs from Mutable's.
	/// </summary>
	private static AiEntityCoverageProfile Aggregate(string entityType, int tier,
	string? readCapabilityId, params AiEntityOperationOverride[] overrides) =>
		Profile(entityType, tier, AiEntityOperationCoverageStatus.Supported, readCapabilityId,
		"dedicated-product-read-service", AiEntityOperationCoverageStatus.NotApplicable,
		"operation-not-defined-for-aggregate", overrides);

	/// <summary>
	/// Every factory funnels through here, and the overrides array may be empty, giving an empty
	/// dictionary so all operations take the defaults. ToDictionary keys the overrides by operation
	/// and throws ArgumentException if one profile lists the same operation twice. That error
	/// surfaces when LazyProfiles is first built.
	/// </summary>
	private static AiEntityCoverageProfile Profile(string entityType, int tier,
	AiEntityOperationCoverageStatus readStatus, string? readCapabilityId,
	string readReasonCode, AiEntityOperationCoverageStatus defaultMutationStatus,
	string defaultMutationReasonCode, params AiEntityOperationOverride[] overrides) =>
		new(entityType, tier, readStatus, readCapabilityId, readReasonCode,
			defaultMutationStatus, defaultMutationReasonCode,
			overrides.ToDictionary(item => item.Operation));

	/// <summary>
	/// Every supported override shares the reason available-through-shared-capability; only the
	/// capability id tells them apart.
	/// </summary>
	private static AiEntityOperationOverride Supported(AiEntityOperation operation,
	string capabilityId) => new(operation, AiEntityOperationCoverageStatus.Supported,
		capabilityId, "available-through-shared-capability");

	/// <summary>
	/// Callers usually leave the capability id null and change only the reason through the named
	/// reasonCode argument, as attachment does with use-owner-specific-attachment-contract. Some
	/// keep the default reason, as test_case_variant does for Copy.
	/// </summary>
	private static AiEntityOperationOverride Deferred(AiEntityOperation operation,
	string? capabilityId = null,
	string reasonCode = "canonical-domain-command-not-yet-extracted") =>
		new(operation, AiEntityOperationCoverageStatus.Deferred, capabilityId, reasonCode);

	/// <summary>
	/// These overrides mostly restate the NotApplicable default with a more specific reason, such
	/// as review-history-is-append-only for review Update and Delete. The capability id is always
	/// null.
	/// </summary>
	private static AiEntityOperationOverride NotApplicable(AiEntityOperation operation,
	string reasonCode = "operation-not-defined-for-entity") =>
		new(operation, AiEntityOperationCoverageStatus.NotApplicable, null, reasonCode);

	/// <summary>
	/// ci_artifact_preview has its read NotApplicable with no capability id and reason
	/// preview-returned-by-explicit-fetch-or-repreview. Its Create, Update, Import and Delete map
	/// to the preview, repreview, commit and discard capabilities. ldap_role_rules builds the
	/// administrative shape by hand: its read uses its own capability, Update and Import are
	/// Supported, and the rest stay Forbidden.
	/// </summary>
	private static AiEntityCoverageProfile[] IntegrationProfiles() => [
		Aggregate("ci_build_operation", 3, "project.ci.status",
			Supported(AiEntityOperation.Create, "project.ci.start"),
			Supported(AiEntityOperation.Update, "project.ci.refresh")),
		Profile("ci_artifact_preview", 3, AiEntityOperationCoverageStatus.NotApplicable, null,
			"preview-returned-by-explicit-fetch-or-repreview",
			AiEntityOperationCoverageStatus.NotApplicable,
			"operation-not-defined-for-aggregate",
			Supported(AiEntityOperation.Create, "project.ci.preview"),
			Supported(AiEntityOperation.Update, "project.ci.repreview"),
			Supported(AiEntityOperation.Import, "project.ci.commit"),
			Supported(AiEntityOperation.Delete, "project.ci.discard")),
		Aggregate("test_data_set", 1, "project.test-data-set.read",
			Supported(AiEntityOperation.Create, "project.test-data-set.save"),
			Supported(AiEntityOperation.Update, "project.test-data-set.save"),
			Supported(AiEntityOperation.Delete, "project.test-data-set.delete"),
			Supported(AiEntityOperation.Export, "project.test-data-set.export"),
			NotApplicable(AiEntityOperation.Import,
			"xlsx-import-preview-requires-explicit-save")),
		Aggregate("test_data_binding", 1, "project.test-data-set.binding",
			Supported(AiEntityOperation.Link, "project.test-data-set.apply"),
			Supported(AiEntityOperation.Unlink, "project.test-data-set.unbind")),
		Profile("ldap_role_rules", 5, AiEntityOperationCoverageStatus.Supported,
			"project.ldap-role-rules.get",
			"dedicated-administrative-read-service",
			AiEntityOperationCoverageStatus.Forbidden,
			"separate-administrative-security-model",
			Supported(AiEntityOperation.Update, "project.ldap-role-rules.save"),
			Supported(AiEntityOperation.Import, "project.ldap-import.run"))];

	/// <summary>
	/// The order of these AddRange calls fixes the order of EntityTypes and GetAll; it has no
	/// effect on lookups through Get.
	/// </summary>
	private static AiEntityCoverageProfile[] CreateProfiles() {
		var profiles = new List<AiEntityCoverageProfile>();
		profiles.AddRange(TierOneProfiles());
		profiles.AddRange(TierTwoProfiles());
		profiles.AddRange(TierThreeProfiles());
		profiles.AddRange(TierFourProfiles());
		profiles.AddRange(TierFiveProfiles());
		profiles.AddRange(CrossCuttingProfiles());
		// ApiParityProfiles itself starts with IntegrationProfiles, so those entities come after
		// the cross-cutting ones.
		profiles.AddRange(ApiParityProfiles());
		return [.. profiles];
	}

	/// <summary>
	/// test_case lists DomainAction and Merge first; override order does not matter, because the
	/// overrides end up in a dictionary keyed by operation. test_case_variant sends Create, Update,
	/// Reorder and Delete through the same variants.replace capability, while Copy is Deferred with
	/// the default reason.
	/// </summary>
	private static AiEntityCoverageProfile[] TierOneProfiles() => [
	Mutable("test_unit", 1,
		Supported(AiEntityOperation.Create, "project.test-unit.create"),
		Supported(AiEntityOperation.Update, "project.test-unit.update"),
		Supported(AiEntityOperation.Copy, "project.test-unit.copy"),
		Supported(AiEntityOperation.Move, "project.test-unit.move"),
		Supported(AiEntityOperation.Reorder, "project.test-unit.reorder"),
		Supported(AiEntityOperation.Delete, "project.test-unit.delete"),
		Supported(AiEntityOperation.Import, "project.test-library.import-from-project"),
		Supported(AiEntityOperation.Export, "project.test-library.export")),
	Mutable("test_case", 1,
		Supported(AiEntityOperation.DomainAction, "project.test-library.bulk-update"),
		Supported(AiEntityOperation.Merge, "project.test-library.merge-cases"),
		Supported(AiEntityOperation.Create, "project.test-case.create"),
		Supported(AiEntityOperation.Update, "project.test-case.update"),
		Supported(AiEntityOperation.Copy, "project.test-case.copy"),
		Supported(AiEntityOperation.Move, "project.test-case.move"),
		Supported(AiEntityOperation.Reorder, "project.test-case.reorder"),
		Supported(AiEntityOperation.Delete, "project.test-case.delete"),
		Supported(AiEntityOperation.Link, "project.test-case.requirement-link.create"),
		Supported(AiEntityOperation.Unlink,
		"project.test-case.requirement-link.delete"),
		Supported(AiEntityOperation.Import, "project.test-library.import-from-project"),
		Supported(AiEntityOperation.Export, "project.test-library.export")),
	Mutable("test_case_variant", 1,
		Supported(AiEntityOperation.Create, "project.test-case.variants.replace"),
		Supported(AiEntityOperation.Update, "project.test-case.variants.replace"),
		Deferred(AiEntityOperation.Copy),
		Supported(AiEntityOperation.Reorder, "project.test-case.variants.replace"),
		Supported(AiEntityOperation.Delete, "project.test-case.variants.replace"),
		Supported(AiEntityOperation.DomainAction,
		"project.test-case.variant-texts.update")),
	Aggregate(TestCaseAttachmentEntity, 1, "project.knowledge.query",
		Supported(AiEntityOperation.Create, "project.test-case.attachment.upload"),
		Supported(AiEntityOperation.Update, "project.test-case.attachment.update"),
		Supported(AiEntityOperation.Delete, "project.test-case.attachment.delete"),
		Supported(AiEntityOperation.Import, "project.test-case.attachment.upload"))
	];

	/// <summary>
	/// requirement uses the same requirement-link capabilities for Link and Unlink as test_case, so
	/// that capability appears under both entity types. change_manifest maps Archive and Restore
	/// onto its update capability and defers Import, Export and DomainAction. change_impact is a
	/// projection with no mutations.
	/// </summary>
	private static AiEntityCoverageProfile[] TierTwoProfiles() => [
	Mutable("requirement_folder", 2,
		Supported(AiEntityOperation.Create, "project.requirement-folder.create"),
		Supported(AiEntityOperation.Update, "project.requirement-folder.update"),
		Supported(AiEntityOperation.Copy, "project.requirement-folder.copy"),
		Supported(AiEntityOperation.Move, "project.requirement-folder.move"),
		Supported(AiEntityOperation.Reorder, "project.requirement-folder.reorder"),
		Supported(AiEntityOperation.Delete, "project.requirement-folder.delete")),
	Mutable("requirement_document", 2,
		Supported(AiEntityOperation.Create, "project.requirement-document.create"),
		Supported(AiEntityOperation.Update, "project.requirement-document.update"),
		Supported(AiEntityOperation.Copy, "project.requirement-document.copy"),
		Supported(AiEntityOperation.Move, "project.requirement-document.move"),
		Supported(AiEntityOperation.Reorder, "project.requirement-document.reorder"),
		Supported(AiEntityOperation.Delete, "project.requirement-document.delete"),
		Supported(AiEntityOperation.Import, "project.requirement.word-import"),
		Supported(AiEntityOperation.Export, "project.requirement.word-export")),
	Mutable("requirement", 2,
		Supported(AiEntityOperation.Create, "project.requirement-chapter.create"),
		Supported(AiEntityOperation.Update, "project.requirement-chapter.update"),
		Supported(AiEntityOperation.Copy, "project.requirement-chapter.copy"),
		Supported(AiEntityOperation.Move, "project.requirement-chapter.move"),
		Supported(AiEntityOperation.Reorder, "project.requirement-chapter.reorder"),
		Supported(AiEntityOperation.Delete, "project.requirement-chapter.delete"),
		Supported(AiEntityOperation.Link, "project.test-case.requirement-link.create"),
		Supported(AiEntityOperation.Unlink,
		"project.test-case.requirement-link.delete"),
		Supported(AiEntityOperation.DomainAction,
		"project.requirement-chapter.review-settings.update"),
		Supported(AiEntityOperation.Import, "project.requirement.word-import"),
		Supported(AiEntityOperation.Export, "project.requirement.word-export")),
	Mutable("release_context", 2,
		Supported(AiEntityOperation.Create, "project.release-context.create"),
		Supported(AiEntityOperation.Update, "project.release-context.update"),
		Supported(AiEntityOperation.Delete, "project.release-context.delete"),
		Deferred(AiEntityOperation.DomainAction)),
	Mutable("change_manifest", 2,
		Supported(AiEntityOperation.Create, "project.change-manifest.create"),
		Supported(AiEntityOperation.Update, "project.change-manifest.update"),
		Supported(AiEntityOperation.Delete, "project.change-manifest.delete"),
		Supported(AiEntityOperation.Archive, "project.change-manifest.update"),
		Supported(AiEntityOperation.Restore, "project.change-manifest.update"),
		Deferred(AiEntityOperation.Import),
		Deferred(AiEntityOperation.Export),
		Deferred(AiEntityOperation.DomainAction,
		reasonCode: "external-change-source-ingestion-not-yet-defined")),
	Mutable("change_mapping", 2,
		Supported(AiEntityOperation.Create, "project.change-mapping.create"),
		Supported(AiEntityOperation.Update, "project.change-mapping.update"),
		Supported(AiEntityOperation.Delete, "project.change-mapping.delete"),
		Supported(AiEntityOperation.Link, "project.change-mapping.update"),
		Supported(AiEntityOperation.Unlink, "project.change-mapping.update"),
		Deferred(AiEntityOperation.Import)),
	Projection("change_impact", 2)];

	/// <summary>
	/// test_run reports Restore as Supported through the reopen capability while Archive is
	/// NotApplicable. planned_test_unit and planned_test_case use add-from-library for both Create
	/// and Link but mark Unlink NotApplicable. test_result_definition sits in this list, yet
	/// Administrative gives it tier 5, so a profile's tier comes from its factory call, not from
	/// the list it belongs to.
	/// </summary>
	private static AiEntityCoverageProfile[] TierThreeProfiles() => [
	Mutable("test_container", 3,
		Supported(AiEntityOperation.Create, "project.test-container.create"),
		Supported(AiEntityOperation.Update, "project.test-container.update"),
		Supported(AiEntityOperation.Copy, "project.test-container.copy"),
		Supported(AiEntityOperation.Move, "project.test-container.move"),
		Supported(AiEntityOperation.Reorder, "project.test-container.reorder"),
		Supported(AiEntityOperation.Delete, "project.test-container.delete"),
		Supported(AiEntityOperation.Archive, "project.test-container.archive"),
		Supported(AiEntityOperation.Restore, "project.test-container.restore"),
		Supported(AiEntityOperation.DomainAction,
		"project.allowed-test-environments.update")),
	Mutable("test_plan", 3,
		Supported(AiEntityOperation.Create, "project.test-plan.create"),
		Supported(AiEntityOperation.Update, "project.test-plan.update"),
		Supported(AiEntityOperation.Copy, "project.test-plan.copy"),
		Supported(AiEntityOperation.Move, "project.test-plan.move"),
		Supported(AiEntityOperation.Reorder, "project.test-plan.reorder"),
		Supported(AiEntityOperation.Delete, "project.test-plan.delete"),
		Supported(AiEntityOperation.Archive, "project.test-plan.archive"),
		Supported(AiEntityOperation.Restore, "project.test-plan.restore"),
		Supported(AiEntityOperation.DomainAction,
		"project.allowed-test-environments.update")),
	Mutable("test_environment_policy", 3,
		Supported(AiEntityOperation.Update,
		"project.test-environment-policy.update")),
	Mutable("predefined_test_environment", 3,
		Supported(AiEntityOperation.Create,
		"project.predefined-test-environment.create"),
		Supported(AiEntityOperation.Update,
		"project.predefined-test-environment.update"),
		Supported(AiEntityOperation.Reorder,
		"project.predefined-test-environment.reorder"),
		Supported(AiEntityOperation.Delete,
		"project.predefined-test-environment.delete")),
	Mutable("test_environment", 3,
		Supported(AiEntityOperation.Update,
		"project.test-environment.update"),
		NotApplicable(AiEntityOperation.Create,
		"lifecycle-owned-by-test-runs"),
		NotApplicable(AiEntityOperation.Copy,
		"lifecycle-owned-by-test-runs"),
		NotApplicable(AiEntityOperation.Reorder,
		"ordering-owned-by-test-runs"),
		NotApplicable(AiEntityOperation.Delete,
		"lifecycle-owned-by-test-runs")),
	Mutable("test_run", 3,
		Supported(AiEntityOperation.Create, "project.test-run.create"),
		Supported(AiEntityOperation.Update, "project.test-run.update"),
		Supported(AiEntityOperation.Copy, "project.test-run.clone"),
		Supported(AiEntityOperation.Delete, "project.test-run.delete"),
		NotApplicable(AiEntityOperation.Archive,
		"test-runs-have-no-archive-or-trash-model"),
		Supported(AiEntityOperation.Restore, "project.test-run.reopen"),
		Supported(AiEntityOperation.DomainAction, "project.test-run.finish")),
	Mutable("planned_test_unit", 3,
		Supported(AiEntityOperation.Create,
		"project.planned-test-content.add-from-library"),
		Supported(AiEntityOperation.Update, "project.planned-test-unit.update"),
		Supported(AiEntityOperation.Copy, "project.planned-test-unit.copy"),
		Supported(AiEntityOperation.Move, "project.planned-test-unit.move"),
		Supported(AiEntityOperation.Reorder, "project.planned-test-unit.reorder"),
		Supported(AiEntityOperation.Delete, "project.planned-test-unit.delete"),
		Supported(AiEntityOperation.Link,
		"project.planned-test-content.add-from-library"),
		NotApplicable(AiEntityOperation.Unlink,
		"library-source-link-is-intrinsic-delete-removes-planned-copy"),
		NotApplicable(AiEntityOperation.DomainAction,
		"no-independent-planned-unit-domain-command")),
	Mutable("planned_test_case", 3,
		Supported(AiEntityOperation.Create,
		"project.planned-test-content.add-from-library"),
		Supported(AiEntityOperation.Update, "project.planned-test-case.update"),
		Supported(AiEntityOperation.Copy, "project.planned-test-case.copy"),
		Supported(AiEntityOperation.Move, "project.planned-test-case.move"),
		Supported(AiEntityOperation.Reorder,
		"project.planned-test-case.reorder"),
		Supported(AiEntityOperation.Delete, "project.planned-test-case.delete"),
		Supported(AiEntityOperation.Link,
		"project.planned-test-content.add-from-library"),
		NotApplicable(AiEntityOperation.Unlink,
		"library-source-link-is-intrinsic-delete-removes-planned-copy"),
		Supported(AiEntityOperation.DomainAction,
		"project.planned-test-case.synchronize-from-library")),
	Mutable("planned_test_case_variant", 3,
		Supported(AiEntityOperation.Create,
		"project.planned-test-content.add-from-library"),
		Supported(AiEntityOperation.Update,
		"project.planned-test-case-variant.texts.update"),
		NotApplicable(AiEntityOperation.Copy,
		"variant-lifecycle-is-owned-by-library-synchronization"),
		NotApplicable(AiEntityOperation.Reorder,
		"variant-order-is-owned-by-library-synchronization"),
		NotApplicable(AiEntityOperation.Delete,
		"variant-lifecycle-is-owned-by-library-synchronization"),
		Supported(AiEntityOperation.DomainAction,
		"project.planned-test-case-variant.quick-rows.replace")),
	Aggregate(PlannedTestCaseVariantPromotedAttributeEntity, 3,
		"project.knowledge.query",
		Supported(AiEntityOperation.Update,
		"project.planned-test-case-variant.promoted-attributes.update")),
	Administrative("test_result_definition"),
	Mutable("test_result", 3,
		Supported(AiEntityOperation.Create, "project.test-result.update"),
		Supported(AiEntityOperation.Update, "project.test-result.update"),
		Supported(AiEntityOperation.Import, "project.automation-import.commit"),
		Supported(AiEntityOperation.DomainAction, "project.test-result.update")),
	Mutable("test_result_detail", 3,
		Supported(AiEntityOperation.Create, "project.quick-test-result.update"),
		Supported(AiEntityOperation.Update, "project.quick-test-result.update"),
		Supported(AiEntityOperation.DomainAction,
		"project.quick-test-result.update")),
	Aggregate(TestResultAttachmentEntity, 3, "project.knowledge.query",
		Supported(AiEntityOperation.Create,
		"project.test-result.attachment.upload"),
		Supported(AiEntityOperation.Update,
		"project.test-result.attachment.update"),
		Supported(AiEntityOperation.Delete,
		"project.test-result.attachment.delete"),
		Supported(AiEntityOperation.Import,
		"project.test-result.attachment.upload"))
	];

	/// <summary>
	/// The generic attachment entity defers every write, with reasons pointing to the
	/// owner-specific attachment entities. Each of those supports upload, update and delete, and
	/// reuses upload for Import. defect_link keeps Delete NotApplicable while Link and Unlink are
	/// Supported. The trailing projections allow reads only.
	/// </summary>
	private static AiEntityCoverageProfile[] TierFourProfiles() => [
	Aggregate(RequirementAttachmentEntity, 4, "project.knowledge.query",
		Supported(AiEntityOperation.Create,
		"project.requirement.attachment.upload"),
		Supported(AiEntityOperation.Update,
		"project.requirement.attachment.update"),
		Supported(AiEntityOperation.Delete,
		"project.requirement.attachment.delete"),
		Supported(AiEntityOperation.Import,
		"project.requirement.attachment.upload")),
	Mutable("custom_attribute", 4,
		Supported(AiEntityOperation.Create,
		"project.test-library.object-attributes.apply"),
		Supported(AiEntityOperation.Update,
		"project.test-library.object-attributes.apply"),
		Supported(AiEntityOperation.Delete,
		"project.test-library.object-attributes.apply"),
		Supported(AiEntityOperation.DomainAction,
		"project.test-library.promoted-attributes.update")),
	Mutable("quick_row", 4,
		Supported(AiEntityOperation.Create, "project.test-case.quick-rows.replace"),
		Supported(AiEntityOperation.Update, "project.test-case.quick-rows.replace"),
		Supported(AiEntityOperation.Reorder, "project.test-case.quick-rows.replace"),
		Supported(AiEntityOperation.Delete, "project.test-case.quick-rows.replace"),
		Supported(AiEntityOperation.Import,
		"project.test-case.quick-rows.replace")),
	Mutable("review", 4,
		Supported(AiEntityOperation.Create, "project.review.start"),
		NotApplicable(AiEntityOperation.Update, "review-history-is-append-only"),
		NotApplicable(AiEntityOperation.Delete, "review-history-is-append-only"),
		Supported(AiEntityOperation.DomainAction, "project.review.perform")),
	Projection("dependency", 4),
	Mutable("test_case_dependency", 4,
		Supported(AiEntityOperation.Create,
		"project.test-case.dependency.create"),
		Supported(AiEntityOperation.Update,
		"project.test-case.dependency.set-rule"),
		Supported(AiEntityOperation.Reorder,
		"project.test-case.dependency.reorder"),
		Supported(AiEntityOperation.Delete,
		"project.test-case.dependency.delete"),
		Supported(AiEntityOperation.Link,
		"project.test-case.dependency.create"),
		Supported(AiEntityOperation.Unlink,
		"project.test-case.dependency.delete")),
	Mutable("defect_link", 4,
		Supported(AiEntityOperation.Create, "project.defect.create"),
		Supported(AiEntityOperation.Update, "project.defect.comment.add"),
		NotApplicable(AiEntityOperation.Delete,
		"external-issue-lifecycle-is-owned-by-the-provider"),
		Supported(AiEntityOperation.DomainAction,
		"project.defect.status.refresh"),
		Supported(AiEntityOperation.Link, "project.defect-link.link"),
		Supported(AiEntityOperation.Unlink, "project.defect-link.unlink")),
	Aggregate(PlanningAttachmentEntity, 4, "project.knowledge.query",
		Supported(AiEntityOperation.Create,
		"project.planning.attachment.upload"),
		Supported(AiEntityOperation.Update,
		"project.planning.attachment.update"),
		Supported(AiEntityOperation.Delete,
		"project.planning.attachment.delete"),
		Supported(AiEntityOperation.Import,
		"project.planning.attachment.upload")),
	Mutable("attachment", 4,
		Deferred(AiEntityOperation.Create,
		reasonCode: "use-owner-specific-attachment-contract"),
		Deferred(AiEntityOperation.Update,
		reasonCode: "use-owner-specific-attachment-contract"),
		Deferred(AiEntityOperation.Delete,
		reasonCode: "use-owner-specific-attachment-contract"),
		Deferred(AiEntityOperation.Link),
		Deferred(AiEntityOperation.Unlink),
		Deferred(AiEntityOperation.Import,
		reasonCode: "use-owner-specific-attachment-contract"),
		Deferred(AiEntityOperation.Export)),
	Projection("change_log", 4),
	Projection("project_search_result", 4),
	Projection("test_run_history", 4),
	Projection("test_case_history", 4),
	Projection("test_failure_cluster", 4),
	Projection("test_failure_recurrence", 4),
	Projection("release_risk_signal", 4),
	Projection("release_risk_counterfactual", 4),
	Projection("blind_spot_signal", 4)];

	/// <summary>
	/// All profiles here use the administrative factories, so any operation not listed stays
	/// Forbidden. project and email_template allow only the restricted read, and
	/// project_configuration allows only Update, through presentation-settings.
	/// </summary>
	private static AiEntityCoverageProfile[] TierFiveProfiles() => [Administrative("project"),
	AdministrativeMutable("project_user",
		Supported(AiEntityOperation.Create, "project.user.create"),
		Supported(AiEntityOperation.Update, "project.user.update"),
		Supported(AiEntityOperation.Delete, "project.user.delete")),
	AdministrativeMutable("project_user_group",
		Supported(AiEntityOperation.Create, "project.user-group.create"),
		Supported(AiEntityOperation.Update, "project.user-group.update"),
		Supported(AiEntityOperation.Delete, "project.user-group.delete"),
		Supported(AiEntityOperation.Link, "project.user-group.members.add"),
		Supported(AiEntityOperation.Unlink, "project.user-group.members.remove")),
	AdministrativeMutable("project_configuration",
		Supported(AiEntityOperation.Update, "project.presentation-settings.update")),
	Administrative("email_template"),
	AdministrativeMutable("project_object_permission",
		Supported(AiEntityOperation.Create, "project.object-permission.create"),
		Supported(AiEntityOperation.Update, "project.object-permission.update"),
		Supported(AiEntityOperation.Delete, "project.object-permission.delete"))];

	/// <summary>
	/// Each profile here sets its own tier number, including 0 for quality_lens and
	/// project_glossary_entry. test_case_version supports Update through a restore capability, and
	/// reusable_test_step marks Archive Supported through its save capability.
	/// </summary>
	private static AiEntityCoverageProfile[] CrossCuttingProfiles() => [
	Aggregate("test_case_version", 2, "project.test-case-version.read",
		Supported(AiEntityOperation.Update,
		"project.test-case-version.restore")),
	Aggregate("reusable_test_step", 2, "project.reusable-test-step.read",
		Supported(AiEntityOperation.Create, "project.reusable-test-step.save"),
		Supported(AiEntityOperation.Update, "project.reusable-test-step.save"),
		Supported(AiEntityOperation.Archive,
		"project.reusable-test-step.save")),
	Aggregate("reusable_test_step_composition", 2,
		"project.reusable-test-step.read",
		Supported(AiEntityOperation.Update,
		"project.reusable-test-step.composition.save"),
		Supported(AiEntityOperation.Reorder,
		"project.reusable-test-step.composition.save"),
		Supported(AiEntityOperation.Link,
		"project.reusable-test-step.composition.save"),
		Supported(AiEntityOperation.Unlink,
		"project.reusable-test-step.composition.detach")),
	Aggregate(QualityLensEntity, 0, "project.quality-lens.read",
		Supported(AiEntityOperation.Create, "project.quality-lens.create"),
		Supported(AiEntityOperation.Update, "project.quality-lens.update"),
		Supported(AiEntityOperation.Delete, "project.quality-lens.delete")),
	Aggregate(ProjectGlossaryEntryEntity, 0, "project.glossary.read",
		Supported(AiEntityOperation.Create, "project.glossary.create"),
		Supported(AiEntityOperation.Update, "project.glossary.update"),
		Supported(AiEntityOperation.Delete, "project.glossary.delete"),
		Supported(AiEntityOperation.Import, "project.glossary.import")),
	Aggregate(ProjectKnowledgeGuidelineEntity, 2,
		"project.knowledge-guideline.read",
		Supported(AiEntityOperation.Create,
		"project.knowledge-guideline.create"),
		Supported(AiEntityOperation.Update,
		"project.knowledge-guideline.update"),
		Supported(AiEntityOperation.Delete,
		"project.knowledge-guideline.delete"))];

	/// <summary>
	/// Lazy built with only a factory runs CreateProfiles at most once, even under concurrent first
	/// access, and caches any exception it throws, so later reads fail the same way. Placing the
	/// field after the methods is harmless, because nothing is built until Value is read.
	/// </summary>
	private static readonly Lazy<AiEntityCoverageProfile[]> LazyProfiles = new(CreateProfiles);

	/// <summary>
	/// Built from LazyProfiles on the first call to GetAll or Get. A duplicate entity name makes
	/// this factory throw, and that exception is cached too.
	/// </summary>
	private static readonly Lazy<AiEntityOperationCoverageEntry[]> LazyEntries = new(CreateEntries);

	/// <summary>
	/// One entity's compact description, which ToEntry expands into per-operation entries.
	/// ReadCapabilityId may be null, as for Command profiles, and Overrides takes precedence over
	/// both the read fields and the default mutation fields.
	/// </summary>
	private sealed record AiEntityCoverageProfile(
		string EntityType,
		int Tier,
		AiEntityOperationCoverageStatus ReadStatus,
		string? ReadCapabilityId,
		string ReadReasonCode,
		AiEntityOperationCoverageStatus DefaultMutationStatus,
		string DefaultMutationReasonCode,
		IReadOnlyDictionary<AiEntityOperation, AiEntityOperationOverride> Overrides);

	/// <summary>
	/// Per-operation exception to a profile's defaults. Operation is the dictionary key built in
	/// Profile, and Status, CapabilityId and ReasonCode are copied unchanged into the resulting
	/// entry.
	/// </summary>
	private sealed record AiEntityOperationOverride(
		AiEntityOperation Operation,
		AiEntityOperationCoverageStatus Status,
		string? CapabilityId,
		string? ReasonCode);
}
