/*
 * Chat action availability states; a default value 0 means Available.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat
{
    public enum ProjectAiChatActionAvailabilityState
    {
        Available,
        DisabledGlobally,
        DisabledForProject,
        InsufficientPermissions
    }
}
