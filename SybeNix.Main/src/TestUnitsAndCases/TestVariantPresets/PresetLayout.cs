/*
 * Builds WinForms layouts from DevExpress TablePanels and standard panels. Content puts a
 * one-column table into a host, and the Row overloads append controls to it one row at a time.
 * Buttons are arranged in wrapping flows (Actions), in a left/right bar that stacks when it gets
 * too narrow (SplitActions), in right-aligned footers, or in vertical side panels that place a top
 * and a bottom stack themselves and resize the TablePanel column holding them. Buttons sized from
 * a resource type register a measuring callback in a weak table shared by Actions and FooterCore,
 * and RemeasureActions replays those callbacks across a control tree.
 */
using DevExpress.XtraEditors;
using DevExpress.Utils.Layout;
using ExtendedControlsLibrary.Specialized;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using SybeNix.Main.Helper.Layout;

namespace SybeNix.Main.TestUnitsAndCases.TestVariantPresets;

internal static partial class PresetLayout
{
    /// <summary>
    /// Creates the single-column table that the Row overloads append to. The one relative column of
    /// weight 100 gives each row's control the full width.
    /// </summary>
    internal static TablePanel Content(this Control host, string name, int padding = 16)
    {
        // The host's padding is cleared so the table's own padding is the only inset.
        host.Padding = Padding.Empty;
        var table = new TablePanel
        {
            Name = name,
            Dock = DockStyle.Fill,
            Padding = new Padding(padding),
            Margin = Padding.Empty,
        };
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        host.Controls.Add(table);
        // Bringing the table to the front of the z-order makes WinForms dock it last, so as a Fill
        // control it takes only the space left by the host's other docked children.
        table.BringToFront();
        return table;
    }

    internal static void Row(this TablePanel table, Control control, bool fill = false, int gap = 8)
    {
        // The new row's index is the current row count, so every call appends below the earlier
        // rows.
        var row = table.Rows.Count;
        // A fill row is relative with weight 100 and shares the leftover height with other
        // relative rows. Any other row is auto-sized; its weight of 1 is not used.
        table.Rows.Add(new TablePanelRow(fill ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.AutoSize, fill ? 100 : 1));
        DialogTableLayout.AddCell(table, control, row, 0, new Padding(0, 0, 0, gap));
    }

    /// <summary>
    /// Appends the control as a new row: a fill row takes the given share of the remaining height,
    /// any other row sizes to its content.
    /// </summary>
    internal static void Row(TablePanel table, Control control, bool? isFillRow, int heightPercent = 100)
    {
        var row = table.Rows.Count;
        // A null isFillRow is treated like false, so only an explicit true creates a relative row.
        var fill = isFillRow == true;
        table.Rows.Add(new TablePanelRow(fill ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.AutoSize, fill ? heightPercent : 1));
        DialogTableLayout.AddCell(table, control, row, 0, new Padding(0, 0, 0, 8));
    }

    /// <summary>
    /// Appends the control as a new row with space above it: an auto-height row sizes to its content,
    /// any other row keeps the control's own height.
    /// </summary>
    internal static void Row(TablePanel table, Control control, bool autoHeight, int spacingBefore, int gap = 8)
    {
        var row = table.Rows.Count;
        // The absolute height is fixed from the control's height at the time of the call. For
        // example, a 24-pixel control with spacingBefore 12 and gap 8 gets a 44-pixel row, and the
        // row does not follow later size changes.
        table.Rows.Add(autoHeight ? new TablePanelRow(TablePanelEntityStyle.AutoSize, 1) : new TablePanelRow(TablePanelEntityStyle.Absolute, control.Height + spacingBefore + gap));
        DialogTableLayout.AddCell(table, control, row, 0, new Padding(0, spacingBefore, 0, gap));
    }

    /// <summary>
    /// Without a resource type, each button auto-sizes with a fixed logical minimum. Each button is
    /// also its own measuring group.
    /// </summary>
    internal static FlowLayoutPanel Actions(string name, params SimpleButton[] buttons)
        => Actions(name, null, buttons);

    /// <summary>
    /// The same buttons are both placed and measured as one group.
    /// </summary>
    internal static FlowLayoutPanel Actions(string name, Type resourceType, params SimpleButton[] buttons)
        => Actions(name, resourceType, buttons, buttons);

