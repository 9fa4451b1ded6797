/*
 * Creates test cases from requirement chapters in one or more destination test units. The action
 * starts from a chapter (with all chapters below it) or a document (with all its chapters). It
 * checks that the user may create test cases from that item, gathers the chapters the user can
 * view and checks every destination unit. It then runs the test-library creator once per unit and
 * adds up the created and skipped counts. The reply also points to the first created test case,
 * for the page to open.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
   using System.Collections.Generic;
   using System.Globalization;
   using System.Linq;
   using Microsoft.AspNetCore.Mvc;
   using Ralvenor.VoyagerLibrary.Core.Common.IO;
   using SybeNix.Runtime.Code.BusinessLogic;
   using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
   using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
   using SybeNix.Runtime.Code.BusinessLogic.Requirements.TestCaseCreation;
   using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
   using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
   using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
   using SybeNix.WebMvcApplication.Localization;

   public sealed partial class RequirementsController
   {
      /// <summary>
      /// "Create test cases": each destination unit gets a test case for each chapter of the item (a chapter with those
      /// below it, or a document's chapters), linked to its chapter, as the test library makes them.
      /// </summary>
      [HttpPost("create-test-cases")]
      [ValidateAntiForgeryToken]
      public IActionResult CreateTestCases([FromBody] RequirementCreateTestCasesRequest request) => ItemAction(request?.ItemKind, request?.ItemId ?? 0, false, (project, user, item) =>
      {
         // Only a chapter or a document can be a source. Any other item, such as a folder, leaves
         // allowed false and is answered with 403.
         bool allowed = item is ReqChapter chapter ? new ReqChapterUserActionsController(project, user).CanCreateTestCases(chapter)
            : item is ReqDocument document && new ReqDocumentUserActionsController(project, user).CanCreateTestCases(document);
         if (!allowed) return HttpForbiddenResult();
         var chapterTree = new ReqChapterTreeController(project, user);
         // Walks the chapter tree depth-first with each parent before its children. A chapter with
         // children B and C, where B has child D, yields A, B, D, C.
         IEnumerable<ReqChapter> WithChildren(ReqChapter parent) => new[] { parent }.Concat(parent.ChildChapters.SelectMany(WithChildren));
         // For a document, every chapter of the project at any depth is taken, filtered by its
         // DocumentID matching the document. Then both branches keep only the chapters the user
         // can view.
         var chapters = (item is ReqChapter root ? WithChildren(root) : project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(x => x.DocumentID == item.ID))
            .Where(chapterTree.CanViewChapter).ToList();
         var unitActions = new TestUnitUserActionsController(project, user);
         // Duplicate ids are removed, so the same unit is never filled twice. Unknown ids stay in
         // the list as null and fail the check below.
         var units = request!.DestinationTestUnitIds.Distinct().Select(id => project.TestUnitManager.GetTestUnitByID(id)).ToList();
         // One unusable unit rejects the whole request before anything is created. A unit is
         // unusable if it is missing, not viewable or does not accept test cases, or, when
         // KeepTreeStructure is set, does not accept child units. An empty selection is rejected
         // the same way.
         if (units.Count == 0 || units.Any(unit => unit == null || !new TestUnitTreeController(project, user).CanViewTestUnit(unit) || !unitActions.CanAddTestCase(unit)
                || (request.KeepTreeStructure && !unitActions.CanAddTestUnit(unit))))
            return Json(new RequirementCreateTestCasesResponse { Message = WebUiRes.UiSelectAtLeastOneDestinationTestUnit_A65F19DA });
         // IsSuccess is true once the checks pass, even if every chapter is then skipped; the
         // counts tell the outcome.
         var response = new RequirementCreateTestCasesResponse { IsSuccess = true };
         foreach (var unit in units)
         {
            // The Cancelable always answers CanContinue, so a run is never interrupted.
            // CanCreateFromChapter passes the same visibility check to the creator for chapters it
            // reaches on its own.
            var result = new TestCasesFromRequirementsCreatorController(project, new Cancelable(c => CancelMode.CanContinue)).Create(new TestCasesFromRequirementsCreatorInformation
            {
               Destination = unit, ReqChapters = chapters, CanCreateFromChapter = chapterTree.CanViewChapter, KeepTreeStructure = request.KeepTreeStructure
            });
            // Counts add up across all units. With two units and 3 chapters created and 1 skipped
            // in each, the reply says 6 created and 2 skipped.
            response.CreatedCount += result.SuccessCount;
            response.SkippedCount += result.FailedCount;
            // Only the first unit that produced a test case sets FirstTestCaseId, so later units
            // do not replace the link.
            if (response.FirstTestCaseId == 0 && result.FirstTestCase is { } first)
            {
               response.FirstTestCaseId = first.ID;
               response.Title = ((ITitle)first).TitleIntelligent ?? string.Empty;
               // The details link is made app-relative with Url.Content, so it also works when the
               // site runs under a base path.
               response.DetailsUrl = Url.Content("~/project/test-library/case/" + first.ID);
            }
         }
         // The summary text is formatted with the UI culture, with the created count as {0} and
         // the skipped count as {1}.
         response.Message = string.Format(CultureInfo.CurrentUICulture, WebUiRes.UiText0TestCasesCreated1RequirementChaptersSkipped_0A9C4781, response.CreatedCount, response.SkippedCount);
         return Json(response);
      });
   }
}
