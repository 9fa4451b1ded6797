/*
 * A dialog with three tabs: one edits test variants, one edits variant presets, and one edits
 * project-wide variant settings and picks a global default preset. The constructor builds the
 * designer controls and then moves them into table panels, wiring up recalculation of the form's
 * minimum size. Load restores the saved window state, sizes the form and fills the controls from
 * the current project. Closing writes the chosen default preset back, saves the window state and
 * stores the project settings. All project access goes through protected virtual read, store and
 * create hooks that a derived form can override.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Main.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.Projects.SettingProperties;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;

namespace SybeNix.Main.TestUnitsAndCases.TestVariants
{
  public class TestVariantsForm : ExtendedFormBase
  {
    /// <summary>
    /// Set only at the end of Load. It keeps the selection-change and DPI handlers idle while the
    /// controls are still being filled.
    /// </summary>
    bool _isLoaded;
    TablePanel? variantsHostTablePanel;
    System.ComponentModel.IContainer components;
    MySimpleButton buttonOK;
    TestVariantsControl testVariantsControl;
    ImageList imageList1;
    TestVariantPresetsControl testVariantPresetsControl;
    MyLabelControl label4;
    TestVariantPresetsSelectControl defaultPresetControl;
    MyXtraTabControl xtraTabControl1;
    MyXtraTabPage xtraTabPage1;
    MyXtraTabPage xtraTabPage2;
    MyXtraTabPage xtraTabPage3;
    ExtendedPropertyGridControl propertyGrid;
    BarManager barManager;
    BarDockControl barDockControlTop;
    BarDockControl barDockControlBottom;
    BarDockControl barDockControlLeft;
    BarDockControl barDockControlRight;
    BarButtonItem buttonMenuImport;
    BarButtonItem buttonMenuLink;
    MyDropDownButton buttonOptions;
    PopupMenu selectPopupMenu;
    BarButtonItem buttonApplyPresetsNowRecursively;
    ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;

    public TestVariantsForm()
    {
      InitializeComponent();
      // Must follow InitializeComponent, because it moves the controls created there into new
      // layout panels.
      InitializeVariantsHostLayout();

      if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
      {
        // When presets are added or changed on the presets tab, the default-preset selector is
        // refilled so its list matches.
        testVariantPresetsControl.NeedUpdateUI.Add(
          testVariantPresetsControl_NeedUpdateUI);
      }
    }

    protected override void FillItemToControls()
    {
      base.FillItemToControls();
      propertyGrid.SelectedObject = ReadSettingsProvider();
      defaultPresetControl.SelectedPreset = ReadDefaultPreset();
    }

    protected override void FillControlsToItem()
    {
      base.FillControlsToItem();
      // The selected preset goes straight into the project's global default. UpdateUI then
      // recomputes whether the options button is enabled.
      StoreDefaultPreset(defaultPresetControl.SelectedPreset);
      UpdateUI();
    }

    void testVariantsForm_Load(object sender, EventArgs e)
    {
      // Clears the minimum first so that a smaller saved size is not clamped while it is restored.
      // UpdateVariantsMinimum sets a new minimum afterwards.
      MinimumSize = Size.Empty;
      var clientSizeBeforeRestore = ClientSize;
      Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(this);
      // Saved state is detected only by a change in client size. A saved size that equals the
      // designer size counts as unsaved, so the form is centered again.
      var hasSavedClientSize = ClientSize != clientSizeBeforeRestore;
      var restoredClientSize = ClientSize;
      ApplyVariantsInitialSize(hasSavedClientSize, restoredClientSize);
      InitiallyFillLists();
      FillItemToControls();
      UpdateUI();
      _isLoaded = true;
    }

    public override void UpdateUI()
    {
      base.UpdateUI();
      // The options drop-down holds the apply-now menu item, so that item can only be reached once
      // a preset is selected.
      buttonOptions.Enabled = defaultPresetControl.SelectedPreset != null;
    }

    void testVariantsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Runs on every close. Controls are flushed into the project first, then the window state is
      // saved, then the settings are stored.
      FillControlsToItem();
      Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(this);
      StoreSettings();
    }

    void testVariantPresetsControl_NeedUpdateUI(object sender, EventArgs e)
    {
      defaultPresetControl.Refill();
    }

    void testVariantsForm_Shown(object sender, EventArgs e)
    {
      testVariantsControl.Focus();
    }

    void defaultPresetControl_SelectedIndexChanged(object sender, EventArgs e)
    {
      // FillItemToControls sets SelectedPreset during Load, which raises this event. Without the
      // guard, that value would be written straight back before loading finishes.
      if (_isLoaded)
      {
        FillControlsToItem();
      }
    }

    void buttonApplyPresetsNowRecursively_ItemClick(object sender, ItemClickEventArgs e)
    {
      ApplyDefaultPreset(defaultPresetControl.SelectedPreset);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

#region Windows Form Designer generated code

    /// <summary>
    /// buttonOK is both AcceptButton and CancelButton, so Enter and Escape both close the dialog
    /// with DialogResult.OK.
    /// </summary>
    void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestVariantsForm));
            buttonOK = new MySimpleButton();
            testVariantsControl = CreateVariantsControl();
            testVariantPresetsControl = CreatePresetsControl();
            defaultPresetControl = CreatePresetSelectControl();
            label4 = new MyLabelControl();
            imageList1 = new ImageList(components);
            xtraTabControl1 = new MyXtraTabControl();
            xtraTabPage1 = new MyXtraTabPage();
            xtraTabPage2 = new MyXtraTabPage();
            xtraTabPage3 = new MyXtraTabPage();
            buttonOptions = new MyDropDownButton();
            selectPopupMenu = new DevExpress.XtraBars.PopupMenu(components);
            buttonApplyPresetsNowRecursively = new DevExpress.XtraBars.BarButtonItem();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            propertyGrid = new ExtendedPropertyGridControl();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)xtraTabControl1).BeginInit();
            xtraTabControl1.SuspendLayout();
            xtraTabPage1.SuspendLayout();
            xtraTabPage2.SuspendLayout();
            xtraTabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)selectPopupMenu).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOK.Appearance.Font");
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
            // 
            // testVariantsControl
            // 
            testVariantsControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("testVariantsControl.Appearance.Font");
            testVariantsControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(testVariantsControl, "testVariantsControl");
            testVariantsControl.Name = "testVariantsControl";
            // 
            // testVariantPresetsControl
            // 
            testVariantPresetsControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("testVariantPresetsControl.Appearance.Font");
            testVariantPresetsControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(testVariantPresetsControl, "testVariantPresetsControl");
            testVariantPresetsControl.Name = "testVariantPresetsControl";
            // 
            // defaultPresetControl
            // 
            resources.ApplyResources(defaultPresetControl, "defaultPresetControl");
            defaultPresetControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("defaultPresetControl.Appearance.Font");
            defaultPresetControl.Appearance.Options.UseFont = true;
            defaultPresetControl.Name = "defaultPresetControl";
            defaultPresetControl.SelectedIndexChanged += defaultPresetControl_SelectedIndexChanged;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Appearance.Font = (System.Drawing.Font)resources.GetObject("label4.Appearance.Font");
            label4.Appearance.Options.UseFont = true;
            label4.Name = "label4";
            // 
            // imageList1
            // 
            imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            imageList1.Images.SetKeyName(0, "pill_blue.png");
            imageList1.Images.SetKeyName(1, "pill_yellow.png");
            imageList1.Images.SetKeyName(2, "earth_edit.png");
            //
            // xtraTabControl1
            // 
            xtraTabControl1.AppearancePage.Header.Font = (System.Drawing.Font)resources.GetObject("xtraTabControl1.AppearancePage.Header.Font");
            xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(xtraTabControl1, "xtraTabControl1");
            xtraTabControl1.Name = "xtraTabControl1";
            xtraTabControl1.SelectedTabPage = xtraTabPage1;
            xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            xtraTabPage1,
            xtraTabPage2,
            xtraTabPage3});
            // 
            // xtraTabPage1
            // 
            xtraTabPage1.Controls.Add(testVariantsControl);
            xtraTabPage1.Name = "xtraTabPage1";
            resources.ApplyResources(xtraTabPage1, "xtraTabPage1");
            // 
            // xtraTabPage2
            // 
            xtraTabPage2.Controls.Add(testVariantPresetsControl);
            xtraTabPage2.Name = "xtraTabPage2";
            resources.ApplyResources(xtraTabPage2, "xtraTabPage2");
            // 
            // xtraTabPage3
            // 
            xtraTabPage3.Controls.Add(buttonOptions);
            xtraTabPage3.Controls.Add(defaultPresetControl);
            xtraTabPage3.Controls.Add(label4);
            xtraTabPage3.Controls.Add(propertyGrid);
            xtraTabPage3.Name = "xtraTabPage3";
            resources.ApplyResources(xtraTabPage3, "xtraTabPage3");
            // 
            // buttonOptions
            // 
            resources.ApplyResources(buttonOptions, "buttonOptions");
            buttonOptions.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOptions.Appearance.Font");
            buttonOptions.Appearance.Options.UseFont = true;
            buttonOptions.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            buttonOptions.DropDownControl = selectPopupMenu;
            buttonOptions.ImageOptions.Image = null;
            buttonOptions.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            buttonOptions.MenuManager = barManager;
            buttonOptions.Name = "buttonOptions";
            // 
            // selectPopupMenu
            // 
            selectPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(buttonApplyPresetsNowRecursively) });
            selectPopupMenu.Manager = barManager;
            selectPopupMenu.Name = "selectPopupMenu";
            // 
            // buttonApplyPresetsNowRecursively
            // 
            resources.ApplyResources(buttonApplyPresetsNowRecursively, "buttonApplyPresetsNowRecursively");
            buttonApplyPresetsNowRecursively.Id = 2;
            buttonApplyPresetsNowRecursively.Name = "buttonApplyPresetsNowRecursively";
            buttonApplyPresetsNowRecursively.ItemClick += buttonApplyPresetsNowRecursively_ItemClick;
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            buttonMenuImport,
            buttonMenuLink,
            buttonApplyPresetsNowRecursively});
            barManager.MaxItemId = 3;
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
            // buttonMenuImport
            // 
            resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
            buttonMenuImport.Id = 0;
            buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
            buttonMenuLink.Id = 1;
            buttonMenuLink.Name = "buttonMenuLink";
            // 
            // propertyGrid
            // 
            resources.ApplyResources(propertyGrid, "propertyGrid");
            propertyGrid.Appearance.Font = (System.Drawing.Font)resources.GetObject("propertyGrid.Appearance.Font");
            propertyGrid.Appearance.Options.UseFont = true;
            propertyGrid.Name = "propertyGrid";
            propertyGrid.ShowCategories = true;
            //
            // formBottomPanel1
            //
            formBottomPanel1.Controls.Add(buttonOK);
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // TestVariantsForm
            // 
            AcceptButton = buttonOK;
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonOK;
            resources.ApplyResources(this, "$this");
            Controls.Add(xtraTabControl1);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TestVariantsForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += testVariantsForm_FormClosing;
            Load += testVariantsForm_Load;
            Shown += testVariantsForm_Shown;
            ((System.ComponentModel.ISupportInitialize)xtraTabControl1).EndInit();
            xtraTabControl1.ResumeLayout(false);
            xtraTabPage1.ResumeLayout(false);
            xtraTabPage2.ResumeLayout(false);
            xtraTabPage3.ResumeLayout(false);
            xtraTabPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)selectPopupMenu).EndInit();
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            formBottomPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
    }
    #endregion

    void InitializeVariantsHostLayout()
    {
      xtraTabControl1.Dock = DockStyle.Fill;
      // Only this panel is kept in a field. The other two panels are locals.
      variantsHostTablePanel = PresetLayout.Content(xtraTabPage1, "variantsHostTablePanel");
      PresetLayout.Row(variantsHostTablePanel, testVariantsControl);
      var presetsHostTablePanel = PresetLayout.Content(xtraTabPage2, "presetsHostTablePanel");
      PresetLayout.Row(presetsHostTablePanel, testVariantPresetsControl);
      var variantSettingsTablePanel = PresetLayout.Content(xtraTabPage3, "variantSettingsTablePanel", 16);
      // Rows stack in call order: the growing property grid, the label, the selector, then the
      // options button row.
      PresetLayout.Row(variantSettingsTablePanel, propertyGrid, true, 12);
      PresetLayout.Row(variantSettingsTablePanel, label4, autoHeight: false, spacingBefore: 4);
      PresetLayout.Row(variantSettingsTablePanel, defaultPresetControl, autoHeight: false, spacingBefore: 6);
      var optionsActions = PresetLayout.Actions("defaultPresetActions", buttonOptions);
      // Right-to-left flow pins buttonOptions to the right edge of its row.
      optionsActions.FlowDirection = FlowDirection.RightToLeft;
      PresetLayout.Row(variantSettingsTablePanel, optionsActions, false, 0);
      buttonOptions.Margin = Padding.Empty;
      Padding = xtraTabPage1.Padding = xtraTabPage2.Padding =
        xtraTabPage3.Padding = Padding.Empty;
      DialogTableLayout.AddSingleFooter(this, formBottomPanel1, buttonOK, typeof(TestVariantsForm));
      AcceptButton = CancelButton = buttonOK;
      // The minimum depends on both editors' minimums and on the OK button's text width, so any of
      // these changes triggers a recalculation.
      testVariantsControl.EditorMinimumChanged += (_, _) => UpdateVariantsMinimum();
      testVariantPresetsControl.EditorMinimumChanged += (_, _) => UpdateVariantsMinimum();
      buttonOK.TextChanged += (_, _) => UpdateVariantsMinimum();
    }

    void ApplyVariantsInitialSize(bool saved, Size restored)
    {
      DialogTableLayout.ApplyOriginalClient(
        this,
        typeof(TestVariantsForm),
        new Size(530, 452),
        saved,
        restored);
      if (!saved)
      {
        // Only a form with no saved size is centered. A restored position is kept.
        CenterToParent();
      }
      UpdateVariantsMinimum();
    }

    void UpdateVariantsMinimum()
    {
      // Without a handle, Size and ClientSize do not yet give a reliable border size. Load calls
      // this again once the handle exists.
      if (!IsHandleCreated || xtraTabControl1 == null)
      {
        return;
      }
      var outerLimit = DialogTableLayout.ResourceMinimumOuter(
        this,
        typeof(TestVariantsForm),
        new Size(530, 452));
      var nonClient = new Size(Width - ClientSize.Width, Height - ClientSize.Height);
      // Both editors share one tab page size, so each dimension takes the larger minimum. For
      // example, 400x300 and 350x320 give 400x320.
      var pageNeed = new Size(
        Math.Max(testVariantsControl.MinimumSize.Width,
          testVariantPresetsControl.MinimumSize.Width),
        Math.Max(testVariantsControl.MinimumSize.Height,
          testVariantPresetsControl.MinimumSize.Height));
      var tabOuter = xtraTabControl1.CalcSizeByPageClient(pageNeed);
      var footerHeight = Math.Max(buttonOK.MinimumSize.Height,
        buttonOK.GetPreferredSize(Size.Empty).Height) +
        formBottomPanel1.Padding.Vertical;
      var footerWidth = Math.Max(buttonOK.MinimumSize.Width,
        buttonOK.GetPreferredSize(Size.Empty).Width) +
        formBottomPanel1.Padding.Horizontal;
      // For example, tabOuter 420x360, footer 100x40 and border 16x39 give max(420,100)+16 = 436
      // by 360+40+39 = 439. The resource minimum wins if it is larger.
      MinimumSize = new Size(
        Math.Max(outerLimit.Width, Math.Max(tabOuter.Width, footerWidth) + nonClient.Width),
        Math.Max(outerLimit.Height, tabOuter.Height + footerHeight + nonClient.Height));
    }

    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
      base.OnDpiChanged(e);
      // Fonts and chrome change with DPI, so the minimum is recomputed once the form has loaded.
      if (_isLoaded)
      {
        UpdateVariantsMinimum();
      }
    }

    protected virtual object ReadSettingsProvider()
    {
      return new TestVariantSettingsPropertyGridProvider(
        MainHost.Current.CurrentProject);
    }

    protected virtual TestVariantPreset ReadDefaultPreset()
    {
      // Read once when filling the controls. StoreDefaultPreset writes the same property back.
      return MainHost.Current.CurrentProject.TestVariantManager
        .GlobalDefaultTestVariantPreset;
    }

    protected virtual void StoreDefaultPreset(TestVariantPreset preset)
    {
      MainHost.Current.CurrentProject.TestVariantManager
        .GlobalDefaultTestVariantPreset = preset;
    }

    protected virtual void StoreSettings()
    {
      MainHost.Current.CurrentProject.Settings.Store();
    }

    protected virtual void ApplyDefaultPreset(TestVariantPreset preset)
    {
      // Called from the popup menu item with the selector's current preset.
      TestVariantPresetApplier.Apply(this, null, preset, true);
    }

    /// <summary>
    /// These factories run from InitializeComponent during construction. An override therefore runs
    /// before any constructor body of a derived form, and must not depend on fields that body sets.
    /// </summary>
    protected virtual TestVariantsControl CreateVariantsControl()
    {
      return new TestVariantsControl();
    }

    protected virtual TestVariantPresetsControl CreatePresetsControl()
    {
      return new TestVariantPresetsControl();
    }

    protected virtual TestVariantPresetsSelectControl CreatePresetSelectControl()
    {
      return new TestVariantPresetsSelectControl();
    }
  }
}
