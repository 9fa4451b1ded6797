/*
 * Exports test cases to an XLS, XLSX, CSV or XML file. Export first recalculates calculated values
 * of the given test unit and test case, then builds a DataTable through TestCaseExportController.
 * prepareData keeps only the selected columns of that table, sets their captions and converts
 * rich-text cells for the target format. The table then goes to doExportXlsAndCo, which writes it
 * through a DevExpress workbook, or to doExportXml. Cancellation is polled between steps by
 * handleCancel, which throws OperationCanceledException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using DevExpress.Spreadsheet;

using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

using SybeNix.BuiltInReportsLibrary.Helper;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;

using VelbeLio;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Universal {
    using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;

    /// <summary>
    /// Has no fields, so all state of an export lives in the arguments and in the returned result.
    /// </summary>
    public class TestCaseUniversalExporter {
        /// <summary>
        /// Runs one export end to end and returns the written file and row count. A cancel request
        /// surfaces as OperationCanceledException and an unknown ExportMode as
        /// ArgumentOutOfRangeException. An existing file at ExportFilePath is deleted only once a
        /// format branch is reached, so cancelling earlier leaves it in place.
        /// </summary>
        public TestCaseUniversalExportResult Export(Cancelable cancelable, TestCaseUniversalExportInformation infos) {
            TestCaseUniversalExportResult result = new();

            // Recalculation runs synchronously and before the table is built, so the table is
            // generated from freshly recalculated values; the test unit and the test case are each
            // handled only when set.
            if (infos.ParentTestUnit != null)
                new ProjectContextRecalculatorTestUnit(infos.SybeNixProject, cancelable, AsynchronousMode.Synchronous).RecalculateCalculatedValues(infos.ParentTestUnit);

            if (infos.TestCase != null)
                new ProjectContextRecalculatorTestUnit(infos.SybeNixProject, cancelable, AsynchronousMode.Synchronous).RecalculateCalculatedValues(infos.TestCase);

            handleCancel(cancelable);

            // The table's column names are the keys that the mapColumnName overloads translate;
            // prepareData narrows the table to the selection in place.
            DataTable data = new TestCaseExportController(infos.SybeNixProject).GenerateExportDataTable(infos.ParentTestUnit, infos.TestCase);

            handleCancel(cancelable);

            prepareData(infos, data);

            handleCancel(cancelable);

            // Xls, Xlsx and Csv share the spreadsheet path and differ only in save format and text
            // conversion; Xml bypasses the workbook entirely.
            switch (infos.ExportMode) {
                case TestCaseUniversalExportMode.Xls:
                case TestCaseUniversalExportMode.Xlsx:
                case TestCaseUniversalExportMode.Csv:
                    doExportXlsAndCo(cancelable, infos, data, ref result);
                    break;
                case TestCaseUniversalExportMode.Xml:
                    doExportXml(cancelable, infos, data, ref result);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        /// <summary>
        /// A null cancelable disables cancellation. Otherwise the delegate is asked with a null
        /// argument, and only CancelMode.Cancel aborts, by throwing so the whole export unwinds
        /// without returning a result.
        /// </summary>
        private static void handleCancel(Cancelable cancelable) {
            if (cancelable is not null && cancelable.Invoke(null) == CancelMode.Cancel)
                throw new OperationCanceledException();
        }

        /// <summary>
        /// Changes the table in place in two passes: the first keeps only selected columns and
        /// gives them captions, the second rewrites rich-text cells for the target format. For
        /// example, with Columns = {TestCaseTitle, Attributes}, a column "Attribute_Priority" gets
        /// caption "Priority", "TestCase_Title" gets the enum's description, and any other column
        /// such as "TestCase_ID" is removed.
        /// </summary>
        private static void prepareData(TestCaseUniversalExportInformation infos, DataTable data) {
            // Attributes and QuickRows map to no name and drop out here, so this list holds only
            // fixed column names; those two groups are matched by prefix below instead.
            List<string> dataColumns = new(mapColumnNames(infos.Columns, infos.ExportMode));
            List<DataColumn> unknownColumns = [];

            foreach (DataColumn dataColumn in data.Columns) {
                // Prefix tests come first because prefixed columns are never in dataColumns and
                // would otherwise be removed. A prefixed column whose group was not selected falls
                // through to removal.
                if (infos.Columns.Any(c => c == TestCaseUniversalExportColumn.Attributes) && dataColumn.ColumnName.StartsWith("Attribute_")) {
                    dataColumn.Caption = dataColumn.ColumnName[("Attribute_".Length)..];
                }
                else if (infos.Columns.Any(c => c == TestCaseUniversalExportColumn.QuickRows) && dataColumn.ColumnName.StartsWith("Quick_")) {
                    dataColumn.Caption = dataColumn.ColumnName[("Quick_".Length)..];
                }
                else if (dataColumns.Contains(dataColumn.ColumnName)) {
                    TestCaseUniversalExportColumn column = mapColumnName(dataColumn.ColumnName);
                    // The caption comes from StringHelper.GetEnumDescription for the matching
                    // member, so "TestCase_DescriptionFullHtml" and "TestCase_DescriptionFull"
                    // both get the TestCaseDescription caption rather than their raw names.
                    dataColumn.Caption = StringHelper.GetEnumDescription(column, true);
                }
                else {
                    unknownColumns.Add(dataColumn);
                }
            }

            // Removal waits until after the loop because data.Columns is enumerated above and must
            // not change while that runs.
            unknownColumns.ForEach(x => DataTableHelper.TryRemove(data.Columns, x));

            // Every remaining unprefixed column is one that mapColumnName(string) recognises,
            // since only names produced by the enum mapping survived the first pass. The prefix
            // checks must stay ahead of isHtmlColumn, because the string overload throws for
            // Attribute_ and Quick_ names.
            foreach (DataRow dataRow in data.AsEnumerable()) {
                foreach (DataColumn dataColumn in data.Columns) {
                    if (!dataColumn.ColumnName.StartsWith("Attribute_") && !dataColumn.ColumnName.StartsWith("Quick_") && isHtmlColumn(mapColumnName(dataColumn.ColumnName))) {
                        // The cell is read as a string through DBHelper and written back
                        // converted; for Xml the conversion returns it unchanged.
                        string str = DBHelper.ReadFieldString(dataRow[dataColumn]);
                        string str2 = prepareMultiLineText(str, infos.ExportMode);
                        dataRow[dataColumn] = str2;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the table through a new DevExpress workbook and saves it as XLS, XLSX or CSV
        /// according to ExportMode. Any existing file is deleted before the cancel check, so a
        /// cancel after that point leaves no file at the path.
        /// </summary>
        private static void doExportXlsAndCo(Cancelable cancelable, TestCaseUniversalExportInformation infos, DataTable data, ref TestCaseUniversalExportResult result) {
            FileInfo fileInfo = new(infos.ExportFilePath);

            // Refresh reloads the file's state so that Exists reflects the file system at this
            // moment.
            fileInfo.Refresh();

            if (fileInfo.Exists)
                fileInfo.Delete();

            handleCancel(cancelable);

            using (Workbook workbook = new()) {
                Worksheet worksheet = workbook.Worksheets[0];

                worksheet.Name = UniversalResources.TestCaseUniversalExporter_doExportXlsAndCo_Test_cases;

                // Clears any content and formatting already in the used range so the import starts
                // on a blank sheet.
                CellRange usedRange = worksheet.GetUsedRange();
                if (usedRange is not null) {
                    usedRange.ClearContents();
                    usedRange.ClearFormats();
                }

                // Imports with a header row at row 0, column 0, so data rows start at row 1;
                // beautifyWorksheet relies on this layout.
                worksheet.Import(data, true, 0, 0);

                handleCancel(cancelable);

                beautifyWorksheet(worksheet);

                switch (infos.ExportMode) {
                    case TestCaseUniversalExportMode.Xls:
                        workbook.SaveDocument(fileInfo.FullName, DocumentFormat.Xls);
                        break;
                    case TestCaseUniversalExportMode.Xlsx:
                        workbook.SaveDocument(fileInfo.FullName, DocumentFormat.Xlsx);
                        break;
                    case TestCaseUniversalExportMode.Csv:
                        // These CSV options are set only in this branch, just before saving:
                        // semicolon as separator and UTF-8 as encoding.
                        workbook.Options.Export.Csv.ValueSeparator = ';';
                        workbook.Options.Export.Csv.Encoding = System.Text.Encoding.UTF8;
                        workbook.SaveDocument(fileInfo.FullName, DocumentFormat.Csv);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Counts the table's rows, which are data rows only, not the header row written to
                // the sheet.
                result.NumberOfExportedTestCases =  data.Rows.Count;
                result.ExportedToFilePath =  fileInfo;
            }
        }

        /// <summary>
        /// Styles the sheet as doExportXlsAndCo imports it: header row bold, data cells wrapped and
        /// aligned top-left, then columns and rows sized to fit. The loops start at row 0 and
        /// column 0 rather than at the used range's top or left, matching the import at the first
        /// cell. For example, a table of 3 columns and 5 rows covers rows 0 to 5 and columns 0 to
        /// 2: row 0 is made bold and rows 1 to 5 are wrapped.
        /// </summary>
        private static void beautifyWorksheet(Worksheet sheet) {
            if (sheet is null)
                return;

            CellRange usedRange = sheet.GetUsedRange();

            // A missing or empty used range leaves the sheet untouched.
            if (usedRange is null || usedRange.RowCount <= 0 || usedRange.ColumnCount <= 0)
                return;

            int lastColumnIndex = usedRange.RightColumnIndex;
            int lastRowIndex = usedRange.BottomRowIndex;

            for (int col = 0; col <= lastColumnIndex; col++) {
                sheet.Cells[0, col].Font.Bold = true;
            }

            // Wrapping is applied before the AutoFit calls below, so rows are fitted with wrapping
            // already in effect.
            for (int row = 1; row <= lastRowIndex; row++) {
                for (int col = 0; col <= lastColumnIndex; col++) {
                    Cell cell = sheet.Cells[row, col];

                    cell.Alignment.WrapText = true;
                    cell.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                    cell.Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
                }
            }

            sheet.Columns.AutoFit(0, lastColumnIndex);
            sheet.Rows.AutoFit(0, lastRowIndex);
        }

        /// <summary>
        /// Writes the prepared table, with rich-text cells still holding their original text, to an
        /// XML file through DataTableXmlExporterImporter. As in the spreadsheet path, an existing
        /// file is deleted before the cancel check.
        /// </summary>
        private static void doExportXml(Cancelable cancelable, TestCaseUniversalExportInformation infos, DataTable data, ref TestCaseUniversalExportResult result) {
            FileInfo fileInfo = new(infos.ExportFilePath);

            data.TableName = UniversalResources.ExportTableName;

            fileInfo.Refresh();

            if (fileInfo.Exists)
                fileInfo.Delete();

            handleCancel(cancelable);

            DataTableXmlExporterImporter.ExportDataTableToXmlFile(data, fileInfo.FullName);

            result.NumberOfExportedTestCases =  data.Rows.Count;
            result.ExportedToFilePath =  fileInfo;
        }

        /// <summary>
        /// Converts one rich-text cell for the target format. Xls and Xlsx get plain text from
        /// HTML, Xls also capped at 32767 characters by MakeMaxLength; Xml keeps the text as it is;
        /// Csv gets an excerpt built with CombineParagraphsWithWhiteSpace. For Csv the source
        /// column is the "Full" variant that mapColumnName chooses, not the "FullHtml" one.
        /// </summary>
        private static string prepareMultiLineText(string text, TestCaseUniversalExportMode mode) {
            switch (mode) {
                case TestCaseUniversalExportMode.Xls:
                    return SybeNixStringHelper.MakeMaxLength(SybeNixHtmlHelper.ConvertHtmlToPlainText(text), 32767);
                case TestCaseUniversalExportMode.Xlsx:
                    return SybeNixHtmlHelper.ConvertHtmlToPlainText(text);
                case TestCaseUniversalExportMode.Xml:
                    return text;
                case TestCaseUniversalExportMode.Csv:
                    return SybeNixHtmlHelper.GetHtmlExcerpt(text, HtmlExcerptOptions.CombineParagraphsWithWhiteSpace);
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode));
            }
        }

        /// <summary>
        /// Translates the selection into data column names for the mode, dropping the null returned
        /// for Attributes and QuickRows. Duplicate selections yield duplicate names, which Contains
        /// in prepareData tolerates.
        /// </summary>
        private static IEnumerable<string> mapColumnNames(IEnumerable<TestCaseUniversalExportColumn> columns, TestCaseUniversalExportMode mode) {
            return columns.Select(column => mapColumnName(column, mode)).Where(s => !string.IsNullOrEmpty(s)).ToArray();
        }

        /// <summary>
        /// Marks the five rich-text columns whose cells prepareMultiLineText converts; other listed
        /// columns, including Attributes and QuickRows, are left as they are, and an unlisted value
        /// throws. A new enum member must be added here as well as in both mapColumnName overloads.
        /// </summary>
        private static bool isHtmlColumn(TestCaseUniversalExportColumn column) {
            switch (column) {
                case TestCaseUniversalExportColumn.TestUnitTitle:
                case TestCaseUniversalExportColumn.TestCaseHierarchy:
                case TestCaseUniversalExportColumn.TestCaseTitle:
                case TestCaseUniversalExportColumn.TestCaseDateModified:
                case TestCaseUniversalExportColumn.TestCaseVariantTitle:
                case TestCaseUniversalExportColumn.TestCaseID:
                case TestCaseUniversalExportColumn.TestCaseUserCreated:
                case TestCaseUniversalExportColumn.TestCaseUserModified:
                case TestCaseUniversalExportColumn.ReqChapterID:
                case TestCaseUniversalExportColumn.ReviewState:
                case TestCaseUniversalExportColumn.ReviewUserGroup:
                    return false;
                case TestCaseUniversalExportColumn.TestUnitDescription:
                case TestCaseUniversalExportColumn.TestCaseDescription:
                case TestCaseUniversalExportColumn.TestCasePrerequisites:
                case TestCaseUniversalExportColumn.TestCaseTestSteps:
                case TestCaseUniversalExportColumn.TestCaseExpectedResults:
                    return true;
                case TestCaseUniversalExportColumn.Attributes:
                case TestCaseUniversalExportColumn.QuickRows:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(column));
            }
        }

        /// <summary>
        /// Gives the data column name for a selected column. The five rich-text columns depend on
        /// the mode: Xls, Xlsx and Xml take the "FullHtml" variant and Csv the "Full" one, so
        /// TestCaseTestSteps becomes "TestVariant_TestStepsFullHtml" for Xlsx and
        /// "TestVariant_TestStepsFull" for Csv. The mode is checked only for those five, so an
        /// unknown mode throws only there.
        /// </summary>
        private static string mapColumnName(TestCaseUniversalExportColumn column, TestCaseUniversalExportMode mode) {
            switch (column) {
                case TestCaseUniversalExportColumn.TestUnitTitle:
                    return "TestUnit_Title";
                case TestCaseUniversalExportColumn.TestUnitDescription:
                    switch (mode) {
                        case TestCaseUniversalExportMode.Xls:
                        case TestCaseUniversalExportMode.Xlsx:
                            return "TestUnit_DescriptionFullHtml";
                        case TestCaseUniversalExportMode.Xml:
                            return "TestUnit_DescriptionFullHtml";
                        case TestCaseUniversalExportMode.Csv:
                            return "TestUnit_DescriptionFull";
                        default:
                            throw new ArgumentOutOfRangeException(nameof(mode));
                    }
                case TestCaseUniversalExportColumn.TestCaseHierarchy:
                    return "TestCase_Path";
                case TestCaseUniversalExportColumn.TestCaseTitle:
                    return "TestCase_Title";
                case TestCaseUniversalExportColumn.TestCaseVariantTitle:
                    return "TestVariant_Title";
                case TestCaseUniversalExportColumn.TestCaseDateModified:
                    return "TestVariant_DateModified";
                case TestCaseUniversalExportColumn.TestCaseUserCreated:
                    return "TestVariant_UserCreated";
                case TestCaseUniversalExportColumn.TestCaseUserModified:
                    return "TestVariant_UserModified";
                case TestCaseUniversalExportColumn.TestCaseID:
                    return "TestCase_ID";
                case TestCaseUniversalExportColumn.ReqChapterID:
                    return "ReqChapter_ID";
                case TestCaseUniversalExportColumn.ReviewState:
                    return "Review_EditState";
                case TestCaseUniversalExportColumn.ReviewUserGroup:
                    return "Review_UserGroup";
                case TestCaseUniversalExportColumn.TestCaseDescription:
                    switch (mode) {
                        case TestCaseUniversalExportMode.Xls:
                        case TestCaseUniversalExportMode.Xlsx:
                            return "TestCase_DescriptionFullHtml";
                        case TestCaseUniversalExportMode.Xml:
                            return "TestCase_DescriptionFullHtml";
                        case TestCaseUniversalExportMode.Csv:
                            return "TestCase_DescriptionFull";
                        default:
                            throw new ArgumentOutOfRangeException(nameof(mode));
                    }
                case TestCaseUniversalExportColumn.TestCasePrerequisites:
                    switch (mode) {
                        case TestCaseUniversalExportMode.Xls:
                        case TestCaseUniversalExportMode.Xlsx:
                            return "TestVariant_PrerequisitesFullHtml";
                        case TestCaseUniversalExportMode.Xml:
                            return "TestVariant_PrerequisitesFullHtml";
                        case TestCaseUniversalExportMode.Csv:
                            return "TestVariant_PrerequisitesFull";
                        default:
                            throw new ArgumentOutOfRangeException(nameof(mode));
                    }
                case TestCaseUniversalExportColumn.TestCaseTestSteps:
                    switch (mode) {
                        case TestCaseUniversalExportMode.Xls:
                        case TestCaseUniversalExportMode.Xlsx:
                            return "TestVariant_TestStepsFullHtml";
                        case TestCaseUniversalExportMode.Xml:
                            return "TestVariant_TestStepsFullHtml";
                        case TestCaseUniversalExportMode.Csv:
                            return "TestVariant_TestStepsFull";
                        default:
                            throw new ArgumentOutOfRangeException(nameof(mode));
                    }
                case TestCaseUniversalExportColumn.TestCaseExpectedResults:
                    switch (mode) {
                        case TestCaseUniversalExportMode.Xls:
                        case TestCaseUniversalExportMode.Xlsx:
                            return "TestVariant_ExpectedResultsFullHtml";
                        case TestCaseUniversalExportMode.Xml:
                            return "TestVariant_ExpectedResultsFullHtml";
                        case TestCaseUniversalExportMode.Csv:
                            return "TestVariant_ExpectedResultsFull";
                        default:
                            throw new ArgumentOutOfRangeException(nameof(mode));
                    }
                // Null marks the groups that prepareData matches by prefix rather than by a single
                // name; mapColumnNames filters it out.
                case TestCaseUniversalExportColumn.Attributes:
                case TestCaseUniversalExportColumn.QuickRows:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException(nameof(column));
            }
        }

        /// <summary>
        /// Reverse of the other overload, accepting the plain, "Full" and "FullHtml" names of each
        /// rich-text column, so every name the other overload produces maps back. Any other name,
        /// including Attribute_ and Quick_ columns, throws ArgumentOutOfRangeException, which is
        /// why prepareData removes unknown columns and tests prefixes before calling it.
        /// </summary>
        private static TestCaseUniversalExportColumn mapColumnName(string column) {
            switch (column) {
                case "TestUnit_Title":
                    return TestCaseUniversalExportColumn.TestUnitTitle;
                case "TestUnit_Description":
                case "TestUnit_DescriptionFull":
                case "TestUnit_DescriptionFullHtml":
                    return TestCaseUniversalExportColumn.TestUnitDescription;
                case "TestCase_Path":
                    return TestCaseUniversalExportColumn.TestCaseHierarchy;
                case "TestCase_Title":
                    return TestCaseUniversalExportColumn.TestCaseTitle;
                case "TestVariant_Title":
                    return TestCaseUniversalExportColumn.TestCaseVariantTitle;
                case "TestVariant_DateModified":
                    return TestCaseUniversalExportColumn.TestCaseDateModified;
                case "TestVariant_UserCreated":
                    return TestCaseUniversalExportColumn.TestCaseUserCreated;
                case "TestVariant_UserModified":
                    return TestCaseUniversalExportColumn.TestCaseUserModified;
                case "TestCase_ID":
                    return TestCaseUniversalExportColumn.TestCaseID;
                case "ReqChapter_ID":
                    return TestCaseUniversalExportColumn.ReqChapterID;
                case "Review_EditState":
                    return TestCaseUniversalExportColumn.ReviewState;
                case "Review_UserGroup":
                    return TestCaseUniversalExportColumn.ReviewUserGroup;
                case "TestCase_Description":
                case "TestCase_DescriptionFull":
                case "TestCase_DescriptionFullHtml":
                    return TestCaseUniversalExportColumn.TestCaseDescription;
                case "TestVariant_Prerequisites":
                case "TestVariant_PrerequisitesFull":
                case "TestVariant_PrerequisitesFullHtml":
                    return TestCaseUniversalExportColumn.TestCasePrerequisites;
                case "TestVariant_TestStepsFull":
                case "TestVariant_TestStepsFullHtml":
                case "TestVariant_TestSteps":
                    return TestCaseUniversalExportColumn.TestCaseTestSteps;
                case "TestVariant_ExpectedResults":
                case "TestVariant_ExpectedResultsFull":
                case "TestVariant_ExpectedResultsFullHtml":
                    return TestCaseUniversalExportColumn.TestCaseExpectedResults;
                default:
                    throw new ArgumentOutOfRangeException(nameof(column));
            }
        }
    }
}
