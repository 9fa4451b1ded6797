/*
 * Runs a wizard that exports a test case or a test unit's cases to an Xls, Xlsx, Xml or Csv file.
 * Load fills the column list, suggests a default path and restores the saved choices. The user
 * checks columns, picks a format (the four options share RadioGroupIndex 0) and sets a
 * destination. Next on the destination page shows the progress page and starts a BackgroundWorker;
 * its completion opens the error page or the success page. UpdateUI recomputes button states after
 * every change, and _isDuringLoad keeps it and the extension rewriting idle during load. Closing
 * stops any running export and saves the choices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Print;
using SybeNix.Main.Properties;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Universal
{
    public partial class ExportTestCasesWizardForm : ExtendedFormBase
    {
        #region Variables
        /// <summary>
        /// Holds the error from the last failed export, so the error page's menu items can show its
        /// trace or inspect it.
        /// </summary>
        private Exception _exception;
        /// <summary>
        /// Written on the worker thread in DoWork and read only in RunWorkerCompleted, after the
        /// worker has finished.
        /// </summary>
        private TestCaseUniversalExportResult _importerResult = null;
        /// <summary>
        /// Pages whose after-display setup has already run; an entry is removed again through
        /// markWizardPageAfterDisplayPageAsUnitialized.
        /// </summary>
        private readonly HashSet<DevExpress.XtraWizard.BaseWizardPage> _inializedPagesAfterDisplay = new HashSet<DevExpress.XtraWizard.BaseWizardPage>();
        /// <summary>
        /// Pages whose before-display setup succeeded. A page is added only when its setup
        /// succeeds, so a failed page is tried again on the next navigation.
        /// </summary>
        private readonly HashSet<DevExpress.XtraWizard.BaseWizardPage> _inializedPagesBeforeDisplay = new HashSet<DevExpress.XtraWizard.BaseWizardPage>();
        /// <summary>
        /// True while Load runs. It stops UpdateUI from changing page flags and stops the path
        /// extension from being rewritten while controls are filled and restored.
        /// </summary>
        private bool _isDuringLoad = false;
        /// <summary>
        /// Either this field or _testCase is set through an Initialize overload, and both are
        /// passed as they are into the export information.
        /// </summary>
        private TestUnit _parentTestUnit;
        private TestCase _testCase;

        #endregion

        #region Init
        public ExportTestCasesWizardForm()
        {
            InitializeComponent();
            InitializeExportLayout();
            // At run time the wizard's own text is cleared; in the designer it is left as is.
            if (ExtendedControlsLibrary.DesignModeHelper.IsDesignMode == false) wizardControl.Text = string.Empty;
        }
        /// <summary>
        /// Must be called before the export starts, because buildInfos reads this field when Start
        /// is pressed.
        /// </summary>
        public void Initialize(TestCase testCase)
        {
            _testCase = testCase;
        }

        public void Initialize(TestUnit parentTestUnit)
        {
            _parentTestUnit = parentTestUnit;
        }

        /// <summary>
        /// Page flags are worked out per page and written only when not null, so a null leaves the
        /// page's current AllowNext, AllowBack or AllowCancel unchanged. The checks at the top let
        /// this run safely from late events after the form is disposed.
        /// </summary>
        public override void UpdateUI()
        {
            if (IsDisposed || Disposing || wizardControl == null || wizardControl.IsDisposed) return;
            base.UpdateUI();
            if (!_isDuringLoad)
            {
                bool? allowNext = null, allowPrevious = null, allowCancel = null;
                if (wizardControl.SelectedPage == columnSelectWizardPage)
                {
                    invertLanguagesToExportButton.Enabled = columnsToExportCheckListBox.Items.Count > 0;
                    selectNoLanguagesToExportButton.Enabled = columnsToExportCheckListBox.CheckedItems.Count > 0;
                    // Select-all is enabled only when some items exist and at least one is
                    // unchecked. For example, with 5 items of which 5 are checked, the button is
                    // disabled.
                    selectAllLanguagesToExportButton.Enabled = columnsToExportCheckListBox.Items.Count > 0 && columnsToExportCheckListBox.CheckedItems.Count < columnsToExportCheckListBox.Items.Count;
                    wizardControl.SelectedPage.AllowNext = columnsToExportCheckListBox.CheckedItems.Count > 0;
                }
                else if (wizardControl.SelectedPage == exportFormatWizardPage)
                {
                }
                else if (wizardControl.SelectedPage == destinationFileWizardPage)
                {
                    // Start is enabled only for a non-empty path whose folder already exists. For
                    // example, C:\out\cases.csv needs C:\out to exist. A bare root such as C:\ has
                    // a null directory name, so Directory.Exists fails.
                    allowNext = !String.IsNullOrEmpty(destinationFileTextEdit.Text) && Directory.Exists(Path.GetDirectoryName(destinationFileTextEdit.Text));
                }
                else if (wizardControl.SelectedPage == progressWizardPage)
                {
                    allowNext = false;
                    allowPrevious = false;
                }
                else if (wizardControl.SelectedPage == errorOccurredWizardPage)
                {
                }
                else if (wizardControl.SelectedPage == successWizardPage)
                {
                    allowPrevious = false;
                }
                else
                {
                    // Each page must have its own branch here, in
                    // wizardControl_CustomizeCommandButtons and in both page-initialization
                    // methods; any other page throws.
                    throw new Exception();
                }
                if (allowCancel != null) wizardControl.SelectedPage.AllowCancel = (bool)allowCancel;
                if (allowNext != null) wizardControl.SelectedPage.AllowNext = (bool)allowNext;
                if (allowPrevious != null) wizardControl.SelectedPage.AllowBack = (bool)allowPrevious;
            }
        }

        /// <summary>
        /// Finish is never shown. The destination page's Next reads as Start, the progress page
        /// hides every navigation button, and the success page keeps only Cancel, relabelled Close.
        /// </summary>
        private void wizardControl_CustomizeCommandButtons(object sender, DevExpress.XtraWizard.CustomizeCommandButtonsEventArgs e)
        {
            e.FinishButton.Visible = false;
            if (wizardControl.SelectedPage == columnSelectWizardPage) { }
            else if (wizardControl.SelectedPage == exportFormatWizardPage) { }
            else if (wizardControl.SelectedPage == destinationFileWizardPage)
            {
                e.NextButton.Text = Resources.SR_Start;
            }
            else if (wizardControl.SelectedPage == progressWizardPage)
            {
                e.FinishButton.Visible = false;
                e.NextButton.Visible = false;
                e.PrevButton.Visible = false;
            }
            else if (wizardControl.SelectedPage == errorOccurredWizardPage) { }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                e.CancelButton.Visible = true;
                e.CancelButton.Text = Resources.SR_Close;
                e.PrevButton.Visible = false;
                e.NextButton.Visible = false;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Shows the full trace of the stored export error in a read-only text dialog titled with
        /// the menu item's caption.
        /// </summary>
        private void detailedErrorsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var details = Logger.MakeTraceMessage(_exception);
            using (var form = new TextBoxForm())
            {
                form.Initialize(false, details, detailedErrorsButton.Caption);
                form.ShowDialog(this);
            }
        }

        private void underylingExceptionButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (var form = new ObjectInspectorForm(null, _exception))
            {
                form.ShowDialog(this);
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the list with one checked item for each export column value. Attributes and
        /// QuickRows are added only when the current project's settings enable them. Each item
        /// stores its display description together with the enum value, which getColumns reads
        /// back.
        /// </summary>
        private void refillColumnsToExport()
        {
            columnsToExportCheckListBox.Items.Clear();
            var settings = MainHost.Current.CurrentProject.Settings;
            bool supportsAttributes = settings.SettingsAttributeStyles.AttributesEnabled;
            bool supportsQuickRows = settings.SettingsQuickStyles.AllowQuickTestCases;
            foreach (TestCaseUniversalExportColumn column in Enum.GetValues(typeof(TestCaseUniversalExportColumn)))
            {
                if ((column == TestCaseUniversalExportColumn.Attributes && supportsAttributes) || (column == TestCaseUniversalExportColumn.QuickRows && supportsQuickRows) || (column != TestCaseUniversalExportColumn.Attributes && column != TestCaseUniversalExportColumn.QuickRows))
                {
                    var index = columnsToExportCheckListBox.Items.Add(new MyTuple<string, TestCaseUniversalExportColumn>(StringHelper.GetEnumDescription(column, true), column));
                    columnsToExportCheckListBox.SetItemChecked(index, true);
                }
            }
        }

        /// <summary>
        /// Returns the checked columns in the order they appear in the list; the result is empty
        /// when nothing is checked.
        /// </summary>
        private TestCaseUniversalExportColumn[] getColumns()
        {
            List<TestCaseUniversalExportColumn> columns = new List<TestCaseUniversalExportColumn>();
            foreach (DevExpress.XtraEditors.Controls.CheckedListBoxItem item in columnsToExportCheckListBox.CheckedItems)
            {
                var tuple = (MyTuple<string, TestCaseUniversalExportColumn>)item.Value;
                columns.Add(tuple.Item2);
            }
            return columns.ToArray();
        }

        private void selectAllLanguagesToExportButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < columnsToExportCheckListBox.Items.Count; i++)
            {
                columnsToExportCheckListBox.SetItemChecked(i, true);
            }
            // Changing checks in code must be followed by UpdateUI so that the three buttons and
            // Next match the new selection.
            UpdateUI();
        }

        private void selectNoLanguagesToExportButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < columnsToExportCheckListBox.Items.Count; i++)
            {
                columnsToExportCheckListBox.SetItemChecked(i, false);
            }
            UpdateUI();
        }

        private void invertLanguagesToExportButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < columnsToExportCheckListBox.Items.Count; i++)
            {
                columnsToExportCheckListBox.SetItemChecked(i, !columnsToExportCheckListBox.GetItemChecked(i));
            }
            UpdateUI();
        }

        /// <summary>
        /// Checks the options in a fixed order and returns the first one checked. It throws if none
        /// is checked, so a format must be set before this is called.
        /// </summary>
        private TestCaseUniversalExportMode getExportMode()
        {
            if (exportFormatXlsCheckEdit.Checked) return TestCaseUniversalExportMode.Xls;
            if (exportFormatXlsxCheckEdit.Checked) return TestCaseUniversalExportMode.Xlsx;
            if (exportFormatXmlCheckEdit.Checked) return TestCaseUniversalExportMode.Xml;
            if (exportFormatCsvCheckEdit.Checked) return TestCaseUniversalExportMode.Csv;
            throw new Exception();
        }

        private string getFileExtension()
        {
            switch (getExportMode())
            {
                case TestCaseUniversalExportMode.Xls: return ".xls";
                case TestCaseUniversalExportMode.Xlsx: return ".xlsx";
                case TestCaseUniversalExportMode.Xml: return ".xml";
                case TestCaseUniversalExportMode.Csv: return ".csv";
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private string getFileExtensionFilter()
        {
            var extension = getFileExtension();
            // Builds an open-dialog filter whose label and pattern are both taken from the
            // extension. For example, Csv gives ".csv|*.csv".
            return $"{extension}|*{extension}";
        }

        private void exportFormatXlsCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
            changeDestinationFilePathExtension();
        }

        private void exportFormatXlsxCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
            changeDestinationFilePathExtension();
        }
        private void exportFormatXmlCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
            changeDestinationFilePathExtension();
        }
        private void exportFormatCsvCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
            changeDestinationFilePathExtension();
        }

        /// <summary>
        /// Swaps the extension of the trimmed path for the one matching the selected format. For
        /// example, C:\a\Test.xlsx becomes C:\a\Test.csv after Csv is picked. Setting the text
        /// raises EditValueChanged, which runs UpdateUI.
        /// </summary>
        private void changeDestinationFilePathExtension()
        {
            if (!_isDuringLoad && !String.IsNullOrEmpty(destinationFileTextEdit.Text.Trim()))
            {
                destinationFileTextEdit.Text = Path.ChangeExtension(destinationFileTextEdit.Text.Trim(), getFileExtension());
            }
        }

        private void buttonDecorateSimpleAutomatically_Click(object sender, EventArgs e)
        {
            // Builds the suggested path from the initial store folder, a resource file name and
            // the extension of the current format.
            destinationFileTextEdit.Text = Path.Combine(PrintingHelper.InitialStoreFolderPath, UniversalResources.ExportTestCasesWizardForm_buttonDecorateSimpleAutomatically_Click_Test_Cases_Export + getFileExtension());
        }

        /// <summary>
        /// CheckFileExists is off so that a new file name can be typed. The chosen file's folder is
        /// saved and offered as the starting folder the next time.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                InitialDirectory = (string)PersistanceHelper.RestoreValue("exportTestCasesWizardForm.destinationFilePathTextEdit.InitialDirectory", PrintingHelper.InitialStoreFolderPath),
                Multiselect = false,
                CheckFileExists = false,
                CheckPathExists = true,
                Filter = getFileExtensionFilter()
            };
            using (dialog)
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    PersistanceHelper.SaveValue("exportTestCasesWizardForm.destinationFilePathTextEdit.InitialDirectory", Path.GetDirectoryName(dialog.FileName));
                    destinationFileTextEdit.Text = dialog.FileName;
                    UpdateUI();
                }
            }
        }

        private void destinationFileTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void columnsToExportCheckListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void columnsToExportCheckListBox_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Every known page needs no setup and reports success; any other page throws. The result
        /// decides whether navigation to the page may continue.
        /// </summary>
        private bool initializeWizardPageBeforeDisplay(DevExpress.XtraWizard.BaseWizardPage wizardPage)
        {
            if (wizardPage == columnSelectWizardPage || wizardPage == exportFormatWizardPage || wizardPage == destinationFileWizardPage || wizardPage == progressWizardPage || wizardPage == errorOccurredWizardPage || wizardPage == successWizardPage)
            {
                return true;
            }
            else
            {
                throw new Exception();
            }
        }

        private void initializeWizardPageAfterDisplay(DevExpress.XtraWizard.BaseWizardPage wizardPage)
        {
            if (wizardPage == columnSelectWizardPage || wizardPage == exportFormatWizardPage || wizardPage == destinationFileWizardPage || wizardPage == progressWizardPage || wizardPage == errorOccurredWizardPage || wizardPage == successWizardPage)
            {
                return;
            }
            else
            {
                throw new Exception();
            }
        }

        private void markWizardPageBeforeDisplayPageAsUnitialized(DevExpress.XtraWizard.BaseWizardPage wizardPage)
        {
            _inializedPagesBeforeDisplay.Remove(wizardPage);
        }

        private void markWizardPageAfterDisplayPageAsUnitialized(DevExpress.XtraWizard.BaseWizardPage wizardPage)
        {
            _inializedPagesAfterDisplay.Remove(wizardPage);
        }

        /// <summary>
        /// Runs the before-display setup once per page and caches only successes, so it returns
        /// false, and navigation is cancelled, only while a page's setup keeps failing.
        /// </summary>
        private bool checkInitializeWizardPageBeforeDisplay(DevExpress.XtraWizard.BaseWizardPage wizardPage)
        {
            if (!_inializedPagesBeforeDisplay.Contains(wizardPage))
            {
                bool success = initializeWizardPageBeforeDisplay(wizardPage);
                if (success) _inializedPagesBeforeDisplay.Add(wizardPage);
                return success;
            }
            else
            {
                return true;
            }
        }

        private void checkInitializeWizardPageAfterDisplay(DevExpress.XtraWizard.BaseWizardPage wizardPage)
        {
            if (!_inializedPagesAfterDisplay.Contains(wizardPage))
            {
                initializeWizardPageAfterDisplay(wizardPage);
                _inializedPagesAfterDisplay.Add(wizardPage);
            }
        }

        private void wizardControl_SelectedPageChanged(object sender, DevExpress.XtraWizard.WizardPageChangedEventArgs e)
        {
            // The after-display setup runs before UpdateUI so that the button states are computed
            // for a page that is fully set up.
            checkInitializeWizardPageAfterDisplay(e.Page);
            UpdateUI();
        }

        private void wizardControl_SelectedPageChanging(object sender, DevExpress.XtraWizard.WizardPageChangingEventArgs e)
        {
            if (!checkInitializeWizardPageBeforeDisplay(e.Page))
            {
                e.Cancel = true;
            }
            UpdateUI();
        }

        /// <summary>
        /// Start is handled here rather than by the wizard. The progress page is selected first, so
        /// it is already showing while process starts the worker.
        /// </summary>
        private void wizardControl_NextClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
        {
            if (e.Page == destinationFileWizardPage)
            {
                e.Handled = true;
                wizardControl.SelectedPage = progressWizardPage;
                process();
            }
        }

        /// <summary>
        /// Back on the error page returns to the destination page instead of the progress page, so
        /// the user can change settings and press Start again.
        /// </summary>
        private void wizardControl_PrevClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
        {
            if (e.Page == errorOccurredWizardPage)
            {
                wizardControl.SelectedPage = destinationFileWizardPage;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Saves the column checks, format options, open-after options and path under fixed keys.
        /// RestoreState reads the same keys back.
        /// </summary>
        protected override void PersistState()
        {
            base.PersistState();
            columnsToExportCheckListBox.PersistSettingsByName(PersistanceHelper.Storage, "exportTestCasesWizardForm.columnsToExportCheckListBox");
            PersistanceHelper.SaveValue("exportTestCasesWizardForm.exportFormatXlsCheckEdit.Checked", exportFormatXlsCheckEdit.Checked);
            PersistanceHelper.SaveValue("exportTestCasesWizardForm.exportFormatXlsxCheckEdit.Checked", exportFormatXlsxCheckEdit.Checked);
            PersistanceHelper.SaveValue("exportTestCasesWizardForm.exportFormatXmlCheckEdit.Checked", exportFormatXmlCheckEdit.Checked);
            PersistanceHelper.SaveValue("exportTestCasesWizardForm.exportFormatCsvCheckEdit.Checked", exportFormatCsvCheckEdit.Checked);
            PersistanceHelper.SaveValue("exportTestCasesWizardForm.openFileAfterGeneratingCheckEdit.Checked", openFileAfterGeneratingCheckEdit.Checked);
            PersistanceHelper.SaveValue("exportTestCasesWizardForm.openFolderAfterGeneratingCheckEdit.Checked", openFolderAfterGeneratingCheckEdit.Checked);
            PersistanceHelper.SaveValue("exportTestCasesWizardForm.destinationFilePathTextEdit.Text", destinationFileTextEdit.Text);
        }

        /// <summary>
        /// Each value falls back to the control's current state when nothing was saved. When called
        /// during Load, _isDuringLoad is still true, so the CheckedChanged handlers this triggers
        /// do not rewrite the path.
        /// </summary>
        protected override bool RestoreState()
        {
            bool success = base.RestoreState();
            columnsToExportCheckListBox.RestoreSettingsByName(PersistanceHelper.Storage, "exportTestCasesWizardForm.columnsToExportCheckListBox");
            exportFormatXlsCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("exportTestCasesWizardForm.exportFormatXlsCheckEdit.Checked", exportFormatXlsCheckEdit.Checked));
            exportFormatXlsxCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("exportTestCasesWizardForm.exportFormatXlsxCheckEdit.Checked", exportFormatXlsxCheckEdit.Checked));
            exportFormatXmlCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("exportTestCasesWizardForm.exportFormatXmlCheckEdit.Checked", exportFormatXmlCheckEdit.Checked));
            exportFormatCsvCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("exportTestCasesWizardForm.exportFormatCsvCheckEdit.Checked", exportFormatCsvCheckEdit.Checked));
            openFileAfterGeneratingCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("exportTestCasesWizardForm.openFileAfterGeneratingCheckEdit.Checked", openFileAfterGeneratingCheckEdit.Checked));
            openFolderAfterGeneratingCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("exportTestCasesWizardForm.openFolderAfterGeneratingCheckEdit.Checked", openFolderAfterGeneratingCheckEdit.Checked));
            destinationFileTextEdit.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("exportTestCasesWizardForm.destinationFilePathTextEdit.Text", destinationFileTextEdit.Text));
            return success;
        }

        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();
            refillColumnsToExport();
            changeDestinationFilePathExtension();
        }

        #region Form events
        /// <summary>
        /// The order matters. Lists are filled first, then a default path is suggested, then saved
        /// state may overwrite both. The flag is cleared before UpdateUI, and the extension is
        /// aligned last: a saved path x.xlsx with a restored Csv choice becomes x.csv.
        /// </summary>
        private void ExportTestCasesWizardForm_Load(object sender, EventArgs e)
        {
            _isDuringLoad = true;
            CenterToParent();
            /* initial values - general */
            InitiallyFillLists();
            this.FillItemToControls();
            /* initial values - specific */
            buttonDecorateSimpleAutomatically_Click(null, null);
            SybeNix.Main.Helper.Layout.WizardOriginalSize.Load(
                this,
                typeof(ExportTestCasesWizardForm),
                new Size(583, 442),
                () => RestoreState());
            _isDuringLoad = false;
            UpdateUI();
            changeDestinationFilePathExtension();
        }

        private void ExportTestCasesWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While an export is running, a close by the user is refused. Other close reasons
            // first stop the worker and then save the settings.
            if (e.CloseReason == CloseReason.UserClosing && progressBackgroundWorker.IsBusy)
            {
                // Cancel the Close  
                e.Cancel = true;
            }
            else
            {
                checkStopBackgroundWorker();
                PersistState();
            }
        }

        private void ExportTestCasesWizardForm_Shown(object sender, EventArgs e)
        {
            // The first page is shown without a SelectedPageChanging event, so its before-display
            // setup is triggered here.
            checkInitializeWizardPageBeforeDisplay(columnSelectWizardPage);
        }
        #endregion

        private void process()
        {
            // The export information is read from the controls on the UI thread, because DoWork
            // runs on a worker thread and must not touch controls.
            var infos = buildInfos();
            progressBackgroundWorker.RunWorkerAsync(infos);
            UpdateUI();
        }

        private TestCaseUniversalExportInformation buildInfos()
        {
            // The extension is corrected again so the exported path always matches the chosen
            // format, even if the user typed a different extension.
            changeDestinationFilePathExtension();
            var infos = new TestCaseUniversalExportInformation()
            {
                SybeNixProject = MainHost.Current.CurrentProject,
                ParentTestUnit = _parentTestUnit,
                TestCase = _testCase,
                Columns = getColumns(),
                ExportFilePath = destinationFileTextEdit.Text.Trim(),
                ExportMode = getExportMode()
            };
            return infos;
        }

        private void progressBackgroundWorker_DoWork(object sender,DoWorkEventArgs e)
        {
            var infos = (TestCaseUniversalExportInformation)e.Argument;
            _importerResult = ExportTestCases(infos);
        }

		/// <summary>
		/// Marked virtual so a derived form can replace the export. The worker is passed in as a
		/// cancelable so that CancelAsync can reach the exporter.
		/// </summary>
		protected virtual TestCaseUniversalExportResult ExportTestCases(TestCaseUniversalExportInformation infos)
		{
			var exporter = new TestCaseUniversalExporter();
			return exporter.Export(progressBackgroundWorker.ToCancelable(), infos);
		}

		private void progressBackgroundWorker_ProgressChanged(object sender,ProgressChangedEventArgs e)
        {
            // An empty or non-string status hides the label instead of showing a blank line.
            var newStatus = e.UserState as string;
			if (string.IsNullOrEmpty(newStatus))
			{
                statusLabel.Visible = false;
                statusLabel.Text = string.Empty;
			}
			else
			{
                statusLabel.Visible = true;
                statusLabel.Text = newStatus;
			}
        }

        /// <summary>
        /// A cancelled run, or one that ended with OperationCanceledException, closes the form with
        /// Cancel. Any other error is stored and shown on the error page. On success the count is
        /// filled in, and the success page is shown.
        /// </summary>
        private void progressBackgroundWorker_RunWorkerCompleted(object sender,RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error is OperationCanceledException)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else if (e.Error != null)
            {
                _exception = e.Error;
                errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
                wizardControl.SelectedPage = errorOccurredWizardPage;
                UpdateUI();
            }
            else
            {
                // Fills the {ItemCount} placeholder in the label text with the invariant-culture
                // count. For example, 12 exported cases give the text 12 in place of the
                // placeholder.
                labelSuccessCount.Text = labelSuccessCount.Text.Replace("{ItemCount}" /* #localizeNotNeeded */, _importerResult.NumberOfExportedTestCases.ToString(CultureInfo.InvariantCulture));
                wizardControl.SelectedPage = successWizardPage;
                if (openFolderAfterGeneratingCheckEdit.Checked || openFileAfterGeneratingCheckEdit.Checked)
                {
                    pleaseWaitFinishLabel.Visible = true;
                    // The file information is refreshed so that Exists reflects the file just
                    // written, not the state when the object was created.
                    _importerResult.ExportedToFilePath.Refresh();
                    if (openFileAfterGeneratingCheckEdit.Checked && _importerResult.ExportedToFilePath.Exists)
                    {
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = _importerResult.ExportedToFilePath.FullName,
                            UseShellExecute = true
                        });
                    }
                    if (openFolderAfterGeneratingCheckEdit.Checked)
                    {
                        // Directory is null for a path at a drive root, so it is checked before
                        // the folder is opened.
                        var counterPath = _importerResult.ExportedToFilePath.Directory; // Maybe null!
                        if (counterPath != null && counterPath.Exists)
                        {
                            Process.Start(new ProcessStartInfo
                            {
                                FileName = _importerResult.ExportedToFilePath.Directory.FullName,
                                UseShellExecute = true
                            });
                        }
                    }
                    DialogResult = DialogResult.OK; /* attention to this line Close() follows! */
                    Close();
                }
                else
                {
                    pleaseWaitFinishLabel.Visible = false;
                }
                UpdateUI();
            }
        }

        /// <summary>
        /// On the progress page, a confirmation is asked first, with No as the default. Yes blocks
        /// until the worker stops; No cancels the click and resets DialogResult so the form stays
        /// open. On the success page Cancel acts as Close and returns OK; on any other page it
        /// closes with Cancel.
        /// </summary>
        private void wizardControl_CancelClick(object sender, CancelEventArgs e)
        {
            if (wizardControl.SelectedPage == progressWizardPage)
            {
                if (ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Resources.SR_ConfirmCancelCopying,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button2
                }) == DialogResult.Yes)
                {
                    checkStopBackgroundWorker();
                }
                else
                {
                    e.Cancel = true;
                    DialogResult = DialogResult.None;
                }
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                e.Cancel = true;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            UpdateUI();
        }

        /// <summary>
        /// Requests cancellation, then polls every 200 ms while pumping messages. BackgroundWorker
        /// clears IsBusy only in the completion callback it posts to the UI thread, so without
        /// Application.DoEvents this loop would never end.
        /// </summary>
        private void checkStopBackgroundWorker()
        {
            if (progressBackgroundWorker.IsBusy)
            {
                progressBackgroundWorker.CancelAsync();
                while (progressBackgroundWorker.IsBusy)
                {
                    Thread.Sleep(200);
                    Application.DoEvents();
                }
            }
        }
    }
}
