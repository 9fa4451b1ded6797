using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.BugTracker.Settings;

namespace SybeNix.Main.BugTracker;

/// <summary>The bug-tracker screens' names for <see cref="BugTrackerSettingsFormLayout"/>.</summary>
internal static class BugTrackerSettingsLayout
{
    internal static TablePanel Content(Control panel, string name, bool stretchRows = false) =>
        BugTrackerSettingsFormLayout.Content(panel, name, scroll: stretchRows);

    internal static void Row(TablePanel table, Control control, bool stretchRow = false, int bottomSpacing = 6) =>
        BugTrackerSettingsFormLayout.Row(table, control, fill: stretchRow, bottom: bottomSpacing);

    internal static void Field(TablePanel table, Control label, Control editor, int bottomSpacing = 6) =>
        BugTrackerSettingsFormLayout.Field(table, label, editor, bottom: bottomSpacing);

    internal static FlowLayoutPanel Actions(string name, params SimpleButton[] buttons) =>
        BugTrackerSettingsFormLayout.Actions(name, buttons);

    internal static void FollowVisibility(Control control) => BugTrackerSettingsFormLayout.FollowVisibility(control);

    /// <summary>Bottom edge of the table's content plus its parent's vertical padding.</summary>
    internal static int ContentBottom(TablePanel table) =>
        table.Top + table.Height + (table.Parent?.Padding.Vertical ?? 0);
}

/// <summary>
/// The forms' other call shapes of <see cref="BugTrackerSettingsFormLayout"/>: a row with space above its control,
/// and the content, the action column and the finish step by the names the field-list form gives their arguments.
/// </summary>
internal static class BugTrackerSettingsFormLayoutCallShapes
{
    extension(BugTrackerSettingsFormLayout)
    {
        internal static TablePanel Content(Control panel, string name, bool growContent) =>
            BugTrackerSettingsFormLayout.Content(panel, name, scroll: growContent);

        internal static void Row(TablePanel table, Control control, int topSpace) =>
            BugTrackerSettingsFormLayout.Row(table, control, withTopMargin: true, topMargin: topSpace);

        /// <summary>A row whose control gets the top margin only when asked for.</summary>
        internal static void Row(TablePanel table, Control control, bool withTopMargin, int topMargin)
        {
            int row = table.Rows.Count;
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 1));
            DialogTableLayout.AddCell(table, control, row, 0, new Padding(0, withTopMargin ? topMargin : 0, 0, 0));
        }

        internal static TablePanel ActionColumn(string name, SimpleButton[] topButtons, SimpleButton[] bottomButtons) =>
            BugTrackerSettingsFormLayout.ActionColumn(name, topButtons, bottomButtons);

        internal static void Finish<T>(T form, FormBottomPanel footer, SimpleButton primary, SimpleButton cancel, Size minimumClientSize, Size minimumFormSize) where T : Form =>
            BugTrackerSettingsFormLayout.Finish(form, footer, primary, cancel, minimumClientSize, minimumFormSize);
    }
}
