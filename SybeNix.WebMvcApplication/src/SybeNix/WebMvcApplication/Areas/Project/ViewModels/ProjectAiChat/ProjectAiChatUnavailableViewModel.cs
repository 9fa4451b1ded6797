/*
 * Data for the page shown when project AI chat cannot be used, with permission flags and a
 * configuration health report.
 */
using SybeNix.WebMvcApplication.Code.AI.Administration;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed class ProjectAiChatUnavailableViewModel
{
   public bool CanManageAi { get; init; }

   public bool CanManageProjectAccess { get; init; }

   public AiConfigurationHealthReport ConfigurationHealth { get; init; } = default!;
}
