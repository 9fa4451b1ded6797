namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.DesktopViews;

/// <summary>Applies the desktop-view permission rules shared by tree, page, and action validation.</summary>
/// <remarks>Keep authorization calls out of Razor templates and mirror the desktop controllers' project and user semantics.</remarks>
public static class DesktopViewAccess {
    /// <summary>Checks whether the current user may bind the requested desktop-view key to an object.</summary>
    /// <param name="project">The selected client project.</param>
    /// <param name="user">The currently signed-in user.</param>
    /// <param name="key">The desktop-view key, including root-node virtual roots.</param>
    /// <param name="item">The loaded business object for object-backed views.</param>
    /// <returns><see langword="true" /> when the object or virtual root is visible for the user.</returns>
    public static bool CanView(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            string key,
            SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase item) {
        // One root-node controller serves the virtual-root keys; object keys fall through to
        // CanViewObject, which ignores the key and decides by the runtime type of item.
        SybeNix.Runtime.Code.BusinessLogic.Base.RootNodeTreeController roots = new(project, user);

        // Keys match case-sensitively here, while DesktopViewCatalog compares them ignoring case,
        // so callers should pass the catalog's spelling returned by FromTemplate.
        // "Empty-main-summary" is always visible and never reads item.
        return key switch {
            "Empty-main-summary" => true,
            "Workbook-main-summary" => roots.CanViewWorkbook(),
            "ReqRoot-main-summary" => roots.CanViewReqRoot(),
            "TestPlanRoot-main-summary" => roots.CanViewTestPlanRoot(),
            "TestUnitRoot-main-summary" => roots.CanViewTestUnitRoot(),
            "TestUnitRoot-main-details" => new SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnitRootTreeController(project, user)
                .CanViewDetailsHtmlContent(),
            "TestTemplate-main-summary" => item is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan testPlan
                && new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers.TestPlanTreeController(project, user).CanViewTestTemplate(testPlan),
            _ => CanViewObject(project, user, item)
        };
    }

    /// <summary>Checks whether the current user may view one loaded desktop-view object.</summary>
    /// <param name="project">The selected client project.</param>
    /// <param name="user">The currently signed-in user.</param>
    /// <param name="item">The loaded business object.</param>
    /// <returns><see langword="true" /> when the matching desktop controller permits viewing the object.</returns>
    public static bool CanViewObject(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase item) => item switch {
        SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase
            => new SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers.TestCaseTreeController(project, user).CanViewTestCase(testCase),

        SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseVariant testCaseVariant
            => CanViewObject(project, user, testCaseVariant.TestCase),

        SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit testUnit
            => new SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers.TestUnitTreeController(project, user).CanViewTestUnit(testUnit),

        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase plannedTestCase
            => new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseTreeController(project, user)
                .CanViewPlannedTestCase(plannedTestCase),

        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant plannedTestCaseVariant
            => CanViewObject(project, user, plannedTestCaseVariant.PlannedTestCase),

        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem plannedTestCaseResult
            => CanViewObject(project, user, plannedTestCaseResult.PlannedTestCase),

        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnit plannedTestUnit
            => new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnitTreeController(project, user)
                .CanViewPlannedTestUnit(plannedTestUnit),

        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun testRun
            => new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers.TestRunTreeController(project, user).CanViewTestRun(testRun),

        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments.TestEnvironment testEnvironment
            => CanViewObject(project, user, testEnvironment.TestPlan),

        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan testPlan
            => new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers.TestPlanTreeController(project, user).CanViewTestPlan(testPlan),

        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer testContainer
            => new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers.TestContainerTreeController(project, user)
                .CanViewTestContainer(testContainer),

        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder reqFolder
            => new SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqFolderTreeController(project, user).CanViewFolder(reqFolder),

        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument reqDocument
            => new SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqDocumentTreeController(project, user).CanViewDocument(reqDocument),

        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter reqChapter
            => new SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqChapterTreeController(project, user).CanViewChapter(reqChapter),

        _ => false
    };
}
