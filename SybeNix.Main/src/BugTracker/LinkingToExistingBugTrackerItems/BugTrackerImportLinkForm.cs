/*
 * Runs a two-step dialog that finds existing bug-tracker issues and links the ones the user
 * checks. The filter panel is filled from the tracker's capabilities, which are read once per
 * project scope and then cached, and it offers four mutually exclusive ways to search (manual
 * query, stored query, IDs, title text) plus an issue-type filter. Next fetches issues into the
 * checkable tree on the issues panel, and OK hands the checked issues to a link controller on a
 * background worker. Every filter edit sets _mustRefillWorkItemList, so Next refetches only after
 * a change. QueueLinkMinimum recomputes the window's minimum and maximum sizes for whichever panel
 * is showing.
 */
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Specialized;
using ExtendedControlsLibrary.General.Base;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using DevExpress.Utils.Layout;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using RadioButton = ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit;
using RepositoryRadioButton = DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;

using SybeNix.Main.BugTracker.Settings;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker;
using SybeNix.Main.AppHost;
using ExtBusiness = SybeNix.Runtime.Code.BusinessLogic;

using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.ThreadPooling;


namespace SybeNix.Main.BugTracker.LinkingToExistingBugTrackerItems;

// Public class
public partial class BugTrackerImportLinkForm : ExtendedFormBase
{       
    /// <summary>
    /// Set by Initialize and passed to every provider lookup and into the link information. Before
    /// Initialize runs it is null.
    /// </summary>
    private ExtBusiness.BugTracker.IBugTrackerAware      _bugTrackerAware = null;
    /// <summary>
    /// Null means the capabilities are not loaded yet: Initialize resets it, and it stays null when
    /// the read fails. UpdateUI then disables every filter option but keeps Next enabled, so
    /// clicking Next retries the read.
    /// </summary>
    private CapabilitiesResult      _capabilities = null;
    /// <summary>
    /// Built in InitializeLinkLayout over panelControl1. UpdateFilterCaptionWidth recomputes the
    /// width of its first (caption) column.
    /// </summary>
    private TablePanel              filterTablePanel;
    private TablePanel              issuesTablePanel;

    /// Public constructor
    public BugTrackerImportLinkForm()
    {
        // InitializeLinkLayout moves the designer-created controls into table panels, so the
        // controls must exist before it runs.
        InitializeComponent();
        InitializeLinkLayout();
    }

    /// <summary>
    /// Initialize the dialog
    /// </summary>
    public void Initialize(ExtBusiness.BugTracker.IBugTrackerAware bugTrackerAware)
    {
        // Resets the form for reuse. The refill flag forces a fresh issue fetch on the next Next.
        // Clearing the capabilities makes fillFilterPanel look them up again, from the cache or
        // from the tracker.
        _bugTrackerAware = bugTrackerAware;

        this._mustRefillWorkItemList = true;
        this._capabilities           = null;
        
        // Drops issues from a previous use so the issues panel cannot show stale nodes.
        this.issuesTreeView.Nodes.Clear();

        showFilterPanel();

        // A visible form gets no further Shown event, so it is refilled now. A hidden form is
        // filled by BugTrackerImportLinkForm_Shown.
        if (Visible)
            fillFilterPanel();
    }