    /// <summary>
    /// Places buttons in a wrapping, auto-sizing flow. Buttons are measured against group, which
    /// can hold buttons from other flows, so SplitActions can size both halves together.
    /// </summary>
    internal static FlowLayoutPanel Actions(string name, Type resourceType, SimpleButton[] buttons, SimpleButton[] group)
    {
        var flow = new FlowLayoutPanel
        {
            Name = name,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            WrapContents = true,
            FlowDirection = FlowDirection.LeftToRight,
        };
        foreach (var button in buttons)
        {
            flow.Controls.Add(button);
            button.Dock = DockStyle.None;
            button.Anchor = AnchorStyles.None;
            // Auto-size is used only without a resource type. With a resource type, the group
            // measurement sets the sizes.
            button.AutoSize = resourceType == null;
            button.Margin = resourceType == null ? new Padding(0, 0, 8, 8) : new Padding(0, 0, 6, 8);
            // Measuring again once the handle exists and after DPI changes keeps logical sizes
            // converted with the button's current DPI.
            button.HandleCreated += (_, _) => Measure();
            button.DpiChangedAfterParent += (_, _) => Measure();
            if (resourceType != null)
            {
                button.TextChanged += (_, _) => Measure();
                button.FontChanged += (_, _) => Measure();
                button.Appearance.Changed += (_, _) => Measure();
                // Only resource-sized buttons are registered here, so RemeasureActions replays
                // only their measurement.
                Measurers.AddOrUpdate(button, Measure);
            }
            // The first measurement runs before the flow has a parent. The handle-created event
            // repeats it once the button is placed in its final tree.
            Measure();

            // Local function that captures the current loop button, so each button's handlers
            // measure that button or its group.
            void Measure()
            {
                if (resourceType != null)
                {
                    // With a resource type, any change to one button measures the whole group
                    // again, so buttons in a group stay sized together.
                    MeasureResourceGroup(group, resourceType);
                    return;
                }
                // This line is reached only when resourceType is null, so the minimum is 75x28
                // logical units and the vertical padding is 4.
                button.MinimumSize = button.LogicalToDeviceUnits(resourceType == null
                    ? new Size(75, 28)
                    : DialogTableLayout.ResourceButtonSize(resourceType, button));
                var resourcePadding = resourceType == null ? 4 : 0;
                button.Padding = new Padding(
                    button.LogicalToDeviceUnits(12),
                    button.LogicalToDeviceUnits(resourcePadding),
                    button.LogicalToDeviceUnits(12),
                    button.LogicalToDeviceUnits(resourcePadding));
            }
        }
        return flow;
    }

    /// <summary>
    /// A weak table lets buttons be collected without being held alive by their measuring
    /// callbacks. AddOrUpdate replaces any callback registered earlier for the same button.
    /// </summary>
    private static readonly ConditionalWeakTable<SimpleButton, Action> Measurers = new();

    /// <summary>
    /// Walks every descendant of root, but not root itself, and runs the callback registered for
    /// each SimpleButton found. Buttons without a registration are skipped.
    /// </summary>
    internal static void RemeasureActions(this Control root)
    {
        foreach (var button in root.Controls.OfType<Control>().SelectMany(Flatten).OfType<SimpleButton>())
            if (Measurers.TryGetValue(button, out var measure)) measure();
    }

    /// <summary>
    /// Returns the control followed by all its descendants in depth-first pre-order, evaluated
    /// lazily.
    /// </summary>
    private static IEnumerable<Control> Flatten(Control control)
        => new[] { control }.Concat(control.Controls.OfType<Control>().SelectMany(Flatten));

    private static void MeasureResourceGroup(SimpleButton[] group, Type resourceType)
    {
        // Measures the whole group with a right margin of 6. The bottom margin is 0 when the
        // group's first button sits inside a FormBottomPanel and 8 otherwise.
        ResourceButtonSizes.MeasureGroup(
            resourceType,
            group,
            true,
            new Padding(0, 0, 6, IsFooterAction(group[0]) ? 0 : 8),
            false);
    }

