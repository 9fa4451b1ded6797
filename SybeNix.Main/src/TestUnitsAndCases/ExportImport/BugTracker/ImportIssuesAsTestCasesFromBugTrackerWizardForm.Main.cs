/*
 * Drives a wizard that fetches issues from a bug tracker and imports them as test cases, covering
 * page setup, the issue list, layout and font metrics, and form load and close. Each wizard page
 * has a before-display step, which can cancel the page change by failing, and an after-display
 * step. Each step runs once and is remembered in _inializedPagesBeforeDisplay or
 * _inializedPagesAfterDisplay. The must* flag properties drop a page from both sets, so its next
 * visit refetches its data. Next on the destination page jumps to the progress page and starts
 * coreProcess. Closing the form stores only the selections that were loaded during the session.
 */
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.TestUnitsAndCases.TestCases;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Main.AppHost;
using System.Windows.Forms.VisualStyles;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
    public partial class ImportIssuesAsTestCasesFromBugTrackerWizardForm : ExtendedFormBase
    {
        /// <summary>
        /// Before-display step of the issue selection page. It returns true without fetching when
        /// the list is current. Otherwise it fetches issues on a background worker and reports
        /// whether the fetch succeeded.
        /// </summary>
        bool checkRefillIssuesList()
        {
            if (mustRefillWorkItemList)
            {
                // The fetch parameters are read here on the UI thread, so the worker lambda only
                // uses this captured snapshot.
                WorkItemFetchInfos fi = generateFetchInfos();
                // Captured by the worker lambda; it is the only way a fetch failure reaches the
                // code after the progress dialog.
                Exception? error = null;

                BackgroundWorkerLongProgressGuiParameters parameters = new()
                {
                    Worker = (s, z) =>
                    {
                        // Every exception is caught and stored rather than thrown, so a failed
                        // fetch ends the worker normally and is reported below.
                        try
                        {
                            BackgroundWorkerLongProgress longProgress = (BackgroundWorkerLongProgress)s;
                            var l = ReadImportIssues(new IssuesForProjectInformation() { ProjectID = fi.Project.ValueAsInt, IssueIDs = fi.Identifiers, ManualQuery = fi.ManualQuery, StoredQuery = fi.StoredQuery, IssueType = fi.Type, SearchText = fi.Title, IncludeAttachments = true });

                            // The result travels as UserState and ProgressChanged casts it back to
                            // DorbevanIssue[], so ReadImportIssues must return an array of DorbevanIssue or
                            // that cast throws.
                            longProgress.ReportProgress(0, l);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                    },
                    ProgressChanged = (_, e) =>
                    {
                        // Runs in the ProgressChanged handler, and it replaces the whole tree with
                        // the fetched issues.
                        var workItems = (DorbevanIssue[])e.UserState!;
                        addIssuesToList(workItems);
                    },
                    Text = Resources.RetrievingIssues,
                    CancellationMode = ProgressCancellationMode.NotCancelable
                };

                // The body is empty because the constructor does the work; the error check below
                // only reflects the fetch if the worker has finished by the time this block is
                // left.
                using (new BackgroundWorkerLongProgressGui(parameters))
                {
                }

                UpdateUI();

                // On success the flag is cleared, so later visits to the page keep the current
                // list, including the user's check marks.
                if (error == null)
                {
                    mustRefillWorkItemList = false;
                    return true;
                }
                else
                {
                    // On failure the project page is marked for a reload before the error is
                    // shown. Returning false keeps this page uninitialized and makes
                    // wizardControl_SelectedPageChanging cancel the page change.
                    mustRefillProjectList = true;
                    NotifyImportSourceError(error);
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        private void addIssuesToList(IEnumerable<DorbevanIssue> workItems)
        {
            // Clearing first means a refetch replaces the old list instead of adding to it, so
            // nothing is duplicated.
            issuesTreeView.Nodes.Clear();

            foreach (DorbevanIssue wi in workItems)
            {
                addIssueToList(wi);
            }
        }

        private void addIssueToList(DorbevanIssue workItem)
        {
            // The cells hold ID, type, summary and state, and the issue itself goes in Tag for
            // buttonIssueDetails_Click. The node is appended at the root and checked, so every
            // fetched issue starts out selected.
            issuesTreeView.AppendNode(new object[] { DorbevanIssueExtensions.GetIssueIDIntelligent(workItem), workItem.Type, workItem.Summary, workItem.State }, null, workItem).Checked = true;
        }

        private void buttonIssueDetails_Click(object sender, EventArgs e)
        {
            // Only the first selected node is inspected, even when several are selected.
            var issue = (DorbevanIssue)issuesTreeView.SelectedNodes.FirstNode.Tag;

            using ObjectInspectorForm inspector = new(Resources.IssueDetails, issue);
            inspector.ShowDialog(this);
        }

        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            // Only root nodes are visited; this covers every issue because addIssueToList appends
            // each issue with no parent.
            foreach (TreeListNode n in issuesTreeView.Nodes)
            {
                n.Checked = true;
            }

            // Runs after the check states change, so the UI reflects the new selection.
            UpdateUI();
        }

        private void buttonSelectNone_Click(object sender, EventArgs e)
        {
            foreach (TreeListNode n in issuesTreeView.Nodes)
            {
                n.Checked = false;
            }

            UpdateUI();
        }

        private void buttonInvertSelection_Click(object sender, EventArgs e)
        {
            foreach (TreeListNode n in issuesTreeView.Nodes)
            {
                // Toggles each node on its own: with 3 issues where only the first is checked,
                // only the second and third are checked afterwards.
                n.Checked = !n.Checked;
            }

            UpdateUI();
        }

        /// <summary>
        /// Moves the designer-placed controls of each wizard page into table layouts, then wires
        /// the events that recompute font-dependent sizes.
        /// </summary>
        void InitializeBugImportLayout()
        {
            TablePanel layout = WizardPageLayout.CreateTable(welcomeWizardPage, true);

            WizardPageLayout.AddRow(layout, labelControl14);
            WizardPageLayout.AddRow(layout, serverInfoTextBox);
            FlowLayoutPanel bugTrackerActions = PresetLayout.Actions(
                "bugImportConfigurationActions",
                buttonConfigureBugTracker);

            WizardPageLayout.AddRow(layout, bugTrackerActions);
            WizardPageLayout.AlignActionsRight(bugTrackerActions);

            TablePanel projectLayout = WizardPageLayout.CreateTable(projectWizardPage, true);
            WizardPageLayout.AddRow(projectLayout, labelControl13);
            WizardPageLayout.AddRow(projectLayout, projectComboBox);

            TablePanel queryLayout = WizardPageLayout.CreateTable(queryWizardPage, true);

            // The array order is the top-to-bottom row order on the query page.
            foreach (Control control in new Control[] { labelControl2, filterKindTypeComboBox, labelControl3, filterKindStoredQueryCheckEdit, filterKindStoredQueryComboBox, filterKindManualQueryCheckEdit, filterKindManualQueryComboBox, filterKindIDsCheckEdit, filterKindIDsTextEdit, filterKindTitleCheckEdit, filterKindTitleTextEdit })
            {
                WizardPageLayout.AddRow(queryLayout, control);
            }

            bugImportIssuesTablePanel = WizardPageLayout.CreateTable(selectIssuesWizardPage);
            WizardPageLayout.AddRow(bugImportIssuesTablePanel, labelControl15);
            // The true argument is passed only for the issues tree and the quick style tree, the
            // rows that list data.
            WizardPageLayout.AddRow(bugImportIssuesTablePanel, issuesTreeView, true);

            TablePanel issueActionsRow = new()
            {
                Name = "bugImportIssueActionsRow",
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = Padding.Empty
            };
            // The first column takes the relative share and the second sizes to its content, so
            // the selection buttons sit on the left and the details button on the right.
            issueActionsRow.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100));
            issueActionsRow.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
            issueActionsRow.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
            WizardPageLayout.PlaceControl(
                issueActionsRow,
                PresetLayout.SelectionActions("bugImportIssueSelectionActions", buttonSelectAll, buttonSelectNone, buttonInvertSelection));
            FlowLayoutPanel detailActions = PresetLayout.Actions(
                "bugImportIssueDetailsActions",
                buttonIssueDetails);
            WizardPageLayout.PlaceControl(issueActionsRow, detailActions, 0, 1);
            WizardPageLayout.AlignActionsRight(detailActions);

            WizardPageLayout.AddRow(bugImportIssuesTablePanel, issueActionsRow);

            InitializeBugImportMappings();

            TablePanel destinationLayout = WizardPageLayout.CreateTable(destinationWizardPage, true);
            // The array order is the top-to-bottom row order on the destination page.
            foreach (Control control in new Control[] { labelControl5, labelControl7, parentTestSuitTextBox, labelControl8, testCasesNamePrefixTextBox, labelControl9, testCasesNameSuffixTextBox, importAttachmentsCheckEdit })
            {
                WizardPageLayout.AddRow(destinationLayout, control);
            }

            foreach (MyTextEdit t in new MyTextEdit[] { parentTestSuitTextBox, testCasesNamePrefixTextBox, testCasesNameSuffixTextBox })
            {
                // Content-based height is turned on for the three text boxes here, after they have
                // been added as rows.
                t.UseContentBasedHeight = true;
                t.Properties.AutoHeight = true;
            }

            TransferWizardLayout.Progress(progressWizardPage, progressBarMarquee, statusLabel);

            TransferWizardLayout.Error(errorOccurredWizardPage, errorTextMemoEdit, optionsButton);

            TransferWizardLayout.Success(successWizardPage, pictureBox1, labelSuccessCount);

            // 694 by 530 is the same default size passed to WizardOriginalSize.Load in the Load
            // handler.
            TransferWizardLayout.Initialize(
                this,
                panelControl2,
                wizardControl,
                serverInfoTextBox,
                typeof(ImportIssuesAsTestCasesFromBugTrackerWizardForm),
                new Size(694, 530),
                80,
                2);

            // Each of these events can change Font.Height or the DPI scale, so all four queue a
            // recomputation of the tab and tree sizes.
            FontChanged += (_, _) => QueueBugImportMetrics();
            DpiChanged += (_, _) => QueueBugImportMetrics();
            Shown += (_, _) => QueueBugImportMetrics();
            wizardControl.SelectedPageChanged += (_, _) => QueueBugImportMetrics();
        }

        /// <summary>
        /// Lays out the field-association page with source and destination tab controls side by
        /// side, and sets up the quick-row and attribute tab pages and the trees' row editors.
        /// </summary>
        void InitializeBugImportMappings()
        {
            TablePanel mappingLayout = WizardPageLayout.CreateTable(fieldAssociationsWizardPage, true);
            TablePanel listsLayout = new() { AutoSize = true, Dock = DockStyle.Top, Padding = Padding.Empty };
            // Two relative columns of 50 each split the width equally between the source and
            // destination tab controls.
            listsLayout.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50));
            listsLayout.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50));
            listsLayout.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1));
            WizardPageLayout.PlaceControl(listsLayout, sourceTabControl);
            WizardPageLayout.PlaceControl(listsLayout, destinationTabControl, 0, 1);
            WizardPageLayout.AddRow(mappingLayout, listsLayout);
            WizardPageLayout.AddRow(mappingLayout, PresetLayout.Actions("bugImportMappingActions", buttonConnect, buttonRemove, buttonSetStandardAssociations));
            // The group controls' captions are reused as plain labels, so the headings keep their
            // text while the associations tree and options panel sit directly in the table.
            WizardPageLayout.AddRow(mappingLayout, new LabelControl { Name = "bugImportAssociationsCaption", Text = groupControl1.Text });
            WizardPageLayout.AddRow(mappingLayout, associationsTreeView);
            WizardPageLayout.AddRow(mappingLayout, new LabelControl { Name = "bugImportOptionsCaption", Text = groupControl2.Text });
            WizardPageLayout.AddRow(mappingLayout, associationOptionsPanel);
            associationOptionsPanel.AutoSize = true;

            TablePanel associationOptionsLayout = WizardPageLayout.CreateTable(associationOptionsPanel);
            associationOptionsLayout.AutoSize = true;
            associationOptionsLayout.Dock = DockStyle.Top;
            foreach (MyCheckEdit c in new MyCheckEdit[] { associationsTrimWhiteSpacesCheckBox, associationsFormatHtmlMultiLineCheckBox, detectUrlsCheckBox, htmlEncodeTextCheckBox })
            {
                WizardPageLayout.AddRow(associationOptionsLayout, c);
            }

            TablePanel quickRowsLayout = WizardPageLayout.CreateTable(destinationQuickRowsTabPage);
            WizardPageLayout.AddRow(quickRowsLayout, myLabelControl8);
            WizardPageLayout.AddRow(quickRowsLayout, quickGroupFieldComboBox);
            WizardPageLayout.AddRow(quickRowsLayout, quickStyleFieldTreeListControl, true);
            TablePanel attributesLayout = WizardPageLayout.CreateTable(destinationAttributesTabPage, true);
            foreach (Control control in new Control[] { labelControl11, attributeNameComboBox, labelControl12, attributeTypeComboBox })
            {
                WizardPageLayout.AddRow(attributesLayout, control);
            }

            sourceTextTextEdit.Dock = DockStyle.Fill;
            sourceTabControl.MultiLine = destinationTabControl.MultiLine = DevExpress.Utils.DefaultBoolean.True;
            // Each tree gets a single memo editor shared by all of its columns. With
            // AutoNodeHeight on and wrapping off, multi-line values make taller rows, but long
            // lines are not wrapped.
            foreach (ExtendedTreeListControl tree in BugImportTrees())
            {
                tree.OptionsBehavior.AutoNodeHeight = true;
                tree.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
                tree.Appearance.Row.Options.UseTextOptions = true;
                RepositoryItemMemoEdit memo = new();
                tree.RepositoryItems.Add(memo);
                foreach (TreeListColumn column in tree.Columns)
                {
                    column.ColumnEdit = memo;
                }
            }

            tableLayoutPanel1.Dispose();
        }

        /// <summary>
        /// The trees whose fonts, row heights and editors are managed by this form; the setup loop
        /// and the metrics callback both use this list.
        /// </summary>
        ExtendedTreeListControl[] BugImportTrees()
        {
            return new[] { issuesTreeView, sourceFieldsTreeView, sourceMacrosTreeView, destinationFieldsTreeView, quickStyleFieldTreeListControl, associationsTreeView };
        }

        /// <summary>
        /// Merges bursts of font, DPI, shown and page-change events into one deferred pass that
        /// resizes the tab controls and trees.
        /// </summary>
        void QueueBugImportMetrics()
        {
            // BeginInvoke needs a window handle, so nothing is queued before the handle exists or
            // while the form is being disposed. A pass already pending also blocks another.
            if (_bugImportMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
            {
                return;
            }

            _bugImportMetricsQueued = true;
            BeginInvoke(() =>
            {
                // The flag is cleared before the work runs, so a font change raised during the
                // pass queues one more pass and is not lost.
                _bugImportMetricsQueued = false;
                if (IsDisposed || Disposing)
                {
                    return;
                }

                foreach (MyXtraTabControl tabs in new[] { sourceTabControl, destinationTabControl })
                {
                    // The height is whichever is larger, 250 logical pixels scaled to the display
                    // or eleven text lines. At 96 DPI with a Font.Height of 15 this is max(250,
                    // 165) = 250, and at 192 DPI it is 500.
                    tabs.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(250), Font.Height * 11));
                    tabs.AppearancePage.Header.Font = Font;
                    tabs.AppearancePage.Header.Options.UseFont = true;
                }

                associationsTreeView.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(150), Font.Height * 5));
                foreach (ExtendedTreeListControl tree in BugImportTrees())
                {
                    tree.Appearance.Row.Font = tree.Appearance.HeaderPanel.Font = Font;
                    tree.Font = tree.Appearance.Row.Font;
                    tree.Appearance.Row.Options.UseFont = tree.Appearance.HeaderPanel.Options.UseFont = true;
                    // The row height is one text line plus 6 logical pixels of padding; a
                    // Font.Height of 15 at 96 DPI gives 21.
                    tree.RowHeight = Font.Height + LogicalToDeviceUnits(6);
                }
            });
        }

        private void ImportIssuesFromBugTrackerWizardForm_Load(object sender, EventArgs e)
        {
            // At design time this skips all data loading and the persisted-state restore.
            if (!DesignModeHelper.IsDesignMode)
            {
                // The saved state is restored through the callback once the default size is in
                // place. CenterToParent runs after this, so it centers the restored size.
                WizardOriginalSize.Load(
                this,
                typeof(ImportIssuesAsTestCasesFromBugTrackerWizardForm),
                new Size(694, 530),
                () => Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(this));

                CenterToParent();
                InitiallyFillLists();
                FillItemToControls();
                UpdateUI();
            }
        }

        private void ImportIssuesAsTestCasesFromBugTrackerWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close is refused while the background worker is busy, and the form stays
            // open. A close for any other reason continues and stops the worker.
            if (e.CloseReason == CloseReason.UserClosing && progressBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
                return;
            }

            checkStopBackgroundWorker();

            Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(this);

            // Each store runs only when its values were loaded during this session, so a page that
            // was never opened does not overwrite its stored settings.
            if (_everRefilledBindingsLists)
            {
                storeBindingLists();
            }

            if (_hasInitializedProjectSelection)
            {
                storeProjectSelection();
            }

            if (_hasInitializedQuerySelection)
            {
                storeQuerySelections();
            }

            // Prefix and suffix are stored only once they have been restored into the text boxes,
            // that is, after the destination page was prepared.
            if (!mustRestorePrefixSuffix)
            {
                storePrefixSuffix();
            }
        }

        private void ImportIssuesAsTestCasesFromBugTrackerWizardForm_Shown(object sender, EventArgs e)
        {
            // Runs the before-display step for the welcome page, the page that is shown first.
            checkInitializeWizardPageBeforeDisplay(welcomeWizardPage);
        }

        /// <summary>
        /// These readers are virtual so a derived form can supply the macro names, fields and
        /// attributes instead of the project data.
        /// </summary>
        virtual protected string[] ReadImportMacroNames() => BugTrackerImportIntoTestCasesImportController.GetSourceMacroNames().ToArray();

        /// <summary>
        /// Uses the parent test unit's default quick style when a parent exists, and otherwise the
        /// current project's. Only fields of main type Search are kept, and a missing style gives
        /// an empty array.
        /// </summary>
        virtual protected QuickStyleField[] ReadImportQuickFields() => (_parentTestUnit == null ? ((IQuickStyleDefaultAware)MainHost.Current.CurrentProject).EffectiveDefaultQuickStyleForNewTestCases : ((IQuickStyleDefaultAware)_parentTestUnit).EffectiveDefaultQuickStyleForNewTestCases)?.Fields.Where((f) => f.FieldMainType == QuickStyleFieldMainType.Search).ToArray() ?? [];

        virtual protected QuickStyleField ReadImportQuickField(int id) => MainHost.Current.CurrentProject.QuickManager.GetQuickStyleFieldByID(id);

        /// <summary>
        /// Unlike ReadImportQuickFields, this returns null when no default attribute style is
        /// found.
        /// </summary>
        virtual protected AttributeStyleField[] ReadImportAttributeFields() => (new AttributeStyleDefaultController(MainHost.Current.CurrentProject).GetDefaultAttributeStyleForTestCases(_parentTestUnit))?.Fields.ToArray();

        virtual protected string[] ReadImportAttributeNames() => MainHost.Current.CurrentProject.AttributeManager.GetAllDistinctAttributeNames();

        private void wizardControl_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
        {
            // The after-display step runs before UpdateUI, so UpdateUI sees any state that step
            // fills in.
            checkInitializeWizardPageAfterDisplay(e.Page);
            UpdateUI();
        }

        private void wizardControl_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            // A failed before-display step cancels the change, so the wizard stays on the current
            // page and the step runs again on the next attempt.
            if (!checkInitializeWizardPageBeforeDisplay(e.Page))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Returns true only when it restored the values. A false result becomes the result of the
        /// destination page's before-display step.
        /// </summary>
        bool checkRestorePrefixSuffix()
        {
            if (mustRestorePrefixSuffix)
            {
                restorePrefixSuffix();
                mustRestorePrefixSuffix = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true whether or not a refill took place, so the field-association page is never
        /// blocked.
        /// </summary>
        bool checkRefillBindingListSources()
        {
            if (mustRefillBindingsLists)
            {
                refillBindingListSources();
                mustRefillBindingsLists = false;
                return true;
            }
            else
            {
                return true;
            }
        }

        private void wizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            // Next on the destination page is handled here, so the wizard's own navigation does
            // not run. The progress page is shown before the import starts.
            if ((object)e.Page == (object)destinationWizardPage)
            {
                e.Handled = true;

                wizardControl.SelectedPage = progressWizardPage;

                coreProcess();
            }
        }

        private void wizardControl_PrevClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            // Back from the error page returns to the destination page, so the user can change the
            // settings and run the import again.
            if ((object)e.Page == (object)errorOccurredWizardPage)
            {
                wizardControl.SelectedPage = destinationWizardPage;

                e.Handled = true;
            }
        }

        /// <summary>
        /// Setting any of these must* flags to true drops its page from both initialized sets, so
        /// both steps rerun on the next visit. Setting a flag to false leaves the sets unchanged.
        /// </summary>
        bool mustRefillProjectList
        {
            get => _mustRefillProjectList;
            set
            {
                _mustRefillProjectList = value;

                if (value)
                {
                    markWizardPageBeforeDisplayPageAsUnitialized(projectWizardPage);
                    markWizardPageAfterDisplayPageAsUnitialized(projectWizardPage);
                }
            }
        }

        bool mustRefillQueryList
        {
            get => _mustRefillQueryList;
            set
            {
                _mustRefillQueryList = value;

                if (value)
                {
                    markWizardPageBeforeDisplayPageAsUnitialized(queryWizardPage);
                    markWizardPageAfterDisplayPageAsUnitialized(queryWizardPage);
                }
            }
        }

        bool mustRestorePrefixSuffix
        {
            get => _mustRestorePrefixSuffix;
            set
            {
                _mustRestorePrefixSuffix = value;

                if (value)
                {
                    markWizardPageBeforeDisplayPageAsUnitialized(destinationWizardPage);
                    markWizardPageAfterDisplayPageAsUnitialized(destinationWizardPage);
                }
            }
        }

        bool mustRefillWorkItemList
        {
            get => _mustRefillWorkItemList;
            set
            {
                _mustRefillWorkItemList = value;

                if (value)
                {
                    markWizardPageBeforeDisplayPageAsUnitialized(selectIssuesWizardPage);
                    markWizardPageAfterDisplayPageAsUnitialized(selectIssuesWizardPage);
                }
            }
        }

        bool mustRefillBindingsLists
        {
            get => _mustRefillBindingsLists;
            set
            {
                _mustRefillBindingsLists = value;

                if (value)
                {
                    markWizardPageBeforeDisplayPageAsUnitialized(fieldAssociationsWizardPage);
                    markWizardPageAfterDisplayPageAsUnitialized(fieldAssociationsWizardPage);
                }
            }
        }

        void markWizardPageBeforeDisplayPageAsUnitialized(BaseWizardPage wizardPage)
        {
            _inializedPagesBeforeDisplay.Remove(wizardPage);
        }

        void markWizardPageAfterDisplayPageAsUnitialized(BaseWizardPage wizardPage)
        {
            _inializedPagesAfterDisplay.Remove(wizardPage);
        }

        /// <summary>
        /// Adds a page to the set only when its step succeeds, so a failed step is retried on the
        /// next visit. Already initialized pages return true without any work.
        /// </summary>
        bool checkInitializeWizardPageBeforeDisplay(BaseWizardPage wizardPage)
        {
            if (!_inializedPagesBeforeDisplay.Contains(wizardPage))
            {
                bool r = initializeWizardPageBeforeDisplay(wizardPage);

                if (r)
                {
                    _inializedPagesBeforeDisplay.Add(wizardPage);
                }

                return r;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The page is added to the set whatever its step does. The project and query flags set
        /// here later decide which selections FormClosing stores.
        /// </summary>
        void checkInitializeWizardPageAfterDisplay(BaseWizardPage wizardPage)
        {
            if (!_inializedPagesAfterDisplay.Contains(wizardPage))
            {
                initializeWizardPageAfterDisplay(wizardPage);

                if (wizardPage == projectWizardPage)
                {
                    _hasInitializedProjectSelection = true;
                }

                if (wizardPage == queryWizardPage )
                {
                    _hasInitializedQuerySelection = true;
                }

                _inializedPagesAfterDisplay.Add(wizardPage);
            }
        }

        /// <summary>
        /// Dispatches a page to its refill check. The progress, error and success pages need no
        /// preparation, and any other page throws.
        /// </summary>
        bool initializeWizardPageBeforeDisplay(BaseWizardPage wizardPage)
        {
            bool result = true;

            if (wizardPage == welcomeWizardPage)
            {
                result = checkRefillWelcomePage();
            }
            else if (wizardPage == projectWizardPage)
            {
                result = checkRefillProjectList();
            }
            else if (wizardPage == queryWizardPage)
            {
                result = checkRefillQueryList();
            }
            else if (wizardPage == selectIssuesWizardPage)
            {
                result = checkRefillIssuesList();
            }
            else if (wizardPage == fieldAssociationsWizardPage)
            {
                result = checkRefillBindingListSources();
            }
            else if (wizardPage == destinationWizardPage)
            {
                // The parent path is refreshed each time this step runs, and it stays empty when
                // there is no parent test unit.
                parentTestSuitTextBox.Text = DBObjectBase.IsNullOrEmpty(_parentTestUnit) ? string.Empty : _parentTestUnit!.VisualPath;
                result = checkRestorePrefixSuffix();
            }
            else if (!(wizardPage == progressWizardPage || wizardPage == errorOccurredWizardPage || wizardPage == successWizardPage))
            {
                throw new Exception();
            }

            return result;
        }


    }
}
