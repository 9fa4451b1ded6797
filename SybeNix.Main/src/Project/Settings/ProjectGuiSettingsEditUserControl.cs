/*
 * Shows a project's GUI elements in a grid so a role can be picked for each one. Settings is the
 * data passed in and out. FillItemToControls wraps each item and binds the sorted wrappers to the
 * grid, and FillControlsToItem unwraps the grid rows back into Settings. The Load handler fills
 * the role choices first, then the grid, then updates the UI. A drop-down menu offers Reset, which
 * reloads the defaults, and Export, which hands the current rows to an exporter and passes its
 * result to a shell helper.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ZetaShortPaths;
using SybeNix.Main.Helper.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;


namespace SybeNix.Main.Project.Settings;

public class ProjectGuiSettingsEditUserControl : ExtendedUserControlBase
{
    /// <summary>
    /// Its DataSource is always set to an ItemSettingWrapper array, which FillControlsToItem and
    /// ExportSettings both read back.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl settingsGridControl;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView settingsGridView;
    private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
    private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
    /// <summary>
    /// Edits the Role column; the text box is hidden, so only the listed role descriptions can be
    /// chosen.
    /// </summary>
    private DevExpress.XtraEditors.Repository.RepositoryItemComboBox roleRepositoryItemComboBox;
    private DevExpress.XtraBars.PopupMenu newPopupMenu;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    /// <summary>
    /// Opens newPopupMenu, which holds the Reset and Export items.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton buttonNew;
    private DevExpress.XtraBars.BarButtonItem buttonReset;
    private DevExpress.XtraBars.BarButtonItem buttonExport;
    private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit elementRepositoryItemMemoEdit;

    public ProjectGuiSettingsEditUserControl()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Hidden from the designer so it is never serialized into designer code. A null value is
    /// treated as an empty list.
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ProjectGuiSettingItem[] Settings { get; set; }

    public override void InitiallyFillLists()
    {
        base.InitiallyFillLists();
        // Distinct leaves one entry for enum names that share the same value, so the combo box has
        // no repeats.
        var roles = Enum.GetValues(typeof(GuiUserRole)).Cast<GuiUserRole>().Distinct()
            .Select(role => role.GetEnumDescription(true)).ToList();
        // Items are cleared first so repeated calls don't add each role twice. The Role column
        // offers the enum descriptions, not the raw values.
        this.roleRepositoryItemComboBox.Items.Clear();
        this.roleRepositoryItemComboBox.Items.AddRange(roles.Cast<object>().ToArray());
    }

    public override void FillItemToControls()
    {
        base.FillItemToControls();
        // A null Settings shows an empty grid instead of throwing.
        var wrappers = (this.Settings ?? Array.Empty<ProjectGuiSettingItem>())
            .Select(s => new ItemSettingWrapper(s)).ToList();
        // Rows are ordered by Element before binding, so the grid lists them by name whatever
        // order Settings holds.
        wrappers.Sort((ItemSettingWrapper x, ItemSettingWrapper y) => x.Element.CompareNoCase(y.Element));
        // Bound as an array because the readers cast with "is" or "as" to ItemSettingWrapper[].
        // Binding the List itself would make FillControlsToItem skip the write-back and give
        // Export null.
        this.settingsGridControl.DataSource = wrappers.ToArray();
    }

    public override void FillControlsToItem()
    {
        base.FillControlsToItem();
        // Settings is only replaced when the grid holds wrappers. It is rebuilt in grid order, not
        // in its earlier order.
        if (this.settingsGridControl.DataSource is ItemSettingWrapper[] array)
        {
            // Each row gives back its wrapped item, so Settings ends up with exactly one item per
            // grid row.
            this.Settings = array.Select(w => w.Item).ToArray();
        }
    }

    private void ProjectGuiSettingsEditUserControl_Load(object sender, EventArgs e)
    {
        // The role choices are filled before the rows are bound, and the UI is updated once the
        // data is in place.
        this.InitiallyFillLists();
        this.FillItemToControls();
        this.UpdateUI();
    }

    private void buttonReset_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        // Reset only refills the grid; Settings keeps the defaults until FillControlsToItem reads
        // the grid back.
        this.Settings = GuiSettingsHelper.DefaultSettings.ToArray();
        // ToArray gives the control its own array instead of the DefaultSettings collection
        // itself.
        this.FillItemToControls();
    }

    private void buttonExport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        this.ExportSettings();
    }

    /// <summary>
    /// Virtual so that a derived control can replace the export step.
    /// </summary>
    protected virtual void ExportSettings()
    {
        // The export reads the grid rows, so edits not yet written back to Settings are included.
        SybeNix.Main.App.ShellExecuteHelper.OpenExplorerAndSelectFile(ItemSettingsExporter.Export(settingsGridControl.DataSource as ItemSettingWrapper[]));
    }

    /// <summary>
    /// The content panel has two rows: one that stretches and holds the grid, and one sized to fit
    /// that holds the actions panel with the button aligned right.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel contentTablePanel;
    private DevExpress.Utils.Layout.TablePanel actionsTablePanel;

    #region Component Designer generated code
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null)) {
            // components holds the popup menu and the bar manager, since both were created with it
            // as their container.
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectGuiSettingsEditUserControl));
        this.settingsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
        this.settingsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
        this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.roleRepositoryItemComboBox = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
        this.newPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
        this.buttonReset = new DevExpress.XtraBars.BarButtonItem();
        this.buttonExport = new DevExpress.XtraBars.BarButtonItem();
        this.barManager = new DevExpress.XtraBars.BarManager(this.components);
        this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        this.buttonNew = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
        this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
        this.actionsTablePanel = new DevExpress.Utils.Layout.TablePanel();
        this.elementRepositoryItemMemoEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
        ((System.ComponentModel.ISupportInitialize)(this.settingsGridControl)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.settingsGridView)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.roleRepositoryItemComboBox)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.newPopupMenu)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.elementRepositoryItemMemoEdit)).BeginInit();
        this.SuspendLayout();
        // 
        // settingsGridControl
        // 
        resources.ApplyResources(this.settingsGridControl, "settingsGridControl");
        this.settingsGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("settingsGridControl.EmbeddedNavigator.AccessibleDescription");
        this.settingsGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("settingsGridControl.EmbeddedNavigator.AccessibleName");
        this.settingsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("settingsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
        this.settingsGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("settingsGridControl.EmbeddedNavigator.Anchor")));
        this.settingsGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("settingsGridControl.EmbeddedNavigator.BackgroundImage")));
        this.settingsGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("settingsGridControl.EmbeddedNavigator.BackgroundImageLayout")));
        this.settingsGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("settingsGridControl.EmbeddedNavigator.ImeMode")));
        this.settingsGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("settingsGridControl.EmbeddedNavigator.MaximumSize")));
        this.settingsGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("settingsGridControl.EmbeddedNavigator.TextLocation")));
        this.settingsGridControl.EmbeddedNavigator.ToolTip = resources.GetString("settingsGridControl.EmbeddedNavigator.ToolTip");
        this.settingsGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("settingsGridControl.EmbeddedNavigator.ToolTipIconType")));
        this.settingsGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("settingsGridControl.EmbeddedNavigator.ToolTipTitle");
        this.settingsGridControl.MainView = this.settingsGridView;
        this.settingsGridControl.Name = "settingsGridControl";
        this.settingsGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.roleRepositoryItemComboBox});
        this.settingsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.settingsGridView});
        // 
        // settingsGridView
        // 
        resources.ApplyResources(this.settingsGridView, "settingsGridView");
        this.settingsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn2});
        this.settingsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
        this.settingsGridView.GridControl = this.settingsGridControl;
        this.settingsGridView.Name = "settingsGridView";
        this.settingsGridView.OptionsBehavior.AllowIncrementalSearch = true;
        this.settingsGridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
        this.settingsGridView.OptionsBehavior.AutoExpandAllGroups = true;
        this.settingsGridView.OptionsCustomization.AllowFilter = false;
        this.settingsGridView.OptionsCustomization.AllowGroup = false;
        this.settingsGridView.OptionsDetail.EnableMasterViewMode = false;
        this.settingsGridView.OptionsSelection.EnableAppearanceFocusedRow = false;
        this.settingsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
        this.settingsGridView.OptionsView.ShowGroupPanel = false;
        this.settingsGridView.OptionsView.ShowIndicator = false;
        // 
        // gridColumn1
        // 
        this.gridColumn1.AppearanceCell.FontSizeDelta = ((int)(resources.GetObject("gridColumn1.AppearanceCell.FontSizeDelta")));
        this.gridColumn1.AppearanceCell.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("gridColumn1.AppearanceCell.FontStyleDelta")));
        this.gridColumn1.AppearanceCell.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("gridColumn1.AppearanceCell.GradientMode")));
        this.gridColumn1.AppearanceCell.Image = ((System.Drawing.Image)(resources.GetObject("gridColumn1.AppearanceCell.Image")));
        this.gridColumn1.AppearanceCell.Options.UseTextOptions = true;
        this.gridColumn1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
        resources.ApplyResources(this.gridColumn1, "gridColumn1");
        this.gridColumn1.FieldName = "Element";
        this.gridColumn1.Name = "gridColumn1";
        this.gridColumn1.OptionsColumn.AllowEdit = false;
        // 
        // gridColumn2
        // 
        this.gridColumn2.AppearanceCell.FontSizeDelta = ((int)(resources.GetObject("gridColumn2.AppearanceCell.FontSizeDelta")));
        this.gridColumn2.AppearanceCell.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("gridColumn2.AppearanceCell.FontStyleDelta")));
        this.gridColumn2.AppearanceCell.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("gridColumn2.AppearanceCell.GradientMode")));
        this.gridColumn2.AppearanceCell.Image = ((System.Drawing.Image)(resources.GetObject("gridColumn2.AppearanceCell.Image")));
        this.gridColumn2.AppearanceCell.Options.UseTextOptions = true;
        this.gridColumn2.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
        resources.ApplyResources(this.gridColumn2, "gridColumn2");
        this.gridColumn2.ColumnEdit = this.roleRepositoryItemComboBox;
        this.gridColumn2.FieldName = "Role";
        this.gridColumn2.Name = "gridColumn2";
        // 
        // roleRepositoryItemComboBox
        // 
        resources.ApplyResources(this.roleRepositoryItemComboBox, "roleRepositoryItemComboBox");
        this.roleRepositoryItemComboBox.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("roleRepositoryItemComboBox.Buttons"))))});
        this.roleRepositoryItemComboBox.Name = "roleRepositoryItemComboBox";
        this.roleRepositoryItemComboBox.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
        // 
        // newPopupMenu
        // 
        this.newPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonReset),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonExport)});
        this.newPopupMenu.Manager = this.barManager;
        this.newPopupMenu.MenuAppearance.HeaderItemAppearance.FontSizeDelta = ((int)(resources.GetObject("newPopupMenu.MenuAppearance.HeaderItemAppearance.FontSizeDelta")));
        this.newPopupMenu.MenuAppearance.HeaderItemAppearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("newPopupMenu.MenuAppearance.HeaderItemAppearance.FontStyleDelta")));
        this.newPopupMenu.MenuAppearance.HeaderItemAppearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("newPopupMenu.MenuAppearance.HeaderItemAppearance.GradientMode")));
        this.newPopupMenu.MenuAppearance.HeaderItemAppearance.Image = ((System.Drawing.Image)(resources.GetObject("newPopupMenu.MenuAppearance.HeaderItemAppearance.Image")));
        this.newPopupMenu.Name = "newPopupMenu";
        // 
        // buttonReset
        // 
        resources.ApplyResources(this.buttonReset, "buttonReset");
        this.buttonReset.Id = 1;
        this.buttonReset.Name = "buttonReset";
        this.buttonReset.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonReset_ItemClick);
        // 
        // buttonExport
        // 
        resources.ApplyResources(this.buttonExport, "buttonExport");
        this.buttonExport.Id = 3;
        this.buttonExport.Name = "buttonExport";
        this.buttonExport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonExport_ItemClick);
        // 
        // barManager
        // 
        this.barManager.DockControls.Add(this.barDockControlTop);
        this.barManager.DockControls.Add(this.barDockControlBottom);
        this.barManager.DockControls.Add(this.barDockControlLeft);
        this.barManager.DockControls.Add(this.barDockControlRight);
        this.barManager.Form = this;
        this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonReset,
            this.buttonExport});
        this.barManager.MaxItemId = 4;
        // 
        // barDockControlTop
        // 
        resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
        this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
        this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
        this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
        this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
        this.barDockControlTop.CausesValidation = false;
        // 
        // barDockControlBottom
        // 
        resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
        this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
        this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
        this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
        this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
        this.barDockControlBottom.CausesValidation = false;
        // 
        // barDockControlLeft
        // 
        resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
        this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
        this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
        this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
        this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
        this.barDockControlLeft.CausesValidation = false;
        // 
        // barDockControlRight
        // 
        resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
        this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
        this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
        this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
        this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
        this.barDockControlRight.CausesValidation = false;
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
        this.buttonNew.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
        this.buttonNew.ActAsDropDown = true;
        this.buttonNew.DropDownControl = this.newPopupMenu;
        this.buttonNew.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopCenter;
        this.buttonNew.MenuManager = this.barManager;
        this.buttonNew.Name = "buttonNew";
        // 
        // ProjectGuiSettingsEditUserControl
        // 
        resources.ApplyResources(this, "$this");
        this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ProjectGuiSettingsEditUserControl.Appearance.Font")));
        this.Appearance.FontSizeDelta = ((int)(resources.GetObject("ProjectGuiSettingsEditUserControl.Appearance.FontSizeDelta")));
        this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("ProjectGuiSettingsEditUserControl.Appearance.FontStyleDelta")));
        this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("ProjectGuiSettingsEditUserControl.Appearance.GradientMode")));
        this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("ProjectGuiSettingsEditUserControl.Appearance.Image")));
        this.Appearance.Options.UseFont = true;
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.buttonNew);
        this.Controls.Add(this.settingsGridControl);
        this.Controls.Add(this.barDockControlLeft);
        this.Controls.Add(this.barDockControlRight);
        this.Controls.Add(this.barDockControlBottom);
        this.Controls.Add(this.barDockControlTop);
        this.Name = "ProjectGuiSettingsEditUserControl";
        this.Load += new System.EventHandler(this.ProjectGuiSettingsEditUserControl_Load);

        this.Controls.Add(this.contentTablePanel);
        this.contentTablePanel.Name = "contentTablePanel";
        this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.contentTablePanel.AutoSize = false;
        this.contentTablePanel.Padding = new System.Windows.Forms.Padding(12);
        this.contentTablePanel.TabIndex = 0;
        this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
        this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
        this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));

        this.contentTablePanel.Controls.Add(this.settingsGridControl);
        this.contentTablePanel.SetRow(this.settingsGridControl, 0);
        this.contentTablePanel.SetColumn(this.settingsGridControl, 0);
        this.settingsGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.settingsGridControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 12);
        this.settingsGridControl.TabIndex = 0;
        this.settingsGridControl.MinimumSize = System.Drawing.Size.Empty;
        this.settingsGridControl.MaximumSize = System.Drawing.Size.Empty;

        this.contentTablePanel.Controls.Add(this.actionsTablePanel);
        this.actionsTablePanel.Name = "actionsTablePanel";
        this.actionsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.actionsTablePanel.AutoSize = true;
        this.actionsTablePanel.Padding = new System.Windows.Forms.Padding(0);
        this.actionsTablePanel.TabIndex = 0;
        this.contentTablePanel.SetRow(this.actionsTablePanel, 1);
        this.contentTablePanel.SetColumn(this.actionsTablePanel, 0);
        this.actionsTablePanel.Margin = new System.Windows.Forms.Padding(0);
        this.actionsTablePanel.TabIndex = 1;
        this.actionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
        this.actionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
        this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));

        this.actionsTablePanel.Controls.Add(this.buttonNew);
        this.actionsTablePanel.SetRow(this.buttonNew, 0);
        this.actionsTablePanel.SetColumn(this.buttonNew, 1);
        this.buttonNew.Dock = System.Windows.Forms.DockStyle.Fill;
        this.buttonNew.Margin = new System.Windows.Forms.Padding(0);
        this.buttonNew.TabIndex = 0;
        this.buttonNew.MinimumSize = System.Drawing.Size.Empty;
        this.buttonNew.MaximumSize = System.Drawing.Size.Empty;
        this.buttonNew.AutoSize = true;
        this.buttonNew.MinimumSize = new System.Drawing.Size(95, 28);
        this.settingsGridControl.RepositoryItems.Add(this.elementRepositoryItemMemoEdit);
        this.elementRepositoryItemMemoEdit.Name = "elementRepositoryItemMemoEdit";
        this.elementRepositoryItemMemoEdit.ReadOnly = true;
        this.elementRepositoryItemMemoEdit.WordWrap = true;
        this.gridColumn1.ColumnEdit = this.elementRepositoryItemMemoEdit;
        this.gridColumn1.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        this.settingsGridView.OptionsView.RowAutoHeight = true;
        this.contentTablePanel.BringToFront();

        ((System.ComponentModel.ISupportInitialize)(this.settingsGridControl)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.settingsGridView)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.roleRepositoryItemComboBox)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.newPopupMenu)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.elementRepositoryItemMemoEdit)).EndInit();
        this.ResumeLayout(false);

    }
    #endregion
}
