using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.Utils.Layout;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Text;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTab;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomSpinEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using ZetaShortPaths;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.Main.Project.TestResults;

public partial class TestResultEditForm : ExtendedFormBase
{
	private System.ComponentModel.IContainer components;

	private DevExpress.Utils.Layout.TablePanel resultTablePanel;
	private DevExpress.Utils.Layout.TablePanel appearanceTablePanel;
	private DevExpress.Utils.Layout.TablePanel bugTrackerTablePanel;
	private DevExpress.Utils.Layout.TablePanel footerTablePanel;
	private MySimpleButton buttonCancel;

	private MySimpleButton buttonOK;

	private MyTextEdit shortNameTextBox;

	private MyTextEdit textBoxName;

	private MyLabelControl label10;

	private MyLabelControl label1;

	private MyLabelControl label6;

	private ImagePreviewUserControl imageControl;

	private MyDropDownButton buttonImageSelect;

	private MyLabelControl label2;

	private MyLabelControl label7;

	private MyLabelControl label3;

	private MyTextEdit textBoxTextColor;

	private MyDropDownButton buttonColorOptions;

	private MyTextEdit textBoxChartColor;

	private MyLabelControl myLabelControl1;

	private MyDropDownButton buttonChartColorOptions;

	private System.Windows.Forms.Timer updateUITimer;

	private DevExpress.XtraEditors.XtraScrollableControl bugTrackerScrollPanel;

	private MySimpleButton buttonConfigureBugTracker;

	private MyXtraTabControl xtraTabControl1;

	private MyXtraTabPage xtraTabPage1;

	private MyXtraTabPage xtraTabPage2;

	private MyXtraTabPage xtraTabPage4;

	private MyXtraTabPage informationTabPage;

	private ExtendedPropertyGridControl propertyGrid;

	private MySpinEdit textBoxOrderPosition;

	private ImageComboBoxEdit treeImageKeyComboBoxEdit;

	private BarManager barManager;

	private BarDockControl barDockControlTop;

	private BarDockControl barDockControlBottom;

	private BarDockControl barDockControlLeft;

	private BarDockControl barDockControlRight;

	private PopupMenu textColorOptionsPopupMenu;

	private BarButtonItem buttonColorSelect;

	private BarButtonItem buttonColorGreen;

	private BarButtonItem buttonColorYellow;

	private BarButtonItem buttonColorRed;

	private PopupMenu chartColorOptionsPopupMenu;

	private BarButtonItem buttonChartTextColorSelect;

	private BarButtonItem buttonChartColorRed;

	private BarButtonItem buttonChartColorYellow;

	private BarButtonItem buttonChartColorGreen;

	private BarButtonItem buttonChartColorOnlineTool;

	private BarButtonItem buttonTextColorOnlineTool;

	private MyCheckEdit checkEditIsSelectable;

	private MyLabelControl bugTrackerInfosLabel;

	private FormBottomPanel formBottomPanel1;

	private PopupMenu smallImageOptionsPopupMenu;

	private BarButtonItem buttonSelectImage;

	private BarSubItem buttonPredefinedImage;

	private BarButtonItem barButtonItem3;

