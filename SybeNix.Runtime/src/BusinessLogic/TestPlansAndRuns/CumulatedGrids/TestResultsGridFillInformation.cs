/*
 * Builds the two DataTables behind a test-result grid: a cumulated table with one row per planned
 * test case variant, or per quick row of it, and a distinct table that counts those rows per
 * result title. Callers first run AddCumulatedTableColumns, which adds the fixed columns and the
 * attribute-style columns, and then AddCumulatedRows. AddCumulatedRows removes duplicates
 * according to the project's cumulation mode, sorts the variants, fills one row each and adds
 * quick-style field columns as it meets them. Each row and column gets a RowInformation or
 * ColumnInformation entry, keyed by the DataRow or DataColumn instance. DistinctTestResultsTable
 * is built from CumulatedTable on its first read and then cached, so read it only after all rows
 * are added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.Sys;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids
{
    public class TestResultsGridFillInformation
    {
        /// <summary>
        /// Key under which CreateColumn stores, in each column's ExtendedProperties, a bool saying
        /// whether the column may show multi-line text.
        /// </summary>
        public const string ExtendedColumnPropertyMultiLine = "ML";

        /// <summary>
        /// Key for the bool flag that marks a column as an editable hyperlink; CreateColumn sets it
        /// on every column.
        /// </summary>
        public const string ExtendedColumnPropertyHyperLinkEdit = "HLE";

        /// <summary>
        /// Key for the bool flag that marks a column as hidden, such as the colour and ID helper
        /// columns.
        /// </summary>
        public const string ExtendedColumnPropertyInvisible = "INV";

        /// <summary>
        /// Wraps the caller's relative-path provider so that FullVisualPath is computed at most
        /// once per AddCumulatedRows call, even though every row asks for it. The parent and
        /// numbered paths are passed straight through on each access.
        /// </summary>
        private sealed class RelativePathLookup : IVisualPathProvider
        {
            private readonly IVisualPathProvider Source;
            private readonly Lazy<string> fullPath;

            public RelativePathLookup(IVisualPathProvider source)
            {
                Source = source;
                // The lambda runs on the first read of FullVisualPath, and that value is reused
                // for every later read.
                fullPath = new Lazy<string>(() => Source.FullVisualPath);
            }

            public string FullVisualPath => fullPath.Value;
            public string FullVisualParentPath => Source.FullVisualParentPath;
            public string NumberedFullVisualPath => Source.NumberedFullVisualPath;
        }

        /// <summary>
        /// Per-call cache that maps a quick style ID to the style and to its list-visible input and
        /// result fields, so rows that share a style do not filter style.Fields again.
        /// </summary>
        private sealed class QuickFieldLookup
        {
            private readonly Dictionary<int, QuickStyle> styles = new Dictionary<int, QuickStyle>();
            private readonly Dictionary<int, QuickStyleField[]> inputs = new Dictionary<int, QuickStyleField[]>();
            private readonly Dictionary<int, QuickStyleField[]> results = new Dictionary<int, QuickStyleField[]>();

            public QuickStyle GetStyle(PlannedTestCase item)
            {
                // Cases with no style ID (zero or negative) have no quick style; null is returned
                // and nothing is cached.
                if (item == null || item.QuickStyleID <= 0)
                {
                    return null;
                }

                // The first case seen with a given style ID loads item.QuickStyle, and later cases
                // with the same ID reuse that instance. A null style is cached as well.
                if (!styles.TryGetValue(item.QuickStyleID, out var style))
                {
                    styles[item.QuickStyleID] = style = item.QuickStyle;
                }

                return style;
            }

            public IEnumerable<QuickStyleField> GetInputFields(QuickStyle style)
            {
                // With no style, or a non-positive ID, an empty sequence is returned, so the
                // caller's loop simply adds nothing.
                if (style == null || style.ID <= 0)
                {
                    return Array.Empty<QuickStyleField>();
                }

                if (!inputs.TryGetValue(style.ID, out var fields))
                {
                    // Keeps only non-null fields of the generic input type whose FieldInfo says
                    // ShowInLists; a null FieldInfo excludes the field. ToArray fixes the result
                    // before it is cached.
                    inputs[style.ID] = fields = style.Fields
                        .Where(field => field != null && field.FieldMainType == QuickStyleFieldMainType.InputGeneric && field.FieldInfo?.ShowInLists == true)
                        .ToArray();
                }

                return fields;
            }

            public IEnumerable<QuickStyleField> GetResultFields(QuickStyle style)
            {
                if (style == null || style.ID <= 0)
                {
                    return Array.Empty<QuickStyleField>();
                }

                if (!results.TryGetValue(style.ID, out var fields))
                {
                    // Same filter as the input fields, but for the generic result type; these
                    // cells are read from the detail result row, not from the planned cells.
                    results[style.ID] = fields = style.Fields
                        .Where(field => field != null && field.FieldMainType == QuickStyleFieldMainType.ResultGeneric && field.FieldInfo?.ShowInLists == true)
                        .ToArray();
                }

                return fields;
            }
        }

        /// <summary>
        /// Holds the list-displayable fields of the project's default attribute styles for result
        /// items, planned test cases and variants. Each array loads on its first Value read, so the
        /// case and variant arrays are never loaded when FillPromotedAttributes returns early.
        /// </summary>
        private sealed class PromotedFieldLookup
        {
            public PromotedFieldLookup(Project project)
            {
                Results = new Lazy<AttributeStyleField[]>(() => Load(project, AttributeStyleFor.PlannedTestCaseResultItems));
                Cases = new Lazy<AttributeStyleField[]>(() => Load(project, AttributeStyleFor.PlannedTestCases));
                Variants = new Lazy<AttributeStyleField[]>(() => Load(project, AttributeStyleFor.PlannedTestCasesVariants));
            }

            public Lazy<AttributeStyleField[]> Results { get; }

            public Lazy<AttributeStyleField[]> Cases { get; }

            public Lazy<AttributeStyleField[]> Variants { get; }

            private static AttributeStyleField[] Load(Project project, AttributeStyleFor kind)
            {
                // A project with no default style for this kind gives an empty array, so the fill
                // loops skip that kind without a null check.
                return project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(kind)?.ListDisplayableFields.ToArray() ?? Array.Empty<AttributeStyleField>();
            }
        }

        private readonly Project _project;

        /// <summary>
        /// Columns of the distinct table. Each read creates new DataColumn instances, which matters
        /// because a DataColumn can belong to only one table.
        /// </summary>
        private static IEnumerable<DataColumn> DefaultDistinctColumns
        {
            get
            {
                // ResultChartColor uses the same caption as ResultTextColor but is hidden; both
                // colours are copied from the cumulated rows.
                return new List<DataColumn>
                {
                    CreateColumn("Result", Properties.Resources.SR_FillAndConfigureGrid_Caption_Result, typeof(string), canMultiLine: false, isHyperLinkEdit: false),
                    CreateColumn("ResultTextColor", Properties.Resources.SR_FillAndConfigureGrid_Caption_ResultColor, typeof(string), canMultiLine: false, isHyperLinkEdit: false),
                    CreateColumn("ResultChartColor", Properties.Resources.SR_FillAndConfigureGrid_Caption_ResultColor, typeof(string), canMultiLine: false, isHyperLinkEdit: false, isInvisible: true),
                    CreateColumn("Percent", Properties.Resources.SR_FillAndConfigureGrid_Caption_Percentage, typeof(double), canMultiLine: false, isHyperLinkEdit: false),
                    CreateColumn("Count", Properties.Resources.SR_FillAndConfigureGrid_Caption_Count, typeof(int), canMultiLine: false, isHyperLinkEdit: false)
                }.ToArray();
            }
        }

        /// <summary>
        /// Builds a fresh column list on each read. The set depends on two project settings:
        /// Variant is added only when test variants are used, and TestCaseID and TestCaseVariantID
        /// only when IDs are shown. Duration, Tester and TesterAlt always come last.
        /// </summary>
        private IEnumerable<DataColumn> DefaultCumulatedColumns
        {
            get
            {
                List<DataColumn> columns = new List<DataColumn>
                {
                    CreateColumn("Date", Properties.Resources.SR_FillAndConfigureGrid_Caption_Date, typeof(DateTime), canMultiLine: false, isHyperLinkEdit: false),
                    CreateColumn("Result", Properties.Resources.SR_FillAndConfigureGrid_Caption_Result, typeof(string), canMultiLine: true, isHyperLinkEdit: false),
                    CreateColumn("ResultItemID", Properties.Resources.SR_FillAndConfigureGrid_Caption_ResultItemID, typeof(string), canMultiLine: true, isHyperLinkEdit: false, isInvisible: true),
                    CreateColumn("PlannedTestCaseVariantID", Properties.Resources.SR_FillAndConfigureGrid_Caption_PlannedTestCaseVariantID, typeof(string), canMultiLine: true, isHyperLinkEdit: false, isInvisible: true),
                    CreateColumn("ResultTextColor", Properties.Resources.SR_FillAndConfigureGrid_Caption_ResultColor, typeof(string), canMultiLine: true, isHyperLinkEdit: false, isInvisible: true),
                    CreateColumn("ResultChartColor", Properties.Resources.SR_FillAndConfigureGrid_Caption_ResultColor, typeof(string), canMultiLine: true, isHyperLinkEdit: false, isInvisible: true),
                    CreateColumn("Description", Properties.Resources.SR_FillAndConfigureGrid_Caption_Description, typeof(string), canMultiLine: true, isHyperLinkEdit: false),
                    CreateColumn("DescriptionFull", Properties.Resources.SR_FillAndConfigureGrid_Caption_DescriptionFull, typeof(string), canMultiLine: true, isHyperLinkEdit: false, isInvisible: true),
                    CreateColumn("Environment", Properties.Resources.SR_FillAndConfigureGrid_Caption_Environment, typeof(string), canMultiLine: false, isHyperLinkEdit: false),
                    CreateColumn("Path", Properties.Resources.SR_FillAndConfigureGrid_Caption_Path, typeof(string), canMultiLine: true, isHyperLinkEdit: false),
                    CreateColumn("TestCase", Properties.Resources.SR_FillAndConfigureGrid_Caption_TestCase, typeof(string), canMultiLine: true, isHyperLinkEdit: false),
                    CreateColumn("BugTrackerId", Properties.Resources.SR_FillAndConfigureGrid_Caption_BugTrackerId, typeof(string), canMultiLine: true, isHyperLinkEdit: false, isInvisible: true),
                    CreateColumn("TestCasePrerequisites", Properties.Resources.SR_FillAndConfigureGrid_CaptionTestCasePrerequisites, typeof(string), canMultiLine: true, isHyperLinkEdit: false),
                    CreateColumn("TestCaseTestSteps", Properties.Resources.SR_FillAndConfigureGrid_CaptionTestCaseTestSteps, typeof(string), canMultiLine: true, isHyperLinkEdit: false),
                    CreateColumn("TestCaseExpectedResults", Properties.Resources.SR_FillAndConfigureGrid_CaptionTestCaseExpectedResults, typeof(string), canMultiLine: true, isHyperLinkEdit: false),
                };
                // AddCumulatedRows writes the Variant cell under the same setting, so the column
                // exists whenever it is written, as long as the setting does not change between
                // the two calls.
                if (_project.Settings.UseTestVariants)
                {
                    columns.Add(CreateColumn("Variant", Properties.Resources.SR_FillAndConfigureGrid_Caption_Variant, typeof(string), canMultiLine: false, isHyperLinkEdit: false));
                }
                // Checked again in AddCumulatedRows before the ID cells are written, which keeps
                // the writes and the columns in step.
                if (_project.Settings.ShowTestCaseIDs)
                {
                    columns.Add(CreateColumn("TestCaseID", Properties.Resources.SR_FillAndConfigureGrid_Caption_TestCaseID, typeof(string), canMultiLine: false, isHyperLinkEdit: false));
                    columns.Add(CreateColumn("TestCaseVariantID", Properties.Resources.SR_FillAndConfigureGrid_Caption_TestCaseVariantID, typeof(string), canMultiLine: false, isHyperLinkEdit: false));
                }
                columns.Add(CreateColumn("Duration", Properties.Resources.SR_FillAndConfigureGrid_Caption_Duration, typeof(TimeSpan), canMultiLine: false, isHyperLinkEdit: false));
                columns.Add(CreateColumn("Tester", Properties.Resources.SR_FillAndConfigureGrid_Caption_Tester, typeof(string), canMultiLine: false, isHyperLinkEdit: false));
                columns.Add(CreateColumn("TesterAlt", Properties.Resources.SR_FillAndConfigureGrid_Caption_TesterAlt, typeof(string), canMultiLine: false, isHyperLinkEdit: false, isInvisible: true));
                return columns.ToArray();
            }
        }

        /// <summary>
        /// Creates a typed column and always sets all three extended flags, so readers can count on
        /// every key being present. isInvisible defaults to false.
        /// </summary>
        private static DataColumn CreateColumn(
            string columnName,
            string caption,
            Type dataType,
            bool canMultiLine,
            bool isHyperLinkEdit,
            bool isInvisible = false)
        {
            DataColumn column = new DataColumn(columnName, dataType);
            column.Caption = caption;
            column.ExtendedProperties[ExtendedColumnPropertyMultiLine] = canMultiLine;
            column.ExtendedProperties[ExtendedColumnPropertyHyperLinkEdit] = isHyperLinkEdit;
            column.ExtendedProperties[ExtendedColumnPropertyInvisible] = isInvisible;
            return column;
        }

        /// <summary>
        /// Adds the column only when no column of that name exists, and registers its
        /// ColumnInformation at the same moment so the dictionary and the table stay in step. When
        /// two sources use the same name, the column added first is kept and both write into it.
        /// </summary>
        private void AddCumulatedTableColumn(DataColumn column)
        {
            if (!CumulatedTable.Columns.Contains(column.ColumnName))
            {
                CumulatedTable.Columns.Add(column);
                CumulatedColumnInfo.Add(column, new ColumnInformation());
            }
        }

        /// <summary>
        /// Checks the name before building the DataColumn, so nothing is created for a name that
        /// already exists. Columns added through this overload are never hidden.
        /// </summary>
        private void AddCumulatedTableColumn(
            string columnName,
            string caption,
            Type dataType,
            bool canMultiLine,
            bool isHyperLinkEdit)
        {
            if (!CumulatedTable.Columns.Contains(columnName))
            {
                AddCumulatedTableColumn(CreateColumn(columnName, caption, dataType, canMultiLine, isHyperLinkEdit));
            }
        }

        /// <summary>
        /// Every cumulated row must go through here: AddCumulatedRows looks up
        /// CumulatedRowInfo[row] right after creating the row, and that lookup would fail for a row
        /// added any other way.
        /// </summary>
        private void addCumulatedTableRow(DataRow row)
        {
            CumulatedTable.Rows.Add(row);
            CumulatedRowInfo.Add(row, new RowInformation());
        }

        /// <summary>
        /// The row is added as soon as it is created. Columns added later, such as quick-style
        /// fields, therefore extend rows that already exist, and those rows hold DBNull in the new
        /// columns.
        /// </summary>
        private DataRow createAndAddNewEmptyCumulatedTableRow()
        {
            DataRow row = CumulatedTable.NewRow();
            addCumulatedTableRow(row);
            return row;
        }

        /// <summary>
        /// Must run before AddCumulatedRows, with the same addAttributesOfTestCasesToo value: the
        /// row fill reads and writes cells by attribute field name, and the DataRow indexer throws
        /// for a column that does not exist. The columns are added in this order: fixed defaults,
        /// result attributes, prefixed second result attributes, then case and variant attributes.
        /// Because names that already exist are skipped, earlier groups win.
        /// </summary>
        public void AddCumulatedTableColumns(bool addAttributesOfTestCasesToo = false)
        {
            foreach (DataColumn column in DefaultCumulatedColumns)
            {
                AddCumulatedTableColumn(column);
            }
            AttributeStyle resultAttributeStyle = _project.Settings.SettingsAttributeStyles
                .GetDefaultAttributeStyleFor(AttributeStyleFor.PlannedTestCaseResultItems);
            if (resultAttributeStyle != null)
            {
                foreach (AttributeStyleField field in resultAttributeStyle.ListDisplayableFields)
                {
                    // The field type of the associated style field decides the multi-line and
                    // hyperlink flags; the column type comes from the field's NetType.
                    var info = field.FieldInfo;

                    AddCumulatedTableColumn(
                        field.Name,
                        field.Name,
                        info.NetType,
                        info.AssociatedStyleField.FieldType == AttributeStyleFieldType.TextBoxMultiLine,
                        info.AssociatedStyleField.FieldType == AttributeStyleFieldType.EditableHyperLink);
                }
            }
            {
                AttributeStyle resultAttributeStyle2 = _project.Settings.SettingsAttributeStyles
                    .GetDefaultAttributeStyleFor(AttributeStyleFor.PlannedTestCaseResultItems2);
                if (resultAttributeStyle2 != null)
                {
                    // add field, with special prefix.
                    string Prefix = StringHelper.GetEnumDescription(AttributeStyleFor.PlannedTestCaseResultItems2, true) + " – ";
                    // The prefix keeps these names apart from the first result style's fields. For
                    // example, with an enum description D and a field Status, the column is named
                    // "D – Status", both as name and as caption.
                    foreach (AttributeStyleField field in resultAttributeStyle2.ListDisplayableFields)
                    {
                        var info = field.FieldInfo;

                        AddCumulatedTableColumn(
                            Prefix + field.Name,
                            Prefix + field.Name,
                            info.NetType,
                            info.AssociatedStyleField.FieldType == AttributeStyleFieldType.TextBoxMultiLine,
                            info.AssociatedStyleField.FieldType == AttributeStyleFieldType.EditableHyperLink);
                    }
                }
            }
            // Case attributes are added only on request. FillPromotedAttributes takes the same
            // flag, so both calls must agree or the cell writes would find no column.
            if (addAttributesOfTestCasesToo)
            {
                AttributeStyle resultAttributeStyle3 = _project.Settings.SettingsAttributeStyles
                    .GetDefaultAttributeStyleFor(AttributeStyleFor.PlannedTestCases);
                if (resultAttributeStyle3 != null)
                {
                    foreach (AttributeStyleField field in resultAttributeStyle3.ListDisplayableFields)
                    {
                        var info = field.FieldInfo;
                        AddCumulatedTableColumn(
                            field.Name,
                            field.Name,
                            info.NetType,
                            info.AssociatedStyleField.FieldType == AttributeStyleFieldType.TextBoxMultiLine,
                            info.AssociatedStyleField.FieldType == AttributeStyleFieldType.EditableHyperLink);
                    }
                }
            }
            // Variant attributes follow the case attributes, so a variant field with the same name
            // as a case field shares the case field's column.
            if (addAttributesOfTestCasesToo)
            {
                AttributeStyle resultAttributeStyle4 = _project.Settings.SettingsAttributeStyles
                    .GetDefaultAttributeStyleFor(AttributeStyleFor.PlannedTestCasesVariants);
                if (resultAttributeStyle4 != null)
                {
                    foreach (AttributeStyleField field in resultAttributeStyle4.ListDisplayableFields)
                    {
                        var info = field.FieldInfo;
                        AddCumulatedTableColumn(
                            field.Name,
                            field.Name,
                            info.NetType,
                            info.AssociatedStyleField.FieldType == AttributeStyleFieldType.TextBoxMultiLine,
                            info.AssociatedStyleField.FieldType == AttributeStyleFieldType.EditableHyperLink);
                    }
                }
            }

        }

        public AdHocBusinessLogicCache AdHocCache { get; } = new AdHocBusinessLogicCache();

        /// <summary>
        /// Initializes a new TestResultsGridFillInformation.
        /// </summary>
        /// <param name="project"></param>
        public TestResultsGridFillInformation(Project project)
        {
            // Only the project is kept; its settings are read again each time columns or rows are
            // built, not copied here.
            _project = project;
        }

        #region Properties

        /// <summary>Gets or sets the cumulated table property.</summary>
        /// <value>
        /// The cumulated table.
        /// </value>
        public DataTable CumulatedTable
        {
            // Created on first read with the name "main". Assigning a new table leaves
            // CumulatedRowInfo and the column info dictionary unchanged.
            get { return cumulatedTable ?? (cumulatedTable = new DataTable("main")); }
            set { cumulatedTable = value; }
        }

        private DataTable cumulatedTable;

        /// <summary>
        /// On the first read, tallies the current cumulated rows by their Result string and caches
        /// the table. Rows added after that read are not counted unless the setter first resets the
        /// field to null.
        /// </summary>
        public DataTable DistinctTestResultsTable
        {
            get
            {
                if (distinctTestResultsTable == null)
                {
                    distinctTestResultsTable = new DataTable("distinct");
                    foreach (var column in DefaultDistinctColumns)
                    {
                        distinctTestResultsTable.Columns.Add(column);
                    }

                    // Maps each result title to the index of its row in the distinct table, so
                    // each title gets exactly one row.
                    var lut = new Dictionary<string, int>();
                    foreach (DataRow dr in CumulatedTable.AsEnumerable())
                    {
                        // A direct cast, so the Result cell must hold a string; AddCumulatedRows
                        // always writes one, using an empty string when there is no result.
                        var result = (string)dr["Result"];
                        DataRow row;
                        if (!lut.ContainsKey(result))
                        {
                            DataRow distinctRow = distinctTestResultsTable.NewRow();
                            distinctTestResultsTable.Rows.Add(distinctRow);
                            lut.Add(result, distinctTestResultsTable.Rows.Count - 1);
                        }
                        row = distinctTestResultsTable.Rows[lut[result]];

                        // The colours are overwritten by every row with the same title, so the
                        // last cumulated row seen decides them.
                        row["ResultTextColor"] = dr["ResultTextColor"];
                        row["ResultChartColor"] = dr["ResultChartColor"];
                        row["Result"] = result;
                        row["Count"] = ConvertHelper.ToInt32(row["Count"]) + 1;
                    }
                    foreach (DataRow dr in distinctTestResultsTable.AsEnumerable())
                    {
                        // Share of all cumulated rows, rounded to two decimals. For example, 1 of
                        // 3 rows gives 33.33 and 2 of 3 gives 66.67. The loop runs only when there
                        // are rows, so the divisor is then never zero.
                        dr["Percent"] = Math.Round(ConvertHelper.ToInt32(dr["Count"]) / (double)CumulatedTable.Rows.Count * 100, 2);
                    }
                    // An empty cumulated table still yields one row: the project's empty test
                    // result with count 1 and 100 percent, so the distinct table is never empty.
                    if (distinctTestResultsTable.Rows.Count <= 0)
                    {
                        DataRow distinctRow = distinctTestResultsTable.NewRow();
                        distinctTestResultsTable.Rows.Add(distinctRow);
                        distinctRow["Count"] = 1;
                        distinctRow["Result"] = TestResult.GetEmpty(_project).Name;
                        distinctRow["ResultTextColor"] = TestResult.GetEmpty(_project).TextColorInfo.ColorHtml;
                        distinctRow["ResultChartColor"] = TestResult.GetEmpty(_project).ChartColorInfo.ColorHtml;
                        distinctRow["Percent"] = 100.0;
                    }
                }
                return distinctTestResultsTable;
            }
            set { distinctTestResultsTable = value; }
        }
        private DataTable distinctTestResultsTable;


        /// <summary>
        /// Created on first use and filled only through AddCumulatedTableColumn, one entry per
        /// added column.
        /// </summary>
        private Dictionary<DataColumn, ColumnInformation> CumulatedColumnInfo
        {
            get
            {
                return cumulatedColumnInfo ?? (cumulatedColumnInfo = new Dictionary<DataColumn, ColumnInformation>());
            }
        }
        Dictionary<DataColumn, ColumnInformation> cumulatedColumnInfo;

        /// <summary>Gets the cumulated row information.</summary>
        /// <value>
        /// The cumulated row information.
        /// </value>
        public Dictionary<DataRow, RowInformation> CumulatedRowInfo
        {
            // Filled by addCumulatedTableRow. The setter swaps the whole dictionary, and rows
            // added afterwards are registered in the new one.
            get
            {
                return cumulatedRowInfo ?? (cumulatedRowInfo = new Dictionary<DataRow, RowInformation>());
            }
            set { cumulatedRowInfo = value; }
        }
        Dictionary<DataRow, RowInformation> cumulatedRowInfo;

        public List<RowInformation> CumulatedRowInfoList
        {
            get
            {
                // Builds a new list on each read, so changes to the list do not affect the
                // dictionary.
                return CumulatedRowInfo.Values.Select(v => v).ToList();
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>Sets the row intelligent.</summary>
        /// <param name="row">The row.</param>
        /// <param name="name">Name of the field.</param>
        /// <param name="attribute">The attribute holding the value.</param>
        private static void setRowIntelligent(DataRow row, string name, Attributes.Attribute attribute)
        {
            // Writes only into an empty cell, so the first non-empty source wins.
            // FillPromotedAttributes calls it for result, then case, then variant attributes; if
            // both a case and its variant set an attribute of the same name, the case value stays.
            if (isNullOrEmpty(row[name]))
            {
                // An attribute that counts as empty, a null attribute or a null value all store
                // DBNull, which leaves the cell open for a later source.
                row[name] = DBObjectBase.IsNullOrEmpty(attribute) ? (object)DBNull.Value : (object)attribute?.Value ?? DBNull.Value;
            }
        }

        internal static bool isNullOrEmpty(object cell)
        {
            // Null, DBNull and the empty string count as empty; a whitespace-only string counts as
            // a value.
            return (cell == null || cell == DBNull.Value || (cell as string) == string.Empty);
        }

        /// <summary>
        /// Without a quick row, the variant's own result item is used; with one, the quick row's
        /// detail result is used. When that result is missing, an empty result is generated for the
        /// user only if generateEmptyResults is set; otherwise null is returned and the caller
        /// decides whether to add a row.
        /// </summary>
        private static ISimpleResultItem getResultItem(
            PlannedTestCaseQuickRow quickRow,
            PlannedTestCaseVariant plannedTestCaseVariant,
            User user,
            bool generateEmptyResults = false)
        {
            if (quickRow == null)
            {
                //fügt manuelle Ergebnisse hinzu
                var result1 = plannedTestCaseVariant.ResultItem;

                return result1 ?? (generateEmptyResults
                           ? TestResults.TestResultGenerateEmptyHelper.GenerateEmptyPlannedTestCaseResult(
                                 plannedTestCaseVariant,
                                 user)
                           : null);
            }

            //Quickstyles 
            var result2 = quickRow.DetailResultItem;

            // The generated detail result is built from both the quick row and its variant.
            return result2 ?? (generateEmptyResults
                       ? TestResults.TestResultGenerateEmptyHelper.GenerateEmptyPlannedTestCaseDetailResult(
                             quickRow,
                             plannedTestCaseVariant,
                             user)
                       : null);
        }

        /// <summary>
        /// Sorts in place, first by parent hierarchy IDs and then by element name, both ignoring
        /// case, so the caller's collection is reordered when removeDuplicates returned it
        /// unchanged.
        /// </summary>
        private void sort(PlannedTestCaseVariantCollection input)
        {
            if (input == null || input.Count <= 1)
            {
                return;
            }

            input.Sort((PlannedTestCaseVariant x, PlannedTestCaseVariant y) =>
            {
                int comparison = string.Compare(((IHierarchy)x).ParentHierarchyIDs, ((IHierarchy)y).ParentHierarchyIDs, StringComparison.OrdinalIgnoreCase);
                if (comparison != 0)
                {
                    return comparison;
                }

                return string.Compare(x.ElementName, y.ElementName, StringComparison.OrdinalIgnoreCase);
            });
        }

        /// <summary>
        /// In cumulation modes None, Single and AllAllowDuplicates the input is returned as it is.
        /// Otherwise only one variant is kept per MakeRefID value. The input is sorted in place
        /// first, descending by parent hierarchy IDs, and the first variant with a given ref ID is
        /// kept unless a later rule replaces it. A null input, or one with a single element, is
        /// returned unchanged.
        /// </summary>
        private PlannedTestCaseVariantCollection removeDuplicates(PlannedTestCaseVariantCollection input)
        {
            if (input == null || input.Count <= 1)
            {
                return input;
            }

            var cumulationMode = this._project.Settings.TestRunCumulationMode;
            if (cumulationMode == TestRunCumulationMode.None || cumulationMode == TestRunCumulationMode.Single || cumulationMode == TestRunCumulationMode.AllAllowDuplicates)
            {
                return input;
            }

            // Comparing y with x makes the order descending and ordinal, unlike the
            // case-insensitive ascending order that sort applies afterwards.
            input.Sort((PlannedTestCaseVariant x, PlannedTestCaseVariant y) => string.CompareOrdinal(((IHierarchy)y).ParentHierarchyIDs, ((IHierarchy)x).ParentHierarchyIDs));

            // The first variant seeds the result, so the loop starts at index 1.
            PlannedTestCaseVariantCollection result = new PlannedTestCaseVariantCollection
            {
                input[0]
            };
            for (int i = 1; i < input.Count; i++)
            {
                // Checks for cancellation at i = 99, 199 and so on, so a long list can be stopped.
                if ((i + 1) % 100 == 0)
                {
                    SybeNix.Runtime.Code.ThreadPooling.ThreadPoolManager.Instance.CheckWantCancel();
                }
                if (i >= 0 && i < input.Count)
                {
                    var x = input[i];
                    long refId = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation.SimpleTestResultCumulationInfo.MakeRefID(x);
                    // FindIndex scans the kept list and recomputes MakeRefID for each entry, so
                    // the cost grows with the input size times the number of kept variants.
                    int existingIndex = result.FindIndex(ri => SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation.SimpleTestResultCumulationInfo.MakeRefID(ri) == refId);
                    if (existingIndex >= 0)
                    {
                        // The kept entry stays when it is not empty and the new variant is null or
                        // its result mode is anything but None, including when it has no result
                        // item at all. The new variant replaces the kept one only when the kept
                        // one is empty or the new one's result mode is exactly None.
                        if (!SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation.TestResultCumulationInfoHelper.IsNullOrEmpty(result[existingIndex]) && (x == null || x.ResultItem?.TestResult?.Mode != SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.TestResultMode.None))
                        {
                            continue;
                        }
                        result[existingIndex] = x;
                    }
                    else
                    {
                        result.Add(x);
                    }
                }
            }
            return result;
        }

        /// <summary>Adds the cumulated rows.</summary>
        public void AddCumulatedRows(
            Action<RowInformation> addCumulatedRowInfoDoubleClickHandler,
            PlannedTestCaseVariantCollection plannedTestCaseVariants,
            IVisualPathProvider relativeTo,
            bool addNotTestedOnesToo,
            out TimeSpan totalDuration,
            User user,bool generateEmptyResults = false,
              Func<ISimpleResultItem, bool> wantAdd = null,
            bool addAttributesOfTestCasesToo = false, 
            bool simplifiedHierarchyPath = false)
        {
            // Runs duplicate removal, sorting and then the row fill, timing each phase for the
            // closing log line. For each variant it walks its quick rows, or a single null entry
            // when there are none, resolves the result item, applies the wantAdd filter and writes
            // one row. It relies on the columns that AddCumulatedTableColumns created and adds
            // quick-style field columns as it meets them.
            var overallStopwatch = System.Diagnostics.Stopwatch.StartNew();
            // The count before duplicate removal, kept only for the timing log.
            int inputVariantCount = plannedTestCaseVariants?.Count ?? 0;
            var quickFields = new QuickFieldLookup();
            var promotedFields = new PromotedFieldLookup(_project);
            // The project's empty test result is looked up once, on the first row that has no
            // result item.
            var NotTestedResult = new Lazy<TestResult>(() => TestResult.GetEmpty(_project));
            var relativePath = new RelativePathLookup(relativeTo);
            totalDuration = TimeSpan.Zero;
            var cumulateProcessedQuicks = 0;
            var cumulateAddedRows = 0;
            var duplicateRemovalStopwatch = System.Diagnostics.Stopwatch.StartNew();
            // May return a new, shorter collection; everything after this works on the returned
            // one. A null input stays null.
            plannedTestCaseVariants = removeDuplicates(plannedTestCaseVariants);
            duplicateRemovalStopwatch.Stop();
            var sortStopwatch = System.Diagnostics.Stopwatch.StartNew();
            sort(plannedTestCaseVariants);
            sortStopwatch.Stop();
            int quickCounter = 0;
            // Bug tracker links are resolved through the host's current project, not through
            // _project.
            var bugTrackerItemManager = new BugTrackerItemManager(_project.Context.Host.CurrentProject);
            var rowFillStopwatch = System.Diagnostics.Stopwatch.StartNew();
            // The bulk read lookup is used only when no empty results are generated and no wantAdd
            // filter is given; otherwise quick rows, results, cases, environments and paths come
            // from the variants' own properties.
            var cumulatedReadLookup = generateEmptyResults || wantAdd != null ? null : CumulatedGridReadLookup.Create(_project, plannedTestCaseVariants);
            foreach (var plannedTestCaseVariant in plannedTestCaseVariants ?? Enumerable.Empty<PlannedTestCaseVariant>())
            {
                var relatedQuickRow = cumulatedReadLookup != null
                    ? cumulatedReadLookup.GetQuickRows(plannedTestCaseVariant)
                    : plannedTestCaseVariant?.PlannedQuickRows;
                // An empty list gets one null entry, so a variant without quick rows still gets
                // one pass, handled as a plain variant. The entry is added to the very list
                // returned by the lookup or the property. A null list skips the variant.
                if (relatedQuickRow?.Count <= 0)
                {
                    relatedQuickRow.Add(null);
                }
                if (relatedQuickRow == null)
                    continue;
                foreach (var quickRow in relatedQuickRow)
                {
                    cumulateProcessedQuicks++;
                    // Every 100th quick row gives the thread pool manager a chance to cancel.
                    if (++quickCounter % 100 == 0)
                    {
                        SybeNix.Runtime.Code.ThreadPooling.ThreadPoolManager.Instance.CheckWantCancel();
                    }

                    // Empty variants are skipped, though they still count as processed quick rows
                    // in the log.
                    if (DBObjectBase.IsNullOrEmpty(plannedTestCaseVariant))
                        continue;

                    // A plain variant (null quick row) takes its latest result from the bulk
                    // lookup when one exists; every other case goes through getResultItem.
                    var resultItem = quickRow is null && cumulatedReadLookup is not null
                        ? cumulatedReadLookup.GetLatestResult(plannedTestCaseVariant.ID)
                        : getResultItem(quickRow, plannedTestCaseVariant, user, generateEmptyResults);

                    LogCentral.Current.Info("Result item: {0} ({1}).", resultItem?.TestResult?.Name, quickRow?.DetailResultItem?.ResultItem?.TestResult?.Name);
                    // When wantAdd is given, it alone decides. Otherwise a row is added when a
                    // result exists or addNotTestedOnesToo is set; for example, a variant with no
                    // result and addNotTestedOnesToo false adds no row.
                    bool wantAdd2 = wantAdd?.Invoke(resultItem) == true;
                    if (wantAdd == null)
                    {
                        wantAdd2 = (resultItem != null || addNotTestedOnesToo); //true if interresting to add to collection.
                    }
                    if (wantAdd2)
                    {
                        cumulateAddedRows++;
                        DataRow dataRow = createAndAddNewEmptyCumulatedTableRow();

                        // A missing result item is shown as the project's empty result, so
                        // not-tested rows still get a title and colours.
                        var result = resultItem == null ? NotTestedResult.Value : resultItem.TestResult;
                        // The result is still null when a result item has no TestResult. The row
                        // info then keeps its defaults, no double-click handler is attached, and
                        // the result cells get empty strings.
                        if (result != null)
                        {
                            RowInformation rowInfo = CumulatedRowInfo[dataRow];
                            rowInfo.Color = result.TextColorInfo.Color;
                            rowInfo.ImageKey = result.ImageKeyIntelligent;
                            rowInfo.ResultItem = resultItem;
                            addCumulatedRowInfoDoubleClickHandler?.Invoke(rowInfo);
                        }

                        // 0 stands in for a missing result item, so the grid always has a value
                        // here.
                        dataRow["ResultItemID"] = resultItem?.ID ?? 0;
                        dataRow["PlannedTestCaseVariantID"] = plannedTestCaseVariant.ID;
                        // DateTime.MinValue is treated as no start date and stored as DBNull.
                        dataRow["Date"] = resultItem != null && resultItem.DateStarted != DateTime.MinValue ? (object)resultItem.DateStarted : DBNull.Value;
                        dataRow["Result"] = result == null ? string.Empty : result.Title;
                        dataRow["ResultTextColor"] = result == null ? string.Empty : result.TextColorInfo.ColorHtml;
                        dataRow["ResultChartColor"] = result == null ? string.Empty : result.ChartColorInfo.ColorHtml;
                        // A shortened HTML excerpt with line breaks replaced, for the visible
                        // column; DescriptionFull keeps the whole text.
                        dataRow["Description"] = SybeNixHtmlHelper.GetHtmlExcerpt(resultItem?.Description, DBObjectBase.MaxExcerptLength, HtmlExcerptOptions.ReplaceLineBreaks);
                        dataRow["DescriptionFull"] = resultItem?.Description;
                        // Lists linked bug tracker items separated by commas, using the
                        // alternative issue ID when it is not blank and the numeric ID otherwise.
                        // For example, items 12 and 15 give "12, 15". Trim removes any leading or
                        // trailing spaces and commas.
                        dataRow["BugTrackerId"] = resultItem == null ? string.Empty : string.Join(", ", bugTrackerItemManager.GetBugTrackerItemsForObject(resultItem.RealResultItem).Select(x => string.IsNullOrWhiteSpace(x.AlternativeIssueID) ? x.IssueID.ToString() : x.AlternativeIssueID)).Trim(' ', ',');
                        var plannedCaseId = plannedTestCaseVariant.PlannedTestCaseID;
                        // The case comes from the bulk lookup when there is one, otherwise from
                        // the variant's navigation property.
                        var testCase = cumulatedReadLookup?.GetCase(plannedCaseId) ?? plannedTestCaseVariant.PlannedTestCase;
                        // Null without the bulk lookup; the three effective-description methods
                        // receive it as it is.
                        var primaryVariant = cumulatedReadLookup?.GetPrimary(plannedCaseId);
                        dataRow["TestCasePrerequisites"] = plannedTestCaseVariant.GetEffectiveTestCasePrerequisitesDescription(ImageExpandMode.Never, primaryVariant);
                        dataRow["TestCaseTestSteps"] = plannedTestCaseVariant.GetEffectiveTestCaseTestStepsDescription(ImageExpandMode.Never, primaryVariant);
                        dataRow["TestCaseExpectedResults"] = plannedTestCaseVariant.GetEffectiveTestCaseExpectedResultsDescription(ImageExpandMode.Never, primaryVariant);
                        dataRow["TestCase"] = testCase?.TitleIntelligent;
                        // With the bulk lookup and a known case, the environment name comes from
                        // the lookup; otherwise it is read through the case's test run, and any
                        // missing link gives null.
                        dataRow["Environment"] = cumulatedReadLookup is not null && testCase is not null
                            ? cumulatedReadLookup.EnvironmentName(testCase)
                            : testCase?.TestRun?.TestEnvironment?.Name;
                        // Written only under the same setting that added the ID columns, so no
                        // write hits a missing column.
                        if (_project.Settings.ShowTestCaseIDs)
                        {
                            dataRow["TestCaseID"] = testCase?.TestCaseID ?? 0;
                            dataRow["TestCaseVariantID"] = plannedTestCaseVariant?.TestCaseVariantID ?? 0;
                        }
                        if (_project.Settings.UseTestVariants)
                        {
                            var variant = plannedTestCaseVariant.TestCaseVariant;
                            dataRow["Variant"] = variant?.TitleIntelligent;
                        }

                        // A guest execution's display name takes priority for both tester columns.
                        // Otherwise Tester shows who last modified the result and TesterAlt shows
                        // the testing user.
                        string guestTester = resultItem?.RealResultItem?.ActiveGuestExecution?.DisplayName;
                        string tester = guestTester ?? resultItem?.UserModified?.NameIntelli;
                        string testerAlt = guestTester ?? resultItem?.TestingUser?.NameIntelli;

                        // The simplified path starts from the variant's grandparent in the
                        // hierarchy, or from the variant itself when there is no grandparent.
                        if (simplifiedHierarchyPath)
                        {
                            IHierarchy originalItem = plannedTestCaseVariant;
                            var parentParent  = originalItem.ParentHierarchyItem?.ParentHierarchyItem;
                            dataRow["Path"] = ((DBObjectBase)(parentParent ?? originalItem)).GetRelativeVisualPath(relativePath);
                        }
                        else
                        {
                            // The bulk lookup builds the path from the cached full path of the
                            // relative base; otherwise the variant computes it through the path
                            // provider.
                            dataRow["Path"] = cumulatedReadLookup is not null && testCase is not null
                                ? cumulatedReadLookup.RelativeVariantPath(plannedTestCaseVariant, testCase, relativePath.FullVisualPath)
                                : plannedTestCaseVariant.GetRelativeVisualPath(relativePath);
                        }
                        // A missing result adds zero; the running sum is returned through the out
                        // parameter.
                        TimeSpan duration = resultItem?.Duration ?? TimeSpan.Zero;
                        totalDuration = totalDuration + duration;
                        dataRow["Duration"] = duration;
                        dataRow["Tester"] = tester ?? string.Empty;
                        dataRow["TesterAlt"] = testerAlt ?? string.Empty;


                        // Quick-style columns are filled only when the quick row has a detail
                        // result and the case has a quick style with an ID.
                        var detail = quickRow?.DetailResultItem;
                        if (detail != null)
                        {
                            var style = quickFields.GetStyle(testCase);
                            if (style != null)
                            {
                                var cases = quickRow.PlannedCells;
                                var results = detail.Cells;
                                var inputs = quickFields.GetInputFields(style);
                                var outputs = quickFields.GetResultFields(style);

                                // A column is added the first time a field has a cell, so rows
                                // filled earlier hold DBNull there. The value written is an HTML
                                // excerpt of the cell text.
                                foreach (var field in inputs)
                                {
                                    var cell = cases.GetCellForStyleField(field);
                                    if (cell != null)
                                    {
                                        AddCumulatedTableColumn(
                                            field.Name,
                                            field.Name,
                                            field.GetNetTypeIntelligent(),
                                            canMultiLine: field.FieldType == QuickStyleFieldType.TextBoxMultiLine,
                                            isHyperLinkEdit: field.FieldType == QuickStyleFieldType.EditableHyperLink);
                                        dataRow[field.Name] = SybeNixHtmlHelper.GetHtmlExcerpt(cell.Value, DBObjectBase.MaxExcerptLength, HtmlExcerptOptions.ReplaceLineBreaks);
                                    }
                                }

                                // Result fields read their cells from the detail result, whereas
                                // input fields read from the planned cells.
                                foreach (var field in outputs)
                                {
                                    var cell = results.GetCellForStyleField(field);
                                    if (cell != null)
                                    {
                                        AddCumulatedTableColumn(
                                            field.Name,
                                            field.Name,
                                            field.GetNetTypeIntelligent(),
                                            canMultiLine: field.FieldType == QuickStyleFieldType.TextBoxMultiLine,
                                            isHyperLinkEdit: field.FieldType == QuickStyleFieldType.EditableHyperLink);
                                        dataRow[field.Name] = SybeNixHtmlHelper.GetHtmlExcerpt(cell.Value, DBObjectBase.MaxExcerptLength, HtmlExcerptOptions.ReplaceLineBreaks);
                                    }
                                }
                            }
                        }
                        // Attribute values are written last and only into empty cells, so the
                        // values written above take priority when a field name matches.
                        FillPromotedAttributes(dataRow, resultItem, testCase, plannedTestCaseVariant, addAttributesOfTestCasesToo, promotedFields);
                    }
                }
            }
            rowFillStopwatch.Stop();
            overallStopwatch.Stop();
            // One summary line per call, with input and deduplicated variant counts, quick and
            // output row counts, and the time of each phase.
            LogCentral.Current.LogInfo($"[ReportTiming] TestResultsGridFillInformation.AddCumulatedRows processed {inputVariantCount} input variants, {plannedTestCaseVariants.Count} variants after duplicate removal, {cumulateProcessedQuicks} quick rows and {cumulateAddedRows} output rows in '{overallStopwatch.Elapsed}' ({overallStopwatch.ElapsedMilliseconds} ms). DuplicateRemoval='{duplicateRemovalStopwatch.Elapsed}' ({duplicateRemovalStopwatch.ElapsedMilliseconds} ms), Sort='{sortStopwatch.Elapsed}' ({sortStopwatch.ElapsedMilliseconds} ms), RowFill='{rowFillStopwatch.Elapsed}' ({rowFillStopwatch.ElapsedMilliseconds} ms), TotalDuration='{totalDuration}'.");
            return;
        }

        /// <summary>
        /// Writes result attributes when a result item exists, and case and variant attributes only
        /// when includeCases is set. The columns must already exist, created by
        /// AddCumulatedTableColumns with the same flag, because setRowIntelligent reads the cell
        /// before writing it.
        /// </summary>
        private static void FillPromotedAttributes(
            DataRow row,
            ISimpleResultItem result,
            PlannedTestCase plannedCase,
            PlannedTestCaseVariant variant,
            bool includeCases,
            PromotedFieldLookup fields)
        {
            if (result != null)
            {
                foreach (AttributeStyleField field in fields.Results.Value)
                {
                    // The result item is cast to IAttributeAware, so every result passed here must
                    // implement it.
                    setRowIntelligent(row, field.Name, ((IAttributeAware)result).GetAttribute(field));
                }
            }

            if (!includeCases)
            {
                return;
            }

            foreach (AttributeStyleField field in fields.Cases.Value)
            {
                // A null case passes a null attribute, which leaves the cell as DBNull or keeps
                // its earlier value.
                setRowIntelligent(row, field.Name, ((IAttributeAware)plannedCase)?.GetAttribute(field));
            }

            foreach (AttributeStyleField field in fields.Variants.Value)
            {
                // The variant is cast with no null check; AddCumulatedRows skips empty variants
                // before it gets here.
                setRowIntelligent(row, field.Name, ((IAttributeAware)variant).GetAttribute(field));
            }
        }

        #endregion Methods
    }
}
