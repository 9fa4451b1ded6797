using System.Data;
using System.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;
using SybeNix.Main.AppHost;
using SybeNix.Main.Print;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;

namespace SybeNix.Main.MailMerge;

/// <summary>
/// Generates an Excel file from a template and a table.
/// </summary>
public class ExcelMailMergeHelper
{
    private readonly FileInfo _templateExcelFilePath;
    private readonly DataTable _tableForExecute;

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="templateExcelFilePath">The file path to the template Excel file.</param>
    /// <param name="tableForExecute">The table to write into Excel file.</param>
    public ExcelMailMergeHelper(System.IO.FileInfo templateExcelFilePath, System.Data.DataTable tableForExecute)
    {
        _templateExcelFilePath = templateExcelFilePath;
        _tableForExecute = tableForExecute;
    }

    /// <summary>
    /// Generate excel file in the temporary folder.
    /// </summary>
    /// <returns>The file info object for the created excel file.</returns>
    public FileInfo GenerateExcelFile()
    {
        LogCentral.Current.LogInfo("Generating Excel document via DevExpress Spreadsheet API.");

        // The name comes from the current date, so an older file of the same name is deleted first
        // and then rewritten.
        var tmpFile = new FileInfo(ZspPathHelper.Combine(Path.GetTempPath(), PrintingHelper.CurrentDateAsFileName + ".xls"));
        ZspSafeFileOperations.SafeDeleteFile(tmpFile.FullName);

        // The template is never written; output always goes to the temporary file returned below.
        SpreadsheetMailMergeHelper.Execute(MainHost.Current.CurrentProject, _templateExcelFilePath, _tableForExecute, tmpFile);

        return tmpFile;
    }
}
