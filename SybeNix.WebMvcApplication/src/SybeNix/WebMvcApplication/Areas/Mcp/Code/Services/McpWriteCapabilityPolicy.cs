/*
 * Filters the write capability ids requested for an API key against two fixed, case-insensitive
 * allowlists: a general one and an administrative one that counts only when the caller passes
 * allowAdministrativeCapabilities as true. Normalize turns any input list into a trimmed,
 * de-duplicated, sorted array of allowed ids. Allows answers whether one id is granted by running
 * the whole list through Normalize first, so both methods always apply the same rules. Both sets
 * are static and read-only, built once when the class is first used, and shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services {
    public static class McpWriteCapabilityPolicy {
        /// <summary>
        /// The general allowlist mixes spread-in collections (the Writes members of three
        /// capability classes) with literal ids; the HashSet removes any id that appears twice, and
        /// OrdinalIgnoreCase makes lookups ignore case, so "PROJECT.CI.START" matches
        /// "project.ci.start".
        /// </summary>
        private static readonly HashSet<string> AllowlistedCapabilities = new HashSet<string>([
            .. RuntimeWebMain.AI.Capabilities.ReusableTestStepCapabilities.Writes,
            "project.ci.start",
            "project.ci.refresh",
            "project.ci.preview",
            "project.ci.repreview",
            "project.ci.commit",
            "project.ci.discard",
            .. RuntimeWebMain.AI.Capabilities.TestDataSetCapabilities.Writes,
            .. RuntimeWebMain.AI.Capabilities.ExploratoryTestingCapabilities.Writes,
            "project.test-case-version.restore",
            "project.test-data-matrix.apply",
            "project.library-baseline.create",
            "project.test-stability.triage",
            "project.standards.apply",
            "project.vendor-migration.apply",
            "project.portable-archive.import",
            "project.test-unit.create",
            "project.test-unit.update",
            "project.test-unit.copy",
            "project.test-unit.move",
            "project.test-unit.reorder",
            "project.test-unit.delete",
            "project.test-case.create",
            "project.test-case.update",
            "project.test-case.copy",
            "project.test-case.move",
            "project.test-case.reorder",
            "project.test-case.delete",
            "project.test-case.variants.replace",
            "project.test-case.variant-texts.update",
            "project.test-case.quick-rows.replace",
            "project.test-library.promoted-attributes.update",
            "project.test-library.object-attributes.apply",
            "project.requirements.promoted-attributes.update",
            "project.requirements.object-attributes.apply",
            "project.test-library.import-from-project",
            "project.test-case.requirement-link.create",
            "project.test-case.requirement-link.delete",
            "project.test-case.dependency.set-rule",
            "project.test-case.dependency.create",
            "project.test-case.dependency.reorder",
            "project.test-case.dependency.delete",
            "project.test-case.attachment.upload",
            "project.test-case.attachment.update",
            "project.test-case.attachment.delete",
            "project.defect-link.link",
            "project.defect-link.unlink",
            "project.defect.create",
            "project.defect.comment.add",
            "project.defect.status.refresh",
            "project.requirement-folder.create",
            "project.requirement-folder.update",
            "project.requirement-folder.copy",
            "project.requirement-folder.move",
            "project.requirement-folder.reorder",
            "project.requirement-folder.delete",
            "project.requirement-document.create",
            "project.requirement-document.update",
            "project.requirement-document.copy",
            "project.requirement-document.move",
            "project.requirement-document.reorder",
            "project.requirement-document.delete",
            "project.requirement-chapter.create",
            "project.requirement-chapter.update",
            "project.requirement-chapter.copy",
            "project.requirement-chapter.move",
            "project.requirement-chapter.reorder",
            "project.requirement-chapter.delete",
            "project.requirement.attachment.upload",
            "project.requirement.attachment.update",
            "project.requirement.attachment.delete",
            "project.requirement.word-import",
            "project.requirements.external-apply",
            "project.test-container.create",
            "project.test-container.update",
            "project.test-container.copy",
            "project.test-container.move",
            "project.test-container.reorder",
            "project.test-container.delete",
            "project.test-container.archive",
            "project.test-container.restore",
            "project.test-plan.create",
            "project.test-plan.update",
            "project.test-plan.copy",
            "project.test-plan.move",
            "project.test-plan.reorder",
            "project.test-plan.delete",
            "project.test-plan.archive",
            "project.test-plan.restore",
            "project.planned-test-unit.update",
            "project.planned-test-unit.copy",
            "project.planned-test-unit.move",
            "project.planned-test-unit.reorder",
            "project.planned-test-unit.delete",
            "project.planned-test-case.update",
            "project.planned-test-case.copy",
            "project.planned-test-case.move",
            "project.planned-test-case.reorder",
            "project.planned-test-case.delete",
            "project.planned-test-content.add-from-library",
            "project.planned-test-case.synchronize-from-library",
            "project.planned-test-case-variant.texts.update",
            "project.planned-test-case-variant.quick-rows.replace",
            "project.planned-test-case-variant.promoted-attributes.update",
            "project.retest.create",
            "project.test-run.create",
            "project.regression-suite.save",
            "project.regression-suite.run-create",
            "project.team-query-views.change",
            "project.test-library.bulk-update",
            "project.test-library.merge-cases",
            "project.test-library.quick-capture",
            "project.test-library.automation-draft.create",
            "project.test-library.retest",
            "project.comments.add",
            "project.trash.restore",
            "project.notifications.mark-read",
            "project.test-run.handover",
            "project.test-run.assign",
            "project.share-link.create",
            "project.share-link.revoke",
            "project.guest-tester.invite",
            "project.guest-tester.revoke",
            "project.status-report-schedule.set",
            "project.status-report-schedule.stop",
            "project.test-run.update",
            "project.test-run.clone",
            "project.test-run.finish",
            "project.test-run.reopen",
            "project.test-run.delete",
            "project.test-result.update",
            "project.automation-import.commit",
            "project.automation-import.project-mapping",
            "project.quick-test-result.update",
            "project.test-result.attachment.upload",
            "project.test-result.attachment.update",
            "project.test-result.attachment.delete",
            "project.release-evidence.configure",
            "project.release-evidence.observe",
            "project.release-review.snapshot-create",
            "project.release-review.decision-record",
            "project.release-review.jira-link",
            "project.release-review.invitation-revoke",
            "project.attachment.upload",
            "project.attachment.update",
            "project.attachment.delete",
            "project.planning.attachment.upload",
            "project.planning.attachment.update",
            "project.planning.attachment.delete",
            "project.review.start",
            "project.review.perform",
            "project.requirement-chapter.review-settings.update",
            "project.predefined-test-environment.create",
            "project.predefined-test-environment.update",
            "project.predefined-test-environment.reorder",
            "project.predefined-test-environment.delete",
            "project.test-environment.update",
            "project.test-environment-policy.update",
            "project.allowed-test-environments.update",
            "project.release-context.create",
            "project.release-context.update",
            "project.release-context.delete",
            "project.change-manifest.create",
            "project.change-manifest.update",
            "project.change-manifest.delete",
            "project.change-mapping.create",
            "project.change-mapping.update",
            "project.change-mapping.delete",
            "project.quality-lens.create",
            "project.quality-lens.update",
            "project.quality-lens.delete",
            "project.glossary.create",
            "project.glossary.update",
            "project.glossary.delete",
            "project.glossary.import",
            "project.knowledge-guideline.create",
            "project.knowledge-guideline.update",
            "project.knowledge-guideline.delete",
        ], StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// User, user-group, object-permission, LDAP and presentation-settings ids sit in this
        /// separate set, so a list holding them passes Normalize only when the caller asks for
        /// administrative capabilities; otherwise they are dropped like unknown ids.
        /// </summary>
        private static readonly HashSet<string> AdministrativeAllowlistedCapabilities = new HashSet<string>(new[] {
            "project.ldap-role-rules.save",
            "project.ldap-import.run",
            "project.object-permission.create",
            "project.object-permission.update",
            "project.object-permission.delete",
            "project.presentation-settings.update",
            "project.user.create",
            "project.user.update",
            "project.user.delete",
            "project.user-group.create",
            "project.user-group.update",
            "project.user-group.delete",
            "project.user-group.members.add",
            "project.user-group.members.remove",
        }, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Normalize never throws on odd input: a null list becomes empty, and any id that is blank
        /// or not allowlisted is silently dropped. Ids are returned in the caller's casing, not the
        /// allowlist's. Example with allowAdministrativeCapabilities false:
        /// ["Project.Test-Case.Create", "project.test-case.create", "project.user.create", "x"]
        /// yields ["Project.Test-Case.Create"]. With the flag true, the result is
        /// ["Project.Test-Case.Create", "project.user.create"], sorted ignoring case because "t"
        /// comes before "u".
        /// </summary>
        public static string[] Normalize(
            IEnumerable<string> capabilityIds,
            bool allowAdministrativeCapabilities = false
        ) {
            // Trimming happens before the allowlist lookup, so " project.ci.start " is accepted.
            // Distinct keeps the first spelling it sees, and the case-insensitive sort makes the
            // order independent of input order and casing.
            return (capabilityIds ?? Array.Empty<string>())
                .Where(capabilityId => !string.IsNullOrWhiteSpace(capabilityId))
                .Select(capabilityId => capabilityId.Trim())
                .Where(capabilityId => AllowlistedCapabilities.Contains(capabilityId)
                    || (allowAdministrativeCapabilities && AdministrativeAllowlistedCapabilities.Contains(capabilityId)))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(capabilityId => capabilityId, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// Allows returns true only when capabilityId is both in the normalized list and
        /// allowlisted. Unlike list entries, the probed id is not trimmed, so " project.ci.start"
        /// with a leading space returns false. A null id also gives false, since the ordinal
        /// comparer treats null as unequal to any string. Administrative ids pass only when
        /// allowAdministrativeCapabilities is true.
        /// </summary>
        public static bool Allows(
            IEnumerable<string> capabilityIds,
            string capabilityId,
            bool allowAdministrativeCapabilities = false
        ) {
            // The whole list is normalized again on each call, so checking many ids against one
            // long list repeats the filtering and sorting every time.
            return Normalize(capabilityIds, allowAdministrativeCapabilities)
                .Contains(capabilityId, StringComparer.OrdinalIgnoreCase);
        }
    }
}
