/*
 * Builds the data tables that mail-merge reports are filled from. One method makes a single-row
 * "main" table with the project name, element name and cumulated result. The other makes a
 * "details" table with one row per planned test case variant that has a result item. Both append
 * attribute columns through addAttributesToTable, which adds each "Attribute." column only when it
 * is first needed and writes into the table's newest row, so each row has to be added to the table
 * before its attributes are written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting
{
    public class ReportingResultController : BusinessLogicControllerBase
    {
        #region Constructors

        public ReportingResultController(Project project) : base(project)
        {
        }

        #endregion

        #region Public class methods

        /// <summary>
        /// Builds a table with exactly one row, followed by one column for each attribute.
        /// </summary>
        public DataTable CoreGetMailMergeExecuteTable(IReportingResultContainerAware reportingResultContainerAware)
        {
            //"MainTable":
            DataTable dtMain = new DataTable("main");
            dtMain.Columns.Add("Project.Name");
            dtMain.Columns.Add("Element.Name");
            dtMain.Columns.Add("Name");
            dtMain.Columns.Add("Result");
            // The row is added before it is filled, because addAttributesToTable writes into the
            // last row of the table.
            DataRow drMain = dtMain.NewRow();
            dtMain.Rows.Add(drMain);
            IReportingResultContainerAware con = reportingResultContainerAware;
            drMain["Project.Name"] = con.ProjectName;
            drMain["Element.Name"] = con.ElementName;
            // Name repeats the element name so that templates can use either field name.
            drMain["Name"] = con.ElementName;
            drMain["Result"] = con.CumulatedResultName;
            // The as cast gives null when the container is not IAttributeAware, and then no
            // attribute columns are added.
            addAttributesToTable(dtMain, reportingResultContainerAware as BusinessLogic.Attributes.IAttributeAware);

            return dtMain;
        }

        /// <summary>
        /// Attribute values go into the table's last row, the one just added; a column that an
        /// earlier row already added is reused.
        /// </summary>
        private static void addAttributesToTable(DataTable table, BusinessLogic.Attributes.IAttributeAware attributeAware)
        {
            if (attributeAware is not null)
            {
                foreach (var attribute in attributeAware.CumulatedEffectiveAttributes)
                {
                    var columnName = "Attribute." + attribute.Name;
                    if (!table.Columns.Contains(columnName)) table.Columns.Add(columnName);
                    // If the same attribute name comes twice for one row, the later value
                    // overwrites the earlier one in the shared column.
                    table.Rows[table.Rows.Count - 1][columnName] = attribute.Value;
                }
            }
        }

        /// <summary>
        /// Every column is added by name only, so each one holds strings. Rows follow the order in
        /// which the variants are enumerated.
        /// </summary>
        public DataTable CoreGetMailMergeExecuteWithRegionsTable(IEnumerable<BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant> variants, IVisualPathProvider relativeTo)
        {
            //"DetailsTable":
            var dtDetails = new DataTable("details");
            dtDetails.Columns.Add("Date");
            dtDetails.Columns.Add("Result");
            dtDetails.Columns.Add("Description");
            dtDetails.Columns.Add("DescriptionFull");
            dtDetails.Columns.Add("Path");
            dtDetails.Columns.Add("TestCase");
            dtDetails.Columns.Add("Variant");
            dtDetails.Columns.Add("Duration");
            dtDetails.Columns.Add("Tester");

            foreach (var pctv in variants)
            {
                // Null or empty variants, and variants without a result item, add no row.
                if (!DBObjectBase.IsNullOrEmpty(pctv))
                {
                    var resultItem = pctv.ResultItem;
                    if (resultItem is not null)
                    {
                        var result = resultItem.TestResult;

                        // The row goes into the table before its cells are set, so that the
                        // attribute call below writes into this row and not an earlier one.
                        var drDetails = dtDetails.NewRow();
                        dtDetails.Rows.Add(drDetails);
                        // DateTime.MinValue stands for "not started" and is written as an empty
                        // cell.
                        drDetails["Date"] = resultItem.DateStarted == DateTime.MinValue ? null : resultItem.DateStarted;
                        drDetails["Result"] = result == null ? string.Empty : result.Title;
                        // Description holds a shortened excerpt with line breaks replaced, limited
                        // to MaxExcerptLength, and DescriptionFull keeps the unchanged text.
                        drDetails["Description"] = SybeNixHtmlHelper.GetHtmlExcerpt(resultItem.Description, DBObjectBase.MaxExcerptLength, HtmlExcerptOptions.ReplaceLineBreaks);
                        drDetails["DescriptionFull"] = resultItem.Description;
                        drDetails["Path"] = pctv.GetRelativeVisualParentPath(relativeTo);
                        drDetails["TestCase"] = pctv.PlannedTestCase.TitleIntelligent;
                        var tcv = pctv.TestCaseVariant;
                        // A variant without a test case variant leaves this cell empty.
                        drDetails["Variant"] = tcv?.TitleIntelligent;
                        drDetails["Duration"] = resultItem.Duration;
                        drDetails["Tester"] = resultItem.TestingUserDisplayName ?? string.Empty;

                        // Attributes are taken from the result item, not from the variant. Columns
                        // grow as new names appear, so earlier rows stay empty in them: if row one
                        // has only "Priority" and row two adds "Owner", row one's Attribute.Owner
                        // is empty.
                        addAttributesToTable(dtDetails, resultItem);
                    }
                }
            }

            return dtDetails;
        }
        #endregion
    }
}
