/*
 * Three shapes for admin review of AI evaluation candidates: an immutable record that projects a
 * stored candidate for display, a mutable form model bound when an admin proposes a new candidate,
 * and a small model that carries a review decision. The create form has an outcome class and a
 * safe-content confirmation that the display record lacks. The display record has identity,
 * revision, status and timestamps that the create form lacks.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

using System.ComponentModel.DataAnnotations;

using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

using RuntimeWebMain.AI.Feedback;

/// <summary>
/// Positional record, so each value is fixed at construction and equality compares all fifteen
/// values; ReviewedUtc stays null where no review time exists.
/// </summary>
public sealed record AdminAiEvaluationCandidateViewModel(
   Guid CandidateId,
   int Revision,
   AiEvaluationCandidateStatus Status,
   string SourceFeatureId,
   string SourceCapabilityId,
   AiFeedbackResultKind SourceResultKind,
   AiFeedbackReason SourceReason,
   int FeedbackCountSnapshot,
   string BaseCaseId,
   AiEvaluationCandidateCheckKind CheckKind,
   AiEvaluationCandidateDataClassification DataClassification,
   string CheckValue,
   DateTime CreatedUtc,
   DateTime ModifiedUtc,
   DateTime? ReviewedUtc);

/// <summary>
/// String properties start empty rather than null, so a post that omits a field still binds to a
/// usable instance.
/// </summary>
public sealed class AdminAiEvaluationCandidateCreateModel
{
   public string SourceFeatureId { get; set; } = string.Empty;
   public string SourceCapabilityId { get; set; } = string.Empty;
   public AiFeedbackResultKind SourceResultKind { get; set; }
   public AiFeedbackReason SourceReason { get; set; }
   public AiFeedbackOutcomeClass SourceOutcomeClass { get; set; }
   public string BaseCaseId { get; set; } = string.Empty;
   public AiEvaluationCandidateCheckKind CheckKind { get; set; }
   public AiEvaluationCandidateDataClassification DataClassification { get; set; }
   public string CheckValue { get; set; } = string.Empty;
   public bool ConfirmSafeContent { get; set; }
}

/// <summary>
/// Pairs the candidate id with the revision the admin was shown and the status chosen for it.
/// </summary>
public sealed class AdminAiEvaluationCandidateReviewModel
{
   public Guid CandidateId { get; set; }
   public int Revision { get; set; }
   public AiEvaluationCandidateStatus Status { get; set; }
}
