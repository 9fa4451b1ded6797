namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
   using System;
   using System.IO;
   using System.Linq;
   using System.Threading;
   using System.Threading.Tasks;
   using Microsoft.AspNetCore.Http;
   using Microsoft.AspNetCore.Mvc;
   using Ralvenor.VoyagerLibrary.Core.Common.IO;
   using Ralvenor.VoyagerLibrary.Core.Tools.Text;
   using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordDocumentPreparation;
   using SybeNix.Runtime.Code.BusinessLogic.Reviews;
   using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
   using SybeNix.WebMvcApplication.Code.Http;
   using SybeNix.WebMvcApplication.Localization;
   using ImportRequest = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementWordImportRequest;
   using PageImportRequest = SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements.RequirementWordImportRequest;

   /// <summary>
   /// The Word import of the detail page: the upload is staged and its heading structure previewed with the chosen
   /// options, then the chosen chapters are imported with the preview's fingerprint; and the preparation of a Word file
   /// (an index entry on each heading, which the import reads as the chapter's identity).
   /// </summary>
   public sealed partial class RequirementsController
   {
      /// <summary>
      /// Stages the uploaded file (or takes the staged one of <c>Token</c>) and answers its headings, the counts the import
      /// with these options would make and the fingerprint that the import must send back.
      /// </summary>
      [HttpPost("word-import/preview")]
      [ValidateAntiForgeryToken]
      [RequestSizeLimit(RequirementWordImportService.MaximumUploadBytes + 1_048_576)]
      public async Task<IActionResult> PreviewWordImport([FromForm] PageImportRequest request, IFormFile? file, [FromServices] RequirementWordImportStagingService staging,
         CancellationToken cancellationToken)
      {
         var resolved = ResolveWordImportRequest();
         if (resolved.Result != null) return resolved.Result;
         string projectId = resolved.Project.UniqueIDAsString;
         if (file != null)
         {
            var staged = await staging.StageAsync(projectId, resolved.User.ID, file, cancellationToken);
            if (staged.Code != RequirementWordImportStageCode.Succeeded) return WordImportFailure(RequirementWordImportCode.InvalidSource);
            request.Token = staged.Ticket!.Token;
         }
         using var lease = staging.Open(request.Token, projectId, resolved.User.ID);
         if (lease == null) return WordImportFailure(RequirementWordImportCode.InvalidSource);
         var preparation = new RequirementWordImportService().Prepare(resolved.Project, resolved.User, lease.Source, ToImportRequest(request));
         if (preparation.Code != RequirementWordImportCode.Succeeded) return WordImportFailure(preparation.Code);
         return Json(new
         {
            IsSuccess = true,
            request.Token,
            lease.Source.OriginalFileName,
            Items = preparation.SourceItems.Select(item => new { Id = item.Unique, ParentId = item.ParentUnique, item.Title, item.Level, item.Selected }),
            preparation.Destination.ExistingChapterHandlingAvailable,
            ReviewStates = resolved.Project.Settings.ReviewSettings.EnableReview
               ? Enum.GetValues<ReviewItemState>().Select(state => new { Value = state.DeclaredName(), Text = StringHelper.GetEnumDescription(state, true) }).ToArray()
               : [],
            preparation.Preview,
            Summary = RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewRequirementWordImport(preparation.Preview.DocumentCreateCount,
               preparation.Preview.ChapterCreateCount, preparation.Preview.ChapterOverwriteCount, preparation.Preview.ChapterSkipCount),
            preparation.Fingerprint,
         });
      }

      /// <summary>Imports the chosen headings of the staged file; the fingerprint must be the one of the last preview with the same options.</summary>
      [HttpPost("word-import")]
      [ValidateAntiForgeryToken]
      public IActionResult ImportWordDocument([FromBody] PageImportRequest request, [FromServices] RequirementWordImportStagingService staging)
      {
         var resolved = ResolveWordImportRequest();
         if (resolved.Result != null) return resolved.Result;
         if (request == null) return WordImportFailure(RequirementWordImportCode.InvalidRequest);
         using var lease = staging.Open(request.Token, resolved.Project.UniqueIDAsString, resolved.User.ID);
         if (lease == null) return WordImportFailure(RequirementWordImportCode.InvalidSource);
         var result = new RequirementWordImportService().Execute(resolved.Project, resolved.User, lease.Source, ToImportRequest(request), request.ExpectedFingerprint);
         if (result.Code != RequirementWordImportCode.Succeeded) return WordImportFailure(result.Code);
         staging.Consume(lease);
         return Json(new
         {
            IsSuccess = true,
            Message = RuntimeWebMain.AI.Actions.AiActionLocalization.CompletedRequirementWordImport(result.ImportSuccessCount, result.ReplacedCount, result.SkippedCount),
            result.RequirementDocumentId,
            result.ImportSuccessCount,
            result.ImportErrorCount,
            result.ReplacedCount,
            result.SkippedCount,
            Url = Url.Action(nameof(Document), new { id = result.RequirementDocumentId }),
         });
      }

      /// <summary>
      /// The uploaded Word file with an index entry on each heading (header X-SybeNix-Processed-Item-Count: the headings
      /// marked). It changes nothing in the project, and the page's script posts it without a token.
      /// </summary>
      [HttpPost("word-preparation")]
      [RequestSizeLimit(RequirementWordImportService.MaximumUploadBytes + 1_048_576)]
      public IActionResult PrepareWordDocument([FromForm] string itemKind, [FromForm] int id, IFormFile file) => ItemAction(itemKind, id, false, (project, user, item) =>
      {
         if (file == null || file.Length is <= 0 or > RequirementWordImportService.MaximumUploadBytes || !RequirementWordImportService.IsSupportedFileName(file.FileName))
            return BadRequest(WebUiRes.UiSelectAWordDocument_44B5D81B);
         string folder = Path.Combine(Path.GetTempPath(), "SybeNixRequirementWordPreparation", Guid.NewGuid().ToString("N"));
         Directory.CreateDirectory(folder);
         try
         {
            string path = Path.Combine(folder, "document" + Path.GetExtension(file.FileName));
            using (var stream = System.IO.File.Create(path)) file.CopyTo(stream);
            var prepared = new WordDocumentPreparationController(project, new Cancelable(_ => CancelMode.NoCancel)).Prepare(new WordDocumentPreparationInformation { WordDocumentFilePath = path });
            Response.Headers["X-SybeNix-Processed-Item-Count"] = prepared.ProcessedItemCount.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return File(System.IO.File.ReadAllBytes(path), "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
               Path.GetFileNameWithoutExtension(file.FileName) + ".docx");
         }
         finally
         {
            Directory.Delete(folder, true);
         }
      });

      private RequirementWordImportResolvedRequest ResolveWordImportRequest()
      {
         var project = this.GetCurrentProject();
         if (project == null) return new(null!, null!, ProjectNotFound());
         var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
         return user == null ? new(project, null!, UserNotFound()) : new(project, user, null!);
      }

      private static ImportRequest ToImportRequest(PageImportRequest request) => new(request.ItemKind, request.Id, request.SelectedUniques,
         request.ChapterNamePrefix, request.ChapterNameSuffix, request.ExistingChapterHandling, request.ChangeReviewState, request.InitialReviewState);

      /// <summary>The import's code as the page's message (a denied or unknown target, an unreadable file, a changed target).</summary>
      private IActionResult WordImportFailure(RequirementWordImportCode code) => Json(new
      {
         IsSuccess = false,
         Code = code.ToString(),
         Message = code switch
         {
            RequirementWordImportCode.NotFoundOrDenied => WebUiRes.UiTheRequirementItemWasNotFound_9556364D,
            RequirementWordImportCode.InvalidSelection => WebUiRes.UiSelectAtLeastOneChapter_A2EB9DF7,
            RequirementWordImportCode.InvalidSource => WebUiRes.UiNoProcessableHeadingsWereFound_FA3DFC1E,
            RequirementWordImportCode.TargetChanged => WebEditLocalization.Conflict,
            _ => WebUiRes.UiSelectAWordDocument_44B5D81B,
         },
      });
   }
}
