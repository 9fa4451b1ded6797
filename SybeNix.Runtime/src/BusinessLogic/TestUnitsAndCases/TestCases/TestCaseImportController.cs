/*
 * Applies one row of an export-shaped DataTable to an existing test case and its primary variant.
 * Title, description and duration go onto the case, which is stored first; then the expected
 * results, prerequisites and test steps go onto the primary variant, which is stored next. Only
 * columns present in the row are applied, and for each text the plain "Full" column is preferred
 * over "FullHtml". The work runs inside a version-tracking scope that is completed only after both
 * stores return.
 */
using System;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
    public class TestCaseImportController : BusinessLogicControllerBase
    {
        public TestCaseImportController(Project project) : base(project)
        {
        }

        public void GenerateTestCaseFromImportDataRow(TestCase testCase, DataRow row)
        {
            // The scope is tracked with no user and no comment. If Store throws, Complete is never
            // reached and the scope is disposed without being completed.
            using (TestCaseVersionChangeScope versionScope = TestCaseVersionService.Track(testCase, (User)null, (string)null))
            {
                if (row.Table.Columns.Contains("TestCase_Title"))
                {
                    testCase.Title = ConvertHelper.ToString(row["TestCase_Title"]);
                }

                // When both columns exist, the "Full" one is taken. The export fills that column
                // with the text after line breaks are replaced and leaves the raw HTML in
                // "FullHtml".
                if (row.Table.Columns.Contains("TestCase_DescriptionFull"))
                {
                    testCase.Description = ConvertHelper.ToString(row["TestCase_DescriptionFull"]);
                }
                else if (row.Table.Columns.Contains("TestCase_DescriptionFullHtml"))
                {
                    testCase.Description = ConvertHelper.ToString(row["TestCase_DescriptionFullHtml"]);
                }

                if (row.Table.Columns.Contains("TestCase_Duration"))
                {
                    // The duration cell is converted to a TimeSpan by ConvertHelper, matching the
                    // EstimatedDuration that the export writes into this column.
                    testCase.EstimatedDuration = ConvertHelper.ToTimeSpan(row["TestCase_Duration"]);
                }

                // The case is stored before the variant is edited, so its own changes are saved
                // even when none of the variant columns are present.
                testCase.Store();

                // Only the primary variant receives imported texts; other variants are left
                // untouched.
                TestCaseVariant primaryVariant = testCase.PrimaryVariant;

                if (row.Table.Columns.Contains("TestVariant_ExpectedResultsFull"))
                {
                    primaryVariant.ExpectedResultsDescription = ConvertHelper.ToString(row["TestVariant_ExpectedResultsFull"]);
                }
                else if (row.Table.Columns.Contains("TestVariant_ExpectedResultsFullHtml"))
                {
                    primaryVariant.ExpectedResultsDescription = ConvertHelper.ToString(row["TestVariant_ExpectedResultsFullHtml"]);
                }

                if (row.Table.Columns.Contains("TestVariant_PrerequisitesFull"))
                {
                    primaryVariant.PrerequisitesDescription = ConvertHelper.ToString(row["TestVariant_PrerequisitesFull"]);
                }
                else if (row.Table.Columns.Contains("TestVariant_PrerequisitesFullHtml"))
                {
                    primaryVariant.PrerequisitesDescription = ConvertHelper.ToString(row["TestVariant_PrerequisitesFullHtml"]);
                }

                if (row.Table.Columns.Contains("TestVariant_TestStepsFull"))
                {
                    primaryVariant.TestStepsDescription = ConvertHelper.ToString(row["TestVariant_TestStepsFull"]);
                }
                else if (row.Table.Columns.Contains("TestVariant_TestStepsFullHtml"))
                {
                    primaryVariant.TestStepsDescription = ConvertHelper.ToString(row["TestVariant_TestStepsFullHtml"]);
                }

                primaryVariant.Store();
                
                // The null-conditional call covers a Track call that returns no scope.
                versionScope?.Complete();
            }
        }
    }
}
