/*
 * Fills the cumulated dashboard grid for a test container by passing it to the shared base fill.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.Filler
{
    public sealed class CumulatedGridFillerTestContainer : CumulatedGridFillerBase
    {
        #region Public methods

        /// <summary>
        /// With no dashboard shown, the total duration comes back as zero, and the Default usage
        /// throws.
        /// </summary>
        public void Fill(DashboardUsage dashboardUsage, Action<RowInformation> addCumulatedRowInfoDoubleClickHandler, TestResultsGridFillInformation gridFillInformation, TestContainer o, out TimeSpan totalDuration, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            CoreFill(dashboardUsage, addCumulatedRowInfoDoubleClickHandler, gridFillInformation, o, out totalDuration, user);
        }

        #endregion
    }
}
