using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using SybeNix.Main.BugTracker.Settings;

namespace SybeNix.Main.BugTracker;

/// <summary>The bug-tracker screens' names for <see cref="BugTrackerSettingsFormLayout"/>.</summary>
internal static class BugTrackerSettingsLayout
{
    internal static TablePanel Content(Control panel, string name, bool stretchRows = false) =>
        BugTrackerSettingsFormLayout.Content(panel, name, growContent: stretchRows);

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
