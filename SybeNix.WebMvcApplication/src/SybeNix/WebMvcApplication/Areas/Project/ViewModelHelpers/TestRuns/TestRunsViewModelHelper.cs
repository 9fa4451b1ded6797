/*
 * Turns a test run into the models of the run list and of the run details page, and holds no state
 * of its own. The list row and the details page both walk the run's deep flat list of planned test
 * case variants. The list row counts the variants that have a result item. The details page groups
 * the variants by planned test unit and counts the tested and problem cases with the result
 * classifier. The remaining members only forward to the bug-tracker settings helper and to the
 * performed-tests object-attribute helper, so the details page follows their rules.
 */
using System.Globalization;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase.Code.Sys;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRuns;

using TestRun = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun;

/// <summary>
/// View models of the run list and the run details page. The object-attribute rules are those of the
/// performed-tests edit views.
/// </summary>
public static class TestRunsViewModelHelper
{
    /// <summary>
    /// Progress is the share of the run's test cases that have a result item, e.g. 3 of 4 gives 75; dates use the
    /// current culture's short form.
    /// </summary>
    public static TestRunInListViewModel ToInListViewModel(TestRun run, AdHocBusinessLogicCache cache, User user)
    {
        // Progress and the case count come from this one listing, which carries the caller's cache
        // in its request.
        var variants = run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation { AdHocCache = cache });
        // Any result item counts as done, whatever the result. Math.Max keeps an empty run from
        // dividing 0 by 0, which would give NaN: 0 of 0 gives 0 / 1 * 100 = 0.
        int withResult = variants.Count(variant => variant.ResultItem != null);
        // A DateFinished of DateTime.MinValue is shown as null, so a run without a finish date has
        // no text there. DateStarted, DateCreated and DateModified are always formatted.
        return new TestRunInListViewModel
        {
            ElementID = run.ID,
            Name = run.Name,
            Title = run.Name,
            TitleIntelligent = run.TitleIntelligent,
            FullVisualParentPath = run.FullVisualParentPath,
            State = StringHelper.GetEnumDescription(run.State, true),
            TestEnvironmentName = run.TestEnvironment?.Name,
            DateStarted = run.DateStarted.ToString("g", CultureInfo.CurrentCulture),
            DateFinished = run.DateFinished == DateTime.MinValue ? null : run.DateFinished.ToString("g", CultureInfo.CurrentCulture),
            Progress = (double)withResult / Math.Max(variants.Count, 1) * 100d,
            CumulatedResultName = run.CumulatedResultName,
            TestCasesCount = variants.Count,
            DateCreated = run.DateCreated.ToString("g", CultureInfo.CurrentCulture),
            UserCreated = run.UserCreated?.NameIntelli,
            DateModified = run.DateModified.ToString("g", CultureInfo.CurrentCulture),
            DateModifiedAgo = FormattingHelperLanguageAware.FormatAgo(run.DateModified, true),
            UserModified = run.UserModified?.NameIntelli
        };
    }

    /// <summary>
    /// One progress line per planned test unit, at most <paramref name="resultPage"/> of them, in run order.
    /// </summary>
    public static TestRunDetailsViewModel ToDetailsViewModel(this TestRun run, User user, int resultPage)
    {
        // The project is taken from the run, so the permission checks below run against the run's
        // own project.
        var project = run.Project;
        // Variants without a planned case or unit are dropped. GroupBy keeps the order in which
        // each unit first appears, so the units follow run order. Take limits the number of units,
        // not of variants: with resultPage 10 and 25 units, only the first 10 get a line.
        var progressItems = run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
            .Where(variant => variant.PlannedTestCase?.PlannedTestUnit != null)
            .GroupBy(variant => variant.PlannedTestCase.PlannedTestUnit.ID)
            .Take(resultPage)
            .Select(group =>
            {
                // The unit is read from the first variant of its group, and FirstTestCaseId is
                // that variant's ID. The tested count is computed once and reused for Progress.
                var unit = group.First().PlannedTestCase.PlannedTestUnit;
                int tested = group.Count(variant => TestRunDetailsResultClassifier.IsTested(variant.ResultItem?.TestResult));
                return new TestRunDetailsTestUnitProgressViewModel
                {
                    ID = unit.ID,
                    Title = unit.TitleIntelligent ?? string.Empty,
                    FullVisualParentPath = unit.FullVisualParentPath ?? string.Empty,
                    TestCaseCount = group.Count(),
                    TestedTestCaseCount = tested,
                    ProblemTestCaseCount = group.Count(variant => TestRunDetailsResultClassifier.IsProblem(variant.ResultItem?.TestResult)),
                    FirstTestCaseId = group.First().ID,
                    Progress = TestRunDetailsProgressCalculator.CalculateProgress(tested, group.Count())
                };
            })
            .ToList();
        // Editing needs both rights: the user must be able to see the run in the tree and must
        // hold the general right to edit runs. The dates use the invariant sortable form ("s",
        // yyyy-MM-ddTHH:mm:ss), and DateTime.MinValue becomes null.
        return new TestRunDetailsViewModel
        {
            TestUnitProgressItems = progressItems,
            Edit = new TestRunDetailsEditViewModel
            {
                CanEdit = new TestRunTreeController(project, user).CanViewTestRun(run)
                    && new TestRunUserActionsController(project, user).CanEditTestRun(),
                TestRunId = run.ID,
                Title = run.Name,
                Environment = run.TestEnvironment?.Name,
                State = (int)run.State,
                DateStarted = run.DateStarted == DateTime.MinValue ? null : run.DateStarted.ToString("s", CultureInfo.InvariantCulture),
                DateFinished = run.DateFinished == DateTime.MinValue ? null : run.DateFinished.ToString("s", CultureInfo.InvariantCulture)
            }
        };
    }

    /// <summary>
    /// The project ID and the advanced settings are read from the run through the helper's direct
    /// readers. The user argument is not used here.
    /// </summary>
    public static TestRunDetailsBugTrackerViewModel CreateDetailsBugTrackerViewModel(TestRun run, User user) =>
        new(TestLibraryBugTrackerSettingsHelper.ReadDirectProjectId(run), TestLibraryBugTrackerSettingsHelper.ReadDirectAdvancedSettings(run));

    /// <summary>
    /// This and the following members only forward to the performed-tests object-attribute helper,
    /// so a change there changes the run details page too.
    /// </summary>
    public static bool HasDetailsObjectAttributesSection(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project) =>
        PerformedTestsObjectAttributesViewModelHelper.HasObjectAttributesSection(project);

    public static List<PerformedTestsObjectAttributeViewModel> CreateDetailsObjectAttributeModels(IAttributeAware attributeAware) =>
        PerformedTestsObjectAttributesViewModelHelper.CreateObjectAttributeModels(attributeAware);

    public static List<PerformedTestsObjectAttributeStyleFieldViewModel> CreateDetailsObjectAttributeStyleFieldModels(IAttributeAware attributeAware) =>
        PerformedTestsObjectAttributesViewModelHelper.CreateObjectAttributeStyleFieldModels(attributeAware);

    public static bool IsDirectDetailsObjectAttribute(IAttributeAware attributeAware, SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute attribute) =>
        PerformedTestsObjectAttributesViewModelHelper.IsDirectObjectAttribute(attributeAware, attribute);

    public static bool IsDetailsObjectAttributeStyleFieldAvailable(IAttributeAware attributeAware, AttributeStyleField field) =>
        PerformedTestsObjectAttributesViewModelHelper.IsObjectAttributeStyleFieldAvailable(attributeAware, field);
}

/// <summary>
/// The bug-tracker block of the run details page, built by CreateDetailsBugTrackerViewModel.
/// </summary>
public sealed record TestRunDetailsBugTrackerViewModel(int ProjectId, List<TestLibraryBugTrackerAdvancedSettingViewModel> AdvancedSettings);
