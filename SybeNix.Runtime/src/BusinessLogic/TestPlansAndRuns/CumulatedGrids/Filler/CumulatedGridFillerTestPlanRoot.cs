/*
 * Fills the cumulated dashboard grid with the project itself as the source of planned variants.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.Filler
{
    public sealed class CumulatedGridFillerTestPlanRoot : CumulatedGridFillerBase
    {
        #region Public methods

        /// <summary>
        /// The project is passed straight to the base, which also needs it as a visual path
        /// provider.
        /// </summary>
        public void Fill(DashboardUsage dashboardUsage, Action<RowInformation> addCumulatedRowInfoDoubleClickHandler, TestResultsGridFillInformation grid, Project o, out TimeSpan totalDuration, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            CoreFill(dashboardUsage, addCumulatedRowInfoDoubleClickHandler, grid, o, out totalDuration, user);
        }

        #endregion
    }
}
