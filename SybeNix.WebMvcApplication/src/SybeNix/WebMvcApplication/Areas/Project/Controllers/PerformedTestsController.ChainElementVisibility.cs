/*
 * Decides whether a user may see one chain element by building a tree controller for the current
 * project and user and asking it about the element. Each call returns a plain boolean, so callers
 * decide what an element the user may not see means for them.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Controller für die Anzeige ausgeführter Testreihen.
    /// </summary>
    public sealed partial class PerformedTestsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Dispatches on the element's runtime type to the matching tree controller; types not
        /// listed are always treated as viewable.
        /// </summary>
        private static bool CanViewChainElement(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user, IChainElement item)
        {
            switch (item)
            {
                // A new controller is created on every call, and the type pattern hands the
                // already-cast test case to its view check.
                case Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase:
                    return new Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers.TestCaseTreeController(project, user).CanViewTestCase(testCase);

                // Requirement chapters are answered by the chapter tree controller's own view
                // check.
                case Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter chapter:
                    return new Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqChapterTreeController(project, user).CanViewChapter(chapter);

                // Planned test cases are answered by the planned-case tree controller, not by the
                // test case tree controller above.
                case Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase plannedTestCase:
                    return new Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedTestCase);

                // A type pattern never matches null, so a null element also reaches this branch
                // and counts as viewable.
                default:
                    return true;
            }
        }

    }
}
