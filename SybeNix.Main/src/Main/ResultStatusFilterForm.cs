/*
 * Shows a modal dialog where the user checks which test result statuses a filter keeps, and
 * returns the choice through Selection. The constructor fills the list through AddStatus, which
 * keeps _ids in step with the list rows so row i stands for _ids[i]. Row 0 is the no-result entry
 * with id 0. OnShown fits the window to the screen and DPI. Closing with OK runs
 * ValidateSelection, which keeps the dialog open while more than 128 definition ids are checked.
 */
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary.Skinning.CustomForm;
using System.Resources;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.Main.Main;

internal sealed class ResultStatusFilterForm : MyXtraForm
{
    /// <summary>
    /// Rows appear in the same order as _ids; Selection relies on that order to map checked rows
    /// back to ids.
    /// </summary>
    private readonly CheckedListBoxControl _statuses = new()
    {
        Dock = DockStyle.Fill,
        CheckOnClick = true,
        HorizontalScrollbar = true,
    };
    /// <summary>
    /// Parallel to the list rows; the entry 0 marks the no-result row and never becomes a
    /// definition id.
    /// </summary>
    private readonly List<int> _ids = new();
    /// <summary>
    /// Copied from the incoming filter, cleared by any check change or by Reset, and handed back
    /// through Selection.
    /// </summary>
    private bool _hasInvalidSelection;
    private readonly LabelControl _description = new()
    {
        AutoSizeMode = LabelAutoSizeMode.Vertical,
        Dock = DockStyle.Top,
    };
    private readonly ExtendedControlsLibrary.Specialized.FormBottomPanel _footer = new()
    {
        Dock = DockStyle.Bottom,
        AutoSize = true,
        AutoSizeMode = AutoSizeMode.GrowAndShrink,
    };
    private readonly TableLayoutPanel _content = new()
    {
        Dock = DockStyle.Fill,
        Padding = new Padding(16),
        RowCount = 2,
        ColumnCount = 1,
    };

    internal ResultStatusFilterForm(
        IEnumerable<TestResult> definitions,
        ResultStatusFilter selection)
    {
        SuspendLayout();
        Text = ResultStatusFilterText.Get("Title");
        StartPosition = FormStartPosition.CenterParent;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(560, 440);
        ShowInTaskbar = false;
        ShowIcon = false;
        MinimizeBox = MaximizeBox = false;
        _content.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        _content.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        _content.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        _description.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        _hasInvalidSelection = selection.HasInvalidSelection;
        _description.Text = ResultStatusFilterText.Get(_hasInvalidSelection
            ? "InvalidSelectionDescription"
            : "Description");
        _description.Margin = new Padding(0, 0, 0, 16);
        _statuses.Margin = Padding.Empty;
        _content.Controls.Add(_description, 0, 0);
        _content.Controls.Add(_statuses, 0, 1);
        // Added first so that it sits at index 0, which Selection reads directly as
        // IncludeNoResult.
        AddStatus(0, ResultStatusFilterText.Get("NoResult"), selection.IncludeNoResult);
        // Ids of zero or below are skipped so that no definition shares the no-result row's id 0;
        // Selection drops them anyway.
        foreach (TestResult definition in definitions.Where(item => item.ID > 0))
        {
            AddStatus(
                definition.ID,
                definition.Name,
                selection.ResultDefinitionIds.Contains(definition.ID));
        }

        // Selected ids with no matching definition still get a checked row, so applying without
        // changes keeps them; for example, a selection {3, 9} with a definition only for 3 adds a
        // row for 9 with the MissingDefinition caption.
        foreach (int id in selection.ResultDefinitionIds.Where(id => !_ids.Contains(id)))
        {
            AddStatus(
                id,
                string.Format(ResultStatusFilterText.Get("MissingDefinition"), id),
                true);
        }

        TablePanel footer = new()
        {
            Dock = DockStyle.Top,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = Padding.Empty,
            UseSkinIndents = false,
        };
        // Reset goes in column 0, the relative column 1 takes the spare width, and Cancel and
        // Apply share the right edge.
        footer.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        footer.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        footer.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        footer.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        footer.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        SimpleButton apply = new()
        {
            Text = ResultStatusFilterText.Get("Apply"),
            DialogResult = DialogResult.OK,
            AutoSize = true,
        };
        SimpleButton cancel = new()
        {
            Text = ResultStatusFilterText.Get("Cancel"),
            DialogResult = DialogResult.Cancel,
            AutoSize = true,
        };
        SimpleButton reset = new()
        {
            Text = ResultStatusFilterText.Get("Reset"),
            AutoSize = true,
        };
        // Unchecks every row, including rows for missing definitions, and drops the
        // invalid-selection notice.
        reset.Click += (_, _) =>
        {
            for (var index = 0; index < _statuses.ItemCount; index++)
                _statuses.SetItemChecked(index, false);
            _hasInvalidSelection = false;
            _description.Text = ResultStatusFilterText.Get("Description");
        };
        DialogTableLayout.AddCell(footer, reset, 0, 0, Padding.Empty);
        DialogTableLayout.AddCell(footer, cancel, 0, 2, new Padding(0, 0, 8, 0));
        DialogTableLayout.AddCell(footer, apply, 0, 3, Padding.Empty);
        foreach (SimpleButton button in new[] { reset, cancel, apply })
            DialogTableLayout.KeepLogicalButtonMinimum(button, new Size(85, 28));
        _footer.Controls.Add(footer);
        Controls.Add(_content);
        Controls.Add(_footer);
        AcceptButton = apply;
        CancelButton = cancel;
        _statuses.AccessibleName = Text;
        // Any toggle clears the invalid flag and restores the plain description, which also
        // removes a TooManyDefinitions message.
        _statuses.ItemCheck += (_, _) =>
        {
            _hasInvalidSelection = false;
            _description.Text = ResultStatusFilterText.Get("Description");
        };
        // Only OK is validated; Cancel or the close box always closes the dialog.
        FormClosing += (_, args) =>
        {
            if (DialogResult == DialogResult.OK && !ValidateSelection())
                args.Cancel = true;
        };
        ResumeLayout(false);
    }

