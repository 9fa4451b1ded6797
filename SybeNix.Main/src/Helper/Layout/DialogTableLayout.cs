/*
 * Sizes and arranges WinForms and DevExpress dialog content: label and field grids on a
 * TablePanel, footer rows of dialog buttons, and wrapping panels of selection buttons. Sizes are
 * kept as logical (96 DPI) values and converted with LogicalToDeviceUnits, and the conversion is
 * repeated on handle creation, DPI, font, text and appearance changes. Most helpers run an update
 * right away and post a second pass with BeginInvoke, so values that settle after the current
 * event are also applied. Flags captured in closures stop a layout callback from re-entering an
 * update already running. Form sizing reads the designer ClientSize and button Size from the
 * form's resources, with a fallback when they are missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper; // DialogTabChrome
using System.Windows.Forms;

namespace SybeNix.Main.Helper.Layout;

/// <summary>
/// Per-control state lives in closures captured by event handlers or in the SelectionActions weak
/// table; the class itself has no other fields.
/// </summary>
internal static class DialogTableLayout
{
    // Keeps the designer size as an unscaled floor and applies DPI after handle creation.
    internal static void KeepLogicalButtonMinimum(this SimpleButton button, Size logicalMinimum)
    {
        // Converts with the button's current DPI, so 75x28 becomes 150x56 at 200%; it assigns only
        // on change to avoid a needless relayout.
        void Update()
        {
            var offset = button.LogicalToDeviceUnits(logicalMinimum);
            if (button.MinimumSize != offset) button.MinimumSize = offset;
        }
        // DeviceDpi can change when the handle is created or the parent moves to another monitor,
        // so the conversion is repeated then; the check below covers a handle that already exists.
        button.HandleCreated += (_, _) => Update();
        button.DpiChangedAfterParent += (_, _) => Update();
        if (button.IsHandleCreated) Update();
    }

    internal static Size ResourceButtonSize(Type resourceType, Control button)
    {
        // Looks up the designer key "<Name>.Size"; a missing or non-Size value falls back to 75x28
        // logical.
        var value = new ComponentResourceManager(resourceType).GetObject(button.Name + ".Size");
        return value is Size size ? size : new Size(75, 28);
    }

    internal static Size ResourceClientSize(Type resourceType, Size fallback)
    {
        // "$this.ClientSize" is the designer key for the form's own client area.
        var value = new ComponentResourceManager(resourceType).GetObject("$this.ClientSize");
        return value is Size size ? size : fallback;
    }

    /// <summary>
    /// Sets column 0 to the widest label text, clamped between the device minimum and
    /// maximumFraction of the table width, plus 6 logical pixels. With minimum 0, text 120, width
    /// 500 and fraction 0.4, it gets min(120, 200) + 6 = 126. labels must be non-empty, since Max
    /// over an empty list throws.
    /// </summary>
    internal static void BindLabelColumn(
        TablePanel table,
        IReadOnlyList<Control> labels,
        int minimumLogical,
        double maximumFraction = 0.4)
    {
        // Setting the column width and calling PerformLayout raises SizeChanged again; this flag
        // turns that nested call into a no-op.
        var updating = false;
        // The factor is a single consistent horizontal text scale for this table, never a per-label padding.
        var factor = 1.0;
        // DPI at which factor was last measured; 0 forces a measurement on the first pass where a
        // label is laid out.
        var factorDpi = 0;
        void Update()
        {
            if (updating || table.IsDisposed || table.Columns.Count == 0) return;
            updating = true;
            try
            {
                // Ampersands are stripped because mnemonic markers take no width when drawn.
                var textWidth = labels.Max(label =>
                    TextRenderer.MeasureText(label.Text.Replace("&", string.Empty), label.Font, Size.Empty,
                        TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width);
                var minimum = table.LogicalToDeviceUnits(minimumLogical);
                var desired = Math.Min(Math.Max(minimum, textWidth),
                    Math.Max(minimum, (int)(table.ClientSize.Width * maximumFraction)))
                    + table.LogicalToDeviceUnits(6);
                var current = table.Columns[0].Width;
                // The factor is sampled once per DPI, and only once the first label is visible and
                // laid out. Because AddCell docks labels to fill their cell, the label's width
                // plus margin over the column's stored width shows how the table scales that
                // width.
                if (factorDpi != table.DeviceDpi && table.IsHandleCreated && table.Visible &&
                    labels[0].Visible && labels[0].Width > 1 && current > 0)
                {
                    var measured = (double)(labels[0].Width + labels[0].Margin.Horizontal) / current;
                    // A ratio below 0.5 or above 4 is not used as a scale and resets to 1.
                    factor = measured < 0.5 || measured > 4 ? 1.0 : measured;
                    factorDpi = table.DeviceDpi;
                }
                // Dividing cancels the table's scaling: with factor 1.5, desired 126 stores 84,
                // which renders at about 126.
                desired = (int)Math.Round(desired / factor);
                if (current != desired)
                {
                    table.Columns[0].Width = desired;
                    table.PerformLayout();
                }
            }
            finally { updating = false; }
        }
        var queued = false;
        // Runs at once, then queues at most one more update once a handle exists, so text, font or
        // visibility changes that settle later are measured again.
        void Schedule()
        {
            Update();
            if (queued || !table.IsHandleCreated || table.IsDisposed) return;
            queued = true;
            table.BeginInvoke(new System.Action(() => { queued = false; Update(); }));
        }
        // Resizing updates only synchronously, so it posts no message per size step.
        table.SizeChanged += (_, _) => Update();
        table.VisibleChanged += (_, _) => Schedule();
        table.FontChanged += (_, _) => Schedule();
        foreach (var label in labels)
        {
            label.TextChanged += (_, _) => Schedule();
            label.FontChanged += (_, _) => Schedule();
        }
        Update();
    }

    internal static Size ResourceClientDevice(Form form, Type resourceType, Size fallback)
    {
        return form.LogicalToDeviceUnits(ResourceClientSize(resourceType, fallback));
    }

    internal static Size ResourceMinimumOuter(Form form, Type resourceType, Size fallback)
    {
        var client = ResourceClientDevice(form, resourceType, fallback);
        return new Size(client.Width + form.Width - form.ClientSize.Width,
            client.Height + form.Height - form.ClientSize.Height);
    }

    // Apply the original client geometry after the saved DPI state. OnLoad still never grows a resized dialog.
    internal static void ApplyOriginalClient(Form form, Type resourceType, Size fallback, bool saved, Size restored)
    {
        // With saved state each dimension takes the larger value: restored 350x500 and original
        // 400x300 give 400x500.
        var original = ResourceClientDevice(form, resourceType, fallback);
        // Apply saved form placement before this geometry; AutoSize still grows for any wider measured content.
        form.ClientSize = saved
            ? new Size(Math.Max(restored.Width, original.Width), Math.Max(restored.Height, original.Height))
            : original;
    }

    internal static void ConfigureDialogTabFrames(Form form) => DialogTabChrome.Apply(form);

    /// <summary>
    /// Convenience overload with no cell margin.
    /// </summary>
    internal static void AddCell(TablePanel table, Control control, int row, int column) => AddCell(table, control, row, column, Padding.Empty);

    /// <summary>
    /// Places the control in a cell, docks it to fill, and clears size limits so stale constraints
    /// do not fight the cell size.
    /// </summary>
    internal static void AddCell(this TablePanel table, Control control, int row, int column, Padding margin)
    {
        table.Controls.Add(control);
        table.SetCell(control, row, column);
        control.Dock = DockStyle.Fill;
        control.Margin = margin;
        control.MinimumSize = control.MaximumSize = Size.Empty;
        // Tab order follows row-major order: row 2, column 1 in a two-column table gets 5.
        control.TabIndex = row * table.Columns.Count + column;
        if (control is LabelControl label)
        {
            // Labels grow vertically and wrap at the top, so KeepLabelHeightsCurrent can derive
            // row heights from their preferred heights.
            label.AutoSizeMode = LabelAutoSizeMode.Vertical;
            label.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            label.Appearance.TextOptions.VAlignment = VertAlignment.Top;
        }
        if (control is CheckEdit check)
        {
            check.Properties.AutoHeight = false;
            check.Properties.Appearance.Options.UseTextOptions = true;
            check.Properties.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            // Ensures only one posted measurement is pending per check box.
            var measurementQueued = false;
            void Schedule()
            {
                if (measurementQueued || check.IsDisposed || !check.IsHandleCreated) return;
                measurementQueued = true;
                check.BeginInvoke(new System.Action(() =>
                {
                    measurementQueued = false;
                    if (check.IsDisposed) return;
                    // After the posted measurement, the parent is laid out again so the row picks
                    // up the new fixed height.
                    MeasureCheckHeight(check);
                    check.Parent?.PerformLayout();
                }));
            }
            // Size and text changes are measured right away and again after posting; font,
            // appearance, handle and DPI changes are measured only in the posted pass.
            check.SizeChanged += (_, _) => { MeasureCheckHeight(check); Schedule(); };
            check.TextChanged += (_, _) => { MeasureCheckHeight(check); Schedule(); };
            check.FontChanged += (_, _) => Schedule();
            check.Properties.Appearance.Changed += (_, _) => Schedule();
            check.HandleCreated += (_, _) => Schedule();
            check.DpiChangedAfterParent += (_, _) => Schedule();
            MeasureCheckHeight(check);
        }
    }

    internal static void MeasureCheckHeight(CheckEdit check)
    {
        // LabelControl derives column heights from preferred heights. CheckEdit's raw control preferred height
        // does not follow CheckAlign/WordWrap, so give TableLayout a complete minimum and matching maximum.
        var available = Math.Max(1, check.ClientSize.Width - check.LogicalToDeviceUnits(24));
        var textHeight = TextRenderer.MeasureText(check.Text, check.Font, new Size(available, int.MaxValue),
            TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak).Height;
        // Height is the wrapped text plus 4 logical pixels, and at least 22. At 96 DPI with width
        // 224, text wraps in 200; two lines of 30 give 34.
        var desired = new Size(0, Math.Max(check.LogicalToDeviceUnits(22),
            textHeight + check.LogicalToDeviceUnits(4)));
        if (check.MinimumSize != desired) check.MinimumSize = desired;
        // Equal minimum and maximum heights pin the height while leaving the width free for the
        // cell.
        var maximum = new Size(int.MaxValue, desired.Height);
        if (check.MaximumSize != maximum) check.MaximumSize = maximum;
        if (check.Height != desired.Height) check.Height = desired.Height;
    }

    // Usage expressed as data rather than a TablePanel DSL.
    internal static void BuildLabelFieldGrid(TablePanel table, IReadOnlyList<(Control? Label, Control Field, int Height)> rows, double maximumLabelFraction = 0.4)
    {
        // Column 0 starts at an absolute 50, which BindLabelColumn replaces; column 1 takes the
        // remaining width. Each row's Height becomes the bottom margin of its cells, so it adds
        // space below the row.
        if (table.AutoSize) table.AutoSizeMode = AutoSizeMode.GrowAndShrink;

        table.Columns.Clear();
        table.Rows.Clear();
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 50));
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        // For an AutoSize table, its top and bottom padding move into the first row's top margin
        // and the last row's bottom margin.
        var outerPadding = table.AutoSize ? table.Padding : Padding.Empty;
        if (table.AutoSize) table.Padding = new Padding(outerPadding.Left, 0, outerPadding.Right, 0);
        for (var index = 0; index < rows.Count; index++)
        {
            // With padding top 10 and bottom 12, three rows of Height 6 give row 0 a top margin of
            // 10 and row 2 a bottom margin of 6 + 12 = 18.
            var top = index == 0 ? outerPadding.Top : 0;
            var height = rows[index].Height + (index == rows.Count - 1 ? outerPadding.Bottom : 0);
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            // Labels sit 3 pixels lower than their field; a row with no label leaves column 0
            // empty.
            if (rows[index].Label != null)
                AddCell(table, rows[index].Label!, index, 0, new Padding(0, top + 3, 0, height));
            AddCell(table, rows[index].Field, index, 1, new Padding(0, top, 0, height));
        }
        var labels = rows.Where(row => row.Label != null).Select(row => row.Label!).ToList();
        if (labels.Count > 0) BindLabelColumn(table, labels, 0, maximumLabelFraction);
        KeepLabelHeightsCurrent(table, labels);
    }

    /// <summary>
    /// Clearing MinimumSize first lets the restore and the designer size set a client area smaller
    /// than the old minimum. Saved state is detected only by a change in ClientSize across
    /// restoreState; if nothing changes, the designer size is applied exactly.
    /// </summary>
    internal static void LoadWithOriginalSize(Form form, Type resourceType, Size fallback, System.Action restoreState)
    {
        // The designer minimum spans all reflow widths. Raise it only after the original height is restored.
        form.MinimumSize = Size.Empty;
        var before = form.ClientSize;
        restoreState();
        var saved = form.ClientSize != before;
        ApplyOriginalClient(form, resourceType, fallback, saved, form.ClientSize);
        form.MinimumSize = ResourceMinimumOuter(form, resourceType, fallback);
    }

    /// <summary>
    /// Makes the button wide enough for its caption. With logical 75x28 and text 90 wide at 96 DPI,
    /// the minimum becomes 90 + 30 + 4 = 124 by 28. Updates run only after the handle exists.
    /// </summary>
    internal static void KeepCaptionVisible(this SimpleButton button, Size logicalMinimum)
    {
        var adjusting = false;
        void Update()
        {
            if (adjusting || button.IsDisposed || !button.IsHandleCreated) return;
            adjusting = true;
            try
            {
                var offset = button.LogicalToDeviceUnits(logicalMinimum);
                // The base minimum is set first so a minimum raised for earlier, longer text can
                // shrink back.
                button.MinimumSize = offset;
                var textWidth = TextRenderer.MeasureText(button.Text.Replace("&", string.Empty),
                    button.Appearance.Font, Size.Empty,
                    TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Width;
                // Stay wider than a DPI-changed designed AutoSize width; same-width assignment returns early.
                var grown = textWidth + button.LogicalToDeviceUnits(30) + 4;
                // When AutoSize has left the button wider than both its minimum and its preferred
                // width (capped at the grown width), toggling AutoSize makes it size itself again.
                if (button.AutoSize && button.Width > Math.Max(offset.Width,
                        Math.Min(button.GetPreferredSize(Size.Empty).Width, grown)))
                {
                    button.AutoSize = false;
                    button.AutoSize = true;
                }
                if (textWidth > offset.Width)
                    button.MinimumSize = new Size(textWidth + button.LogicalToDeviceUnits(30) + 4, offset.Height);
            }
            finally { adjusting = false; }
        }
        // Each scheduled event runs at once and, once a handle exists, posts one more update.
        void Schedule()
        {
            Update();
            if (button.IsHandleCreated) button.BeginInvoke(new System.Action(Update));
        }
        button.TextChanged += (_, _) => Schedule();
        button.FontChanged += (_, _) => Schedule();
        button.Appearance.Changed += (_, _) => Schedule();
        button.HandleCreated += (_, _) => Schedule();
        button.SizeChanged += (_, _) => Update();
    }

    internal static void AddSingleFooter(Form form, FormBottomPanel panel, SimpleButton primary, Type resourceType)
    {
        // Two columns: a stretching spacer and the primary button at the right.
        var table = CreateFooterTable(panel, new Padding(15), 2);
        AddCell(table, primary, 0, 1, Padding.Empty);
        primary.AutoSize = true;
        // Both helpers use the designer size: the first keeps it as a DPI-scaled minimum, and the
        // second widens it for long captions.
        KeepLogicalButtonMinimum(primary, ResourceButtonSize(resourceType, primary));
        KeepCaptionVisible(primary, ResourceButtonSize(resourceType, primary));
        form.AcceptButton = primary;
        ConfigureDialogTabFrames(form);
    }

    /// <summary>As below; with sizeGrip the form shows its size grip in the corner beside the buttons.</summary>
    internal static void AddFooter(Form form, FormBottomPanel panel, SimpleButton primary, SimpleButton cancel, bool sizeGrip, Type? resourceType, bool paddingOnPanel = false)
    {
        AddFooter(form, panel, primary, cancel, paddingOnPanel, resourceType);
        form.SizeGripStyle = sizeGrip ? SizeGripStyle.Show : SizeGripStyle.Hide;
    }

    /// <summary>As below; the name the clone dialog gives the padding flag (nullable only to tell the overloads apart).</summary>
    internal static void AddFooter(Form form, FormBottomPanel panel, SimpleButton primary, SimpleButton cancel, bool? useContentSizeInterpolation, Type? resourceType) =>
        AddFooter(form, panel, primary, cancel, useContentSizeInterpolation ?? false, resourceType);

    /// <summary>
    /// Three columns: a spacer pushing the primary and cancel buttons to the right. paddingOnPanel
    /// selects 15 all round with 6 spacing, otherwise 16 by 12 with 8 spacing; without resourceType
    /// the minimum is 75x28 logical.
    /// </summary>
    internal static void AddFooter(
        Form form,
        FormBottomPanel panel,
        SimpleButton primary,
        SimpleButton cancel,
        bool paddingOnPanel = false,
        Type? resourceType = null)
    {
        var table = CreateFooterTable(panel, paddingOnPanel ? new Padding(15) : new Padding(16, 12, 16, 12), 3);
        var spacing = paddingOnPanel ? 6 : 8;
        AddCell(table, primary, 0, 1, new Padding(spacing, 0, 0, 0));
        AddCell(table, cancel, 0, 2, new Padding(spacing, 0, 0, 0));
        foreach (var button in new[] { primary, cancel })
        {
            button.AutoSize = true;
            KeepLogicalButtonMinimum(button, resourceType == null ? new Size(75, 28) : ResourceButtonSize(resourceType, button));
        }
        // Clicking cancel then does not validate the focused control before the dialog closes.
        cancel.CausesValidation = false;
        form.AcceptButton = primary;
        form.CancelButton = cancel;
        ConfigureDialogTabFrames(form);
    }

    /// <summary>
    /// The panel docks to the bottom and shrinks to the table's height. The relative first column
    /// takes the spare width, and every other column sizes to its button.
    /// </summary>
    private static TablePanel CreateFooterTable(FormBottomPanel panel, Padding padding, int columns)
    {
        panel.Dock = DockStyle.Bottom;
        panel.Padding = padding;
        panel.CausesValidation = false;
        panel.TabIndex = 1;
        panel.AutoSize = true;
        panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        var table = new TablePanel { Name = "dialogActionsTablePanel", Dock = DockStyle.Top,
            AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = Padding.Empty,
            UseSkinIndents = false, CausesValidation = false, BackColor = Color.Transparent };
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100)); // leading spacer
        for (var index = 1; index < columns; index++)
            table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        panel.Controls.Add(table);
        return table;
    }

    /// <summary>
    /// params overload for passing labels one by one.
    /// </summary>
    internal static void KeepLabelHeightsCurrent(this TablePanel table, params Control[] labels) =>
        KeepLabelHeightsCurrent(table, (IReadOnlyList<Control>)labels);

    /// <summary>
    /// Pins each label's height to its preferred height at its current width. The last inputs are
    /// cached per label, so a label is measured again only when its width, text, font, DPI, padding
    /// or size limits differ.
    /// </summary>
    internal static void KeepLabelHeightsCurrent(
        TablePanel table,
        IReadOnlyList<Control> labels)
    {
        var measurements = new Dictionary<Control, (int Width, string Text, Font Font, int Dpi, Padding Padding, Size Minimum, Size Maximum)>();
        var fitting = false;
        var queued = false;
        void Fit()
        {
            // The Layout event raised by ResumeLayout or the follow-up layouts re-enters through
            // Schedule while fitting is set, and returns there, which prevents a loop.
            if (fitting || table.IsDisposed || table.Disposing) return;
            fitting = true;
            table.SuspendLayout();
            var changed = false;
            try
            {
                // Labels 1 pixel wide or less are skipped, as they have not been laid out yet.
                foreach (var label in labels.Where(label => !label.IsDisposed && label.Width > 1))
                {
                    var width = label.Width;
                    // A LabelControl draws with its appearance font, so that font is compared and
                    // cached rather than Control.Font.
                    var font = label is LabelControl control
                        ? control.Appearance.GetFont() : label.Font;
                    if (measurements.TryGetValue(label, out var measured)
                        && measured.Width == width && measured.Text == label.Text
                        && measured.Font.Equals(font) && measured.Dpi == label.DeviceDpi
                        && measured.Padding == label.Padding
                        && measured.Minimum == label.MinimumSize && measured.Maximum == label.MaximumSize)
                        continue;
                    var oldMinimum = label.MinimumSize;
                    var oldMaximum = label.MaximumSize;
                    // Limits are cleared before measuring so the previous pin does not clamp
                    // GetPreferredSize.
                    label.MaximumSize = label.MinimumSize = Size.Empty;
                    var preferred = label.GetPreferredSize(new Size(width, 0));
                    var minimum = new Size(0, preferred.Height);
                    var maximum = new Size(int.MaxValue, minimum.Height);
                    label.MinimumSize = minimum;
                    label.MaximumSize = maximum;
                    measurements[label] = (width, label.Text, font, label.DeviceDpi, label.Padding, minimum, maximum);
                    // Only a change in the applied limits triggers relayout of the table, its
                    // parent and the form.
                    changed |= oldMinimum != minimum || oldMaximum != maximum;
                }
            }
            finally
            {
                table.ResumeLayout(changed);
                if (changed)
                {
                    table.Parent?.PerformLayout();
                    table.FindForm()?.PerformLayout();
                }
                fitting = false;
            }
        }
        void Schedule()
        {
            if (fitting || table.IsDisposed || table.Disposing) return;
            Fit();
            if (queued || !table.IsHandleCreated || table.IsDisposed
                || table.Disposing) return;
            queued = true;
            table.BeginInvoke(new System.Action(() =>
            {
                // queued is cleared in finally, so a throw in Fit does not block later posts.
                try { Fit(); } finally { queued = false; }
            }));
        }
        table.Layout += (_, _) => Schedule();
        table.DpiChangedAfterParent += (_, _) => Schedule();
        foreach (var label in labels)
        {
            label.TextChanged += (_, _) => Schedule();
            label.FontChanged += (_, _) => Schedule();
            label.PaddingChanged += (_, _) => Schedule();
            if (label is LabelControl control)
                control.Appearance.Changed += (_, _) =>
                {
                    // Appearance changes other than the font can change the size, so the cache
                    // entry is dropped to force a new measurement.
                    measurements.Remove(label);
                    Schedule();
                };
        }
    }

    /// <summary>
    /// Holds one metrics object per button for the button's lifetime. GetValue creates it only
    /// once, so later calls neither add handlers again nor change the minimum.
    /// </summary>
    private static readonly ConditionalWeakTable<SimpleButton, SelectionActionMetrics>
        SelectionActions = new();

    /// <summary>
    /// Keeps a selection button's minimum at its DPI-scaled logical size or its caption size,
    /// whichever is larger.
    /// </summary>
    private sealed class SelectionActionMetrics
    {
        private readonly SimpleButton _button;
        private readonly Size _logicalMinimum;
        private bool _fitting;
        private bool _queued;

        internal SelectionActionMetrics(SimpleButton button, Size logicalMinimum)
        {
            _button = button;
            // The logical minimum is at least 75x28: a request of 60x32 becomes 75x32.
            _logicalMinimum = new Size(Math.Max(75, logicalMinimum.Width),
                Math.Max(28, logicalMinimum.Height));
            button.MaximumSize = Size.Empty;
            button.AutoSize = true;
            button.HandleCreated += (_, _) => FitSoon();
            button.DpiChangedAfterParent += (_, _) => FitSoon();
            button.FontChanged += (_, _) => FitSoon();
            button.TextChanged += (_, _) => FitSoon();
            button.Appearance.Changed += (_, _) => FitSoon();
        }

        internal void FitSoon()
        {
            // Does nothing until a handle exists; the HandleCreated handler then triggers the
            // first fit.
            if (_fitting || _button.IsDisposed || _button.Disposing || !_button.IsHandleCreated) return;
            // Apply synchronously: the caller's row SizeChanged may already have run, but the
            // shared height would otherwise come from the previous row size for one paint.
            Fit();
            // Text/caption-bar pressure can change after this event; retain exactly one correction.
            if (_queued) return;
            _queued = true;
            _button.BeginInvoke(new System.Action(() =>
            {
                try { Fit(); }
                finally { _queued = false; }
            }));
        }

        private void Fit()
        {
            if (_fitting || _button.IsDisposed || _button.Disposing) return;
            _fitting = true;
            try
            {
                // Width is at least the text plus 30 logical pixels and height the text plus 8.
                // Text 140x15 at 96 DPI with a 75x28 floor gives 170x28.
                var minimum = _button.LogicalToDeviceUnits(_logicalMinimum);
                var textWidth = TextRenderer.MeasureText(_button.Text.Replace("&", string.Empty),
                    _button.Appearance.GetFont(), Size.Empty,
                    TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
                minimum = new Size(Math.Max(minimum.Width, textWidth.Width + _button.LogicalToDeviceUnits(30)),
                    Math.Max(minimum.Height, textWidth.Height + _button.LogicalToDeviceUnits(8)));
                // 12 logical pixels of padding are set on each side on every fit, so the padding
                // follows DPI.
                var horizontalPadding = _button.LogicalToDeviceUnits(12);
                _button.Padding = new Padding(horizontalPadding, 0, horizontalPadding, 0);
                _button.MaximumSize = Size.Empty;
                var changedMinimum = _button.MinimumSize != minimum;
                if (changedMinimum) _button.MinimumSize = minimum;

                var preferred = _button.GetPreferredSize(Size.Empty);
                // FlowLayoutPanel's AutoSize is value-gated. A new DPI/minimum may already fit into the
                // counted client area, so force one AutoSize self-layout after applying that new minimum.
                if (_button.AutoSize && (changedMinimum || _button.Width > Math.Max(minimum.Width, preferred.Width)
                    || _button.Height > Math.Max(minimum.Height, preferred.Height)))
                {
                    _button.AutoSize = false;
                    _button.AutoSize = true;
                }
            }
            finally { _fitting = false; }
        }
    }

    /// <summary>
    /// Creates the metrics on the first call and fits; later calls only fit again and ignore
    /// logicalMinimum.
    /// </summary>
    internal static void ConfigureSelectionAction(this SimpleButton button, Size? logicalMinimum = null)
    {
        SelectionActions.GetValue(button, control =>
            new SelectionActionMetrics(control, logicalMinimum ?? new Size(75, 28))).FitSoon();
    }

    internal static FlowLayoutPanel CreateSelectionActions(string name, params SimpleButton[] buttons)
    {
        // Buttons flow left to right and wrap when the panel is narrow, and the panel grows and
        // shrinks with its content.
        var panel = new FlowLayoutPanel
        {
            Name = name,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            WrapContents = true,
            FlowDirection = FlowDirection.LeftToRight,
            Padding = Padding.Empty
        };
        foreach (var button in buttons)
        {
            panel.Controls.Add(button);
            button.Dock = DockStyle.None;
            button.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            // The right and bottom margins give 8 pixels between buttons and between wrapped
            // lines.
            button.Margin = new Padding(0, 0, 8, 8);
            // Called after the button is added to the panel.
            ConfigureSelectionAction(button);
        }
        return panel;
    }
}
