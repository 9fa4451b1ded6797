using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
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
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.Main.Project.TestResults;

/// <summary>
/// Dialog für die Bearbeitung eines Testergebnisse.
/// </summary>
public partial class TestResultEditForm : ExtendedFormBase
{
    #region Fields

    private TestResult _testResult;

    #endregion

    #region Methods

    #region Helper

    protected virtual void InitializeResultBugTrackerView()
    {
        buttonConfigureBugTracker.Enabled = MainHost.Current.BugTrackerModule is
        {
            IsEnabled: true
        } && MainHost.Current.BugTrackerModule.IsConfigurable(_testResult);
        bugTrackerInfosLabel.Text = MainHost.Current.BugTrackerModule?.GetTextualSummary(this, _testResult) ??
                                    string.Empty;
    }

    protected virtual void InitializeOptionalResultPages()
    {
        CheckHideBugTrackerTabPage(xtraTabPage4);
        if (CheckHideInformationTabPage(informationTabPage)) BindInformationsToPropertyGrid(_testResult, propertyGrid);
    }

    protected virtual int GetExistingResultCount()
    {
        return _testResult.Project.TestResultManager.GetAllTestResults().Count;
    }

    #endregion

    #region Ctr

    /// <summary>
    /// Initialisiert eine Instanz der TestResultEditForm-Klasse.
    /// </summary>
    public TestResultEditForm()
    {
        InitializeComponent();

        TreeImageResourceHelper.BindStateImages(treeImageKeyComboBoxEdit);
    }

    #endregion

    #region Load

    /// <summary>
    /// Initialisiert die Formular.
    /// </summary>
    /// <param name="testResult">
    /// Das zu ändernde Testergebnis.
    /// </param>
    public void Initialize(TestResult testResult)
    {
        _testResult = testResult;
    }

    #region Load

    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();

        treeImageKeyComboBoxEdit.Properties.Items.Clear();
        var imageList = TreeImageResourceHelper.GetMainStateImageList(DeviceDpi);
        var browsableTestResultModeImageKeys = TestResultController.GetBrowsableTestResultModeImageKeys();

        InitializeResultBugTrackerView();

        foreach (var imageKey in imageList.Images.Keys)
        {
            if (!browsableTestResultModeImageKeys.Contains(imageKey))
            {
                continue;
            }

            var testResultMode = TestResultController.GetTestResultModeByImageKey(imageKey);
            var item = new ImageComboBoxItem(
                Ralvenor.VoyagerLibrary.Core.Tools.Text.StringHelper.GetEnumDescription(testResultMode, true),
                testResultMode, imageList.Images.Keys.IndexOf(imageKey));
            treeImageKeyComboBoxEdit.Properties.Items.Add(item);
        }

