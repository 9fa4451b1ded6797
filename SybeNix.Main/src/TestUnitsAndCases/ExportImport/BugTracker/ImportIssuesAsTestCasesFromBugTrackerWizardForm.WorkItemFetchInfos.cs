/*
 * Saves and restores the import wizard's query-filter controls and test-case naming options
 * through PersistanceHelper, using one string key per control. restoreQuerySelections reloads the
 * filter kind, stored query, manual query, IDs, title and the four filter check boxes.
 * storePrefixSuffix and restorePrefixSuffix round-trip the name prefix, the suffix and the
 * attachment flag. On every restore, the control's current value is the default for both
 * RestoreValue and the ConvertHelper call. WorkItemFetchType and WorkItemFetchInfos describe how
 * work items are to be fetched and what parameters that fetch carries.
 */
using BugTrackerApi.Common.Objects;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
    public partial class ImportIssuesAsTestCasesFromBugTrackerWizardForm : ExtendedFormBase
    {
        /// <summary>
        /// Filter kinds for fetching work items; each member has an explicit integer value.
        /// </summary>
        internal enum WorkItemFetchType
        {
            ManualQuery = 0,
            StoredQuery = 1,
            Identifiers = 2,
            Title = 3
        }

        /// <summary>
        /// Holds one fetch request: the kind in FetchType, the project and type, and a separate
        /// property for each kind's parameter.
        /// </summary>
        internal class WorkItemFetchInfos
        {
            public WorkItemFetchType FetchType { get; set; }
            public DorbevanProject Project { get; set; }
            public string ManualQuery { get; set; }
            public string StoredQuery { get; set; }
            /// <summary>
            /// Used for the Identifiers kind, where several IDs may be given at once.
            /// </summary>
            public string[] Identifiers { get; set; }
            public string Title { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// Keys here must match, character for character, the ones used when these values were
        /// saved, or the defaults stay in place.
        /// </summary>
        void restoreQuerySelections()
        {
            // The combo's current index is the fallback, so a missing or unconvertible stored
            // value keeps the present selection.
            this.filterKindTypeComboBox.SelectedIndex = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTypeComboBox.SelectedIndex", filterKindTypeComboBox.SelectedIndex), filterKindTypeComboBox.SelectedIndex);
            // A restored or existing index of -1 leaves the filter kind blank; falling back to 0
            // only happens when the list has at least one item.
            if(this.filterKindTypeComboBox.SelectedIndex < 0 && this.filterKindTypeComboBox.Properties.Items.Count > 0)
            {
                // select first entry if nothing is selected
                this.filterKindTypeComboBox.SelectedIndex = 0;
            }

            this.filterKindStoredQueryComboBox.SelectedIndex = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryComboBox.SelectedIndex", filterKindStoredQueryComboBox.SelectedIndex), filterKindStoredQueryComboBox.SelectedIndex);

            // The trimmed current text is the fallback, so even without a stored value, leading
            // and trailing spaces are dropped from the box.
            this.filterKindManualQueryComboBox.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindManualQueryComboBox.Text", this.filterKindManualQueryComboBox.Text.Trim()), this.filterKindManualQueryComboBox.Text.Trim());

            this.filterKindIDsTextEdit.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindIDsTextEdit.Text", this.filterKindIDsTextEdit.Text.Trim()), this.filterKindIDsTextEdit.Text.Trim());

            this.filterKindTitleTextEdit.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTitleTextEdit.Text", this.filterKindTitleTextEdit.Text.Trim()), this.filterKindTitleTextEdit.Text.Trim());

            // Edit histories load after the texts are set, so they do not overwrite the restored
            // current values.
            filterKindManualQueryComboBox.LoadHistory();
            filterKindTitleTextEdit.LoadHistory();
            filterKindIDsTextEdit.LoadHistory();

            // The check boxes come last, after every text and list control has been filled in.
            filterKindManualQueryCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindManualQueryCheckEdit.Checked", filterKindManualQueryCheckEdit.Checked), filterKindManualQueryCheckEdit.Checked);
            filterKindStoredQueryCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryCheckEdit.Checked", filterKindStoredQueryCheckEdit.Checked), filterKindStoredQueryCheckEdit.Checked);
            filterKindIDsCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindIDsCheckEdit.Checked", filterKindIDsCheckEdit.Checked), filterKindIDsCheckEdit.Checked);
            filterKindTitleCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTitleCheckEdit.Checked", filterKindTitleCheckEdit.Checked), filterKindTitleCheckEdit.Checked);
        }

        /// <summary>
        /// Texts are trimmed before saving, and restorePrefixSuffix reads them back under the same
        /// three keys.
        /// </summary>
        void storePrefixSuffix()
        {
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.testCasesNamePrefixTextBox.Text", testCasesNamePrefixTextBox.Text.Trim());
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.testCasesNameSuffixTextBox.Text", testCasesNameSuffixTextBox.Text.Trim());

            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.importAttachmentsCheckEdit.Checked", importAttachmentsCheckEdit.Checked);
        }

        /// <summary>
        /// Counterpart of storePrefixSuffix. Each control keeps its current (trimmed) value when
        /// nothing was stored.
        /// </summary>
        void restorePrefixSuffix()
        {
            testCasesNamePrefixTextBox.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.testCasesNamePrefixTextBox.Text", testCasesNamePrefixTextBox.Text.Trim()), testCasesNamePrefixTextBox.Text.Trim());
            testCasesNameSuffixTextBox.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.testCasesNameSuffixTextBox.Text", testCasesNameSuffixTextBox.Text.Trim()), testCasesNameSuffixTextBox.Text.Trim());

            importAttachmentsCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.importAttachmentsCheckEdit.Checked", importAttachmentsCheckEdit.Checked), importAttachmentsCheckEdit.Checked);
        }
    }
}
