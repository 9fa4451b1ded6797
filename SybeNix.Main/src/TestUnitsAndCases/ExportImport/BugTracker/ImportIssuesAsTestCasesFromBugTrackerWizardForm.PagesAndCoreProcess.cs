/*
 * Drives the bug-tracker import wizard: each page step reloads its data only when marked stale,
 * and the final step imports the checked issues as test cases on a background worker. Project,
 * capability and issue lookups go through protected virtual methods that read the bug-tracker
 * provider of the current project. Refill methods share the flags mustRefillProjectList,
 * mustRefillQueryList, mustRefillWorkItemList and mustRefillBindingsLists, and a successful refill
 * marks the later pages stale so they reload. coreProcess reads the controls into one information
 * object on the UI thread, DoWork stores the importer result in _importerResult, and
 * RunWorkerCompleted uses it to choose between the cancelled, error and success outcomes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using ExtendedControlsLibrary.General.Base;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.BugTracker.LinkingToExistingBugTrackerItems;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
    public partial class ImportIssuesAsTestCasesFromBugTrackerWizardForm : ExtendedFormBase
    {
        #region Page initialization

        /// <summary>
        /// intializes a page after the page is shown.
        /// </summary>
        /// <param name="wizardPage">the wizard page.</param>
        private void initializeWizardPageAfterDisplay(DevExpress.XtraWizard.BaseWizardPage wizardPage)
        {
            // Only the project page does work after display. Any page not listed here throws, so a
            // new wizard page must get its own branch.
            if (wizardPage == welcomeWizardPage)
            {
                // Nothing to do here.
            }
            else if (wizardPage == projectWizardPage)
            {
                // Restores the index saved under "SelectedProjectIndex", falling back to the
                // current index when no usable value is stored. restoreProjectSelection saves and
                // restores under a different, longer key.
                setValidSelectedIndex(
                    projectComboBox,
                    ConvertHelper.ToInt32(
                        PersistanceHelper.RestoreValue("SelectedProjectIndex"),
                        projectComboBox.SelectedIndex)
                    );
            }
            else if (wizardPage == queryWizardPage)
            {
                // Nothing to do here.
            }
            else if (wizardPage == selectIssuesWizardPage)
            {
                // Nothing to do here.
            }
            else if (wizardPage == fieldAssociationsWizardPage)
            {
                // Nothing to do here.
            }
            else if (wizardPage == destinationWizardPage)
            {
                // Nothing to do here.
            }
            else if (wizardPage == progressWizardPage)
            {
                // Nothing to do here.
            }
            else if (wizardPage == errorOccurredWizardPage)
            {
                // Nothing to do here.
            }
            else if (wizardPage == successWizardPage)
            {
                // Nothing to do here.
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Applies the index only when it is below the item count, so a stored index that is out of
        /// range for a shorter list is ignored.
        /// </summary>
        private static void setValidSelectedIndex(DevExpress.XtraEditors.ComboBoxEdit myComboBoxEdit, int index)
        {
            // Only the upper bound is checked. For example, with 3 items an index of 5 leaves the
            // selection unchanged, while 2 is applied.
            if (index < myComboBoxEdit.Properties.Items.Count)
            {
                myComboBoxEdit.SelectedIndex = index;
            }
        }
        #endregion

        #region Core machine
        /// <summary>
        /// Runs on the worker thread and gets only the information object prepared by coreProcess.
        /// The result is kept in _importerResult for RunWorkerCompleted, which runs after this
        /// method returns.
        /// </summary>
        private void progressBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var infos = (BugTrackerImportIntoTestCasesInformation)e.Argument;
            _importerResult = ImportSelectedIssues(infos, (BackgroundWorker)sender);
        }

        private void progressBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // An empty or non-string UserState hides the status label and clears its text, so a
            // progress report without text removes any earlier message.
            var val = e.UserState as string;
            if (string.IsNullOrEmpty(val))
            {
                statusLabel.Visible = false;
                statusLabel.Text = string.Empty;
            }
            else
            {
                statusLabel.Visible = true;
                statusLabel.Text = val;
            }
        }

        private void progressBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancellation is recognised both through the worker's Cancelled flag and through an
            // OperationCanceledException thrown by the importer, so either route closes the form
            // with Abort rather than showing the error page.
            if (e.Cancelled || e.Error is OperationCanceledException)
            {
                // Cancelled
                DialogResult = DialogResult.Abort;
                Close();
            }
            else if (e.Error != null)
            {
                // An error occurred:
                _exception = e.Error;
                // The exception is kept in _exception and its message is shown on the error page.
                errorTextMemoEdit.Text = e.Error.GetMessageIntelligent();
                wizardControl.SelectedPage = errorOccurredWizardPage;
                UpdateUI();
            }
            else
            {
                // Success
                if (_importerResult.ImportedIssuesCount > 0)
                {
                    // _importerResult is read only on this path, where DoWork finished without an
                    // error and so assigned it. A count of zero gets a separate message with no
                    // number.
                    labelSuccessCount.Text = string.Format(Resources.SR_ImportTestCasesFromExcelWizardForm_process_ExcelDocument, _importerResult.ImportedIssuesCount);
                }
                else
                {
                    labelSuccessCount.Text = Resources.SR_ImportTestCasesFromExcelWizardForm_process_ExcelDocument2;
                }

                wizardControl.SelectedPage = successWizardPage;
                UpdateUI();
            }
        }

        /// <summary>
        /// buildInfos reads the wizard controls here, before the worker starts, so the background
        /// thread gets a ready-made object and never touches the controls.
        /// </summary>
        private void coreProcess()
        {
            var infos = buildInfos();
            progressBackgroundWorker.RunWorkerAsync(infos);
        }

        /// <summary>
        /// A project must be selected. A null SelectedItem makes the Name access throw. Prefix and
        /// suffix are trimmed, so whitespace-only input becomes an empty string.
        /// </summary>
        private BugTrackerImportIntoTestCasesInformation buildInfos()
        {
            return new BugTrackerImportIntoTestCasesInformation
            {
                Project = MainHost.Current.CurrentProject,
                BugTrackerProjectName = ((DorbevanProject)projectComboBox.SelectedItem).Name,
                BugTrackerProjectID = ((DorbevanProject)projectComboBox.SelectedItem).Value,
                ParentTestUnit = _parentTestUnit,
                Issues = getIssues(),
                TestCaseNamePrefix = testCasesNamePrefixTextBox.Text.Trim(),
                TestCaseNameSuffix = testCasesNameSuffixTextBox.Text.Trim(),
                Associations = getAssociations(),
                ImportAttachments = importAttachmentsCheckEdit.Checked
            };
        }

        private DorbevanIssue[] getIssues()
        {
            // Only checked nodes are imported. Each node's Tag must hold a DorbevanIssue, or the cast
            // throws.
            return issuesTreeView.CheckedNodes.Cast<TreeListNode>().Select(item => (DorbevanIssue)item.Tag).ToArray();
        }

        /// <summary>
        /// Unlike getIssues, this takes every root node of the associations tree, checked or not.
        /// Each Tag must hold an association information object, or the cast throws.
        /// </summary>
        private BugTrackerImportIntoTestCasesAssociationInformationCollection getAssociations()
        {
            var ret = new BugTrackerImportIntoTestCasesAssociationInformationCollection();
            ret.AddRange(associationsTreeView.Nodes.Cast<TreeListNode>().Select(item => (BugTrackerImportIntoTestCasesAssociationInformation)item.Tag));
            return ret;
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Pressing Cancel on the progress page asks for confirmation, with No as the default
        /// button. On the success page the button closes the form with OK. On every other page it
        /// aborts the wizard.
        /// </summary>
        private void wizardControl_CancelClick(object sender, CancelEventArgs e)
        {
            if (wizardControl.SelectedPage == progressWizardPage)
            {
                if (MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Resources.SR_ConfirmCancelCopying,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button2
                }) == DialogResult.Yes)
                {
                    // Blocks until the worker has stopped. The cancelled outcome is then handled
                    // by RunWorkerCompleted.
                    checkStopBackgroundWorker();
                }
                else
                {
                    // Don't cancel and return to the wizard:
                    e.Cancel = true;
                    // Setting DialogResult back to None keeps the form open, together with
                    // e.Cancel.
                    DialogResult = DialogResult.None;
                }
            }
            else if (wizardControl.SelectedPage == successWizardPage)
            {
                // The wizard's own cancel is suppressed, so the form closes with OK instead of a
                // cancel result.
                e.Cancel = true;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                DialogResult = DialogResult.Abort;
                Close();
            }

            UpdateUI();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Asks the worker to cancel, then polls every 200 ms. Application.DoEvents keeps the UI
        /// message loop running so the worker's completion, which is delivered on the UI thread,
        /// can be processed. Without it the loop could wait forever.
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

        /// <summary>
        /// Always succeeds. It only shows the provider's configuration summary.
        /// </summary>
        private bool checkRefillWelcomePage()
        {
            serverInfoTextBox.Text = ReadImportProviderSummary();
            return true;
        }

        /// <summary>
        /// Reloads the project list only when it is flagged stale. Returns false after an error, so
        /// the caller can keep the wizard on this page.
        /// </summary>
        private bool checkRefillProjectList()
        {
            if (mustRefillProjectList)
            {
                var selectedIndex = projectComboBox.SelectedIndex;
                // The items are cleared before fetching. After an error the combo box stays empty
                // and the flag stays set, so the next call retries.
                projectComboBox.Properties.Items.Clear();

                DorbevanProject[] projects = null;
                Exception error = null;
                // The provider is called inside the progress worker, and any exception is caught
                // into the captured local. The results are read only after the using block ends
                // and are reported on the UI thread.
                using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters
                {
                    Worker = (_, _) =>
                    {
                        try
                        {
                            projects = ReadImportProjects();
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                    },
                    Text = Resources.RetrievingProjectList,
                    CancellationMode = ProgressCancellationMode.NotCancelable,
                    OwnerForm = this
                }))
                {
                }

                if (error == null)
                {
                    if (projects != null)
                    {
                        foreach (var item in projects)
                        {
                            projectComboBox.Properties.Items.Add(item);
                        }
                    }

                    // The selection is applied in order: first the previous index, if still valid
                    // for the new list, then the persisted one from restoreProjectSelection. If
                    // exactly one project exists, it is always selected.
                    intelligentSetCombBoxIndex(projectComboBox, selectedIndex);
                    restoreProjectSelection();
                    if (projectComboBox.Properties.Items.Count == 1)
                    {
                        projectComboBox.SelectedIndex = 0;
                    }

                    // A new project list may change the selected project, so queries, work items
                    // and bindings are all marked for reloading.
                    mustRefillProjectList = false;
                    mustRefillQueryList = true;
                    mustRefillWorkItemList = true;
                    mustRefillBindingsLists = true;
                    return true;
                }

                mustRefillProjectList = true;
                NotifyImportSourceError(error);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Resolved again on every access from the current project. It throws an
        /// InvalidCastException if the module returns a provider of another type.
        /// </summary>
        private SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider ImportProvider => (SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider)(SybeNix.Main.AppHost.MainHost.Current.BugTrackerModule.GetPropertyGridProvider(SybeNix.Main.AppHost.MainHost.Current.CurrentProject));

        /// <summary>
        /// The protected virtual methods below are the only points where this form reads from the
        /// bug tracker, so a derived form can override them to supply other data.
        /// </summary>
        protected virtual bool IsImportProviderUsable()
        {
            return ImportProvider.IsUsable;
        }

        protected virtual bool CanConfigureImportProvider()
        {
            return new ProjectUserActionsController(SybeNix.Main.AppHost.MainHost.Current.CurrentProject, SybeNix.Main.AppHost.MainHost.Current.CurrentUser).CanConfigureBugTracker();
        }

        protected virtual string ReadImportProviderSummary()
        {
            return ImportProvider.GetUserFriendlyConfigurationSummary();
        }

        protected virtual DorbevanProject[] ReadImportProjects()
        {
            var provider = ImportProvider;
            return provider.BugTrackerApi.GetProjects(new ProjectsInformation
            {
                AdvancedSettings = provider.LookupBugTrackerAdvancedSettings()
            }).Infos;
        }

        /// <summary>
        /// Requests issue types and stored queries together with the capability flags that
        /// checkRefillQueryList uses to enable the filter controls.
        /// </summary>
        protected virtual CapabilitiesResult ReadImportCapabilities(string projectId)
        {
            var provider = ImportProvider;
            return provider.BugTrackerApi.GetCapabilities(new CapabilitiesInformation
            {
                ProjectID = projectId,
                AdvancedSettings = provider.LookupBugTrackerAdvancedSettings(),
                WantIssueTypes = true,
                WantStoredQueries = true
            });
        }

        protected virtual DorbevanIssue[] ReadImportIssues(IssuesForProjectInformation information)
        {
            return ImportProvider.BugTrackerApi.GetIssuesForProject(information).Issues;
        }

        protected virtual void NotifyImportSourceError(Exception error)
        {
            ((IGuiEnvironment)MainHost.Current).NotifyAboutException(error);
        }

        /// <summary>
        /// Runs on the worker thread. The worker is passed through ToCancelable so the importer can
        /// see a cancel request made by checkStopBackgroundWorker.
        /// </summary>
        protected virtual BugTrackerImportIntoTestCasesResult ImportSelectedIssues(BugTrackerImportIntoTestCasesInformation infos, BackgroundWorker worker)
        {
            var importer = new BugTrackerImportIntoTestCasesImportController(infos.Project);
            return importer.Import(infos, worker.ToCancelable());
        }

        private bool checkRefillQueryList()
        {
            if (mustRefillQueryList)
            {
                // _isDuringFill stays true for the whole refill and is reset in finally, so an
                // exception cannot leave it set.
                _isDuringFill = true;
                try
                {

                    Exception error = null;

                    // If no project is selected, this is null, and project.Value throws inside the
                    // worker. That exception is caught and reported like any provider error.
                    var project = (DorbevanProject)projectComboBox.SelectedItem;

                    using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters
                    {
                        Worker = (_, _) =>
                        {
                            try
                            {
                                _capabilities = ReadImportCapabilities(project.Value);
                            }
                            catch (Exception ex)
                            {
                                error = ex;
                            }
                        },
                        Text = Resources.SR_ImportTfs_RetrieveQueryList,
                        CancellationMode = ProgressCancellationMode.NotCancelable,
                        OwnerForm = this
                    }))
                    {
                    }

                    if (error == null)
                    {
                        // Show the types of work item the user can specify:
                        filterKindTypeComboBox.Properties.Items.Clear();
                        // Index 0 is always an "all types" entry with a null value.
                        // generateFetchInfos relies on this by treating SelectedIndex 0 or less as
                        // no type filter.
                        filterKindTypeComboBox.Properties.Items.Add(new IssueTypeWrapper(Resources.AllTypes, null));
                        if (_capabilities.IssueTypes == null)
                        {
                            filterKindTypeComboBox.Enabled = false;
                        }
                        else
                        {
                            filterKindTypeComboBox.Enabled = true;
                            foreach (var item in _capabilities.IssueTypes)
                            {
                                filterKindTypeComboBox.Properties.Items.Add(new IssueTypeWrapper(item.Name, item.Value));
                            }
                        }

                        if (!string.IsNullOrEmpty(_capabilities.IssueTypesLabel))
                        {
                            // TrimEnd followed by a single colon gives exactly one trailing colon.
                            // For example, "Category" and "Category::" both become "Category:".
                            // The column caption keeps the label without it.
                            labelControl2.Text = _capabilities.IssueTypesLabel.TrimEnd(':') + ":";
                            treeListColumnType.Caption = _capabilities.IssueTypesLabel.TrimEnd(':');
                        }

                        // Show the queries the user can select from:
                        filterKindStoredQueryComboBox.Properties.Items.Clear();
                        // An empty entry with a null value always comes first, so the stored-query
                        // list is never empty even when the tracker offers none.
                        filterKindStoredQueryComboBox.Properties.Items.Add(new StoredQueryWrapper(string.Empty, null));
                        if (_capabilities.StoredQueries == null)
                        {
                            filterKindStoredQueryComboBox.Enabled = false;
                        }
                        else
                        {
                            filterKindStoredQueryComboBox.Enabled = true;
                            foreach (var item in _capabilities.StoredQueries)
                            {
                                filterKindStoredQueryComboBox.Properties.Items.Add(new StoredQueryWrapper(item.Name, item.Value));
                            }
                        }

                        // These flags set the final enabled state. For the stored-query combo box,
                        // the capability flag here replaces the enabled value set from the null
                        // check above.
                        filterKindManualQueryCheckEdit.Enabled = _capabilities.CanGetIssuesByFreeQuery;
                        filterKindManualQueryComboBox.Enabled = _capabilities.CanGetIssuesByFreeQuery;
                        filterKindStoredQueryCheckEdit.Enabled = _capabilities.CanGetIssuesByStoredQuery;
                        filterKindStoredQueryComboBox.Enabled = _capabilities.CanGetIssuesByStoredQuery;
                        filterKindIDsCheckEdit.Enabled = _capabilities.CanGetIssuesByIDs;
                        filterKindIDsTextEdit.Enabled = _capabilities.CanGetIssuesByIDs;
                        filterKindTitleCheckEdit.Enabled = _capabilities.CanGetIssuesSearchString;
                        filterKindTitleTextEdit.Enabled = _capabilities.CanGetIssuesSearchString;

                        // Persisted query choices are restored only after the lists are filled, so
                        // restored texts and indices can match the new items.
                        restoreQuerySelections();

                        mustRefillQueryList = false;
                        mustRefillWorkItemList = true;
                        mustRefillBindingsLists = true;
                        return true;
                    }
                    else
                    {
                        // On failure the query list and everything after it stay stale, so the
                        // next step retries and no page shows data from the previous project.
                        mustRefillQueryList = true;
                        // Must do this too:
                        mustRefillWorkItemList = true;
                        mustRefillBindingsLists = true;

                        NotifyImportSourceError(error);
                        return false;
                    }
                }
                finally
                {
                    _isDuringFill = false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The filter options are checked in a fixed order: manual query, stored query, IDs, title.
        /// The first checked one wins, and if none is checked it throws.
        /// </summary>
        private WorkItemFetchInfos generateFetchInfos()
        {
            var ret = new WorkItemFetchInfos
            {
                Project = (DorbevanProject)projectComboBox.SelectedItem,
                Type = filterKindTypeComboBox.SelectedIndex <= 0 ? null : ((IssueTypeWrapper)filterKindTypeComboBox.SelectedItem).Value
            };
            if (filterKindManualQueryCheckEdit.Checked)
            {
                ret.FetchType = WorkItemFetchType.ManualQuery;
                ret.ManualQuery = filterKindManualQueryComboBox.Text.Trim();
            }
            else if (filterKindStoredQueryCheckEdit.Checked)
            {
                ret.FetchType = WorkItemFetchType.StoredQuery;
                // Choosing the empty first entry gives a null stored query. No selected item at
                // all makes the Value access throw.
                ret.StoredQuery = ((StoredQueryWrapper)filterKindStoredQueryComboBox.SelectedItem).Value;
            }
            else if (filterKindIDsCheckEdit.Checked)
            {
                ret.FetchType = WorkItemFetchType.Identifiers;
                // The IDs text is turned into numbers by the link form's GetNumbers helper.
                ret.Identifiers = BugTrackerImportLinkForm.GetNumbers(filterKindIDsTextEdit.Text);
            }
            else if (filterKindTitleCheckEdit.Checked)
            {
                ret.FetchType = WorkItemFetchType.Title;
                ret.Title = filterKindTitleTextEdit.Text.Trim();
            }
            else
            {
                throw new Exception();
            }
            return ret;
        }

        /// <summary>
        /// Tries the index first, then the default, then falls back to no selection. -1 is accepted
        /// as a valid request to clear the selection.
        /// </summary>
        private static void intelligentSetCombBoxIndex(DevExpress.XtraEditors.ComboBoxEdit comboBox, int index, int defaultIndexIfApplicable = -1)
        {
            if (comboBox != null)
            {
                // Example with 3 items: index 1 selects 1. Index 5 with default 2 selects 2. Index
                // 5 with default 7 clears the selection, as does index 5 with the default of -1.
                if (index == -1 || (index >= 0 && index < comboBox.Properties.Items.Count))
                {
                    comboBox.SelectedIndex = index;
                }
                else if (defaultIndexIfApplicable == -1 || (defaultIndexIfApplicable >= 0 && defaultIndexIfApplicable < comboBox.Properties.Items.Count))
                {
                    comboBox.SelectedIndex = defaultIndexIfApplicable;
                }
                else
                {
                    comboBox.SelectedIndex = -1;
                }
            }
        }

        private void storeProjectSelection()
        {
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.projectComboBox.SelectedIndex", projectComboBox.SelectedIndex);
        }

        private void restoreProjectSelection()
        {
            // The current index is passed both as the fallback for a missing stored value and as
            // the fallback for a failed conversion, so a missing or bad entry leaves the selection
            // unchanged.
            projectComboBox.SelectedIndex = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.projectComboBox.SelectedIndex", projectComboBox.SelectedIndex), projectComboBox.SelectedIndex);
        }

        /// <summary>
        /// Saves the type as an index and the stored query by its text, so the query choice does
        /// not depend on its position in the list.
        /// </summary>
        private void storeQuerySelections()
        {
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTypeComboBox.SelectedIndex", filterKindTypeComboBox.SelectedIndex);
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryComboBox.Text", filterKindStoredQueryComboBox.Text);
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindManualQueryComboBox.Text", filterKindManualQueryComboBox.Text);
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindIDsTextEdit.Text", filterKindIDsTextEdit.Text);
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTitleTextEdit.Text", filterKindTitleTextEdit.Text);
            // Each editor adds its current text to its history before the history is saved, so the
            // value just used is included in what is stored.
            filterKindManualQueryComboBox.AddHistoryItem();
            filterKindTitleTextEdit.AddHistoryItem();
            filterKindIDsTextEdit.AddHistoryItem();
            filterKindManualQueryComboBox.SaveHistory();
            filterKindTitleTextEdit.SaveHistory();
            filterKindIDsTextEdit.SaveHistory();
            // Stores which filter option is checked. Together with the texts above, this lets
            // restoreQuerySelections rebuild the previous filter.
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindManualQueryCheckEdit.Checked", filterKindManualQueryCheckEdit.Checked);
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryCheckEdit.Checked", filterKindStoredQueryCheckEdit.Checked);
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindIDsCheckEdit.Checked", filterKindIDsCheckEdit.Checked);
            PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTitleCheckEdit.Checked", filterKindTitleCheckEdit.Checked);

        }
        #endregion
    }
}
