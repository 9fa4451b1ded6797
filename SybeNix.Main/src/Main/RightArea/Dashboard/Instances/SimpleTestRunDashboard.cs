/*
 * Shows a test run's title in a bold label above a read-only summary grid. The base Refill stores
 * the fill information and calls FillItemToControls, which sets the title and swaps in a fresh
 * summary table. ClearFast empties both.
 */
using System.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using SybeNix.Main.Main.RightArea.Dashboard.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;

namespace SybeNix.Main.Main.RightArea.Dashboard.Instances;

/// <summary>
/// The simplest dashboard of a test run (<c>DashboardUsage.SimplestDashboard</c>): its title and summary, without the
/// result grids and charts of <see cref="FullTestRunDashboard"/>.
/// </summary>
public class SimpleTestRunDashboard : MainWindowRightAreaDashboardBase
{
    private readonly Label titleLabel = new() { Dock = DockStyle.Top, AutoSize = false, Height = 32, Font = new Font(SystemFonts.DefaultFont.FontFamily, 12f, FontStyle.Bold) };
    private readonly GridControl summaryGridControl = new() { Dock = DockStyle.Fill };
    private readonly GridView summaryGridView = new();

    public SimpleTestRunDashboard()
    {
        summaryGridControl.MainView = summaryGridView;
        summaryGridView.GridControl = summaryGridControl;
        DashboardLayout.ConfigureSummary(summaryGridControl, summaryGridView);
        Controls.Add(summaryGridControl);
        // The fill grid is added before the top-docked label, so the label takes the top strip and
        // the grid fills what remains.
        Controls.Add(titleLabel);
    }

    public override void FillItemToControls()
    {
        base.FillItemToControls();
        titleLabel.Text = FillInformation.Title;
        // The previous table is disposed only after the grid has been bound to the new one, so the
        // grid is never left bound to a disposed table.
        var oldTable = summaryGridControl.DataSource as DataTable;
        summaryGridControl.DataSource = FillInformation.GetSummaryAsTable();
        oldTable?.Dispose();
    }

    public override void ClearFast()
    {
        base.ClearFast();
        titleLabel.Text = string.Empty;
        (summaryGridControl.DataSource as DataTable)?.Dispose();
        summaryGridControl.DataSource = null;
    }
}
