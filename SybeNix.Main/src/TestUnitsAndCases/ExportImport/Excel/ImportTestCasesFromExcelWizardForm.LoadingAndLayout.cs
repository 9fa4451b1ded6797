/*
 * Handles the Excel test-case import wizard's startup, closing, file-picker and expand/collapse
 * actions, and builds its page layouts out of TablePanel rows. On Load the saved window state is
 * restored, then InitiallyFillLists reads back the paths and the expand flag, and
 * FillItemToControls and UpdateUI run in that order. Both file pickers set _mustRefillTablesList
 * and _mustRefillBindingsLists before calling UpdateUI. FormClosing writes the same persistence
 * keys back and saves table and binding state as JSON. Font, DPI, shown and page-change events all
 * go through QueueExcelLayoutMetrics, which merges bursts of requests into one deferred
 * recomputation of control sizes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraWizard;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using ZetaShortPaths;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Print;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using SybeNix.Main.Properties;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel
{
    public partial class ImportTestCasesFromExcelWizardForm : ExtendedFormBase
    {
        /// <summary>
        /// Each RestoreValue call is given the control's current value as its fallback, so a key
        /// that was never saved leaves the default text unchanged. The keys must match those
        /// written in the FormClosing handler, or saved values are lost.
        /// </summary>
        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();
            sourceFilePathTextBox.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.sourceFilePathTextBox.Text", sourceFilePathTextBox.Text.Trim()));
            importSettingsFileTextEdit.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.importSettingsFileTextEdit.Text", importSettingsFileTextEdit.Text.Trim()));
            // The flag is read with the current field value as both the stored fallback and the
            // conversion fallback, so an unreadable stored value keeps the default.
            _initialImportSettingsExpanded = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.expandImportSettings", _initialImportSettingsExpanded), _initialImportSettingsExpanded);
            // Without a parent test unit the parent box is left empty instead of showing a path.
            parentTestSuitTextBox.Text = DBObjectBase.IsNullOrEmpty(_parentTestUnit) ? string.Empty : _parentTestUnit.VisualPath;
            // Runs after the flag is restored so the settings rows open in the state from the last
            // session.
            applyExpandCollapseImportSettingsPanel();
        }

        /// <summary>
        /// Normally, the actions panel is visible,
        /// depending on the value of the expandCollapse=Expand/Collapse button.
        /// With the normal user config it's subjectively better.
        /// But for a User PlayTest recording, we need to do a full configuration
        /// without the nasty need to scroll around and search for the fields.
        /// 
        /// Must be called from the initializer and from the Expand/Collapse button for changes during the run.
        /// </summary>
        private void applyExpandCollapseImportSettingsPanel()
        {
            // Both the settings path row and its action-button row follow the same flag, so they
            // are hidden or shown together.
            WizardPageLayout.SetAutoRowVisible(importSettingsFileTextEdit, _initialImportSettingsExpanded);
            WizardPageLayout.SetAutoRowVisible(_importSettingsActions, _initialImportSettingsExpanded);

            // The button caption works as the state marker: "-" means expanded and collapses on
            // click, "+" means collapsed.
            if (_initialImportSettingsExpanded)
            {
                buttonExpandCollapseImportSettings.Text = @"-";
                myLabelControl9.Text = SybeNix.Main.Properties.Resources.UseImportSettingsFrom;
                importSettingsFileTextEdit.Visible =
                buttonNoImportSettings.Visible =
                buttonBrowseImportSettings.Visible = true;
            }
            else
            {
                buttonExpandCollapseImportSettings.Text = @"+";
                myLabelControl9.Text = SybeNix.Main.Properties.Resources.ImportSettings;
                importSettingsFileTextEdit.Visible =
                buttonNoImportSettings.Visible =
                buttonBrowseImportSettings.Visible = false;
            }
        }

        /// <summary>
        /// In the designer the handler returns before restoring size or state, and before reading
        /// any saved values.
        /// </summary>
        private void importTestCasesFromExcelWizardForm_Load(object sender, EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return;
            }

            // The fallback size 694x530 is also passed to TransferWizardLayout.Initialize in
            // InitializeExcelLayout, so the two should be changed together.
            WizardOriginalSize.Load(this, typeof(ImportTestCasesFromExcelWizardForm), new Size(694, 530), () =>
            {
                WinFormsPersistanceHelper.RestoreState(this);
            });
            CenterToParent();

            // Prepare instance variables
            InitiallyFillLists();
            // Lists and restored fields are filled first, so FillItemToControls and UpdateUI see
            // the restored paths and flag.
            FillItemToControls();
            UpdateUI();
        }

        private void importTestCasesFromExcelWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only closes started by the user are refused while the import worker runs. Any other
            // close reason goes on to checkStopBackgroundWorker and still saves its state.
            if (e.CloseReason == CloseReason.UserClosing && importBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
                return;
            }
            checkStopBackgroundWorker();

            // Saving happens only when the close was not cancelled. The expand flag is stored as
            // it stands now, including any toggles made during the run.
            WinFormsPersistanceHelper.SaveState(this);
            PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.sourceFilePathTextBox.Text", sourceFilePathTextBox.Text.Trim());
            PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.importSettingsFileTextEdit.Text", importSettingsFileTextEdit.Text.Trim());
            PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.expandImportSettings", _initialImportSettingsExpanded);
            // A fresh info object is filled by reference from the table list and the bindings
            // before it is written to the automatic JSON file.
            ExcelImportInformationLight info = new ExcelImportInformationLight();
            storeTableListState(ref info);
            storeBindingLists(ref info);
            ExcelImportInformationPersistanceManager.SaveToAutoJsonFile(info);
        }

        /// <summary>
        /// The start folder is picked in steps. First comes the shared last-used folder. It is
        /// overridden by the folder of the path already in the text box if that folder exists. The
        /// file itself is preselected only if it still exists. Example: the box holds a path whose
        /// folder exists but whose file was deleted, so the dialog opens in that folder with no
        /// file selected.
        /// </summary>
        private void buttonBrowseForFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog{
                AddExtension = true,
                DereferenceLinks = true,
                ValidateNames = true,
                Filter = $@"{Resources.SR_ImportTestCasesFromExcelWizardForm_buttonBrowseForFileClick_DocumentsXlsxlsx}|*.xls;*.xlsx|{Resources.SR_ImportTestCasesFromExcelWizardForm_buttonBrowseForFileClick_ZetaDataExchangeFiles}|*.xml",
                FilterIndex = 0,
            })
            {
                string path = PrintingHelper.InitialStoreFolderPath;
                if (!String.IsNullOrEmpty(path) && Directory.Exists(path))
                {
                    openFileDialog.InitialDirectory = path;
                }

                if (!String.IsNullOrEmpty(sourceFilePathTextBox.Text.Trim()) && Directory.Exists(Path.GetDirectoryName(sourceFilePathTextBox.Text.Trim())))
                {
                    openFileDialog.InitialDirectory = Path.GetDirectoryName(sourceFilePathTextBox.Text.Trim());
                }
                if (!String.IsNullOrEmpty(sourceFilePathTextBox.Text.Trim()) && File.Exists(sourceFilePathTextBox.Text.Trim()))
                {
                    openFileDialog.FileName = sourceFilePathTextBox.Text.Trim();
                }

                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    sourceFilePathTextBox.Text = openFileDialog.FileName;
                    // The chosen folder becomes the shared start folder for the next browse.
                    PrintingHelper.InitialStoreFolderPath = Path.GetDirectoryName(openFileDialog.FileName);

                    // Fill the table control
                    // and mark everything obsolete.
                    _mustRefillTablesList = true;
                    // Both flags are set, because a new workbook makes the table list and the
                    // field bindings stale.
                    _mustRefillBindingsLists = true;

                    // Show the update
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Works like the source-file picker, but for JSON settings files. Its start folder is the
        /// persistence manager's last folder, overridden by the folder of the current settings path
        /// when that folder exists.
        /// </summary>
        private void buttonBrowseImportSettings_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog
            {
                AddExtension = true,
                DereferenceLinks = true,
                ValidateNames = true,
                Filter = $@"{Resources.ExcelImportConfigFiles}|*.json",
                FilterIndex = 0,
            })
            {
                DirectoryInfo folderPath = ExcelImportInformationPersistanceManager.LastPersistanceFolderPath;
                // SafeExists is used on the DirectoryInfo, so a stored folder that no longer
                // exists simply leaves the dialog's default start folder.
                if (folderPath.SafeExists())
                {
                    openFileDialog.InitialDirectory = folderPath.FullName;
                }

                if (!String.IsNullOrEmpty(importSettingsFileTextEdit.Text.Trim()) && Directory.Exists(Path.GetDirectoryName(importSettingsFileTextEdit.Text.Trim())))
                {
                    openFileDialog.InitialDirectory = Path.GetDirectoryName(importSettingsFileTextEdit.Text.Trim());
                }
                if (!String.IsNullOrEmpty(importSettingsFileTextEdit.Text.Trim()) && File.Exists(importSettingsFileTextEdit.Text.Trim()))
                {
                    openFileDialog.FileName = importSettingsFileTextEdit.Text.Trim();
                }

                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    importSettingsFileTextEdit.Text = openFileDialog.FileName;
                    // The folder of the chosen settings file is remembered as the start folder for
                    // the next settings browse.
                    ExcelImportInformationPersistanceManager.LastPersistanceFolderPath = new FileInfo(openFileDialog.FileName).Directory;

                    // Fill the table control
                    // and mark everything obsolete.
                    _mustRefillTablesList = true;
                    // Loading other settings can change both the tables and the bindings, so both
                    // are marked for refill.
                    _mustRefillBindingsLists = true;

                    // Show the update
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Flips the flag, which FormClosing also persists, then reapplies row visibility and
        /// refreshes the UI.
        /// </summary>
        private void buttonExpandCollapseImportSettings_Click(object sender, EventArgs e)
        {
            _initialImportSettingsExpanded = !_initialImportSettingsExpanded;
            applyExpandCollapseImportSettingsPanel();
            UpdateUI();
        }

        private void myLabelControl9_Click(object sender, EventArgs e)
        {
            // Clicking the caption acts like the toggle button. The null sender and arguments are
            // not used by the toggle handler.
            buttonExpandCollapseImportSettings_Click(null, null);
        }

        private void buttonNoImportSettings_Click(object sender, EventArgs e)
        {
            // Clearing the path together with _info, and marking both lists for refill, drops the
            // loaded settings before the next UI update.
            importSettingsFileTextEdit.Text = null;
            _info = null;
            _mustRefillTablesList = _mustRefillBindingsLists = true;
            UpdateUI();
        }

        protected override bool AllowModalMaximize => true;

        /// <summary>
        /// Lays out the source page from top to bottom: caption, source path, browse actions, a
        /// header row holding the toggle and its caption, the settings path, and the settings
        /// actions. The actions panel is kept in _importSettingsActions because
        /// applyExpandCollapseImportSettingsPanel hides and shows its row.
        /// </summary>
        private void InitializeExcelLayout()
        {
            excelSourceTablePanel = WizardPageLayout.CreateTable(sourceSelectWizardPage);
            TablePanel source = excelSourceTablePanel;
            WizardPageLayout.AddRow(source, labelControl14);
            WizardPageLayout.AddRow(source, sourceFilePathTextBox);
            var sourceActions = PresetLayout.Actions("excelSourceActions", buttonBrowseForFile);
            WizardPageLayout.AddRow(source, sourceActions);
            WizardPageLayout.AlignActionsRight(sourceActions);

            TablePanel settingsHeader = new TablePanel
            {
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = Padding.Empty,
            };
            // Column 0 is sized to the toggle button and column 1 takes the remaining width for
            // the caption. The header has a single row, so both controls are placed in row 0.
            settingsHeader.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            settingsHeader.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            settingsHeader.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            WizardPageLayout.PlaceControl(settingsHeader, buttonExpandCollapseImportSettings, 0, 0);
            WizardPageLayout.PlaceControl(settingsHeader, myLabelControl9, 0, 1);
            WizardPageLayout.ConfigureCompactToggle(buttonExpandCollapseImportSettings, myLabelControl9);
            WizardPageLayout.AddRow(source, settingsHeader);
            WizardPageLayout.AddRow(source, importSettingsFileTextEdit);
            _importSettingsActions = PresetLayout.Actions("excelSettingsActions", buttonBrowseImportSettings, buttonNoImportSettings);
            WizardPageLayout.AddRow(source, _importSettingsActions);
            WizardPageLayout.AlignActionsRight(_importSettingsActions);
            ReadOnlyCuePrompt.Enable(importSettingsFileTextEdit);
            // The settings path box is read-only, but it gets the normal window background so it
            // does not look disabled.
            importSettingsFileTextEdit.Properties.AppearanceReadOnly.BackColor = SystemColors.Window;
            importSettingsFileTextEdit.Properties.AppearanceReadOnly.Options.UseBackColor = true;

            InitializeExcelPreviewLayout();
            InitializeExcelMappingsLayout();

            // Destination page rows appear in the order of this array: captions, then the parent
            // path and the prefix and suffix inputs.
            TablePanel destination = WizardPageLayout.CreateTable(destinationWizardPage);
            foreach (Control row in new Control[] { labelControl5, labelControl7, parentTestSuitTextBox, labelControl8, testCasesNamePrefixTextBox, labelControl9, testCasesNameSuffixTextBox })
            {
                WizardPageLayout.AddRow(destination, row);
            }
            foreach (MyTextEdit edit in new[] { parentTestSuitTextBox, testCasesNamePrefixTextBox, testCasesNameSuffixTextBox })
            {
                // Destination parent and naming inputs are compact form rows.
                edit.UseContentBasedHeight = true;
                edit.Properties.AutoHeight = true;
            }
            InitializeAttributeTargetPreview(destination);
            // The progress, error and success pages get their layouts before Initialize is called
            // with the same fallback size used in the Load handler.
            TransferWizardLayout.Progress(processingWizardPage, progressBarMarquee, statusLabel);
            TransferWizardLayout.Error(errorOccurredWizardPage, errorTextMemoEdit, optionsButton);
            TransferWizardLayout.Success(successWizardPage, pictureBox2, labelSuccessCount);
            TransferWizardLayout.Initialize(this, panelControl1, wizardControl, sourceFilePathTextBox, typeof(ImportTestCasesFromExcelWizardForm), new Size(694, 530), 56, 2);

            // Recompute dependent Excel wizard dimensions from scaled UI settings and current font metrics.
            FontChanged += (_, _) => QueueExcelLayoutMetrics();
            // Each of these triggers only queues the work, so several of them in one message-loop
            // turn cause a single recomputation.
            DpiChanged += (_, _) => QueueExcelLayoutMetrics();
            Shown += (_, _) => QueueExcelLayoutMetrics();
            wizardControl.SelectedPageChanged += (_, _) => QueueExcelLayoutMetrics();
        }

        /// <summary>
        /// Replaces a group box header with a plain label that copies the group's text. Its name is
        /// derived from the group's name, so groupControl1 gives "groupControl1Caption".
        /// </summary>
        private static LabelControl ExcelSectionCaption(GroupControl group)
        {
            return new LabelControl
            {
                Name = group.Name + "Caption",
                Text = group.Text,
            };
        }

        /// <summary>
        /// The mappings table scrolls but is neither autosized nor docked. It stays anchored
        /// top-left, and its size is updated by UpdateExcelMappingsLayoutSize from the handlers
        /// attached below.
        /// </summary>
        private void InitializeExcelMappingsLayout()
        {
            TablePanel mappings = _excelMappingsTable = WizardPageLayout.CreateTable(fieldAssociationsWizardPage, scroll: true);
            mappings.AutoSize = false;
            mappings.Dock = DockStyle.None;
            mappings.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            // TablePanel skin padding adds visible space around rows and reserves layout space for hidden options.
            mappings.UseSkinIndents = false;
            _excelMappingChoices = new TablePanel
            {
                Dock = DockStyle.Fill,
                Padding = Padding.Empty,
                UseSkinIndents = false,
            };
            TablePanel choices = _excelMappingChoices;
            // Two equal columns put the source tabs on the left and the destination tabs on the
            // right. The single relative row lets both fill the row's height.
            choices.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 50));
            choices.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 50));
            choices.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
            WizardPageLayout.PlaceControl(choices, sourceTabControl, 0, 0);
            WizardPageLayout.PlaceControl(choices, destinationTabControl, 0, 1);
            WizardPageLayout.AddRow(mappings, choices, true);
            WizardPageLayout.AddRow(mappings, PresetLayout.Actions("excelMappingActions", buttonConnect, buttonRemove));
            WizardPageLayout.AddRow(mappings, ExcelSectionCaption(groupControl1));
            WizardPageLayout.AddRow(mappings, associationsTreeView, true);
            // The options caption is kept in a field so code elsewhere can reach it apart from the
            // association tree's caption.
            _excelMappingOptionsCaption = ExcelSectionCaption(groupControl2);
            WizardPageLayout.AddRow(mappings, _excelMappingOptionsCaption);
            WizardPageLayout.AddRow(mappings, (Control)associationOptionsPanel);
            associationOptionsPanel.AutoSize = true;
            // The four option check boxes are stacked in their own autosized table inside
            // associationOptionsPanel, with no padding or skin indents.
            TablePanel options = WizardPageLayout.CreateTable(associationOptionsPanel, false);
            options.AutoSize = true;
            options.Dock = DockStyle.Top;
            options.Padding = Padding.Empty;
            options.UseSkinIndents = false;
            associationOptionsPanel.Padding = Padding.Empty;
            foreach (MyCheckEdit edit in new[] { associationsTrimWhiteSpacesCheckBox, associationsFormatHtmlMultiLineCheckBox, detectUrlsCheckBox, htmlEncodeTextCheckBox })
            {
                WizardPageLayout.AddRow(options, edit);
            }
            WizardPageLayout.TrimOuterCellSpacing(options);
            // Layout events raised while _updatingExcelMappingsLayout is set are ignored, so a
            // layout pass caused by the size update itself does not start another one.
            mappings.Layout += (_, _) =>
            {
                if (_updatingExcelMappingsLayout)
                {
                    return;
                }

                UpdateExcelMappingsLayoutSize();
                QueueExcelViewportLayout();
            };
            // The handler is attached to whatever parent the table has at this point. Parent
            // resizes are not filtered by the update flag.
            mappings.Parent.ClientSizeChanged += (_, _) =>
            {
                UpdateExcelMappingsLayoutSize();
                QueueExcelViewportLayout();
            };
            // Selection changes and showing or hiding the options panel change how much room the
            // content needs, so the size is recomputed for them too.
            associationsTreeView.SelectionChanged += (_, _) => UpdateExcelMappingsLayoutSize();
            associationOptionsPanel.VisibleChanged += (_, _) => UpdateExcelMappingsLayoutSize();

            // The quick-rows tab gets a caption, the group field combo and the style tree, added
            // in that order.
            TablePanel quickRows = WizardPageLayout.CreateTable(destinationQuickRowsTabPage, false);
            WizardPageLayout.AddRow(quickRows, myLabelControl8);
            WizardPageLayout.AddRow(quickRows, quickGroupFieldComboBox);
            WizardPageLayout.AddRow(quickRows, quickStyleFieldTreeListControl, true);

            // The attribute target table is kept in _excelAttributeTargets and is autosized and
            // docked to the top.
            TablePanel attributes = _excelAttributeTargets = WizardPageLayout.CreateTable(destinationAttributesTabPage, false);
            attributes.AutoSize = true;
            attributes.Dock = DockStyle.Top;
            // Attribute tab targeting is four controls, not a scrollable tree.
            attributes.UseSkinIndents = false;
            foreach (Control control in new Control[] { labelControl11, attributeNameComboBox, labelControl12, attributeTypeComboBox })
            {
                WizardPageLayout.AddRow(attributes, control);
            }
            sourceTextTextEdit.Dock = DockStyle.Fill;
            // Tab headers wrap onto more lines instead of stretching across the full width.
            sourceTabControl.MultiLine = destinationTabControl.MultiLine = DefaultBoolean.True;
            sourceTabControl.HeaderAutoFill = destinationTabControl.HeaderAutoFill = DefaultBoolean.False;

            // Each mapping tree gets word-wrapped rows with automatic node height. One memo editor
            // per tree is assigned to every column present now, so columns added later do not get
            // it.
            foreach (ExtendedTreeListControl tree in ExcelMappingTrees())
            {
                tree.OptionsBehavior.AutoNodeHeight = true;
                tree.Appearance.Row.TextOptions.WordWrap = WordWrap.Wrap;
                tree.Appearance.Row.Options.UseTextOptions = true;
                DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit wrappedText = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
                tree.RepositoryItems.Add(wrappedText);
                foreach (TreeListColumn column in tree.Columns)
                {
                    column.ColumnEdit = wrappedText;
                }
            }

            // The old panel is disposed only after all controls have been placed in the
            // TablePanels above.
            tableLayoutPanel1.Dispose();
        }

        /// <summary>
        /// This is the shared list of trees used for wrapping at setup and for font and row-height
        /// metrics. A tree added here gets both.
        /// </summary>
        private ExtendedTreeListControl[] ExcelMappingTrees()
        {
            return new[] { sourceFieldsTreeView, sourceMacrosTreeView, destinationFieldsTreeView, quickStyleFieldTreeListControl, associationsTreeView };
        }

        private void QueueExcelLayoutMetrics()
        {
            // Nothing is queued when a request is already pending, when there is no window handle
            // yet (BeginInvoke needs one), or when the form is being disposed.
            if (_excelMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
            {
                return;
            }

            _excelMetricsQueued = true;
            BeginInvoke(new Action(() =>
            {
                // The flag is cleared first, so requests raised while this callback runs can queue
                // one more pass.
                _excelMetricsQueued = false;
                if (IsDisposed || Disposing)
                {
                    return;
                }

                // The settings box is at least three text lines high, and never below 65 logical
                // pixels. Example: at 96 DPI with a font height of 15, max(65, 45) gives 65. At
                // 192 DPI with a font height of 30, max(130, 90) gives 130.
                importSettingsFileTextEdit.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(65), Font.Height * 3));
                tableListView.Appearance.Font = tableListView.Font = Font;
                tableListView.Appearance.Options.UseFont = true;
                tableListView.ItemHeight = Font.Height + LogicalToDeviceUnits(6);
                // The table list shows exactly four items plus 4 pixels, because its minimum and
                // maximum heights are equal. Example: a font height of 15 at 96 DPI gives items of
                // 21 and a list of 21*4+4 = 88.
                var tablesHeight = tableListView.ItemHeight * 4 + LogicalToDeviceUnits(4);
                tableListView.MinimumSize = tableListView.MaximumSize = new Size(0, tablesHeight);
                tableListView.Height = tablesHeight;
                previewGrid.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(80), Font.Height * 4));
                foreach (MyXtraTabControl tabs in new[] { sourceTabControl, destinationTabControl })
                {
                    // Each tab control is at least eight text lines high, and never below 180
                    // logical pixels.
                    tabs.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(180), Font.Height * 8));
                    tabs.AppearancePage.Header.Font = Font;
                    tabs.AppearancePage.Header.Options.UseFont = true;
                }
                associationsTreeView.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(110), Font.Height * 4));
                foreach (ExtendedTreeListControl tree in ExcelMappingTrees())
                {
                    tree.Font = tree.Appearance.Row.Font = tree.Appearance.HeaderPanel.Font = Font;
                    tree.Appearance.Row.Options.UseFont = tree.Appearance.HeaderPanel.Options.UseFont = true;
                    // Tree rows use the same font-plus-6 height as the table list items, so rows
                    // match across the lists.
                    tree.RowHeight = Font.Height + LogicalToDeviceUnits(6);
                }
                // The wizard layout is refreshed only after every minimum size and font is set.
                // Then the preview metrics, the preview size and the mappings size are updated in
                // that order.
                wizardControl.LayoutChanged();
                UpdateExcelPreviewMetrics();
                UpdateExcelPreviewLayoutSize();
                UpdateExcelMappingsLayoutSize();
            }));
        }
    }
}
