/*
 * Gives each tab page a padding of 16 logical units, scaled to DPI, and removes spacing from the
 * content just inside it, so the page padding is the only inset. Apply walks a control tree,
 * skipping user controls, and attaches one PageBoundary per tab page through a weak table. Each
 * boundary reapplies on handle creation, DPI change and padding change. SuppliesInset tells a
 * caller whether an enclosing page already provides that inset.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTab;

namespace SybeNix.Main.Helper.Layout;

internal static class DialogTabContent
{
    private sealed class PageBoundary
    {
        private readonly XtraTabPage _page;
        /// <summary>
        /// Blocks re-entry from the PaddingChanged event that Apply itself raises.
        /// </summary>
        private bool _applying;

        internal PageBoundary(XtraTabPage page)
        {
            _page = page;
            page.HandleCreated += Changed;
            page.DpiChangedAfterParent += Changed;
            page.PaddingChanged += Changed;
        }

        private void Changed(object? sender, EventArgs e)
        {
            Apply();
        }

        internal void Apply()
        {
            if (_applying || _page.IsDisposed || _page.Disposing)
            {
                return;
            }

            _applying = true;
            try
            {
                var expected = new Padding(_page.LogicalToDeviceUnits(16));
                if (_page.Padding != expected)
                {
                    _page.Padding = expected;
                }

                foreach (Control child in _page.Controls)
                {
                    NormalizeBoundaryContent(child);
                }
            }
            finally
            {
                _applying = false;
            }
        }
    }

    private static readonly ConditionalWeakTable<XtraTabPage, PageBoundary> Boundaries = new();

    internal static void Apply(Control root)
    {
        if (root.IsDisposed || root.Disposing)
        {
            return;
        }

        if (root is XtraTabPage page)
        {
            // GetValue creates and subscribes a boundary only the first time it sees a page, so
            // repeated Apply calls add no duplicate handlers.
            Boundaries.GetValue(page, value => new PageBoundary(value)).Apply();
            return;
        }

        foreach (Control child in root.Controls)
        {
            if (child is UserControl)
            {
                continue;
            }

            Apply(child);
        }
    }

    internal static bool SuppliesInset(Control owner)
    {
        // Walks outward from the owner. The result is true only when the first tab page reached
        // has a registered boundary, and every container before it is unpadded, borderless, and
        // neither a user control nor a group control.
        for (var container = owner.Parent; container is not null; container = container.Parent)
        {
            if (container is XtraTabPage page)
            {
                return Boundaries.TryGetValue(page, out _);
            }

            if (container is UserControl or GroupControl || container.Padding != Padding.Empty)
            {
                return false;
            }

            if (container is PanelControl panel && panel.BorderStyle != BorderStyles.NoBorder)
            {
                return false;
            }
        }

        return false;
    }

    private static void NormalizeBoundaryContent(Control content)
    {
        if (content is TablePanel table)
        {
            table.UseSkinIndents = false;
            table.Padding = Padding.Empty;
            TrimBoundaryCellMargins(table);
            foreach (Control child in table.Controls)
            {
                HostedContentPadding.Refresh(child);
            }

            return;
        }

        if (content is UserControl)
        {
            HostedContentPadding.Refresh(content);
            return;
        }

        // Only bare wrappers are passed through: an exact Panel or XtraScrollableControl, or a
        // borderless PanelControl. A wrapper must have a single child, and that child is
        // normalized recursively.
        var wrapper = content.GetType() == typeof(Panel) ||
                      content.GetType() == typeof(XtraScrollableControl) ||
                      (content is PanelControl panel && panel.BorderStyle == BorderStyles.NoBorder);
        if (wrapper && content.Controls.Count == 1)
        {
            content.Padding = Padding.Empty;
            NormalizeBoundaryContent(content.Controls[0]);
        }
    }

    private static void TrimBoundaryCellMargins(TablePanel table)
    {
        // A table with no rows or columns has no cell edges to trim.
        if (table.Rows.Count == 0 || table.Columns.Count == 0)
        {
            return;
        }

        var controls = table.Controls.Cast<Control>().ToArray();
        // This is the smallest top margin in row 0. For example, top margins of 6 and 10 become 0
        // and 4, so the topmost control meets the edge and the others keep their relative offset.
        var topContentInset = controls.Where(controlItem => table.GetRow(controlItem) == 0).Select(controlItem => controlItem.Margin.Top).DefaultIfEmpty().Min();
        foreach (var control in controls)
        {
            var margin = control.Margin;
            if (table.GetColumn(control) == 0)
            {
                margin.Left = 0;
            }

            // A span that reaches the last column or row counts as an edge, so spanning controls
            // lose their outer margin as well.
            if (table.GetColumn(control) + table.GetColumnSpan(control) >= table.Columns.Count)
            {
                margin.Right = 0;
            }

            if (table.GetRow(control) == 0)
            {
                margin.Top -= topContentInset;
            }

            if (table.GetRow(control) + table.GetRowSpan(control) >= table.Rows.Count)
            {
                margin.Bottom = 0;
            }

            control.Margin = margin;
        }
    }
}
