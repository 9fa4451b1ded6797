using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Layout;

namespace SybeNix.Main.BugTracker;

/// <summary>Footers of the bug-tracker dialogs, handed on to <see cref="DialogTableLayout"/>.</summary>
internal static class BugTrackerWorkflowLayout
{
    /// <summary>OK and Cancel at the right; an optional note fills the spare width at the left.</summary>
    internal static void Footer(Form form, FormBottomPanel panel, SimpleButton primary, SimpleButton cancel, Type resourceType, Control? note = null)
    {
        DialogTableLayout.AddFooter(form, panel, primary, cancel, true, resourceType);
        if (note == null) return;
        DialogTableLayout.AddCell(FooterTable(panel)!, note, 0, 0, Padding.Empty);
        if (note is LabelControl label)
        {
            label.Appearance.TextOptions.VAlignment = VertAlignment.Center;
        }
    }

    internal static void SingleFooter(Form form, FormBottomPanel panel, SimpleButton primary, Type resourceType) =>
        DialogTableLayout.AddSingleFooter(form, panel, primary, resourceType);

    /// <summary>
    /// Width the footer needs to show its buttons: their widths and margins plus the panel's padding.
    /// A note wraps in the spare column, so it adds nothing.
    /// </summary>
    internal static int FooterWidth(FormBottomPanel panel)
    {
        var table = FooterTable(panel);
        var width = panel.Padding.Horizontal;
        if (table == null) return width;
        width += table.Padding.Horizontal;
        foreach (Control control in table.Controls)
        {
            if (control is LabelControl) continue;
            width += Math.Max(control.GetPreferredSize(System.Drawing.Size.Empty).Width, control.MinimumSize.Width) + control.Margin.Horizontal;
        }
        return width;
    }

    private static TablePanel? FooterTable(FormBottomPanel panel) =>
        panel.Controls.OfType<TablePanel>().LastOrDefault();
}
