/*
 * Handles a JSON POST that creates test cases inside one test unit from the requirement chapters
 * the user selects. Guards run in a fixed order: project, user, requirements feature, destination
 * unit, view rights, add-case rights, and add-unit rights when the tree structure is kept. Each
 * guard returns an error or forbidden result before any work is done. Chapter ids are then cleaned
 * and every chapter is loaded and checked for visibility. The creator runs only after all checks
 * pass, and its counts plus a link to the first created case become the response.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TestCaseCreation;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public sealed partial class TestLibraryController : ProjectMvcBaseController
    {
        private enum TestLibraryUniversalExportMode
        {
            Xls = 0,
            Xlsx = 1,
            Xml = 2,
            Csv = 3
        }

        /// <summary>
        ///    Handles create cases from requirements in the test case library controller.
        /// </summary>
        [HttpPost]
        [RequireRequestBodySize(TestLibraryRequestBodyLimits.MaxJsonBytes)]
        [ValidateAntiForgeryToken]
        public IActionResult CreateCasesFromRequirements(
            int testUnitId,
            [FromBody] TestLibraryCreateCasesFromRequirementsRequest? request)
        {
            var currentProject = this.GetCurrentProject();
            
            if (currentProject == null)
            {
                return ProjectNotFound();
            }

            // The user is looked up through the current project's user manager, and every
            // permission controller below needs this user, so a null result ends the request with
            // UserNotFound.
            var currentUser = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
            
            if (currentUser == null)
            {
                return UserNotFound();
            }

            // This is a feature gate: when requirements are disabled, a JSON error is returned
            // even if the destination and chapters would be valid.
            if (!currentProject.Settings.RequirementsEnabled)
            {
                return JsonError(WebUiRes.UiRequirementsAreNotActive_4605549B);
            }

            var destination = currentProject.TestUnitManager.GetTestUnitByID(testUnitId);
            
            if (destination == null)
            {
                return JsonError(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE);
            }

            // Visibility is checked before edit rights, so a unit the user cannot see yields
            // forbidden without the add checks being evaluated.
            if (!new TestUnitTreeController(
                currentProject,
                currentUser).CanViewTestUnit(destination))
            {
                return JsonForbidden();
            }

            var testUnitUserActionsController = new TestUnitUserActionsController(currentProject, currentUser);
            
            if (!testUnitUserActionsController.CanAddTestCase(destination))
            {
                return JsonForbidden();
            }

            // Add-unit rights matter only when KeepTreeStructure is true; a null request counts as
            // false, so then the add-case right alone is enough.
            if ((request?.KeepTreeStructure ?? false) && !testUnitUserActionsController.CanAddTestUnit(destination))
            {
                return JsonForbidden();
            }

            // Non-positive ids are dropped and duplicates removed, so [3, 0, 3, -1, 7] becomes [3,
            // 7]; a null request or null list gives an empty list, which the next check rejects.
            var chapterIds = request?.ChapterIds?
                .Where(x => x > 0)
                .Distinct()
                .ToList() ?? new List<int>();
            
            if (chapterIds.Count <= 0)
            {
                return JsonError(WebUiRes.UiSelectAtLeastOneRequirementChapter_164DDE09);
            }

            var chapterTreeController = new ReqChapterTreeController(currentProject, currentUser);
            var chapters = new List<Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter>();
            
            // This is all-or-nothing: the first chapter that is missing or not visible aborts the
            // request with an error, so nothing is created if any selected chapter fails.
            foreach (var chapterId in chapterIds)
            {
                var chapter = currentProject.RequirementsManager.GetChapterByID(chapterId, DataCacheUsage.DataCacheFirst);
                
                if (chapter == null || !chapterTreeController.CanViewChapter(chapter))
                {
                    return JsonError(WebUiRes.UiASelectedRequirementChapterWasNotFound_B2E75C26);
                }

                chapters.Add(chapter);
            }

            // The cancel callback always returns CanContinue, so creation is never cancelled from
            // this controller.
            var testCaseCreator = new TestCasesFromRequirementsCreatorController(
                currentProject,
                new Cancelable(c => CancelMode.CanContinue));
            // CanViewChapter is passed as a delegate, so the creator can apply the same visibility
            // rule that validated the selected chapters.
            var result = testCaseCreator.Create(new TestCasesFromRequirementsCreatorInformation
            {
                Destination = destination,
                ReqChapters = chapters,
                CanCreateFromChapter = chapterTreeController.CanViewChapter,
                KeepTreeStructure = request?.KeepTreeStructure ?? false
            });
            var firstTestCase = result.FirstTestCase;

            // IsSuccess is always true once creation returns, and FailedCount is reported as
            // skipped chapters; for example, 5 created and 2 failed fill the message with 5 and 2.
            // When FirstTestCase is null, the id is 0 and the title and URL are empty.
            return Json(new TestLibraryCreateCasesFromRequirementsResponse
            {
                IsSuccess = true,
                Message = string.Format(
                    System.Globalization.CultureInfo.CurrentUICulture,
                    WebUiRes.UiText0TestCasesCreated1RequirementChaptersSkipped_0A9C4781,
                    result.SuccessCount,
                    result.FailedCount),
                CreatedCount = result.SuccessCount,
                SkippedCount = result.FailedCount,
                FirstTestCaseId = firstTestCase?.ID ?? 0,
                Title = ((Runtime.Code.BusinessLogic.ITitle)firstTestCase)?.TitleIntelligent ?? string.Empty,
                DetailsUrl = firstTestCase == null
                    ? string.Empty
                    : Url.Content("~/project/test-library/case/" + firstTestCase.ID)
            });
        }
    }
}
