/*
 * Arranges the controls created in InitializeComponent into a table-based layout, and keeps their
 * sizes correct as captions, fonts and DPI change. InitializeBugFieldLayout runs from the
 * constructor after InitializeComponent. Through BugTrackerSettingsFormLayout it moves
 * label/editor pairs into a TablePanel inside panel1, and nests a small height table, a wrapping
 * flow of three check boxes and a two-label heading in it. UpdateOptionSizes sizes each check box
 * by measuring its caption. UpdateBugFieldMetrics reapplies device-scaled minimum sizes at build
 * time, at Load and on every DPI change.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomSpinEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Layout;

namespace SybeNix.Main.BugTracker.Settings;

public partial class ConfigureBugEnteringFieldInfoEditForm
{
    /// <summary>
    /// Re-entrancy guard for UpdateOptionSizes. Resizing a check box can resize the flow panel, and
    /// the flow panel's SizeChanged handler calls UpdateOptionSizes again.
    /// </summary>
    private bool optionSizesUpdating;
    private TablePanel bugFieldTablePanel = null!;
    /// <summary>
    /// Kept as a field so that UpdateBugFieldMetrics can rescale its first column after a DPI
    /// change.
    /// </summary>
    private TablePanel bugFieldHeightTablePanel = null!;
    /// <summary>
    /// UpdateOptionSizes reads its width. It is null until InitializeBugFieldLayout builds it, and
    /// UpdateOptionSizes checks for that.
    /// </summary>
    private FlowLayoutPanel bugFieldChecksFlow = null!;

    #region Methods

    private void InitializeBugFieldLayout()
    {
        bugFieldTablePanel = BugTrackerSettingsFormLayout.Content(panel1, "bugFieldTablePanel", true);
        BugTrackerSettingsFormLayout.InsertLabelColumn(bugFieldTablePanel);
        BugTrackerSettingsFormLayout.Field(bugFieldTablePanel, label7, nameTextBox, 6, 3);
        BugTrackerSettingsFormLayout.Field(bugFieldTablePanel, label1, typeComboBox, 17, 3);
        BugTrackerSettingsFormLayout.Field(bugFieldTablePanel, label8, fieldComboBox, 5, 3);

        // Height row: the spin edit sits in a fixed 48-unit column and label3 in the relative
        // column to its right. The whole table is then placed as the single editor beside label2.
        var heightRows = bugFieldHeightTablePanel = new TablePanel
        {
            Name = "bugFieldHeightTablePanel",
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = Padding.Empty,
        };
        heightRows.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 48f));
        heightRows.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
        heightRows.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        DialogTableLayout.AddCell(heightRows, lineHeightControl, 0, 0, new Padding(0, 0, 6, 0));
        DialogTableLayout.AddCell(heightRows, label3, 0, 1, new Padding(0, 3, 0, 0));
        BugTrackerSettingsFormLayout.Field(bugFieldTablePanel, label2, heightRows, 4, 3);

        var checkRows = bugFieldChecksFlow = new FlowLayoutPanel
        {
            Name = "bugFieldChecksFlow",
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            WrapContents = true,
            Padding = Padding.Empty,
            Margin = Padding.Empty,
        };
        // Each check box gives up auto width and auto height so that UpdateOptionSizes can set its
        // size. Its caption wraps, with text and glyph both top-aligned. Every event that can
        // change the caption's measured size triggers a resize.
        foreach (var checkBox in new[] { readOnlyCheckBox, visibleCheckBox, inputRequiredCheckEdit })
        {
            checkRows.Controls.Add(checkBox);
            checkBox.Dock = DockStyle.None;
            checkBox.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            checkBox.Margin = new Padding(0, 0, 6, 0);
            checkBox.MinimumSize = checkBox.MaximumSize = System.Drawing.Size.Empty;
            checkBox.Properties.AutoWidth = false;
            checkBox.Properties.AutoHeight = false;
            checkBox.Properties.GlyphVerticalAlignment = DevExpress.Utils.VertAlignment.Top;
            checkBox.Properties.Appearance.Options.UseTextOptions = true;
            checkBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            checkBox.Properties.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            checkBox.TextChanged += (_, _) => UpdateOptionSizes();
            checkBox.FontChanged += (_, _) => UpdateOptionSizes();
            checkBox.HandleCreated += (_, _) => UpdateOptionSizes();
            checkBox.DpiChangedAfterParent += (_, _) => UpdateOptionSizes();
        }
        checkRows.SizeChanged += (_, _) => UpdateOptionSizes();
        // The flow gets its own auto-sized row after the current last row. It goes in column 1,
        // with 18 units of bottom padding above the default value field.
        var row = bugFieldTablePanel.Rows.Count;
        bugFieldTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        DialogTableLayout.AddCell(bugFieldTablePanel, checkRows, row, 1, new Padding(0, 0, 0, 18));
        BugTrackerSettingsFormLayout.Field(bugFieldTablePanel, label4, defaultValueTextBox, 6, 3);

        // The heading table stacks label5 and label6 in one auto-sized column, so together they
        // act as the single label cell for the list values editor. Both labels stop auto-sizing so
        // that their text wraps.
        var valuesHeading = new TablePanel
        {
            Name = "bugFieldListHeadingTablePanel",
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = Padding.Empty,
        };
        valuesHeading.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        BugTrackerSettingsFormLayout.Row(valuesHeading, label5, false, 0);
        BugTrackerSettingsFormLayout.Row(valuesHeading, label6, false, 0);
        foreach (var label in new[] { label5, label6 })
        {
            label.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            label.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        }
        BugTrackerSettingsFormLayout.Field(bugFieldTablePanel, valuesHeading, listValuesTextBox, 0, 3);
        BugTrackerSettingsFormLayout.Row(bugFieldTablePanel, fillListValuesHyperLinkEdit, false, 6);
        // Spanning two columns gives the link the full table width instead of a single cell.
        bugFieldTablePanel.SetColumnSpan(fillListValuesHyperLinkEdit, 2);
        BugTrackerSettingsFormLayout.Finish(
            this,
            formBottomPanel1,
            buttonOK,
            buttonCancel,
            new System.Drawing.Size(461, 436),
            new System.Drawing.Size(477, 474));
        BugTrackerSettingsFormLayout.FollowVisibility(fillListValuesHyperLinkEdit);
        // Applies the scaled sizes once now; Load and OnDpiChanged apply them again.
        UpdateBugFieldMetrics();
        ActiveControl = nameTextBox;
    }

    private void UpdateOptionSizes()
    {
        // Skips nested calls, and calls made before the flow panel exists or has a width, because
        // every measurement below depends on that width.
        if (optionSizesUpdating || bugFieldChecksFlow == null || bugFieldChecksFlow.ClientSize.Width <= 0)
        {
            return;
        }

        optionSizesUpdating = true;
        try
        {
            // The gap reserves room for the glyph and spacing. Available width subtracts the
            // 6-unit right margin that each check box has. At 96 DPI with a 300-pixel flow,
            // available is 294.
            var gap = LogicalToDeviceUnits(24);
            var available = bugFieldChecksFlow.ClientSize.Width - LogicalToDeviceUnits(6);
            foreach (var checkBox in new[] { readOnlyCheckBox, visibleCheckBox, inputRequiredCheckEdit })
            {
                var unwrappedWidth = TextRenderer.MeasureText(
                    checkBox.Text,
                    checkBox.Font,
                    new System.Drawing.Size(int.MaxValue, int.MaxValue),
                    TextFormatFlags.NoPrefix).Width;
                // Width is the caption width plus the gap, capped at the available width but never
                // below two gaps. With available at 294, a caption 100 wide gives 124, one 400
                // wide gives 294, and one 10 wide gives 48.
                var width = Math.Max(gap * 2, Math.Min(unwrappedWidth + gap, available));
                // Height is measured with wrapping at the width left for text, so a capped caption
                // grows taller rather than being clipped. The result is at least 21 units.
                var textHeight = TextRenderer.MeasureText(
                    checkBox.Text,
                    checkBox.Font,
                    new System.Drawing.Size(Math.Max(1, width - gap), int.MaxValue),
                    TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak).Height;
                var size = new System.Drawing.Size(width, Math.Max(LogicalToDeviceUnits(21), textHeight + LogicalToDeviceUnits(4)));
                // Assigns only when the size differs, so that an unchanged result starts no new
                // layout pass.
                if (checkBox.Size != size)
                {
                    checkBox.Size = size;
                }
            }
        }
        finally
        {
            optionSizesUpdating = false;
        }
    }

    private void UpdateBugFieldMetrics()
    {
        // Sizes are given in logical units and converted to the current DPI. Each memo edit gets
        // equal minimum and maximum heights, which fixes its height while its width stays free.
        MinimumSize = LogicalToDeviceUnits(new System.Drawing.Size(477, 474));
        bugFieldHeightTablePanel.Columns[0].Width = LogicalToDeviceUnits(48);
        defaultValueTextBox.MinimumSize = new System.Drawing.Size(0, LogicalToDeviceUnits(86));
        defaultValueTextBox.MaximumSize = new System.Drawing.Size(int.MaxValue, defaultValueTextBox.MinimumSize.Height);
        listValuesTextBox.MinimumSize = new System.Drawing.Size(0, LogicalToDeviceUnits(91));
        listValuesTextBox.MaximumSize = new System.Drawing.Size(int.MaxValue, listValuesTextBox.MinimumSize.Height);
    }

    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        // The base handling runs first, and the scaled metrics are then recomputed.
        base.OnDpiChanged(e);
        UpdateBugFieldMetrics();
    }

    #endregion
}
