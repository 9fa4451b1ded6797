using System;

using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults
{
    /// <summary>
    /// Creates placeholder result records that are stored immediately, so they receive database
    /// IDs.
    /// </summary>
    internal static class TestResultGenerateEmptyHelper
    {
        /// <summary>
        /// Generates an empty result of the planned test case variant only.
        /// </summary>
        /// <param name="plannedTestCaseVariant">The variant to generate the result for.</param>
        /// <param name="user">The user.</param>
        /// <returns>The result.</returns>
        public static ISimpleResultItem GenerateEmptyPlannedTestCaseResult(PlannedTestCaseVariant plannedTestCaseVariant, User user)
        {
            var result = plannedTestCaseVariant.Project.TestRunManager.CreateNewPlannedTestCaseResultItem(user);
            // MinValue dates with auto-calculation off mark the record as never worked on; turning
            // auto-calculation back on before Store could stamp a real date.
            result.DateModified = DateTime.MinValue;
            result.DateStarted = DateTime.MinValue;
            result.AutoCalculateModifiedDate = false;
            result.PlannedTestCaseVariant = plannedTestCaseVariant;
            result.Store();

            return result;
        }

        /// <summary>
        /// Generates an empty result detail of the planned test case variant only.
        /// </summary>
        /// <param name="quickrow">The quickrow.</param>
        /// <param name="plannedTestCaseVariant">The variant to generate the result detail for.</param>
        /// <param name="user">The user.</param>
        /// <returns>The detail result.</returns>
        public static ISimpleResultItem GenerateEmptyPlannedTestCaseDetailResult(PlannedTestCaseQuickRow quickrow, PlannedTestCaseVariant plannedTestCaseVariant, User user)
        {
            // Reuses the variant's existing result item, or creates and stores one first, because
            // the detail needs its stored ID.
            var testResultItem = plannedTestCaseVariant.ResultItem ?? (PlannedTestCaseResultItem)GenerateEmptyPlannedTestCaseResult(plannedTestCaseVariant, user);

            var result = plannedTestCaseVariant.Project.TestRunManager.CreateNewPlannedTestCaseResultItemDetail(user);
            result.ResultItem = testResultItem;
            result.PlannedQuickRow = quickrow;
            result.DateModified = DateTime.MinValue;
            result.DateStarted = DateTime.MinValue;
            result.AutoCalculateModifiedDate = false;
            result.PlannedTestCaseQuickRowID = quickrow.ID;
            // The ID is read after the parent has been stored, so it is set even when the parent
            // was just generated.
            result.PlannedTestCaseResultItemID = testResultItem.ID;
            result.PlannedTestCaseID = plannedTestCaseVariant.PlannedTestCaseID;
            result.PlannedTestCaseVariant = plannedTestCaseVariant;
            result.Store();

            return result;
        }
    }
}
