using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraCharts;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;

namespace SybeNix.Main.Main.RightArea.Dashboard.Common;

/// <summary>
/// The layout the dashboards share: a header row with the title and its button, white groups,
/// spacing and fonts scaled to the dashboard's DPI and font.
/// </summary>
public static class DashboardLayout
{
    private const int OuterSpacing = 12;

    /// <summary>
    /// Puts title and button into one table in the header panel (title stretched, button sized to
    /// its content) and returns that table.
    /// </summary>
    public static TablePanel ConfigureHeader(TableLayoutPanel outer, Panel header, Control title, Control button)
    {
        var table = new TablePanel { Dock = DockStyle.Fill, Margin = System.Windows.Forms.Padding.Empty };
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 0));
        table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
        header.SuspendLayout();
        header.Controls.Remove(title);
        header.Controls.Remove(button);
        table.Controls.Add(title);
        table.Controls.Add(button);
        table.SetCell(title, 0, 0);
        table.SetCell(button, 0, 1);
        header.Controls.Add(table);
        header.ResumeLayout(true);
        outer.PerformLayout();
        return table;
    }

    /// <summary>Groups show their contents on white, without borders.</summary>
    public static void ConfigureWhiteGroupContents(params LayoutControlGroup[] groups)
    {
        foreach (LayoutControlGroup group in groups)
        {
            group.GroupBordersVisible = false;
            foreach (BaseLayoutItem item in group.Items)
            {
                if (item is LayoutControlItem { Control: not null } controlItem)
                {
                    controlItem.Control.BackColor = Color.White;
                }
            }
        }
    }

    /// <summary>The summary grid is a read-only list of name and value, without headers.</summary>
    public static void ConfigureSummary(GridControl grid, GridView view)
    {
        grid.BackColor = Color.White;
        view.OptionsView.ShowColumnHeaders = false;
        view.OptionsView.ShowIndicator = false;
        view.OptionsBehavior.Editable = false;
    }

    public static void ConfigureChartTheme(ChartControl chart)
    {
        chart.BackColor = Color.White;
        chart.BorderOptions.Visibility = DevExpress.Utils.DefaultBoolean.False;
    }

    /// <summary>The chart's labels take the dashboard's font, a little smaller on small charts.</summary>
    public static void ApplyChartMetrics(ChartControl chart, Font font)
    {
        bool small = Math.Min(chart.Width, chart.Height) < font.Height * 12;
        Font labelFont = small ? new Font(font.FontFamily, Math.Max(6f, font.Size - 1f), font.Style) : font;
        chart.Font = font;
        foreach (Series series in chart.Series)
        {
            series.Label.Font = labelFont;
        }
        chart.Invalidate();
    }

    public static void ApplyOuterSpacing(Control owner, TableLayoutPanel panel)
    {
        int spacing = owner.LogicalToDeviceUnits(OuterSpacing);
        panel.Padding = new System.Windows.Forms.Padding(spacing);
    }

    /// <summary>Gives the owner's font to each control and to the rows and headers of each grid view.</summary>
    public static void ApplyFont(Control owner, params object[] targets)
    {
        Font font = owner.Font;
        foreach (object target in targets)
        {
            switch (target)
            {
                case Control control:
                    control.Font = font;
                    break;
                case GridView view:
                    view.Appearance.Row.Font = font;
                    view.Appearance.HeaderPanel.Font = font;
                    view.Appearance.GroupRow.Font = font;
                    break;
            }
        }
    }
}
