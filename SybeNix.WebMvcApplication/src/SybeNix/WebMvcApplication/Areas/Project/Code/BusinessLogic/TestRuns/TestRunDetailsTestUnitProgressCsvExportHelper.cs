/*
 * Writes test unit progress rows to an Excel workbook or to CSV bytes, with the same seven columns
 * in both. Open cases are derived as total minus tested, floored at zero, and progress is limited
 * to 0 to 100. The workbook keeps numbers as values, while the CSV formats them as text in the
 * current culture. Each call enumerates items once.
 */
#nullable enable

using System.Globalization;
using System.Text;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Code.Reporting;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns
{
    /// <summary>
    /// Column labels used when serializing test unit progress tables.
    /// </summary>
    public sealed record TestRunDetailsTestUnitProgressCsvExportLabels(
        string TestUnit,
        string Path,
        string Progress,
        string Tested,
        string Open,
        string Notable,
        string Total);

    /// <summary>
    /// Serializes the same progress table model as test run details into Excel and CSV.
    /// </summary>
    public static class TestRunDetailsTestUnitProgressCsvExportHelper
    {
        /// <summary>
        /// Creates an Excel workbook.
        /// </summary>
        public static byte[] CreateXlsx(
            IEnumerable<TestRunDetailsTestUnitProgressViewModel> items,
            TestRunDetailsTestUnitProgressCsvExportLabels labels)
        {
            // Progress stays numeric here, so the unit sits in the header as " (%)" rather than in
            // each cell. With 10 cases and 12 tested, Open is 0.
            return ReportTableWorkbook.Create(
                [labels.TestUnit, labels.Path, labels.Progress + " (%)", labels.Tested, labels.Open, labels.Notable, labels.Total],
                items.Select(item => new object[]
                {
                    item.Title,
                    item.FullVisualParentPath,
                    Math.Clamp(item.Progress, 0, 100),
                    item.TestedTestCaseCount,
                    Math.Max(0, item.TestCaseCount - item.TestedTestCaseCount),
                    item.ProblemTestCaseCount,
                    item.TestCaseCount
                }));
        }

        /// <summary>
        /// Creates CSV with the current culture number and progress text format.
        /// </summary>
        public static byte[] CreateCsv(
            IEnumerable<TestRunDetailsTestUnitProgressViewModel> items,
            TestRunDetailsTestUnitProgressCsvExportLabels labels)
        {
            StringBuilder csv = new();
            // The progress header has no unit because FormatProgress already adds " %" to each
            // value.
            CsvExportHelper.AppendRow(csv, [
                labels.TestUnit,
                labels.Path,
                labels.Progress,
                labels.Tested,
                labels.Open,
                labels.Notable,
                labels.Total
            ]);

            foreach (TestRunDetailsTestUnitProgressViewModel item in items)
            {
                // Floored at zero so that a tested count above the total never gives a negative
                // open count.
                int open = Math.Max(0, item.TestCaseCount - item.TestedTestCaseCount);
                CsvExportHelper.AppendRow(csv, [
                    item.Title,
                    item.FullVisualParentPath,
                    FormatProgress(item.Progress),
                    item.TestedTestCaseCount.ToString(CultureInfo.CurrentCulture),
                    open.ToString(CultureInfo.CurrentCulture),
                    item.ProblemTestCaseCount.ToString(CultureInfo.CurrentCulture),
                    item.TestCaseCount.ToString(CultureInfo.CurrentCulture)
                ]);
            }

            // The built text goes to CsvExportHelper.ToUtf8WithBom, and its result is the returned
            // byte array.
            return CsvExportHelper.ToUtf8WithBom(csv.ToString());
        }

        /// <summary>
        /// Formats progress as a percentage clamped to 0 to 100.
        /// </summary>
        public static string FormatProgress(double progress)
        {
            // "0.#" keeps at most one decimal: 87.46 gives "87.5 %" (or "87,5 %" under a
            // comma-decimal culture), 120 gives "100 %" and -3 gives "0 %".
            return Math.Max(0, Math.Min(100, progress)).ToString("0.#", CultureInfo.CurrentCulture) + " %";
        }
    }
}
