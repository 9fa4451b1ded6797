/*
 * Builds a per-run progress table from test plans and saves it as a spreadsheet file. Both public
 * export methods only choose the plans: every plan found deep under a container, or a single plan.
 * They hand those plans to export, which fills the first worksheet with the table from
 * CreateProgressTable and saves the workbook. Each run's planned variants are reduced to result
 * modes through modeOf, and every count in a row is taken from that one list.
 */
using System.Data;
using DevExpress.Spreadsheet;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;

/// <summary>
/// Writes the progress of the test runs below a test container or in a test plan into a spreadsheet: one row per run
/// with its variants, how many are tested and still open, and how many ended in each result mode.
/// </summary>
public class ProjectProgressExcelExporter(Project project)
{
    public void ExportTestContainerProgressToFile(TestContainer testContainer, string filePath) =>
        export(project.TestContainerManager.GetAllTestPlansDeepFlat(testContainer, null), filePath);

    public void ExportTestPlanProgressToFile(TestPlan testPlan, string filePath) =>
        export([testPlan], filePath);

    /// <summary>The progress table: a row per run of the plans, in the plans' order.</summary>
    public DataTable CreateProgressTable(IEnumerable<TestPlan> testPlans)
    {
        var table = new DataTable("Progress");
        table.Columns.Add(Resources.ProgressExport_TestPlan, typeof(string));
        table.Columns.Add(Resources.ProgressExport_TestRun, typeof(string));
        table.Columns.Add(Resources.ProgressExport_Total, typeof(int));
        table.Columns.Add(Resources.ProgressExport_Tested, typeof(int));
        table.Columns.Add(Resources.ProgressExport_Open, typeof(int));
        table.Columns.Add(Resources.ProgressExport_Progress, typeof(int));
        // The order here must match the columns added below, because row[6 + i] writes the count
        // for mode i into the i-th column after the six fixed ones. A new mode needs its column
        // added in the same position.
        var modes = new[] { TestResultMode.Success, TestResultMode.Failure };
        table.Columns.Add(Resources.ProgressExport_Success, typeof(int));
        table.Columns.Add(Resources.ProgressExport_Failure, typeof(int));

        foreach (var testPlan in testPlans)
        {
            foreach (TestRun testRun in testPlan.TestRuns)
            {
                var results = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation { IgnoreTestRunCumulationSettings = false })
                    .Cast<PlannedTestCaseVariant>().Select(variant => modeOf(variant.ResultItem)).ToList();
                // Variants without a real result map to None in modeOf, so they count as open
                // rather than tested.
                var open = results.Count(m => m == TestResultMode.None);
                var row = table.NewRow();
                row[0] = testPlan.TitleIntelligent;
                row[1] = testRun.TitleIntelligent;
                row[2] = results.Count;
                row[3] = results.Count - open;
                row[4] = open;
                // This is the tested share as a rounded percentage. For example, 7 variants with 2
                // open give 100 * 5 / 7 = 71.43, stored as 71. A run with no variants gets 0
                // instead of dividing by zero.
                row[5] = results.Count == 0 ? 0 : (int)Math.Round(100.0 * (results.Count - open) / results.Count);
                for (var i = 0; i < modes.Length; i++)
                    row[6 + i] = results.Count(m => m == modes[i]);
                table.Rows.Add(row);
            }
        }
        return table;
    }

    /// <summary>
    /// A missing item, an item flagged as an empty result, and a null or empty test result all give
    /// None. Only a real result gives its own mode.
    /// </summary>
    private static TestResultMode modeOf(PlannedTestCaseResultItem item) =>
        item is null || item.IsEmptyResult || item.TestResult is not { IsNullOrEmptyResult: false } result ? TestResultMode.None : result.Mode;

    private void export(IEnumerable<TestPlan> testPlans, string filePath)
    {
        using var workbook = new Workbook();
        var sheet = workbook.Worksheets[0];
        // The true argument writes the column names as a header row, and the data starts at the
        // top-left cell.
        sheet.Import(CreateProgressTable(testPlans), true, 0, 0);
        workbook.SaveDocument(filePath);
    }
}
