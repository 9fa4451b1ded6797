/*
 * Shows a bug-tracker module's settings in a property grid inside a resizable dialog, and provides
 * a static helper that builds table-based layouts for such dialogs. The constructor runs the
 * designer setup and then InitializeBugTrackerConnectionLayout, which turns panel3 into a
 * one-column table holding the grid and adds the footer buttons. Initialize must be called before
 * the form loads, because the Load handler reaches _module through CreateBugTrackerSettingsObject.
 * Window state is restored on Load and saved on FormClosing. Each layout helper appends rows at
 * the end of a table, so the order of calls sets the order of rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Specialized;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Modules;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Main.BugTracker.Settings
{
    public class BugTrackerConnectConfigurationForm : ExtendedFormBase
    {
        /// <summary>
        /// Both fields stay null until Initialize runs, and nothing here checks them for null.
        /// </summary>
        private IBugTrackerModule _module;
        private IDynamicSettingsProvider _settings;

        private TablePanel bugTrackerConnectionTablePanel;
        private System.ComponentModel.IContainer components;
        private MySimpleButton buttonCancel;
        private MySimpleButton buttonOK;
        private MyPanelControl panel3;
        private ExtendedPropertyGridControl globalSettingsPropertyGrid;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem buttonMenuImport;
        private BarButtonItem buttonMenuLink;
        private FormBottomPanel formBottomPanel1;

        public BugTrackerConnectConfigurationForm()
        {
            InitializeComponent();
            InitializeBugTrackerConnectionLayout();
        }

        /// <summary>
        /// Only stores the references, so it can be called any time before Show or ShowDialog
        /// triggers Load.
        /// </summary>
        public void Initialize(IBugTrackerModule module, IDynamicSettingsProvider settings)
        {
            _module = module;
            _settings = settings;
        }

        /// <summary>
        /// The grid edits the object the module returns; this form has no separate step that copies
        /// values back when OK is pressed.
        /// </summary>
        private void fillItemToControls()
        {
            globalSettingsPropertyGrid.SelectedObject = CreateBugTrackerSettingsObject();
        }

        /// <summary>
        /// Derived forms can override this to give the grid a different object. The base version
        /// dereferences _module, so it throws if Initialize was skipped.
        /// </summary>
        protected virtual object CreateBugTrackerSettingsObject()
        {
            return _module.GetPropertyGridProvider(_settings);
        }

        private void initiallyFillLists()
        {
        }

        private void BugTrackerConnectConfigurationForm_Load(object sender, EventArgs e)
        {
            // The minimum size is set before the state is restored, so WinForms raises any
            // restored size that is smaller than the minimum.
            UpdateBugTrackerConnectionMetrics();
            WinFormsPersistanceHelper.RestoreState(this);
            
            // Centering runs after RestoreState, so the final position is the centered one.
            CenterToParent();

            initiallyFillLists();
            fillItemToControls();
        }

        private void BugTrackerConnectConfigurationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, whether by OK or Cancel, so the last size is kept either way.
            WinFormsPersistanceHelper.SaveState(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        	this.components = new System.ComponentModel.Container();
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BugTrackerConnectConfigurationForm));
        	this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        	this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        	this.panel3 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
        	this.globalSettingsPropertyGrid = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
        	this.barManager = new DevExpress.XtraBars.BarManager(this.components);
        	this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        	this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        	this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        	this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        	this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        	this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        	this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        	((System.ComponentModel.ISupportInitialize)(this.panel3)).BeginInit();
        	this.panel3.SuspendLayout();
        	((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
        	this.formBottomPanel1.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// buttonCancel
        	// 
        	resources.ApplyResources(this.buttonCancel, "buttonCancel");
        	this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
        	this.buttonCancel.Appearance.Options.UseFont = true;
        	this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        	this.buttonCancel.Name = "buttonCancel";
        	this.buttonCancel.WantDrawFocusRectangle = true;
        	// 
        	// buttonOK
        	// 
        	resources.ApplyResources(this.buttonOK, "buttonOK");
        	this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
        	this.buttonOK.Appearance.Options.UseFont = true;
        	this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        	this.buttonOK.Name = "buttonOK";
        	this.buttonOK.WantDrawFocusRectangle = true;
        	// 
        	// panel3
        	// 
        	this.panel3.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panel3.Appearance.BackColor")));
        	this.panel3.Appearance.Options.UseBackColor = true;
        	this.panel3.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        	this.panel3.Controls.Add(this.globalSettingsPropertyGrid);
        	resources.ApplyResources(this.panel3, "panel3");
        	this.panel3.Name = "panel3";
        	// 
        	// globalSettingsPropertyGrid
        	// 
        	resources.ApplyResources(this.globalSettingsPropertyGrid, "globalSettingsPropertyGrid");
        	this.globalSettingsPropertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("globalSettingsPropertyGrid.Appearance.Font")));
        	this.globalSettingsPropertyGrid.Appearance.Options.UseFont = true;
        	this.globalSettingsPropertyGrid.Name = "globalSettingsPropertyGrid";
        	this.globalSettingsPropertyGrid.ShowCategories = true;
        	// 
        	// barManager
        	// 
        	this.barManager.DockControls.Add(this.barDockControlTop);
        	this.barManager.DockControls.Add(this.barDockControlBottom);
        	this.barManager.DockControls.Add(this.barDockControlLeft);
        	this.barManager.DockControls.Add(this.barDockControlRight);
        	this.barManager.Form = this;
        	this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
        			this.buttonMenuImport,
        			this.buttonMenuLink});
        	this.barManager.MaxItemId = 2;
        	// 
        	// barDockControlTop
        	// 
        	this.barDockControlTop.CausesValidation = false;
        	resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
        	this.barDockControlTop.Manager = this.barManager;
        	// 
        	// barDockControlBottom
        	// 
        	this.barDockControlBottom.CausesValidation = false;
        	resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
        	this.barDockControlBottom.Manager = this.barManager;
        	// 
        	// barDockControlLeft
        	// 
        	this.barDockControlLeft.CausesValidation = false;
        	resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
        	this.barDockControlLeft.Manager = this.barManager;
        	// 
        	// barDockControlRight
        	// 
        	this.barDockControlRight.CausesValidation = false;
        	resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
        	this.barDockControlRight.Manager = this.barManager;
        	// 
        	// buttonMenuImport
        	// 
        	resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
        	this.buttonMenuImport.Id = 0;
        	this.buttonMenuImport.Name = "buttonMenuImport";
        	// 
        	// buttonMenuLink
        	// 
        	resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
        	this.buttonMenuLink.Id = 1;
        	this.buttonMenuLink.Name = "buttonMenuLink";
        	// 
        	// formBottomPanel1
        	// 
        	this.formBottomPanel1.Controls.Add(this.buttonCancel);
        	this.formBottomPanel1.Controls.Add(this.buttonOK);
        	resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
        	this.formBottomPanel1.Name = "formBottomPanel1";
        	// 
        	// BugTrackerConnectConfigurationForm
        	// 
        	this.AcceptButton = this.buttonOK;
        	this.Appearance.Options.UseFont = true;
        	this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        	this.CancelButton = this.buttonCancel;
        	resources.ApplyResources(this, "$this");
        	this.Controls.Add(this.panel3);
        	this.Controls.Add(this.formBottomPanel1);
        	this.Controls.Add(this.barDockControlLeft);
        	this.Controls.Add(this.barDockControlRight);
        	this.Controls.Add(this.barDockControlBottom);
        	this.Controls.Add(this.barDockControlTop);
        	this.MaximizeBox = false;
        	this.MinimizeBox = false;
        	this.Name = "BugTrackerConnectConfigurationForm";
        	this.ShowIcon = false;
        	this.ShowInTaskbar = false;
        	this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BugTrackerConnectConfigurationForm_FormClosing);
        	this.Load += new System.EventHandler(this.BugTrackerConnectConfigurationForm_Load);
        	((System.ComponentModel.ISupportInitialize)(this.panel3)).EndInit();
        	this.panel3.ResumeLayout(false);
        	((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
        	this.formBottomPanel1.ResumeLayout(false);
        	this.ResumeLayout(false);
        	this.PerformLayout();
        	
        }
        #endregion

        private void InitializeBugTrackerConnectionLayout()
        {
            // No scroll wrapper is used, so the table fills panel3 directly.
            bugTrackerConnectionTablePanel = BugTrackerSettingsFormLayout.Content(panel3, "bugTrackerConnectionTablePanel");
            // With fill set, the row gets a relative 100 share, so the grid takes all free height;
            // bottom 0 leaves no gap above the footer.
            BugTrackerSettingsFormLayout.Row(bugTrackerConnectionTablePanel, globalSettingsPropertyGrid, true, 0);
            // The sizes are logical units: a client area of 445 by 439 and an outer minimum of 461
            // by 477, both scaled to the current DPI.
            BugTrackerSettingsFormLayout.Finish(this, formBottomPanel1, buttonOK, buttonCancel, new Size(445, 439), new Size(461, 477));
        }

        private void UpdateBugTrackerConnectionMetrics()
        {
            // Repeats the minimum passed to Finish because LogicalToDeviceUnits uses the DPI at
            // call time. At 150% scaling the result is about 1.5 times 461 by 477.
            MinimumSize = LogicalToDeviceUnits(new Size(461, 477));
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdateBugTrackerConnectionMetrics();
        }
    }

    internal static class BugTrackerSettingsFormLayout
    {
        /// <summary>
        /// With scroll, the table is docked to the top and auto-sized inside a scrollable control,
        /// so it can grow past the view and scroll. Without scroll, it fills the panel. Either way
        /// it starts with a single relative column.
        /// </summary>
        internal static TablePanel Content(Control panel, string name, bool scroll = false)
        {
            panel.Dock = DockStyle.Fill;
            panel.Padding = Padding.Empty;
            panel.TabIndex = 0;
            Control surface = panel;
            if (scroll)
            {
                XtraScrollableControl scrollable = new XtraScrollableControl();
                scrollable.Name = name + "Scroll";
                scrollable.Dock = DockStyle.Fill;
                scrollable.AutoScroll = true;
                surface = scrollable;
                panel.Controls.Add(surface);
                // WinForms lays out docked controls from the back of the z-order, so moving the
                // fill control to the front lets it take whatever space the other docked children
                // leave.
                surface.BringToFront();
            }

            TablePanel content = new TablePanel
            {
                UseSkinIndents = false,
                Name = name,
                Dock = scroll ? DockStyle.Top : DockStyle.Fill,
                AutoSize = scroll,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            content.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            surface.Controls.Add(content);
            content.BringToFront();
            DialogContentInset.Bind(surface, content);
            return content;
        }

        internal static void Row(TablePanel table, Control control, bool fill = false, int bottom = 6)
        {
            // The new row's index equals the current count, which puts each call's control below
            // the earlier ones.
            int row = table.Rows.Count;
            table.Rows.Add(new TablePanelRow(fill ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.Absolute, fill ? 100 : 1));
            DialogTableLayout.AddCell(table, control, row, 0, new Padding(0, 0, 0, bottom));
        }

        /// <summary>
        /// Column 1 exists only after a second column has been added, for example by
        /// InsertLabelColumn, because Content creates just one column.
        /// </summary>
        internal static void Field(TablePanel table, Control label, Control editor, int bottom = 6, int labelTop = 3)
        {
            int row = table.Rows.Count;
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 1));
            DialogTableLayout.AddCell(table, label, row, 0, new Padding(0, labelTop, 6, bottom));
            DialogTableLayout.AddCell(table, editor, row, 1, new Padding(0, 0, 0, bottom));
            LabelControl text = label as LabelControl;
            if (text != null)
            {
                // Turning off auto-size lets long label text wrap within the cell instead of
                // widening the label column.
                text.AutoSizeMode = LabelAutoSizeMode.None;
                text.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            }
        }

        /// <summary>
        /// The new absolute column goes in at index 0, so the existing relative column moves to
        /// index 1, where Field puts editors.
        /// </summary>
        internal static void InsertLabelColumn(TablePanel table)
        {
            table.Columns.Insert(0, new TablePanelColumn(TablePanelEntityStyle.Absolute, 1));
        }

        /// <summary>
        /// Top buttons stack first, then a relative row absorbs the spare height so the bottom
        /// buttons sit at the foot of the column. Empty arrays are allowed.
        /// </summary>
        internal static TablePanel ActionColumn(string name, SimpleButton[] top, SimpleButton[] bottom)
        {
            TablePanel column = new TablePanel
            {
                UseSkinIndents = false,
                Name = name,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            column.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 1));
            foreach (var current in top)
            {
                AddActionRow(column, current);
            }
            column.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
            foreach (var current in bottom)
            {
                AddActionRow(column, current);
            }
            if (bottom.Length != 0)
            {
                // Clears the margin of the last bottom button so no gap is left below it.
                bottom[bottom.Length - 1].Margin = Padding.Empty;
            }
            return column;
        }

        private static void AddActionRow(TablePanel column, SimpleButton button)
        {
            int row = column.Rows.Count;
            column.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 1));
            DialogTableLayout.AddCell(column, button, row, 0, new Padding(0, 0, 0, 4));
            ConfigureActionButton(button);
        }

        private static void ConfigureActionButton(SimpleButton button)
        {
            button.AutoSize = true;
            // Recomputes the padding (12 by 4) and the minimum size (75 by 28) from logical units.
            // At 200% scaling these become 24 by 8 and 150 by 56.
            EventHandler captured = delegate
            {
                int horizontal = button.LogicalToDeviceUnits(12);
                int vertical = button.LogicalToDeviceUnits(4);
                button.Padding = new Padding(horizontal, vertical, horizontal, vertical);
                button.MinimumSize = button.LogicalToDeviceUnits(new Size(75, 28));
            };
            // Hooking both handle creation and DPI change keeps the values right for the first
            // display and after each monitor move.
            button.HandleCreated += captured;
            button.DpiChangedAfterParent += captured;
        }

        internal static FlowLayoutPanel Actions(string name, params SimpleButton[] buttons)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Name = name;
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.FlowDirection = FlowDirection.LeftToRight;
            panel.WrapContents = false;
            panel.Padding = Padding.Empty;
            foreach (var button in buttons)
            {
                panel.Controls.Add(button);
                button.Dock = DockStyle.None;
                button.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                // The reference comparison gives the last button in the array no right margin and
                // every other button a 6-pixel gap.
                button.Margin = (object)button == (object)buttons[buttons.Length - 1] ? Padding.Empty : new Padding(0, 0, 6, 0);
                ConfigureActionButton(button);
            }
            return panel;
        }

        internal static void Finish<T>(T form, FormBottomPanel footer, SimpleButton primary, SimpleButton cancel, Size size, Size minimum) where T : Form
        {
            DialogTableLayout.AddFooter(form, footer, primary, cancel, true, typeof(T));
            form.FormBorderStyle = FormBorderStyle.Sizable;
            // The minimum is set before the client size is assigned.
            form.MinimumSize = form.LogicalToDeviceUnits(minimum);
            form.ClientSize = form.LogicalToDeviceUnits(size);
        }

        /// <summary>
        /// Collapses the control's table row while the control is hidden by switching the row to
        /// AutoSize with height 0, and restores the absolute row when it is shown. The handler runs
        /// once immediately and again on each VisibleChanged. It does nothing unless the parent is
        /// a TablePanel, and it checks this on every call, so the control can be placed in a table
        /// later.
        /// </summary>
        internal static void FollowVisibility(Control control)
        {
            Action update = delegate
            {
                TablePanel table = control.Parent as TablePanel;
                if (table == null)
                {
                    return;
                }
                TablePanelRow row = table.Rows[table.GetRow(control)];
                // Control.Visible reads false while any ancestor is hidden, so the row also
                // collapses in that case.
                row.Style = control.Visible ? TablePanelEntityStyle.Absolute : TablePanelEntityStyle.AutoSize;
                row.Height = control.Visible ? 1 : 0;
                table.PerformLayout();
            };
            control.VisibleChanged += delegate { update(); };
            update();
        }
    }
}
