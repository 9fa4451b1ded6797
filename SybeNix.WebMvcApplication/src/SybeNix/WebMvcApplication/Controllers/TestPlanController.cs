/*
 * Returns, as JSON for a Kendo tree grid, the test cases planned in one test plan of the current
 * project. The action finds the plan by ID, maps each planned test case to a chooser row, and then
 * has Kendo shape the rows into a tree answering the grid's request.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System.Linq;
using System.Web.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMvcApplication.Code.Base;
using SybeNix.WebMvcApplication.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Filters;

namespace SybeNix.WebMvcApplication.Controllers
{
    [CustomAuthorization]
    public class TestPlanController : GarravioControllerBase
    {
        public ActionResult GetPlannedTestCases([DataSourceRequest] DataSourceRequest request, int testPlanID)
        {
            var project = CurrentProject;
            var testPlan = project.TestPlanManager.GetTestPlanByID(testPlanID);
            var allPlannedTestCases = testPlan.TemplateAllPlannedTestCasesDeepFlat;

            var testCaseList = 
                allPlannedTestCases.Select(
                    testCase => new TestCasesChooserModel
                    {
                        TitleIntelligent = testCase.TitleIntelligent,
                        VisualParentPath = testCase.VisualParentPath,

                        DateCreated = testCase.DateCreated,
                        UserCreated = testCase.UserCreated.NameIntelli,
                        DateModified = testCase.DateModified,
                        UserModified = testCase.UserModified.NameIntelli,
                        TestCaseId = testCase.ID,
                        Checked = true,
                    }).ToList();
            // Kendo links rows into the tree by matching each row's TestCaseId against other rows'
            // ParentId, and applies the request's data operations.
            var result = testCaseList.ToTreeDataSourceResult(
                            request,
                            e => e.TestCaseId,
                            e => e.ParentId);

            // Without JsonRequestBehavior.AllowGet, MVC's Json refuses GET requests, so the grid
            // must fetch this action by POST.
            return Json(result);
        }
    }
}
