/*
 * Request bodies for renaming a chat and for setting its pinned state.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed class ProjectAiChatRenameRequest
{
   public string Title { get; init; } = string.Empty;
}

public sealed class ProjectAiChatPinRequest
{
   public bool IsPinned { get; init; }
}
