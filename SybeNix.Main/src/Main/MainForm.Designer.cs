namespace SybeNix.Main.Main
{
	using DevExpress.XtraBars;
	using DevExpress.Utils;
	using DevExpress.XtraBars.Ribbon;
	using System.Windows.Forms;
	using System;
	using DevExpress.Skins;
	using DevExpress.LookAndFeel;
    using DevExpress.XtraEditors.Repository;
    using RightArea;
    using RightArea.Main;
    using SybeNix.Main.Main.LeftTree;
    using ExtendedControlsLibrary.Skinning.CustomSplitContainer;
    using ExtendedControlsLibrary.Skinning.CustomPanel;

    partial class MainForm
    {

    
        #region app

        #region avoid png bug in vs2008 form designer

        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mainFormSplitContainer = new MySimpleSplitContainerControl();
			this.mainTreeControl = new MainTreeControlNew();
			this.mainAreaControl = new MainAreaControl();
			this.ribbon = new SybeNix.Main.Main.Ribbons.MyRibbonControl();
			this.myMainFormBarAndDockingController1 = new SybeNix.Main.Main.Ribbons.Helper.MyMainFormBarAndDockingController(this.components);
			this.openProjectToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.buttonCreateNewProject = new DevExpress.XtraBars.BarButtonItem();
			this.closeCurrentProjectToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.attributeStylesToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.testvariantsToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.userManagementToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.myPersonalProjectSettingsToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.projectSettingsToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.editToolStripMenuItem1 = new DevExpress.XtraBars.BarButtonItem();
			this.cutToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.copyToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.pasteToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.deleteToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.findToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.refreshAllToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.optionsToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.showStartupCenterToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.showCachingStatisticsToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.licensingToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.backToolStripButton = new DevExpress.XtraBars.BarButtonItem();
			this.forwardToolStripButton = new DevExpress.XtraBars.BarButtonItem();
			this.startTestToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.continueTestToolStripButton = new DevExpress.XtraBars.BarButtonItem();
			this.onlineManualToolStripButton = new DevExpress.XtraBars.BarButtonItem();
			this.remoteSupportToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.backgroundStateToolStripLabel = new DevExpress.XtraBars.BarStaticItem();
			this.mainStatusStripInfoLabel = new DevExpress.XtraBars.BarStaticItem();
			this.loggedInUserToolStripStatusLabel = new DevExpress.XtraBars.BarStaticItem();
			this.infoToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItem4 = new DevExpress.XtraBars.BarButtonItem();
			this.userToolsBarSubMenuItem = new DevExpress.XtraBars.BarSubItem();
			this.filterToolStripDropDownButton = new DevExpress.XtraBars.BarSubItem();
			this.removeFilterToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.inviteWebAccessUsersButton = new DevExpress.XtraBars.BarButtonItem();
			this.buttonStartReportDesigner = new DevExpress.XtraBars.BarButtonItem();
			this.warningStaticLabel = new DevExpress.XtraBars.BarStaticItem();
			this.SendEMailButton = new DevExpress.XtraBars.BarButtonItem();
			this.betaStaticLabel = new DevExpress.XtraBars.BarStaticItem();
			this.openProjectsDropDownItem = new DevExpress.XtraBars.BarSubItem();
			this.buttonClearMruList = new DevExpress.XtraBars.BarButtonItem();
			this.buttonClipboard = new DevExpress.XtraBars.BarSubItem();
			this.buttonQuickStyles = new DevExpress.XtraBars.BarButtonItem();
			this.buttonUpdateAvailable = new DevExpress.XtraBars.BarButtonItem();
			this.buttonBackup = new DevExpress.XtraBars.BarSubItem();
			this.buttonCreateBackup = new DevExpress.XtraBars.BarButtonItem();
			this.buttonRestoreBackup = new DevExpress.XtraBars.BarButtonItem();
			this.configureBackupToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.buttonCheckForUpdates = new DevExpress.XtraBars.BarButtonItem();
			this.cannedExternalToolsButton = new DevExpress.XtraBars.BarButtonItem();
			this.findSubMenu = new DevExpress.XtraBars.BarSubItem();
			this.buttonFindTestCases = new DevExpress.XtraBars.BarButtonItem();
			this.buttonOpenProjectInWeb = new DevExpress.XtraBars.BarButtonItem();
			this.buttonOpenServerAdministration = new DevExpress.XtraBars.BarButtonItem();
			this.buttonOpenSystemHealth = new DevExpress.XtraBars.BarButtonItem();
			this.startRibbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
			this.updateAvailablePageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.projectRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.ribbonPageGroup2 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.ribbonPageGroup4 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.ribbonPageGroup5 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.ribbonPageGroup3 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.manageRibbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
			this.ribbonPageGroup6 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.applicationSettingsRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.helpRibbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
			this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.repositoryItemPictureEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
			this.statusStrip1 = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
			this.clientPanel = new MyPanelControl();
			this.keepAliveTimer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.mainFormSplitContainer)).BeginInit();
			this.mainFormSplitContainer.Panel1.SuspendLayout();
			this.mainFormSplitContainer.Panel2.SuspendLayout();
			this.mainFormSplitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ribbon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.myMainFormBarAndDockingController1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clientPanel)).BeginInit();
			this.clientPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainFormSplitContainer
			// 
			this.mainFormSplitContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
			resources.ApplyResources(this.mainFormSplitContainer, "mainFormSplitContainer");
			this.mainFormSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.mainFormSplitContainer.Name = "mainFormSplitContainer";
			// 
			// mainFormSplitContainer.Panel1
			// 
			this.mainFormSplitContainer.Panel1.Controls.Add(this.mainTreeControl);
			resources.ApplyResources(this.mainFormSplitContainer.Panel1, "mainFormSplitContainer.Panel1");
			// 
			// mainFormSplitContainer.Panel2
			// 
			this.mainFormSplitContainer.Panel2.Controls.Add(this.mainAreaControl);
			resources.ApplyResources(this.mainFormSplitContainer.Panel2, "mainFormSplitContainer.Panel2");
			// 
			// mainTreeControl
			// 
			this.mainTreeControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("mainTreeControl.Appearance.Font")));
			this.mainTreeControl.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.mainTreeControl, "mainTreeControl");
			this.mainTreeControl.Name = "mainTreeControl";
			// 
			// mainAreaControl
			// 
			this.mainAreaControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("mainAreaControl.Appearance.Font")));
			this.mainAreaControl.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.mainAreaControl, "mainAreaControl");
			this.mainAreaControl.Name = "mainAreaControl";

            this.ribbon.AllowMinimizeRibbon = false;
			resources.ApplyResources(this.ribbon, "ribbon");
			this.ribbon.Controller = this.myMainFormBarAndDockingController1;
			this.ribbon.ExpandCollapseItem.Id = 0;
			this.ribbon.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbon.ExpandCollapseItem,
            this.openProjectToolStripMenuItem,
            this.buttonCreateNewProject,
            this.closeCurrentProjectToolStripMenuItem,
            this.attributeStylesToolStripMenuItem,
            this.testvariantsToolStripMenuItem,
            this.userManagementToolStripMenuItem,
            this.myPersonalProjectSettingsToolStripMenuItem,
            this.projectSettingsToolStripMenuItem,
            this.editToolStripMenuItem1,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.findToolStripMenuItem,
            this.refreshAllToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.showStartupCenterToolStripMenuItem,
            this.showCachingStatisticsToolStripMenuItem,
            this.licensingToolStripMenuItem,
            this.backToolStripButton,
            this.forwardToolStripButton,
            this.startTestToolStripMenuItem,
            this.continueTestToolStripButton,
            this.onlineManualToolStripButton,
            this.remoteSupportToolStripMenuItem,
            this.backgroundStateToolStripLabel,
            this.mainStatusStripInfoLabel,
            this.loggedInUserToolStripStatusLabel,
            this.infoToolStripMenuItem,
            this.barButtonItem1,
            this.barButtonItem2,
            this.barButtonItem3,
            this.barButtonItem4,
            this.userToolsBarSubMenuItem,
            this.filterToolStripDropDownButton,
            this.removeFilterToolStripMenuItem,
            this.inviteWebAccessUsersButton,
            this.buttonStartReportDesigner,
            this.warningStaticLabel,
            this.SendEMailButton,
            this.betaStaticLabel,
            this.openProjectsDropDownItem,
            this.buttonClearMruList,
            this.buttonClipboard,
            this.buttonQuickStyles,
            this.buttonUpdateAvailable,
            this.buttonBackup,
            this.buttonCreateBackup,
            this.buttonRestoreBackup,
            this.configureBackupToolStripMenuItem,
            this.buttonCheckForUpdates,
            this.cannedExternalToolsButton,
            this.findSubMenu,
            this.buttonFindTestCases,
            this.buttonOpenProjectInWeb,
            this.buttonOpenServerAdministration,
            this.buttonOpenSystemHealth});
			this.ribbon.ItemsVertAlign = DevExpress.Utils.VertAlignment.Top;
			this.ribbon.MaxItemId = 123;
			this.ribbon.Name = "ribbon";
			this.ribbon.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.startRibbonPage,
            this.manageRibbonPage,
            this.helpRibbonPage});
			this.ribbon.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemPictureEdit1});
			this.ribbon.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2013;
			this.ribbon.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
			this.ribbon.ShowDisplayOptionsMenuButton = DevExpress.Utils.DefaultBoolean.False;
			this.ribbon.ShowExpandCollapseButton = DevExpress.Utils.DefaultBoolean.False;
			this.ribbon.ShowGroupCaption = false;
			this.ribbon.StatusBar = this.statusStrip1;
			this.ribbon.ApplicationButtonDoubleClick += new System.EventHandler(this.ribbon_ApplicationButtonDoubleClick);
			// 
			// myMainFormBarAndDockingController1
			// 
			this.myMainFormBarAndDockingController1.PaintStyleName = "ASkin";
			this.myMainFormBarAndDockingController1.PropertiesDocking.ViewStyle = DevExpress.XtraBars.Docking2010.Views.DockingViewStyle.Light;
			// 
			// openProjectToolStripMenuItem
			// 
			resources.ApplyResources(this.openProjectToolStripMenuItem, "openProjectToolStripMenuItem");
			this.openProjectToolStripMenuItem.Id = 0;
			this.openProjectToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("openProjectToolStripMenuItem.ImageOptions.Image")));
			this.openProjectToolStripMenuItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O));
			this.openProjectToolStripMenuItem.Name = "openProjectToolStripMenuItem";
			this.openProjectToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.openProjectToolStripMenuItem_Click);
			// 
			// buttonCreateNewProject
			// 
			resources.ApplyResources(this.buttonCreateNewProject, "buttonCreateNewProject");
			this.buttonCreateNewProject.Id = 1;
			this.buttonCreateNewProject.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("buttonCreateNewProject.ImageOptions.Image")));
			this.buttonCreateNewProject.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("buttonCreateNewProject.ImageOptions.LargeImage")));
			this.buttonCreateNewProject.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N));
			this.buttonCreateNewProject.Name = "buttonCreateNewProject";
			this.buttonCreateNewProject.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.buttonCreateNewProject.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.createNewProjectToolStripMenuItem_Click);
			// 
			// closeCurrentProjectToolStripMenuItem
			// 
			resources.ApplyResources(this.closeCurrentProjectToolStripMenuItem, "closeCurrentProjectToolStripMenuItem");
			this.closeCurrentProjectToolStripMenuItem.Id = 3;
			this.closeCurrentProjectToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("closeCurrentProjectToolStripMenuItem.ImageOptions.Image")));
			this.closeCurrentProjectToolStripMenuItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C));
			this.closeCurrentProjectToolStripMenuItem.Name = "closeCurrentProjectToolStripMenuItem";
			this.closeCurrentProjectToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.closeCurrentProjectToolStripMenuItem_Click);
			// 
			// attributeStylesToolStripMenuItem
			// 
			resources.ApplyResources(this.attributeStylesToolStripMenuItem, "attributeStylesToolStripMenuItem");
			this.attributeStylesToolStripMenuItem.Id = 4;
			this.attributeStylesToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("attributeStylesToolStripMenuItem.ImageOptions.Image")));
			this.attributeStylesToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("attributeStylesToolStripMenuItem.ImageOptions.LargeImage")));
			this.attributeStylesToolStripMenuItem.Name = "attributeStylesToolStripMenuItem";
			this.attributeStylesToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.attributeStylesToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.attributeStylesToolStripMenuItem_Click);
			// 
			// testvariantsToolStripMenuItem
			// 
			resources.ApplyResources(this.testvariantsToolStripMenuItem, "testvariantsToolStripMenuItem");
			this.testvariantsToolStripMenuItem.Id = 5;
			this.testvariantsToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("testvariantsToolStripMenuItem.ImageOptions.Image")));
			this.testvariantsToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("testvariantsToolStripMenuItem.ImageOptions.LargeImage")));
			this.testvariantsToolStripMenuItem.Name = "testvariantsToolStripMenuItem";
			this.testvariantsToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.testvariantsToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.testvariantsToolStripMenuItem_Click);
			// 
			// userManagementToolStripMenuItem
			// 
			resources.ApplyResources(this.userManagementToolStripMenuItem, "userManagementToolStripMenuItem");
			this.userManagementToolStripMenuItem.Id = 6;
			this.userManagementToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("userManagementToolStripMenuItem.ImageOptions.Image")));
			this.userManagementToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("userManagementToolStripMenuItem.ImageOptions.LargeImage")));
			this.userManagementToolStripMenuItem.Name = "userManagementToolStripMenuItem";
			this.userManagementToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.userManagementToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.userManagementToolStripMenuItem_Click);
			// 
			// myPersonalProjectSettingsToolStripMenuItem
			// 
			resources.ApplyResources(this.myPersonalProjectSettingsToolStripMenuItem, "myPersonalProjectSettingsToolStripMenuItem");
			this.myPersonalProjectSettingsToolStripMenuItem.Id = 7;
			this.myPersonalProjectSettingsToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("myPersonalProjectSettingsToolStripMenuItem.ImageOptions.Image")));
			this.myPersonalProjectSettingsToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("myPersonalProjectSettingsToolStripMenuItem.ImageOptions.LargeImage")));
			this.myPersonalProjectSettingsToolStripMenuItem.Name = "myPersonalProjectSettingsToolStripMenuItem";
			this.myPersonalProjectSettingsToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.myPersonalProjectSettingsToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.myPersonalProjectSettingsToolStripMenuItem_Click);
			// 
			// projectSettingsToolStripMenuItem
			// 
			resources.ApplyResources(this.projectSettingsToolStripMenuItem, "projectSettingsToolStripMenuItem");
			this.projectSettingsToolStripMenuItem.Id = 8;
			this.projectSettingsToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("projectSettingsToolStripMenuItem.ImageOptions.Image")));
			this.projectSettingsToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("projectSettingsToolStripMenuItem.ImageOptions.LargeImage")));
			this.projectSettingsToolStripMenuItem.Name = "projectSettingsToolStripMenuItem";
			this.projectSettingsToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.projectSettingsToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.projectSettingsToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem1
			// 
			resources.ApplyResources(this.editToolStripMenuItem1, "editToolStripMenuItem1");
			this.editToolStripMenuItem1.Id = 10;
			this.editToolStripMenuItem1.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("editToolStripMenuItem1.ImageOptions.Image")));
			this.editToolStripMenuItem1.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("editToolStripMenuItem1.ImageOptions.LargeImage")));
			this.editToolStripMenuItem1.Name = "editToolStripMenuItem1";
			this.editToolStripMenuItem1.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.editToolStripMenuItem1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editToolStripMenuItem1_Click);
			// 
			// cutToolStripMenuItem
			// 
			resources.ApplyResources(this.cutToolStripMenuItem, "cutToolStripMenuItem");
			this.cutToolStripMenuItem.Id = 11;
			this.cutToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("cutToolStripMenuItem.ImageOptions.Image")));
			this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			this.cutToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.cutToolStripMenuItem_Click);
			// 
			// copyToolStripMenuItem
			// 
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Id = 12;
			this.copyToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripMenuItem.ImageOptions.Image")));
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.copyToolStripMenuItem_Click);
			// 
			// pasteToolStripMenuItem
			// 
			resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
			this.pasteToolStripMenuItem.Id = 13;
			this.pasteToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("pasteToolStripMenuItem.ImageOptions.Image")));
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.pasteToolStripMenuItem_Click);
			// 
			// deleteToolStripMenuItem
			// 
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			this.deleteToolStripMenuItem.Id = 14;
			this.deleteToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("deleteToolStripMenuItem.ImageOptions.Image")));
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.deleteToolStripMenuItem_Click);
			// 
			// findToolStripMenuItem
			// 
			resources.ApplyResources(this.findToolStripMenuItem, "findToolStripMenuItem");
			this.findToolStripMenuItem.Id = 16;
			this.findToolStripMenuItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F));
			this.findToolStripMenuItem.Name = "findToolStripMenuItem";
			this.findToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.findToolStripMenuItem_Click);
			// 
			// refreshAllToolStripMenuItem
			// 
			resources.ApplyResources(this.refreshAllToolStripMenuItem, "refreshAllToolStripMenuItem");
			this.refreshAllToolStripMenuItem.Id = 17;
			this.refreshAllToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("refreshAllToolStripMenuItem.ImageOptions.Image")));
			this.refreshAllToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("refreshAllToolStripMenuItem.ImageOptions.LargeImage")));
			this.refreshAllToolStripMenuItem.ItemAppearance.Disabled.Options.UseTextOptions = true;
			this.refreshAllToolStripMenuItem.ItemAppearance.Disabled.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.refreshAllToolStripMenuItem.ItemAppearance.Hovered.Options.UseTextOptions = true;
			this.refreshAllToolStripMenuItem.ItemAppearance.Hovered.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.refreshAllToolStripMenuItem.ItemAppearance.Normal.Options.UseTextOptions = true;
			this.refreshAllToolStripMenuItem.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.refreshAllToolStripMenuItem.ItemAppearance.Pressed.Options.UseTextOptions = true;
			this.refreshAllToolStripMenuItem.ItemAppearance.Pressed.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.refreshAllToolStripMenuItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F9);
			this.refreshAllToolStripMenuItem.Name = "refreshAllToolStripMenuItem";
			this.refreshAllToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.refreshAllToolStripMenuItem_Click);
			// 
			// optionsToolStripMenuItem
			// 
			resources.ApplyResources(this.optionsToolStripMenuItem, "optionsToolStripMenuItem");
			this.optionsToolStripMenuItem.Id = 18;
			this.optionsToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("optionsToolStripMenuItem.ImageOptions.Image")));
			this.optionsToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("optionsToolStripMenuItem.ImageOptions.LargeImage")));
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.optionsToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.optionsToolStripMenuItem_Click);
			// 
			// showStartupCenterToolStripMenuItem
			// 
			resources.ApplyResources(this.showStartupCenterToolStripMenuItem, "showStartupCenterToolStripMenuItem");
			this.showStartupCenterToolStripMenuItem.Id = 19;
			this.showStartupCenterToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("showStartupCenterToolStripMenuItem.ImageOptions.Image")));
			this.showStartupCenterToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("showStartupCenterToolStripMenuItem.ImageOptions.LargeImage")));
			this.showStartupCenterToolStripMenuItem.Name = "showStartupCenterToolStripMenuItem";
			this.showStartupCenterToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.showStartupCenterToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.showStartupCenterToolStripMenuItem_Click);
			// 
			// showCachingStatisticsToolStripMenuItem
			// 
			resources.ApplyResources(this.showCachingStatisticsToolStripMenuItem, "showCachingStatisticsToolStripMenuItem");
			this.showCachingStatisticsToolStripMenuItem.Id = 21;
			this.showCachingStatisticsToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("showCachingStatisticsToolStripMenuItem.ImageOptions.Image")));
			this.showCachingStatisticsToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("showCachingStatisticsToolStripMenuItem.ImageOptions.LargeImage")));
			this.showCachingStatisticsToolStripMenuItem.Name = "showCachingStatisticsToolStripMenuItem";
			this.showCachingStatisticsToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.showCachingStatisticsToolStripMenuItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
			this.showCachingStatisticsToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.showCachingStatisticsToolStripMenuItem_Click);
			// 
			// licensingToolStripMenuItem
			// 
			resources.ApplyResources(this.licensingToolStripMenuItem, "licensingToolStripMenuItem");
			this.licensingToolStripMenuItem.Id = 23;
			this.licensingToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("licensingToolStripMenuItem.ImageOptions.Image")));
			this.licensingToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("licensingToolStripMenuItem.ImageOptions.LargeImage")));
			this.licensingToolStripMenuItem.Name = "licensingToolStripMenuItem";
			this.licensingToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.licensingToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.licensingToolStripMenuItem_Click);
			// 
			// backToolStripButton
			// 
			resources.ApplyResources(this.backToolStripButton, "backToolStripButton");
			this.backToolStripButton.Id = 24;
			this.backToolStripButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("backToolStripButton.ImageOptions.Image")));
			this.backToolStripButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("backToolStripButton.ImageOptions.LargeImage")));
			this.backToolStripButton.Name = "backToolStripButton";
			this.backToolStripButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.backToolStripButton_Click);
			// 
			// forwardToolStripButton
			// 
			resources.ApplyResources(this.forwardToolStripButton, "forwardToolStripButton");
			this.forwardToolStripButton.Id = 25;
			this.forwardToolStripButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("forwardToolStripButton.ImageOptions.Image")));
			this.forwardToolStripButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("forwardToolStripButton.ImageOptions.LargeImage")));
			this.forwardToolStripButton.Name = "forwardToolStripButton";
			this.forwardToolStripButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.forwardToolStripButton_Click);
			// 
			// startTestToolStripMenuItem
			// 
			resources.ApplyResources(this.startTestToolStripMenuItem, "startTestToolStripMenuItem");
			this.startTestToolStripMenuItem.Id = 26;
			this.startTestToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("startTestToolStripMenuItem.ImageOptions.Image")));
			this.startTestToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("startTestToolStripMenuItem.ImageOptions.LargeImage")));
			this.startTestToolStripMenuItem.Name = "startTestToolStripMenuItem";
			this.startTestToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.startTestToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.startTestToolStripButton_Click);
			// 
			// continueTestToolStripButton
			// 
			resources.ApplyResources(this.continueTestToolStripButton, "continueTestToolStripButton");
			this.continueTestToolStripButton.Id = 27;
			this.continueTestToolStripButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("continueTestToolStripButton.ImageOptions.Image")));
			this.continueTestToolStripButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("continueTestToolStripButton.ImageOptions.LargeImage")));
			this.continueTestToolStripButton.Name = "continueTestToolStripButton";
			this.continueTestToolStripButton.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.continueTestToolStripButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.continueTestToolStripButton_Click);
			// 
			// onlineManualToolStripButton
			// 
			resources.ApplyResources(this.onlineManualToolStripButton, "onlineManualToolStripButton");
			this.onlineManualToolStripButton.Id = 28;
			this.onlineManualToolStripButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("onlineManualToolStripButton.ImageOptions.Image")));
			this.onlineManualToolStripButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("onlineManualToolStripButton.ImageOptions.LargeImage")));
			this.onlineManualToolStripButton.Name = "onlineManualToolStripButton";
			this.onlineManualToolStripButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.onlineManualToolStripMenuItem_Click);
			// 
			// remoteSupportToolStripMenuItem
			// 
			resources.ApplyResources(this.remoteSupportToolStripMenuItem, "remoteSupportToolStripMenuItem");
			this.remoteSupportToolStripMenuItem.Id = 32;
			this.remoteSupportToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("remoteSupportToolStripMenuItem.ImageOptions.Image")));
			this.remoteSupportToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("remoteSupportToolStripMenuItem.ImageOptions.LargeImage")));
			this.remoteSupportToolStripMenuItem.Name = "remoteSupportToolStripMenuItem";
			this.remoteSupportToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.remoteSupportToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.remoteSupportToolStripMenuItem_Click);
			// 
			// backgroundStateToolStripLabel
			// 
			this.backgroundStateToolStripLabel.Id = 41;
			this.backgroundStateToolStripLabel.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("backgroundStateToolStripLabel.ImageOptions.Image")));
			this.backgroundStateToolStripLabel.Name = "backgroundStateToolStripLabel";
			this.backgroundStateToolStripLabel.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
			// 
			// mainStatusStripInfoLabel
			// 
			this.mainStatusStripInfoLabel.Id = 42;
			this.mainStatusStripInfoLabel.Name = "mainStatusStripInfoLabel";
			// 
			// loggedInUserToolStripStatusLabel
			// 
			this.loggedInUserToolStripStatusLabel.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
			resources.ApplyResources(this.loggedInUserToolStripStatusLabel, "loggedInUserToolStripStatusLabel");
			this.loggedInUserToolStripStatusLabel.Id = 44;
			this.loggedInUserToolStripStatusLabel.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("loggedInUserToolStripStatusLabel.ImageOptions.Image")));
			this.loggedInUserToolStripStatusLabel.Name = "loggedInUserToolStripStatusLabel";
			this.loggedInUserToolStripStatusLabel.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
			this.loggedInUserToolStripStatusLabel.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.loggedInUserToolStripStatusLabel_Click);
			// 
			// infoToolStripMenuItem
			// 
			resources.ApplyResources(this.infoToolStripMenuItem, "infoToolStripMenuItem");
			this.infoToolStripMenuItem.Id = 46;
			this.infoToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("infoToolStripMenuItem.ImageOptions.Image")));
			this.infoToolStripMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("infoToolStripMenuItem.ImageOptions.LargeImage")));
			this.infoToolStripMenuItem.Name = "infoToolStripMenuItem";
			this.infoToolStripMenuItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.infoToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.infoToolStripMenuItem_Click);
			// 
			// barButtonItem1
			// 
			resources.ApplyResources(this.barButtonItem1, "barButtonItem1");
			this.barButtonItem1.Id = 49;
			this.barButtonItem1.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItem1.ImageOptions.Image")));
			this.barButtonItem1.Name = "barButtonItem1";
			// 
			// barButtonItem2
			// 
			resources.ApplyResources(this.barButtonItem2, "barButtonItem2");
			this.barButtonItem2.Id = 50;
			this.barButtonItem2.Name = "barButtonItem2";
			// 
			// barButtonItem3
			// 
			resources.ApplyResources(this.barButtonItem3, "barButtonItem3");
			this.barButtonItem3.Id = 51;
			this.barButtonItem3.Name = "barButtonItem3";
			// 
			// barButtonItem4
			// 
			resources.ApplyResources(this.barButtonItem4, "barButtonItem4");
			this.barButtonItem4.Id = 52;
			this.barButtonItem4.Name = "barButtonItem4";
			// 
			// userToolsBarSubMenuItem
			// 
			resources.ApplyResources(this.userToolsBarSubMenuItem, "userToolsBarSubMenuItem");
			this.userToolsBarSubMenuItem.Id = 54;
			this.userToolsBarSubMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("userToolsBarSubMenuItem.ImageOptions.Image")));
			this.userToolsBarSubMenuItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("userToolsBarSubMenuItem.ImageOptions.LargeImage")));
			this.userToolsBarSubMenuItem.Name = "userToolsBarSubMenuItem";
			this.userToolsBarSubMenuItem.Popup += new System.EventHandler(this.toolsToolStripMenuItem_DropDownOpening);
			// 
			// filterToolStripDropDownButton
			// 
			resources.ApplyResources(this.filterToolStripDropDownButton, "filterToolStripDropDownButton");
			this.filterToolStripDropDownButton.Id = 57;
			this.filterToolStripDropDownButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("filterToolStripDropDownButton.ImageOptions.Image")));
			this.filterToolStripDropDownButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("filterToolStripDropDownButton.ImageOptions.LargeImage")));
			this.filterToolStripDropDownButton.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.removeFilterToolStripMenuItem)});
			this.filterToolStripDropDownButton.Name = "filterToolStripDropDownButton";
			this.filterToolStripDropDownButton.Popup += new System.EventHandler(this.filterToolStripDropDownButton_DropDownOpening);
			// 
			// removeFilterToolStripMenuItem
			// 
			resources.ApplyResources(this.removeFilterToolStripMenuItem, "removeFilterToolStripMenuItem");
			this.removeFilterToolStripMenuItem.Id = 59;
			this.removeFilterToolStripMenuItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("removeFilterToolStripMenuItem.ImageOptions.Image")));
			this.removeFilterToolStripMenuItem.Name = "removeFilterToolStripMenuItem";
			this.removeFilterToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.removeFilterToolStripMenuItem_Click);
			// 
			// inviteWebAccessUsersButton
			// 
			resources.ApplyResources(this.inviteWebAccessUsersButton, "inviteWebAccessUsersButton");
			this.inviteWebAccessUsersButton.Id = 64;
			this.inviteWebAccessUsersButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("inviteWebAccessUsersButton.ImageOptions.Image")));
			this.inviteWebAccessUsersButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("inviteWebAccessUsersButton.ImageOptions.LargeImage")));
			this.inviteWebAccessUsersButton.Name = "inviteWebAccessUsersButton";
			this.inviteWebAccessUsersButton.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.inviteWebAccessUsersButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.inviteWebAccessUsersButton_ItemClick);
			// 
			// buttonStartReportDesigner
			// 
			resources.ApplyResources(this.buttonStartReportDesigner, "buttonStartReportDesigner");
			this.buttonStartReportDesigner.Id = 65;
			this.buttonStartReportDesigner.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("buttonStartReportDesigner.ImageOptions.Image")));
			this.buttonStartReportDesigner.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("buttonStartReportDesigner.ImageOptions.LargeImage")));
			this.buttonStartReportDesigner.Name = "buttonStartReportDesigner";
			this.buttonStartReportDesigner.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.buttonStartReportDesigner.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonStartReportDesigner_ItemClick);
			// 
			// warningStaticLabel
			// 
			this.warningStaticLabel.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
			resources.ApplyResources(this.warningStaticLabel, "warningStaticLabel");
			this.warningStaticLabel.Id = 66;
			this.warningStaticLabel.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("warningStaticLabel.ImageOptions.Image")));
			this.warningStaticLabel.Name = "warningStaticLabel";
			this.warningStaticLabel.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
			// 
			// SendEMailButton
			// 
			resources.ApplyResources(this.SendEMailButton, "SendEMailButton");
			this.SendEMailButton.Id = 68;
			this.SendEMailButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("SendEMailButton.ImageOptions.Image")));
			this.SendEMailButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("SendEMailButton.ImageOptions.LargeImage")));
			this.SendEMailButton.Name = "SendEMailButton";
			this.SendEMailButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SendEMailButton_ItemClick);
			// 
			// betaStaticLabel
			// 
			this.betaStaticLabel.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
			resources.ApplyResources(this.betaStaticLabel, "betaStaticLabel");
			this.betaStaticLabel.Id = 69;
			this.betaStaticLabel.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("betaStaticLabel.ImageOptions.Image")));
			this.betaStaticLabel.Name = "betaStaticLabel";
			this.betaStaticLabel.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
			// 
			// openProjectsDropDownItem
			// 
			resources.ApplyResources(this.openProjectsDropDownItem, "openProjectsDropDownItem");
			this.openProjectsDropDownItem.Id = 76;
			this.openProjectsDropDownItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("openProjectsDropDownItem.ImageOptions.Image")));
			this.openProjectsDropDownItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("openProjectsDropDownItem.ImageOptions.LargeImage")));
			this.openProjectsDropDownItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.openProjectToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonClearMruList, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.closeCurrentProjectToolStripMenuItem, true)});
			this.openProjectsDropDownItem.Name = "openProjectsDropDownItem";
			this.openProjectsDropDownItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.openProjectsDropDownItem.GetItemData += new System.EventHandler(this.openProjectsDropDownItem_GetItemData);
			// 
			// buttonClearMruList
			// 
			resources.ApplyResources(this.buttonClearMruList, "buttonClearMruList");
			this.buttonClearMruList.Id = 77;
			this.buttonClearMruList.Name = "buttonClearMruList";
			this.buttonClearMruList.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
			this.buttonClearMruList.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonClearMruList_ItemClick);
			// 
			// buttonClipboard
			// 
			resources.ApplyResources(this.buttonClipboard, "buttonClipboard");
			this.buttonClipboard.Id = 78;
			this.buttonClipboard.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("buttonClipboard.ImageOptions.Image")));
			this.buttonClipboard.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("buttonClipboard.ImageOptions.LargeImage")));
			this.buttonClipboard.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.cutToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.copyToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.pasteToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.deleteToolStripMenuItem, true)});
			this.buttonClipboard.Name = "buttonClipboard";
			this.buttonClipboard.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			// 
			// buttonQuickStyles
			// 
			resources.ApplyResources(this.buttonQuickStyles, "buttonQuickStyles");
			this.buttonQuickStyles.Id = 92;
			this.buttonQuickStyles.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("buttonQuickStyles.ImageOptions.Image")));
			this.buttonQuickStyles.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("buttonQuickStyles.ImageOptions.LargeImage")));
			this.buttonQuickStyles.Name = "buttonQuickStyles";
			this.buttonQuickStyles.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.buttonQuickStyles.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonQuickStyles_ItemClick);
			// 
			// buttonUpdateAvailable
			// 
			resources.ApplyResources(this.buttonUpdateAvailable, "buttonUpdateAvailable");
			this.buttonUpdateAvailable.Id = 95;
			this.buttonUpdateAvailable.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("buttonUpdateAvailable.ImageOptions.Image")));
			this.buttonUpdateAvailable.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("buttonUpdateAvailable.ImageOptions.LargeImage")));
			this.buttonUpdateAvailable.Name = "buttonUpdateAvailable";
			this.buttonUpdateAvailable.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.buttonUpdateAvailable.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonUpdateAvailable_ItemClick);
			// 
			// buttonBackup
			// 
			resources.ApplyResources(this.buttonBackup, "buttonBackup");
			this.buttonBackup.Id = 110;
			this.buttonBackup.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("buttonBackup.ImageOptions.Image")));
			this.buttonBackup.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("buttonBackup.ImageOptions.LargeImage")));
			this.buttonBackup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonCreateBackup),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonRestoreBackup),
            new DevExpress.XtraBars.LinkPersistInfo(this.configureBackupToolStripMenuItem, true)});
			this.buttonBackup.Name = "buttonBackup";
			this.buttonBackup.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			// 
			// buttonCreateBackup
			// 
			resources.ApplyResources(this.buttonCreateBackup, "buttonCreateBackup");
			this.buttonCreateBackup.Id = 111;
			this.buttonCreateBackup.Name = "buttonCreateBackup";
			this.buttonCreateBackup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonCreateBackup_ItemClick);
			// 
			// buttonRestoreBackup
			// 
			resources.ApplyResources(this.buttonRestoreBackup, "buttonRestoreBackup");
			this.buttonRestoreBackup.Id = 112;
			this.buttonRestoreBackup.Name = "buttonRestoreBackup";
			this.buttonRestoreBackup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonRestoreBackup_ItemClick);
			// 
			// configureBackupToolStripMenuItem
			// 
			resources.ApplyResources(this.configureBackupToolStripMenuItem, "configureBackupToolStripMenuItem");
			this.configureBackupToolStripMenuItem.Id = 113;
			this.configureBackupToolStripMenuItem.Name = "configureBackupToolStripMenuItem";
			this.configureBackupToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.configureBackupToolStripMenuItem_ItemClick);
			// 
			// buttonCheckForUpdates
			// 
			resources.ApplyResources(this.buttonCheckForUpdates, "buttonCheckForUpdates");
			this.buttonCheckForUpdates.Id = 116;
			this.buttonCheckForUpdates.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("buttonCheckForUpdates.ImageOptions.Image")));
			this.buttonCheckForUpdates.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("buttonCheckForUpdates.ImageOptions.LargeImage")));
			this.buttonCheckForUpdates.Name = "buttonCheckForUpdates";
			this.buttonCheckForUpdates.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.buttonCheckForUpdates.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonCheckForUpdates_ItemClick);
			// 
			// cannedExternalToolsButton
			// 
			resources.ApplyResources(this.cannedExternalToolsButton, "cannedExternalToolsButton");
			this.cannedExternalToolsButton.Id = 117;
			this.cannedExternalToolsButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("cannedExternalToolsButton.ImageOptions.LargeImage")));
			this.cannedExternalToolsButton.Name = "cannedExternalToolsButton";
			this.cannedExternalToolsButton.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
			this.cannedExternalToolsButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.cannedExternalToolsButton_ItemClick);
			// 
			// findSubMenu
			// 
			resources.ApplyResources(this.findSubMenu, "findSubMenu");
			this.findSubMenu.Id = 118;
			this.findSubMenu.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("findSubMenu.ImageOptions.Image")));
			this.findSubMenu.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("findSubMenu.ImageOptions.LargeImage")));
			this.findSubMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonFindTestCases),
            new DevExpress.XtraBars.LinkPersistInfo(this.findToolStripMenuItem)});
			this.findSubMenu.Name = "findSubMenu";
			// 
			// buttonFindTestCases
			// 
			resources.ApplyResources(this.buttonFindTestCases, "buttonFindTestCases");
			this.buttonFindTestCases.Id = 119;
			this.buttonFindTestCases.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F));
			this.buttonFindTestCases.Name = "buttonFindTestCases";
			this.buttonFindTestCases.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonFindTestCases_ItemClick);
			// 
			// buttonOpenProjectInWeb
			// 
			resources.ApplyResources(this.buttonOpenProjectInWeb, "buttonOpenProjectInWeb");
			this.buttonOpenProjectInWeb.Id = 120;
			this.buttonOpenProjectInWeb.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("buttonOpenProjectInWeb.ImageOptions.Image")));
			this.buttonOpenProjectInWeb.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("buttonOpenProjectInWeb.ImageOptions.LargeImage")));
			this.buttonOpenProjectInWeb.Name = "buttonOpenProjectInWeb";
			this.buttonOpenProjectInWeb.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonOpenProjectInWeb_ItemClick);
			// 
			// buttonOpenServerAdministration
			// 
			resources.ApplyResources(this.buttonOpenServerAdministration, "buttonOpenServerAdministration");
			this.buttonOpenServerAdministration.Id = 121;
			this.buttonOpenServerAdministration.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("buttonOpenServerAdministration.ImageOptions.Image")));
			this.buttonOpenServerAdministration.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("buttonOpenServerAdministration.ImageOptions.LargeImage")));
			this.buttonOpenServerAdministration.Name = "buttonOpenServerAdministration";
			this.buttonOpenServerAdministration.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonOpenServerAdministration_ItemClick);
			// 
			// buttonOpenSystemHealth
			// 
			resources.ApplyResources(this.buttonOpenSystemHealth, "buttonOpenSystemHealth");
			this.buttonOpenSystemHealth.Id = 122;
			this.buttonOpenSystemHealth.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("buttonOpenSystemHealth.ImageOptions.Image")));
			this.buttonOpenSystemHealth.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("buttonOpenSystemHealth.ImageOptions.LargeImage")));
			this.buttonOpenSystemHealth.Name = "buttonOpenSystemHealth";
			this.buttonOpenSystemHealth.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonOpenSystemHealth_ItemClick);
			// 
			// startRibbonPage
			// 
			this.startRibbonPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.updateAvailablePageGroup,
            this.projectRibbonPageGroup,
            this.ribbonPageGroup2,
            this.ribbonPageGroup4,
            this.ribbonPageGroup5,
            this.ribbonPageGroup3});
			this.startRibbonPage.Name = "startRibbonPage";
			resources.ApplyResources(this.startRibbonPage, "startRibbonPage");
			// 
			// updateAvailablePageGroup
			// 
			this.updateAvailablePageGroup.ItemLinks.Add(this.buttonUpdateAvailable);
			this.updateAvailablePageGroup.Name = "updateAvailablePageGroup";
			this.updateAvailablePageGroup.ShowCaptionButton = false;
			this.updateAvailablePageGroup.State = DevExpress.XtraBars.Ribbon.RibbonPageGroupState.Collapsed;
			this.updateAvailablePageGroup.Visible = false;
			// 
			// projectRibbonPageGroup
			// 
			this.projectRibbonPageGroup.ItemLinks.Add(this.openProjectsDropDownItem, true);
			this.projectRibbonPageGroup.ItemLinks.Add(this.buttonCreateNewProject);
			this.projectRibbonPageGroup.Name = "projectRibbonPageGroup";
			this.projectRibbonPageGroup.ShowCaptionButton = false;
			this.projectRibbonPageGroup.State = DevExpress.XtraBars.Ribbon.RibbonPageGroupState.Collapsed;
			resources.ApplyResources(this.projectRibbonPageGroup, "projectRibbonPageGroup");
			// 
			// ribbonPageGroup2
			// 
			this.ribbonPageGroup2.ItemLinks.Add(this.editToolStripMenuItem1, true);
			this.ribbonPageGroup2.ItemLinks.Add(this.buttonClipboard);
			this.ribbonPageGroup2.Name = "ribbonPageGroup2";
			this.ribbonPageGroup2.ShowCaptionButton = false;
			this.ribbonPageGroup2.State = DevExpress.XtraBars.Ribbon.RibbonPageGroupState.Collapsed;
			resources.ApplyResources(this.ribbonPageGroup2, "ribbonPageGroup2");
			// 
			// ribbonPageGroup4
			// 
			this.ribbonPageGroup4.ItemLinks.Add(this.startTestToolStripMenuItem);
			this.ribbonPageGroup4.ItemLinks.Add(this.continueTestToolStripButton);
			this.ribbonPageGroup4.Name = "ribbonPageGroup4";
			this.ribbonPageGroup4.ShowCaptionButton = false;
			this.ribbonPageGroup4.State = DevExpress.XtraBars.Ribbon.RibbonPageGroupState.Collapsed;
			resources.ApplyResources(this.ribbonPageGroup4, "ribbonPageGroup4");
			// 
			// ribbonPageGroup5
			// 
			this.ribbonPageGroup5.ItemLinks.Add(this.backToolStripButton);
			this.ribbonPageGroup5.ItemLinks.Add(this.forwardToolStripButton);
			this.ribbonPageGroup5.ItemLinks.Add(this.findSubMenu);
			this.ribbonPageGroup5.ItemLinks.Add(this.refreshAllToolStripMenuItem);
			this.ribbonPageGroup5.Name = "ribbonPageGroup5";
			this.ribbonPageGroup5.ShowCaptionButton = false;
			resources.ApplyResources(this.ribbonPageGroup5, "ribbonPageGroup5");
			// 
			// ribbonPageGroup3
			// 
			this.ribbonPageGroup3.ItemLinks.Add(this.buttonOpenProjectInWeb);
			this.ribbonPageGroup3.ItemLinks.Add(this.buttonOpenServerAdministration);
			this.ribbonPageGroup3.ItemLinks.Add(this.buttonOpenSystemHealth);
			this.ribbonPageGroup3.ItemLinks.Add(this.userToolsBarSubMenuItem);
			this.ribbonPageGroup3.ItemLinks.Add(this.filterToolStripDropDownButton);
			this.ribbonPageGroup3.ItemLinks.Add(this.SendEMailButton);
			this.ribbonPageGroup3.Name = "ribbonPageGroup3";
			this.ribbonPageGroup3.ShowCaptionButton = false;
			resources.ApplyResources(this.ribbonPageGroup3, "ribbonPageGroup3");
			// 
			// manageRibbonPage
			// 
			this.manageRibbonPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroup6,
            this.applicationSettingsRibbonPageGroup});
			this.manageRibbonPage.Name = "manageRibbonPage";
			resources.ApplyResources(this.manageRibbonPage, "manageRibbonPage");
			// 
			// ribbonPageGroup6
			// 
			this.ribbonPageGroup6.ItemLinks.Add(this.projectSettingsToolStripMenuItem);
			this.ribbonPageGroup6.ItemLinks.Add(this.myPersonalProjectSettingsToolStripMenuItem);
			this.ribbonPageGroup6.ItemLinks.Add(this.buttonQuickStyles);
			this.ribbonPageGroup6.ItemLinks.Add(this.testvariantsToolStripMenuItem);
			this.ribbonPageGroup6.ItemLinks.Add(this.userManagementToolStripMenuItem);
			this.ribbonPageGroup6.ItemLinks.Add(this.attributeStylesToolStripMenuItem);
			this.ribbonPageGroup6.ItemLinks.Add(this.cannedExternalToolsButton);
			this.ribbonPageGroup6.ItemLinks.Add(this.buttonStartReportDesigner);
			this.ribbonPageGroup6.ItemLinks.Add(this.inviteWebAccessUsersButton);
			this.ribbonPageGroup6.Name = "ribbonPageGroup6";
			this.ribbonPageGroup6.ShowCaptionButton = false;
			resources.ApplyResources(this.ribbonPageGroup6, "ribbonPageGroup6");
			// 
			// applicationSettingsRibbonPageGroup
			// 
			this.applicationSettingsRibbonPageGroup.ItemLinks.Add(this.optionsToolStripMenuItem);
			this.applicationSettingsRibbonPageGroup.ItemLinks.Add(this.showStartupCenterToolStripMenuItem);
			this.applicationSettingsRibbonPageGroup.ItemLinks.Add(this.licensingToolStripMenuItem);
			this.applicationSettingsRibbonPageGroup.ItemLinks.Add(this.showCachingStatisticsToolStripMenuItem);
			this.applicationSettingsRibbonPageGroup.ItemLinks.Add(this.buttonBackup);
			this.applicationSettingsRibbonPageGroup.Name = "applicationSettingsRibbonPageGroup";
			this.applicationSettingsRibbonPageGroup.ShowCaptionButton = false;
			resources.ApplyResources(this.applicationSettingsRibbonPageGroup, "applicationSettingsRibbonPageGroup");
			// 
			// helpRibbonPage
			// 
			this.helpRibbonPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroup1});
			this.helpRibbonPage.Name = "helpRibbonPage";
			resources.ApplyResources(this.helpRibbonPage, "helpRibbonPage");

            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.ItemLinks.Add(this.onlineManualToolStripButton);
            this.ribbonPageGroup1.ItemLinks.Add(this.buttonCheckForUpdates);
            this.ribbonPageGroup1.ItemLinks.Add(this.remoteSupportToolStripMenuItem);
            this.ribbonPageGroup1.ItemLinks.Add(this.infoToolStripMenuItem);
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            this.ribbonPageGroup1.ShowCaptionButton = false;
            resources.ApplyResources(this.ribbonPageGroup1, "ribbonPageGroup1");
            // 
            // repositoryItemPictureEdit1
            // 
            this.repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            // 
            // statusStrip1
            // 
            this.statusStrip1.ItemLinks.Add(this.backgroundStateToolStripLabel);
            this.statusStrip1.ItemLinks.Add(this.mainStatusStripInfoLabel);
            this.statusStrip1.ItemLinks.Add(this.betaStaticLabel, true);
            this.statusStrip1.ItemLinks.Add(this.warningStaticLabel);
            this.statusStrip1.ItemLinks.Add(this.loggedInUserToolStripStatusLabel);
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Ribbon = this.ribbon;

            // 
            // clientPanel
            // 
            this.clientPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.clientPanel.Controls.Add(this.mainFormSplitContainer);
            resources.ApplyResources(this.clientPanel, "clientPanel");
            this.clientPanel.Name = "clientPanel";
            // 
            // keepAliveTimer
            // 
            this.keepAliveTimer.Tick += new System.EventHandler(this.keepAliveTimer_Tick);
            // 
            // MainForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.clientPanel);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.ribbon);
            this.Name = "MainForm";
            this.Ribbon = this.ribbon;
            this.StatusBar = this.statusStrip1;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.mainForm_FormClosing);
            this.Load += new System.EventHandler(this.mainForm_Load);
            this.Shown += new System.EventHandler(this.mainForm_Shown);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.mainForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.mainForm_DragEnter);
			this.mainFormSplitContainer.Panel1.ResumeLayout(false);
			this.mainFormSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mainFormSplitContainer)).EndInit();
			this.mainFormSplitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ribbon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.myMainFormBarAndDockingController1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clientPanel)).EndInit();
			this.clientPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion
        #endregion

    }
}
