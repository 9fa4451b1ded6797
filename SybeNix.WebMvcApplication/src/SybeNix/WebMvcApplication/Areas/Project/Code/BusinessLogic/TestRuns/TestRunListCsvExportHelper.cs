/*
 * Turns test run list view models into export rows for an xlsx workbook or a semicolon-separated
 * CSV file. Both formats share the Headers array and CreateRow, so the column order is defined in
 * exactly these two places.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Code.Reporting;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

/// <summary>
/// Serializes visible test run list entries for the export functions.
/// </summary>
public static class TestRunListCsvExportHelper
{
    /// <summary>
    /// The order of these headers must match the order of the values in CreateRow, because both
    /// formats pair them by position.
    /// </summary>
    private static readonly string[] Headers =
    [
        "ID",
        "Name",
        "Test plan",
        "State",
        "Environment",
        "Started",
        "Finished",
        "Progress percent",
        "Result",
        "Test cases",
        "Created",
        "Created by",
        "Modified",
        "Modified by"
    ];

    /// <summary>
    /// Creates a native xlsx workbook for the visible test run resources.
    /// </summary>
    public static byte[] CreateXlsx(IEnumerable<TestRunInListViewModel> testRuns)
    {
        return ReportTableWorkbook.Create(Headers, testRuns.Select(CreateRow));
    }

    /// <summary>
    /// Creates a semicolon-separated CSV document with UTF-8 BOM for the given test runs.
    /// </summary>
    public static byte[] CreateCsv(IEnumerable<TestRunInListViewModel> testRuns)
    {
        var builder = new StringBuilder();
        builder.AppendLine(string.Join(';', Headers.Select(EscapeCsvValue)));

        foreach (var testRun in testRuns)
        {
            // Values are written with the invariant culture. Doubles use "0.###", so a progress of
            // 66.6667 is written as "66.667". Other values, including null, go through
            // Convert.ToString before escaping.
            builder.AppendLine(string.Join(';', CreateRow(testRun).Select(value =>
                EscapeCsvValue(value is double number ? number.ToString("0.###", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture)))));
        }

        // The UTF-8 byte order mark is written in front of the text.
        var preamble = Encoding.UTF8.GetPreamble();
        var csvBytes = Encoding.UTF8.GetBytes(builder.ToString());
        var result = new byte[preamble.Length + csvBytes.Length];
        var offset = 0;

        preamble.CopyTo(result, offset);
        offset += preamble.Length;

        csvBytes.CopyTo(result, offset);
        offset += csvBytes.Length;

        return result;
    }

    private static object[] CreateRow(TestRunInListViewModel testRun)
    {
        return new object[]
        {
            testRun.ElementID,
            testRun.Name,
            testRun.FullVisualParentPath,
            testRun.State,
            testRun.TestEnvironmentName,
            testRun.DateStarted,
            testRun.DateFinished,
            testRun.Progress,
            testRun.CumulatedResultName,
            testRun.TestCasesCount,
            testRun.DateCreated,
            testRun.UserCreated,
            testRun.DateModified,
            testRun.UserModified
        };
    }

    private static string EscapeCsvValue(string value)
    {
        var safeValue = value ?? string.Empty;

        // Only values containing a quote, a semicolon, CR or LF are quoted. Any other value,
        // including empty, is written unchanged.
        if (!safeValue.Contains('"') && !safeValue.Contains(';') && !safeValue.Contains('\r') && !safeValue.Contains('\n'))
        {
            return safeValue;
        }

        // Embedded quotes are doubled inside the surrounding quotes. For example, a"b;c becomes
        // "a""b;c".
        return $"\"{safeValue.Replace("\"", "\"\"")}\"";
    }
}
