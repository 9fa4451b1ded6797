/*
 * Fills the cumulated results table of a dashboard grid from any object that provides planned test
 * case variants. CoreFill chooses its work by dashboard usage. No dashboard clears the table,
 * while a full or simple dashboard rebuilds columns and rows from the flattened variants. Default
 * and any unlisted value throw. Each subclass only fixes the source type and then delegates here.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.Filler
{
    public abstract class CumulatedGridFillerBase
    {
        #region Protected methods

        protected static void CoreFill(
            DashboardUsage dashboardUsage, Action<RowInformation> addCumulatedRowInfoDoubleClickHandler,
            TestResultsGridFillInformation gridFillInformation, IPlannedTestCaseVariantsDeepProvider o,
            out TimeSpan totalDuration, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            // Starting at zero means the no-dashboard path reports a zero total duration.
            totalDuration = new TimeSpan();
            switch (dashboardUsage)
            {
                case DashboardUsage.Default:
                    // Default has to be resolved to a concrete usage before this call.
                    throw new ArgumentException(SybeNix.Runtime.Properties.Resources.NoDefaultDashboardUsage,
                                                "dashboardUsage");
                case DashboardUsage.ShowNoDashboard:
                    gridFillInformation.CumulatedTable.Clear();
                    break;
                case DashboardUsage.ShowFullDashboard:
                case DashboardUsage.ShowSimpleDashboard:
                    {
                        gridFillInformation.CumulatedTable.Clear();
                        // Clearing first means a refill starts from an empty table.
                        gridFillInformation.AddCumulatedTableColumns(true);

                        // Variants are fetched natively through the grid's ad hoc cache, with
                        // test-run cumulation settings applied.
                        var plannedTestCaseVariants = o.GetAllPlannedTestCaseVariantsDeepFlat(
                            new ItemGetInformation() { AdHocCache = gridFillInformation.AdHocCache, IgnoreTestRunCumulationSettings = false, ItemGetMethod = ItemGetMethod.Native });

                        // The source is cast to IVisualPathProvider, so it must also implement
                        // that interface. The total duration is returned by AddCumulatedRows.
                        gridFillInformation.AddCumulatedRows(addCumulatedRowInfoDoubleClickHandler,
                                                             plannedTestCaseVariants, (IVisualPathProvider)o, true,
                                                             out totalDuration, user, false, null, true, false);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("dashboardUsage", dashboardUsage,
                                                          "Unexpected dashboard usage.");
            }
        }

        #endregion
    }
}
