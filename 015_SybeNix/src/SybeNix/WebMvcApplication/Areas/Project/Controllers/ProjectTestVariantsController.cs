using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// The test-variant settings page's access rule, which the project settings overview asks.
/// </summary>
internal static class ProjectTestVariantsController
{
    internal static bool CanViewProjectTestVariants(User user) =>
        user != null && user.HasRole(UserRole.Administrator, UserRole.TestManager);
}