    internal sealed partial class SideActionsPanel : Panel
    {
        /// <summary>
        /// Buttons in this array are laid out top-down from the panel's top edge.
        /// </summary>
        private readonly SimpleButton[] _top;
        /// <summary>
        /// Buttons in this array are laid out upward from the panel's bottom edge, keeping their
        /// array order from top to bottom.
        /// </summary>
        private readonly SimpleButton[] _bottom;

        public SideActionsPanel(string name, SimpleButton[] top, SimpleButton[] bottom)
        {
            Name = name;
            Dock = DockStyle.Fill;
            Margin = new Padding(0, 0, 1, 0);
            Padding = Padding.Empty;
            _top = top;
            _bottom = bottom;
            foreach (var button in top.Concat(bottom))
            {
                Controls.Add(button);
                button.Dock = DockStyle.None;
                button.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                button.AutoSize = false;
                button.MinimumSize = button.LogicalToDeviceUnits(new Size(75, 28));
                button.Padding = new Padding(
                    button.LogicalToDeviceUnits(12),
                    0,
                    button.LogicalToDeviceUnits(12),
                    0);
                // Layout runs again once a button's handle exists, since text measurement and DPI
                // scaling depend on it.
                button.HandleCreated += (_, _) => PerformLayout();
            }
        }

        private int Gap => LogicalToDeviceUnits(6);
        /// <summary>
        /// Takes the widest button, using the larger of its minimum width and its text width.
        /// Ampersands are removed before measuring, and padding plus 4 logical units are added. At
        /// 96 DPI, a 50-pixel text with 24 pixels of padding gives 78, which beats the 75 minimum.
        /// </summary>
        private int ButtonWidth => _top.Concat(_bottom).Max(button => Math.Max(
            button.MinimumSize.Width,
            TextRenderer.MeasureText(button.Text.Replace("&", string.Empty), button.Font, Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width
                + button.Padding.Horizontal + LogicalToDeviceUnits(4)));
        /// <summary>
        /// Takes the largest of the minimum height, 28 logical units, and the font height at the
        /// button's DPI plus vertical padding and 8 logical units. For example, a 16-pixel font
        /// with no vertical padding gives 24, so the result is 28.
        /// </summary>
        private static int ButtonHeight(SimpleButton button)
        {
            var textHeight = (int)Math.Ceiling(button.Font.GetHeight(button.DeviceDpi));
            return Math.Max(button.MinimumSize.Height, Math.Max(button.LogicalToDeviceUnits(28), textHeight + button.Padding.Vertical + button.LogicalToDeviceUnits(8)));
        }
        public int ColumnWidth => ButtonWidth;

        public override Size GetPreferredSize(Size proposedSize)
        {
            var heights = _top.Concat(_bottom).Select(ButtonHeight).ToArray();
            // The height stacks all buttons with one gap between neighbours. For example, three
            // 28-pixel buttons at 96 DPI give 84 + 2·6 = 96. The Max keeps the gap count at zero
            // for an empty panel.
            return new Size(ButtonWidth, heights.Sum() + Math.Max(0, heights.Length - 1) * Gap);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // A minimum width of 1 keeps the bounds positive while the panel is collapsed.
            var width = Math.Max(1, ClientSize.Width);
            var y = 0;
            foreach (var button in _top)
            {
                var height = ButtonHeight(button);
                button.SetBounds(0, y, width, height);
                y += height + Gap;
            }
            // The bottom stack starts at the client bottom and is placed in reverse, so the last
            // button touches the bottom edge.
            y = ClientSize.Height;
            foreach (var button in _bottom.AsEnumerable().Reverse())
            {
                var height = ButtonHeight(button);
                y -= height;
                button.SetBounds(0, y, width, height);
                y -= Gap;
            }
            // Runs after placing the buttons, so the column is resized to the width these buttons
            // need.
            FitParentColumn();
        }


        private void FitParentColumn()
        {
            // Resizing only applies inside a TablePanel. A handle is needed for the BeginInvoke
            // below.
            if (!(Parent is TablePanel table) || !IsHandleCreated) return;
            var column = table.Columns[table.GetColumn(this)];
            // The 1-pixel right margin is included on both sides of the comparison.
            var wanted = ColumnWidth + Margin.Horizontal;
            var actual = Width + Margin.Horizontal;
            var fixedWidth = column.Style == TablePanelEntityStyle.Absolute;
            // An absolute column already within 0–2 pixels above the needed width is left alone.
            // This tolerance stops rounding from setting the width and laying out again on every
            // pass.
            if (fixedWidth && actual >= wanted && actual <= wanted + 2) return;
            // When the column is absolute, the ratio of pixels actually received to the column's
            // stored width converts the pixel target into the column's own unit. For example, a
            // stored 60 that yields 90 pixels gives a scale of 1.5, so a wanted 120 becomes a
            // stored 80.
            var scale = fixedWidth && column.Width > 0 && Width > 0 ? (double)actual / column.Width : 1;
            column.Style = TablePanelEntityStyle.Absolute;
            column.Width = (float)Math.Max(1, Math.Ceiling(wanted / scale));
            // The table relayout is posted rather than run here, so it happens after the current
            // layout pass instead of inside it.
            BeginInvoke(new Action(() =>
            {
                if (!IsDisposed && table.IsHandleCreated)
                    table.PerformLayout();
            }));
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Button sizes depend on the font, so the buttons are placed again.
            PerformLayout();
        }
    }


