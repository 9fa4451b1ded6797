/*
 * Keeps the field-association page of the bug tracker import wizard in step with the import
 * configuration and with whichever wizard page is showing. refillBindingListSources rebuilds the
 * source and destination lists and combo boxes from the import configuration and the first checked
 * issue. Around that rebuild it saves the current associations and free source text to persisted
 * settings, then reads them back through restoreBindingLists. A guard flag stops the refill from
 * re-entering itself, which is what lets restoreBindingLists call it. UpdateUI sets per-page
 * enabling and the Next, Back and Cancel permissions, while wizardControl_CustomizeCommandButtons
 * decides which wizard buttons are shown and how they are labelled.
 */
using System.Text.RegularExpressions;
using BugTrackerApi.Common.Objects;
using DevExpress.XtraTreeList.Nodes;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.WinForms;
using ZetaShortPaths;
using SybeNix.Main.BugTracker.LinkingToExistingBugTrackerItems;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker;

public partial class ImportIssuesAsTestCasesFromBugTrackerWizardForm : ExtendedFormBase
{
    #region

    /// <summary>
    /// Clears and refills every list and combo box on the association page, then puts the saved
    /// associations and source text back. It reads the fields of the first checked issue, so at
    /// least one issue must be checked; the select-issues page only allows Next when
    /// CheckedNodeCount is above zero.
    /// </summary>
    private void refillBindingListSources()
    {
        // Re-entrancy guard: restoreBindingLists calls back into this method, and the flag makes
        // that nested call return at once instead of clearing the controls again.
        if (_isInsideRefillBindingListSources)
        {
            return;
        }

        _isInsideRefillBindingListSources = true;

        try
        {
            // Saving is skipped on the very first refill, so the persisted associations are only
            // written back after they have been loaded into the tree once.
            if (_everRefilledBindingsLists)
            {
                storeBindingLists();
            }

            // All lists are cleared before filling, so repeated refills do not pile up duplicate
            // entries.
            sourceFieldsTreeView.Nodes.Clear();
            sourceMacrosTreeView.Nodes.Clear();

            destinationFieldsTreeView.Nodes.Clear();
            quickStyleFieldTreeListControl.Nodes.Clear();

            quickGroupFieldComboBox.Properties.Items.Clear();

            attributeNameComboBox.Properties.Items.Clear();
            attributeTypeComboBox.Properties.Items.Clear();
            associationsTreeView.Nodes.Clear();

            var importMacroNames = ReadImportMacroNames();
            foreach (var name in importMacroNames)
            {
                sourceMacrosTreeView.AppendNode(new object[] { name }, null, name);
            }

            // Source field names come from this first checked issue only, so custom fields that
            // exist only on other checked issues do not appear in the list.
            var issue = (DorbevanIssue)issuesTreeView.CheckedNodes[0].Tag;

            // The three fixed issue properties get an "Issue-" prefix before their property name,
            // followed by the issue's own field names without a prefix.
            List<string> nameCandidates
            =
            [
                "Issue-" + ReflectionHelper.GetPropertyName<string>(() => issue.IssueID),
                "Issue-" + ReflectionHelper.GetPropertyName<string>(() => issue.Summary),
                "Issue-" + ReflectionHelper.GetPropertyName<string>(() => issue.Description),
                ..issue.Fields.Select(field => field.Name)
            ];

            foreach (var candidate in nameCandidates)
            {
                sourceFieldsTreeView.AppendNode(new object[] { candidate }, null, candidate);
                var index = quickGroupFieldComboBox.Properties.Items.Add(candidate);
                // Whenever a name matches, it becomes the selected grouping field, so the last
                // matching name wins. For example, "Issue-IssueID" matches the second pattern, but
                // a later custom field called "Parent ID" matches the first pattern and replaces
                // it. The prefixed ID name does not match the first pattern because there is no
                // word boundary inside "IssueID".
                if (Regex.IsMatch(candidate, @"\bID\b") || Regex.IsMatch(candidate, @"\bIssue-" + ReflectionHelper.GetPropertyName<string>(() => issue.IssueID) + @"\b"))
                {
                    quickGroupFieldComboBox.SelectedIndex = index;
                }
            }

            // Distinct drops repeated enum values, so aliased members produce only one node. Each
            // node's Tag holds the enum value itself.
            foreach (BugTrackerImportIntoTestCasesDestinationFieldType destinationFieldType in Enum.GetValues(typeof(BugTrackerImportIntoTestCasesDestinationFieldType)).Cast<BugTrackerImportIntoTestCasesDestinationFieldType>().Distinct())
            {
                // These two types are left out because they are chosen through the quick rows and
                // attributes tabs instead of this list.
                if (destinationFieldType == BugTrackerImportIntoTestCasesDestinationFieldType.CreateNewAttribute ||
                    destinationFieldType == BugTrackerImportIntoTestCasesDestinationFieldType.Quick)
                {
                    continue;
                }

                destinationFieldsTreeView.AppendNode(new object[] { StringHelper.GetEnumDescription(destinationFieldType, true) }, null, destinationFieldType);
            }

            var quickFields = ReadImportQuickFields();
            foreach (var quickRow in quickFields)
            {
                // The node Tag keeps the whole quick row object, not only its name.
                quickStyleFieldTreeListControl.AppendNode(new object[] { quickRow.Name }, null, quickRow);
            }

            foreach (AttributeStyleFieldType field in Enum.GetValues(typeof(AttributeStyleFieldType)).Cast<AttributeStyleFieldType>().Distinct())
            {
                // Each combo entry pairs the enum description with its value. RegEx is preselected
                // whenever it appears in the enum.
                var index = attributeTypeComboBox.Properties.Items.Add(new MyTuple<string, AttributeStyleFieldType>(StringHelper.GetEnumDescription(field, true), field));
                if (field == AttributeStyleFieldType.RegEx)
                {
                    attributeTypeComboBox.SelectedIndex = index;
                }
            }

            // The HashSet merges configured attribute names with the controller's destination
            // names, keeping only one entry for names that are equal under the default
            // case-sensitive comparer.
            HashSet<string> attributeNames = [];

            var importAttributes = ReadImportAttributeNames();

            foreach (var importAttributeName in importAttributes)
            {
                attributeNames.Add(importAttributeName);
            }

            attributeNames.UnionWith(BugTrackerImportIntoTestCasesImportController.GetDestinationAttributeNames());

            foreach (var attributeName in attributeNames)
            {
                attributeNameComboBox.Properties.Items.Add(attributeName);
            }

            // The flag is set before restoring, so every later refill saves the current state
            // before clearing it.
            _everRefilledBindingsLists = true;

            restoreBindingLists();
        }
        finally
        {
            // Clearing the flag in finally keeps later refills possible even if filling throws.
            _isInsideRefillBindingListSources = false;
        }
    }

