/*
 * Base for exporters that turn a DataView, DataTable or DataSet into a file.
 * CheckFindExcelTemplateFilePath looks for a template under _Export, first in the project and then
 * in the host. Export either writes the data as an XML file, or fills an Aspose.Cells
 * WorkbookDesigner opened on a temporary clone of the template. Both paths then replace $(Now) and
 * file-path macros, delete any existing destination file and save. Subclasses call the protected
 * DataSet overload, while other callers have only the DataView one.
 */
using System;
using System.Data;
using Aspose.Cells;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting
{
    public abstract class ExcelExporterBase
    {
        protected ExcelExporterBase(Project project)
        {
            Project = project;
        }

        protected Project Project { get; }

        /// <summary>
        /// For fileName "Report.xlsx" this looks up "_Export\Report.xlsx". A project template wins
        /// only if it exists. The host's result is returned without an existence check, and it may
        /// be null.
        /// </summary>
        public ZlpFileInfo CheckFindExcelTemplateFilePath(string fileName)
        {
            string templateFilePath = ZlpPathHelper.Combine(@"_Export\", fileName);
            // The pattern match yields null whenever MakeTemplateFilePath does not return a
            // FileInfo, and the code then falls through to the host lookup.
            ZlpFileInfo templateExcelFilePath = Project.MakeTemplateFilePath(templateFilePath) is FileInfo projectTemplate ? new ZlpFileInfo(projectTemplate.FullName) : null;
            if (templateExcelFilePath != null && templateExcelFilePath.Exists)
            {
                return templateExcelFilePath;
            }
            return Project.Context.Host.MakeTemplateFilePath(templateFilePath, false) is FileInfo hostTemplate ? new ZlpFileInfo(hostTemplate.FullName) : null;
        }

        public void Export(DataView view,
            ZlpFileInfo templateExcelFilePath,
            ZlpFileInfo destinationExcelFilePath,
            bool useNativeXmlFormat, string tableName)
        {
#pragma warning disable 612
            export(view, templateExcelFilePath, destinationExcelFilePath, useNativeXmlFormat, tableName);
#pragma warning restore 612
        }

        protected void Export(DataSet set,
            ZlpFileInfo templateExcelFilePath,
            ZlpFileInfo destinationExcelFilePath,
            bool useNativeXmlFormat, string tableName)
        {
#pragma warning disable 612
            export(set, templateExcelFilePath, destinationExcelFilePath, useNativeXmlFormat, tableName);
#pragma warning restore 612
        }

        /// <summary>
        /// With the native XML format a DataSet gives a copy of its first table, and any other
        /// data source must be a DataView, or the cast throws. Otherwise a DataView, DataTable or
        /// DataSet is accepted, and any other type throws an ArgumentException.
        /// </summary>
        private void export(object dataSource,
            ZlpFileInfo templateExcelFilePath,
            ZlpFileInfo destinationFilePath,
            bool useNativeXmlFormat, string tableName)
        {
            if (useNativeXmlFormat)
            {
                DataSet set = dataSource as DataSet;
                // A DataSet contributes a copy of its first table and a DataView a new table from
                // ToTable. Renaming and replacing placeholders below therefore never touch the
                // caller's data.
                DataTable table = set != null ? set.Tables[0].Copy() : ((DataView)dataSource).ToTable();
                table.TableName = tableName;
                // In this branch placeholders are replaced in the table's cells, and the template
                // path is not used.
                this.replaceStandardPlaceHolders(table);
                // Refresh re-reads the file state so Exists reflects the disk at this moment,
                // before any existing file is deleted.
                destinationFilePath.Refresh();
                if (destinationFilePath.Exists)
                    destinationFilePath.Delete();
                DataTableXmlExporterImporter.ExportDataTableToXmlFile(table, destinationFilePath.FullName);
            }
            else
            {
                // The designer opens the temporary clone, not the template file itself. The cloner
                // is disposed only after the workbook has been saved.
                using (TemporaryFileCloner cloner = new TemporaryFileCloner(templateExcelFilePath.FullName))
                {
                    WorkbookDesigner designer = new WorkbookDesigner();
                    designer.Open(cloner.FilePath);

                    // assign the datasource to designer
                    DataView mview = dataSource as DataView;
                    if (mview != null)
                    {
                        designer.SetDataSource(mview);
                    }
                    else
                    {
                        DataTable mtable = dataSource as DataTable;
                        if (mtable != null)
                        {
                            designer.SetDataSource(mtable);
                        }
                        else
                        {
                            DataSet rset = dataSource as DataSet;
                            if (rset != null)
                            {
                                designer.SetDataSource(rset);
                            }
                            else
                            {
                                throw new ArgumentException(Resources.ExcelExporterBase_export_Unexpected_data_source_type_);
                            }
                        }
                    }

                    //now let Aspose do 'magic'
                    designer.Process(true);

                    //replace stuff
                    replaceStandardPlaceHolders(designer.Workbook);

                    // As in the XML branch, an existing destination is removed before the save.
                    destinationFilePath.Refresh();
                    if (destinationFilePath.Exists)
                        destinationFilePath.Delete();
                    // finally save
                    designer.Save(destinationFilePath.FullName);
                }
            }
        }

        /// <summary>
        /// Replaces $(Now) with the current local time in the "g" short date and time format. It
        /// then wraps each LogCentral and host file-path macro name as $(Name) and expands that
        /// token; a name "Temp", for example, becomes "$(Temp)". The host must implement
        /// IPlaceholdersExpander, or the cast throws InvalidCastException.
        /// </summary>
        private void replaceStandardPlaceHolders(Workbook workbook)
        {
            // replace std placeholders like $(Now)
            replace(workbook, "$(Now)", DateTime.Now.ToString("g"));

            // replace paths
            foreach (string macroName in LogCentral.FilePathMacroNames)
            {
                string randomName = "$(" + macroName + ")";
                replace(workbook, randomName, LogCentral.ExpandFilePathMacros(randomName));
            }
            foreach (string macroName in Project.Context.Host.FilePathMacroNames)
            {
                string randomName = "$(" + macroName + ")";
                replace(workbook, randomName, ((IPlaceholdersExpander)Project.Context.Host).ExpandPlaceHolders(randomName));
            }
        }

        /// <summary>
        /// Walks every worksheet and finds each cell that contains the token. It writes back the
        /// cell's string value with every occurrence replaced, then starts the next search from
        /// that cell, and stops when no further cell is found.
        /// </summary>
        private static void replace(Workbook workbook, string find, string replace)
        {
            var ws = workbook.Worksheets;
            for (int i = 0; i < ws.Count; ++i)
            {
                var wsobj = ws[i];
                var cells = wsobj.Cells;
                Cell last = null;
                while (true)
                {
                    Cell c = cells.FindStringContains(find, last);
                    if (c == null)
                        break;
                    string val = c.StringValue;
                    string nval = val.Replace(find, replace);
                    c.PutValue(nval);
                    last = c;
                }
            }
        }

        /// <summary>
        /// Same order and macro sets as the workbook overload, applied to table cells instead.
        /// </summary>
        private void replaceStandardPlaceHolders(DataTable table)
        {
            // replace std placeholders like $(Now)
            replace(table, "$(Now)", DateTime.Now.ToString("g"));

            // replace paths
            foreach (string macroName in LogCentral.FilePathMacroNames)
            {
                string randomName = "$(" + macroName + ")";
                replace(table, randomName, LogCentral.ExpandFilePathMacros(randomName));
            }
            foreach (string macroName in Project.Context.Host.FilePathMacroNames)
            {
                string randomName = "$(" + macroName + ")";
                replace(table, randomName, ((IPlaceholdersExpander)Project.Context.Host).ExpandPlaceHolders(randomName));
            }
        }

        /// <summary>
        /// Only cells that hold strings are changed; DBNull and non-string values give null from
        /// the cast and are skipped. String.Replace swaps every occurrence, so with find "$(X)" and
        /// replace "y", the text "a$(X)b$(X)" becomes "ayby".
        /// </summary>
        private static void replace(DataTable table, string find, string replace)
        {
            int cols = table.Columns.Count;
            foreach (DataRow row in table.AsEnumerable())
            {
                for (int ci = 0; ci < cols; ++ci)
                {
                    string val = row[ci] as string;
                    string nval = val;
                    if (val != null && nval.Contains(find))
                    {
                        row[ci] = nval.Replace(find, replace);
                    }
                }
            }
        }
    }
}
