using RuntimeWebMain.AI.Investigations;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

/// <summary>
/// One row in the investigation history list; Url is supplied ready for linking.
/// </summary>
public sealed record ProjectAiInvestigationHistoryItem(
   Guid JobId,
   string Question,
   string Status,
   DateTime ModifiedUtc,
   string Url)
{
   /// <summary>
   /// A row filled member by member (the chat page's recent investigations): the execution id is the job id,
   /// the title its question; the status is the text the controller gives it.
   /// </summary>
   public ProjectAiInvestigationHistoryItem() : this(Guid.Empty, string.Empty, string.Empty, default, string.Empty) { }

   public Guid ExecutionId { get => JobId; init => JobId = value; }
   public string Title { get => Question; init => Question = value; }
   public string Intent { get; init; } = string.Empty;
   public DateTime RequestedAt { get; init; }
   public string? ReportTitle { get; init; }
   public string ChatUrlTemplate { get; init; } = string.Empty;
   public string RenameUrlTemplate { get; init; } = string.Empty;
   public string PinUrlTemplate { get; init; } = string.Empty;
   public string DeleteUrlTemplate { get; init; } = string.Empty;
   public string ExcelUrlTemplate { get; init; } = string.Empty;
   public string StatusUrlTemplate { get; init; } = string.Empty;
   public string ResultUrlTemplate { get; init; } = string.Empty;
   public string CancelUrlTemplate { get; init; } = string.Empty;
}
