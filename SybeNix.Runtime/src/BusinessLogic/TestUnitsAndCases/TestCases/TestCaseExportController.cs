/*
 * Builds a flat DataTable for exporting test cases. It has one row per variant and quick row,
 * fixed string columns for project, test unit, test case, variant, linked chapter and review data,
 * and extra columns created on demand for attributes and quick cells. GenerateExportDataTable
 * first picks the test cases by scope. It then stores a zero-padded hierarchical sort key in each
 * case's Tag, sorts ordinally on that key, and passes each case to addTestCaseToTable.
 * addTestCaseToTable fills the rows and calls the helpers for the chapter ID, user group name,
 * attributes and quick cells.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
    public class TestCaseExportController : BusinessLogicControllerBase
    {
        #region constructor

        public TestCaseExportController(Project project) : base(project)
        {
        }

        #endregion constructor

        /// <summary>
        /// Attribute columns are named with this prefix plus the attribute name, so an attribute
        /// "Priority" becomes "Attribute_Priority". No fixed column starts with this prefix.
        /// </summary>
        public const string AttributeColumnNamePrefix = "Attribute_";
        /// <summary>
        /// Quick cell columns are named with this prefix plus the field name, or plus the field ID
        /// when no field is resolved.
        /// </summary>
        public const string QuickColumnNamePrefix = "Quick_";

        /// <summary>
        /// The scope rule: a non-null parentTestUnit exports every test case below it and wins over
        /// originalTestCase. With both null, the whole project is exported from the root test
        /// units. With only originalTestCase set, just that case is exported. Rows come out in
        /// hierarchy order, and each case's Tag is overwritten with its sort key.
        /// </summary>
        public DataTable GenerateExportDataTable(TestUnit parentTestUnit, TestCase originalTestCase)
        {
            // Columns added by name alone are typed as string. Attribute and quick columns are
            // appended after these as they are first met.
            DataTable table = new DataTable("main");
            table.Columns.Add("Project_Name");

            table.Columns.Add("TestUnit_ID");
            table.Columns.Add("TestUnit_Title");
            table.Columns.Add("TestUnit_Description");
            table.Columns.Add("TestUnit_DescriptionFull");
            table.Columns.Add("TestUnit_DescriptionFullHtml");

            table.Columns.Add("TestCase_ID");
            table.Columns.Add("TestCase_Title");
            table.Columns.Add("TestCase_Path");
            table.Columns.Add("TestCase_Description");
            table.Columns.Add("TestCase_DescriptionFull");
            table.Columns.Add("TestCase_DescriptionFullHtml");
            table.Columns.Add("TestCase_HeadingNumber");
            table.Columns.Add("TestCase_Duration");

            table.Columns.Add("TestVariant_ID");
            table.Columns.Add("TestVariant_Title");
            table.Columns.Add("TestVariant_DateCreated");
            table.Columns.Add("TestVariant_DateModified");
            table.Columns.Add("TestVariant_UserCreated");
            table.Columns.Add("TestVariant_UserModified");

            table.Columns.Add("TestVariant_ExpectedResults");
            table.Columns.Add("TestVariant_Prerequisites");
            table.Columns.Add("TestVariant_TestSteps");
            table.Columns.Add("TestVariant_ExpectedResultsFull");
            table.Columns.Add("TestVariant_PrerequisitesFull");
            table.Columns.Add("TestVariant_TestStepsFull");
            table.Columns.Add("TestVariant_ExpectedResultsFullHtml");
            table.Columns.Add("TestVariant_PrerequisitesFullHtml");
            table.Columns.Add("TestVariant_TestStepsFullHtml");

            table.Columns.Add("ReqChapter_ID");
            table.Columns.Add("Review_EditState");
            table.Columns.Add("Review_UserGroup");

            // A null result here signals that a single test case is exported rather than a unit
            // subtree.
            TestUnitCollection testUnits = parentTestUnit != null
                ? new TestUnitCollection { parentTestUnit }
                : originalTestCase == null ? Project.TestUnitManager.GetRootTestUnits() : null;

            TestCaseCollection testCaseCollection = testUnits != null
                ? testUnits.ChildTestCasesDeepFlat
                : new TestCaseCollection { originalTestCase };

            foreach (TestCase testCase in testCaseCollection)
            {
                // Tag is used as scratch space to hold the key for the sort below, replacing
                // whatever it held before.
                string orderPositions = calculateHierarchicalOrderPositions(testCase);
                testCase.Tag = orderPositions;
            }

            // An ordinal compare gives hierarchy order because every part is padded to four
            // digits, so "0002-0010" sorts before "0010-0001".
            testCaseCollection.Sort((x, y) => string.CompareOrdinal((string) x.Tag, (string) y.Tag));

            foreach (TestCase testCase in testCaseCollection)
            {
                addTestCaseToTable(table, testCase);
            }

            return table;
        }

        /// <summary>
        /// Builds the key starting from the case's own position, then appends each ancestor unit
        /// while walking up Parent until it is null. For example, a case at position 5 in unit 2
        /// under root unit 1 gives [0005, 0002, 0001], which is reversed to "0001-0002-0005".
        /// </summary>
        private static string calculateHierarchicalOrderPositions(TestCase testCase)
        {
            List<string> orderParts = new List<string>
            {
                makeOrderPosition(testCase.OrderPosition)
            };


            TestUnit parent = testCase.TestUnit;

            while (parent != null)
            {
                orderParts.Add(makeOrderPosition(parent.OrderPosition));
                parent = parent.Parent;
            }

            // Reversing puts the root first. Without it the sort would group cases by their own
            // position instead of by unit.
            orderParts.Reverse();

            return string.Join("-", orderParts.ToArray());
        }

        private static string makeOrderPosition(int orderPosition)
        {
            // The "0000" format pads to at least four digits, so 7 becomes "0007".
            return orderPosition.ToString("0000");
        }

        /// <summary>
        /// Writes one row per variant and quick row, so a variant with three quick rows yields
        /// three rows that repeat the case and variant data. A case with no variants adds no row.
        /// </summary>
        private static void addTestCaseToTable(DataTable table, TestCase testCase)
        {
            foreach (TestCaseVariant testCaseVariant in testCase.Variants)
            {
                TestCaseQuickRowCollection quickRows = testCaseVariant.QuickRows;

                // A null entry makes the loop below run once, so a variant without quick rows
                // still gets a row. checkAddQuickRow ignores the null.
                if (quickRows.Count <= 0)
                {
                    quickRows.Add(null);
                }

                foreach (TestCaseQuickRow testCaseQuickRow in quickRows)
                {
                    DataRow row = table.NewRow();
                    // The row joins the table before it is filled, so columns added later by the
                    // attribute and quick helpers exist for it. Earlier rows hold DBNull in those
                    // columns.
                    table.Rows.Add(row);

                    row["Project_Name"] = testCase.Project.Name;

                    TestUnit testUnit = testCase.TestUnit;
                    row["TestUnit_ID"] = testUnit.ID;
                    row["TestUnit_Title"] = testUnit.Title;
                    // Each description is written in three forms: full text with line breaks
                    // replaced, raw HTML, and an excerpt cut to MaxExcerptLength.
                    row["TestUnit_DescriptionFull"] = SybeNixHtmlHelper.GetHtmlExcerpt(testUnit.Description, HtmlExcerptOptions.ReplaceLineBreaks);
                    row["TestUnit_DescriptionFullHtml"] = testUnit.Description;
                    row["TestUnit_Description"] = SybeNixHtmlHelper.GetHtmlExcerpt(testUnit.Description, DBObjectBase.MaxExcerptLength, HtmlExcerptOptions.ReplaceLineBreaks);

                    row["TestCase_ID"] = testCase.ID;
                    row["TestCase_Title"] = testCase.Title;
                    row["TestCase_Path"] = testCase.VisualParentPath;
                    // Attribute placeholders are expanded with the test case as context before
                    // excerpting, so all three forms show resolved values.
                    row["TestCase_DescriptionFull"] = SybeNixHtmlHelper.GetHtmlExcerpt(AttributeRenderer.ExpandAttributes(testCase.Description, testCase, AttributeMaterialization.Expand), HtmlExcerptOptions.ReplaceLineBreaks);
                    row["TestCase_DescriptionFullHtml"] = AttributeRenderer.ExpandAttributes(testCase.Description, testCase, AttributeMaterialization.Expand);
                    row["TestCase_Description"] = SybeNixHtmlHelper.GetHtmlExcerpt(AttributeRenderer.ExpandAttributes(testCase.Description, testCase, AttributeMaterialization.Expand), DBObjectBase.MaxExcerptLength, HtmlExcerptOptions.ReplaceLineBreaks);
                    row["TestCase_HeadingNumber"] = ((IOrderPositionExtended)testCase).HeadingNumber;
                    row["TestCase_Duration"] = testCase.EstimatedDuration;
                    

                    row["TestVariant_ID"] = testCaseVariant.ID;
                    row["TestVariant_Title"] = testCaseVariant.Title;
                    // Falls back to the test case's date when the variant's date is not valid. "g"
                    // is the short date and short time pattern of the current culture.
                    row["TestVariant_DateCreated"] = SybeNixDateTimeHelper.IsDateValid(testCaseVariant.DateCreated) ? testCaseVariant.DateCreated.ToString("g") : testCase.DateCreated.ToString("g");
                    row["TestVariant_DateModified"] = SybeNixDateTimeHelper.IsDateValid(testCaseVariant.DateModified) ? testCaseVariant.DateModified.ToString("g") : testCase.DateModified.ToString("g");
                    row["TestVariant_UserCreated"] = testCaseVariant.UserCreated.NameIntelli;
                    row["TestVariant_UserModified"] = testCaseVariant.UserModified.NameIntelli;
                    // Variant texts use the variant's effective descriptions, but attributes are
                    // still expanded against the owning test case.
                    row["TestVariant_ExpectedResultsFull"] = SybeNixHtmlHelper.GetHtmlExcerpt(AttributeRenderer.ExpandAttributes(testCaseVariant.EffectiveExpectedResultsDescription, testCase, AttributeMaterialization.Expand), HtmlExcerptOptions.ReplaceLineBreaks);
                    row["TestVariant_PrerequisitesFull"] = SybeNixHtmlHelper.GetHtmlExcerpt(AttributeRenderer.ExpandAttributes(testCaseVariant.EffectivePrerequisitesDescription, testCase, AttributeMaterialization.Expand), HtmlExcerptOptions.ReplaceLineBreaks);
                    row["TestVariant_TestStepsFull"] = SybeNixHtmlHelper.GetHtmlExcerpt(AttributeRenderer.ExpandAttributes(testCaseVariant.EffectiveTestStepsDescription, testCase, AttributeMaterialization.Expand), HtmlExcerptOptions.ReplaceLineBreaks);
                    row["TestVariant_ExpectedResultsFullHtml"] = AttributeRenderer.ExpandAttributes(testCaseVariant.EffectiveExpectedResultsDescription, testCase, AttributeMaterialization.Expand);
                    row["TestVariant_PrerequisitesFullHtml"] = AttributeRenderer.ExpandAttributes(testCaseVariant.EffectivePrerequisitesDescription, testCase, AttributeMaterialization.Expand);
                    row["TestVariant_TestStepsFullHtml"] = AttributeRenderer.ExpandAttributes(testCaseVariant.EffectiveTestStepsDescription, testCase, AttributeMaterialization.Expand);
                    row["TestVariant_ExpectedResults"] = SybeNixHtmlHelper.GetHtmlExcerpt(AttributeRenderer.ExpandAttributes(testCaseVariant.EffectiveExpectedResultsDescription, testCase, AttributeMaterialization.Expand), DBObjectBase.MaxExcerptLength, HtmlExcerptOptions.ReplaceLineBreaks);
                    row["TestVariant_Prerequisites"] = SybeNixHtmlHelper.GetHtmlExcerpt(AttributeRenderer.ExpandAttributes(testCaseVariant.EffectivePrerequisitesDescription, testCase, AttributeMaterialization.Expand), DBObjectBase.MaxExcerptLength, HtmlExcerptOptions.ReplaceLineBreaks);
                    row["TestVariant_TestSteps"] = SybeNixHtmlHelper.GetHtmlExcerpt(AttributeRenderer.ExpandAttributes(testCaseVariant.EffectiveTestStepsDescription, testCase, AttributeMaterialization.Expand), DBObjectBase.MaxExcerptLength, HtmlExcerptOptions.ReplaceLineBreaks);

                    row["ReqChapter_ID"] = getLinkedChapterID(testCase);
                    // The review state and user group are read through the IReviewable view of the
                    // test case.
                    IReviewable testCaseReviewable = testCase;
                    row["Review_EditState"] = testCaseReviewable.UserReadableReviewItemEditState;
                    row["Review_UserGroup"] = getUserGroup(testCase.Project, testCaseReviewable.ReviewUserGroupID);

                    // Attributes are written first and quick cells second; both may add columns to
                    // the table.
                    checkAddAttributes(row, testCase);
                    checkAddQuickRow(row, testCaseQuickRow);
                }
            }
        }

        /// <summary>
        /// Returns the group's name, or an empty string when the ID matches no group.
        /// </summary>
        static private object getUserGroup(Project project, int userGroupID)
        {
            UserGroup userGroup = project.UserManager.GetUserGroupByID(userGroupID);

            return userGroup?.Name ?? string.Empty;
        }

        /// <summary>
        /// Returns the ID of the first ReqChapter among the chained items, or null when there is
        /// none or the chain lookup returns null.
        /// </summary>
        private static object getLinkedChapterID(IChainElement testCase)
        {
            IChainElement[] chainElements = ChainingManager.GetChainedItems(testCase, true, true);
            var reqChapter = chainElements?.OfType<Requirements.Models.ReqChapter>().FirstOrDefault();

            if (reqChapter != null)
            {
                return reqChapter.ID;
            }

            return null;
        }

        /// <summary>
        /// Creates a column the first time an attribute name is seen, so the column order follows
        /// first appearance across the export. If two attributes share a name, the later value wins
        /// in that row.
        /// </summary>
        private static void checkAddAttributes(DataRow row, IAttributeAware attributeAware)
        {
            if (attributeAware == null)
            {
                return;
            }

            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (Attributes.Attribute attribute in attributeAware.CumulatedEffectiveAttributes)
            {
                string columnName = AttributeColumnNamePrefix + attribute.Name;

                if (!row.Table.Columns.Contains(columnName))
                {
                    row.Table.Columns.Add(columnName);
                }

                row[columnName] = attribute.Value;
            }
        }

        /// <summary>
        /// Writes each quick cell into its own column and creates the column when it is missing; a
        /// null quick row adds nothing.
        /// </summary>
        private static void checkAddQuickRow(DataRow row, TestCaseQuickRow quickRow)
        {
            if (quickRow == null)
            {
                return;
            }

            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (TestCaseQuickCell quickCell in quickRow.Cells)
            {
                QuickStyleField quickStyleField = quickCell.QuickStyleField;

                // When the field cannot be resolved, its ID becomes the name, so field ID 42 gives
                // the column "Quick_42".
                string quicCellName = quickStyleField == null ? quickCell.QuickStyleFieldID.ToString() : quickStyleField.Name;

                string columnName = QuickColumnNamePrefix + quicCellName;

                if (!row.Table.Columns.Contains(columnName))
                {
                    row.Table.Columns.Add(columnName);
                }

                row[columnName] = quickCell.Value;
            }
        }
    }
}
