/*
 * Turns the rows of a table read from an XML file into stored test cases under one test unit,
 * creating that unit when none is passed in. Rows that share a TestCase_ID value form one group.
 * The first row of a group supplies the test case through TestCaseImportController, and when the
 * group has more than one row, each of its rows also becomes a quick row whose cells come from
 * columns prefixed Quick_. A list of consumed rows carries across the loop so later rows of a
 * group are skipped. Each test case is built inside a version change scope that is completed only
 * after all its rows are stored.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel
{
	// The program's own Project namespaces would hide the project class here.
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    public class TestCaseNativeXmlImporter
    {
        /// <summary>
        /// Project whose managers create the test units, test cases and quick rows.
        /// </summary>
        private Project _project;

        public TestCaseNativeXmlImporter(Project project)
        {
            _project = project;
        }

        private static DataTable GetTable(FileInfo sourceFilePath)
        {
            return DataTableXmlExporterImporter.ImportDataTableFromXmlFile(sourceFilePath.FullName);
        }

        /// <summary>
        /// Imports every row group in the file and returns a result whose ImportedRowCount counts
        /// test cases, not rows: rows with IDs A, A, B, C, C give three test cases and a count of
        /// 3. The parent unit's calculated values are recalculated at the end only when the
        /// result's ImportedDataCount is positive.
        /// </summary>
        public ExcelImportResult Import(TestUnit parentTestUnit, FileInfo sourceFilePath, string testCaseNamePrefix, string testCaseNameSuffix)
        {
            ExcelImportResult result = new ExcelImportResult();
            // The new unit is stored before any test case refers to it; its title and description
            // embed the current time in the short g format.
            if (DBObjectBase.IsNullOrEmpty(parentTestUnit))
            {
                parentTestUnit = _project.TestUnitManager.CreateNewTestUnit();
                parentTestUnit.Title = string.Format(Resources.SR_TestCaseExcelImporter_Import_ImportedFromMicrosoftExcel, System.DateTime.Now.ToString("g"));
                parentTestUnit.Description = string.Format(Resources.SR_TestCaseExcelImporter_Import_CasedFromMicrosoftExcelAt, System.DateTime.Now.ToString("g"));
                parentTestUnit.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(TestUnit));
                parentTestUnit.Store();
            }

            DataTable dataTable = GetTable(sourceFilePath);
            // Rows already turned into a test case or a quick row; each row is checked against
            // this list so grouped rows are handled once.
            List<DataRow> list = new List<DataRow>();
            foreach (DataRow row in dataTable.AsEnumerable())
            {
                if (list.Contains(row))
                {
                    continue;
                }

                TestUnit testUnit = checkGetParentTestUnit(parentTestUnit);
                TestCase testCase = _project.TestCaseManager.CreateNewTestCase();
                testCase.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(testCase.GetType());
                testCase.TestUnit = testUnit;
                // Everything up to Complete runs inside the scope, and an exception leaves the
                // using block without calling Complete.
                using (TestCaseVersionChangeScope testCaseVersionChangeScope = TestCaseVersionService.BeginChange(testCase, MainHost.Current.CurrentUser, null, null, null))
                {
                    TestCaseController.CreateDefaultVariants(testCase, testUnit.EffectiveDefaultTestVariantPreset);
                    new TestCaseImportController(_project).GenerateTestCaseFromImportDataRow(testCase, row);
                    // Either affix may be null and is then treated as empty, so prefix "Imp-" with
                    // a null suffix turns Login into Imp-Login.
                    if (!string.IsNullOrEmpty(testCaseNamePrefix) || !string.IsNullOrEmpty(testCaseNameSuffix))
                    {
                        testCase.Title = (testCaseNamePrefix ?? string.Empty) + testCase.Title + (testCaseNameSuffix ?? string.Empty);
                    }

                    testCase.Store();
                    // The group is this row plus every other unconsumed row whose TestCase_ID
                    // matches; a lone row gives a length of 1 and stays a plain test case.
                    DataRow[] groupRows = getGroupRows(row, list.ToArray(), dataTable);
                    if (groupRows.Length > 1)
                    {
                        // The quick style comes from the parent unit, which must implement
                        // IQuickStyleDefaultAware or the cast throws InvalidCastException; every
                        // group row, the first included, becomes one quick row on the primary
                        // variant.
                        SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyle effectiveDefaultQuickStyleForNewTestCases = ((SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.IQuickStyleDefaultAware)parentTestUnit).EffectiveDefaultQuickStyleForNewTestCases;
                        testCase.QuickStyle = effectiveDefaultQuickStyleForNewTestCases;
                        testCase.IsQuick = true;
                        testCase.Store();
                        TestCaseVariant primaryVariant = testCase.PrimaryVariant;
                        DataRow[] array = groupRows;
                        foreach (DataRow groupRow in array)
                        {
                            TestCaseQuickRow testCaseQuickRow = _project.TestCaseManager.CreateNewTestCaseQuickRow();
                            testCaseQuickRow.Variant = primaryVariant;
                            testCaseQuickRow.Store();
                            // Cells are looked up by style field only after EnsureCells has run on
                            // the stored row.
                            testCaseQuickRow.EnsureCells();
                            foreach ((string, object) quickSourceCell in getQuickSourceCells(groupRow))
                            {
                                string item = quickSourceCell.Item1;
                                object item2 = quickSourceCell.Item2;
                                SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyleField quickStyleFieldByName = effectiveDefaultQuickStyleForNewTestCases.Fields.GetQuickStyleFieldByName(item);
                                TestCaseQuickCell cellForStyleField = testCaseQuickRow.Cells.GetCellForStyleField(quickStyleFieldByName);
                                cellForStyleField.Value = ConvertHelper.ToString(item2);
                                cellForStyleField.ValueRaw = ConvertHelper.ToString(item2);
                                cellForStyleField.Store();
                            }
                        }

                        testCase.Store();
                    }

                    // Marks the whole group as consumed so its other rows are skipped by the
                    // Contains check at the top of the loop.
                    list.AddRange(groupRows);
                    testCaseVersionChangeScope.Complete();
                }

                list.Add(row);
                result.ImportedRowCount++;
            }

            if (result.ImportedDataCount > 0)
            {
                new ProjectContextRecalculatorTestUnit(parentTestUnit.Project).RecalculateCalculatedValues(parentTestUnit);
            }

            return result;
        }

        /// <summary>
        /// Collects each Quick_ column of the row as a pair of field name and value, in column
        /// order; a column Quick_Input holding 5 yields ("Input", 5), and Import looks the style
        /// field up by that name.
        /// </summary>
        private static IEnumerable<(string, object)> getQuickSourceCells(DataRow groupRow)
        {
            List<(string, object)> array = new List<(string, object)>();
            foreach (DataColumn column in groupRow.Table.Columns)
            {
                if (column.ColumnName.StartsWith("Quick_"))
                {
                    array.Add((column.ColumnName.Substring("Quick_".Length), groupRow[column]));
                }
            }

            return array.ToArray();
        }

        /// <summary>
        /// The reference row comes first, and the matching rows follow in table order.
        /// </summary>
        private static DataRow[] getGroupRows(DataRow referenceRow, IEnumerable<DataRow> processRows, DataTable table)
        {
            List<DataRow> list = new List<DataRow> { referenceRow };
            list.AddRange(from row in table.AsEnumerable()
                          where !processRows.Contains(row) && referenceRow != row && isRowMatch(referenceRow, row)
                          select row);
            return list.ToArray();
        }

        /// <summary>
        /// The string forms from ConvertHelper.ToString are compared ordinally and
        /// case-sensitively; the table must have a TestCase_ID column, or the DataRow indexer
        /// throws.
        /// </summary>
        private static bool isRowMatch(DataRow referenceRow, DataRow row)
        {
            return string.Equals(ConvertHelper.ToString(referenceRow["TestCase_ID"]), ConvertHelper.ToString(row["TestCase_ID"]));
        }

        /// <summary>
        /// Returns its argument unchanged, so every test case is placed under the parent unit.
        /// </summary>
        private static TestUnit checkGetParentTestUnit(TestUnit parentTestUnit)
        {
            return parentTestUnit;
        }
    }
}