    internal sealed partial class VariantActionsPanel : Panel
    {
        private readonly SimpleButton[] _top;
        private readonly SimpleButton[] _bottom;
        /// <summary>
        /// Stores extra space above each button, in logical units. Values are converted to pixels
        /// when read, so DPI changes apply.
        /// </summary>
        private readonly Dictionary<SimpleButton, int> _gapBefore = new();
        /// <summary>
        /// Stores each button's minimum size in logical units. Button.MinimumSize is cleared, and
        /// the minimum is applied in this panel's own size calculations.
        /// </summary>
        private readonly Dictionary<SimpleButton, Size> _logicalMinimum = new();
        /// <summary>
        /// Holds the widest preferred width seen during layout. It only grows until a text or font
        /// change resets it to 0.
        /// </summary>
        private int _observedWidth;

        public VariantActionsPanel(string name, SimpleButton[] top, SimpleButton[] bottom, Type resourceType = null)
        {
            Name = name; Dock = DockStyle.Fill; Margin = new Padding(0, 0, 1, 0); Padding = Padding.Empty;
            _top = top; _bottom = bottom;
            foreach (var button in top.Concat(bottom))
            {
                _logicalMinimum[button] = resourceType == null ? new Size(75, 28) : DialogTableLayout.ResourceButtonSize(resourceType, button);
                Controls.Add(button);
                button.Dock = DockStyle.None; button.AutoSize = false;
                // Bottom buttons anchor to the bottom and top buttons to the top. Left plus right
                // anchoring stretches them to the panel width.
                button.Anchor = (bottom.Contains(button) ? AnchorStyles.Bottom : AnchorStyles.Top)
                    | AnchorStyles.Left | AnchorStyles.Right;
                button.MinimumSize = Size.Empty;
                // Resetting the observed width lets the column shrink after new text. The parent's
                // layout runs as well, so the column width is recomputed.
                button.TextChanged += (_, _) => { _observedWidth = 0; PerformLayout(); Parent?.PerformLayout(); };
                button.FontChanged += (_, _) => { _observedWidth = 0; PerformLayout(); Parent?.PerformLayout(); };
                button.HandleCreated += (_, _) => PerformLayout();
            }
        }
        private Size MinimumOf(SimpleButton button)
            => _logicalMinimum.TryGetValue(button, out var minimum) ? minimum : new Size(75, 28);
        private int Gap => LogicalToDeviceUnits(6);
        /// <summary>
        /// A button without a stored gap gets no extra space.
        /// </summary>
        private int GapBefore(SimpleButton button) => _gapBefore.TryGetValue(button, out var gap) ? LogicalToDeviceUnits(gap) : 0;
        private int HorizontalPadding => LogicalToDeviceUnits(12);
        /// <summary>
        /// Records the logical space above a button, in either stack, and returns the panel for
        /// chaining. The gap takes effect at the next layout pass.
        /// </summary>
        public VariantActionsPanel WithGapBefore(SimpleButton button, int logical)
        {
            _gapBefore[button] = logical;
            return this;
        }

