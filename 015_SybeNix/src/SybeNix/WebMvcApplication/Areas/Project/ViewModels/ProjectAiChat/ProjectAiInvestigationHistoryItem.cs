using RuntimeWebMain.AI.Investigations;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

/// <summary>
/// One row in the investigation history list; Url is supplied ready for linking.
/// </summary>
public sealed record ProjectAiInvestigationHistoryItem(
   Guid JobId,
   string Question,
   AiInvestigationStatus Status,
   DateTime ModifiedUtc,
   string Url);
