using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRun;

using NavigationDirection = SybeNix.WebMvcApplication.ViewModels.TestRun.NavigationDirection;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Builds the run screen: the variants of the run that pass the content and result filters, and the one to
/// execute now, whose edit lock is taken for the user.
/// </summary>
public sealed class TestRunRunViewModelHelper
{
    private readonly Project project;
    private readonly User user;

    public TestRunRunViewModelHelper(Project project, User user)
    {
        this.project = project;
        this.user = user;
    }

    /// <summary>Missing or negative values mean all test cases.</summary>
    public static TestRunContentFilter NormalizeContentFilter(int? contentFilter) =>
        contentFilter is > 0 ? (TestRunContentFilter)contentFilter.Value : TestRunContentFilter.All;

    /// <summary>
    /// Empty text, or a user who may not filter, gives the inactive filter. Unreadable text fails, unless
    /// <paramref name="ignoreInvalid"/> is set: then the screen opens unfiltered.
    /// </summary>
    public bool TryResolveResultStatusFilter(string? value, out ResultStatusFilter filter, bool ignoreInvalid)
    {
        filter = new ResultStatusFilter();
        if (string.IsNullOrEmpty(value) || !ResultStatusFilterPermissions.CanUse(project, user))
            return true;
        if (TestRunResultStatusSelection.TryParse(value, out var parsed))
        {
            filter = parsed;
            return true;
        }
        return ignoreInvalid;
    }

    public TestRunViewRunModel GenerateModel(int testRunId, int? testCaseId, NavigationDirection direction,
        TestRunViewContext context, TestRunContentFilter contentFilter, ResultStatusFilter statusFilter)
    {
        var testRun = project.TestRunManager.GetTestRunByID(testRunId);
        var cases = new PlannedTestCaseTreeController(project, user);
        var ordered = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
            .Where(variant => variant.PlannedTestCase is { } plannedCase && cases.CanViewPlannedTestCase(plannedCase))
            .ToList();
        var filteredIds = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation { Filter = contentFilter })
            .Where(variant => statusFilter.Matches(variant.ResultItem?.TestResult?.ID))
            .Select(variant => variant.ID)
            .ToHashSet();
        var filtered = ordered.Where(variant => filteredIds.Contains(variant.ID)).ToList();

        // Without a chosen case the screen continues after the case performed last, like the desktop client.
        int? currentId = testCaseId ?? testRun.LastPerformedPlannedTestCaseVariant?.ID;
        if (testCaseId is null && currentId is not null)
            direction = NavigationDirection.Next;
        int index = currentId is null
            ? (filtered.Count > 0 ? 0 : -1)
            : TestRunResultStatusSelection.SelectIndex(ordered.Select(x => x.ID).ToList(), filtered.Select(x => x.ID).ToList(), currentId, direction);

        var model = new TestRunViewRunModel
        {
            ID = testRunId,
            BugTrackerEnabled = project.Context.Host.BugTrackerModule?.IsEnabled == true,
            TestCaseVariants = ordered.Select(variant => new SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase.TestCaseVariantViewModel
                { ElementId = variant.ID, Title = variant.TitleIntelligent }).ToList(),
            IsReadOnly = context == TestRunViewContext.ReadOnly || testRun.State == TestRunState.Finished,
            TestResultCollection = project.TestRunManager.GetAllTestResults().Where(x => x.IsSelectableByEndUser)
                .Select(x => new SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase.TestResultViewModel { ID = x.ID, Name = x.Name }).ToList()
        };
        if (index >= 0)
        {
            var variant = filtered[index];
            model.PlannedTestCaseVariant = variant.ToPlannedTextCaseVariantViewModel(testRun, user, context).WithDependencies(variant, testRun, user);
            if (!model.IsReadOnly)
            {
                var guard = project.LockManager.Lock(variant, false).SetDontAutoUnlockInDispose();
                model.PlannedTestCaseVariant.LockItem = new(guard.CanEdit, guard.ErrorMessage);
            }
            if (model.PlannedTestCaseVariant.QuickStyle is { } style
                && new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.QuickTestResultService().CreateContext(project, user, variant.ID) is { } quick)
                model.PlannedTestCaseVariant.QuickRows = quick.Rows.Select(row => CreateQuickRow(style, row)).ToList();
        }
        // A copy, so the record does not hold itself (its ToString and GetHashCode would recurse).
        model.Infos = model with { };
        return model;
    }

    /// <summary>A row of the quick grid: its planned inputs and its current results, under their fields' grid names.</summary>
    private static Dictionary<string, object?> CreateQuickRow(SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase.QuickStyleViewModel style,
        SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.QuickTestRowContext row)
    {
        var cells = new Dictionary<string, object?> { ["_ZT_HIDDEN_COLUMN"] = row.RowId };
        foreach (var (fieldId, value) in row.InputCells.Select(cell => (cell.FieldId, (object?)cell.Value))
                     .Concat(row.OutputCells.Select(cell => (cell.FieldId, cell.Value))))
            if (style.Fields.FirstOrDefault(field => field.Id == fieldId)?.StableNameForGrid is { } name)
                cells[name] = value;
        return cells;
    }

    /// <summary>Releases the lock of the case the user left, if it is one of this run.</summary>
    public void CheckUnlockPlannedTestCase(SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun testRun, int plannedTestCaseVariantId)
    {
        var variant = plannedTestCaseVariantId > 0
            ? project.TestRunManager.GetPlannedTestCaseVariantByID(plannedTestCaseVariantId)
            : null;
        if (variant?.PlannedTestCase?.TestRunID != testRun.ID)
            return;
        using var guard = project.LockManager.Lock(variant, false);
    }
}