    /// <summary>
    /// Recomputes the sizes in device units once the form is on screen, leaving a margin of 48
    /// logical pixels inside the screen's working area.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        Rectangle workingArea = Screen.FromControl(this).WorkingArea;
        // The border and title bar, so that client limits can be turned into whole-window limits.
        Size frameSize = Size - ClientSize;
        Size maxClient = new(
            workingArea.Width - LogicalToDeviceUnits(48) - frameSize.Width,
            workingArea.Height - LogicalToDeviceUnits(48) - frameSize.Height);
        ClientSize = new Size(
            Math.Min(LogicalToDeviceUnits(560), maxClient.Width),
            LogicalToDeviceUnits(440));
        // Rows are at least 28 logical pixels tall, or the font height plus 10 if that is larger.
        _statuses.ItemHeight = Math.Max(LogicalToDeviceUnits(28), Font.Height + LogicalToDeviceUnits(10));
        foreach (SimpleButton button in _footer.Controls[0].Controls.OfType<SimpleButton>())
            button.Padding = new Padding(
                LogicalToDeviceUnits(12),
                0,
                LogicalToDeviceUnits(12),
                0);
        // Lays the form out first so that the description and footer heights reflect the final
        // width before they are measured.
        _footer.NormalizeFooterLayout();
        PerformLayout();
        // Room for at least five rows; at 96 DPI with a row height of 28, three items give 5 * 28
        // + 20 = 160.
        int preferredListHeight = Math.Max(5, _statuses.ItemCount) * _statuses.ItemHeight
            + LogicalToDeviceUnits(20);
        int preferredHeight = _content.Padding.Vertical
            + _description.Height
            + _description.Margin.Bottom
            + preferredListHeight
            + _footer.Height;
        // The height is at least 360 logical pixels and never taller than the available client
        // area.
        ClientSize = new Size(
            ClientSize.Width,
            Math.Min(Math.Max(LogicalToDeviceUnits(360), preferredHeight), maxClient.Height));
        // The minimum size is capped to fit the screen and then widened by the frame.
        MinimumSize = new Size(
            Math.Min(LogicalToDeviceUnits(420), maxClient.Width) + frameSize.Width,
            Math.Min(LogicalToDeviceUnits(320), maxClient.Height) + frameSize.Height);
        CenterToParent();
    }

    /// <summary>
    /// The only way rows are added, which keeps _ids and the list items the same length and order.
    /// </summary>
    private void AddStatus(int id, string caption, bool selected)
    {
        _ids.Add(id);
        _statuses.Items.Add(caption, selected);
    }

    /// <summary>
    /// Builds a new filter on each read by pairing each id with its row index and keeping checked
    /// rows whose id is above 0.
    /// </summary>
    internal ResultStatusFilter Selection =>
        new()
        {
            IncludeNoResult = _statuses.GetItemChecked(0),
            HasInvalidSelection = _hasInvalidSelection,
            ResultDefinitionIds = _ids
                .Select((id, index) => (id, index))
                .Where(item => item.id > 0 && _statuses.GetItemChecked(item.index))
                .Select(item => item.id)
                .ToArray(),
        };

    /// <summary>
    /// Returns false to cancel the close, after showing the limit in the description and moving
    /// focus to the list.
    /// </summary>
    private bool ValidateSelection()
    {
        if (Selection.ResultDefinitionIds.Length <= 128)
            return true;

        _description.Text = string.Format(
            ResultStatusFilterText.Get("TooManyDefinitions"),
            128);
        _statuses.Focus();
        return false;
    }
}
