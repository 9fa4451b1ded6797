/*
 * Carries an export request as an integer id plus kind and format strings, both defaulting to
 * empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed class ProjectAiChatRequirementWordExportRequest
{
   public int Id
   {
      get;
      init;
   }

   public string Kind { get; init; } = string.Empty;

   public string Format { get; init; } = string.Empty;
}
