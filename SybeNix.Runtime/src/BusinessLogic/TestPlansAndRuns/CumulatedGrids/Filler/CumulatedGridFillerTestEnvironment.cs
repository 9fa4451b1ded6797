/*
 * Fills the cumulated dashboard grid for a test environment, using that environment as the source
 * of planned variants.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.Filler
{
    public sealed class CumulatedGridFillerTestEnvironment : SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.Filler.CumulatedGridFillerBase
    {
        #region Public methods

        /// <summary>
        /// The environment must also provide visual paths, because the base casts it when rows are
        /// added.
        /// </summary>
        public void Fill(DashboardUsage dashboardUsage, Action<RowInformation> addCumulatedRowInfoDoubleClickHandler, TestResultsGridFillInformation grid, TestEnvironment o, out TimeSpan totalDuration, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            CoreFill(dashboardUsage, addCumulatedRowInfoDoubleClickHandler, grid, o, out totalDuration, user);
        }

        #endregion
    }
}
