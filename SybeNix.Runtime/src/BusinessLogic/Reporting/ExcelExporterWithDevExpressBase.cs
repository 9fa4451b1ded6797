/*
 * Writes a DataView or DataSet either to the flat XML file format or into a copy of an Excel
 * template through the DevExpress Workbook. Both paths replace "$(Now)", the LogCentral file path
 * macros and the host's macros, in the copied table or in the workbook cells. They then delete any
 * existing destination file and write the new one. The Project given to the constructor supplies
 * template lookup and the host used for macro expansion. In the workbook path the template is
 * copied to a temporary file first, so it can be read while the original is open elsewhere.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Properties;
using DevExpress.Spreadsheet;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting
{
    /// <summary>
    /// A subclass only has to pass a Project to the constructor. SpreadsheetMailMergeHelper uses a
    /// subclass with no added members.
    /// </summary>
    public abstract class ExcelExporterWithDevExpressBase
    {
        #region Constructors

        protected ExcelExporterWithDevExpressBase(Project project)
        {
            // The constructor does not check for null, but template lookup and placeholder
            // replacement both dereference Project.
            Project = project;
        }

        #endregion

        #region Protected properties

        protected Project Project { get; }

        #endregion

        #region Public class methods

        /// <summary>
        /// The project template folder wins over the host one. If neither has the file, the result
        /// is a FileInfo for the relative export path rather than null.
        /// </summary>
        public FileInfo CheckFindExcelTemplateFilePath(string fileName)
        {
            // For "Report.xlsx" the relative path is "_Export\Report.xlsx". That path is tried
            // first in the project template folder, then in the host's.
            var path = ZetaShortPaths.ZspPathHelper.Combine("_Export\\", fileName);
            var option1 = Project.MakeTemplateFilePath(path);
            if (option1 is not null && option1.Exists)
                return option1;

            return Project.Context.Host.MakeTemplateFilePath(path, false) ?? new FileInfo(path);
        }

        public void Export(DataView view, FileInfo templateExcelFilePath, FileInfo destinationExcelFilePath, bool useNativeXmlFormat, string tableName)
        {
            // The public overload takes a DataView, and only subclasses can pass a whole DataSet.
            export(view, templateExcelFilePath, destinationExcelFilePath, useNativeXmlFormat, tableName);
        }

        #endregion

        #region Protected class methods

        protected void Export(DataSet set, FileInfo templateExcelFilePath, FileInfo destinationExcelFilePath, bool useNativeXmlFormat, string tableName)
        {
            export(set, templateExcelFilePath, destinationExcelFilePath, useNativeXmlFormat, tableName);
        }

        #endregion

        #region Private class methods

        private void export(object dataSource, FileInfo templateExcelFilePath, FileInfo destinationFilePath, bool useNativeXmlFormat, string tableName)
        {
            // The XML file holds one table: a DataSet gives a copy of its first table, and any
            // other source must be a DataView, or the cast throws InvalidCastException here.
            if (useNativeXmlFormat)
            {
                var table = dataSource is DataSet set ? set.Tables[0].Copy() : ((DataView)dataSource).ToTable();
                // The XML exporter does not write TableName, so it has no effect on the file
                // produced here.
                table.TableName = tableName;
                // Copy and ToTable both create new tables, so the replacement does not change the
                // caller's DataSet or view.
                replaceStandardPlaceHolders(table);

                // ExportDataTableToXmlFile deletes the path again before it saves.
                SafeDelete(destinationFilePath);
                DataTableXmlExporterImporter.ExportDataTableToXmlFile(table, destinationFilePath.FullName);
            }
            else
            {
                //support having excel file open - by making a copy:
                using var clonedTemplateFile = new TemporaryFileCloner(templateExcelFilePath.FullName);
                // The workbook is declared after the clone, so it is disposed first and the
                // temporary copy is deleted only after the save.
                using var work = new Workbook();
                work.LoadDocument(clonedTemplateFile.FilePath);
                switch (dataSource)
                {
                    case DataView view:
                        importDataTable(work, view.ToTable());
                        break;

                    case DataTable table:
                        importDataTable(work, table);
                        break;

                    // Each table goes to the sheet with its name. Unnamed tables, or tables with
                    // the same name, share one sheet, and each import clears the sheet first.
                    case DataSet set:
                        foreach (DataTable table in set.Tables)
                        {
                            importDataTable(work, table);
                        }
                        break;

                    default:
                        throw new ArgumentException(Resources.ExcelExporterBase_export_Unexpected_data_source_type_);
                }

                // Replacement runs after the import, so it covers both the template's own text and
                // the imported cell values.
                replaceStandardPlaceHolders(work);

                SafeDelete(destinationFilePath);
                work.SaveDocument(destinationFilePath.FullName);
            }
        }

        /// <summary>
        /// Refresh drops the cached state of the FileInfo, so Exists reflects the disk at this
        /// moment.
        /// </summary>
        private static void SafeDelete(FileInfo file)
        {
            file.Refresh();
            if (file.Exists)
                file.Delete();
        }

        private static void importDataTable(Workbook workbook, DataTable table)
        {
            // An empty or whitespace name maps to "Sheet1". The match ignores case, so a table
            // named "Orders" reuses a sheet called "ORDERS", and a sheet is added only when no
            // sheet matches.
            var sheetName = string.IsNullOrWhiteSpace(table.TableName) ? "Sheet1" : table.TableName;
            var worksheet = workbook.Worksheets.FirstOrDefault(w => w.Name.Equals(sheetName, StringComparison.OrdinalIgnoreCase)) ??

                            //If not exactly one, that is the case, use DevExpress scheme using 'Sheet1'...:
                            workbook.Worksheets.Add(sheetName);

            //Try to make sure the worksheet is '''clean'''...
            var usedRange = worksheet.GetUsedRange();
            // Clearing contents and formats of the used range removes leftover template data and
            // formatting from that sheet. The table is then imported at the top-left cell, with
            // column headers in the first row.
            if (usedRange != null)
            {
                usedRange.ClearContents();
                usedRange.ClearFormats();
            }

            //Export the table to the excel file
            worksheet.Import(table, true, 0, 0);
        }

        private void replaceStandardPlaceHolders(Workbook workbook)
        {
            // The "g" format gives the short date and short time in the current culture. The two
            // overloads each read the clock separately.
            replace(workbook, "$(Now)", DateTime.Now.ToString("g"));

            foreach (var macroName in LogCentral.FilePathMacroNames)
            {
                var find = "$(" + macroName + ")";
                replace(workbook, find, LogCentral.ExpandFilePathMacros(find));
            }

            // Each host macro name is wrapped as "$(name)" and expanded through the host. The cast
            // throws if the host does not implement IPlaceholdersExpander.
            foreach (var macroName in Project.Context.Host.FilePathMacroNames)
            {
                var find = "$(" + macroName + ")";
                replace(workbook, find, ((IPlaceholdersExpander)Project.Context.Host).ExpandPlaceHolders(find));
            }
        }

        /// <summary>
        /// Only cells that Search finds and that hold text are changed. Matches in numeric or other
        /// non-text values are left as they are.
        /// </summary>
        private static void replace(Workbook workbook, string find, string replace)
        {
            if (string.IsNullOrEmpty(find))
                return;

            foreach (var ws in workbook.Worksheets)
            {
                foreach (var cell in ws.Search(find))
                {
                    if (cell.Value.IsText)
                    {
                        var val = cell.Value.TextValue;
                        // Replaces every occurrence inside the cell text, so "From $(Now) to
                        // $(Now)" has both occurrences expanded.
                        cell.Value = val.Replace(find, replace);
                    }
                }
            }
        }

        private void replaceStandardPlaceHolders(DataTable table)
        {
            replace(table, "$(Now)", DateTime.Now.ToString("g"));

            foreach (var macroName in LogCentral.FilePathMacroNames)
            {
                var find = "$(" + macroName + ")";
                replace(table, find, LogCentral.ExpandFilePathMacros(find));
            }

            foreach (var macroName in Project.Context.Host.FilePathMacroNames)
            {
                var find = "$(" + macroName + ")";
                replace(table, find, ((IPlaceholdersExpander)Project.Context.Host)?.ExpandPlaceHolders(find));
            }
        }

        /// <summary>
        /// Only string values are changed. DBNull and values of other types are skipped, and the
        /// column count is read once before the loop.
        /// </summary>
        private static void replace(DataTable table, string find, string replace)
        {
            if (string.IsNullOrEmpty(find))
                return;

            var columnCount = table.Columns.Count;

            foreach (DataRow row in table.Rows)
            {
                for (var i = 0; i < columnCount; i++)
                {
                    if (row[i] is string content && content.Contains(find))
                        row[i] = content.Replace(find, replace);
                }
            }
        }
        #endregion
    }
}