	private BarButtonItem buttonNoImage;

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		var resources = new System.ComponentModel.ComponentResourceManager(typeof(TestResultEditForm));
		buttonCancel = new MySimpleButton();
		buttonOK = new MySimpleButton();
		shortNameTextBox = new MyTextEdit();
		textBoxName = new MyTextEdit();
		label10 = new MyLabelControl();
		label1 = new MyLabelControl();
		label6 = new MyLabelControl();
		imageControl = new ImagePreviewUserControl();
		buttonImageSelect = new MyDropDownButton();
		smallImageOptionsPopupMenu = new PopupMenu(components);
		buttonSelectImage = new BarButtonItem();
		buttonPredefinedImage = new BarSubItem();
		barButtonItem3 = new BarButtonItem();
		buttonNoImage = new BarButtonItem();
		barManager = new BarManager(components);
		barDockControlTop = new BarDockControl();
		barDockControlBottom = new BarDockControl();
		barDockControlLeft = new BarDockControl();
		barDockControlRight = new BarDockControl();
		buttonColorSelect = new BarButtonItem();
		buttonColorGreen = new BarButtonItem();
		buttonColorYellow = new BarButtonItem();
		buttonColorRed = new BarButtonItem();
		buttonChartTextColorSelect = new BarButtonItem();
		buttonChartColorRed = new BarButtonItem();
		buttonChartColorYellow = new BarButtonItem();
		buttonChartColorGreen = new BarButtonItem();
		buttonTextColorOnlineTool = new BarButtonItem();
		buttonChartColorOnlineTool = new BarButtonItem();
		textBoxTextColor = new MyTextEdit();
		label3 = new MyLabelControl();
		label7 = new MyLabelControl();
		label2 = new MyLabelControl();
		updateUITimer = new System.Windows.Forms.Timer(components);
		buttonConfigureBugTracker = new MySimpleButton();
		xtraTabControl1 = new MyXtraTabControl();
		xtraTabPage1 = new MyXtraTabPage();
		checkEditIsSelectable = new MyCheckEdit();
		textBoxOrderPosition = new MySpinEdit();
		xtraTabPage2 = new MyXtraTabPage();
		buttonChartColorOptions = new MyDropDownButton();
		chartColorOptionsPopupMenu = new PopupMenu(components);
		buttonColorOptions = new MyDropDownButton();
		textColorOptionsPopupMenu = new PopupMenu(components);
		textBoxChartColor = new MyTextEdit();
		myLabelControl1 = new MyLabelControl();
		treeImageKeyComboBoxEdit = new ImageComboBoxEdit();
		xtraTabPage4 = new MyXtraTabPage();
		bugTrackerInfosLabel = new MyLabelControl();
		informationTabPage = new MyXtraTabPage();
		propertyGrid = new ExtendedPropertyGridControl();
		formBottomPanel1 = new FormBottomPanel();
		((System.ComponentModel.ISupportInitialize)shortNameTextBox.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)textBoxName.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)smallImageOptionsPopupMenu).BeginInit();
		((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
		((System.ComponentModel.ISupportInitialize)textBoxTextColor.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)xtraTabControl1).BeginInit();
		xtraTabControl1.SuspendLayout();
		xtraTabPage1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)checkEditIsSelectable.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)textBoxOrderPosition.Properties).BeginInit();
		xtraTabPage2.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)chartColorOptionsPopupMenu).BeginInit();
		((System.ComponentModel.ISupportInitialize)textColorOptionsPopupMenu).BeginInit();
		((System.ComponentModel.ISupportInitialize)textBoxChartColor.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)treeImageKeyComboBoxEdit.Properties).BeginInit();
		xtraTabPage4.SuspendLayout();
		informationTabPage.SuspendLayout();
		formBottomPanel1.SuspendLayout();
		resultTablePanel = new DevExpress.Utils.Layout.TablePanel();
		((System.ComponentModel.ISupportInitialize)resultTablePanel).BeginInit();
		appearanceTablePanel = new DevExpress.Utils.Layout.TablePanel();
		((System.ComponentModel.ISupportInitialize)appearanceTablePanel).BeginInit();
		bugTrackerTablePanel = new DevExpress.Utils.Layout.TablePanel();
		((System.ComponentModel.ISupportInitialize)bugTrackerTablePanel).BeginInit();
		footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
		((System.ComponentModel.ISupportInitialize)footerTablePanel).BeginInit();
		bugTrackerScrollPanel = new DevExpress.XtraEditors.XtraScrollableControl();
		SuspendLayout();
		// 
		// buttonCancel
		// 
		resources.ApplyResources(buttonCancel, "buttonCancel");
		buttonCancel.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font");
		buttonCancel.Appearance.Options.UseFont = true;
		buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		buttonCancel.Name = "buttonCancel";
		buttonCancel.WantDrawFocusRectangle = true;
		// 
		// buttonOK
		// 
		resources.ApplyResources(buttonOK, "buttonOK");
		buttonOK.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOK.Appearance.Font");
		buttonOK.Appearance.Options.UseFont = true;
		buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		buttonOK.Name = "buttonOK";
		buttonOK.WantDrawFocusRectangle = true;
		buttonOK.Click += buttonOK_Click;
		// 
		// shortNameTextBox
		// 
		resources.ApplyResources(shortNameTextBox, "shortNameTextBox");
		shortNameTextBox.Bold = false;
		shortNameTextBox.Name = "shortNameTextBox";
		shortNameTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("shortNameTextBox.Properties.Appearance.Font");
		shortNameTextBox.Properties.Appearance.Options.UseFont = true;
		shortNameTextBox.Properties.Mask.EditMask = resources.GetString("shortNameTextBox.Properties.Mask.EditMask");
		shortNameTextBox.Properties.NullValuePrompt = resources.GetString("shortNameTextBox.Properties.NullValuePrompt");
		shortNameTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
		shortNameTextBox.TextChanged += textBoxDescription_TextChanged;
		// 
		// textBoxName
		// 
		resources.ApplyResources(textBoxName, "textBoxName");
		textBoxName.Bold = false;
		textBoxName.Name = "textBoxName";
		textBoxName.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("textBoxName.Properties.Appearance.Font");
		textBoxName.Properties.Appearance.Options.UseFont = true;
		textBoxName.Properties.NullValuePrompt = resources.GetString("textBoxName.Properties.NullValuePrompt");
		textBoxName.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
		textBoxName.TextChanged += textBoxDescription_TextChanged;
		// 
		// label10
		// 
		label10.Appearance.Font = (System.Drawing.Font)resources.GetObject("label10.Appearance.Font");
		label10.Appearance.Options.UseFont = true;
		resources.ApplyResources(label10, "label10");
		label10.Name = "label10";
		// 
		// label1
		// 
		label1.Appearance.Font = (System.Drawing.Font)resources.GetObject("label1.Appearance.Font");
		label1.Appearance.Options.UseFont = true;
		resources.ApplyResources(label1, "label1");
		label1.Name = "label1";
		// 
		// label6
		// 
		label6.Appearance.Font = (System.Drawing.Font)resources.GetObject("label6.Appearance.Font");
		label6.Appearance.Options.UseFont = true;
		resources.ApplyResources(label6, "label6");
		label6.Name = "label6";
		// 
		// imageControl
		// 
		imageControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("imageControl.Appearance.Font");
		imageControl.Appearance.Options.UseFont = true;
		imageControl.Image = null;
		resources.ApplyResources(imageControl, "imageControl");
		imageControl.Name = "imageControl";
		// 
		// buttonImageSelect
		// 
		buttonImageSelect.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonImageSelect.Appearance.Font");
		buttonImageSelect.Appearance.Options.UseFont = true;
		buttonImageSelect.DropDownControl = smallImageOptionsPopupMenu;
		buttonImageSelect.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
		resources.ApplyResources(buttonImageSelect, "buttonImageSelect");
		buttonImageSelect.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
		buttonImageSelect.ImageOptions.Image = null;
		buttonImageSelect.Name = "buttonImageSelect";
		// 
		// smallImageOptionsPopupMenu
		// 
		smallImageOptionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[]
		{
			new DevExpress.XtraBars.LinkPersistInfo(buttonSelectImage),
			new DevExpress.XtraBars.LinkPersistInfo(buttonPredefinedImage, true),
			new DevExpress.XtraBars.LinkPersistInfo(buttonNoImage, true)
		});
		smallImageOptionsPopupMenu.Manager = barManager;
		smallImageOptionsPopupMenu.Name = "smallImageOptionsPopupMenu";
		// 
		// buttonSelectImage
		// 
		resources.ApplyResources(buttonSelectImage, "buttonSelectImage");
		buttonSelectImage.Id = 10;
		buttonSelectImage.Name = "buttonSelectImage";
		buttonSelectImage.ItemClick += buttonSelectImage_ItemClick;
		// 
		// buttonPredefinedImage
		// 
		resources.ApplyResources(buttonPredefinedImage, "buttonPredefinedImage");
		buttonPredefinedImage.Id = 11;
		buttonPredefinedImage.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[]
		{
			new DevExpress.XtraBars.LinkPersistInfo(barButtonItem3)
		});
		buttonPredefinedImage.Name = "buttonPredefinedImage";
		buttonPredefinedImage.GetItemData += buttonPredefinedImage_GetItemData;
		// 
		// barButtonItem3
		// 
		resources.ApplyResources(barButtonItem3, "barButtonItem3");
		barButtonItem3.Id = 13;
		barButtonItem3.Name = "barButtonItem3";
		// 
		// buttonNoImage
		// 
		resources.ApplyResources(buttonNoImage, "buttonNoImage");
		buttonNoImage.Id = 12;
		buttonNoImage.Name = "buttonNoImage";
		buttonNoImage.ItemClick += buttonNoImage_ItemClick;
		// 
		// barManager
		// 
		barManager.DockControls.Add(barDockControlTop);
		barManager.DockControls.Add(barDockControlBottom);
		barManager.DockControls.Add(barDockControlLeft);
		barManager.DockControls.Add(barDockControlRight);
		barManager.Form = this;
		barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[]
		{
			buttonColorSelect,
			buttonColorGreen,
			buttonColorYellow,
			buttonColorRed,
			buttonChartTextColorSelect,
			buttonChartColorRed,
			buttonChartColorYellow,
			buttonChartColorGreen,
			buttonTextColorOnlineTool,
			buttonChartColorOnlineTool,
			buttonSelectImage,
			buttonPredefinedImage,
			buttonNoImage,
			barButtonItem3
		});
		barManager.MaxItemId = 14;
		// 
		// barDockControlTop
		// 
		barDockControlTop.CausesValidation = false;
		resources.ApplyResources(barDockControlTop, "barDockControlTop");
		barDockControlTop.Manager = barManager;
		// 
		// barDockControlBottom
		// 
		barDockControlBottom.CausesValidation = false;
		resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
		barDockControlBottom.Manager = barManager;
		// 
		// barDockControlLeft
		// 
		barDockControlLeft.CausesValidation = false;
		resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
		barDockControlLeft.Manager = barManager;
		// 
		// barDockControlRight
		// 
		barDockControlRight.CausesValidation = false;
		resources.ApplyResources(barDockControlRight, "barDockControlRight");
		barDockControlRight.Manager = barManager;
		// 
		// buttonColorSelect
		// 
		resources.ApplyResources(buttonColorSelect, "buttonColorSelect");
		buttonColorSelect.Id = 0;
		buttonColorSelect.Name = "buttonColorSelect";
		buttonColorSelect.ItemClick += buttonColorSelect_ItemClick;
		// 
		// buttonColorGreen
		// 
		resources.ApplyResources(buttonColorGreen, "buttonColorGreen");
		buttonColorGreen.Id = 1;
		buttonColorGreen.Name = "buttonColorGreen";
		buttonColorGreen.Tag = "7f9b3c";
		buttonColorGreen.ItemClick += buttonColorGreen_ItemClick;
		// 
		// buttonColorYellow
		// 
		resources.ApplyResources(buttonColorYellow, "buttonColorYellow");
		buttonColorYellow.Id = 2;
		buttonColorYellow.Name = "buttonColorYellow";
		buttonColorYellow.Tag = "e6b30e";
		buttonColorYellow.ItemClick += buttonColorYellow_ItemClick;
		// 
		// buttonColorRed
		// 
		resources.ApplyResources(buttonColorRed, "buttonColorRed");
		buttonColorRed.Id = 3;
		buttonColorRed.Name = "buttonColorRed";
		buttonColorRed.Tag = "c9573a";
		buttonColorRed.ItemClick += buttonColorRed_ItemClick;
		// 
		// buttonChartTextColorSelect
		// 
		resources.ApplyResources(buttonChartTextColorSelect, "buttonChartTextColorSelect");
		buttonChartTextColorSelect.Id = 4;
		buttonChartTextColorSelect.Name = "buttonChartTextColorSelect";
		buttonChartTextColorSelect.ItemClick += buttonChartTextColorSelect_ItemClick;
		// 
		// buttonChartColorRed
		// 
		resources.ApplyResources(buttonChartColorRed, "buttonChartColorRed");
		buttonChartColorRed.Id = 5;
		buttonChartColorRed.Name = "buttonChartColorRed";
		buttonChartColorRed.Tag = "D86243";
		buttonChartColorRed.ItemClick += buttonChartColorRed_ItemClick;
		// 
		// buttonChartColorYellow
		// 
		resources.ApplyResources(buttonChartColorYellow, "buttonChartColorYellow");
		buttonChartColorYellow.Id = 6;
		buttonChartColorYellow.Name = "buttonChartColorYellow";
		buttonChartColorYellow.Tag = "FBD046";
		buttonChartColorYellow.ItemClick += buttonChartColorYellow_ItemClick;
		// 
		// buttonChartColorGreen
		// 
		resources.ApplyResources(buttonChartColorGreen, "buttonChartColorGreen");
		buttonChartColorGreen.Id = 7;
		buttonChartColorGreen.Name = "buttonChartColorGreen";
		buttonChartColorGreen.Tag = "A1C057";
		buttonChartColorGreen.ItemClick += buttonChartColorGreen_ItemClick;
		// 
		// buttonTextColorOnlineTool
		// 
		resources.ApplyResources(buttonTextColorOnlineTool, "buttonTextColorOnlineTool");
		buttonTextColorOnlineTool.Id = 8;
		buttonTextColorOnlineTool.Name = "buttonTextColorOnlineTool";
		buttonTextColorOnlineTool.ItemClick += buttonTextColorOnlineTool_ItemClick;
		// 
		// buttonChartColorOnlineTool
		// 
		resources.ApplyResources(buttonChartColorOnlineTool, "buttonChartColorOnlineTool");
		buttonChartColorOnlineTool.Id = 9;
		buttonChartColorOnlineTool.Name = "buttonChartColorOnlineTool";
		buttonChartColorOnlineTool.ItemClick += buttonChartColorOnlineTool_ItemClick;
		// 
		// textBoxTextColor
		// 
		textBoxTextColor.Bold = false;
		resources.ApplyResources(textBoxTextColor, "textBoxTextColor");
		textBoxTextColor.Name = "textBoxTextColor";
		textBoxTextColor.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("textBoxTextColor.Properties.Appearance.Font");
		textBoxTextColor.Properties.Appearance.Options.UseFont = true;
		textBoxTextColor.Properties.NullValuePrompt = resources.GetString("textBoxTextColor.Properties.NullValuePrompt");
		textBoxTextColor.Properties.ReadOnly = true;
		textBoxTextColor.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
		textBoxTextColor.TextChanged += textBoxColor_TextChanged;
		// 
		// label3
		// 
		label3.Appearance.Font = (System.Drawing.Font)resources.GetObject("label3.Appearance.Font");
		label3.Appearance.Options.UseFont = true;
		resources.ApplyResources(label3, "label3");
		label3.Name = "label3";
		// 
		// label7
		// 
		label7.Appearance.Font = (System.Drawing.Font)resources.GetObject("label7.Appearance.Font");
		label7.Appearance.Options.UseFont = true;
		resources.ApplyResources(label7, "label7");
		label7.Name = "label7";
		// 
		// label2
		// 
		label2.Appearance.Font = (System.Drawing.Font)resources.GetObject("label2.Appearance.Font");
		label2.Appearance.Options.UseFont = true;
		resources.ApplyResources(label2, "label2");
		label2.Name = "label2";
		// 
		// updateUITimer
		// 
		updateUITimer.Interval = 300;
		updateUITimer.Tick += updateUITimer_Tick;
		// 
		// buttonConfigureBugTracker
		// 
		buttonConfigureBugTracker.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonConfigureBugTracker.Appearance.Font");
		buttonConfigureBugTracker.Appearance.Options.UseFont = true;
		resources.ApplyResources(buttonConfigureBugTracker, "buttonConfigureBugTracker");
		buttonConfigureBugTracker.Name = "buttonConfigureBugTracker";
		buttonConfigureBugTracker.WantDrawFocusRectangle = true;
		buttonConfigureBugTracker.Click += buttonConfigureBugTracker_Click;
		// 
		// xtraTabControl1
		// 
		xtraTabControl1.AppearancePage.Header.Font = (System.Drawing.Font)resources.GetObject("xtraTabControl1.AppearancePage.Header.Font");
		xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
		resources.ApplyResources(xtraTabControl1, "xtraTabControl1");
		xtraTabControl1.Name = "xtraTabControl1";
		xtraTabControl1.SelectedTabPage = xtraTabPage1;
		xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[]
		{
			xtraTabPage1,
			xtraTabPage2,
			xtraTabPage4,
			informationTabPage
		});
		// 
		// xtraTabPage1
		// 
		xtraTabPage1.Controls.Add(checkEditIsSelectable);
		xtraTabPage1.Controls.Add(textBoxOrderPosition);
		xtraTabPage1.Controls.Add(label1);
		xtraTabPage1.Controls.Add(shortNameTextBox);
		xtraTabPage1.Controls.Add(label6);
		xtraTabPage1.Controls.Add(textBoxName);
		xtraTabPage1.Controls.Add(label10);
		xtraTabPage1.Name = "xtraTabPage1";
		resources.ApplyResources(xtraTabPage1, "xtraTabPage1");
		xtraTabPage1.Padding = System.Windows.Forms.Padding.Empty;
		// 
		// checkEditIsSelectable
		// 
		resources.ApplyResources(checkEditIsSelectable, "checkEditIsSelectable");
		checkEditIsSelectable.Name = "checkEditIsSelectable";
		checkEditIsSelectable.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("checkEditIsSelectable.Properties.Appearance.Font");
		checkEditIsSelectable.Properties.Appearance.Options.UseFont = true;
		checkEditIsSelectable.Properties.AutoWidth = true;
		checkEditIsSelectable.Properties.Caption = resources.GetString("checkEditIsSelectable.Properties.Caption");
		// 
		// textBoxOrderPosition
		// 
		resources.ApplyResources(textBoxOrderPosition, "textBoxOrderPosition");
		textBoxOrderPosition.Name = "textBoxOrderPosition";
		textBoxOrderPosition.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("textBoxOrderPosition.Properties.Appearance.Font");
		textBoxOrderPosition.Properties.Appearance.Options.UseFont = true;
		textBoxOrderPosition.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
		{
			new DevExpress.XtraEditors.Controls.EditorButton()
		});
		textBoxOrderPosition.Properties.IsFloatValue = false;
		textBoxOrderPosition.Properties.Mask.EditMask = resources.GetString("textBoxOrderPosition.Properties.Mask.EditMask");
		textBoxOrderPosition.Properties.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
		textBoxOrderPosition.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
		textBoxOrderPosition.Properties.NullValuePrompt = resources.GetString("textBoxOrderPosition.Properties.NullValuePrompt");
		// 
		// xtraTabPage2
		// 
		xtraTabPage2.Controls.Add(buttonChartColorOptions);
		xtraTabPage2.Controls.Add(buttonColorOptions);
		xtraTabPage2.Controls.Add(textBoxChartColor);
		xtraTabPage2.Controls.Add(myLabelControl1);
		xtraTabPage2.Controls.Add(textBoxTextColor);
		xtraTabPage2.Controls.Add(buttonImageSelect);
		xtraTabPage2.Controls.Add(label2);
		xtraTabPage2.Controls.Add(imageControl);
		xtraTabPage2.Controls.Add(label7);
		xtraTabPage2.Controls.Add(label3);
		xtraTabPage2.Controls.Add(treeImageKeyComboBoxEdit);
		xtraTabPage2.Name = "xtraTabPage2";
		resources.ApplyResources(xtraTabPage2, "xtraTabPage2");
		xtraTabPage2.Padding = System.Windows.Forms.Padding.Empty;
		// 
		// buttonChartColorOptions
		// 
		buttonChartColorOptions.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonChartColorOptions.Appearance.Font");
		buttonChartColorOptions.Appearance.Options.UseFont = true;
		buttonChartColorOptions.DropDownControl = chartColorOptionsPopupMenu;
		buttonChartColorOptions.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
		resources.ApplyResources(buttonChartColorOptions, "buttonChartColorOptions");
		buttonChartColorOptions.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
		buttonChartColorOptions.ImageOptions.Image = null;
		buttonChartColorOptions.Name = "buttonChartColorOptions";
		// 
		// chartColorOptionsPopupMenu
		// 
		chartColorOptionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[]
		{
			new DevExpress.XtraBars.LinkPersistInfo(buttonChartTextColorSelect),
			new DevExpress.XtraBars.LinkPersistInfo(buttonChartColorRed, true),
			new DevExpress.XtraBars.LinkPersistInfo(buttonChartColorYellow),
			new DevExpress.XtraBars.LinkPersistInfo(buttonChartColorGreen),
			new DevExpress.XtraBars.LinkPersistInfo(buttonChartColorOnlineTool, true)
		});
		chartColorOptionsPopupMenu.Manager = barManager;
		chartColorOptionsPopupMenu.Name = "chartColorOptionsPopupMenu";
		chartColorOptionsPopupMenu.BeforePopup += chartColorOptionsPopupMenu_BeforePopup;
		// 
		// buttonColorOptions
		// 
		buttonColorOptions.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonColorOptions.Appearance.Font");
		buttonColorOptions.Appearance.Options.UseFont = true;
		buttonColorOptions.DropDownControl = textColorOptionsPopupMenu;
		buttonColorOptions.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
		resources.ApplyResources(buttonColorOptions, "buttonColorOptions");
		buttonColorOptions.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
		buttonColorOptions.ImageOptions.Image = null;
		buttonColorOptions.MenuManager = barManager;
		buttonColorOptions.Name = "buttonColorOptions";
		// 
		// textColorOptionsPopupMenu
		// 
		textColorOptionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[]
		{
			new DevExpress.XtraBars.LinkPersistInfo(buttonColorSelect),
			new DevExpress.XtraBars.LinkPersistInfo(buttonColorRed, true),
			new DevExpress.XtraBars.LinkPersistInfo(buttonColorYellow),
			new DevExpress.XtraBars.LinkPersistInfo(buttonColorGreen),
			new DevExpress.XtraBars.LinkPersistInfo(buttonTextColorOnlineTool, true)
		});
		textColorOptionsPopupMenu.Manager = barManager;
		textColorOptionsPopupMenu.Name = "textColorOptionsPopupMenu";
		textColorOptionsPopupMenu.BeforePopup += textColorOptionsPopupMenu_BeforePopup;
		// 
		// textBoxChartColor
		// 
		textBoxChartColor.Bold = false;
		resources.ApplyResources(textBoxChartColor, "textBoxChartColor");
		textBoxChartColor.Name = "textBoxChartColor";
		textBoxChartColor.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("textBoxChartColor.Properties.Appearance.Font");
		textBoxChartColor.Properties.Appearance.Options.UseFont = true;
		textBoxChartColor.Properties.NullValuePrompt = resources.GetString("textBoxChartColor.Properties.NullValuePrompt");
		textBoxChartColor.Properties.ReadOnly = true;
		textBoxChartColor.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
		textBoxChartColor.TextChanged += textBoxColor_TextChanged;
		// 
		// myLabelControl1
		// 
		myLabelControl1.Appearance.Font = (System.Drawing.Font)resources.GetObject("myLabelControl1.Appearance.Font");
		myLabelControl1.Appearance.Options.UseFont = true;
		resources.ApplyResources(myLabelControl1, "myLabelControl1");
		myLabelControl1.Name = "myLabelControl1";
		// 
		// treeImageKeyComboBoxEdit
		// 
		resources.ApplyResources(treeImageKeyComboBoxEdit, "treeImageKeyComboBoxEdit");
		treeImageKeyComboBoxEdit.Name = "treeImageKeyComboBoxEdit";
		treeImageKeyComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
		{
			new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("treeImageKeyComboBoxEdit.Properties.Buttons"))
		});
		treeImageKeyComboBoxEdit.Properties.DropDownRows = 20;
		treeImageKeyComboBoxEdit.Properties.NullValuePrompt = resources.GetString("treeImageKeyComboBoxEdit.Properties.NullValuePrompt");
		treeImageKeyComboBoxEdit.SelectedIndexChanged += comboBoxTreeImageKey_SelectedIndexChanged;
		treeImageKeyComboBoxEdit.TextChanged += textBoxColor_TextChanged;
		// 
		// xtraTabPage4
		// 
		xtraTabPage4.Controls.Add(bugTrackerInfosLabel);
		xtraTabPage4.Controls.Add(buttonConfigureBugTracker);
		xtraTabPage4.Name = "xtraTabPage4";
		resources.ApplyResources(xtraTabPage4, "xtraTabPage4");
		xtraTabPage4.Padding = System.Windows.Forms.Padding.Empty;
		// 
		// bugTrackerInfosLabel
		// 
		resources.ApplyResources(bugTrackerInfosLabel, "bugTrackerInfosLabel");
		bugTrackerInfosLabel.Appearance.Font = (System.Drawing.Font)resources.GetObject("bugTrackerInfosLabel.Appearance.Font");
		bugTrackerInfosLabel.Appearance.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
		bugTrackerInfosLabel.Appearance.Options.UseFont = true;
		bugTrackerInfosLabel.Appearance.Options.UseForeColor = true;
		bugTrackerInfosLabel.Appearance.Options.UseTextOptions = true;
		bugTrackerInfosLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
		bugTrackerInfosLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
		bugTrackerInfosLabel.Name = "bugTrackerInfosLabel";
		// 
		// informationTabPage
		// 
		informationTabPage.Controls.Add(propertyGrid);
		informationTabPage.Name = "informationTabPage";
		resources.ApplyResources(informationTabPage, "informationTabPage");
		// 
		// propertyGrid
		// 
		propertyGrid.Appearance.Font = (System.Drawing.Font)resources.GetObject("propertyGrid.Appearance.Font");
		propertyGrid.Appearance.Options.UseFont = true;
		resources.ApplyResources(propertyGrid, "propertyGrid");
		propertyGrid.Name = "propertyGrid";
		propertyGrid.ShowCategories = true;
		// 
		// formBottomPanel1
		// 
		formBottomPanel1.Controls.Add(buttonCancel);
		formBottomPanel1.Controls.Add(buttonOK);
		resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
		formBottomPanel1.Name = "formBottomPanel1";
		// 
		// TestResultEditForm
		// 
		AcceptButton = buttonOK;
		Appearance.Options.UseFont = true;
		AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		CancelButton = buttonCancel;
		resources.ApplyResources(this, "$this");
		Controls.Add(xtraTabControl1);
		Controls.Add(formBottomPanel1);
		Controls.Add(barDockControlLeft);
		Controls.Add(barDockControlRight);
		Controls.Add(barDockControlBottom);
		Controls.Add(barDockControlTop);
		IconOptions.ShowIcon = false;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "TestResultEditForm";
		ShowInTaskbar = false;
		FormClosing += TestResultEditForm_FormClosing;
		Load += TestResultEditForm_Load;
		Shown += TestResultEditForm_Shown;

		void placeInCell(DevExpress.Utils.Layout.TablePanel panel, System.Windows.Forms.Control control, int row, int column, System.Windows.Forms.DockStyle dock, System.Windows.Forms.Padding margin, int tabIndex)
		{
			panel.Controls.Add(control);
			panel.SetRow(control, row);
			panel.SetColumn(control, column);
			control.Dock = dock;
			control.Margin = margin;
			control.TabIndex = tabIndex;
			control.MinimumSize = System.Drawing.Size.Empty;
			control.MaximumSize = System.Drawing.Size.Empty;
		}

		// 
		// resultTablePanel
		// 
		xtraTabPage1.Controls.Add(resultTablePanel);
		resultTablePanel.Name = "resultTablePanel";
		resultTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
		resultTablePanel.AutoSize = true;
		resultTablePanel.Padding = new System.Windows.Forms.Padding(19, 19, 24, 16);
		resultTablePanel.TabIndex = 0;
		resultTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		resultTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
		resultTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		placeInCell(resultTablePanel, label1, 0, 0, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 3, 6, 0), 0);
		placeInCell(resultTablePanel, shortNameTextBox, 0, 1, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 0, 0, 6), 1);
		resultTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		placeInCell(resultTablePanel, label10, 1, 0, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 3, 6, 0), 2);
		placeInCell(resultTablePanel, textBoxName, 1, 1, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 0, 0, 6), 3);
		resultTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		placeInCell(resultTablePanel, label6, 2, 0, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 3, 6, 0), 4);
		placeInCell(resultTablePanel, textBoxOrderPosition, 2, 1, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 0, 0, 6), 5);
		textBoxOrderPosition.Dock = System.Windows.Forms.DockStyle.Left;
		textBoxOrderPosition.Size = new System.Drawing.Size(63, 24);
		textBoxOrderPosition.MaximumSize = new System.Drawing.Size(63, 0);
		resultTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		placeInCell(resultTablePanel, checkEditIsSelectable, 3, 1, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0), 6);
		checkEditIsSelectable.Properties.AutoWidth = false;
		checkEditIsSelectable.Properties.AutoHeight = true;
		checkEditIsSelectable.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
		// 
		// appearanceTablePanel
		// 
		xtraTabPage2.Controls.Add(appearanceTablePanel);
		appearanceTablePanel.Name = "appearanceTablePanel";
		appearanceTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
		appearanceTablePanel.AutoSize = true;
		appearanceTablePanel.Padding = new System.Windows.Forms.Padding(19, 19, 0, 16);
		appearanceTablePanel.TabIndex = 0;
		appearanceTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		appearanceTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		appearanceTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		appearanceTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
		appearanceTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		placeInCell(appearanceTablePanel, label2, 0, 0, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 6, 6, 0), 0);
		placeInCell(appearanceTablePanel, textBoxTextColor, 0, 1, System.Windows.Forms.DockStyle.None, new System.Windows.Forms.Padding(0, 2, 6, 0), 1);
		placeInCell(appearanceTablePanel, buttonColorOptions, 0, 2, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 0, 0, 6), 2);
		buttonColorOptions.AutoSize = true;
		DialogTableLayout.KeepLogicalButtonMinimum(buttonColorOptions, (System.Drawing.Size)resources.GetObject("buttonColorOptions.Size"));
		appearanceTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		placeInCell(appearanceTablePanel, myLabelControl1, 1, 0, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 6, 6, 0), 3);
		placeInCell(appearanceTablePanel, textBoxChartColor, 1, 1, System.Windows.Forms.DockStyle.None, new System.Windows.Forms.Padding(0, 2, 6, 0), 4);
		placeInCell(appearanceTablePanel, buttonChartColorOptions, 1, 2, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 0, 0, 15), 5);
		buttonChartColorOptions.AutoSize = true;
		DialogTableLayout.KeepLogicalButtonMinimum(buttonChartColorOptions, (System.Drawing.Size)resources.GetObject("buttonChartColorOptions.Size"));
		appearanceTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		placeInCell(appearanceTablePanel, label3, 2, 0, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 0, 6, 0), 6);
		placeInCell(appearanceTablePanel, imageControl, 2, 1, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 0, 6, 16), 7);
		placeInCell(appearanceTablePanel, buttonImageSelect, 2, 2, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 0, 0, 0), 8);
		buttonImageSelect.AutoSize = true;
		DialogTableLayout.KeepLogicalButtonMinimum(buttonImageSelect, (System.Drawing.Size)resources.GetObject("buttonImageSelect.Size"));
		appearanceTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		placeInCell(appearanceTablePanel, label7, 3, 0, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 0, 6, 0), 9);
		placeInCell(appearanceTablePanel, treeImageKeyComboBoxEdit, 3, 1, System.Windows.Forms.DockStyle.Top, new System.Windows.Forms.Padding(0, 0, 23, 0), 10);
		appearanceTablePanel.SetColumnSpan(treeImageKeyComboBoxEdit, 3);
		imageControl.Dock = System.Windows.Forms.DockStyle.None;
		imageControl.Size = new System.Drawing.Size(64, 64);
		imageControl.MinimumSize = new System.Drawing.Size(64, 64);
		imageControl.MaximumSize = new System.Drawing.Size(64, 64);
		imageControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
		textBoxTextColor.Size = new System.Drawing.Size(64, 24);
		textBoxChartColor.Size = new System.Drawing.Size(64, 24);
		textBoxTextColor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
		textBoxChartColor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
		xtraTabPage1.AutoScroll = true;
		xtraTabPage2.AutoScroll = true;
		// 
		// bugTrackerTablePanel
		// 
		xtraTabPage4.Controls.Add(bugTrackerTablePanel);
		bugTrackerTablePanel.Name = "bugTrackerTablePanel";
		bugTrackerTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
		bugTrackerTablePanel.AutoSize = false;
		bugTrackerTablePanel.Padding = new System.Windows.Forms.Padding(19, 19, 19, 16);
		bugTrackerTablePanel.TabIndex = 0;
		bugTrackerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		bugTrackerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
		bugTrackerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		bugTrackerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
		placeInCell(bugTrackerTablePanel, bugTrackerScrollPanel, 1, 0, System.Windows.Forms.DockStyle.Fill, new System.Windows.Forms.Padding(0, 0, 0, 0), 0);
		bugTrackerScrollPanel.Name = "bugTrackerScrollPanel";
		bugTrackerTablePanel.SetColumnSpan(bugTrackerScrollPanel, 2);
		bugTrackerScrollPanel.Controls.Add(bugTrackerInfosLabel);
		bugTrackerInfosLabel.Dock = System.Windows.Forms.DockStyle.Top;
		placeInCell(bugTrackerTablePanel, buttonConfigureBugTracker, 0, 0, System.Windows.Forms.DockStyle.Fill, new System.Windows.Forms.Padding(0, 0, 0, 20), 1);
		buttonConfigureBugTracker.AutoSize = true;
		DialogTableLayout.KeepLogicalButtonMinimum(buttonConfigureBugTracker, (System.Drawing.Size)resources.GetObject("buttonConfigureBugTracker.Size"));
		informationTabPage.Padding = new System.Windows.Forms.Padding(16);
		propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
		// 
		// footer
		// 
		formBottomPanel1.AutoSize = true;
		formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
		formBottomPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
		formBottomPanel1.TabIndex = 1;
		formBottomPanel1.Controls.Add(footerTablePanel);
		footerTablePanel.Name = "footerTablePanel";
		footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
		footerTablePanel.AutoSize = true;
		footerTablePanel.Padding = new System.Windows.Forms.Padding(0);
		footerTablePanel.TabIndex = 0;
		footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
		footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
		placeInCell(footerTablePanel, buttonOK, 0, 1, System.Windows.Forms.DockStyle.Fill, new System.Windows.Forms.Padding(3), 0);
		placeInCell(footerTablePanel, buttonCancel, 0, 2, System.Windows.Forms.DockStyle.Fill, new System.Windows.Forms.Padding(3), 1);
		buttonOK.AutoSize = true;
		DialogTableLayout.KeepLogicalButtonMinimum(buttonOK, (System.Drawing.Size)resources.GetObject("buttonOK.Size"));
		buttonCancel.AutoSize = true;
		DialogTableLayout.KeepLogicalButtonMinimum(buttonCancel, (System.Drawing.Size)resources.GetObject("buttonCancel.Size"));
		foreach (MyLabelControl labelControl in new[] { label1, label10, label6, label2, myLabelControl1, label3, label7 })
		{
			labelControl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Default;
			labelControl.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
		}
		bugTrackerInfosLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
		bugTrackerInfosLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
		shortNameTextBox.Properties.AutoHeight = true;
		textBoxName.Properties.AutoHeight = true;
		textBoxOrderPosition.Properties.AutoHeight = true;
		textBoxTextColor.Properties.AutoHeight = true;
		textBoxChartColor.Properties.AutoHeight = true;
		treeImageKeyComboBoxEdit.Properties.AutoHeight = true;
		xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
		xtraTabControl1.TabIndex = 0;
		MinimumSize = new System.Drawing.Size(476, 550);
		ClientSize = new System.Drawing.Size(474, 518);
		((System.ComponentModel.ISupportInitialize)shortNameTextBox.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)textBoxName.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)smallImageOptionsPopupMenu).EndInit();
		((System.ComponentModel.ISupportInitialize)barManager).EndInit();
		((System.ComponentModel.ISupportInitialize)textBoxTextColor.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)xtraTabControl1).EndInit();
		xtraTabControl1.ResumeLayout(false);
		xtraTabPage1.ResumeLayout(false);
		xtraTabPage1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)checkEditIsSelectable.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)textBoxOrderPosition.Properties).EndInit();
		xtraTabPage2.ResumeLayout(false);
		xtraTabPage2.PerformLayout();
		((System.ComponentModel.ISupportInitialize)chartColorOptionsPopupMenu).EndInit();
		((System.ComponentModel.ISupportInitialize)textColorOptionsPopupMenu).EndInit();
		((System.ComponentModel.ISupportInitialize)textBoxChartColor.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)treeImageKeyComboBoxEdit.Properties).EndInit();
		xtraTabPage4.ResumeLayout(false);
		informationTabPage.ResumeLayout(false);
		formBottomPanel1.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)resultTablePanel).EndInit();
		((System.ComponentModel.ISupportInitialize)appearanceTablePanel).EndInit();
		((System.ComponentModel.ISupportInitialize)bugTrackerTablePanel).EndInit();
		((System.ComponentModel.ISupportInitialize)footerTablePanel).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}
}
