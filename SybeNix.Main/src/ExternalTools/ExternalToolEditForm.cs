/*
 * Provides a dialog that edits an external tool for a test case by hosting an edit control, plus
 * static helpers that keep a TablePanel dialog's minimum size and label column matched to its
 * content. Initialize hands the test case to the control. Load wires the layout handlers, restores
 * saved state, centers the form and fills the controls. OK copies the controls back and stores
 * them. Layout events never resize the form directly; each queues at most one pending minimum-size
 * update per form through BeginInvoke, so a burst of size, font and DPI events ends in a single
 * recalculation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Specialized;

namespace SybeNix.Main.ExternalTools
{
    public class ExternalToolEditForm : SybeNix.Main.Helper.Base.ExtendedFormBase
    {
        /// <summary>
        /// Set while UpdateUI runs, so a nested call made during the update returns at once instead
        /// of recursing.
        /// </summary>
        private bool _inside;
        private IContainer components;
        private TablePanel panelControl1;
        private MySimpleButton OKButton;
        private MySimpleButton buttonCancel;
        private ExternalToolEditControl editControl;
        private FormBottomPanel formBottomPanel1;
        private TablePanel footerTablePanel;

        public ExternalToolEditForm()
        {
            InitializeComponent();
        }

        public void Initialize(TestCase testCase)
        {
            editControl.InitializeForTestCase(testCase);
        }

        private void ExternalToolEditForm_Load(object sender, EventArgs e)
        {
            // Wire dynamic behaviors before DevExpress DPI scaling and saved locations are restored.
            ExternalToolLayout.Attach(this, typeof(ExternalToolEditForm), editControl.ContentTable, editControl.CodeEditor, formBottomPanel1);

            // Use the original client size for DPI scaling when restoring the state leaves the client size unchanged.
            ExternalToolLayout.LoadOriginal(this, typeof(ExternalToolEditForm), new Size(567, 569), () => this.RestoreState());
			
			// Runs after the state is restored, so the dialog is centered on its parent rather
			// than placed at a saved location.
			CenterToParent();

            this.InitiallyFillLists();
            FillItemToControls();
            // Runs last, so the OK button's enabled state is computed from the controls just
            // filled.
            UpdateUI();
        }

        /// <summary>
        /// Saves on every close, whether by OK or Cancel, so the next Load can restore the size.
        /// </summary>
        private void ExternalToolEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.SaveState();
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            editControl.FillItemToControls();
        }

        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();
            editControl.FillControlsToItem();
        }

        public override void UpdateUI()
        {
            if (_inside)
                return;
            _inside = true;

            base.UpdateUI();
            editControl.UpdateUI();

            // OK stays disabled until the edit control reports valid input.
            this.OKButton.Enabled = editControl.IsOKButtonValid;

            _inside = false;
        }

        /// <summary>
        /// The form closes afterwards through the button's DialogResult of OK.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            FillControlsToItem();
            editControl.Store();
        }

        private void ExternalToolEditForm_Shown(object sender, EventArgs e)
        {
            editControl.NotifyFormShown();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The editor fills a one-cell table. OK and Cancel sit in the two auto-width footer
        /// columns after a stretching column, which pushes them right. In Load, LoadOriginal
        /// replaces the MinimumSize set here, and it replaces the ClientSize too unless restoring
        /// the state changed it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExternalToolEditForm));
            panelControl1 = new TablePanel();
            editControl = new ExternalToolEditControl();
            OKButton = new MySimpleButton();
            buttonCancel = new MySimpleButton();
            formBottomPanel1 = new FormBottomPanel();
            ((ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            formBottomPanel1.SuspendLayout();
            footerTablePanel = new TablePanel();
            ((ISupportInitialize)footerTablePanel).BeginInit();
            SuspendLayout();
            // 
            // panelControl1
            // 
            panelControl1.Controls.Add(editControl);
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Name = "panelControl1";
            // 
            // editControl
            // 
            resources.ApplyResources(editControl, "editControl");
            editControl.Appearance.Font = (Font)resources.GetObject("editControl.Appearance.Font");
            editControl.Appearance.Options.UseFont = true;
            editControl.Name = "editControl";
            // 
            // OKButton
            // 
            resources.ApplyResources(OKButton, "OKButton");
            OKButton.Appearance.Font = (Font)resources.GetObject("OKButton.Appearance.Font");
            OKButton.Appearance.Options.UseFont = true;
            OKButton.DialogResult = DialogResult.OK;
            OKButton.Name = "OKButton";
            OKButton.WantDrawFocusRectangle = true;
            OKButton.Click += new EventHandler(OKButton_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = (Font)resources.GetObject("buttonCancel.Appearance.Font");
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.CausesValidation = false;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // formBottomPanel1
            // 
            formBottomPanel1.Controls.Add(buttonCancel);
            formBottomPanel1.Controls.Add(OKButton);
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // ExternalToolEditForm
            // 
            AcceptButton = OKButton;
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(panelControl1);
            Controls.Add(formBottomPanel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExternalToolEditForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += new FormClosingEventHandler(ExternalToolEditForm_FormClosing);
            Load += new EventHandler(ExternalToolEditForm_Load);
            Shown += new EventHandler(ExternalToolEditForm_Shown);
            // 
            // panelControl1 layout
            // 
            panelControl1.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
            panelControl1.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100F));
            panelControl1.Dock = DockStyle.Fill;
            panelControl1.Padding = new Padding(0);
            panelControl1.TabIndex = 0;
            panelControl1.SetRow(editControl, 0);
            panelControl1.SetColumn(editControl, 0);
            editControl.Dock = DockStyle.Fill;
            editControl.Margin = new Padding(0);
            // 
            // formBottomPanel1 layout
            // 
            formBottomPanel1.Controls.Add(footerTablePanel);
            formBottomPanel1.AutoSize = true;
            formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            formBottomPanel1.Padding = new Padding(12);
            formBottomPanel1.TabIndex = 1;
            // 
            // footerTablePanel
            // 
            footerTablePanel.Name = "footerTablePanel";
            footerTablePanel.AutoSize = true;
            footerTablePanel.Dock = DockStyle.Top;
            footerTablePanel.Appearance.BackColor = Color.Transparent;
            footerTablePanel.Appearance.Options.UseBackColor = true;
            footerTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Auto, 1F));
            footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
            footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Auto, 1F));
            footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Auto, 1F));
            footerTablePanel.Controls.Add(OKButton);
            footerTablePanel.SetRow(OKButton, 0);
            footerTablePanel.SetColumn(OKButton, 1);
            OKButton.Dock = DockStyle.Fill;
            OKButton.AutoSize = true;
            OKButton.Margin = new Padding(3);
            OKButton.MinimumSize = new Size(75, 28);
            footerTablePanel.Controls.Add(buttonCancel);
            footerTablePanel.SetRow(buttonCancel, 0);
            footerTablePanel.SetColumn(buttonCancel, 2);
            buttonCancel.Dock = DockStyle.Fill;
            buttonCancel.AutoSize = true;
            buttonCancel.Margin = new Padding(3);
            buttonCancel.MinimumSize = new Size(75, 28);
            ClientSize = new Size(720, 520);
            MinimumSize = new Size(640, 520);
            AcceptButton = OKButton;
            CancelButton = buttonCancel;
            ((ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            formBottomPanel1.ResumeLayout(false);
            ((ISupportInitialize)footerTablePanel).EndInit();
            ResumeLayout(false);
        }
    }

    internal static class ExternalToolLayout
    {
        /// <summary>
        /// Per-form flag that marks a posted minimum update; the weak table does not keep a closed
        /// form alive.
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Form, System.Runtime.CompilerServices.StrongBox<bool>> Queued = new();

        /// <summary>
        /// Hooks only controls already in the table when this runs; controls added to the table
        /// later do not trigger updates.
        /// </summary>
        internal static void Attach(Form form, Type resourceType, TablePanel table, Control editor, Control footer)
        {
            void Queue()
            {
                QueueMinimum(form, resourceType, table, editor, footer);
            }

            table.SizeChanged += (_, _) => Queue();
            form.FontChanged += (_, _) => Queue();
            form.Shown += (_, _) => Queue();
            form.DpiChanged += (_, _) => Queue();
            EventHandler sizeChanged = (_, _) => Queue();

            foreach (Control child in table.Controls.OfType<Control>())
                child.SizeChanged += sizeChanged;
        }

        /// <summary>
        /// Falls back to 400 by 400 when the resource has no minimum, then scales the value from
        /// logical to device pixels; at 144 DPI, 400 becomes 600.
        /// </summary>
        internal static Size ResourceMinimum(Form form, Type resourceType)
        {
            object raw = new System.ComponentModel.ComponentResourceManager(resourceType).GetObject("$this.MinimumSize");

            return form.LogicalToDeviceUnits(raw is Size size ? size : new Size(400, 400));
        }

        internal static void LoadOriginal(Form form, Type resourceType, Size resourceClient, Action restoreState)
        {
            // Cleared first so an old minimum cannot block restoring a smaller saved size.
            form.MinimumSize = Size.Empty;
            Size before = form.ClientSize;

            restoreState();

            // An unchanged client size means restoring applied no size, so the form takes the
            // scaled resource client size instead.
            bool changed = form.ClientSize != before;
            Size restored = DialogTableLayout.ResourceClientDevice(form, resourceType, resourceClient);

            // Preserve persisted content while retaining the original size for old sessions.
            if (!changed)
                form.ClientSize = restored;

            // Set last; a form smaller than this minimum is then enlarged to it.
            form.MinimumSize = ResourceMinimum(form, resourceType);
        }

        /// <summary>
        /// Adds the control only if it is not already in the table, so a repeat call just moves it
        /// to the new cell, span and margin.
        /// </summary>
        internal static void Place(TablePanel table, Control control, int row, int column, int span, Padding margin)
        {
            if (!ReferenceEquals(control.Parent, table))
                table.Controls.Add(control);

            table.SetRow(control, row);
            table.SetColumn(control, column);
            table.SetColumnSpan(control, span);
            control.Margin = margin;
        }

        internal static void Caption(TablePanel table, params LabelControl[] labels)
        {
            void Apply()
            {
                // Each visible label is measured on one line with its & markers removed, then 8
                // logical pixels and 4 device pixels are added. At 96 DPI, labels 60 and 92 wide
                // give 92 + 8 + 4 = 104. With no visible labels, the result is 0 + 8 + 4.
                int width = labels.Where(l => l.Visible).Select(l => TextRenderer.MeasureText(l.Text.Replace("&", string.Empty), l.Appearance.GetFont(), Size.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width).DefaultIfEmpty().Max() + table.LogicalToDeviceUnits(8) + 4;
                var column = table.Columns[0];
                column.Style = TablePanelEntityStyle.Absolute;
                // Only a changed width is written, so repeated events that give the same width
                // leave the column alone.
                if (column.Width != width)
                    column.Width = width;
            }

            foreach (LabelControl label in labels)
            {
                // Labels fill their cell without wrapping, so the single-line measurement is the
                // width they need.
                label.Dock = DockStyle.Fill;
                label.AutoSizeMode = LabelAutoSizeMode.Default;
                label.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
                label.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
                label.Appearance.Options.UseTextOptions = true;
                label.VisibleChanged += (_, _) => Apply();
                label.TextChanged += (_, _) => Apply();
                label.FontChanged += (_, _) => Apply();
                label.Appearance.Changed += (_, _) => Apply();
                label.HandleCreated += (_, _) => Apply();
            }

            table.FontChanged += (_, _) => Apply();
            table.DpiChangedAfterParent += (_, _) => Apply();
            // Applied once now, because the handlers only cover later changes.
            Apply();
        }

        /// <summary>
        /// Sums visible Auto rows, taking for each row its tallest visible control plus that
        /// control's vertical margin. An Auto row with controls 20 and 24 high and 3-pixel margins
        /// adds 30. A row with no visible control adds 0.
        /// </summary>
        internal static int AutoRowsHeight(TablePanel table)
        {
            int height = 0;

            for (int row = 0; row < table.Rows.Count; row++)
            {
                if (table.Rows[row].Style != TablePanelEntityStyle.Auto || !table.Rows[row].Visible)
                    continue;

                height += table.Controls.Cast<Control>().Where(c => c.Visible && table.GetRow(c) == row).Select(c => c.Height + c.Margin.Vertical).DefaultIfEmpty().Max();
            }

            return height;
        }

        internal static void QueueMinimum(Form form, Type resourceType, TablePanel table, Control editor, Control footer)
        {
            // BeginInvoke needs a window handle, so calls made before one exists are dropped.
            if (!form.IsHandleCreated || form.IsDisposed || form.Disposing)
                return;

            var queued = Queued.GetOrCreateValue(form);

            if (queued.Value)
                return;

            queued.Value = true;
            form.BeginInvoke(new Action(() =>
            {
                // Cleared before the work, so events raised while the minimum is applied can queue
                // another pass.
                queued.Value = false;

                if (form.IsDisposed || form.Disposing)
                    return;

                // Keep the editor visible without permanently shrinking a large resource minimum.
                Size chrome = form.Size - form.ClientSize;
                // The editor counts at its own minimum height or 120 logical pixels, whichever is
                // larger.
                Size content = new Size(0, table.Padding.Vertical + AutoRowsHeight(table) + Math.Max(editor.MinimumSize.Height, form.LogicalToDeviceUnits(120)) + editor.Margin.Vertical + footer.Height);
                Size resource = ResourceMinimum(form, resourceType);
                // Width always comes from the resource. With a 640x520 resource and 40 pixels of
                // chrome, content 450 keeps 640x520, while content 500 gives 640x540.
                Size minimum = new(resource.Width, Math.Max(resource.Height, content.Height + chrome.Height));

                if (form.MinimumSize != minimum)
                    form.MinimumSize = minimum;
            }));
        }
    }
}
