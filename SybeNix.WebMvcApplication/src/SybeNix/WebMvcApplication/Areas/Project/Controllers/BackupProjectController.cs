/*
 * ChangeImpactController serves the JSON lookups behind the change impact pickers, for analysis
 * sources and library baselines, and sends its index route on to the Library Maintenance page.
 * Each lookup action first resolves the current project and an active user through CurrentContext,
 * returning forbidden when that fails, and then returns a bad request if model binding failed. A
 * request with an id returns one item, and one without an id returns a page of items plus a
 * hasMore flag. Domain exceptions from the services are logged at information level and passed to
 * LookupFailure, which turns their code into a 400 or 404 response.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// The unique id and warnings default to an empty string and array, so readers need not check them
/// for null, but DestinationFolderPath has no default and starts as null.
/// </summary>
internal sealed class BackupProjectRestoreOperationResult
{
   public string DestinationFolderPath { get; set; }
   public string RestoredProjectUniqueId { get; set; } = string.Empty;
   public string[] Warnings { get; set; } = [];
}

/// <summary>
/// Class ChangeImpactController.
/// </summary>
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/change-impact")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class ChangeImpactController : ProjectMvcBaseController
{
   /// <summary>
   /// Written only when a source or baseline lookup is rejected.
   /// </summary>
   ILogger<ChangeImpactController> _logger;

   public ChangeImpactController(ILogger<ChangeImpactController> logger)
   {
      _logger = logger;
   }

   /// <summary>
   /// The bound selection is not read; route values are built from the raw query instead, so only
   /// keys that LibraryMaintenanceRoutes allows for "impact" are passed on.
   /// </summary>
   [HttpGet("")]
   public IActionResult Index([FromQuery] ViewModels.ChangeImpact.ChangeImpactQuery selection)
   {
      // Keep the deep-link contract by delegating selected Library Maintenance scalar query values.
      var routeValues = Request.Query
         .Where(pair => SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance.LibraryMaintenanceRoutes.IsAllowed("impact", pair.Key))
         .ToDictionary(pair => pair.Key, pair => (object)pair.Value.ToString());
      // Set after the copy, so it overrides any tab value that came in the query.
      routeValues["tab"] = "impact";

      return RedirectToAction(nameof(LibraryMaintenanceController.Index), "LibraryMaintenance", routeValues);
   }

   [HttpGet("sources")]
   public IActionResult Sources(string sourceType, string query = null, int skip = 0, int take = 50, string id = null)
   {
      var (project, user) = CurrentContext();

      if (project is null || user is null)
         return HttpForbiddenResult();

      // A value that cannot be bound, such as skip=abc, makes ModelState invalid and yields a 400
      // with the localized "Invalid" message.
      if (!ModelState.IsValid)
         return BadRequest(Localization.ChangeImpactLocalization.Get("Invalid"));

      try
      {
         // Hidden optional-domain routes share the visible option's 404 rather than leaking feature state.
         if (!ProjectFeatureAttribute.AllowsChangeImpact(project.Settings, sourceType, false))
            return NotFound();

         // A given id switches the action from a paged listing to a single-source lookup, in which
         // only the Source part of the analysis result is used.
         if (id is not null)
         {
            var source = Runtime.Code.BusinessLogic.ChangeImpact.ChangeImpactService.Analyze(
               project,
               user,
               new Runtime.Code.BusinessLogic.ChangeImpact.ChangeImpactRequest(sourceType, id, null, null, null, 0, 1),
               HttpContext.RequestAborted).Source;

            // The names that the change impact page's pickers (_ImpactScripts) read.
            return Json(new { id = source.SourceID, title = source.Title, archived = source.Archived });
         }

         var page = Runtime.Code.BusinessLogic.ChangeImpact.ChangeImpactService.GetSourceOptions(project, user,
            new Runtime.Code.BusinessLogic.ChangeImpact.ChangeImpactSourceOptionsRequest(sourceType, query, skip, take),
            HttpContext.RequestAborted);

         // Items use the same id, title and archived names as the single-item response, so a
         // picker can read either shape.
         return Json(new
         {
            items = page.Items.Select(item => new { id = item.SourceID, title = item.Title, archived = item.Archived }),
            hasMore = page.HasMore
         });
      }
      catch (Runtime.Code.BusinessLogic.ChangeImpact.ChangeImpactException exception)
      {
         _logger.LogInformation(exception, "Change impact source lookup rejected: {Code}", exception.Code);
         return LookupFailure(exception);
      }
   }

   /// <summary>
   /// A non-Guid id fails binding and is caught by the ModelState check, not by the service.
   /// </summary>
   [ProjectFeature(ProjectFeature.ReferenceBaselines)]
   [HttpGet("baselines")]
   public IActionResult Baselines(int skip = 0, int take = 50, Guid? id = null)
   {
      var (project, user) = CurrentContext();
      if (project is null || user is null)
         return HttpForbiddenResult();

      if (!ModelState.IsValid)
         return BadRequest(Localization.ChangeImpactLocalization.Get("Invalid"));

      try
      {
         if (id.HasValue)
         {
            var item = Runtime.Code.BusinessLogic.Projects.LibraryBaselines.LibraryBaselineService.Get(project, user, id.Value).Summary;

            return Json(new { id = item.ID, title = item.Name });
         }

         var page = Runtime.Code.BusinessLogic.Projects.LibraryBaselines.LibraryBaselineService.List(project, user, skip, take);
         return Json(new
         {
            items = page.Items.Select(item => new { id = item.ID, title = item.Name }),
            hasMore = page.HasMore
         });
      }
      catch (Runtime.Code.BusinessLogic.Projects.LibraryBaselines.LibraryBaselineException exception)
      {
         _logger.LogInformation(exception, "Change impact baseline lookup rejected: {Code}", exception.Code);
         return LookupFailure(exception);
      }
   }

   (Runtime.Code.BusinessLogic.Projects.Project Project, Runtime.Code.BusinessLogic.UserManagement.User User) CurrentContext()
   {
      var project = this.GetCurrentProject();
      var user = project?.UserManager.GetUserByID(this.GetCurrentUserId());

      // Returns (null, null) when there is no project, the user is unknown or the user is
      // inactive, so callers test both parts.
      return user?.IsActive == true ? (project, user) : default;
   }

   IActionResult LookupFailure(System.Exception exception)
   {
      var code = FailureCode(exception);

      // Only the code "Invalid" gives a 400; every other code gives a 404 with the generic
      // "Unavailable" text, so the client never sees the specific code, which is only logged.
      return StatusCode(code == "Invalid" ? StatusCodes.Status400BadRequest : StatusCodes.Status404NotFound,
         new { Message = Localization.ChangeImpactLocalization.Get(code == "Invalid" ? "Invalid" : "Unavailable") });
   }

   /// <summary>
   /// Callers must pass only a ChangeImpactException or a LibraryBaselineException, because any
   /// other type fails the cast.
   /// </summary>
   static string FailureCode(System.Exception exception) =>
      exception is Runtime.Code.BusinessLogic.ChangeImpact.ChangeImpactException impactException
         ? impactException.Code
         : ((Runtime.Code.BusinessLogic.Projects.LibraryBaselines.LibraryBaselineException)exception).Code;
}
