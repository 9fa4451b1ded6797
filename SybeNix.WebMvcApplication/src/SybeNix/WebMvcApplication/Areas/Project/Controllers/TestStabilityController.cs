/*
 * Serves the triage editor for one test stability group under project/test-stability, behind the
 * "project" policy with response caching disabled. GET and POST on the edit route both go through
 * EditCore: the GET passes no form, and the POST passes the posted form once its antiforgery token
 * is validated.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.QualityReports;
using System;
using SybeNix.Runtime;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[Area("Project")]
[Route("project/test-stability")]
[Authorize(Policy = "project")]
[ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
public sealed partial class TestStabilityController : ProjectMvcBaseController
{
    /// <summary>
    /// Only its Enabled flag is read, and it is passed to each triage editor created here.
    /// </summary>
    private readonly DemoAiBudgetOptions aiBudgetOptions;
    private readonly TestStabilityWebService stability;
    private readonly ILogger<TestStabilityController> logger;

    [HttpGet("")]
    public IActionResult Index([FromQuery] TestStabilityQuery query)
    {
        // Route values come from the raw request query through
        // LibraryMaintenanceRoutes.ResultValues, not from the bound query object.
        return RedirectToAction(
            nameof(LibraryMaintenanceController.Index),
            "LibraryMaintenance",
            LibraryMaintenanceRoutes.ResultValues(Request.Query));
    }

    [HttpGet("groups/{groupId}/edit")]
    public IActionResult Edit([FromRoute] string groupId, [FromQuery] TestStabilityQuery query)
    {
        // A null form marks a plain view request rather than a submission.
        return EditCore(groupId, query, null);
    }

    [HttpPost("groups/{groupId}/edit")]
    [ValidateAntiForgeryToken]
    public IActionResult Save(
        [FromRoute] string groupId,
        [FromQuery] TestStabilityQuery query,
        [FromForm] TestStabilityTriageForm form)
    {
        return EditCore(groupId, query, form);
    }

    private TestStabilityTriageEditor CreateEditor(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestStabilityQuery? query, string groupId) =>
        stability.CreateTriageEditor(project, user, query, groupId, aiBudgetOptions.Enabled);

    private IActionResult EditError(
        TestStabilityTriageEditor editor,
        TestStabilityTriageForm form,
        int status,
        string key)
    {
        // The status is set on the response so the failure is reported while the same Edit view is
        // shown again with the submitted form and the error key.
        Response.StatusCode = status;
        return View("Edit", new TestStabilityTriagePage(editor, form, key));
    }
}
