/*
 * Compares a stored baseline snapshot of a requirement with a freshly built snapshot and turns the
 * result into a view model. The view model lists field changes, link changes and candidate test
 * cases, each with its most recent decision. Baselines and decisions are keyed by the project
 * reference and project-user reference from AiAccessEvaluator.CreateSubject, so each user of a
 * project has their own baseline per requirement. The three mutations guard against stale input in
 * two ways: they compare object-version strings ordinally, and they pass an expected revision to
 * the store, whose RequirementMaintenanceConcurrencyException becomes a "conflict" result. After a
 * successful store write, an audit event is written; a failure there other than cancellation is
 * only logged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI.RequirementMaintenance;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance.Persistence;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance
{
    /// <summary>
    /// Application service for the requirement-maintenance workflow.
    /// The suggestion is based on a typed snapshot comparison between a stored
    /// baseline and the current requirement; decisions are kept in the store.
    /// </summary>
    public sealed class RequirementMaintenanceService
    {
        private readonly IRequirementMaintenanceStore store;
        private readonly IAiAuditStore auditStore;
        private readonly ILogger<RequirementMaintenanceService> logger;
        /// <summary>
        /// The materializer and analyzer are created in the constructor rather than injected, and
        /// are shared by every call on this instance.
        /// </summary>
        private readonly GarravioRequirementMaintenanceSnapshotMaterializer materializer;
        private readonly RequirementMaintenanceAnalyzer analyzer;

        public RequirementMaintenanceService(IRequirementMaintenanceStore store, IAiAuditStore auditStore, ILogger<RequirementMaintenanceService> logger)
        {
            this.store = store;
            this.auditStore = auditStore;
            this.logger = logger;
            materializer = new GarravioRequirementMaintenanceSnapshotMaterializer();
            analyzer = new RequirementMaintenanceAnalyzer();
        }

        /// <summary>
        /// With no baseline, the model carries only the requirement id and the current object
        /// version, leaving HasBaseline false; that version is the value SaveBaselineAsync later
        /// expects back.
        /// </summary>
        public async Task<RequirementMaintenanceViewModel> CreateModelAsync(Project project, User user, ReqChapter chapter, CancellationToken cancellationToken)
        {
            var subject = AiAccessEvaluator.CreateSubject(project, user);
            var current = CreateSnapshot(project, user, chapter, cancellationToken);
            var baseline = await store.GetBaselineAsync(subject.ProjectReference, subject.ProjectUserReference, chapter.ID, cancellationToken);
            if (baseline is null)
            {
                return new RequirementMaintenanceViewModel
                {
                    RequirementId = chapter.ID,
                    CurrentObjectVersion = current.ObjectVersion,
                };
            }

            // The stored snapshot goes through the materializer's
            // KeepCurrentlyVisibleBaselineLinks for this project and user before comparison,
            // rather than being compared exactly as it was saved.
            var refreshedBaseline = materializer.KeepCurrentlyVisibleBaselineLinks(project, user, baseline.Snapshot);
            var comparison = analyzer.Compare(refreshedBaseline, current);
            // Decisions are read for this exact baseline id and revision, so saving or deleting a
            // baseline leaves older decisions out of the model.
            var decisions = await store.GetDecisionsAsync(baseline.BaselineId, baseline.Revision, subject.ProjectReference, subject.ProjectUserReference, cancellationToken);
            // Only decisions recorded against the current object version count, and for each test
            // case the one with the latest CreatedUtc wins. Example: for test case 7, decisions at
            // 10:00 and 10:05 with a matching version show the 10:05 one. A decision recorded
            // against an older version is dropped, so after the requirement changes, the candidate
            // shows no decision again.
            var latest = decisions
                .Where(item => string.Equals(item.CurrentObjectVersion, current.ObjectVersion, StringComparison.Ordinal))
                .GroupBy(item => item.TestCaseId)
                .ToDictionary(
                    group => group.Key,
                    group => group.OrderBy(item => item.CreatedUtc).Last());

            return new RequirementMaintenanceViewModel
            {
                RequirementId = chapter.ID,
                CurrentObjectVersion = current.ObjectVersion,
                HasBaseline = true,
                BaselineId = baseline.BaselineId,
                BaselineRevision = baseline.Revision,
                BaselineUtc = baseline.ModifiedUtc,
                IsBaselineTruncated = comparison.IsBaselineTruncated,
                IsCurrentTruncated = comparison.IsCurrentTruncated,
                HasChanges = comparison.HasChanges,
                FieldChanges = comparison.FieldChanges,
                LinkChanges = comparison.LinkChanges,
                Candidates = comparison.Candidates.Select(candidate =>
                {
                    // When no decision survived the filtering, TryGetValue leaves decision null,
                    // so LatestDecision and LatestDecisionUtc are both null.
                    latest.TryGetValue(candidate.TestCaseId, out var decision);
                    return new RequirementMaintenanceCandidateViewModel
                    {
                        TestCaseId = candidate.TestCaseId,
                        Title = candidate.Title,
                        Reasons = candidate.Reasons,
                        LatestDecision = decision?.Decision,
                        LatestDecisionUtc = decision?.CreatedUtc,
                    };
                }).ToArray(),
            };
        }

        /// <summary>
        /// The snapshot is rebuilt and its version compared with the one the caller saw. A mismatch
        /// returns "outdated" without touching the store, while a revision clash detected by the
        /// store returns "conflict".
        /// </summary>
        public async Task<RequirementMaintenanceMutationResult> SaveBaselineAsync(Project project, User user, ReqChapter chapter, long expectedRevision, string expectedObjectVersion, CancellationToken cancellationToken)
        {
            var snapshot = CreateSnapshot(project, user, chapter, cancellationToken);
            if (!string.Equals(snapshot.ObjectVersion, expectedObjectVersion, StringComparison.Ordinal))
                return RequirementMaintenanceMutationResult.Fail("outdated");

            var subject = AiAccessEvaluator.CreateSubject(project, user);
            try
            {
                // The returned record supplies the new revision that goes into the audit metadata.
                var saved = await store.SaveBaselineAsync(subject.ProjectReference, subject.ProjectUserReference, snapshot, expectedRevision, cancellationToken);
                await AuditBestEffortAsync("requirement-maintenance-baseline-saved", project, user, new Dictionary<string, string>
                {
                    ["requirementId"] = chapter.ID.ToString(CultureInfo.InvariantCulture),
                    ["revision"] = saved.Revision.ToString(CultureInfo.InvariantCulture),
                }, cancellationToken);
                return RequirementMaintenanceMutationResult.Success();
            }
            catch (RequirementMaintenanceConcurrencyException ex)
            {
                logger.LogInformation(ex, "The requirement-maintenance baseline changed concurrently.");
                return RequirementMaintenanceMutationResult.Fail("conflict");
            }
        }

        public async Task<RequirementMaintenanceMutationResult> SaveDecisionAsync(Project project, User user, ReqChapter chapter, RequirementMaintenanceDecisionRequest request, CancellationToken cancellationToken)
        {
            // Requests are rejected as "invalid" in any of these cases: an empty id, a
            // non-positive revision or test case id, blank version text, or a Decision value that
            // is not a named member of its enum (for example, an integer cast to it).
            if (request.DecisionId == Guid.Empty
                || request.BaselineId == Guid.Empty
                || request.BaselineRevision <= 0
                || request.TestCaseId <= 0
                || !Enum.IsDefined(request.Decision)
                || string.IsNullOrWhiteSpace(request.CurrentObjectVersion))
            {
                return RequirementMaintenanceMutationResult.Fail("invalid");
            }

            // The whole model is rebuilt so the decision is checked against the baseline and
            // candidates as they stand now. A different or missing baseline yields "conflict". A
            // changed object version, or a test case that is no longer a candidate, yields
            // "outdated".
            var current = await CreateModelAsync(project, user, chapter, cancellationToken);
            if (!current.HasBaseline || current.BaselineId != request.BaselineId || current.BaselineRevision != request.BaselineRevision)
                return RequirementMaintenanceMutationResult.Fail("conflict");

            if (!string.Equals(current.CurrentObjectVersion, request.CurrentObjectVersion, StringComparison.Ordinal)
                || current.Candidates.All(candidate => candidate.TestCaseId != request.TestCaseId))
            {
                return RequirementMaintenanceMutationResult.Fail("outdated");
            }

            var subject = AiAccessEvaluator.CreateSubject(project, user);
            // The binding records the server's current version, which equals the request's after
            // the check above, and a UTC timestamp taken here; that timestamp is the value later
            // compared with OrderBy(CreatedUtc).
            var binding = new RequirementMaintenanceDecisionBinding(
                request.DecisionId,
                request.BaselineId,
                request.BaselineRevision,
                subject.ProjectReference,
                subject.ProjectUserReference,
                chapter.ID,
                request.TestCaseId,
                current.CurrentObjectVersion,
                request.Decision,
                DateTime.UtcNow);

            try
            {
                await store.SaveDecisionAsync(binding, cancellationToken);
                await AuditBestEffortAsync("requirement-maintenance-decision-saved", project, user, new Dictionary<string, string>
                {
                    ["requirementId"] = chapter.ID.ToString(CultureInfo.InvariantCulture),
                    ["testCaseId"] = request.TestCaseId.ToString(CultureInfo.InvariantCulture),
                    ["decision"] = request.Decision.ToString(),
                }, cancellationToken);
                return RequirementMaintenanceMutationResult.Success();
            }
            catch (RequirementMaintenanceConcurrencyException ex)
            {
                logger.LogInformation(ex, "The requirement-maintenance decision changed concurrently.");
                return RequirementMaintenanceMutationResult.Fail("conflict");
            }
            catch (InvalidOperationException ex)
            {
                logger.LogInformation(ex, "The requirement-maintenance decision was no longer applicable.");
                return RequirementMaintenanceMutationResult.Fail("conflict");
            }
        }

        /// <summary>
        /// Unlike the save paths, deletion does not rebuild a snapshot; it relies only on the store
        /// matching baseline id, expected revision, subject references and requirement id.
        /// </summary>
        public async Task<RequirementMaintenanceMutationResult> DeleteBaselineAsync(Project project, User user, ReqChapter chapter, RequirementMaintenanceDeleteRequest request, CancellationToken cancellationToken)
        {
            // A revision of 0 or less and an empty baseline id are rejected before the store is
            // called.
            if (request.BaselineId == Guid.Empty || request.ExpectedRevision <= 0)
                return RequirementMaintenanceMutationResult.Fail("invalid");

            var subject = AiAccessEvaluator.CreateSubject(project, user);
            try
            {
                await store.DeleteBaselineAsync(request.BaselineId, request.ExpectedRevision, subject.ProjectReference, subject.ProjectUserReference, chapter.ID, cancellationToken);
                await AuditBestEffortAsync("requirement-maintenance-baseline-deleted", project, user, new Dictionary<string, string>
                {
                    ["requirementId"] = chapter.ID.ToString(CultureInfo.InvariantCulture),
                    ["revision"] = request.ExpectedRevision.ToString(CultureInfo.InvariantCulture),
                }, cancellationToken);
                return RequirementMaintenanceMutationResult.Success();
            }
            catch (RequirementMaintenanceConcurrencyException ex)
            {
                logger.LogInformation(ex, "The requirement-maintenance baseline deletion changed concurrently.");
                return RequirementMaintenanceMutationResult.Fail("conflict");
            }
        }

        /// <summary>
        /// The materializer receives the current UI language from
        /// RequirementMaintenanceWebLocalization along with the project, user and requirement.
        /// </summary>
        private RequirementMaintenanceSnapshot CreateSnapshot(Project project, User user, ReqChapter chapter, CancellationToken cancellationToken)
            => materializer.Create(project, user, chapter, RequirementMaintenanceWebLocalization.CurrentLanguage, cancellationToken);

        /// <summary>
        /// Any exception except OperationCanceledException is logged as a warning and swallowed, so
        /// the calling mutation still returns Success. A cancellation, however, propagates even
        /// though the store write has already completed.
        /// </summary>
        private async Task AuditBestEffortAsync(string eventKind, Project project, User user, Dictionary<string, string> metadata, CancellationToken cancellationToken)
        {
            try
            {
                var subject = AiAccessEvaluator.CreateSubject(project, user);
                await auditStore.WriteAsync(new AiAuditEvent
                {
                    EventKind = eventKind,
                    ScenarioId = "requirement-maintenance",
                    ProjectReference = subject.ProjectReference,
                    UserReference = subject.ProjectUserReference,
                    Metadata = metadata,
                }, cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                logger.LogWarning(ex, "Could not write requirement-maintenance audit metadata.");
            }
        }
    }

    /// <summary>
    /// Code is empty on success; otherwise it is one of "invalid", "outdated" or "conflict" as used
    /// by the service above.
    /// </summary>
    public sealed record RequirementMaintenanceMutationResult(bool IsSuccess, string Code)
    {
        public static RequirementMaintenanceMutationResult Success() => new(true, string.Empty);

        public static RequirementMaintenanceMutationResult Fail(string code) => new(false, code);
    }
}
