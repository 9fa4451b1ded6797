using System.Data;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

/// <summary>Normal views may take the edit lock of a variant; read-only views never do.</summary>
public enum TestRunViewContext
{
    Normal,
    ReadOnly
}

public static class PlannedTestCaseVariantViewModelHelper
{
    public static PlannedTestCaseVariantViewModel ToPlannedTextCaseVariantViewModel(this PlannedTestCaseVariant variant,
        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun testRun, User user, TestRunViewContext context,
        AdHocBusinessLogicCache? cache = null)
    {
        var resultItem = variant.ResultItem;
        bool hasResult = resultItem != null && !resultItem.IsEmpty;
        var plannedTestCase = variant.PlannedTestCase;
        return new PlannedTestCaseVariantViewModel
        {
            ElementId = variant.ID,
            Title = variant.TitleIntelligent,
            HierarchyString = variant.FullVisualParentPath,
            CumulatedResultName = variant.CumulatedResultName,
            DateModified = variant.DateModified.ToString("g", CultureInfo.CurrentCulture),
            DateFinished = hasResult && resultItem!.DateFinished != DateTime.MinValue ? resultItem.DateFinished.ToString("g", CultureInfo.CurrentCulture) : string.Empty,
            ResultDescription = hasResult ? resultItem!.Description : string.Empty,
            Duration = hasResult ? resultItem!.Duration.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture) : "00:00:00",
            TestResultID = hasResult ? resultItem!.TestResult?.ID ?? 0 : 0,
            // The planned case's texts as the variant holds them, else as its primary variant holds them.
            EffectiveInheritedDescription = variant.EffectiveTestCaseDescription,
            EffectiveTestCasePrerequisitesDescription = variant.EffectiveTestCasePrerequisitesDescription,
            EffectiveTestCaseTestStepsDescription = variant.EffectiveTestCaseTestStepsDescription,
            EffectiveTestCaseExpectedResultsDescription = variant.EffectiveTestCaseExpectedResultsDescription,
            IsQuick = plannedTestCase?.IsQuick ?? false,
            QuickStyle = plannedTestCase?.QuickStyle is { } style ? QuickStyleViewModelHelper.ToViewModel(style) : null,
            // Read-only views never allow editing; others only tell whether the lock is free (the run screen takes it).
            LockItem = new LockItemViewModel(
                context != TestRunViewContext.ReadOnly && testRun.State != TestRunState.Finished
                && testRun.Project.LockManager.CanAcquireLock(variant), null)
        };
    }

    public static RunStartViewModel ToTestCaseDetailsViewModel(this PlannedTestCaseVariant variant,
        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun testRun, User user, TestRunViewContext context,
        PlannedTestCaseResultItem? resultItem)
    {
        // The run page's model, which the descriptions and dependencies partials declare.
        RunStartViewModel model = new TestRunViewRunModel
        {
            ID = testRun.ID,
            PlannedTestCaseVariant = variant.ToPlannedTextCaseVariantViewModel(testRun, user, context).WithDependencies(variant, testRun, user),
            IsReadOnly = context == TestRunViewContext.ReadOnly,
            BugTrackerEnabled = testRun.Project.Context.Host.BugTrackerModule?.IsEnabled == true
        };
        if (resultItem != null)
        {
            model.PlannedTestCaseVariant.ResultDescription = resultItem.Description;
            model.PlannedTestCaseVariant.CumulatedResultName = resultItem.TestResult?.Name;
        }
        // A copy, so the record does not hold itself (its ToString and GetHashCode would recurse).
        model.Infos = model with { };
        return model;
    }

    /// <summary>The dependencies of the variant's case in both directions, for the pages that show one case.</summary>
    public static PlannedTestCaseVariantViewModel WithDependencies(this PlannedTestCaseVariantViewModel model, PlannedTestCaseVariant variant,
        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun testRun, User user)
    {
        model.DependsOnMe = CreateDependencyModels(testRun, user, variant.PlannedTestCase?.TestCase, true);
        model.DependsOnOthers = CreateDependencyModels(testRun, user, variant.PlannedTestCase?.TestCase, false);
        return model;
    }

    /// <summary>
    /// The library cases that depend on the variant's case (<paramref name="dependingOnIt"/>) or that it depends on, as
    /// far as the user sees them; each names the run's planned variant of that case, or 0 where the run holds none.
    /// </summary>
    private static List<DependencyViewModel> CreateDependencyModels(SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun testRun,
        User user, SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase? testCase, bool dependingOnIt)
    {
        if (testCase == null) return [];
        var manager = testRun.Project.TestCaseManager;
        var cases = new SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers.TestCaseTreeController(testRun.Project, user);
        var dependencies = dependingOnIt ? manager.GetTestCaseDependenciesThatDependOnTheTestCase(testCase) : manager.GetTestCaseDependenciesTheTestCaseDependsUpon(testCase);
        if (dependencies.Count == 0) return [];
        var variants = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());
        return dependencies
            .Select(dependency => (Dependency: dependency, Case: manager.GetTestCaseByID(dependingOnIt ? dependency.TestCaseID : dependency.DependsOnTestCaseID)))
            .Where(item => item.Case != null && cases.CanViewTestCase(item.Case))
            .Select((item, index) => (item.Dependency, item.Case, Index: index, Planned: variants.FirstOrDefault(variant => variant.PlannedTestCase?.TestCaseID == item.Case!.ID)))
            .Select(item => new DependencyViewModel
            {
                ID = item.Planned?.ID ?? 0,
                Index = item.Index,
                Title = item.Planned?.TitleIntelligent ?? item.Case!.TitleIntelligent,
                TitleIntelligent = item.Case!.TitleIntelligent,
                RuleText = TestPrerequisiteEvaluator.GetRuleDisplayName(item.Dependency.Rule)
            })
            .ToList();
    }

    /// <summary>One dictionary per row, column name to value; DBNull becomes null. A null table gives null.</summary>
    public static List<Dictionary<string, object?>>? ConvertToDictionaryList(DataTable? table)
    {
        return table?.Rows.Cast<DataRow>()
            .Select(row => table.Columns.Cast<DataColumn>()
                .ToDictionary(column => column.ColumnName, column => row[column] is DBNull ? null : row[column]))
            .ToList();
    }
}

public static class PlannedTestCaseViewModelHelper
{
    public static PlannedTestCaseInListViewModel ToViewModel(SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase item)
    {
        return new PlannedTestCaseInListViewModel
        {
            Id = item.ID,
            Title = item.TitleIntelligent,
            FullVisualParentPath = item.FullVisualParentPath
        };
    }
}
