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
            // Must run after InitializeComponent, because it moves the designer-created controls
            // into the table.
            InitializeBugTrackerConnectionLayout();
        }

        /// <summary>
        /// Call before the form is shown. Load reads both values.
        /// </summary>
        public void Initialize(IBugTrackerModule module, IDynamicSettingsProvider settings)
        {
            _module = module;
            _settings = settings;
        }

        private void fillItemToControls()
        {
            globalSettingsPropertyGrid.SelectedObject = CreateBugTrackerSettingsObject();
        }

        /// <summary>
        /// Subclasses can override this to put a different object in the grid.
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
            // The minimum size is set before RestoreState, so a saved size smaller than the
            // minimum for the current DPI cannot shrink the window below it.
            UpdateBugTrackerConnectionMetrics();
            WinFormsPersistanceHelper.RestoreState(this);
            
            // Runs after RestoreState, so the position set here is the one shown. Only the other
            // restored state carries over.
            CenterToParent();

            initiallyFillLists();
            // Needs Initialize to have been called first. Otherwise _module is null and
            // CreateBugTrackerSettingsObject throws.
            fillItemToControls();
        }

        private void BugTrackerConnectConfigurationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, whether OK or Cancel.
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
            bugTrackerConnectionTablePanel = BugTrackerSettingsFormLayout.Content(panel3, "bugTrackerConnectionTablePanel");
            BugTrackerSettingsFormLayout.Row(bugTrackerConnectionTablePanel, globalSettingsPropertyGrid, true, 0);
            // The first size is the client area and the second is the whole window's minimum,
            // borders included.
            BugTrackerSettingsFormLayout.Finish(this, formBottomPanel1, buttonOK, buttonCancel, new Size(445, 439), new Size(461, 477));
        }

        private void UpdateBugTrackerConnectionMetrics()
        {
            // Converted from logical units on every call. At 150% scaling, 461x477 becomes about
            // 692x716 device pixels. OnDpiChanged calls this again so the minimum follows a move
            // to a monitor with a different DPI.
            MinimumSize = LogicalToDeviceUnits(new Size(461, 477));
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdateBugTrackerConnectionMetrics();
        }
    }
}