    /// <summary>
    /// Returns false when a create-new-attribute association already uses the given name in column
    /// 1, compared ignoring case; for example, "severity" is refused when "Severity" exists.
    /// Associations of other destination types are ignored.
    /// </summary>
    private bool canAddAttributeWithName(string attributeName)
    {
        foreach (TreeListNode treeListNode in associationsTreeView.Nodes)
        {
            if (((BugTrackerImportIntoTestCasesAssociationInformation)treeListNode.Tag).DestinationFieldType != BugTrackerImportIntoTestCasesDestinationFieldType.CreateNewAttribute)
            {
                continue;
            }

            if (string.Compare(treeListNode[1] as string, attributeName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // We found an association with the same issue attribute name again, so we won't allow adding the given name again, since every attribute details are fully defined in combination with its name.
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true only when the trimmed name equals, under EqualsNoCase, the trimmed name of a
    /// configured import attribute field. Null, empty, whitespace input or a null field list gives
    /// false.
    /// </summary>
    private bool isAttributeStyleFieldName(string name)
    {
        if (string
            .IsNullOrEmpty(name) ||
            name
            .Trim()
            .Length <= 0
        )
        {
            return false;
        }

        var definedAttributes = ReadImportAttributeFields();

        return
            definedAttributes != null &&
            definedAttributes
                .Any(field => name.Trim().EqualsNoCase(field.Name.Trim()));
    }

    /// <summary>
    /// Rebuilds the association tree from the persisted XML and restores the free source text.
    /// </summary>
    private void restoreBindingLists()
    {
        // When reached from refillBindingListSources the guard flag is already set, so this call
        // returns immediately and only the restore steps below run.
        refillBindingListSources();

        var associationsSerialized = PersistanceHelper.RestoreValue(nameof(ImportIssuesAsTestCasesFromBugTrackerWizardForm) + "." + "AssociationsSerialized") as string;

        if (!string.IsNullOrEmpty(associationsSerialized))
        {
            BugTrackerImportIntoTestCasesAssociationInformationCollection associations = [];
            // This reverses storeBindingLists: the string is deserialized, then parsed as XML, and
            // an empty string is used when deserializing yields null.
            associations.FromXml(StringHelper.DeserializeFromString<string>(associationsSerialized, true) ?? string.Empty);

            // Each stored association goes through checkAssociationValid before it is added to the
            // tree.
            associations.ForEach(asso => addAssociationToAssociationsTreeList(checkAssociationValid(asso)));
        }

        // The current trimmed text is passed as the fallback to both the restore call and the
        // conversion.
        sourceTextTextEdit.Text = ConvertHelper.ToString(PersistanceHelper.RestoreValue(nameof(ImportIssuesAsTestCasesFromBugTrackerWizardForm) + "." + nameof(sourceTextTextEdit) + "." + nameof(sourceTextTextEdit.Text), sourceTextTextEdit.Text.Trim()), sourceTextTextEdit.Text.Trim());
    }

    private void storeBindingLists()
    {
        // While a refill is pending, nothing is saved.
        if (_mustRefillBindingsLists)
        {
            return;
        }

        BugTrackerImportIntoTestCasesAssociationInformationCollection associationInformations = [];

        foreach (TreeListNode treeListNodeItem in associationsTreeView.Nodes)
        {
            var associationInformation = (BugTrackerImportIntoTestCasesAssociationInformation)treeListNodeItem.Tag;
            associationInformations.Add(associationInformation);
        }

        // Both keys start with the form's class name, and the same keys are read back in
        // restoreBindingLists.
        PersistanceHelper.SaveValue(nameof(ImportIssuesAsTestCasesFromBugTrackerWizardForm) + "." + "AssociationsSerialized", StringHelper.SerializeToString(associationInformations.ToXml()));
        PersistanceHelper.SaveValue(nameof(ImportIssuesAsTestCasesFromBugTrackerWizardForm) + "." + nameof(sourceTextTextEdit) + "." + nameof(sourceTextTextEdit.Text), sourceTextTextEdit.Text.Trim());
    }

    #endregion

    /// <summary>
    /// Works out the controls and Next, Back and Cancel permissions for the page currently shown.
    /// </summary>
    public override void UpdateUI()
    {
        if (IsDisposed || Disposing)
        {
            return;
        }

        base.UpdateUI();

        // Null means the page's existing setting is left unchanged; only the pages that set a
        // value override it.
        bool? allowNext = null;
        bool? allowBack = null;
        bool? allowCancel = null;

        if (wizardControl.SelectedPage == welcomeWizardPage)
        {
            allowNext = IsImportProviderUsable();

            buttonConfigureBugTracker.Visible = CanConfigureImportProvider();
        }
        else if (wizardControl.SelectedPage == projectWizardPage)
        {
            allowNext = projectComboBox.SelectedIndex >= 0;
        }
        else if (wizardControl.SelectedPage == queryWizardPage)
        {
            // Each filter editor is enabled only while its own check box is ticked.
            filterKindStoredQueryComboBox.Enabled = filterKindStoredQueryCheckEdit.Checked;
            filterKindManualQueryComboBox.Enabled = filterKindManualQueryCheckEdit.Checked;
            filterKindIDsTextEdit.Enabled = filterKindIDsCheckEdit.Checked;
            filterKindTitleTextEdit.Enabled = filterKindTitleCheckEdit.Checked;

            // The checks are tested in a fixed order (stored query, manual query, IDs, title), and
            // the first ticked one decides whether Next is allowed.
            if (filterKindStoredQueryCheckEdit.Checked)
            {
                // Index 0 is not accepted, so a stored query must be chosen beyond the first
                // entry.
                allowNext = filterKindStoredQueryComboBox.SelectedIndex > 0;
            }
            else if (filterKindManualQueryCheckEdit.Checked)
            {
                allowNext = !string.IsNullOrWhiteSpace(filterKindManualQueryComboBox.Text);
            }
            else if (filterKindIDsCheckEdit.Checked)
            {
                // Next is allowed once GetNumbers finds at least one number in the text.
                allowNext = BugTrackerImportLinkForm.GetNumbers(filterKindIDsTextEdit.Text).Length > 0;
            }
            else if (filterKindTitleCheckEdit.Checked)
            {
                // Title filtering allows Next even with an empty title box.
                allowNext = true;
            }
            else
            {
                allowNext = false;
            }
        }
        else if (wizardControl.SelectedPage == selectIssuesWizardPage)
        {
            allowNext = issuesTreeView.CheckedNodeCount > 0;

            buttonIssueDetails.Enabled = issuesTreeView.SelectedNodes.Count == 1;

            // Select All needs at least one unchecked node, and Select None needs at least one
            // checked node.
            buttonSelectAll.Enabled = issuesTreeView.TotalNodeCount > 0 && issuesTreeView.CheckedNodeCount < issuesTreeView.TotalNodeCount;
            buttonSelectNone.Enabled = issuesTreeView.TotalNodeCount > 0 && issuesTreeView.CheckedNodeCount > 0;
            buttonInvertSelection.Enabled = issuesTreeView.TotalNodeCount > 0;
        }
        else if (wizardControl.SelectedPage == fieldAssociationsWizardPage)
        {
            // The ternary applies only after the whole source OR chain is evaluated, since &&
            // binds tighter than ||. Example: Macros tab with one macro selected, plus Attributes
            // tab with the name "Priority" not yet used, enables Connect. A quick row destination
            // also needs a grouping field whose index is within the combo's items.
            buttonConnect.Enabled =
                sourceTabControl.SelectedTabPage == sourceFieldsTabPage && sourceFieldsTreeView.Selection.Count == 1 ||
                sourceTabControl.SelectedTabPage == sourceMacrosTabPage && sourceMacrosTreeView.Selection.Count == 1 ||
                sourceTabControl.SelectedTabPage == sourceTextTabPage && !string.IsNullOrWhiteSpace(sourceTextTextEdit.Text)
                ? destinationTabControl.SelectedTabPage == destinationFieldsTabPage && destinationFieldsTreeView.Selection.Count == 1 ||
                  destinationTabControl.SelectedTabPage == destinationQuickRowsTabPage && quickStyleFieldTreeListControl.Selection.Count == 1 && quickGroupFieldComboBox.SelectedIndex >= 0 && quickGroupFieldComboBox.SelectedIndex < quickGroupFieldComboBox.Properties.Items.Count ||
                  destinationTabControl.SelectedTabPage == destinationAttributesTabPage && attributeNameComboBox.Text.Trim().Length > 0 && canAddAttributeWithName(attributeNameComboBox.Text.Trim())
                : false;

            buttonRemove.Enabled = associationsTreeView.Selection.Count > 0;
            associationOptionsPanel.Visible = associationsTreeView.Selection.Count > 0;

            // A name that matches a configured attribute field locks the type combo and resets it
            // to index 0, the first enum value in Enum.GetValues order.
            attributeTypeComboBox.Enabled = !isAttributeStyleFieldName(attributeNameComboBox.Text.Trim());

            if (!attributeTypeComboBox.Enabled)
            {
                attributeTypeComboBox.SelectedIndex = 0;
            }

            // The grouping field can only be changed while countQuickAssociations returns zero or
            // less.
            quickGroupFieldComboBox.Enabled = countQuickAssociations() <= 0;

            allowNext = associationsTreeView.Nodes.Count > 0;
        }
        else if (wizardControl.SelectedPage == destinationWizardPage)
        {
            allowNext = true;
        }
        else if (wizardControl.SelectedPage == progressWizardPage)
        {
            // The progress page is the only one that sets Cancel, keeping it available while Next
            // and Back are blocked.
            allowNext = false;
            allowBack = false;
            allowCancel = true;
        }
        else if (wizardControl.SelectedPage == errorOccurredWizardPage)
        {
            allowNext = false;
        }
        else if (wizardControl.SelectedPage == successWizardPage)
        {
            allowBack = false;
        }
        else
        {
            // Any page not handled above throws, so a newly added wizard page must be added to
            // this chain.
            throw new Exception();
        }

        if (allowCancel is not null)
        {
            wizardControl.SelectedPage.AllowCancel = allowCancel.Value;
        }

        if (allowNext is not null)
        {
            wizardControl.SelectedPage.AllowNext = allowNext.Value;
        }

        if (allowBack is not null)
        {
            wizardControl.SelectedPage.AllowBack = allowBack.Value;
        }
    }

    private void wizardControl_CustomizeCommandButtons(object sender, DevExpress.XtraWizard.CustomizeCommandButtonsEventArgs e)
    {
        // Finish is hidden on every page, so the wizard moves forward only with Next.
        e.FinishButton.Visible = false;

        if (wizardControl.SelectedPage == welcomeWizardPage)
        {
            WizardPageLayout.ShowDisabledBack(e);
        }
        else if (wizardControl.SelectedPage == projectWizardPage)
        {
        }
        else if (wizardControl.SelectedPage == queryWizardPage)
        {
        }
        else if (wizardControl.SelectedPage == selectIssuesWizardPage)
        {
        }
        else if (wizardControl.SelectedPage == fieldAssociationsWizardPage)
        {
        }
        else if (wizardControl.SelectedPage == destinationWizardPage)
        {
            // On the destination page, Next is relabelled so that pressing it starts the import.
            e.NextButton.Text = Properties.Resources.SR_Start;
        }
        else if (wizardControl.SelectedPage == progressWizardPage)
        {
            e.FinishButton.Visible = false;
            e.NextButton.Visible = false;
            e.PrevButton.Visible = false;
        }
        else if (wizardControl.SelectedPage == errorOccurredWizardPage)
        {
        }
        else if (wizardControl.SelectedPage == successWizardPage)
        {
            // Cancel becomes a Close button and Back, Next and Finish are hidden, leaving Close as
            // the only visible wizard command here.
            e.CancelButton.Visible = true;
            e.CancelButton.Text = Properties.Resources.SR_Close;
            e.PrevButton.Visible = false;
            e.NextButton.Visible = false;
        }
        else
        {
            // As in UpdateUI, an unhandled page throws.
            throw new Exception();
        }
    }
}
