using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRun;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Fills the start-a-run form: the plans the user may start a run in, their environments and the
/// variant combinations of a plan.
/// </summary>
public sealed class TestRunStartViewModelHelper(Project project, User user)
{
    private readonly TestRunCreationService creation = new();

    /// <summary>
    /// The form for the plan whose hash is given, else for the first plan offered.
    /// </summary>
    public StartTestRunViewModel CreateStartTestRunViewModel(int? h)
    {
        var model = new StartTestRunViewModel();
        FillTestPlansAndEnvironments(model, out TestPlanCollection testPlans);
        TestPlan? plan = h == null ? testPlans.FirstOrDefault() : testPlans.FirstOrDefault(x => x.Hash == h);
        if (plan != null)
        {
            model.TestPlanId = plan.ID;
            model.Title = project.Settings.GetNewTestRunDefaultName(plan, user);
            model.Environments = GetAllowedEnvironmentNames(plan);
            model.Environment = GetDefaultEnvironmentName(plan, model.Environments);
        }
        model.CreateTestRunsWithWizard = project.Settings.CreateTestRunsWithWizard;
        model.UseTestVariants = project.Settings.UseTestVariants;
        return model;
    }

    /// <summary>
    /// Only plans the user can see and start a run in are offered; the environments are those of
    /// the model's plan when it is one of them.
    /// </summary>
    public void FillTestPlansAndEnvironments(StartTestRunViewModel model, out TestPlanCollection testPlans)
    {
        testPlans = new TestPlanCollection();
        testPlans.AddRange(creation.GetAvailablePlans(project, user));
        TestPlan? plan = testPlans.FirstOrDefault(x => x.ID == model.TestPlanId);
        if (plan != null)
            model.Environments = GetAllowedEnvironmentNames(plan);
    }

    public string[] GetAllowedEnvironmentNames(TestPlan plan) => creation.GetAllowedEnvironmentNames(plan);

    public string? GetDefaultEnvironmentName(TestPlan plan, string[] environments) => creation.GetDefaultEnvironmentName(plan, environments);

    /// <summary>
    /// One row per variant that a run's start takes (TestRunCreationService: each available case's variant under its
    /// library variant's ID, the first planned one of each): "Checked", "Id" (the library variant), the case's title and
    /// one column per test variant holding the value's name, "-" where the variant has none.
    /// </summary>
    public DataTable GetTestVariants(TestPlan plan)
    {
        var table = new DataTable();
        table.Columns.Add("Checked");
        table.Columns.Add("Id");
        table.Columns.Add(Resources.TestRunRes.TestCase);
        foreach (var testVariant in project.TestVariantManager.GetAllTestVariants())
            table.Columns.Add(testVariant.Title);

        foreach (PlannedTestCaseVariant plannedVariant in creation.GetAvailableCases(project, user, plan).SelectMany(item => item.Variants)
                     .Where(variant => variant.TestCaseVariantID > 0).GroupBy(variant => variant.TestCaseVariantID).Select(group => group.OrderBy(variant => variant.ID).First()))
        {
            DataRow row = table.NewRow();
            for (int i = 1; i < table.Columns.Count; i++)
                row[i] = "-";
            row[0] = true;
            row[1] = plannedVariant.TestCaseVariantID;
            row[2] = plannedVariant.PlannedTestCase?.TitleIntelligent;
            foreach (PlannedTestCaseVariantValue value in plannedVariant?.PlannedTestCaseVariantValues ?? Enumerable.Empty<PlannedTestCaseVariantValue>())
            {
                var testVariant = value.TestVariantValue.TestVariant;
                if (testVariant != null)
                    row[testVariant.Title] = value.TestVariantValue.Name;
            }
            table.Rows.Add(row);
        }
        return table;
    }
}
