/*
 * Fills the cumulated dashboard grid for a test run by delegating to the shared base fill.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.Filler
{
    public sealed class CumulatedGridFillerTestRun : CumulatedGridFillerBase
    {
        #region Public methods

        /// <summary>
        /// The total duration is set by the base: zero when no dashboard is shown, otherwise the
        /// sum reported for the added rows.
        /// </summary>
        public void Fill(DashboardUsage dashboardUsage, Action<RowInformation> addCumulatedRowInfoDoubleClickHandler, TestResultsGridFillInformation grid, TestRun o, out TimeSpan totalDuration, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            CoreFill(dashboardUsage, addCumulatedRowInfoDoubleClickHandler, grid, o, out totalDuration, user);
        }

        #endregion
    }
}