        InitializeOptionalResultPages();
    }

    #endregion Load

    #endregion

    #region Update

    #region Helper

    private static void updateColorTextBox(TestResultColorInfo colorInfo, MyTextEdit textBox)
    {
        if (colorInfo.Color == Color.Empty)
        {
            textBox.Text = Properties.Resources.SR_TestResultEditForm_UpdateUI_None;
            textBox.Enabled = false;
            textBox.ForeColor = SystemColors.GrayText;
            textBox.BackColor = SystemColors.Control;
        }
        else if (colorInfo.Color == Color.Transparent)
        {
            textBox.Text = Properties.Resources.SR_TestResultEditForm_UpdateUI_Transparent;
            textBox.Enabled = false;
            textBox.ForeColor = SystemColors.GrayText;
            textBox.BackColor = SystemColors.Control;
        }
        else
        {
            textBox.Text = GetColorText(colorInfo.Color);
            var foreColor = makeGrayScale(colorInfo.Color);
            foreColor = foreColor.R >= 128 ? Color.Black : Color.White;
            textBox.Enabled = true;
            textBox.ForeColor = foreColor;
            textBox.BackColor = colorInfo.Color;
        }
    }

    #endregion

    #region UI

    public override void UpdateUI()
    {
        base.UpdateUI();
        updateColorTextBox(_testResult.TextColorInfo, textBoxTextColor);
        updateColorTextBox(_testResult.ChartColorInfo, textBoxChartColor);
        buttonOK.Enabled = textBoxName.Text.Trim().Length > 0 && treeImageKeyComboBoxEdit.SelectedItem != null;
    }

    #endregion

    #endregion

    #region Handlers

    #region Text color

    private void buttonColorSelect_ItemClick(object sender, ItemClickEventArgs e)
    {
        using var colorEditorForm = new ZetaColorEditor.Runtime.ColorEditorForm();
        var colorSelectionFormExtender = new ColorSelectionFormExtender();
        colorEditorForm.ExternalColorEditorInformationProvider = colorSelectionFormExtender;
        colorEditorForm.SelectedColor = _testResult.TextColorInfo.Color;
        if (colorEditorForm.ShowDialog(FindForm()) == DialogResult.OK)
        {
            _testResult.TextColorInfo.Color = colorEditorForm.SelectedColor;
            UpdateUI();
        }
    }

    private void buttonColorRed_ItemClick(object sender, ItemClickEventArgs e)
    {
        setColor(buttonColorRed.Tag);
    }

    private void buttonColorYellow_ItemClick(object sender, ItemClickEventArgs e)
    {
        setColor(buttonColorYellow.Tag);
    }

    private void buttonColorGreen_ItemClick(object sender, ItemClickEventArgs e)
    {
        setColor(buttonColorGreen.Tag);
    }

    private void setColor(object htmlColor)
    {
        _testResult.TextColorInfo.Color = ColorTranslator.FromHtml("#" + ((string)htmlColor).TrimStart('#'));
        UpdateUI();
    }

    #endregion

    #region Chart color

    private void buttonChartTextColorSelect_ItemClick(object sender, ItemClickEventArgs e)
    {
        using var colorEditorForm = new ZetaColorEditor.Runtime.ColorEditorForm();
        var colorSelectionFormExtender = new ColorSelectionFormExtender();
        colorEditorForm.ExternalColorEditorInformationProvider = colorSelectionFormExtender;
        colorEditorForm.SelectedColor = _testResult.ChartColorInfo.Color;
        if (colorEditorForm.ShowDialog(FindForm()) == DialogResult.OK)
        {
            _testResult.ChartColorInfo.Color = colorEditorForm.SelectedColor;
            UpdateUI();
        }
    }

    private void buttonChartColorRed_ItemClick(object sender, ItemClickEventArgs e)
    {
        setChartColor(buttonChartColorRed.Tag);
    }

    private void buttonChartColorYellow_ItemClick(object sender, ItemClickEventArgs e)
    {
        setChartColor(buttonChartColorYellow.Tag);
    }

    private void buttonChartColorGreen_ItemClick(object sender, ItemClickEventArgs e)
    {
        setChartColor(buttonChartColorGreen.Tag);
    }

    private void setChartColor(object htmlColor)
    {
        _testResult.ChartColorInfo.Color = ColorTranslator.FromHtml("#" + ((string)htmlColor).TrimStart('#'));
        UpdateUI();
    }

    #endregion

    #region Helper

    private static Color makeGrayScale(Color color)
    {
        var value = (int)(color.R * 0.3 + color.G * 0.59 + color.B * 0.11);
        return Color.FromArgb(value, value, value);
    }

    private static string GetColorText(Color color)
    {
        return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
    }

    #endregion

    #region Context menu

    private void textColorOptionsPopupMenu_BeforePopup(object sender, CancelEventArgs e)
    {
        if (buttonColorRed.Glyph == null)
        {
            buttonColorRed.Glyph = MenuImageCreator.MakeColor(buttonColorRed.Tag);
        }

        if (buttonColorYellow.Glyph == null)
        {
            buttonColorYellow.Glyph = MenuImageCreator.MakeColor(buttonColorYellow.Tag);
        }

        if (buttonColorGreen.Glyph == null)
        {
            buttonColorGreen.Glyph = MenuImageCreator.MakeColor(buttonColorGreen.Tag);
        }
    }

    private void chartColorOptionsPopupMenu_BeforePopup(object sender, CancelEventArgs e)
    {
        if (buttonChartColorRed.Glyph == null)
        {
            buttonChartColorRed.Glyph = MenuImageCreator.MakeColor(buttonChartColorRed.Tag);
        }

        if (buttonChartColorYellow.Glyph == null)
        {
            buttonChartColorYellow.Glyph = MenuImageCreator.MakeColor(buttonChartColorYellow.Tag);
        }

        if (buttonChartColorGreen.Glyph == null)
        {
            buttonChartColorGreen.Glyph = MenuImageCreator.MakeColor(buttonChartColorGreen.Tag);
        }
    }

    private void buttonTextColorOnlineTool_ItemClick(object sender, ItemClickEventArgs e)
    {
        Process.Start(new ProcessStartInfo
        {
            FileName = OnlineColorTool.GetUrl(_testResult.TextColorInfo.Color),
            UseShellExecute = true
        });
    }

    private void buttonChartColorOnlineTool_ItemClick(object sender, ItemClickEventArgs e)
    {
        Process.Start(new ProcessStartInfo
        {
            FileName = OnlineColorTool.GetUrl(_testResult.ChartColorInfo.Color),
            UseShellExecute = true
        });
    }

    #endregion

    #region Image

    private void buttonSelectImage_ItemClick(object sender, ItemClickEventArgs e)
    {
        var fileInfo = browseForImageFile(true);
        if (fileInfo != null && ZspSafeFileOperations.SafeFileExists(fileInfo.FullName))
        {
            imageControl.DisplayFile(fileInfo);
        }
    }

    private FileInfo browseForImageFile(bool small)
    {
        var initialPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        var initialDirectory = (string)PersistanceHelper.RestoreValue("TestResultEditForm.InitialDirectory." + small,
            initialPath);
        if (string.IsNullOrEmpty(initialDirectory) || !Directory.Exists(initialDirectory))
        {
            initialDirectory = initialPath;
        }

        using var openFileDialog = new OpenFileDialog
        {
            Filter = Properties.Resources.SR_TestResultEditForm_BrowseForImageFile_ImageFiles +
                     "|*.bmp;*.jpg;*.jpeg;*.png;*.gif",
            FilterIndex = 0,
            InitialDirectory = initialDirectory
        };
        if (openFileDialog.ShowDialog(this) == DialogResult.OK)
        {
            PersistanceHelper.SaveValue("TestResultEditForm.InitialDirectory." + small,
                Path.GetDirectoryName(openFileDialog.FileName));
            return new FileInfo(openFileDialog.FileName);
        }

        return null;
    }

    private void buttonNoImage_ItemClick(object sender, ItemClickEventArgs e)
    {
        imageControl.Image = null;
    }

    private bool _imagesFilled;

    private void buttonPredefinedImage_GetItemData(object sender, EventArgs e)
    {
        if (_imagesFilled)
        {
            return;
        }

        _imagesFilled = true;
        buttonPredefinedImage.ItemLinks.Clear();
        var imageList = TestResultImageHelper.GetTestResultImageList();
        var keys = imageList.Images;
        var caseCount = 1;
        var beginGroup = false;
        foreach (string key in keys.Keys)
        {
            if (key == "-")
            {
                beginGroup = true;
                continue;
            }

            var button = new BarButtonItem
            {
                Caption = string.Format(Properties.Resources.TestCaseImage, caseCount),
                Glyph = keys[key]
            };
            button.ItemClick += (_, _) => { imageControl.Image = keys[key]; };
            buttonPredefinedImage.ItemLinks.Add(button).BeginGroup = beginGroup;
            beginGroup = false;
            caseCount++;
        }
    }

    #endregion

    #region Various

    private const int LabelColumnMaximumLogicalWidth = 110;

    private void ApplyLabelColumnLimit()
    {
        var labelMaximumWidth = LogicalToDeviceUnits(LabelColumnMaximumLogicalWidth);
        foreach (MyLabelControl labelControl in new[] { label1, label10, label6, label2, myLabelControl1,
                     label3, label7 })
        {
            labelControl.MaximumSize = new Size(labelMaximumWidth, 0);
        }
    }

    private void TestResultEditForm_Load(object sender, EventArgs e)
    {
        ApplyLabelColumnLimit();
        WinFormsPersistanceHelper.RestoreState(this);
        
        CenterToParent();
        InitiallyFillLists();
        FillItemToControls();
        updateUITimer.Start();
        UpdateUI();
    }

    private void TestResultEditForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        WinFormsPersistanceHelper.SaveState(this);
    }

    private void TestResultEditForm_Shown(object sender, EventArgs e)
    {
        shortNameTextBox.Focus();
    }

    #endregion

    #region Button's

    private void buttonOK_Click(object sender, EventArgs e)
    {
        FillControlsToItem();
    }

    #region TextChanged

    private void textBoxDescription_TextChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    #endregion

    #endregion

    #region SelectedIndexChanged

    private void comboBoxTreeImageKey_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    #endregion

    #region TextChanged

    private void textBoxColor_TextChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    #endregion

    #region Timer

    private void updateUITimer_Tick(object sender, EventArgs e)
    {
        UpdateUI();
    }

    #endregion

    #region BugTracker

    private void buttonConfigureBugTracker_Click(object sender, EventArgs e)
    {
        MainHost.Current.BugTrackerModule.Configure(this, _testResult);
    }

    #endregion

    #endregion

    #region Data

    /// <summary>
    /// Überträgt den Inhalt des Steuerelementes auf das Objekt.
    /// </summary>
    protected override void FillControlsToItem()
    {
        base.FillControlsToItem();
        _testResult.Name = textBoxName.Text.Trim();
        _testResult.ShortName = shortNameTextBox.Text.Trim();
        _testResult.Image = imageControl.Image;
        _testResult.OrderPosition = (int)textBoxOrderPosition.Value;
        _testResult.ImageKey = TreeImageResourceHelper.GetMainStateImageList(DeviceDpi).Images
            .Keys[((ImageComboBoxItem)treeImageKeyComboBoxEdit.SelectedItem).ImageIndex];
        _testResult.IsSelectableByEndUser = checkEditIsSelectable.Checked;
        _testResult.Mode = (TestResultMode)((ImageComboBoxItem)treeImageKeyComboBoxEdit.SelectedItem).Value;
    }

    /// <summary>
    /// Überträgt den Inhalt des Objects auf das Steuerelement.
    /// </summary>
    protected override void FillItemToControls()
    {
        base.FillItemToControls();
        textBoxName.Text = _testResult.Name;
        shortNameTextBox.Text = _testResult.ShortName;
        imageControl.Image = _testResult.Image;
        textBoxOrderPosition.Value = _testResult.OrderPosition;
        treeImageKeyComboBoxEdit.SelectedItem = treeImageKeyComboBoxEdit.Properties.Items.GetItem(_testResult.Mode);
        checkEditIsSelectable.Checked = _testResult.IsSelectableByEndUser;
        if (_testResult.IsEmpty && _testResult.OrderPosition <= 0)
        {
            textBoxOrderPosition.Value = GetExistingResultCount();
        }
    }

    #endregion

    #endregion
}
