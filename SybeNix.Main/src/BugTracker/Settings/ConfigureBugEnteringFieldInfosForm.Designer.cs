using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
namespace SybeNix.Main.BugTracker.Settings;

using global::DevExpress.Utils.Layout;
using global::DevExpress.XtraEditors.Repository;
using SybeNix.Main.Helper.Layout;

public partial class ConfigureBugEnteringFieldInfosForm
{

	//Form überschreibt den Löschvorgang der Basisklasse.
	//Hierdurch werden die Komponenten bereinigt.
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	//Wird vom Windows Form-Designer benötigt.
	private System.ComponentModel.IContainer components;

	//Hinweis: Die folgende Prozedur ist für den Windows Form-Designer erforderlich.
	//Das Bearbeiten ist mit dem Windows Form-Designer möglich.  
	//Das Bearbeiten mit dem Code-Editor ist nicht möglich.
	[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
	{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureBugEnteringFieldInfosForm));
            this.panel1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.infosGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.infosGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.fieldGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.typeGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lineCountGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.invisibleSortGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.buttonMoveUp = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonMoveDown = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonDelete = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonEdit = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonNew = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.infosGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.infosGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panel1.Appearance.BackColor")));
            this.panel1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panel1.Appearance.FontSizeDelta")));
            this.panel1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panel1.Appearance.FontStyleDelta")));
            this.panel1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panel1.Appearance.GradientMode")));
            this.panel1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panel1.Appearance.Image")));
            this.panel1.Appearance.Options.UseBackColor = true;
            this.panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panel1.Controls.Add(this.infosGridControl);
            this.panel1.Controls.Add(this.buttonMoveUp);
            this.panel1.Controls.Add(this.buttonMoveDown);
            this.panel1.Controls.Add(this.buttonDelete);
            this.panel1.Controls.Add(this.buttonEdit);
            this.panel1.Controls.Add(this.buttonNew);
            this.panel1.Name = "panel1";
            // 
            // infosGridControl
            // 
            resources.ApplyResources(this.infosGridControl, "infosGridControl");
            this.infosGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("infosGridControl.EmbeddedNavigator.AccessibleDescription");
            this.infosGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("infosGridControl.EmbeddedNavigator.AccessibleName");
            this.infosGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("infosGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
            this.infosGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("infosGridControl.EmbeddedNavigator.Anchor")));
            this.infosGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("infosGridControl.EmbeddedNavigator.BackgroundImage")));
            this.infosGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("infosGridControl.EmbeddedNavigator.BackgroundImageLayout")));
            this.infosGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("infosGridControl.EmbeddedNavigator.ImeMode")));
            this.infosGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("infosGridControl.EmbeddedNavigator.MaximumSize")));
            this.infosGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("infosGridControl.EmbeddedNavigator.TextLocation")));
            this.infosGridControl.EmbeddedNavigator.ToolTip = resources.GetString("infosGridControl.EmbeddedNavigator.ToolTip");
            this.infosGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("infosGridControl.EmbeddedNavigator.ToolTipIconType")));
            this.infosGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("infosGridControl.EmbeddedNavigator.ToolTipTitle");
            this.infosGridControl.MainView = this.infosGridView;
            this.infosGridControl.Name = "infosGridControl";
            this.infosGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.infosGridView});
            // 
            // infosGridView
            // 
            resources.ApplyResources(this.infosGridView, "infosGridView");
            this.infosGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.fieldGridColumn,
            this.typeGridColumn,
            this.lineCountGridColumn,
            this.invisibleSortGridColumn});
            this.infosGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.infosGridView.GridControl = this.infosGridControl;
            this.infosGridView.Name = "infosGridView";
            this.infosGridView.OptionsBehavior.AllowIncrementalSearch = true;
            this.infosGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.infosGridView.OptionsBehavior.Editable = false;
            this.infosGridView.OptionsCustomization.AllowColumnMoving = false;
            this.infosGridView.OptionsCustomization.AllowColumnResizing = false;
            this.infosGridView.OptionsCustomization.AllowFilter = false;
            this.infosGridView.OptionsCustomization.AllowGroup = false;
            this.infosGridView.OptionsCustomization.AllowSort = false;
            this.infosGridView.OptionsDetail.EnableMasterViewMode = false;
            this.infosGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.infosGridView.OptionsSelection.MultiSelect = true;
            this.infosGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.infosGridView.OptionsView.ShowGroupPanel = false;
            this.infosGridView.OptionsView.ShowIndicator = false;
            this.infosGridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            this.infosGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.invisibleSortGridColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.infosGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.infosGridView_SelectionChanged);
            this.infosGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.infosGridView_FocusedRowChanged);
            this.infosGridView.DoubleClick += new System.EventHandler(this.infosGridView_DoubleClick);
            // 
            // fieldGridColumn
            // 
            resources.ApplyResources(this.fieldGridColumn, "fieldGridColumn");
            this.fieldGridColumn.FieldName = "Name";
            this.fieldGridColumn.ImageOptions.ImageIndex = ((int)(resources.GetObject("fieldGridColumn.ImageOptions.ImageIndex")));
            this.fieldGridColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("fieldGridColumn.ImageOptions.SvgImage")));
            this.fieldGridColumn.Name = "fieldGridColumn";
            // 
            // typeGridColumn
            // 
            resources.ApplyResources(this.typeGridColumn, "typeGridColumn");
            this.typeGridColumn.FieldName = "FieldTypeName";
            this.typeGridColumn.ImageOptions.ImageIndex = ((int)(resources.GetObject("typeGridColumn.ImageOptions.ImageIndex")));
            this.typeGridColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("typeGridColumn.ImageOptions.SvgImage")));
            this.typeGridColumn.Name = "typeGridColumn";
            // 
            // lineCountGridColumn
            // 
            resources.ApplyResources(this.lineCountGridColumn, "lineCountGridColumn");
            this.lineCountGridColumn.FieldName = "HeightInLines";
            this.lineCountGridColumn.ImageOptions.ImageIndex = ((int)(resources.GetObject("lineCountGridColumn.ImageOptions.ImageIndex")));
            this.lineCountGridColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("lineCountGridColumn.ImageOptions.SvgImage")));
            this.lineCountGridColumn.Name = "lineCountGridColumn";
            // 
            // invisibleSortGridColumn
            // 
            resources.ApplyResources(this.invisibleSortGridColumn, "invisibleSortGridColumn");
            this.invisibleSortGridColumn.FieldName = "OrderPosition";
            this.invisibleSortGridColumn.ImageOptions.ImageIndex = ((int)(resources.GetObject("invisibleSortGridColumn.ImageOptions.ImageIndex")));
            this.invisibleSortGridColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("invisibleSortGridColumn.ImageOptions.SvgImage")));
            this.invisibleSortGridColumn.Name = "invisibleSortGridColumn";
            // 
            // buttonMoveUp
            // 
            resources.ApplyResources(this.buttonMoveUp, "buttonMoveUp");
            this.buttonMoveUp.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonMoveUp.Appearance.Font")));
            this.buttonMoveUp.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonMoveUp.Appearance.FontSizeDelta")));
            this.buttonMoveUp.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonMoveUp.Appearance.FontStyleDelta")));
            this.buttonMoveUp.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonMoveUp.Appearance.GradientMode")));
            this.buttonMoveUp.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonMoveUp.Appearance.Image")));
            this.buttonMoveUp.Appearance.Options.UseFont = true;
            this.buttonMoveUp.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMoveUp.ImageOptions.ImageIndex")));
            this.buttonMoveUp.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMoveUp.ImageOptions.SvgImage")));
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.WantDrawFocusRectangle = true;
            this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
            // 
            // buttonMoveDown
            // 
            resources.ApplyResources(this.buttonMoveDown, "buttonMoveDown");
            this.buttonMoveDown.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonMoveDown.Appearance.Font")));
            this.buttonMoveDown.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonMoveDown.Appearance.FontSizeDelta")));
            this.buttonMoveDown.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonMoveDown.Appearance.FontStyleDelta")));
            this.buttonMoveDown.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonMoveDown.Appearance.GradientMode")));
            this.buttonMoveDown.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonMoveDown.Appearance.Image")));
            this.buttonMoveDown.Appearance.Options.UseFont = true;
            this.buttonMoveDown.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMoveDown.ImageOptions.ImageIndex")));
            this.buttonMoveDown.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMoveDown.ImageOptions.SvgImage")));
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.WantDrawFocusRectangle = true;
            this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonDelete.Appearance.Font")));
            this.buttonDelete.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonDelete.Appearance.FontSizeDelta")));
            this.buttonDelete.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonDelete.Appearance.FontStyleDelta")));
            this.buttonDelete.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonDelete.Appearance.GradientMode")));
            this.buttonDelete.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonDelete.Appearance.Image")));
            this.buttonDelete.Appearance.Options.UseFont = true;
            this.buttonDelete.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonDelete.ImageOptions.ImageIndex")));
            this.buttonDelete.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonDelete.ImageOptions.SvgImage")));
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.WantDrawFocusRectangle = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonEdit.Appearance.Font")));
            this.buttonEdit.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonEdit.Appearance.FontSizeDelta")));
            this.buttonEdit.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonEdit.Appearance.FontStyleDelta")));
            this.buttonEdit.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonEdit.Appearance.GradientMode")));
            this.buttonEdit.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonEdit.Appearance.Image")));
            this.buttonEdit.Appearance.Options.UseFont = true;
            this.buttonEdit.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonEdit.ImageOptions.ImageIndex")));
            this.buttonEdit.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonEdit.ImageOptions.SvgImage")));
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.WantDrawFocusRectangle = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonNew
            // 
            resources.ApplyResources(this.buttonNew, "buttonNew");
            this.buttonNew.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonNew.Appearance.Font")));
            this.buttonNew.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonNew.Appearance.FontSizeDelta")));
            this.buttonNew.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonNew.Appearance.FontStyleDelta")));
            this.buttonNew.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonNew.Appearance.GradientMode")));
            this.buttonNew.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonNew.Appearance.Image")));
            this.buttonNew.Appearance.Options.UseFont = true;
            this.buttonNew.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonNew.ImageOptions.ImageIndex")));
            this.buttonNew.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonNew.ImageOptions.SvgImage")));
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.WantDrawFocusRectangle = true;
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
            this.buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
            this.buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
            this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
            this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            this.buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
            this.buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
            this.buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
            this.buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
            this.buttonOK.Appearance.Options.UseFont = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
            this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.WantDrawFocusRectangle = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "info");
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
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
            this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
            this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
            this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
            this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
            this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
            this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
            this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
            this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
            this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
            this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
            this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
            this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Manager = this.barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
            this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
            this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
            this.buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // ConfigureBugEnteringFieldInfosForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("ConfigureBugEnteringFieldInfosForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("ConfigureBugEnteringFieldInfosForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("ConfigureBugEnteringFieldInfosForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("ConfigureBugEnteringFieldInfosForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigureBugEnteringFieldInfosForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TestResultFieldInfosEditForm_FormClosing);
            this.Load += new System.EventHandler(this.TestResultFieldInfosEditForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.infosGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.infosGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

	}
	private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panel1;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonMoveUp;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonMoveDown;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDelete;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonEdit;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonNew;
	private System.Windows.Forms.ImageList imageList1;
	private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl infosGridControl;
	private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView infosGridView;
	private DevExpress.XtraGrid.Columns.GridColumn fieldGridColumn;
	private DevExpress.XtraGrid.Columns.GridColumn typeGridColumn;
	private DevExpress.XtraGrid.Columns.GridColumn lineCountGridColumn;
	private DevExpress.XtraGrid.Columns.GridColumn invisibleSortGridColumn;
	private DevExpress.XtraBars.BarManager barManager;
	private DevExpress.XtraBars.BarDockControl barDockControlTop;
	private DevExpress.XtraBars.BarDockControl barDockControlBottom;
	private DevExpress.XtraBars.BarDockControl barDockControlLeft;
	private DevExpress.XtraBars.BarDockControl barDockControlRight;
	private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
	private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
	private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
}
