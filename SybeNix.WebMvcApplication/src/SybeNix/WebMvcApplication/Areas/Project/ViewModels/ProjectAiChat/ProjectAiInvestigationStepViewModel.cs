/*
 * Describes one investigation step for display: capability, knowledge operation, entity, source
 * kind, fields, filters and limit, plus selection, status and result count, with every member
 * init-only.
 */
using RuntimeWebMain.AI.Investigations;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed class ProjectAiInvestigationStepViewModel
{
   public string StepId { get; init; } = string.Empty;

   /// <summary>
   /// Alias of StepId: initialising either one sets the same value, so whichever is written last
   /// wins.
   /// </summary>
   public string Id { get => StepId; init => StepId = value; }

   public string Capability { get; init; } = string.Empty;

   public string? Reason { get; init; }

   public bool IsAdvisorySource { get; init; }

   public ProjectKnowledgeOperation Operation
   {
      get;
      init;
   }

   public string Entity { get; init; } = string.Empty;

   public string SourceKind { get; init; } = string.Empty;

   /// <summary>
   /// Defaults to an empty array, so a step built without fields or filters has empty lists rather
   /// than null.
   /// </summary>
   public IReadOnlyList<string> Fields { get; init; } = Array.Empty<string>();

   public IReadOnlyList<ProjectKnowledgeFilter> Filters { get; init; } = Array.Empty<ProjectKnowledgeFilter>();

   public int Limit
   {
      get;
      init;
   }

   public bool IsSelected
   {
      get;
      init;
   }

   public AiInvestigationStepStatus Status
   {
      get;
      init;
   }

   public long? ResultCount
   {
      get;
      init;
   }
}
