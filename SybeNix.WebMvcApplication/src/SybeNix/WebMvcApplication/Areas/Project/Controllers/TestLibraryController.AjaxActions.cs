/*
 * Serves the test library's AJAX and report endpoints: PDF downloads of HTML-template reports for
 * units, cases and variants, a paged and editable library table, and listing and removing items
 * chained to a test case. Each action first resolves the current project and user and returns a
 * not-found or forbidden result before doing any work. Table actions share WithLibraryTable, which
 * runs a fresh LibraryTableService inside a ProjectRequestOperationScope. The URL helpers and PDF
 * endpoints use the report kind strings "testunit", "testcase" and "testcasevariant" to select
 * routes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public partial class TestLibraryController
    {
        /// <summary>
        /// Returns a context wrapping an error result when the case is missing or the permission
        /// check objects; otherwise it returns a context built from the project, user and case.
        /// </summary>
        private TestLibraryHtmlTemplateReportContext TryCreateTestCaseHtmlTemplateReportContext(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.UserManagement.User user,
            int id)
        {
            var testCase = project.TestCaseManager.GetTestCaseByID(id);
            if (testCase == null)
            {
                return new TestLibraryHtmlTemplateReportContext(TestCaseNotFound(id));
            }

            // A null result means export is allowed, and any non-null result is passed back
            // unchanged as the error.
            var permissionCheck = CheckCanExportTestCaseHtmlTemplateReports(project, user, testCase);
            if (permissionCheck != null)
            {
                return new TestLibraryHtmlTemplateReportContext(permissionCheck);
            }

            return new TestLibraryHtmlTemplateReportContext(project, user, testCase);
        }

        /// <summary>
        /// Permission is checked against the variant's owning test case, but the successful context
        /// is built on the variant itself.
        /// </summary>
        private TestLibraryHtmlTemplateReportContext TryCreateTestCaseVariantHtmlTemplateReportContext(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.UserManagement.User user,
            int id)
        {
            var variant = project.TestCaseManager.GetTestCaseVariantByID(id);
            if (variant == null)
            {
                return new TestLibraryHtmlTemplateReportContext(TestCaseVariantNotFound(id));
            }

            var testCase = variant.TestCase;
            // A variant without an owning case is reported as a missing test case with id 0,
            // because no real case id is available.
            if (testCase == null)
            {
                return new TestLibraryHtmlTemplateReportContext(TestCaseNotFound(0));
            }

            var permissionCheck = CheckCanExportTestCaseHtmlTemplateReports(project, user, testCase);
            if (permissionCheck != null)
            {
                return new TestLibraryHtmlTemplateReportContext(permissionCheck);
            }

            return new TestLibraryHtmlTemplateReportContext(project, user, variant);
        }

        /// <summary>
        /// Maps a report kind to the page the user returns to. For example, variant 12 of case 5
        /// gives ~/project/test-library/case/5?variantId=12. Unknown kinds fall back to the library
        /// root, and so does "testcasevariant" when the scope object is not a TestCaseVariant.
        /// </summary>
        private string CreateTestLibraryHtmlTemplateBackUrl(string reportKind, DBObjectBase scopeObject)
        {
            switch (reportKind)
            {
                case "testunit":
                    return Url.Content($"~/project/test-library/unit/{scopeObject.ID}");
                case "testcase":
                    return Url.Content($"~/project/test-library/case/{scopeObject.ID}");
                case "testcasevariant":
                    if (scopeObject is TestCaseVariant variant)
                    {
                        // A variant with no owning case yields case id 0 in the URL.
                        return Url.Content($"~/project/test-library/case/{variant.TestCase?.ID ?? 0}?variantId={variant.ID}");
                    }
                    break;
            }

            return Url.Content("~/project/test-library");
        }

        /// <summary>
        /// Builds a report route for a kind and a route suffix, then appends the escaped template
        /// name. For example, kind "testcase", id 7, suffix "pdf" and template "My Report.html"
        /// give
        /// ~/project/test-library/case/7/report/html-template/pdf?templateFileName=My%20Report.html.
        /// Unknown kinds give the library root, still with the query appended.
        /// </summary>
        private string CreateTestLibraryHtmlTemplateUrl(
            string reportKind,
            DBObjectBase scopeObject,
            string routeSuffix,
            string templateFileName)
        {
            var url = reportKind switch
            {
                "testunit" => $"~/project/test-library/unit/{scopeObject.ID}/report/html-template/{routeSuffix}",
                "testcase" => $"~/project/test-library/case/{scopeObject.ID}/report/html-template/{routeSuffix}",
                "testcasevariant" => $"~/project/test-library/case-variant/{scopeObject.ID}/report/html-template/{routeSuffix}",
                _ => "~/project/test-library"
            };

            return Url.Content(url + "?templateFileName=" + Uri.EscapeDataString(templateFileName));
        }

        /// <summary>
        /// The three PDF endpoints differ only in route and kind string, and that string must match
        /// the kinds the URL helpers switch on.
        /// </summary>
        [HttpGet("unit/{id:int}/report/html-template/pdf")]
        [Produces("application/pdf")]
        public IActionResult UnitHtmlTemplateReportPdf([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return DownloadTestLibraryHtmlTemplateReportPdf("testunit", id, templateFileName);
        }

        [HttpGet("case/{id:int}/report/html-template/pdf")]
        [Produces("application/pdf")]
        public IActionResult CaseHtmlTemplateReportPdf([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return DownloadTestLibraryHtmlTemplateReportPdf("testcase", id, templateFileName);
        }

        [HttpGet("case-variant/{id:int}/report/html-template/pdf")]
        [Produces("application/pdf")]
        public IActionResult CaseVariantHtmlTemplateReportPdf([FromRoute] int id, [FromQuery] string templateFileName)
        {
            return DownloadTestLibraryHtmlTemplateReportPdf("testcasevariant", id, templateFileName);
        }

        /// <summary>
        /// Lookup and validation are left to DoTestLibraryHtmlTemplateReportCall. The callback
        /// renders the report to HTML and hands it, with the absolute application root, to the PDF
        /// helper, which also supplies the download file name.
        /// </summary>
        private IActionResult DownloadTestLibraryHtmlTemplateReportPdf(string reportKind, int id, string templateFileName)
        {
            return DoTestLibraryHtmlTemplateReportCall(
                reportKind,
                id,
                templateFileName,
                (project, user, scopeObject, report) =>
                {
                    var content = HtmlTemplateReportPdfHelper.CreateContent(
                        project,
                        report,
                        RenderTestLibraryHtmlTemplateReport(project, user, scopeObject, report),
                        HttpContext.ReplaceTildeAbsolute("~/"));
                    return File(content, "application/pdf", HtmlTemplateReportPdfHelper.CreateFileName(project, report));
                });
        }

        #region Test library table

        /// <summary>
        /// A unitId of 0 means no unit, and null is passed to the service. Negative ids give 400,
        /// and a positive id that FindUnit cannot resolve gives 403. A null page from the service
        /// is also turned into 400.
        /// </summary>
        [HttpGet("table/rows")]
        [Produces("application/json")]
        public IActionResult GetLibraryTableRows(
            int unitId,
            DataSourceLoadOptions options,
            bool includeDescendants = false)
        {
            return WithLibraryTable(service =>
            {
                if (unitId < 0)
                {
                    return BadRequest();
                }

                var unit = unitId > 0 ? service.FindUnit(unitId) : null;
                if (unitId > 0 && unit == null)
                {
                    return HttpForbiddenResult();
                }

                var page = service.Page(unitId, unit, includeDescendants, options);
                return page == null
                    ? BadRequest()
                    : Json(page);
            });
        }

        /// <summary>
        /// Saves between 1 and 100 rows per request, with the body capped at 4,000,000 bytes. The
        /// unit rules match GetLibraryTableRows: 0 means no unit, negative is rejected, and an
        /// unresolved positive id is forbidden.
        /// </summary>
        [HttpPost("table/save")]
        [ValidateAntiForgeryToken]
        [RequestSizeLimit(4000000)]
        [Produces("application/json")]
        public IActionResult SaveLibraryTableRows([FromBody] LibraryTableSaveRequest request)
        {
            return WithLibraryTable(service =>
            {
                if (!ModelState.IsValid || request == null || request.UnitId < 0 ||
                    request.Rows == null || request.Rows.Length > 100 ||
                    request.Rows.Length == 0)
                {
                    return BadRequest();
                }

                var unit = request.UnitId > 0 ? service.FindUnit(request.UnitId) : null;
                if (request.UnitId > 0 && unit == null)
                {
                    return HttpForbiddenResult();
                }

                // Each row is saved separately, and the results keep the order of the request
                // rows. ToArray forces every save to run now, inside the operation scope opened by
                // WithLibraryTable; a lazy sequence would only run during serialization, after
                // that scope has been disposed.
                var results = request.Rows.Select(row => service.Save(unit, request.IncludeDescendants, row)).ToArray();
                return Json(new { results });
            });
        }

        /// <summary>
        /// Only model state and a non-null request are checked here; everything else about the undo
        /// is decided by service.Undo. The body limit is 4096 bytes.
        /// </summary>
        [HttpPost("table/undo")]
        [ValidateAntiForgeryToken]
        [RequestSizeLimit(4096)]
        [Produces("application/json")]
        public IActionResult UndoLibraryTableRow([FromBody] LibraryTableUndoRequest request)
        {
            return WithLibraryTable(service => ModelState.IsValid && request != null
                ? Json(service.Undo(request))
                : BadRequest());
        }

        /// <summary>
        /// Resolves the project and user, and rejects inactive users with 403. The linked-item
        /// endpoints below check only that the user exists. A new LibraryTableService is created
        /// per call, so no service state carries over between requests.
        /// </summary>
        private IActionResult WithLibraryTable(Func<LibraryTableService, IActionResult> action)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null || !user.IsActive)
                {
                    return HttpForbiddenResult();
                }

                // The scope is disposed as soon as action returns, so all of the service's work
                // must finish inside action.
                using (new ProjectRequestOperationScope(HttpContext, project, user.ID))
                {
                    return action(new LibraryTableService(project, user, Logger));
                }
            });
        }
        #endregion

        #region Linked items

        /// <summary>
        /// Returns the chained items the user may view, each flagged with whether it can be opened
        /// or removed.
        /// </summary>
        [HttpGet("case/{id:int}/linked-items")]
        [Produces("application/json")]
        public IActionResult CaseLinkedItems([FromRoute] int id)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                var testCase = project.TestCaseManager.GetTestCaseByID(id);
                if (testCase == null)
                {
                    return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);
                }

                var actions = new TestCaseUserActionsController(project, user);
                if (!actions.CanShowLinkedItems(testCase))
                {
                    return HttpForbiddenResult();
                }

                // Removal is offered for every listed item; CreateLinkedItemModel still turns it
                // off for the test case itself.
                var canRemove = true;
                var items = CreateLinkedItemModels(project, user, testCase, canRemove);
                return Json(new { success = true, items });
            });
        }

        /// <summary>
        /// Removes one link from a test case, identified by the item's table name and id.
        /// </summary>
        [HttpPost("case/linked-items/delete")]
        [ValidateAntiForgeryToken]
        [Produces("application/json")]
        public IActionResult DeleteLinkedItem([FromBody] TestLibraryLinkedItemActionRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // A malformed request gets the same "linked item not found" JSON error as a
                // missing item, not a 400.
                if (request == null || request.TestCaseId <= 0 || request.ItemId <= 0 ||
                    string.IsNullOrWhiteSpace(request.ItemTableName))
                {
                    return JsonError(WebUiRes.UiTheLinkedItemWasNotFound_DA4D2579);
                }

                var testCase = project.TestCaseManager.GetTestCaseByID(request.TestCaseId);
                if (testCase == null)
                {
                    return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);
                }

                var source = (IChainElement)testCase;
                var actions = new TestCaseUserActionsController(project, user);
                if (!actions.CanShowLinkedItems(testCase))
                {
                    return HttpForbiddenResult();
                }

                // The table name is compared case-insensitively, as in the lookup below; this
                // check stops the test case from being unlinked from itself.
                if (string.Equals(source.ChainItemTableName, request.ItemTableName, StringComparison.OrdinalIgnoreCase) &&
                    source.ChainItemID == request.ItemId)
                {
                    return JsonError(WebUiRes.UiTheCurrentItemCannotBeRemovedFromItself_2A814D64);
                }

                // The same GetChainedItems arguments as the listing are used, so only items the
                // list could show can be removed. An item the user cannot view is reported as not
                // found.
                var item = source.GetChainedItems(true, false).FirstOrDefault(item =>
                    item.ChainItemID == request.ItemId &&
                    string.Equals(item.ChainItemTableName, request.ItemTableName,
                        StringComparison.OrdinalIgnoreCase));
                if (item == null || !CanViewChainElement(project, user, item))
                {
                    return JsonError(WebUiRes.UiTheLinkedItemWasNotFound_DA4D2579);
                }

                // Requirement links are removed through RequirementLinkService, and any code other
                // than Succeeded is mapped to an error response. All other chained items are
                // removed directly from the test case's chain.
                if (item is ReqChapter requirement)
                {
                    var result = RequirementLinkService.Apply(
                        project,
                        user,
                        testCase.ID,
                        requirement.ID,
                        TestLibraryRequirementLinkOperation.Unlink);
                    if (result.Code != TestLibraryRequirementLinkCode.Succeeded)
                    {
                        return MapRequirementLinkError(result.Code);
                    }
                }
                else
                {
                    source.RemoveElementFromChainUniqueID(item, null);
                }

                return JsonSuccess(WebUiRes.UiTheLinkWasRemoved_4E170402);
            });
        }

        /// <summary>
        /// Drops items the user cannot view, then sorts by type caption and then by name before
        /// building view models.
        /// </summary>
        private List<TestLibraryLinkedItemViewModel> CreateLinkedItemModels(
            Runtime.Code.BusinessLogic.Projects.Project project,
            Runtime.Code.BusinessLogic.UserManagement.User user,
            TestCase testCase,
            bool canRemove)
        {
            var source = (IChainElement)testCase;
            var items = source.GetChainedItems(true, false)
                .Where(item => CanViewChainElement(project, user, item))
                .OrderBy(item => item.ChainItemUserReadableType)
                .ThenBy(item => item.ChainItemName)
                .Select(item => CreateLinkedItemModel(project, source, item, canRemove))
                .ToList();

            return items;
        }

        /// <summary>
        /// The Key joins table name and id, so id 42 in a table named "T" gives "T:42". Null text
        /// fields become empty strings, and CanOpen is true only when a non-blank open URL exists.
        /// </summary>
        private TestLibraryLinkedItemViewModel CreateLinkedItemModel(
            Runtime.Code.BusinessLogic.Projects.Project project,
            IChainElement source,
            IChainElement item,
            bool canRemove)
        {
            var openUrl = CreateChainElementOpenUrl(project, item);
            var isCurrentItem = string.Equals(source.ChainItemTableName, item.ChainItemTableName,
                                   StringComparison.OrdinalIgnoreCase) && source.ChainItemID == item.ChainItemID;
            return new TestLibraryLinkedItemViewModel
            {
                Key = $"{item.ChainItemTableName}:{item.ChainItemID}",
                ItemId = item.ChainItemID,
                ItemTableName = item.ChainItemTableName ?? string.Empty,
                Title = item.ChainItemName ?? string.Empty,
                TypeCaption = item.ChainItemUserReadableType ?? string.Empty,
                ParentPath = item.ChainItemVisualParentPath ?? string.Empty,
                Status = CreateChainElementStatus(item),
                IsCurrentItem = isCurrentItem,
                CanOpen = !string.IsNullOrWhiteSpace(openUrl),
                OpenUrl = openUrl,
                CanRemove = canRemove && !isCurrentItem
            };
        }

        /// <summary>
        /// An item's alternative URL takes priority. Otherwise test cases and requirement chapters
        /// map to their own pages, and any other type gets an empty string, which makes CanOpen
        /// false.
        /// </summary>
        private string CreateChainElementOpenUrl(Runtime.Code.BusinessLogic.Projects.Project project,
            IChainElement item)
        {
            var externalOpenUrl = item.GetAlternativeOpenUrl(project);
            if (!string.IsNullOrWhiteSpace(externalOpenUrl))
            {
                return externalOpenUrl;
            }

            return item switch
            {
                TestCase testCase => Url.Content($"~/project/test-library/case/{testCase.ID}"),
                ReqChapter requirement => Url.Content($"~/project/requirements/chapter/{requirement.ID}"),
                _ => string.Empty
            };
        }

        /// <summary>
        /// Joins the review state (only for IReviewable items) and the custom status with a space,
        /// dropping blank parts. For example, "Approved" and "" give "Approved", and two blanks
        /// give an empty string.
        /// </summary>
        private static string CreateChainElementStatus(IChainElement item)
        {
            var reviewStatus = item is IReviewable reviewable ? reviewable.UserReadableReviewItemEditState : string.Empty;
            var customStatus = item.ChainItemCustomStatus ?? string.Empty;
            return string.Join(" ", new[] { reviewStatus, customStatus }.Where(x => !string.IsNullOrWhiteSpace(x))).Trim();
        }

#endregion
    }
}
