/*
 * Adds library test units, cases and variants to a plan's template or a planned unit. After the
 * usual project and user lookup, PlannedTestLibraryAddService prepares the request and then
 * executes it. The outcome's code and its three added counts go back as JSON.
 */
#nullable enable
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Adds library test units, cases and variants to a plan's template or a planned unit (the page's library-add dialog).
    /// </summary>
    public sealed partial class PerformedTestsController
    {
        [HttpPost("library-add")]
        public IActionResult AddLibraryItems([FromBody] PlannedTestLibraryAddRequest request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();

            var service = new PlannedTestLibraryAddService();
            // Prepare must run before Execute, because Execute consumes what Prepare returned.
            var result = service.Execute(service.Prepare(project, user, request));
            // IsSuccess is true only for the Succeeded code. Code is sent as its declared name,
            // and the three counts are sent whatever the code is.
            return Json(new
            {
                IsSuccess = result.Code == PlannedTestLibraryAddCode.Succeeded,
                Code = result.Code.DeclaredName(),
                result.AddedUnitCount,
                result.AddedCaseCount,
                result.AddedVariantCount,
            });
        });
    }
}
