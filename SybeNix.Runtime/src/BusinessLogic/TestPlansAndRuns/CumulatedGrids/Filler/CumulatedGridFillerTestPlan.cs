/*
 * Fills the cumulated dashboard grid for a test plan by delegating to the shared base fill.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.Filler
{
    public sealed class CumulatedGridFillerTestPlan : CumulatedGridFillerBase
    {
        #region Public methods

        /// <summary>
        /// Results depend on the dashboard usage: clear for none, full rows for full or simple, and
        /// an exception for Default.
        /// </summary>
        public void Fill(DashboardUsage dashboardUsage, Action<RowInformation> addCumulatedRowInfoDoubleClickHandler, TestResultsGridFillInformation grid, TestPlan o, out TimeSpan totalDuration, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            CoreFill(dashboardUsage, addCumulatedRowInfoDoubleClickHandler, grid, o, out totalDuration, user);
        }

        #endregion
    }
}
