/*
 * Drives the import of requirements from the project's ticket source. TicketImport renders the
 * page and lists the documents the user may add chapters to. Preview and Apply hand the same JSON
 * request to TicketRequirementImportService. Schedule stores a daily job that repeats a prepared
 * import. All four run through TicketImportCall, which resolves the project and user, refuses
 * projects with requirements disabled, builds one TicketRequirementImportSource per call and turns
 * a TicketRequirementImportException into a 400 that carries the code and its localized text.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
   using System;
   using System.Linq;
   using System.Text.Json;
   using Microsoft.AspNetCore.Mvc;
   using Microsoft.Extensions.DependencyInjection;
   using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
   using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
   using SybeNix.WebMvcApplication.Code.Scheduling;
   using SybeNix.WebMvcApplication.Localization;
   using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
   using User = SybeNix.Runtime.Code.BusinessLogic.UserManagement.User;

   /// <summary>
   /// Requirements from the project's bug tracker (Azure DevOps, GitLab or GitHub): the tickets a filter finds are
   /// previewed as the chapters they make or change in a document, then applied, or applied again every day.
   /// </summary>
   public sealed partial class RequirementsController
   {
      [HttpGet("ticket-import")]
      public IActionResult TicketImport([FromQuery] int documentId) => TicketImportCall((project, user, source) =>
      {
         // A null source name answers 404 with the NotAvailable text instead of rendering the
         // page.
         string? type = source.Name;
         if (type == null) return NotFound(TicketImportText("NotAvailable"));
         ViewData["Title"] = TicketRequirementImportLocalization.Get("Title");
         ViewData["DocumentId"] = documentId;
         // Only documents the user may create chapters in are offered as targets. The label falls
         // back to the title when a document has no full visual path.
         var targets = project.RequirementsManager.GetAllReqDocuments().Cast<ReqDocument>()
            .Where(document => RequirementStructureService.CanCreateChapter(project, user, document))
            .Select(document => new TicketRequirementTarget(document.ID, document.FullVisualPath ?? document.Title)).ToArray();
         // The trailing flags are positional. The first says whether a new document may be created
         // with a null parent folder. The next is true for every source name except "GitHub", and
         // the last two are true only for "AzureDevOps". These names are compared exactly, case
         // included.
         return View(new TicketRequirementImportPage(TicketRequirementImportLocalization.SourceName(type), targets,
            RequirementStructureService.CanCreateDocument(project, user, null), type != "GitHub", type == "AzureDevOps", type == "AzureDevOps"));
      });

      [HttpPost("ticket-import/preview")]
      [ValidateAntiForgeryToken]
      public IActionResult TicketImportPreview([FromBody] TicketRequirementImportRequest request) =>
         TicketImportCall((project, user, source) => Json(new TicketRequirementImportService(project, user, source).Preview(request)));

      [HttpPost("ticket-import/apply")]
      [ValidateAntiForgeryToken]
      public IActionResult TicketImportApply([FromBody] TicketRequirementImportRequest request) => TicketImportCall((project, user, source) =>
      {
         var result = new TicketRequirementImportService(project, user, source).Apply(request);
         // Url points at the Document action for the imported document, so the client can open it.
         // The four counts report what the import changed.
         return Json(new { result.DocumentId, result.Created, result.Updated, result.MarkedMissing, result.Skipped, Url = Url.Action(nameof(Document), new { id = result.DocumentId }) });
      });

      /// <summary>Repeats the previewed import of an existing document every day at <c>Time</c> (HH:mm, the server's time zone), as this user.</summary>
      [HttpPost("ticket-import/schedule")]
      [ValidateAntiForgeryToken]
      public IActionResult TicketImportSchedule([FromBody] TicketImportScheduleRequest request) => TicketImportCall((project, user, source) =>
      {
         // The request is deconstructed positionally into the filter and the time text.
         var (filter, time) = request;
         // Only text that matches the exact HH:mm pattern is accepted. Anything else, such as
         // "25:00", answers 400 with the InvalidSelection text and stores nothing.
         if (!TimeOnly.TryParseExact(time, "HH:mm", out var at)) return BadRequest(TicketImportText("InvalidSelection"));
         // The definition is prepared before the store is reached, so an exception thrown here
         // means no job is saved.
         var definition = new TicketRequirementImportService(project, user, source).PrepareSchedule(filter);
         // The job starts with id 0. Its name is the page title, a colon and the target document's
         // title, and the part after the colon stays empty if the document is not found. The cron
         // puts the minute before the hour, so 07:30 gives "30 7 * * *". The server's local time
         // zone id and the serialized definition are stored with the job, and the user's id in "D"
         // format is passed to SaveRequirementSync as well.
         var job = HttpContext.RequestServices.GetRequiredService<ScheduledJobStore>().SaveRequirementSync(
            new ScheduledJob(0, $"{TicketRequirementImportLocalization.Get("Title")}: {project.RequirementsManager.GetDocumentByID(filter.DocumentId)?.Title}",
               ScheduledJob.RequirementSyncKind, project.UniqueIDAsString, user.UniqueID, $"{at.Minute} {at.Hour} * * *", TimeZoneInfo.Local.Id, true, 0, null)
            { RequirementSyncDefinition = JsonSerializer.Serialize(definition) }, user.UniqueID.ToString("D"));
         // Echoes the stored job's id, cron and time zone id back to the page.
         return Json(new { job.Id, job.Cron, job.TimeZoneId });
      });

      /// <summary>The call with the project's ticket source; a refused import answers 400 with the text of its code.</summary>
      private IActionResult TicketImportCall(Func<Project, User, TicketRequirementImportSource, IActionResult> action) => DoCallExceptionWrapped(() =>
      {
         var project = this.GetCurrentProject();
         if (project == null) return ProjectNotFound();
         var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
         if (user == null) return UserNotFound();
         // This check runs after the project and user lookups, so an unknown project still answers
         // ProjectNotFound rather than this text.
         if (!project.Settings.RequirementsEnabled) return NotFound(WebUiRes.UiRequirementsAreNotActive_4605549B);
         // The source is constructed inside the try, so an import exception from its constructor
         // is caught too. Only TicketRequirementImportException becomes a 400 here; any other
         // exception is left to DoCallExceptionWrapped.
         try { return action(project, user, new TicketRequirementImportSource(project, user)); }
         catch (TicketRequirementImportException exception) { return BadRequest(new { exception.Code, Message = TicketImportText(exception.Code) }); }
      });

      /// <summary>
      /// Error texts are keyed "Error" plus the code. For example, code NotAvailable reads the key
      /// ErrorNotAvailable.
      /// </summary>
      private static string TicketImportText(string code) => TicketRequirementImportLocalization.Get("Error" + code);
   }
}
