/*
 * Fills a spreadsheet template with a DataTable by running the workbook path of
 * ExcelExporterWithDevExpressBase through a private subclass with no added members. The template
 * must exist. The output folder is created before export, and the output path is returned.
 */
using System;
using System.Data;
using System.IO;
using DevExpress.Spreadsheet;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting
{
    public static class SpreadsheetMailMergeHelper
    {
        public static FileInfo Execute(Project project, FileInfo templateFilePath, DataTable mainTable, FileInfo outputFilePath)
        {
            ArgumentNullException.ThrowIfNull(project);
            if (templateFilePath is null || !templateFilePath.Exists)
                throw new FileNotFoundException("Spreadsheet mail merge template file not found.", templateFilePath?.FullName);
            ArgumentNullException.ThrowIfNull(mainTable);

            // Creates the output folder if needed. A null outputFilePath throws here.
            outputFilePath.Directory?.Create();
            var exporter = new SpreadsheetExporter(project);
            // Passing false selects the workbook path. The rows follow the DefaultView's current
            // filter and sort, and the sheet is chosen by the table name, with "Sheet1" used when
            // it is empty.
            exporter.Export(mainTable.DefaultView, templateFilePath, outputFilePath, false, null);

            return outputFilePath;
        }

        private sealed class SpreadsheetExporter : ExcelExporterWithDevExpressBase
        {
            public SpreadsheetExporter(Project project) : base(project)
            {
            }
        }
    }
}
