/*
 * Finishes the Excel test-case import wizard and saves or restores its settings. When the
 * background import completes, the form either closes as cancelled, shows the error page or shows
 * the success page. The Cancel button asks for confirmation only while the import is processing,
 * and then waits for the worker to stop. Sheet, range and association settings come either from
 * the `_info` object, when one is set, or from values persisted under
 * "ImportTestCasesFromExcelForm.*" keys. The store methods write those persisted keys and also
 * fill the `ExcelImportInformationLight` passed by reference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ExtendedControlsLibrary.Controls;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomListBox;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomSpinEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Skinning.CustomWizard;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Properties;
using SybeNix.Runtime;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.WinForms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;

public partial class ImportTestCasesFromExcelWizardForm : ExtendedFormBase {
    // - Events -
    private void importBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
        // Cancel check
        if (e.Cancelled || e.Error is OperationCanceledException) {
            // Just close since deliber aborted
            this.DialogResult = DialogResult.Cancel;
            // A cancelled worker, or an `OperationCanceledException` thrown inside it, closes the
            // form with Cancel and shows no result page.
            this.Close();
            return;
        }

        // Handle any exception
        if (e.Error != null) {
            // The error is kept in `_exception` and its message goes into the memo before the
            // wizard switches to the error page, so the page opens already filled.
            _exception = e.Error;
            this.errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
            this.wizardControl.SelectedPage = errorOccurredWizardPage;
            this.UpdateUI();
            return;
        }

        // Success-Page
        if (_importerResult.ImportedRowCount > 0) {
            // A positive count is formatted into the resource text, for example 12 imported rows
            // gives that text with 12. A count of zero uses a separate message with no number.
            this.labelSuccessCount.Text = string.Format(Resources.SR_ImportTestCasesFromExcelWizardForm_process_ExcelDocument, _importerResult.ImportedRowCount);
        }
        else {
            this.labelSuccessCount.Text = Resources.SR_ImportTestCasesFromExcelWizardForm_process_ExcelDocument2;
        }

        // `UpdateUI` runs after the page switch so the buttons match the page that is now shown.
        this.wizardControl.SelectedPage = successWizardPage;
        this.UpdateUI();
    }

    // - InternalAbborting
    private void checkStopBackgroundWorker() {
        // Requests cancellation and then blocks while polling every 200 ms. `IsBusy` is only reset
        // when the completion is processed on the UI thread, so without `DoEvents` this loop would
        // not end. That pumping also runs `importBackgroundWorker_RunWorkerCompleted`, which
        // closes the form through its cancelled branch.
        if (this.importBackgroundWorker.IsBusy) {
            this.importBackgroundWorker.CancelAsync();
            while (this.importBackgroundWorker.IsBusy) {
                Thread.Sleep(200);
                Application.DoEvents();
            }
        }
    }

    // - CancelClick
    private void wizardControl_CancelClick(object sender, CancelEventArgs e) {
        // Only the processing page asks for confirmation. Answering No sets `e.Cancel` and resets
        // `DialogResult` to None, which keeps the form and the running import alive.
        if (this.wizardControl.SelectedPage == this.processingWizardPage) {
            if (MyMessageBox.Show(new MyMessageBoxInformation {
                Owner = this,
                Text = Resources.SR_ConfirmCancelCopying,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }) == DialogResult.Yes) {
                checkStopBackgroundWorker();
            }
            else {
                e.Cancel = true;
                this.DialogResult = DialogResult.None;
            }
        }
        else if (this.wizardControl.SelectedPage == this.successWizardPage) {
            // Only close
            e.Cancel = true;
            // On the success page the cancel is suppressed and the form closes with OK instead, so
            // Cancel works as a finish button there.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        else {
            // Just close
            this.DialogResult = DialogResult.Cancel;
            // Every other page closes at once as cancelled.
            this.Close();
        }

        // `UpdateUI` runs on every branch, including after `Close`.
        this.UpdateUI();
    }

    /// <summary>
    /// Without `_info`, each control takes the last persisted value and falls back to its current
    /// value. With `_info`, every value comes from that object, including the name prefix and
    /// suffix, which the persisted path does not restore.
    /// </summary>
    private void restoreTableListState() {
        if (_info == null) {
            this.tableRadioButton.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.tableRadioButton.Checked", this.tableRadioButton.Checked));
            this.rangeRadioButton.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.rangeRadioButton.Checked", this.rangeRadioButton.Checked));
            var selectedTableName = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.tableListView.SelectedTableName", string.Empty));
            if (!string.IsNullOrEmpty(selectedTableName)) {
                // Matches the saved name without regard to case. If no item matches, the current
                // selection stays as it is.
                foreach (string tableName in this.tableListView.Items) {
                    if (string.Compare(tableName, selectedTableName, StringComparison.OrdinalIgnoreCase) == 0) {
                        this.tableListView.SelectedItem = tableName;
                        break;
                    }
                }
            }

            // Persisted values are converted to int before they are assigned. The control's
            // present value serves as the default when nothing is stored.
            this.startRowIndexControl.Value = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.startRowIndexControl.Value", (int)this.startRowIndexControl.Value));
            this.startColumnIndexControl.Value = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.startColumnIndexControl.Value", (int)this.startColumnIndexControl.Value));
            this.rowCountControl.Value = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.rowCountControl.Value", (int)this.rowCountControl.Value));
            this.columnCountControl.Value = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.columnCountControl.Value", (int)this.columnCountControl.Value));
            this.firstRowContainsHeadlineCheckBox.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.firstRowContainsHeadlineCheckBox.Checked", this.firstRowContainsHeadlineCheckBox.Checked));
        }
        else {
            // In this branch the two radio buttons are always set to opposite states.
            this.tableRadioButton.Checked = !_info.IsRange;
            this.rangeRadioButton.Checked = _info.IsRange;
            {
                var selectedTableName = _info.SheetRangeName;
                if (!string.IsNullOrEmpty(selectedTableName)) {
                    foreach (string tableName in this.tableListView.Items) {
                        if (string.Compare(tableName, selectedTableName, StringComparison.OrdinalIgnoreCase) == 0) {
                            this.tableListView.SelectedItem = tableName;
                            break;
                        }
                    }
                }
            }

            // Parameters
            this.startRowIndexControl.Value = _info.StartRowIndex;
            this.startColumnIndexControl.Value = _info.StartColumnIndex;
            this.rowCountControl.Value = _info.RowCount;
            this.columnCountControl.Value = _info.ColumnCount;
            this.firstRowContainsHeadlineCheckBox.Checked = _info.FirstRowContainsHeader;
            this.testCasesNamePrefixTextBox.Text = _info.TestCaseNamePrefix;
            this.testCasesNameSuffixTextBox.Text = _info.TestCaseNameSuffix;
        }
    }

    /// <summary>
    /// Writes the persisted keys first and then copies the same values into `info`. The prefix and
    /// suffix are only copied into `info`, trimmed, and are never persisted.
    /// </summary>
    private void storeTableListState(ref ExcelImportInformationLight info) {
        PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.tableRadioButton.Checked", this.tableRadioButton.Checked);
        PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.rangeRadioButton.Checked", this.rangeRadioButton.Checked);
        // Only the first selected item is saved. An empty string is saved when nothing is
        // selected, and `restoreTableListState` skips an empty name.
        PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.tableListView.SelectedTableName", this.tableListView.SelectedItems.Count > 0 ? this.tableListView.SelectedItems[0] : string.Empty);
        PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.startRowIndexControl.Value", (int)this.startRowIndexControl.Value);
        PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.startColumnIndexControl.Value", (int)this.startColumnIndexControl.Value);
        PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.rowCountControl.Value", (int)this.rowCountControl.Value);
        PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.columnCountControl.Value", (int)this.columnCountControl.Value);
        PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.firstRowContainsHeadlineCheckBox.Checked", this.firstRowContainsHeadlineCheckBox.Checked);

        // Other params
        info.IsRange = this.rangeRadioButton.Checked;
        // The `as string` cast yields null if the selected item is not a string.
        info.SheetRangeName = this.tableListView.SelectedItems.Count > 0 ? this.tableListView.SelectedItems[0] as string : string.Empty;

        info.StartRowIndex = (int)this.startRowIndexControl.Value;
        info.StartColumnIndex = (int)this.startColumnIndexControl.Value;
        info.RowCount = (int)this.rowCountControl.Value;
        info.ColumnCount = (int)this.columnCountControl.Value;
        info.FirstRowContainsHeader = this.firstRowContainsHeadlineCheckBox.Checked;
        info.TestCaseNamePrefix = this.testCasesNamePrefixTextBox.Text.Trim();
        info.TestCaseNameSuffix = this.testCasesNameSuffixTextBox.Text.Trim();
    }

    /// <summary>
    /// Refills the binding lists first, then adds the associations from `_info` or from persisted
    /// XML. Each association passes through `checkAssociationValid` before it reaches the tree.
    /// </summary>
    private void restoreBindingLists() {
        this.refillBindingListSources();

        if (_info != null) {
            _info.Associations?.ForEach(delegate(ExcelImportAssociationInformation asso) {
                addAssociationToAssociationsTreeList(checkAssociationValid(asso));
            });
        }
        else {
            // The stored value is a string wrapping the XML, written by `storeBindingLists`.
            // Deserializing it yields the XML that `FromXml` reads, and a missing or empty value
            // adds no associations.
            string serialized = PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.AssociationsSerialized") as string;
            if (!string.IsNullOrEmpty(serialized)) {
                var associations = new ExcelImportAssociationInformationCollection();
                associations.FromXml(serialized.DeserializeFromString<string>(true));
                associations.ForEach(delegate(ExcelImportAssociationInformation asso) {
                    addAssociationToAssociationsTreeList(checkAssociationValid(asso));
                });
            }
        }

        // The current trimmed source text is passed both as the restore default and as the
        // conversion fallback.
        this.sourceTextTextEdit.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportTestCasesFromExcelForm.sourceTextTextEdit.Text", this.sourceTextTextEdit.Text.Trim()), this.sourceTextTextEdit.Text.Trim());
    }

    private void storeBindingLists(ref ExcelImportInformationLight info) {
        // While `_mustRefillBindingsLists` is set, nothing is persisted and `info.Associations` is
        // left unchanged.
        if (!_mustRefillBindingsLists) {
            var associations = new ExcelImportAssociationInformationCollection();
            // Collects the `Tag` of each top-level tree node, each cast to an association. Only
            // the tree's root `Nodes` collection is read.
            associations.AddRange(this.associationsTreeView.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Select(item => (ExcelImportAssociationInformation)item.Tag));
            // The XML is serialized to a string here, and `restoreBindingLists` reverses this with
            // `DeserializeFromString<string>`.
            PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.AssociationsSerialized", associations.ToXml().SerializeToString());
            PersistanceHelper.SaveValue("ImportTestCasesFromExcelForm.sourceTextTextEdit.Text", this.sourceTextTextEdit.Text.Trim());

            info.Associations = associations;
        }
    }
}
