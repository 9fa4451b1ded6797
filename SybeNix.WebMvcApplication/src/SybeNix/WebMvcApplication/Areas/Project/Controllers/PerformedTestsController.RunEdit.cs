/*
 * Serves the edit dialog for a test run as two JSON actions that share one lifecycle service. The
 * GET action combines the service's context for the run with the run and its edit snapshot, and
 * returns the current values plus the fingerprint the client must send back. The POST action
 * checks the state, turns the request into a metadata request, and runs the update with that
 * fingerprint and a callback that saves promoted attributes. Dates go out and come back as
 * invariant-culture strings through the two helpers at the end.
 */
#nullable enable
using System.Globalization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// The performed-tests page's edit dialog of a test run: its title, environment, state, dates and promoted attributes read with the run's
    /// edit fingerprint, and saved through the run lifecycle, refused with 409 when the run changed meanwhile.
    /// </summary>
    public sealed partial class PerformedTestsController
    {
        /// <summary>
        /// Created once for the type and shared by every request to this controller.
        /// </summary>
        private static readonly TestRunLifecycleService RunLifecycle = new();

        [HttpGet("test-run/{id:int}/edit-info")]
        [Produces("application/json")]
        public IActionResult TestRunEditInfo(int id) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            var context = RunLifecycle.CreateContext(project, user, id);
            var (run, snapshot) = PlanningEditState.ReadRun(project, id);
            // A missing context or run gives 404 before the update permission is checked, so a
            // missing run is never reported as forbidden.
            if (context == null || run == null) return NotFound();
            if (!context.CanUpdate) return JsonForbidden();

            // Without a snapshot the fingerprint is an empty string. Distinct drops repeats when
            // several TestRunState names share one numeric value, so each state appears once in
            // the list.
            return Json(new
            {
                IsSuccess = true,
                Model = new PerformedTestsTestRunEditInfoViewModel
                {
                    ExpectedEditFingerprint = snapshot?.ExpectedEditFingerprint ?? string.Empty,
                    TestRunId = id,
                    Title = run.Name ?? string.Empty,
                    State = (int)run.State,
                    DateStarted = FormatRunDate(context.DateStarted),
                    DateFinished = FormatRunDate(context.DateFinished),
                    ValidFrom = FormatRunDate(context.ValidFrom),
                    ValidTo = FormatRunDate(context.ValidTo),
                    Environment = context.Environment,
                    Environments = context.Environments.ToArray(),
                    States = Enum.GetValues<TestRunState>().Distinct().Select(state => new PerformedTestsSelectItemViewModel { Id = (int)state, Text = state.DeclaredName() }).ToList(),
                    DynamicAttributes = AttributeViewModelHelper.CreatePromotedAttributes(project, run)
                }
            });
        });

        [HttpPost("test-run/{id:int}/edit")]
        [Produces("application/json")]
        public IActionResult TestRunEdit(int id, [FromBody] PerformedTestsTestRunUpdateRequest? request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            // A missing body or a state number that matches no TestRunState member, such as 99, is
            // rejected before any update is prepared.
            if (request == null || !Enum.IsDefined(typeof(TestRunState), request.State))
                return Json(new { IsSuccess = false, Message = WebUiRes.UiTheStatusIsInvalid_FCD195A2 });

            // Date strings that are empty or cannot be parsed become null rather than causing an
            // error.
            var preparation = RunLifecycle.PrepareUpdate(project, user, new TestRunMetadataRequest(id, request.Title, request.Environment,
                ParseRunDate(request.DateStarted), ParseRunDate(request.DateFinished), ParseRunDate(request.ValidFrom), ParseRunDate(request.ValidTo),
                (TestRunState)request.State));
            // When DynamicAttributes is null, the callback does nothing and the saving method is
            // never called.
            var result = RunLifecycle.ExecuteEditedHeader(project, user, preparation, request.ExpectedEditFingerprint ?? string.Empty,
                run => { if (request.DynamicAttributes != null) SavePromotedDynamicAttributes(run, request.DynamicAttributes); }, out var conflict);
            // The conflict is checked before the result code, so a fingerprint mismatch always
            // gives 409 whatever the code says.
            if (conflict != null) return Conflict(conflict.AsConflictResponse());
            return result.Code == TestRunLifecycleCode.Succeeded
                ? Json(new { IsSuccess = true, Message = WebUiRes.UiTheTestRunWasSaved_3B8C748D })
                : Json(new { IsSuccess = false, Message = TestRunController.TestRunLifecycleFailureMessage(result.Code, result.Operation) });
        });

        /// <summary>
        /// Writes to whole seconds with no offset, so a value with 250 ms loses the milliseconds.
        /// </summary>
        private static string? FormatRunDate(DateTime? value) => value?.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>
        /// Reads the invariant format that FormatRunDate writes, so dates sent out by the GET
        /// action parse again on save.
        /// </summary>
        private static DateTime? ParseRunDate(string? value) =>
            DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;
    }
}
