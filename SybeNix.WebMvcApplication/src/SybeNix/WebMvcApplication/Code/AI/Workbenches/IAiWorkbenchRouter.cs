/*
 * Prepares an AI workbench launch for a project and user. Implementers write only the
 * four-argument PrepareAsync; the three-argument member forwards to it with
 * CancellationToken.None.
 */
using RuntimeWebMain.AI.Workbenches;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.AI.Workbenches;

public interface IAiWorkbenchRouter
{
    Task<AiWorkbenchPrepareResult> PrepareAsync(
        AiWorkbenchLaunchRequest request,
        Project project,
        User user,
        CancellationToken cancellationToken);

    /// <summary>
    /// The same preparation without a cancellation token.
    /// </summary>
    Task<AiWorkbenchPrepareResult> PrepareAsync(AiWorkbenchLaunchRequest request, Project project, User user)
        => PrepareAsync(request, project, user, CancellationToken.None);
}
