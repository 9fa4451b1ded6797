/*
 * Holds one investigation job for the view: its question, status, budget, optional report, steps
 * with completed and selected counts, the start, advance, cancel and chat URLs, and creation and
 * modification times.
 */
using RuntimeWebMain.AI.Investigations;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed class ProjectAiInvestigationViewModel
{
   public Guid JobId
   {
      get;
      init;
   }

   public string Question { get; init; } = string.Empty;

   public AiInvestigationStatus Status
   {
      get;
      init;
   }

   /// <summary>
   /// Falls back to AiInvestigationBudget.Default when no budget is given.
   /// </summary>
   public AiInvestigationBudget Budget { get; init; } = AiInvestigationBudget.Default;

   public ProjectAiInvestigationReportViewModel? Report
   {
      get;
      init;
   }

   public IReadOnlyList<ProjectAiInvestigationStepViewModel> Steps { get; init; } =
      Array.Empty<ProjectAiInvestigationStepViewModel>();

   /// <summary>
   /// These counts are set on their own rather than computed from Steps, so whoever builds the
   /// model must keep them consistent.
   /// </summary>
   public int CompletedStepCount
   {
      get;
      init;
   }

   public int SelectedStepCount
   {
      get;
      init;
   }

   public string StartUrl { get; init; } = string.Empty;

   public string AdvanceUrl { get; init; } = string.Empty;

   public string CancelUrl { get; init; } = string.Empty;

   public string ChatUrl { get; init; } = string.Empty;

   public DateTime CreatedUtc
   {
      get;
      init;
   }

   public DateTime ModifiedUtc
   {
      get;
      init;
   }
}