        /// <summary>
        /// Assigns padding and clears the minimum only when they differ, so calls from every layout
        /// pass and width query don't set unchanged properties again.
        /// </summary>
        private void ApplyPadding()
        {
            foreach (var button in _top.Concat(_bottom))
            {
                var padding = new Padding(HorizontalPadding, 0, HorizontalPadding, 0);
                if (button.Padding != padding)
                    button.Padding = padding;
                if (button.MinimumSize != Size.Empty)
                    button.MinimumSize = Size.Empty;
            }
        }

        private int ButtonWidth
        {
            get
            {
                // Padding is refreshed first so each button's preferred size reflects the current
                // DPI.
                ApplyPadding();
                // Each button contributes the largest of four values: its scaled minimum width,
                // its preferred width plus 6 logical units, the observed width, and its text width
                // plus 28 logical units. At 96 DPI, a 75 minimum, a preferred width of 70 and text
                // 40 give max(75, 76, 0, 68) = 76.
                return _top.Concat(_bottom).Max(button => Math.Max(Math.Max(
                Math.Max(LogicalToDeviceUnits(MinimumOf(button).Width),
                    button.GetPreferredSize(Size.Empty).Width + LogicalToDeviceUnits(6)),
                _observedWidth),
            TextRenderer.MeasureText(button.Text.Replace("&", string.Empty), button.Font, Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width + 2 * HorizontalPadding + LogicalToDeviceUnits(4)));
            }
        }
        private int ButtonHeight(SimpleButton button)
        {
            var textHeight = (int)Math.Ceiling(button.Font.GetHeight(button.DeviceDpi));
            // Unlike the side panel, the vertical padding isn't added, since ApplyPadding always
            // sets it to 0.
            return Math.Max(LogicalToDeviceUnits(MinimumOf(button).Height), Math.Max(LogicalToDeviceUnits(28), textHeight + LogicalToDeviceUnits(8)));
        }
        public int ColumnWidth => ButtonWidth;

        public override Size GetPreferredSize(Size proposedSize)
        {
            var heights = _top.Concat(_bottom).Select(ButtonHeight).ToArray();
            return new Size(
                ButtonWidth,
                heights.Sum() + Math.Max(0, heights.Length - 1) * Gap
                    + _top.Concat(_bottom).Sum(GapBefore));
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            ApplyPadding();
            var width = Math.Max(1, ClientSize.Width);
            var y = 0;
            foreach (var button in _top)
            {
                var height = ButtonHeight(button);
                // The extra gap is added before the top button is placed, so it opens space above
                // that button.
                y += GapBefore(button);
                button.SetBounds(0, y, width, height);
                y += height + Gap;
            }
            y = ClientSize.Height;
            foreach (var button in _bottom.AsEnumerable().Reverse())
            {
                var height = ButtonHeight(button);
                y -= height;
                button.SetBounds(0, y, width, height);
                // For bottom buttons placed upward, subtracting the gap after placing a button
                // leaves the space above it.
                y -= Gap + GapBefore(button);
            }
            // Preferred widths are read after placement. If any of them grows, the observed width
            // rises and a deferred layout of the panel and its parent follows. Because the value
            // only grows, these repeated passes stop once the width is stable.
            var observed = _top.Concat(_bottom).Max(button => button.GetPreferredSize(Size.Empty).Width);
            if (observed > _observedWidth)
            {
                _observedWidth = observed;
                // BeginInvoke needs a handle. Without one, the larger width is only stored and is
                // used at the next layout.
                if (IsHandleCreated)
                    BeginInvoke(new Action(() =>
                    {
                        if (!IsDisposed)
                        {
                            PerformLayout();
                            Parent?.PerformLayout();
                        }
                    }));
            }
            FitParentColumn();
        }

        private void FitParentColumn()
        {
            if (!(Parent is TablePanel table) || !IsHandleCreated) return;
            var column = table.Columns[table.GetColumn(this)];
            var wanted = ColumnWidth + Margin.Horizontal;
            var actual = Width + Margin.Horizontal;
            var fixedWidth = column.Style == TablePanelEntityStyle.Absolute;
            if (fixedWidth && actual >= wanted && actual <= wanted + 2) return;
            var scale = fixedWidth && column.Width > 0 && Width > 0 ? (double)actual / column.Width : 1;
            column.Style = TablePanelEntityStyle.Absolute;
            column.Width = (float)Math.Max(1, Math.Ceiling(wanted / scale));
            BeginInvoke(new Action(() =>
            {
                if (!IsDisposed && table.IsHandleCreated)
                    table.PerformLayout();
            }));
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // A new font can make buttons narrower, so the observed width is reset before layout.
            _observedWidth = 0;
            PerformLayout();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Bottom buttons are positioned from the client height, so a size change has to place
            // them again.
            PerformLayout();
        }
    }
    internal static SideActionsPanel SideActions(string name, SimpleButton[] top, SimpleButton[] bottom)
        => new(name, top, bottom);
    /// <summary>
    /// Gives a side panel with an empty bottom stack.
    /// </summary>
    internal static SideActionsPanel SideActions(string name, SimpleButton[] top)
        => new(name, top, Array.Empty<SimpleButton>());
    internal static VariantActionsPanel VariantActions(string name, SimpleButton[] top, SimpleButton[] bottom, Type resourceType = null)
        => new(name, top, bottom, resourceType);

