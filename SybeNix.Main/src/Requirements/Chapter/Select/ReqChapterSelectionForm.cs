/*
 * Shows a dialog where a requirement chapter is picked either from a tree control or from a list
 * control, each on its own tab with a radio button that marks which one counts. Picking in either
 * control checks that control's radio, and the radio handlers keep only one checked. Both paths
 * end in UpdateUI, which enables OK only while the active control has checks. The layout region
 * builds table layouts and defers font and minimum-size recalculation through BeginInvoke, so
 * several triggers collapse into one pass.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraTab;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;

namespace SybeNix.Main.Requirements.Chapter.Select;

public partial class ReqChapterSelectionForm : ExtendedFormBase
{
    /// <summary>
    /// InitializeComponent must run first because the layout setup moves the controls it creates;
    /// the NeedUpdateUI handlers are attached only outside the designer.
    /// </summary>
    public ReqChapterSelectionForm()
    {
        InitializeComponent();
        InitializeRequirementSelectionLayout();
        if (!DesignModeHelper.IsDesignMode)
        {
            selectedTestUnitsAndCasesControl.NeedUpdateUI.Add(testSuitSelectControl1_NeedUpdateUI);
            selectedReqChaptersListFilterControl.NeedUpdateUI.Add(selectedReqChaptersListFilterControl_NeedUpdateUI);
        }
    }

    /// <summary>
    /// The tree control is used only while its radio is checked; if neither radio is checked, the
    /// list control is used.
    /// </summary>
    private IReqChapterSelectControl selectControl =>
        useTreeSelectionRadioButton.Checked
            ? selectedTestUnitsAndCasesControl
            : selectedReqChaptersListFilterControl;

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Runtime.Code.BusinessLogic.Requirements.Models.ReqChapterHolder SelectedItem
    {
        get
        {
            // Returns null unless the dialog closed with OK, so Cancel or closing the window
            // yields null even when items are checked.
            if (DialogResult != DialogResult.OK)
            {
                return null;
            }
            
            return selectControl.SelectedItem;
        }
        // Goes to whichever control is active when the value is set, as decided by the radio state
        // at that moment.
        set => selectControl.SelectedItem = value;
    }

    private Font _boldFont;
    /// <summary>
    /// Guards handleSelectionTypeRadioButtonChanged against re-entry when it unchecks the other
    /// radio.
    /// </summary>
    private bool _insideCheckChangeHandling;
    /// <summary>
    /// While true, SelectionChanged events raised by filling the controls during Load do not switch
    /// the active radio.
    /// </summary>
    private bool _isInsideLoad;
    private Font _regularFont;

    [DefaultValue(true)]
    public bool DisplayReqChapters
    {
        // Applies only to the tree control; the list control is unaffected.
        get => selectedTestUnitsAndCasesControl.DisplayReqChapters;
        set => selectedTestUnitsAndCasesControl.DisplayReqChapters = value;
    }

    public override void UpdateUI()
    {
        base.UpdateUI();
        buttonOK.Enabled = selectControl.CheckCount > 0;
    }
    
    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();
        // Fonts are refreshed after the base fill so the radios and controls pick up the form's
        // current font.
        UpdateRequirementSelectionFonts();
    }

    private void testSuitSelectionForm_Load(object sender, EventArgs e)
    {
        if (DesignModeHelper.IsDesignMode)
        {
            return;
        }

        // Set before restoring state and filling, so selection events raised in between are
        // ignored.
        _isInsideLoad = true;
        // MinimumSize is cleared so the 532x552 logical default can be applied; restored state may
        // then override it, and the queued layout sets the real minimum later.
        MinimumSize = Size.Empty;
        ClientSize = LogicalToDeviceUnits(new Size(532, 552));
        WinFormsPersistanceHelper.RestoreState(this);
        CenterToParent();

        InitiallyFillLists();
        FillItemToControls();

        UpdateUI();
        updateShownChecks();
        _isInsideLoad = false;
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
        // buttonOK's DialogResult is OK, so the form closes after the controls are written back to
        // the item.
        FillControlsToItem();
    }

    private void testSuitSelectionForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        WinFormsPersistanceHelper.SaveState(this);
    }

    private void testSuitSelectControl1_NeedUpdateUI(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void useTreeSelectionRadioButton_CheckedChanged(object sender, EventArgs e)
    {
        handleSelectionTypeRadioButtonChanged(useTreeSelectionRadioButton, useListSelectionRadioButton);
    }

    private void useListSelectionRadioButton_CheckedChanged(object sender, EventArgs e)
    {
        handleSelectionTypeRadioButtonChanged(useListSelectionRadioButton, useTreeSelectionRadioButton);
    }

    /// <summary>
    /// Checking rb1 unchecks rb2, which raises rb2's CheckedChanged and re-enters here; the guard
    /// makes that nested call only run UpdateUI. For example, checking the list radio clears the
    /// tree radio, and the second test then finds rb2 unchecked and does nothing.
    /// </summary>
    private void handleSelectionTypeRadioButtonChanged(MyCheckEdit rb1, MyCheckEdit rb2)
    {
        if (!_insideCheckChangeHandling)
        {
            _insideCheckChangeHandling = true;
            if (rb1.Checked)
            {
                rb2.Checked = false;
            }

            if (rb2.Checked)
            {
                rb1.Checked = false;
            }

            updateShownChecks();
            _insideCheckChangeHandling = false;
        }

        UpdateUI();
    }

    private void updateShownChecks()
    {
        showCheck(testUnitsAndCasesTabPage, useTreeSelectionRadioButton);
        showCheck(ReqChaptersListTabPage, useListSelectionRadioButton);
    }

    private void showCheck(Control tabPage, MyCheckEdit radioButton)
    {
        // Strips a marker added earlier before appending " (•)" again, so repeated calls do not
        // stack it: "Tree (•)" becomes "Tree".
        tabPage.Text = tabPage.Text.Trim(' ', '*', '(', ')', '•');
        if (radioButton.Checked)
        {
            tabPage.Text = tabPage.Text + " (•)";
            radioButton.Font = _boldFont;
        }
        else
        {
            radioButton.Font = _regularFont;
        }

        // The font is also written to the editor appearance with UseFont set so the skin draws it.
        radioButton.Properties.Appearance.Font = radioButton.Font;
        radioButton.Properties.Appearance.Options.UseFont = true;
    }

    private void selectedReqChaptersListFilterControl_NeedUpdateUI(object sender, EventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// Picking in the tree makes the tree the active source by checking its radio.
    /// </summary>
    private void selectedTestUnitsAndCasesControl_SelectionChanged(object sender, EventArgs e)
    {
        if (!_isInsideLoad)
        {
            useTreeSelectionRadioButton.Checked = true;
            UpdateUI();
        }
    }

    /// <summary>
    /// Picking in the list makes the list the active source by checking its radio.
    /// </summary>
    private void selectedReqChaptersListFilterControl_SelectionChanged(object sender, EventArgs e)
    {
        if (!_isInsideLoad)
        {
            useListSelectionRadioButton.Checked = true;
            UpdateUI();
        }
    }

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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReqChapterSelectionForm));
        buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        selectedTestUnitsAndCasesControl = new ReqChapterSelectTreeControl();
        useTreeSelectionRadioButton = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
        useListSelectionRadioButton = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
        selectedReqChaptersListFilterControl = new ReqChapterSelectListControl();
        tabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
        testUnitsAndCasesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        ReqChaptersListTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        barManager = new DevExpress.XtraBars.BarManager(components);
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)useTreeSelectionRadioButton.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)useListSelectionRadioButton.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)tabControl).BeginInit();
        tabControl.SuspendLayout();
        testUnitsAndCasesTabPage.SuspendLayout();
        ReqChaptersListTabPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
        formBottomPanel1.SuspendLayout();
        SuspendLayout();
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font");
        buttonCancel.Appearance.FontSizeDelta = (int)resources.GetObject("buttonCancel.Appearance.FontSizeDelta");
        buttonCancel.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonCancel.Appearance.FontStyleDelta");
        buttonCancel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonCancel.Appearance.GradientMode");
        buttonCancel.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonCancel.Appearance.Image");
        buttonCancel.Appearance.Options.UseFont = true;
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.ImageOptions.ImageIndex = (int)resources.GetObject("buttonCancel.ImageOptions.ImageIndex");
        buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage");
        buttonCancel.Name = "buttonCancel";
        buttonCancel.WantDrawFocusRectangle = true;
        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOK.Appearance.Font");
        buttonOK.Appearance.FontSizeDelta = (int)resources.GetObject("buttonOK.Appearance.FontSizeDelta");
        buttonOK.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonOK.Appearance.FontStyleDelta");
        buttonOK.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonOK.Appearance.GradientMode");
        buttonOK.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonOK.Appearance.Image");
        buttonOK.Appearance.Options.UseFont = true;
        buttonOK.DialogResult = DialogResult.OK;
        buttonOK.ImageOptions.ImageIndex = (int)resources.GetObject("buttonOK.ImageOptions.ImageIndex");
        buttonOK.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonOK.ImageOptions.SvgImage");
        buttonOK.Name = "buttonOK";
        buttonOK.WantDrawFocusRectangle = true;
        buttonOK.Click += buttonOK_Click;
        resources.ApplyResources(selectedTestUnitsAndCasesControl, "selectedTestUnitsAndCasesControl");
        selectedTestUnitsAndCasesControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("selectedTestUnitsAndCasesControl.Appearance.Font");
        selectedTestUnitsAndCasesControl.Appearance.FontSizeDelta = (int)resources.GetObject("selectedTestUnitsAndCasesControl.Appearance.FontSizeDelta");
        selectedTestUnitsAndCasesControl.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("selectedTestUnitsAndCasesControl.Appearance.FontStyleDelta");
        selectedTestUnitsAndCasesControl.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("selectedTestUnitsAndCasesControl.Appearance.GradientMode");
        selectedTestUnitsAndCasesControl.Appearance.Image = (System.Drawing.Image)resources.GetObject("selectedTestUnitsAndCasesControl.Appearance.Image");
        selectedTestUnitsAndCasesControl.Appearance.Options.UseFont = true;
        selectedTestUnitsAndCasesControl.AutoInitialize = true;
        selectedTestUnitsAndCasesControl.Name = "selectedTestUnitsAndCasesControl";
        selectedTestUnitsAndCasesControl.SelectionChanged += selectedTestUnitsAndCasesControl_SelectionChanged;
        resources.ApplyResources(useTreeSelectionRadioButton, "useTreeSelectionRadioButton");
        useTreeSelectionRadioButton.Name = "useTreeSelectionRadioButton";
        useTreeSelectionRadioButton.Properties.AccessibleDescription = resources.GetString("useTreeSelectionRadioButton.Properties.AccessibleDescription");
        useTreeSelectionRadioButton.Properties.AccessibleName = resources.GetString("useTreeSelectionRadioButton.Properties.AccessibleName");
        useTreeSelectionRadioButton.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("useTreeSelectionRadioButton.Properties.Appearance.Font");
        useTreeSelectionRadioButton.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("useTreeSelectionRadioButton.Properties.Appearance.FontSizeDelta");
        useTreeSelectionRadioButton.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("useTreeSelectionRadioButton.Properties.Appearance.FontStyleDelta");
        useTreeSelectionRadioButton.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("useTreeSelectionRadioButton.Properties.Appearance.GradientMode");
        useTreeSelectionRadioButton.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("useTreeSelectionRadioButton.Properties.Appearance.Image");
        useTreeSelectionRadioButton.Properties.Appearance.Options.UseFont = true;
        useTreeSelectionRadioButton.Properties.AutoHeight = (bool)resources.GetObject("useTreeSelectionRadioButton.Properties.AutoHeight");
        useTreeSelectionRadioButton.Properties.Caption = resources.GetString("useTreeSelectionRadioButton.Properties.Caption");
        useTreeSelectionRadioButton.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
        useTreeSelectionRadioButton.Properties.DisplayValueChecked = resources.GetString("useTreeSelectionRadioButton.Properties.DisplayValueChecked");
        useTreeSelectionRadioButton.Properties.DisplayValueGrayed = resources.GetString("useTreeSelectionRadioButton.Properties.DisplayValueGrayed");
        useTreeSelectionRadioButton.Properties.DisplayValueUnchecked = resources.GetString("useTreeSelectionRadioButton.Properties.DisplayValueUnchecked");
        useTreeSelectionRadioButton.Properties.GlyphVerticalAlignment = (DevExpress.Utils.VertAlignment)resources.GetObject("useTreeSelectionRadioButton.Properties.GlyphVerticalAlignment");
        useTreeSelectionRadioButton.Properties.RadioGroupIndex = 1;
        useTreeSelectionRadioButton.CheckedChanged += useTreeSelectionRadioButton_CheckedChanged;
        resources.ApplyResources(useListSelectionRadioButton, "useListSelectionRadioButton");
        useListSelectionRadioButton.Name = "useListSelectionRadioButton";
        useListSelectionRadioButton.Properties.AccessibleDescription = resources.GetString("useListSelectionRadioButton.Properties.AccessibleDescription");
        useListSelectionRadioButton.Properties.AccessibleName = resources.GetString("useListSelectionRadioButton.Properties.AccessibleName");
        useListSelectionRadioButton.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("useListSelectionRadioButton.Properties.Appearance.Font");
        useListSelectionRadioButton.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("useListSelectionRadioButton.Properties.Appearance.FontSizeDelta");
        useListSelectionRadioButton.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("useListSelectionRadioButton.Properties.Appearance.FontStyleDelta");
        useListSelectionRadioButton.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("useListSelectionRadioButton.Properties.Appearance.GradientMode");
        useListSelectionRadioButton.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("useListSelectionRadioButton.Properties.Appearance.Image");
        useListSelectionRadioButton.Properties.Appearance.Options.UseFont = true;
        useListSelectionRadioButton.Properties.AutoHeight = (bool)resources.GetObject("useListSelectionRadioButton.Properties.AutoHeight");
        useListSelectionRadioButton.Properties.Caption = resources.GetString("useListSelectionRadioButton.Properties.Caption");
        useListSelectionRadioButton.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
        useListSelectionRadioButton.Properties.DisplayValueChecked = resources.GetString("useListSelectionRadioButton.Properties.DisplayValueChecked");
        useListSelectionRadioButton.Properties.DisplayValueGrayed = resources.GetString("useListSelectionRadioButton.Properties.DisplayValueGrayed");
        useListSelectionRadioButton.Properties.DisplayValueUnchecked = resources.GetString("useListSelectionRadioButton.Properties.DisplayValueUnchecked");
        useListSelectionRadioButton.Properties.GlyphVerticalAlignment = (DevExpress.Utils.VertAlignment)resources.GetObject("useListSelectionRadioButton.Properties.GlyphVerticalAlignment");
        useListSelectionRadioButton.CheckedChanged += useListSelectionRadioButton_CheckedChanged;
        resources.ApplyResources(selectedReqChaptersListFilterControl, "selectedReqChaptersListFilterControl");
        selectedReqChaptersListFilterControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("selectedReqChaptersListFilterControl.Appearance.Font");
        selectedReqChaptersListFilterControl.Appearance.FontSizeDelta = (int)resources.GetObject("selectedReqChaptersListFilterControl.Appearance.FontSizeDelta");
        selectedReqChaptersListFilterControl.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("selectedReqChaptersListFilterControl.Appearance.FontStyleDelta");
        selectedReqChaptersListFilterControl.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("selectedReqChaptersListFilterControl.Appearance.GradientMode");
        selectedReqChaptersListFilterControl.Appearance.Image = (System.Drawing.Image)resources.GetObject("selectedReqChaptersListFilterControl.Appearance.Image");
        selectedReqChaptersListFilterControl.Appearance.Options.UseFont = true;
        selectedReqChaptersListFilterControl.AutoInitialize = true;
        selectedReqChaptersListFilterControl.Name = "selectedReqChaptersListFilterControl";
        selectedReqChaptersListFilterControl.SelectionChanged += selectedReqChaptersListFilterControl_SelectionChanged;
        resources.ApplyResources(tabControl, "tabControl");
        tabControl.AppearancePage.Header.Font = (System.Drawing.Font)resources.GetObject("tabControl.AppearancePage.Header.Font");
        tabControl.AppearancePage.Header.FontSizeDelta = (int)resources.GetObject("tabControl.AppearancePage.Header.FontSizeDelta");
        tabControl.AppearancePage.Header.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("tabControl.AppearancePage.Header.FontStyleDelta");
        tabControl.AppearancePage.Header.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("tabControl.AppearancePage.Header.GradientMode");
        tabControl.AppearancePage.Header.Image = (System.Drawing.Image)resources.GetObject("tabControl.AppearancePage.Header.Image");
        tabControl.AppearancePage.Header.Options.UseFont = true;
        tabControl.Name = "tabControl";
        tabControl.SelectedTabPage = testUnitsAndCasesTabPage;
        tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { testUnitsAndCasesTabPage, ReqChaptersListTabPage });
        resources.ApplyResources(testUnitsAndCasesTabPage, "testUnitsAndCasesTabPage");
        testUnitsAndCasesTabPage.Controls.Add(selectedTestUnitsAndCasesControl);
        testUnitsAndCasesTabPage.Controls.Add(useTreeSelectionRadioButton);
        testUnitsAndCasesTabPage.Name = "testUnitsAndCasesTabPage";
        resources.ApplyResources(ReqChaptersListTabPage, "ReqChaptersListTabPage");
        ReqChaptersListTabPage.Controls.Add(selectedReqChaptersListFilterControl);
        ReqChaptersListTabPage.Controls.Add(useListSelectionRadioButton);
        ReqChaptersListTabPage.Name = "ReqChaptersListTabPage";
        barManager.DockControls.Add(barDockControlTop);
        barManager.DockControls.Add(barDockControlBottom);
        barManager.DockControls.Add(barDockControlLeft);
        barManager.DockControls.Add(barDockControlRight);
        barManager.Form = this;
        barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonMenuImport, buttonMenuLink });
        barManager.MaxItemId = 2;
        resources.ApplyResources(barDockControlTop, "barDockControlTop");
        barDockControlTop.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlTop.Appearance.FontSizeDelta");
        barDockControlTop.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlTop.Appearance.FontStyleDelta");
        barDockControlTop.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlTop.Appearance.GradientMode");
        barDockControlTop.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlTop.Appearance.Image");
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Manager = barManager;
        resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
        barDockControlBottom.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta");
        barDockControlBottom.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta");
        barDockControlBottom.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlBottom.Appearance.GradientMode");
        barDockControlBottom.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlBottom.Appearance.Image");
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Manager = barManager;
        resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
        barDockControlLeft.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta");
        barDockControlLeft.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta");
        barDockControlLeft.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlLeft.Appearance.GradientMode");
        barDockControlLeft.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlLeft.Appearance.Image");
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Manager = barManager;
        resources.ApplyResources(barDockControlRight, "barDockControlRight");
        barDockControlRight.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlRight.Appearance.FontSizeDelta");
        barDockControlRight.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlRight.Appearance.FontStyleDelta");
        barDockControlRight.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlRight.Appearance.GradientMode");
        barDockControlRight.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlRight.Appearance.Image");
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Manager = barManager;
        resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
        buttonMenuImport.Id = 0;
        buttonMenuImport.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex");
        buttonMenuImport.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuImport.ImageOptions.SvgImage");
        buttonMenuImport.Name = "buttonMenuImport";
        resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
        buttonMenuLink.Id = 1;
        buttonMenuLink.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex");
        buttonMenuLink.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuLink.ImageOptions.SvgImage");
        buttonMenuLink.Name = "buttonMenuLink";
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Controls.Add(buttonCancel);
        formBottomPanel1.Controls.Add(buttonOK);
        formBottomPanel1.Name = "formBottomPanel1";
        AcceptButton = buttonOK;
        resources.ApplyResources(this, "$this");
        Appearance.FontSizeDelta = (int)resources.GetObject("ReqChapterSelectionForm.Appearance.FontSizeDelta");
        Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("ReqChapterSelectionForm.Appearance.FontStyleDelta");
        Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("ReqChapterSelectionForm.Appearance.GradientMode");
        Appearance.Image = (System.Drawing.Image)resources.GetObject("ReqChapterSelectionForm.Appearance.Image");
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        Controls.Add(tabControl);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        MinimizeBox = false;
        Name = "ReqChapterSelectionForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        FormClosing += testSuitSelectionForm_FormClosing;
        Load += testSuitSelectionForm_Load;
        ((System.ComponentModel.ISupportInitialize)useTreeSelectionRadioButton.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)useListSelectionRadioButton.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)tabControl).EndInit();
        tabControl.ResumeLayout(false);
        testUnitsAndCasesTabPage.ResumeLayout(false);
        ReqChaptersListTabPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }
    #region Requirement selection layout
    /// <summary>
    /// Bold font owned by this form; it is disposed when replaced or when the form is disposed.
    /// </summary>
    private Font _selectionBoldFont;
    /// <summary>
    /// Collapses several triggers into a single queued layout pass.
    /// </summary>
    private bool _selectionLayoutQueued;
    /// <summary>
    /// True during a layout pass, so FontChanged or TextChanged raised by the pass does not queue
    /// another.
    /// </summary>
    private bool _measuringSelection;

    /// <summary>
    /// Each tab page gets a table with the radio in one row and its selection control in the next,
    /// and the OK and Cancel buttons go into the footer.
    /// </summary>
    private void InitializeRequirementSelectionLayout()
    {
        Padding = Padding.Empty;
        tabControl.Dock = DockStyle.Fill;
        tabControl.TabIndex = 0;

        foreach ((MyXtraTabPage page, MyCheckEdit radio, Control control) in new (MyXtraTabPage, MyCheckEdit, Control)[]
        {
            (testUnitsAndCasesTabPage, useTreeSelectionRadioButton, selectedTestUnitsAndCasesControl),
            (ReqChaptersListTabPage, useListSelectionRadioButton, selectedReqChaptersListFilterControl)
        })
        {
            page.Padding = Padding.Empty;
            TablePanel panel = WizardPageLayout.CreateTable(page);
            WizardPageLayout.AddRow(panel, radio);
            WizardPageLayout.AddRow(panel, control, true);
        }

        DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel);
        FormBorderStyle = FormBorderStyle.Sizable;
        FontChanged += (_, _) => QueueRequirementSelectionLayout();
        DpiChanged += (_, _) => QueueRequirementSelectionLayout();
        Shown += (_, _) => QueueRequirementSelectionLayout();
        tabControl.SelectedPageChanged += (_, _) => QueueRequirementSelectionLayout();
        foreach (MySimpleButton button in new[] { buttonOK, buttonCancel })
        {
            button.TextChanged += (_, _) => QueueRequirementSelectionLayout();
        }

        Disposed += (_, _) => _selectionBoldFont?.Dispose();
        UpdateRequirementSelectionFonts();
    }

    private void UpdateRequirementSelectionFonts()
    {
        Font previous = _selectionBoldFont;
        // A new bold font is created only when the name changes or the size differs by more than
        // 0.01 pt, so a repeated 9 pt font keeps the existing instance.
        if (previous == null || previous.Name != Font.Name || Math.Abs(previous.SizeInPoints - Font.SizeInPoints) > 0.01f)
        {
            _selectionBoldFont = new Font(Font, FontStyle.Bold);
        }

        _regularFont = Font;
        _boldFont = _selectionBoldFont;
        tabControl.AppearancePage.Header.Font = Font;
        tabControl.AppearancePage.Header.Options.UseFont = true;
        foreach (MyCheckEdit radio in new[] { useTreeSelectionRadioButton, useListSelectionRadioButton })
        {
            radio.Font = radio.Checked ? _boldFont : _regularFont;
            radio.Properties.Appearance.Font = radio.Font;
            radio.Properties.Appearance.Options.UseFont = true;
        }

        selectedTestUnitsAndCasesControl.Font = selectedReqChaptersListFilterControl.Font = Font;
        selectedTestUnitsAndCasesControl.ApplyRequirementTreeMetrics();
        selectedReqChaptersListFilterControl.ApplyRequirementListMetrics();
        // The old bold font is disposed only after every user now holds the new one; an unchanged
        // font is kept.
        if (!ReferenceEquals(previous, _selectionBoldFont))
        {
            previous?.Dispose();
        }
    }

    private void QueueRequirementSelectionLayout()
    {
        // BeginInvoke needs a window handle, so nothing is queued before the handle exists or
        // while the form is being disposed.
        if (_selectionLayoutQueued || _measuringSelection || !IsHandleCreated || IsDisposed || Disposing)
        {
            return;
        }

        _selectionLayoutQueued = true;
        BeginInvoke(new Action(() =>
        {
            _selectionLayoutQueued = false;
            // Checked again because the form may close or hide before the queued call runs.
            if (IsDisposed || Disposing || !Visible)
            {
                return;
            }

            _measuringSelection = true;
            try
            {
                UpdateRequirementSelectionFonts();
                ComponentResourceManager resources = new(typeof(ReqChapterSelectionForm));
                foreach (var button in new[] { buttonOK, buttonCancel })
                {
                    button.Font = Font;
                    button.Appearance.Font = Font;
                    button.Appearance.Options.UseFont = true;
                    button.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(3), LogicalToDeviceUnits(12), LogicalToDeviceUnits(3));
                    // The button's designer size from resources is the logical minimum, or 75x28
                    // if none is stored, then scaled to device units.
                    System.Drawing.Size logicalMinimum = resources.GetObject(button.Name + ".Size") is System.Drawing.Size designSize
                        ? designSize
                        : new System.Drawing.Size(75, 28);
                    button.MinimumSize = LogicalToDeviceUnits(logicalMinimum);
                    // MaximumSize is cleared so GetPreferredSize is not capped by an earlier
                    // limit.
                    button.MaximumSize = Size.Empty;
                    System.Drawing.Size preferred = button.GetPreferredSize(Size.Empty);
                    // The minimum takes the larger of each dimension: with a 75x28 minimum and a
                    // 90x26 preferred size it becomes 90x28. The maximum then pins the height to
                    // 28 and leaves the width unbounded.
                    button.MinimumSize = new System.Drawing.Size(
                        Math.Max(button.MinimumSize.Width, preferred.Width),
                        Math.Max(button.MinimumSize.Height, preferred.Height));
                    button.MaximumSize = new System.Drawing.Size(int.MaxValue, button.MinimumSize.Height);
                }

                formBottomPanel1.NormalizeFooterLayout();
                int footerHeight = formBottomPanel1.GetPreferredSize(Size.Empty).Height;
                // At 96 DPI, buttons of 90 and 75 plus paddings and margins stay well under 532,
                // so 532 wins. Wider translated captions can raise it.
                int minimumClientWidth = Math.Max(
                    LogicalToDeviceUnits(532),
                    buttonOK.MinimumSize.Width + buttonCancel.MinimumSize.Width
                        + formBottomPanel1.Padding.Horizontal + buttonOK.Margin.Horizontal + buttonCancel.Margin.Horizontal);
                // Height is the larger of 350 logical units and 21 font lines, so 15 px lines give
                // 315 and 350 wins. It is converted from page-client size to tab-control size, the
                // footer is added, and the form border is added last.
                MinimumSize = SizeFromClientSize(
                    tabControl.CalcSizeByPageClient(new Size(minimumClientWidth, Math.Max(LogicalToDeviceUnits(350), Font.Height * 21)))
                    + new Size(0, footerHeight));
            }
            finally
            {
                // Cleared in finally so a failing measurement does not block later passes.
                _measuringSelection = false;
            }
        }));
    }
    #endregion
}
