/*
 * Sets up a wizard that imports bug tracker issues as test cases under a parent test unit, and
 * handles its control events. Initialize stores the parent unit and shows or hides the quick-row
 * and attribute destination tabs according to the current project's settings. Most event handlers
 * only call UpdateUI. Handlers that change the project, the issue checks or an issue filter also
 * raise refill flags, so the affected lists are marked to be loaded again. The connect button
 * combines the selected source and destination tabs into one association record and adds it to the
 * associations list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Modules;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.RuntimeBase.Code.Collections;
using SystemException = System.SystemException;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker;

public partial class ImportIssuesAsTestCasesFromBugTrackerWizardForm : ExtendedFormBase
{
    #region Fields

    /// <summary>
    /// Dirty flags, one per list the wizard fills; all start raised, so every list counts as
    /// needing a fill before anything has been loaded.
    /// </summary>
    private bool _mustRefillBindingsLists = true;
    private bool _mustRefillProjectList = true;
    private bool _mustRefillQueryList = true;
    private bool _mustRestorePrefixSuffix = true;
    private bool _mustRefillWorkItemList = true;
    /// <summary>
    /// Sets of wizard pages, split by whether setup runs before or after the page is displayed;
    /// being hash sets, each page is recorded at most once.
    /// </summary>
    private readonly HashSet<DevExpress.XtraWizard.BaseWizardPage> _inializedPagesAfterDisplay = [];
    private readonly HashSet<DevExpress.XtraWizard.BaseWizardPage> _inializedPagesBeforeDisplay = [];

    #endregion

    #region Constructors

    public ImportIssuesAsTestCasesFromBugTrackerWizardForm()
    {
        // Designer setup runs first so that the controls InitializeBugImportLayout arranges
        // already exist.
        InitializeComponent();
        InitializeBugImportLayout();
    }

    #endregion Constructors

    #region Initialize

    /// <summary>
    /// Must be called after construction and before the wizard is shown, because it supplies the
    /// parent test unit and sets the tab visibility that the connect logic branches on.
    /// </summary>
    public void Initialize(TestUnit parentTestUnit)
    {
        // Kept in a field so that later steps of the wizard can place the imported test cases
        // under this unit.
        _parentTestUnit = parentTestUnit;

        // Both switches are read from the project that is current when Initialize runs; a later
        // change to the settings does not update the tabs.
        var attributesEnabled = MainHost.Current.CurrentProject.Settings.SettingsAttributeStyles.AttributesEnabled;

        var quickEnabled = MainHost.Current.CurrentProject.Settings.SettingsQuickStyles.AllowQuickTestCases;

        // When attributes are disabled for the project, the attribute destination tab is hidden
        // and its branch in buttonConnect_Click is not offered through the tabs.
        destinationAttributesTabPage.PageVisible = attributesEnabled;

        destinationQuickRowsTabPage.PageVisible = quickEnabled;
    }

    #endregion Initialize

    #region UI functions

    #region Name and Description

    #endregion Name and Description

    #region Finish

    #endregion

    #endregion

    #region Events

    #region Name And Description

    #endregion

    #region Finish

    #endregion

    /// <summary>
    /// Shows the full trace of the stored exception in a read-only text dialog whose title is the
    /// button's caption.
    /// </summary>
    private void detailedErrorsButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        // Builds the trace text before the dialog is created, so the dialog receives the finished
        // message.
        var traceMessage = Ralvenor.VoyagerLibrary.Core.Logging.Logger.MakeTraceMessage(_exception);

        using TextBoxForm frm = new();

        // The using declaration disposes the dialog when this handler returns, which happens only
        // after the modal ShowDialog call closes.
        frm.Initialize(false, traceMessage, detailedErrorsButton.Caption);
        frm.ShowDialog(this);
    }

    #region Errors

    #endregion

    #region Project

    /// <summary>
    /// Lets the user change the bug tracker connection and then rebuilds the welcome page so it
    /// reflects the new configuration.
    /// </summary>
    private void buttonConfigureBugTracker_Click(object sender, EventArgs e)
    {
        // The project is captured once so that configuration and storing act on the same settings
        // object.
        var project = MainHost.Current.CurrentProject;

        ((BugTrackerModule)MainHost.Current.BugTrackerModule).Configure(this, project);
        // Persists the settings straight away, so a configuration change is kept even if the
        // wizard is later cancelled.
        project.Settings.Store();

        // Clears the welcome page's initialized mark and raises the project-list flag before the
        // page is initialized again, so that pass treats the page as new.
        markWizardPageBeforeDisplayPageAsUnitialized(welcomeWizardPage);
        mustRefillProjectList = true;

        initializeWizardPageBeforeDisplay(welcomeWizardPage);
        UpdateUI();
    }

    /// <summary>
    /// A different project invalidates both the work-item list and the query list, because both
    /// depend on the selected project.
    /// </summary>
    private void projectComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();

        // UpdateUI runs before the flags are raised, so it sees the flag values from before this
        // change.
        mustRefillWorkItemList = true;
        mustRefillQueryList = true;
    }

    #endregion Project

    /// <summary>
    /// Checking or unchecking an issue changes which issues are imported, so the bindings lists are
    /// marked for refill through the field directly.
    /// </summary>
    private void issuesTreeView_AfterCheckNode(object sender, NodeEventArgs e)
    {
        _mustRefillBindingsLists = true;
        UpdateUI();
    }

    private void testCasesNamePrefixTextBox_EditValueChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void testCasesNameSuffixTextBox_EditValueChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    #region Association

    /// <summary>
    /// Builds one association from the current source and destination tabs, which allows nine
    /// combinations of source (field, macro, text) and destination (field, quick row, attribute),
    /// and appends it to the associations list.
    /// </summary>
    private void buttonConnect_Click(object sender, EventArgs e)
    {
        // Add association to list

        if (destinationTabControl.SelectedTabPage == destinationFieldsTabPage)
        {
            if (sourceTabControl.SelectedTabPage == sourceFieldsTabPage)
            {
                // A field or macro source takes its name from the first column of the first
                // selected node; the "as string" cast gives null instead of failing when that
                // value is not a string.
                var association = new BugTrackerImportIntoTestCasesAssociationInformation
                {
                    SourceFieldName = sourceFieldsTreeView.Selection[0].GetValue(0) as string,
                    SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Field,
                    DestinationFieldType = (BugTrackerImportIntoTestCasesDestinationFieldType)destinationFieldsTreeView.Selection[0].Tag
                };

                addAssociationToAssociationsTreeList(association);
            }
            else if (sourceTabControl.SelectedTabPage == sourceMacrosTabPage)
            {
                var association = new BugTrackerImportIntoTestCasesAssociationInformation
                {
                    SourceFieldName = sourceMacrosTreeView.Selection[0].GetValue(0) as string,
                    SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Macro,
                    DestinationFieldType = (BugTrackerImportIntoTestCasesDestinationFieldType)destinationFieldsTreeView.Selection[0].Tag
                };

                addAssociationToAssociationsTreeList(association);
            }
            else if (sourceTabControl.SelectedTabPage == sourceTextTabPage)
            {
                // A text source stores the literal typed text, trimmed; for example, "  High  " is
                // stored as "High".
                var association = new BugTrackerImportIntoTestCasesAssociationInformation
                {
                    SourceFieldName = sourceTextTextEdit.Text.Trim(),
                    SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Text,
                    DestinationFieldType = (BugTrackerImportIntoTestCasesDestinationFieldType)destinationFieldsTreeView.Selection[0].Tag
                };

                addAssociationToAssociationsTreeList(association);
            }
            else
            {
                // Reached only when the source tab is none of the three handled pages.
                throw new Exception();
            }
        }
        else if (destinationTabControl.SelectedTabPage == destinationQuickRowsTabPage)
        {
            if (sourceTabControl.SelectedTabPage == sourceFieldsTabPage)
            {
                var association = new BugTrackerImportIntoTestCasesAssociationInformation
                {
                    SourceFieldName = sourceFieldsTreeView.Selection[0].GetValue(0) as string,
                    SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Field,
                    DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Quick,
                    DestinationQuickStyleFieldID = ((QuickStyleField)quickStyleFieldTreeListControl.Selection[0].Tag).ID,
                    SourceQuickGroupFieldName = (string)quickGroupFieldComboBox.SelectedItem
                };

                addAssociationToAssociationsTreeList(association);
            }
            else if (sourceTabControl.SelectedTabPage == sourceTextTabPage)
            {
                var association = new BugTrackerImportIntoTestCasesAssociationInformation
                {
                    SourceFieldName = sourceTextTextEdit.Text.Trim(),
                    SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Text,
                    DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Quick,
                    DestinationQuickStyleFieldID = ((QuickStyleField)quickStyleFieldTreeListControl.Selection[0].Tag).ID,
                    SourceQuickGroupFieldName = (string)quickGroupFieldComboBox.SelectedItem
                };

                addAssociationToAssociationsTreeList(association);
            }
            else if (sourceTabControl.SelectedTabPage == sourceMacrosTabPage)
            {
                var association = new BugTrackerImportIntoTestCasesAssociationInformation
                {
                    SourceFieldName = sourceMacrosTreeView.Selection[0].GetValue(0) as string,
                    SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Macro,
                    DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Quick,
                    DestinationQuickStyleFieldID = ((QuickStyleField)quickStyleFieldTreeListControl.Selection[0].Tag).ID,
                    SourceQuickGroupFieldName = (string)quickGroupFieldComboBox.SelectedItem
                };

                addAssociationToAssociationsTreeList(association);
            }
            else
            {
                throw new Exception();
            }
        }
        else if (destinationTabControl.SelectedTabPage == destinationAttributesTabPage)
        {
            if (sourceTabControl.SelectedTabPage == sourceFieldsTabPage)
            {
                var association = new BugTrackerImportIntoTestCasesAssociationInformation
                {
                    SourceFieldName = sourceFieldsTreeView.Selection[0].GetValue(0) as string,
                    SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Field,
                    DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute,
                    DestinationAttributeStyleFieldType = ((MyTuple<string, AttributeStyleFieldType>)attributeTypeComboBox.SelectedItem).Item2,
                    DestinationAttributeName = attributeNameComboBox.Text.Trim()
                };

                addAssociationToAssociationsTreeList(association);
            }
            else if (sourceTabControl.SelectedTabPage == sourceMacrosTabPage)
            {
                var association = new BugTrackerImportIntoTestCasesAssociationInformation
                {
                    SourceFieldName = sourceMacrosTreeView.Selection[0].GetValue(0) as string,
                    SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Macro,
                    DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute,
                    DestinationAttributeStyleFieldType = ((MyTuple<string, AttributeStyleFieldType>)attributeTypeComboBox.SelectedItem).Item2,
                    DestinationAttributeName = attributeNameComboBox.Text.Trim()
                };

                addAssociationToAssociationsTreeList(association);
            }
            else if (sourceTabControl.SelectedTabPage == sourceTextTabPage)
            {
                var association = new BugTrackerImportIntoTestCasesAssociationInformation
                {
                    SourceFieldName = sourceTextTextEdit.Text.Trim(),
                    SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Text,
                    DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute,
                    DestinationAttributeStyleFieldType = ((MyTuple<string, AttributeStyleFieldType>)attributeTypeComboBox.SelectedItem).Item2,
                    DestinationAttributeName = attributeNameComboBox.Text.Trim()
                };

                addAssociationToAssociationsTreeList(association);
            }
            else
            {
                throw new Exception();
            }
        }
        else
        {
            // Reached only when the destination tab is none of the three handled pages.
            throw new Exception();
        }

        // Refreshes the UI after every successful add, so controls that depend on the associations
        // list reflect the new entry.
        UpdateUI();
    }

    private void sourceFieldsTreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
    {
        UpdateUI();
    }

    private void sourceFieldsTreeView_SelectionChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void sourceMacrosTreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
    {
        UpdateUI();
    }

    private void sourceMacrosTreeView_SelectionChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void sourceTextTextEdit_EditValueChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void destinationFieldsTreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
    {
        UpdateUI();
    }

    private void destinationFieldsTreeView_SelectionChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void quickStyleFieldTreeListControl_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
    {
        UpdateUI();
    }

    private void quickStyleFieldTreeListControl_SelectionChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void quickGroupFieldComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void attributeNameComboBox_EditValueChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void attributeNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void attributeTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// Loads the focused association's settings back into the option controls first, so the
    /// UpdateUI call that follows works from the restored values.
    /// </summary>
    private void associationsTreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
    {
        fillAssociationOptionsFromList();

        UpdateUI();
    }

    private void associationsTreeView_SelectionChanged(object sender, EventArgs e)
    {
        fillAssociationOptionsFromList();

        UpdateUI();
    }

    private void sourceTabControl_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
    {
        UpdateUI();
    }

    private void destinationTabControl_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
    {
        UpdateUI();
    }

    #endregion Association

    #region ImportItems

    private void issuesTreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
    {
        UpdateUI();
    }

    private void issuesTreeView_SelectionChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    #region Destintion

    #endregion Destintion

    /// <summary>
    /// Every change to a filter kind or filter value marks the work-item list for refill, because
    /// the set of issues to show depends on the filter.
    /// </summary>
    private void filterKindTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();
        mustRefillWorkItemList = true;
    }

    private void filterKindSavedQueryCheckEdit_CheckedChanged(object sender, EventArgs e)
    {
        UpdateUI();
        mustRefillWorkItemList = true;
    }

    private void filterKindIDsCheckEdit_CheckedChanged(object sender, EventArgs e)
    {
        UpdateUI();
        mustRefillWorkItemList = true;
    }

    private void filterKindIDsTextEdit_EditValueChanged(object sender, EventArgs e)
    {
        UpdateUI();
        mustRefillWorkItemList = true;
    }

    private void filterKindTitleCheckEdit_CheckedChanged(object sender, EventArgs e)
    {
        UpdateUI();
        mustRefillWorkItemList = true;
    }

    private void filterKindTitleTextEdit_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();
        mustRefillWorkItemList = true;
    }

    /// <summary>
    /// Typing a title selects the title filter kind automatically, so the user does not have to
    /// tick its check box first.
    /// </summary>
    private void filterKindTitleTextEdit_TextChanged(object sender, EventArgs e)
    {
        // While the form is filling these controls itself, text changes are not user input, so the
        // check box keeps its current state.
        if (_isDuringFill is false)
        {
            filterKindTitleCheckEdit.Checked = true;
        }

        UpdateUI();
        mustRefillWorkItemList = true;
    }

    /// <summary>
    /// Typing IDs selects the ID filter kind in the same way, except while the form is filling the
    /// controls.
    /// </summary>
    private void filterKindIDsTextEdit_TextChanged(object sender, EventArgs e)
    {
        if (_isDuringFill is false)
        {
            filterKindIDsCheckEdit.Checked = true;
        }

        UpdateUI();
        mustRefillWorkItemList = true;
    }

    /// <summary>
    /// Editing the manual query text selects the manual-query filter kind, except while the form is
    /// filling the controls.
    /// </summary>
    private void filterKindManualQueryComboBox_TextChanged(object sender, EventArgs e)
    {
        if (_isDuringFill is false)
        {
            filterKindManualQueryCheckEdit.Checked = true;
        }

        UpdateUI();
        mustRefillWorkItemList = true;
    }

    private void filterKindManualQueryComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();
        mustRefillWorkItemList = true;
    }

    private void filterKindStoredQueryComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();
        mustRefillWorkItemList = true;
    }

    #endregion ImportItems

    #endregion

    /// <summary>
    /// Follows the standard designer disposal pattern: the component container is disposed only on
    /// an explicit dispose call and only when it exists.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components is not null))
        {
            components.Dispose();
        }

        // The base form is disposed in both cases, whether or not this is an explicit dispose
        // call.
        base.Dispose(disposing);
    }
}