    internal static void RefreshSideActions(TablePanel parent, SideActionsPanel actions)
    {
        // The panel lays out first, which can resize its column; the parent then lays out with
        // that new column width.
        actions.PerformLayout();
        parent.PerformLayout();
    }


    /// <summary>
    /// Builds a three-column bar: an auto-sized left flow, a percent filler that pushes the right
    /// flow to the far edge, and an auto-sized right flow. All buttons form one measuring group, so
    /// both halves size together.
    /// </summary>
    internal static TableLayoutPanel SplitActions(string name, SimpleButton[] left, SimpleButton[] right, Type resourceType = null)
    {
        var bar = new TableLayoutPanel
        {
            Name = name, Dock = DockStyle.Fill, AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink, ColumnCount = 3, RowCount = 1, Margin = Padding.Empty
        };
        bar.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        bar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        bar.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        bar.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        var all = left.Concat(right).ToArray();
        var leftFlow = Actions(name + "Left", resourceType, left, all);
        var rightFlow = Actions(name + "Right", resourceType, right, all);
        leftFlow.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        rightFlow.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        leftFlow.Margin = Padding.Empty;
        rightFlow.Margin = Padding.Empty;
        leftFlow.WrapContents = false;
        rightFlow.WrapContents = false;
        leftFlow.TabIndex = 0;
        rightFlow.TabIndex = 1;
        bar.Controls.Add(leftFlow, 0, 0);
        bar.Controls.Add(rightFlow, 2, 0);
        // A second auto-size row exists from the start, ready for the stacked mode where the right
        // flow moves below the left.
        bar.RowCount = 2;
        bar.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        var stacked = false;
        // Stacks the bar when both flows plus 12 logical units of spacing don't fit the parent's
        // client width minus its padding and the bar's margin. For example, 180 + 150 + 12 = 342
        // against 300 available stacks the bar. It does nothing without a parent or left buttons.
        void Fit()
        {
            var parent = bar.Parent;
            if (parent == null || leftFlow.Controls.Count == 0) return;
            var available = parent.ClientSize.Width - parent.Padding.Horizontal - bar.Margin.Horizontal;
            var needed = leftFlow.GetPreferredSize(Size.Empty).Width + rightFlow.GetPreferredSize(Size.Empty).Width
                + leftFlow.LogicalToDeviceUnits(12);
            // The check reads as (needed > available) == stacked: it returns when the current mode
            // already matches, so cell positions are only changed on a switch.
            if (available <= 0 || needed > available == stacked) return;
            stacked = needed > available;
            // In stacked mode, the right flow spans all three columns of the second row. Its right
            // anchor keeps it at the right edge.
            bar.SetCellPosition(rightFlow, stacked ? new(0, 1) : new(2, 0));
            bar.SetColumnSpan(rightFlow, stacked ? 3 : 1);
        }
        EventHandler onSizeChanged = (_, _) => Fit();
        // Each new parent's size changes are subscribed, so the bar switches modes when the
        // container is resized.
        bar.ParentChanged += (_, _) =>
        {
            if (bar.Parent != null) bar.Parent.SizeChanged += onSizeChanged;
            Fit();
        };
        leftFlow.SizeChanged += (_, _) => Fit();
        rightFlow.SizeChanged += (_, _) => Fit();
        return bar;
    }


