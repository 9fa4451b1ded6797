/*
 * Refreshes one quality lens for a project and user, and returns null when access is denied or the
 * lens cannot be used. Unless the caller passes bypassAiAccess, the AI access check runs first.
 * The lens definition is then loaded, its contract version and plan are checked, and the plan is
 * executed. The result is turned into evidence and a new snapshot, which is compared with the
 * previously stored snapshot and then saved in its place.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.QualityLenses;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Code.AI.QualityLenses
{
    public sealed class QualityLensExecutionService
    {
        private readonly AiAccessEvaluator _accessEvaluator;
        private readonly IQualityLensStore _store;
        private readonly ProjectKnowledgePlanValidator _planValidator;
        private readonly ProjectKnowledgeExecutionService _knowledgeExecution;
        private readonly ProjectKnowledgeEvidenceBuilder _evidenceBuilder;
        private readonly QualityLensSnapshotFactory _snapshotFactory;

        public QualityLensExecutionService(AiAccessEvaluator accessEvaluator, IQualityLensStore store, ProjectKnowledgePlanValidator planValidator, ProjectKnowledgeExecutionService knowledgeExecution, ProjectKnowledgeEvidenceBuilder evidenceBuilder, QualityLensSnapshotFactory snapshotFactory)
        {
            _accessEvaluator = accessEvaluator;
            _store = store;
            _planValidator = planValidator;
            _knowledgeExecution = knowledgeExecution;
            _evidenceBuilder = evidenceBuilder;
            _snapshotFactory = snapshotFactory;
        }

        public async Task<QualityLensEvaluationResult> RefreshAsync(Guid lensId, Project project, User user, AiCapabilitySurface surface, CancellationToken cancellationToken, bool bypassAiAccess = false)
        {
            ArgumentNullException.ThrowIfNull(project);
            ArgumentNullException.ThrowIfNull(user);
            // The CommandCenter surface maps to the CommandCenter access action, and every other
            // surface is checked as Chat.
            AiAccessAction action = surface == AiCapabilitySurface.CommandCenter ? AiAccessAction.CommandCenter : AiAccessAction.Chat;
            if (!bypassAiAccess)
            {
                AiAccessDecision decision = await _accessEvaluator.EvaluateAsync(project, user, action, true, cancellationToken);
                if (!decision.IsAllowed) return null;
            }
            string projectReference = project.UniqueIDAsString;
            // Formatting with the invariant culture keeps the user key the same whatever the
            // current culture is, so stored definitions and snapshots match on every lookup.
            string userReference = user.ID.ToString(CultureInfo.InvariantCulture);
            QualityLensDefinition definition = _store.GetAccessible(lensId, projectReference, userReference);
            // A missing lens and one with any other contract version both return null, the same
            // result as denied access, so callers cannot tell these cases apart.
            if (definition == null || !string.Equals(definition.ContractVersion, "quality-lens/v1", StringComparison.Ordinal)) return null;
            ProjectKnowledgeValidationResult validation = _planValidator.Validate(definition.Plan);
            // Unlike the null returns above, an invalid stored plan is treated as an error and
            // throws.
            if (!validation.IsValid) throw new InvalidOperationException(QualityLensLocalization.LensUnavailable);
            // The previous snapshot must be read before UpsertSnapshot runs below, because reading
            // it afterwards would return the current snapshot and the diff would compare the
            // snapshot with itself.
            QualityLensSnapshot previous = _store.GetSnapshot(lensId, projectReference, userReference);
            ProjectKnowledgeResult execution = _knowledgeExecution.Execute(definition.Plan, project, user, cancellationToken);
            ProjectAiChatEvidenceSet evidence = _evidenceBuilder.Build(definition.Title, projectReference, execution);
            QualityLensSnapshot current = _snapshotFactory.Create(lensId, definition.VersionId, evidence);
            QualityLensDiff diff = QualityLensDiffBuilder.Compare(previous, current);
            // The new snapshot replaces the previous one only after the diff is built, so each
            // refresh is compared with the result of the refresh before it.
            _store.UpsertSnapshot(current, projectReference, userReference);
            return new QualityLensEvaluationResult(definition, current, diff, evidence);
        }
    }
}
