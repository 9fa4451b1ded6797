/*
 * A dashboard that is refilled into a parent control from fill information and a server
 * calculation result, exposes the fill information it holds, and can be cleared.
 */
using System.Windows.Forms;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainDashboardCalculation;

namespace SybeNix.Main.Main.RightArea.Dashboard.Common
{
    public interface IMainWindowRightAreaDashboard
    {
        DashboardFillInformation FillInformation { get; }

        void Refill(
            Control parent, DashboardFillInformation fillInformation, MainDashboardCalculationResultModel serveResult);

        void ClearFast();
    }
}
