/*
 * Shows and saves the triage of a failure group on the test stability page. EditCore builds a
 * TestStabilityTriageEditor for the group and shows the form when none was posted. A posted form
 * is validated and the change goes to the controller's TestStabilityWebService. Access, lookup,
 * validation and revision-conflict failures become 403, 404, 400 and 409 answers.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.QualityReports;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.FailureGroups;
using SybeNix.RuntimeClientServerShared.QualityReports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class TestStabilityController
{
    public TestStabilityController(DemoAiBudgetOptions aiBudgetOptions, ILogger<TestStabilityController> logger)
    {
        this.aiBudgetOptions = aiBudgetOptions;
        this.logger = logger;
        // The web service is created here, one per controller instance, while the AI budget
        // options and the logger come from dependency injection.
        stability = new TestStabilityWebService();
    }

    /// <summary>
    /// Shows the triage dialog of a failure group (form null) or saves the submitted form. A group the
    /// user may not triage is forbidden, an unknown group id is not found; an invalid or stale form is
    /// shown again with its error.
    /// </summary>
    private IActionResult EditCore(string groupId, TestStabilityQuery query, TestStabilityTriageForm? form)
    {
        var project = this.GetCurrentProject();
        if (project == null) return ProjectNotFound();
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        // An unknown user is forbidden here rather than answered as user not found.
        if (user == null) return HttpForbiddenResult();
        TestStabilityTriageEditor editor;
        try
        {
            editor = CreateEditor(project, user, query, groupId);
        }
        catch (UnauthorizedAccessException)
        {
            return HttpForbiddenResult();
        }
        catch (ArgumentException)
        {
            return NotFound();
        }
        // With no form posted, the dialog is filled from the group's current triage.
        if (form == null)
            return View("Edit", new TestStabilityTriagePage(editor, TestStabilityTriageForm.From(editor.Group.Triage)));
        // An exception-until date that cannot be read counts as invalid input, just like a
        // model-state error.
        if (!ModelState.IsValid || !form.TryGetExceptionUntilUtc(out var untilUtc))
            return EditError(editor, form, StatusCodes.Status400BadRequest, "TriageInvalid");
        try
        {
            // A missing ExpectedRevision is sent as 0. A triage changed since the form was loaded
            // ends in the 409 branch below, and the AI budget option's Enabled flag goes along
            // with the save.
            stability.SaveTriage(project, user, query, groupId,
                new FailureGroupTriageChange(form.ExpectedRevision ?? 0, form.AssigneeId, form.Status, form.TicketUrl, untilUtc, form.ExceptionReason),
                aiBudgetOptions.Enabled);
        }
        catch (FailureGroupTriageConflictException exception)
        {
            logger.LogInformation(exception, "Failure group triage changed since the form was loaded.");
            return EditError(editor, form, StatusCodes.Status409Conflict, "TriageConflict");
        }
        catch (ArgumentException exception)
        {
            logger.LogInformation(exception, "Failure group triage was rejected.");
            return EditError(editor, form, StatusCodes.Status400BadRequest, "TriageInvalid");
        }
        catch (UnauthorizedAccessException)
        {
            return HttpForbiddenResult();
        }
        // After a save, the list for the same query is rendered directly in this response.
        return Index(query);
    }
}
