using System.Windows.Forms;
using SybeNix.Main.Helper.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainDashboardCalculation;

namespace SybeNix.Main.Main.RightArea.Dashboard.Common;

/// <summary>
/// The base of the dashboards on the main window's right area: it keeps the fill information of the
/// last refill and fills the controls from it.
/// </summary>
public class MainWindowRightAreaDashboardBase : ExtendedUserControlBase, IMainWindowRightAreaDashboard
{
    public DashboardFillInformation FillInformation { get; private set; }

    public virtual void Refill(
        Control parent, DashboardFillInformation fillInformation, MainDashboardCalculationResultModel serveResult)
    {
        FillInformation = fillInformation;
        FillItemToControls();
    }

    public virtual void ClearFast()
    {
    }
}
