#nullable enable
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// A test run's state commands from the performed-tests page: finish, reopen and delete, through the run lifecycle's
/// rights and checks (FinishTestRun, Delete).
/// </summary>
public sealed partial class TestRunController
{
    [HttpPost("FinishTestRun/{id:int}")]
    [Produces("application/json")]
    public IActionResult FinishTestRun(int id) => RunLifecycleCommand(id, TestRunLifecycleOperation.Finish);

    [HttpPost("ReopenTestRun/{id:int}")]
    [Produces("application/json")]
    public IActionResult ReopenTestRun(int id) => RunLifecycleCommand(id, TestRunLifecycleOperation.Reopen);

    // No route constraint: the page's URL template puts "__id__" where the ID goes.
    [HttpPost("Delete/{id}")]
    [Produces("application/json")]
    public IActionResult Delete(int id) => RunLifecycleCommand(id, TestRunLifecycleOperation.Delete);

    private IActionResult RunLifecycleCommand(int id, TestRunLifecycleOperation operation) => DoCallExceptionWrapped(() =>
    {
        var project = GetCurrentProject();
        if (project is null) return ProjectNotFound();
        var user = project.UserManager.GetUserByID(GetCurrentUserId());
        if (user is null) return UserNotFound();

        var preparation = TestRunLifecycleService.PrepareCommand(project, user, id, operation);
        var result = preparation.Code == TestRunLifecycleCode.Succeeded ? TestRunLifecycleService.Execute(project, user, preparation) : null;
        var code = result?.Code ?? preparation.Code;
        return code == TestRunLifecycleCode.Succeeded
            ? Json(new { Result = true })
            : Json(new { Result = false, ErrorMessage = TestRunLifecycleFailureMessage(code, operation) });
    });
}