    /// <summary>
    /// Initially fill all lists with the values they must contain
    /// </summary>
    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();
        // Every (re)initialisation of the lists starts on the filter step.
        showFilterPanel();
    }

    private void BugTrackerImportLinkForm_Load(object sender, EventArgs e)
    {
        // The designer hosts the form without a tracker, so none of the sizing or list filling
        // below runs at design time.
        if (ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            return; 

        UpdateLinkMetrics();
        // Default client size computed by the layout helper for this form, with 654×477 passed as
        // the base size. The same call is repeated in showIssuesPanel and QueueLinkMinimum.
        var defaultSize = SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceClientDevice(this, typeof(BugTrackerImportLinkForm), new Size(654, 477));
        var oldClientSize = ClientSize;
        // Clears any earlier minimum so that restoring the saved window state is not clamped by
        // it.
        MinimumSize = Size.Empty;
        WinFormsPersistanceHelper.RestoreState(this);
        // The saved state is detected only by the client size changing. With no saved state the
        // size stays as it was.
        var restored = ClientSize != oldClientSize;
        // The filter step starts short: the height is 277 logical units (277 px at 96 DPI, 554 px
        // at 192 DPI). A restored size keeps its saved values but is never narrower than the
        // default width or shorter than that 277-unit height.
        ClientSize = restored
            ? new Size(Math.Max(ClientSize.Width, defaultSize.Width), Math.Max(ClientSize.Height, LogicalToDeviceUnits(277)))
            : new Size(defaultSize.Width, LogicalToDeviceUnits(277));
        // Posts the minimum/maximum size calculation. In filter mode that calculation also pins
        // the height to the computed minimum.
        QueueLinkMinimum();
        CenterToParent();

        InitiallyFillLists();
        this.FillItemToControls();
        this.UpdateUI();
    }

    /// <summary>
    /// Switches to the filter step. Enter and Escape are rebound to Next and the filter step's
    /// Cancel, because the designer wires them to the issues step's OK and Cancel.
    /// </summary>
    private void showFilterPanel()
    {
        filterPanel.Dock = DockStyle.Fill;
        filterPanel.Visible = true;
        issuesPanel.Visible = false;

        this.AcceptButton = this.buttonNext;
        this.CancelButton = this.buttonCancel2;
        QueueLinkMinimum();

        this.UpdateUI();
    }

    /// <summary>
    /// Switches to the issues step and rebinds Enter and Escape to OK and Cancel.
    /// </summary>
    private void showIssuesPanel()
    {
        issuesPanel.Dock = DockStyle.Fill;
        issuesPanel.Visible = true;
        filterPanel.Visible = false;

        this.AcceptButton = this.buttonOK;
        this.CancelButton = this.buttonCancel;

        // The filter step pins MaximumSize height to its minimum, so it is cleared before
        // enlarging. Otherwise the new ClientSize would be clamped.
        this.MaximumSize = Size.Empty;
        var defaultSize = SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceClientDevice(this, typeof(BugTrackerImportLinkForm), new Size(654, 477));
        // Grows the window to at least the default size but never shrinks it. For example, a
        // 700×277 client with a 654×477 default becomes 700×477.
        ClientSize = new Size(Math.Max(ClientSize.Width, defaultSize.Width), Math.Max(ClientSize.Height, defaultSize.Height));
        this.MaximumSize = Size.Empty;
        QueueLinkMinimum();

        this.UpdateUI();
    }

    /// Make the GUI react on user actions
    public override void UpdateUI()
    {
        base.UpdateUI();

        // Recomputes enable states only for the panel that is visible.
        if (this.filterPanel.Visible)
        {
            // A filter option is usable only when the tracker reports the matching capability.
            // While capabilities are null, all four are disabled.
            filterKindManualQueryCheckEdit.Enabled = _capabilities?.CanGetIssuesByFreeQuery ?? false;
            filterKindStoredQueryCheckEdit.Enabled = _capabilities?.CanGetIssuesByStoredQuery ?? false;
            filterKindIDsCheckEdit.Enabled = _capabilities?.CanGetIssuesByIDs ?? false;
            filterKindTitleCheckEdit.Enabled = _capabilities?.CanGetIssuesSearchString ?? false;

            // An input box is enabled only when its radio option is both enabled and checked. The
            // radio group shares index 1, so at most one input is active.
            filterKindManualQueryComboBox.Enabled =
                filterKindManualQueryCheckEdit.Enabled &&
                filterKindManualQueryCheckEdit.Checked;

            filterKindStoredQueryComboBox.Enabled =
                filterKindStoredQueryCheckEdit.Enabled &&
                filterKindStoredQueryCheckEdit.Checked;

            filterKindIDsTextEdit.Enabled =
                filterKindIDsCheckEdit.Enabled &&
                filterKindIDsCheckEdit.Checked;

            filterKindTitleTextEdit.Enabled =
                filterKindTitleCheckEdit.Enabled &&
                filterKindTitleCheckEdit.Checked;

            // Null capabilities keep Next enabled so a click can retry the read. A stored query
            // needs an index above 0, because index 0 is the empty placeholder added by
            // fillFilterPanel. A manual query needs non-blank text. IDs must parse to at least one
            // entry. A title search is accepted even when empty. With no option active, Next is
            // disabled.
            if (_capabilities == null)
                buttonNext.Enabled = true;
            else if (filterKindStoredQueryComboBox.Enabled)
                buttonNext.Enabled = filterKindStoredQueryComboBox.SelectedIndex > 0;
            else if (filterKindManualQueryComboBox.Enabled)
                buttonNext.Enabled = filterKindManualQueryComboBox.Text.Trim().Length > 0;
            else if (filterKindIDsTextEdit.Enabled)
                buttonNext.Enabled = HasNumbers(filterKindIDsTextEdit.Text);
            else if (filterKindTitleTextEdit.Enabled)
                buttonNext.Enabled = true;
            else
                buttonNext.Enabled = false;
        }
        else if (issuesPanel.Visible)
        {
            // OK needs at least one checked issue. Details needs exactly one selected row, which
            // buttonIssueDetails_Click relies on when it reads FirstNode.
            buttonOK.Enabled = issuesTreeView.CheckedNodeCount > 0;
            buttonIssueDetails.Enabled = issuesTreeView.SelectedNodes.Count == 1;
            // Select All is offered only while some nodes are unchecked, and Select None only
            // while some are checked.
            buttonSelectAll.Enabled = issuesTreeView.TotalNodeCount > 0 && issuesTreeView.CheckedNodeCount < issuesTreeView.TotalNodeCount;
            buttonSelectNone.Enabled = issuesTreeView.TotalNodeCount > 0 && issuesTreeView.CheckedNodeCount > 0;
            buttonInvertSelection.Enabled = issuesTreeView.TotalNodeCount > 0;
        }
    }

    /// <summary>
    /// Turns the format exception from GetNumbers into false. For example, "5, 7-9" yields four
    /// entries and returns true; "," yields none and "1-2-3" throws, so both return false.
    /// </summary>
    private static bool HasNumbers(string text)
    {
        try
        {
            return GetNumbers(text).Length > 0;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// May throw when no tracker project ID is configured.
    /// </summary>
    private int getProjectID()
    {
        return ReadProjectId();
    }
    
    private void BugTrackerImportLinkForm_Shown(object sender, EventArgs e)
    {
        // Loads capabilities once the form is on screen, so the progress window has a visible
        // owner.
        fillFilterPanel();        
    }

    /// <summary>
    /// Advances from the filter step to the issues step.
    /// </summary>
    private void buttonNext_Click(object sender, EventArgs e)
    {
        // A failed earlier capability read is retried here, before validating the filter.
        if (_capabilities == null)
            fillFilterPanel();

        UpdateUI();

        // Stops when capabilities are still missing or the refreshed filter is not valid.
        if (_capabilities == null || !buttonNext.Enabled)
            return;

        // Fetches issues only if a filter changed. A failed fetch leaves the flag set, so the
        // method returns and the filter step stays visible.
        checkRefillIssuesList();

        if (_mustRefillWorkItemList)
            return;

        showIssuesPanel();
        // Selections and history are persisted only after a successful switch.
        storeQuerySelections();
    }

    /// <summary>
    /// Loads the tracker capabilities and configures the filter step from them.
    /// </summary>
    private void fillFilterPanel()
    {
        Exception error = null;
        var projectId = getProjectID();
        // The key is scoped by project ID, or, for Azure DevOps where the ID is 0, by the web
        // service URL and Azure project ID. GetTrackerCapabilitiesCacheScope builds that scope.
        var cacheKey = MemCacheHelper.MakeKey(GetTrackerCapabilitiesCacheScope(projectId));
        _capabilities = ReadCachedCapabilities(cacheKey);

        if (_capabilities == null)
        {
            var progressData = new BackgroundWorkerLongProgressGuiParameters
            {
                Worker = (object a, DoWorkEventArgs b)=>
                {
                    try
                    {
                        _capabilities = ReadCapabilities(projectId);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        LogCentral.Current.Warn(ex, @"Bugtracker workflow failed.");
                    }
                },
                Text = Resources.RetrievingData,
                CancellationMode = ProgressCancellationMode.NotCancelable
            };
            // The progress window is created and disposed with an empty body. The lines after it
            // read error and _capabilities as set by the worker.
            using (new BackgroundWorkerLongProgressGui(progressData))
            {
            }

            // Only a successful, non-null read is cached, so failures are retried on the next
            // call.
            if (error == null && _capabilities != null)
                StoreCachedCapabilities(cacheKey, _capabilities);
        }

        // On failure the method returns with _capabilities null, so Next stays enabled for a
        // retry.
        if (error != null)
        {
            NotifyTrackerError(error);
            return;
        }
        
        // A null result from the tracker becomes an empty default object, so the code below can
        // dereference it.
        if (_capabilities == null)
            _capabilities = new CapabilitiesResult();

        UpdateUI();

        filterKindTypeComboBox.Properties.Items.Clear();
        // Index 0 is the "all types" entry with a null value. generatePartialFetchInfos maps any
        // index of 0 or below to no type filter.
        filterKindTypeComboBox.Properties.Items.Add(new IssueTypeWrapper(Resources.AllTypes, null));

        if (_capabilities.IssueTypes == null)
            filterKindTypeComboBox.Enabled = false;
        else
        {
            filterKindTypeComboBox.Enabled = true;
            foreach (var item in _capabilities.IssueTypes)
                filterKindTypeComboBox.Properties.Items.Add(new IssueTypeWrapper(item.Name, item.Value));
        }

        filterKindStoredQueryComboBox.Properties.Items.Clear();
        // The placeholder at index 0 has an empty name and a null value. UpdateUI never accepts it
        // as a selection.
        filterKindStoredQueryComboBox.Properties.Items.Add(new StoredQueryWrapper(String.Empty, null));

        if (_capabilities.StoredQueries == null)
            filterKindStoredQueryComboBox.Enabled = false;
        else
        {
            filterKindStoredQueryComboBox.Enabled = true;
            foreach (var item in _capabilities.StoredQueries)
                filterKindStoredQueryComboBox.Properties.Items.Add(new StoredQueryWrapper(item.Name, item.Value));
        }

        // Any trailing colons are removed, then one is added for the label only. "Work item
        // type::" becomes the label "Work item type:" and the column caption "Work item type".
        if (!String.IsNullOrEmpty(_capabilities.IssueTypesLabel))
        {
            this.labelControl2.Text = _capabilities.IssueTypesLabel.TrimEnd(':') + ":";
            this.treeListColumnType.Caption = _capabilities.IssueTypesLabel.TrimEnd(':');
        }

        // The input-box states set here are recalculated by the UpdateUI call at the end from the
        // checked state of each option.
        filterKindManualQueryCheckEdit.Enabled = _capabilities.CanGetIssuesByFreeQuery;
        filterKindManualQueryComboBox.Enabled = _capabilities.CanGetIssuesByFreeQuery;
        filterKindStoredQueryCheckEdit.Enabled = _capabilities.CanGetIssuesByStoredQuery;
        filterKindStoredQueryComboBox.Enabled = _capabilities.CanGetIssuesByStoredQuery;
        filterKindIDsCheckEdit.Enabled = _capabilities.CanGetIssuesByIDs;
        filterKindIDsTextEdit.Enabled = _capabilities.CanGetIssuesByIDs;
        filterKindTitleCheckEdit.Enabled = _capabilities.CanGetIssuesSearchString;
        filterKindTitleTextEdit.Enabled = _capabilities.CanGetIssuesSearchString;

        // Restoring must follow the item fills above, because saved indices and stored-query
        // values are resolved against those lists.
        restoreQuerySelections();
        UpdateUI();
    }

    /// <summary>
    /// Starts true and is set again by every filter change. It is cleared only after a successful
    /// fetch in checkRefillIssuesList.
    /// </summary>
    private bool _mustRefillWorkItemList = true;
    /// <summary>
    /// The ratio between the caption label's device width and the caption column's width value,
    /// computed once per DPI in UpdateFilterCaptionWidth.
    /// </summary>
    private double _filterColumnFactor = 1;

    /// <summary>
    /// The designer wires this handler to filterKindManualQueryComboBox.SelectedIndexChanged.
    /// </summary>
    private void filterKindSavedQueryComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    /// <summary>
    /// This and the other filter handlers below mark the fetched list stale and refresh Next's
    /// enabled state.
    /// </summary>
    private void filterKindTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    private void filterKindManualQueryCheckEdit_CheckedChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    private void filterKindIDsCheckEdit_CheckedChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    private void filterKindIDsTextEdit_SelectedIndexChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    private void filterKindTitleCheckEdit_CheckedChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    private void filterKindTitleTextEdit_SelectedIndexChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    private void filterKindTitleTextEdit_TextChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    /// <summary>
    /// Fires on each keystroke, so Next re-validates the ID list while the user types.
    /// </summary>
    private void filterKindIDsTextEdit_TextChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    private void filterKindManualQueryComboBox_TextChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    private void filterKindStoredQueryCheckEdit_CheckedChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    private void filterKindStoredQueryComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    private void filterKindStoredQueryComboBox_TextChanged(object sender, EventArgs e)
    {
        this._mustRefillWorkItemList = true;
        UpdateUI();
    }

    /// <summary>
    /// Rebuilds the designer layout into table panels and hooks the events that keep the window's
    /// size limits current.
    /// </summary>
    private void InitializeLinkLayout()
    {
        filterPanel.Dock = issuesPanel.Dock = DockStyle.Fill;
        // The caption column starts at an absolute 180 and the editor column is relative.
        // UpdateFilterCaptionWidth later replaces the 180.
        filterTablePanel = BugTrackerSettingsLayout.Content(panelControl1, "bugLinkFilterTablePanel", stretchRows: true);
        filterTablePanel.Padding = new Padding(16, 0, 16, 0);
        filterTablePanel.Columns.Clear();
        filterTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 180));
        filterTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 67));
        // The type row gets 18 units of bottom spacing, which sets it apart from the four search
        // options that follow with 6 each.
        BugTrackerSettingsLayout.Field(filterTablePanel, labelControl2, filterKindTypeComboBox, 18);
        BugTrackerSettingsLayout.Row(filterTablePanel, labelControl3, stretchRow: false, bottomSpacing: 6);
        // labelControl3 is a heading row spanning both columns.
        filterTablePanel.SetColumnSpan(labelControl3, 2);
        BugTrackerSettingsLayout.Field(filterTablePanel, filterKindManualQueryCheckEdit, filterKindManualQueryComboBox, 6);
        BugTrackerSettingsLayout.Field(filterTablePanel, filterKindStoredQueryCheckEdit, filterKindStoredQueryComboBox, 6);
        BugTrackerSettingsLayout.Field(filterTablePanel, filterKindIDsCheckEdit, filterKindIDsTextEdit, 6);
        BugTrackerSettingsLayout.Field(filterTablePanel, filterKindTitleCheckEdit, filterKindTitleTextEdit, 6);
        // Lets long option captions wrap instead of being clipped.
        foreach (var radioButton in new[]
                 {
                     filterKindStoredQueryCheckEdit,
                     filterKindManualQueryCheckEdit,
                     filterKindIDsCheckEdit,
                     filterKindTitleCheckEdit
                 })
        {
            radioButton.Properties.AutoWidth = true;
            radioButton.Properties.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
        }

        // Caption text or font changes alter the measured caption width, so the size limits are
        // recalculated.
        foreach (var control in new Control[]
                 {
                     labelControl2,
                     filterKindManualQueryCheckEdit,
                     filterKindStoredQueryCheckEdit,
                     filterKindIDsCheckEdit,
                     filterKindTitleCheckEdit
                 })
        {
            control.TextChanged += (_, _) => QueueLinkMinimum();
            control.FontChanged += (_, _) => QueueLinkMinimum();
        }

        issuesTablePanel = BugTrackerSettingsLayout.Content(myPanelControl1, "bugLinkIssuesTablePanel", stretchRows: false);
        BugTrackerSettingsLayout.Row(issuesTablePanel, labelControl15, stretchRow: false, bottomSpacing: 10);
        BugTrackerSettingsLayout.Row(issuesTablePanel, issuesTreeView, stretchRow: true, bottomSpacing: 10);
        BugTrackerSettingsLayout.Row(issuesTablePanel, DialogTableLayout.CreateSelectionActions("bugLinkSelectionActions",
            buttonSelectAll, buttonSelectNone, buttonInvertSelection, buttonIssueDetails), stretchRow: false, bottomSpacing: 10);
        // Overrides the designer's settings so the columns fill the tree's width and rows can
        // grow.
        issuesTreeView.OptionsView.AutoWidth = true;
        issuesTreeView.OptionsBehavior.ResizeNodes = true;
        BugTrackerWorkflowLayout.Footer(this, formBottomPanel1, buttonNext, buttonCancel2, typeof(BugTrackerImportLinkForm));
        BugTrackerWorkflowLayout.Footer(this, formBottomPanel2, buttonOK, buttonCancel, typeof(BugTrackerImportLinkForm));
        // Lets both Cancel buttons close the dialog without validating the focused editor first.
        buttonCancel.CausesValidation = buttonCancel2.CausesValidation = false;

        // Any change in footer, table or button size can change the required minimum, so each one
        // queues a recalculation.
        foreach (var control in new Control[] { buttonNext, buttonCancel2, buttonOK, buttonCancel,
                                                formBottomPanel1, formBottomPanel2, filterTablePanel,
                                                issuesTablePanel, buttonSelectAll.Parent })
        {
            control.SizeChanged += (_, _) => QueueLinkMinimum();
        }
        FontChanged += (_, _) => { UpdateFilterCaptionWidth(); QueueLinkMinimum(); };

        // Makes the form resizable. In filter mode QueueLinkMinimum then pins the height.
        FormBorderStyle = FormBorderStyle.Sizable;
        UpdateLinkMetrics();
    }

    /// <summary>
    /// Converts the logical paddings and column widths to device pixels at the current DPI. It is
    /// called from the constructor, Load and OnDpiChanged.
    /// </summary>
    private void UpdateLinkMetrics()
    {
        MaximumSize = Size.Empty;
        // At 192 DPI pad is 32 and rowGap is 36, giving labelControl2 a top margin of 32 + 6 = 38
        // px.
        var pad = LogicalToDeviceUnits(16);
        var rowGap = LogicalToDeviceUnits(18);
        filterTablePanel.Padding = new Padding(pad, 0, pad, 0);
        labelControl2.Margin = new Padding(0, pad + LogicalToDeviceUnits(3), LogicalToDeviceUnits(12), rowGap);
        filterKindTypeComboBox.Margin = new Padding(0, pad, 0, rowGap);
        filterKindTitleCheckEdit.Margin = new Padding(0, LogicalToDeviceUnits(3), LogicalToDeviceUnits(12), pad);
        filterKindTitleTextEdit.Margin = new Padding(0, 0, 0, pad);
        // Tree column widths double at 192 DPI, for example the title column goes from 295 to 590
        // px. Every column keeps at least 50 logical units.
        treeListColumnID.Width = LogicalToDeviceUnits(126);
        treeListColumnType.Width = LogicalToDeviceUnits(107);
        treeListColumnTitle.Width = LogicalToDeviceUnits(295);
        treeListColumnState.Width = LogicalToDeviceUnits(100);
        foreach (var column in new[] { treeListColumnID, treeListColumnType,
                                       treeListColumnTitle, treeListColumnState })
            column.MinWidth = LogicalToDeviceUnits(50);
        UpdateFilterCaptionWidth();
        QueueLinkMinimum();
    }

    /// <summary>
    /// Sizes the caption column to fit the widest caption on one line.
    /// </summary>
    private void UpdateFilterCaptionWidth()
    {
        var controls = new Control[] { labelControl2, filterKindManualQueryCheckEdit,
                                       filterKindStoredQueryCheckEdit, filterKindIDsCheckEdit,
                                       filterKindTitleCheckEdit };
        // CheckEdit captions get 24 extra logical units for their glyph. The maximum is then
        // increased by labelControl2's horizontal margin (12 logical units on the right).
        _filterCaptionWidth = controls.Max(c => TextRenderer.MeasureText(c.Text, c.Font, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix).Width
            + (c is CheckEdit ? LogicalToDeviceUnits(24) : 0))
            + labelControl2.Margin.Horizontal;
        var captionColumn = filterTablePanel.Columns[0];
        // The factor is measured only once per DPI, and only when the panel has a handle and the
        // label has a real width. A ratio outside 0.5–4 is treated as unreliable and 1 is used
        // instead.
        if (_filterColumnDpi != DeviceDpi && filterTablePanel.IsHandleCreated
            && labelControl2.Visible && labelControl2.Width > 1 && captionColumn.Width > 0)
        {
            var factor = (labelControl2.Width + labelControl2.Margin.Horizontal) / captionColumn.Width;
            _filterColumnFactor = factor >= 0.5F && factor <= 4 ? factor : 1;
            _filterColumnDpi = DeviceDpi;
        }
        // For example, a 162 px caption with a factor of 1.5 gives a column width of 108.
        var width = (float)(_filterCaptionWidth / _filterColumnFactor);
        // Changes under 0.1 are skipped, so repeated calls from QueueLinkMinimum do not keep
        // reassigning the column.
        if (Math.Abs(captionColumn.Width - width) > 0.1F)
            captionColumn.Width = width;
    }

    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        base.OnDpiChanged(e);
        // The margins and widths are in device units, so they are recomputed for the new DPI.
        UpdateLinkMetrics();
    }

    /// <summary>
    /// Links the checked issues and closes the dialog on success.
    /// </summary>
    private void buttonOK_Click(object s, EventArgs args)
    {
        UpdateUI();

        if (!this.issuesPanel.Visible || !buttonOK.Enabled)
        {
            // The designer gives buttonOK DialogResult.OK, so None is needed to keep the dialog
            // open when the click is invalid.
            this.DialogResult = DialogResult.None;
            return;
        }

        Exception error = null;
        // The link information is built on the UI thread, because it reads the tree view's checked
        // nodes.
        var bugTrackerCommunicationData = this.buildInfo();
        var progressData = new BackgroundWorkerLongProgressGuiParameters
        {
            OwnerForm = this,
            Worker = (sender, _) =>
            {
                try
                {
                    // The progress framework passes its worker as the sender. LinkIssues needs it
                    // to create a cancelable token.
                    var worker = (BackgroundWorkerLongProgress) sender;
                    LinkIssues(bugTrackerCommunicationData, worker);
                }
                catch (Exception ex)
                {
                    error = ex;
                    LogCentral.Current.Warn(ex, @"Bugtracker workflow failed.");
                }
            },
            Text = Resources.Linking,
            CancellationMode = ProgressCancellationMode.NotCancelable
        };
        using (new BackgroundWorkerLongProgressGui(progressData))
            ; 

        if (error == null)
            this.DialogResult = DialogResult.OK;
        else
        {
            NotifyTrackerError(error);
            // After a failed link the dialog stays open, so the user can retry or cancel.
            this.DialogResult = DialogResult.None;
        }
    }


    /// <summary>
    /// Bundles the tracker context, the checked issues and the project ID for LinkIssues.
    /// getProjectID can throw here.
    /// </summary>
    private BugTrackerImportLinkInformation buildInfo()
    {
        return new BugTrackerImportLinkInformation
        {
            BugTrackerAware = _bugTrackerAware,
            Issues          = getIssues(),
            DorbevanProjectID    = getProjectID()
        };
    }

    private DorbevanIssue[] getIssues()
    {
        // Each node's Tag holds the issue attached in addIssueToList.
        return issuesTreeView.CheckedNodes.Select(item => (DorbevanIssue)item.Tag).ToArray();
    }

    /// <summary>
    /// The two flags merge repeated requests into one posted pass. A request that arrives during a
    /// pass causes exactly one more pass.
    /// </summary>
    private bool _linkMinimumQueued = false;
    private bool _linkMinimumAgain = false;

    private void QueueLinkMinimum()
    {
        // BeginInvoke needs a window handle. Calls made before the handle exists are dropped, and
        // Load queues a pass later.
        if (!IsHandleCreated || IsDisposed || Disposing)
            return;

        if (_linkMinimumQueued)
        {
            _linkMinimumAgain = true;
            return;
        }

        _linkMinimumQueued = true;
        BeginInvoke(new Action(() =>
        {
            // Cleared at the start, so only requests raised while this pass runs, such as the
            // SizeChanged events it triggers itself, cause a rerun.
            _linkMinimumAgain = false;
            try
            {
                if (IsDisposed || Disposing)
                    return;
                var defaultSize = SybeNix.Main.Helper.Layout.DialogTableLayout.ResourceClientDevice(this, typeof(BugTrackerImportLinkForm), new Size(654, 477));
                // The border and caption size are added to the client sizes, because MinimumSize
                // and MaximumSize apply to the whole window.
                var chrome = Size - ClientSize;
                var height = defaultSize.Height;
                var width = defaultSize.Width;
                if (issuesPanel.Visible)
                {
                    // Issues mode reserves room for the header plus four rows. At a font height of
                    // 17 and RowHeight 20, rowHeight is 23 and the table needs 92 plus the header
                    // height.
                    var rowHeight = Math.Max(issuesTreeView.RowHeight, issuesTreeView.Font.Height + LogicalToDeviceUnits(6));
                    var issueTableHeight = rowHeight * 4 + Math.Max(issuesTreeView.ColumnPanelRowHeight, rowHeight);
                    height = labelControl15.Height + issueTableHeight + (buttonSelectAll.Parent?.Height ?? buttonSelectAll.Height) +
                        LogicalToDeviceUnits(30) + issuesTablePanel.Padding.Vertical + formBottomPanel2.Height;
                }
                else
                {
                    // Filter mode is sized to the actual table height. Its width leaves 200
                    // logical units for the editors beside the widest caption.
                    UpdateFilterCaptionWidth();
                    height = filterTablePanel.Height + formBottomPanel1.Height;
                    width = Math.Max(width, _filterCaptionWidth + LogicalToDeviceUnits(200) + filterTablePanel.Padding.Horizontal);
                }
                // The footer buttons must fit, so the wider of content and footer wins.
                var footerWidth = BugTrackerWorkflowLayout.FooterWidth(issuesPanel.Visible ? formBottomPanel2 : formBottomPanel1);
                var minimum = new Size(Math.Max(width, footerWidth) + chrome.Width,
                    height + chrome.Height);
                // A maximum left over from filter mode would stop the issues step from growing,
                // and a maximum below the new minimum would conflict with it, so either case
                // clears it.
                if (MaximumSize != Size.Empty && (issuesPanel.Visible
                    || minimum.Height > MaximumSize.Height || minimum.Width > MaximumSize.Width))
                    MaximumSize = Size.Empty;
                if (MinimumSize != minimum)
                    MinimumSize = minimum;
                // In filter mode the height is fixed at the minimum, while the width may grow up
                // to the system's largest tracking width.
                if (!issuesPanel.Visible)
                {
                    var maximum = new Size(Math.Max(minimum.Width, SystemInformation.MaxWindowTrackSize.Width), minimum.Height);
                    if (MaximumSize != maximum) MaximumSize = maximum;
                    if (Height != minimum.Height) Height = minimum.Height;
                }
            }
            finally { _linkMinimumQueued = false; if (_linkMinimumAgain) QueueLinkMinimum(); }
        }));
    }

    /// <summary>
    /// Saves the filter state. The key strings must match those read by restoreQuerySelections and
    /// RestoreStoredQuerySelection.
    /// </summary>
    private void storeQuerySelections()
    {
        PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTypeComboBox.SelectedIndex", filterKindTypeComboBox.SelectedIndex);

        PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryComboBox.Text", filterKindStoredQueryComboBox.Text);
        PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryComboBox.SelectedIndex", filterKindStoredQueryComboBox.SelectedIndex);
        // The stored query is saved by value as well as by text and index, so it can still be
        // found after the tracker's list order changes.
        PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryComboBox.Value", (filterKindStoredQueryComboBox.SelectedItem as StoredQueryWrapper)?.Value);
        PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryCheckEdit.Checked", filterKindStoredQueryCheckEdit.Checked);

        PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindManualQueryComboBox.Text", filterKindManualQueryComboBox.Text);
        PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindIDsTextEdit.Text", filterKindIDsTextEdit.Text);
        PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTitleTextEdit.Text", filterKindTitleTextEdit.Text);
        // The current texts are added to the history combo boxes' history lists before those lists
        // are saved.
        filterKindManualQueryComboBox.AddHistoryItem();
        filterKindTitleTextEdit.AddHistoryItem();
        filterKindIDsTextEdit.AddHistoryItem();
        filterKindManualQueryComboBox.SaveHistory();
        filterKindTitleTextEdit.SaveHistory();
        filterKindIDsTextEdit.SaveHistory();

        PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindManualQueryCheckEdit.Checked", filterKindManualQueryCheckEdit.Checked);
        PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindIDsCheckEdit.Checked", filterKindIDsCheckEdit.Checked);
        PersistanceHelper.SaveValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTitleCheckEdit.Checked", filterKindTitleCheckEdit.Checked);
    }

    /// <summary>
    /// Restores the saved filter. Each read falls back to the control's current value when nothing
    /// is saved.
    /// </summary>
    private void restoreQuerySelections()
    {
        filterKindTypeComboBox.SelectedIndex = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTypeComboBox.SelectedIndex", filterKindTypeComboBox.SelectedIndex), filterKindTypeComboBox.SelectedIndex);
        // A missing or negative saved index falls back to the "all types" entry.
        if (filterKindTypeComboBox.SelectedIndex < 0 && filterKindTypeComboBox.Properties.Items.Count > 0)
            filterKindTypeComboBox.SelectedIndex = 0;

        filterKindStoredQueryComboBox.SelectedIndex = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryComboBox.SelectedIndex", filterKindStoredQueryComboBox.SelectedIndex), filterKindStoredQueryComboBox.SelectedIndex);
        filterKindManualQueryComboBox.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindManualQueryComboBox.Text", filterKindManualQueryComboBox.Text.Trim()), filterKindManualQueryComboBox.Text.Trim())!;
        filterKindIDsTextEdit.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindIDsTextEdit.Text", filterKindIDsTextEdit.Text.Trim()), filterKindIDsTextEdit.Text.Trim())!;
        filterKindTitleTextEdit.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTitleTextEdit.Text", filterKindTitleTextEdit.Text.Trim()), filterKindTitleTextEdit.Text.Trim())!;

        filterKindManualQueryComboBox.LoadHistory();
        filterKindTitleTextEdit.LoadHistory();
        filterKindIDsTextEdit.LoadHistory();

        // Setting one radio option checked unchecks the others in its group. The stored-query
        // option is restored last, in RestoreStoredQuerySelection.
        this.filterKindManualQueryCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindManualQueryCheckEdit.Checked", filterKindManualQueryCheckEdit.Checked), filterKindManualQueryCheckEdit.Checked);
        this.filterKindIDsCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindIDsCheckEdit.Checked", filterKindIDsCheckEdit.Checked), filterKindIDsCheckEdit.Checked);
        this.filterKindTitleCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindTitleCheckEdit.Checked", filterKindTitleCheckEdit.Checked), filterKindTitleCheckEdit.Checked);

        RestoreStoredQuerySelection();
    }

    /// <summary>
    /// Reselects the saved stored query by value, or by text when no value was saved. The empty
    /// placeholder never matches, because both checks need a non-empty saved string. With no match,
    /// the index restored earlier remains.
    /// </summary>
    private void RestoreStoredQuerySelection()
    {
        var savedValue = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryComboBox.Value", string.Empty));
        var savedText = ConvertHelper.ToString(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryComboBox.Text", string.Empty));
        foreach (StoredQueryWrapper item in filterKindStoredQueryComboBox.Properties.Items)
        {
            if ((!String.IsNullOrEmpty(savedValue) && item.Value == savedValue)
                || (String.IsNullOrEmpty(savedValue) && !String.IsNullOrEmpty(savedText) &&
                    item.ToString() == savedText))
            {
                filterKindStoredQueryComboBox.SelectedItem = item;
                break;
            }
        }

        this.filterKindStoredQueryCheckEdit.Checked = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("ImportIssuesAsTestCasesFromBugTrackerWizardForm.filterKindStoredQueryCheckEdit.Checked", filterKindStoredQueryCheckEdit.Checked));
    }

    /// <summary>
    /// Selections are saved only when capabilities were loaded. Otherwise the unfilled lists would
    /// overwrite the saved values with empty ones.
    /// </summary>
    private void BugTrackerImportLinkForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (_capabilities != null)
            storeQuerySelections();
        WinFormsPersistanceHelper.SaveState(this);
    }

    /// <summary>
    /// Builds the fetch parameters from the filter step's current state.
    /// </summary>
    private ImportIssuesAsTestCasesFromBugTrackerWizardForm.WorkItemFetchInfos generatePartialFetchInfos()
    {
        var fi = new ImportIssuesAsTestCasesFromBugTrackerWizardForm.WorkItemFetchInfos
        {
            Type = filterKindTypeComboBox.SelectedIndex <= 0 ? null : ((IssueTypeWrapper)filterKindTypeComboBox.SelectedItem).Value
        };

        // The first checked option decides the fetch type. The stored-query cast relies on
        // UpdateUI having required an index above 0 before Next could be clicked.
        if (filterKindManualQueryCheckEdit.Checked)
        {
            fi.FetchType = ImportIssuesAsTestCasesFromBugTrackerWizardForm.WorkItemFetchType.ManualQuery;
            fi.ManualQuery = filterKindManualQueryComboBox.Text.Trim();
        }
        else if (filterKindStoredQueryCheckEdit.Checked)
        {
            fi.FetchType = ImportIssuesAsTestCasesFromBugTrackerWizardForm.WorkItemFetchType.StoredQuery;
            fi.StoredQuery = ((StoredQueryWrapper)filterKindStoredQueryComboBox.SelectedItem).Value;
        }
        else if (filterKindIDsCheckEdit.Checked)
        {
            fi.FetchType = ImportIssuesAsTestCasesFromBugTrackerWizardForm.WorkItemFetchType.Identifiers;
            fi.Identifiers = GetNumbers(filterKindIDsTextEdit.Text);
        }
        else if (filterKindTitleCheckEdit.Checked)
        {
            fi.FetchType = ImportIssuesAsTestCasesFromBugTrackerWizardForm.WorkItemFetchType.Title;
            fi.Title = filterKindTitleTextEdit.Text.Trim();
        }
        else
        {
            // Reached only if no option is checked. UpdateUI disables Next in that case.
            throw new Exception();
        }

        return fi;
    }


    /// <summary>
    /// Parses comma-separated IDs and dash ranges into strings. "3-5, 8" gives "3", "4", "5", " 8"
    /// (the space stays, because pieces are not trimmed), and "-7" gives "7".
    /// </summary>
    internal static string[] GetNumbers(string text)
    {
        var result = new List<string>();

        if (!string.IsNullOrEmpty(text))
        {
            foreach (var item in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] rangeSplittedItem = item.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                // Pieces such as "1-2-3" throw, and HasNumbers turns that into false.
                if (rangeSplittedItem.Length > 2)
                    throw new Exception(Resources.NumberRanges);

                if (rangeSplittedItem.Length == 1)
                {
                    var rangeString = rangeSplittedItem[0];
                    // Single pieces are kept as typed, without any numeric check.
                    result.Add(rangeString);
                }
                else if (rangeSplittedItem.Length == 2)
                {
                    int minValue = ConvertHelper.ToInt32(rangeSplittedItem[0]);
                    int maxValue = ConvertHelper.ToInt32(rangeSplittedItem[1]);
                    // A range is expanded inclusively only if its lower bound converts to a
                    // non-zero number and the upper bound is larger. "5-3" or "x-4" is kept as the
                    // original piece.
                    if (minValue != 0 && maxValue > minValue)
                        for (int i = minValue; i <= maxValue; ++i)
                            result.Add(i.ToString(CultureInfo.InvariantCulture));
                    else
                        result.Add(item);
                }
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Fetches issues for the current filter, but only when a filter changed since the last
    /// successful fetch.
    /// </summary>
    private void checkRefillIssuesList()
    {
        if (!this._mustRefillWorkItemList)
            return;

        // Built on the UI thread, because the worker must not read the controls.
        var fi = generatePartialFetchInfos();

        Exception error = null;
        DorbevanIssue[] issues = null;
        var progressData = new BackgroundWorkerLongProgressGuiParameters
        {
            OwnerForm = this,
            Worker = (object a, DoWorkEventArgs b)=>
            {
                try
                {
                    // Attachments are requested with every issue so the linked items carry them.
                    issues = ReadIssues(new IssuesForProjectInformation
                    {
                        ProjectID = getProjectID(),
                        IssueIDs = fi.Identifiers,
                        ManualQuery = fi.ManualQuery,
                        StoredQuery = fi.StoredQuery,
                        IssueType = fi.Type,
                        SearchText = fi.Title,
                        IncludeAttachments = true
                    });
                }
                catch (Exception ex)
                {
                    error = ex;
                    LogCentral.Current.Warn(ex, @"Bugtracker issue search failed.");
                }
            },
            Text = Resources.RetrievingIssues,
            CancellationMode = ProgressCancellationMode.NotCancelable
        };
        using (new BackgroundWorkerLongProgressGui(progressData))
            ; // nothing to do

        if (error == null)
        {
            // A null issue array is treated as an empty result, so the tree is still cleared and
            // the flag is still cleared.
            addIssuesToList(issues ?? Array.Empty<DorbevanIssue>());
            _mustRefillWorkItemList = false;
        }
        else
        {
            // The flag stays set, which keeps buttonNext_Click on the filter step.
            NotifyTrackerError(error);
        }

        UpdateUI();
    }


    private void addIssuesToList(IEnumerable<DorbevanIssue> workItems)
    {
        // A refetch replaces the previous list instead of appending to it.
        issuesTreeView.Nodes.Clear();
        foreach (var workItem in workItems)
            addIssueToList(workItem);
    }

    private void addIssueToList(DorbevanIssue workItem)
    {
        // The values follow the designer's column order: ID, type, title, state. The issue is
        // stored in Tag for getIssues and the details view.
        var node =
            issuesTreeView.AppendNode(new object[]
            {
                workItem.GetIssueIDIntelligent(), workItem.Type, workItem.Summary, workItem.State
            }, null, workItem);
        // New issues start checked, so OK is enabled straight after a non-empty fetch.
        node.Checked = true;
    }

    private void issuesTreeView_AfterCheckNode(object sender, NodeEventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// Iterating only the top-level nodes covers every issue, because addIssueToList appends each
    /// node with no parent.
    /// </summary>
    private void buttonSelectAll_Click(object sender, EventArgs e)
    {
        foreach (TreeListNode item in this.issuesTreeView.Nodes)
            item.Checked = true;
        UpdateUI();
    }

    private void buttonSelectNone_Click(object sender, EventArgs e)
    {
        foreach (TreeListNode item in this.issuesTreeView.Nodes)
            item.Checked = false;
        UpdateUI();
    }

    private void buttonInvertSelection_Click(object sender, EventArgs e)
    {
        foreach (TreeListNode item in this.issuesTreeView.Nodes)
            item.Checked = !item.Checked;
        UpdateUI();
    }

    private void buttonIssueDetails_Click(object sender, EventArgs e)
    {
        UpdateUI();
        if (!buttonIssueDetails.Enabled)
            return;

        // Safe to read FirstNode because the enabled check above guarantees exactly one selected
        // node.
        var issue = (DorbevanIssue)this.issuesTreeView.SelectedNodes.FirstNode.Tag;
        using (var propertiesForm = new ObjectInspectorForm(Resources.IssueDetails, issue))
        {
            ShowIssueDetails(propertiesForm);
        }
    }

    /// <summary>
    /// Virtual so the modal display can be replaced.
    /// </summary>
    protected virtual DialogResult ShowIssueDetails(ObjectInspectorForm form)
    {
        return form.ShowDialog(this);
    }

    private void issuesTreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
    {
        UpdateUI();
    }

    private void issuesTreeView_SelectionChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// Azure DevOps returns 0 once its project ID is known, and GetTrackerCapabilitiesCacheScope
    /// then scopes the cache by URL and ID. Other trackers must supply a positive ID or this
    /// throws.
    /// </summary>
    protected virtual int ReadProjectId()
    {
        var provider = SybeNix.Main.AppHost.MainHost.Current.BugTrackerModule.GetPropertyGridProvider(_bugTrackerAware);
        var projectProvider = provider.GetProjectPropertyGridProvider();
        if (projectProvider.BugtrackerType == BugTrackerType.AzureDevOps)
        {
            if (!projectProvider.AzureDevOpsProjectId.HasValue)
                throw new Exception(Resources.NoBugTrackerProjectID);
            return 0;
        }

        var projectId = provider.LookupBugTrackerProjectID();
        if (projectId > 0)
            return projectId;

        throw new Exception(Resources.NoBugTrackerProjectID);
    }

    protected virtual CapabilitiesResult ReadCachedCapabilities(string key)
    {
        // Returns null when the entry is missing or is not a CapabilitiesResult, which sends
        // fillFilterPanel to the tracker.
        return SybeNix.Main.AppHost.MainHost.Current.MemCacheManager.GetData(key, null) as CapabilitiesResult;
    }

    protected virtual void StoreCachedCapabilities(string key, CapabilitiesResult value)
    {
        SybeNix.Main.AppHost.MainHost.Current.MemCacheManager.SetData(key, value);
    }

    protected virtual CapabilitiesResult ReadCapabilities(int projectId)
    {
        var provider = SybeNix.Main.AppHost.MainHost.Current.BugTrackerModule.GetPropertyGridProvider(_bugTrackerAware);
        // Issue types and stored queries are both requested, because fillFilterPanel fills the two
        // combo boxes from them.
        return provider.GetProjectPropertyGridProvider().BugTrackerApi.GetCapabilities(new CapabilitiesInformation
        {
            ProjectID = projectId.ToString(CultureInfo.InvariantCulture),
            AdvancedSettings = provider.LookupBugTrackerAdvancedSettings(),
            WantIssueTypes = true,
            WantStoredQueries = true
        });
    }

    protected virtual DorbevanIssue[] ReadIssues(IssuesForProjectInformation information)
    {
        var provider = SybeNix.Main.AppHost.MainHost.Current.BugTrackerModule.GetPropertyGridProvider(_bugTrackerAware);
        // May return null. checkRefillIssuesList substitutes an empty array.
        return provider.GetProjectPropertyGridProvider().BugTrackerApi.GetIssuesForProject(information).Issues;
    }

    private object GetTrackerCapabilitiesCacheScope(int projectId)
    {
        if (projectId > 0)
            return projectId;
        var provider = SybeNix.Main.AppHost.MainHost.Current.BugTrackerModule.GetPropertyGridProvider(_bugTrackerAware).GetProjectPropertyGridProvider();
        return (provider.BugTrackerWebServiceUrl, provider.AzureDevOpsProjectId);
    }

    protected virtual void LinkIssues(BugTrackerImportLinkInformation info, BackgroundWorkerLongProgress worker)
    {
        // Links into the application's current project. The worker is wrapped as a cancelable
        // token, even though the progress window is created as not cancelable.
        var controller = new BugTrackerImportLinkController(SybeNix.Main.AppHost.MainHost.Current.CurrentProject);
        controller.Import(info, worker.ToCancelable());
    }

    protected virtual void NotifyTrackerError(Exception error)
    {
        // Every tracker failure in this form is reported through this method after it has been
        // logged.
        MainHost.Current.NotifyAboutException(error);
    }
}
