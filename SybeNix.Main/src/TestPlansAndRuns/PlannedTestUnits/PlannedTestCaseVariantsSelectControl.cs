/*
 * Shows the variants of a planned test case in a combo box, next to a label, inside a two-column
 * table panel. Initialize turns the variants into wrapper items and picks an index: the given
 * variant if there is one, otherwise a stored index. It swaps the items in with the combo's change
 * handler muted, and puts the old items back if anything throws. A user change raises
 * SelectedIndexChanging and then SelectedIndexChanged, and a throwing handler reverts the combo.
 * When the owning form closes, the current index is stored so a later Initialize without a variant
 * can restore it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomUserControl;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using System.ComponentModel.Design;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestUnits;

public class PlannedTestCaseVariantsSelectControl : ExtendedUserControlBase
{
    /// <summary>
    /// While true, variantsComboBox_SelectedIndexChanged returns at once; it is set around
    /// programmatic item swaps and rollbacks so these raise no events.
    /// </summary>
    private bool _ignoreSelectedIndexChanged = false;
    /// <summary>
    /// Only suppresses SelectedIndexChanging; SelectedIndexChanged is still raised during
    /// Initialize.
    /// </summary>
    private bool _isInitializing = false;
    /// <summary>
    /// Index committed after the last successful change; the getter reads it during
    /// SelectedIndexChanging, and the handler restores it when a subscriber throws.
    /// </summary>
    private int _previousSelectedIndex = -1;
    /// <summary>
    /// True only while SelectedIndexChanging subscribers run; it makes the getter report the old
    /// variant and the setter throw.
    /// </summary>
    private bool _isChangingEvent;
    private PlannedTestCase _plannedTestCase;
    private TablePanel plannedVariantTablePanel;
    private MyLabelControl label1;
    private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit variantsComboBox;
    /// <summary>
    /// Form whose FormClosing is hooked to store the selection; tracked so the handler can be
    /// removed when the parent changes or the control is disposed.
    /// </summary>
    private Form? _selectionOwner;

    public PlannedTestCaseVariantsSelectControl()
    {
        InitializeComponent();
        InitializePlannedVariantLayout();
    }

    public void Initialize(PlannedTestCase testCase, PlannedTestCaseVariant variantToSelect)
    {
        ArgumentNullException.ThrowIfNull(testCase);

        var items = ReadPlannedVariants(testCase).Select((variant, index) => new CbiWrapper
        {
            Tag = variant,
            Text = ReadPlannedVariantName(variant, index)
        }).ToArray();

        // Without a variant, the stored index is read with fallback 0, or -1 when there are no
        // items; with a variant, it is matched by ID and not by reference.
        int desired = DBObjectBase.IsNullOrEmpty(variantToSelect)
            ? ConvertHelper.ToInt32(ReadPlannedVariantSelection(items.Length == 0 ? -1 : 0))
            : Array.FindIndex(items, item => item.Tag.ID == variantToSelect.ID);
        // Example: three items and a stored index of 5 give 2; a given variant that is not found
        // gives -1 from FindIndex, which clamps to 0; no items give -1.
        desired = items.Length == 0 ? -1 : Math.Clamp(desired, 0, items.Length - 1);

        // Snapshot of items, index and test case so the catch block can restore the control
        // exactly.
        object[] previousItems = variantsComboBox.Properties.Items.Cast<object>().ToArray();
        int previousIndex = variantsComboBox.SelectedIndex;
        PlannedTestCase previousTestCase = _plannedTestCase;
        PlannedTestCaseVariant previousVariant = SelectedPlannedTestCaseVariant;

        _isInitializing = true;
        try
        {
            // The swap mutes the handler, so it is called by hand below only when the selected
            // variant object differs; since _isInitializing is set, only SelectedIndexChanged
            // reaches subscribers.
            ReplacePlannedVariantItems(items, desired);
            _plannedTestCase = testCase;

            if (!ReferenceEquals(previousVariant, SelectedPlannedTestCaseVariant))
            {
                variantsComboBox_SelectedIndexChanged(this, EventArgs.Empty);
            }

            // Needed when the handler was not called, so the index used by the getter and by
            // rollback matches the new items.
            _previousSelectedIndex = variantsComboBox.SelectedIndex;
        }
        catch (Exception)
        {
            ReplacePlannedVariantItems(previousItems, previousIndex);
            _previousSelectedIndex = previousIndex;
            _plannedTestCase = previousTestCase;
            throw;
        }
        finally
        {
            _isInitializing = false;
        }
    }

    /// <summary>
    /// Clear, AddRange and the index set would each fire SelectedIndexChanged; the flag drops those
    /// calls, and BeginUpdate/EndUpdate batch the list changes.
    /// </summary>
    private void ReplacePlannedVariantItems(object[] items, int index)
    {
        _ignoreSelectedIndexChanged = true;
        variantsComboBox.Properties.Items.BeginUpdate();
        try
        {
            variantsComboBox.Properties.Items.Clear();
            variantsComboBox.Properties.Items.AddRange(items);
            variantsComboBox.SelectedIndex = index;
        }
        finally
        {
            variantsComboBox.Properties.Items.EndUpdate();
            _ignoreSelectedIndexChanged = false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Removes the FormClosing subscription so the form no longer calls into this disposed
            // control.
            DetachPlannedVariantOwner();
        }

        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region auto generated code
    private System.ComponentModel.IContainer components = null;
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlannedTestCaseVariantsSelectControl));
        this.label1 = new MyLabelControl();
        this.variantsComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
        ((System.ComponentModel.ISupportInitialize)(this.variantsComboBox.Properties)).BeginInit();
        this.SuspendLayout();
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
        this.label1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label1.Appearance.GradientMode")));
        this.label1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label1.Appearance.Image")));
        this.label1.ExplicitCustomImage = null;
        this.label1.Name = "label1";
        // 
        // variantsComboBox
        // 
        resources.ApplyResources(this.variantsComboBox, "variantsComboBox");
        this.variantsComboBox.Name = "variantsComboBox";
        this.variantsComboBox.Properties.AccessibleDescription = resources.GetString("variantsComboBox.Properties.AccessibleDescription");
        this.variantsComboBox.Properties.AccessibleName = resources.GetString("variantsComboBox.Properties.AccessibleName");
        this.variantsComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("variantsComboBox.Properties.Appearance.Font")));
        this.variantsComboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("variantsComboBox.Properties.Appearance.GradientMode")));
        this.variantsComboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("variantsComboBox.Properties.Appearance.Image")));
        this.variantsComboBox.Properties.Appearance.Options.UseFont = true;
        this.variantsComboBox.Properties.AutoHeight = ((bool)(resources.GetObject("variantsComboBox.Properties.AutoHeight")));
        this.variantsComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton("ARROW", ((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("variantsComboBox.Properties.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton("", ((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("variantsComboBox.Properties.Buttons1"))))});
        this.variantsComboBox.Properties.DropDownRows = 20;
        this.variantsComboBox.Properties.NullValuePrompt = resources.GetString("variantsComboBox.Properties.NullValuePrompt");
        this.variantsComboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("variantsComboBox.Properties.NullValuePromptShowForEmptyValue")));
        this.variantsComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
        this.variantsComboBox.SelectedIndexChanged += variantsComboBox_SelectedIndexChanged;
        // 
        // PlannedTestCaseVariantsSelectControl
        // 
        resources.ApplyResources(this, "$this");
        this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("PlannedTestCaseVariantsSelectControl.Appearance.Font")));
        this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("PlannedTestCaseVariantsSelectControl.Appearance.GradientMode")));
        this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("PlannedTestCaseVariantsSelectControl.Appearance.Image")));
        this.Appearance.Options.UseFont = true;
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.variantsComboBox);
        this.Controls.Add(this.label1);
        this.Name = "PlannedTestCaseVariantsSelectControl";
        this.Load += new System.EventHandler(this.testCaseVariantsSelectControl_Load);
        ((System.ComponentModel.ISupportInitialize)(this.variantsComboBox.Properties)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion

    /// <summary>
    /// Moves the designer-created label and combo box into a table panel with relative columns of
    /// 30 and 70, the same split that GetPreferredSize measures with.
    /// </summary>
    private void InitializePlannedVariantLayout()
    {
        Padding = Padding.Empty;
        plannedVariantTablePanel = new TablePanel
        {
            Name = "plannedVariantTablePanel",
            Dock = DockStyle.Fill,
            Padding = Padding.Empty,
            Margin = Padding.Empty
        };
        plannedVariantTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 30f));
        plannedVariantTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 70f));
        plannedVariantTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 100f));
        Controls.Add(plannedVariantTablePanel);

        DialogTableLayout.AddCell(plannedVariantTablePanel, label1, 0, 0, new Padding(0, 0, 12, 0));
        DialogTableLayout.AddCell(plannedVariantTablePanel, variantsComboBox, 0, 1, new Padding(0, 0, 2, 0));

        label1.Appearance.Options.UseTextOptions = true;
        variantsComboBox.Properties.AutoHeight = true;
        variantsComboBox.QueryPopUp += delegate { ComboBoxLayoutHelper.FitPopupWidthToItems(variantsComboBox); };
        // A new label text or font can change the needed height, so the parent is laid out again
        // and calls GetPreferredSize anew.
        label1.TextChanged += delegate { Parent?.PerformLayout(); };
        label1.Appearance.Changed += delegate { Parent?.PerformLayout(); };
    }

    /// <summary>
    /// Example: a width of 400 measures the label at 120 minus its horizontal margin and the combo
    /// at 280; the height is the taller of the two plus vertical padding.
    /// </summary>
    public override Size GetPreferredSize(Size proposedSize)
    {
        // The panel is still null while the constructor runs InitializeComponent, before
        // InitializePlannedVariantLayout, so base sizing is used then.
        if (plannedVariantTablePanel == null)
        {
            return base.GetPreferredSize(proposedSize);
        }

        // A proposed width of 0 or less means no constraint, so the current width is used.
        int width = proposedSize.Width > 0 ? proposedSize.Width : Width;
        int labelHeight = label1.GetPreferredSize(new Size(Math.Max(1, width * 3 / 10 - label1.Margin.Horizontal), 0)).Height;
        int comboHeight = variantsComboBox.GetPreferredSize(new Size(Math.Max(1, width * 7 / 10), 0)).Height;
        return new Size(width, Math.Max(labelHeight, comboHeight) + Padding.Vertical);
    }

    private void DetachPlannedVariantOwner()
    {
        if (_selectionOwner != null)
        {
            _selectionOwner.FormClosing -= form_FormClosing;
        }

        _selectionOwner = null;
    }

    protected override void OnParentChanged(EventArgs e)
    {
        base.OnParentChanged(e);
        AttachPlannedVariantOwner();
    }

    /// <summary>
    /// Called on parent change and on Load because FindForm may return null until the control sits
    /// in a form. Any old subscription is dropped first, so re-parenting leaves only one.
    /// </summary>
    private void AttachPlannedVariantOwner()
    {
        Form? owner = FindForm();
        if (ReferenceEquals(owner, _selectionOwner))
        {
            return;
        }

        DetachPlannedVariantOwner();
        if (IsDisposed || Disposing || DesignModeHelper.IsDesignMode)
        {
            return;
        }

        _selectionOwner = owner;
        if (owner != null)
        {
            owner.FormClosing += form_FormClosing;
        }
    }

    private void testCaseVariantsSelectControl_Load(object sender, EventArgs e)
    {
        if (!DesignModeHelper.IsDesignMode)
        {
            InitiallyFillLists();
            UpdateUI();
            AttachPlannedVariantOwner();
        }
    }

    private void form_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Stores -1 when nothing is selected; Initialize later clamps that to 0.
        StorePlannedVariantSelection(variantsComboBox.SelectedIndex);
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PlannedTestCaseVariant? SelectedPlannedTestCaseVariant
    {
        get
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return null;
            }

            // While SelectedIndexChanging is raised, SelectedItem already contains variant we change to;
            // so return the previous item instead of returning the variant if we change to
            if (_isChangingEvent)
            {
                // A stale or negative previous index reports no variant instead of indexing out of
                // range.
                if (_previousSelectedIndex < 0
                    || _previousSelectedIndex >= variantsComboBox.Properties.Items.Count)
                {
                    return null;
                }

                return ((CbiWrapper)variantsComboBox.Properties.Items[_previousSelectedIndex]).Tag;
            }

            var selectedItem = variantsComboBox.SelectedItem;
            if (selectedItem == null)
            {
                return null;
            }

            // Items that are not CbiWrapper report no variant.
            if (selectedItem is not CbiWrapper cbi)
            {
                return null;
            }

            return cbi.Tag;
        }
        set
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return;
            }

            if (_isChangingEvent)
            {
                // Subscribers to SelectedIndexChanging may not change the selection from inside
                // that notification.
                throw new ArgumentException();
            }

            if (value is null)
            {
                variantsComboBox.SelectedIndex = -1;
                return;
            }

            if (variantsComboBox.Properties.Items.Count <= 0)
            {
                variantsComboBox.SelectedIndex = -1;
                return;
            }

            // Setting SelectedItem or SelectedIndex here raises the full change sequence; if no
            // item matches by ID, the selection is cleared.
            foreach (CbiWrapper cbi in variantsComboBox.Properties.Items)
            {
                PlannedTestCaseVariant? variant = cbi.Tag;
                if (variant != null && variant.ID == value.ID)
                {
                    variantsComboBox.SelectedItem = cbi;
                    return;
                }
            }

            variantsComboBox.SelectedIndex = -1;
        }
    }

    public event EventHandler? SelectedIndexChanging;
    public event EventHandler? SelectedIndexChanged;

    /// <summary>
    /// Order: SelectedIndexChanging (skipped during Initialize or when nobody subscribes), then
    /// SelectedIndexChanged, then the index is committed. If any subscriber throws, the combo is
    /// put back to the committed index without events and the exception is rethrown, so throwing
    /// from SelectedIndexChanging rejects the change.
    /// </summary>
    private void variantsComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_ignoreSelectedIndexChanged)
        {
            return;
        }

        int previousIndex = _previousSelectedIndex;
        try
        {
            // I don't want the event to be raised while initializing
            if (!_isInitializing && (SelectedIndexChanging != null))
            {
                _isChangingEvent = true;
                try
                {
                    SelectedIndexChanging(this, EventArgs.Empty);
                }
                finally
                {
                    _isChangingEvent = false;
                }
            }

            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            _previousSelectedIndex = variantsComboBox.SelectedIndex;
        }
        catch (Exception)
        {
            _ignoreSelectedIndexChanged = true;
            try
            {
                variantsComboBox.SelectedIndex = previousIndex;
            }
            finally
            {
                _ignoreSelectedIndexChanged = false;
            }

            throw;
        }
    }

    /// <summary>
    /// The virtual hooks below supply the variants, display names and stored index; the base
    /// versions read the test case and PersistanceHelper.
    /// </summary>
    protected virtual PlannedTestCaseVariantCollection ReadPlannedVariants(PlannedTestCase owner)
    {
        return owner.Variants;
    }

    protected virtual string ReadPlannedVariantName(PlannedTestCaseVariant variant, int index)
    {
        return variant.Project.Settings.GetTestCaseVariantName(variant,
            ProjectSettings.TestVariantNameGetMode.WithParameters, index);
    }

    protected virtual object? ReadPlannedVariantSelection(int fallback)
    {
        // Read and store use the same key, built only from the combo's name, so one stored index
        // is shared by every test case.
        return PersistanceHelper.RestoreValue(
            $"{nameof(variantsComboBox)}.SelectedIndex", fallback);
    }

    protected virtual void StorePlannedVariantSelection(int index)
    {
        PersistanceHelper.SaveValue(
            $"{nameof(variantsComboBox)}.SelectedIndex", index);
    }

    /// <summary>
    /// Pairs a variant with its display text; the combo box shows ToString, which returns Text.
    /// </summary>
    private class CbiWrapper
    {
        public string? Text { get; set; }
        public PlannedTestCaseVariant? Tag { get; set; }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