    internal static void SplitFooter(Control footer, SimpleButton[] left, SimpleButton[] right, Type resourceType = null)
    {
        footer.Dock = DockStyle.Bottom;
        footer.Padding = Padding.Empty;
        footer.CausesValidation = false;
        footer.TabIndex = 1;

        // Content creates the footer table with no padding. The footer host is configured only
        // afterwards, because Content clears the host's padding.
        var bottom = Content(footer, "presetFooterTablePanel", 0);
        ConfigureFooterHost(footer);
        // Docking the table to the top with auto-size makes it as tall as its content, not the
        // whole footer.
        bottom.Dock = DockStyle.Top;
        bottom.AutoSize = true;
        bottom.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        bottom.Padding = Padding.Empty;
        // A gap of 0 leaves no space under the last row of the footer.
        Row(bottom, SplitActions("presetFooterActions", left, right, resourceType), gap: 0);
        bottom.PerformLayout();
    }

    internal static void Footer(this Control footer, Type resourceType, params SimpleButton[] buttons)
        => FooterCore(footer, resourceType, buttons);
    internal static void Footer(Control footer, params SimpleButton[] buttons)
        => FooterCore(footer, null, buttons);
    /// <summary>
    /// Lines buttons up at the right of a footer. Column 0, created by Content, is a relative
    /// spacer that pushes the auto-sized button columns to the right.
    /// </summary>
    private static void FooterCore(Control footer, Type resourceType, SimpleButton[] buttons)
    {
        footer.Dock = DockStyle.Bottom;
        footer.Padding = Padding.Empty;
        footer.CausesValidation = false;
        footer.TabIndex = 1;
        var bottom = Content(footer, "presetFooterTablePanel", 0);
        ConfigureFooterHost(footer);
        bottom.Dock = DockStyle.Top;
        bottom.AutoSize = true;
        bottom.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        // Skin indents are off, so only the cells' 6-pixel left padding spaces the buttons.
        bottom.UseSkinIndents = false;
        bottom.Padding = Padding.Empty;
        bottom.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        var column = 1;
        // Buttons are placed in reverse into columns 1..n, so the first array button ends up
        // rightmost. For example, [OK, Cancel] puts Cancel in column 1 and OK in column 2.
        foreach (var button in buttons.AsEnumerable().Reverse())
        {
            bottom.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            DialogTableLayout.AddCell(bottom, button, 0, column++, new Padding(6, 0, 0, 0));
            button.Dock = DockStyle.Top;
            // Tab order follows the array order, not the reversed visual order.
            button.TabIndex = Array.IndexOf(buttons, button);
            button.AutoSize = true;
            if (resourceType == null)
            {
                DialogTableLayout.KeepLogicalButtonMinimum(button, new Size(75, 28));
                button.Padding = new Padding(
                    button.LogicalToDeviceUnits(12),
                    button.LogicalToDeviceUnits(4),
                    button.LogicalToDeviceUnits(12),
                    button.LogicalToDeviceUnits(4));
            }
        }
        if (resourceType != null)
        {
            // One shared measuring action is bound for the whole set and registered for every
            // button, so RemeasureActions can rerun it. AutoSize is set again after binding.
            var measure = ResourceButtonSizes.Bind(resourceType, buttons, true, false);
            foreach (var button in buttons)
            {
                Measurers.AddOrUpdate(button, measure);
                button.AutoSize = true;
            }
        }
        bottom.PerformLayout();
    }

    private static void ConfigureFooterHost(Control footer)
    {
        // Only Panel hosts grow and shrink with the footer table and get 12 pixels of padding.
        // Other hosts keep their size and the padding cleared earlier.
        if (footer is Panel panel)
        {
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.Padding = new Padding(12);
        }
    }

    /// <summary>
    /// Looks up the ancestor chain for a FormBottomPanel. A match removes the bottom margin under
    /// grouped resource buttons.
    /// </summary>
    private static bool IsFooterAction(Control control)
    {
        for (var parent = control.Parent; parent != null; parent = parent.Parent)
            if (parent is FormBottomPanel)
                return true;
        return false;
    }

    internal static FlowLayoutPanel SelectionActions(string name, params SimpleButton[] buttons)
        => DialogTableLayout.CreateSelectionActions(name, buttons);
}
