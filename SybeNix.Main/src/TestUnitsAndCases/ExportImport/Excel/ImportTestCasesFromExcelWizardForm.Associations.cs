using System;
using System.Data;
using System.Linq;
using DevExpress.Utils.Layout;
using DevExpress.XtraTreeList.Nodes;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;

// The associations of source and destination fields, kept as the bug-tracker import's wizard keeps them: an association
// takes its field source and its destination out of the pick lists, and removing it puts them back.
public partial class ImportTestCasesFromExcelWizardForm
{
    bool _isInsideFillAssociationOptionsFromList;
    MyMemoEdit _attributeTargetPreview;

    /// <summary>
    /// Shows the options of the selected associations; a box whose value differs between them shows neither.
    /// </summary>
    private void fillAssociationOptionsFromList()
    {
        // The check box handlers skip while this runs, so loading a selection writes nothing back.
        _isInsideFillAssociationOptionsFromList = true;
        try
        {
            var selected = associationsTreeView.Selection.Cast<TreeListNode>().Select(node => (ExcelImportAssociationInformation)node.Tag).ToList();
            if (selected.Count == 0)
            {
                associationsTrimWhiteSpacesCheckBox.Checked = false;
                associationsFormatHtmlMultiLineCheckBox.Checked = false;
                return;
            }
            showOption(associationsTrimWhiteSpacesCheckBox, selected.Select(info => info.WantTrim));
            showOption(associationsFormatHtmlMultiLineCheckBox, selected.Select(info => info.WantConvertLineBreaksToHtml));
            showOption(detectUrlsCheckBox, selected.Select(info => info.WantDetectUrls));
            showOption(htmlEncodeTextCheckBox, selected.Select(info => info.WantHtmlEncode));
        }
        finally
        {
            _isInsideFillAssociationOptionsFromList = false;
        }
    }

    private static void showOption(DevExpress.XtraEditors.CheckEdit checkBox, IEnumerable<bool> values)
    {
        var distinct = values.Distinct().ToList();
        if (distinct.Count == 1) checkBox.Checked = distinct[0];
        else checkBox.CheckState = CheckState.Indeterminate;
    }

    /// <summary>
    /// Writes the option boxes into every selected association (an undecided box as unchecked).
    /// </summary>
    private void fillAssociationOptionsToList()
    {
        foreach (TreeListNode node in associationsTreeView.Selection)
        {
            var info = (ExcelImportAssociationInformation)node.Tag;
            info.WantTrim = associationsTrimWhiteSpacesCheckBox.Checked;
            info.WantConvertLineBreaksToHtml = associationsFormatHtmlMultiLineCheckBox.Checked;
            info.WantDetectUrls = detectUrlsCheckBox.Checked;
            info.WantHtmlEncode = htmlEncodeTextCheckBox.Checked;
        }
    }

    private void associationOptionChanged()
    {
        if (_isInsideFillAssociationOptionsFromList) return;
        UpdateUI();
        fillAssociationOptionsToList();
    }

    private void associationsTrimWhiteSpacesCheckBox_CheckedChanged(object sender, EventArgs e) => associationOptionChanged();

    private void associationsFormatHtmlMultiLineCheckBox_CheckedChanged(object sender, EventArgs e) => associationOptionChanged();

    private void detectUrlsCheckBox_CheckedChanged(object sender, EventArgs e) => associationOptionChanged();

    private void htmlEncodeTextCheckBox_CheckedChanged(object sender, EventArgs e) => associationOptionChanged();

    /// <summary>
    /// The association, or null when it takes a field that the source no longer has.
    /// </summary>
    private ExcelImportAssociationInformation checkAssociationValid(ExcelImportAssociationInformation information) =>
        information.SourceFieldType != ExcelImportSourceFieldType.Field || findSourceField(information.SourceFieldName) != null ? information : null;

    private TreeListNode findSourceField(string name) =>
        sourceFieldsTreeView.Nodes.Cast<TreeListNode>().FirstOrDefault(node => string.Equals(node.GetValue(0) as string, name, StringComparison.OrdinalIgnoreCase));

    private int countQuickAssociations() =>
        associationsTreeView.Nodes.Cast<TreeListNode>().Count(node => ((ExcelImportAssociationInformation)node.Tag).DestinationFieldType == ExcelImportDestinationFieldType.Quick);

    /// <summary>
    /// A field must still be listed, a macro must be one of the import's, a text must not be blank.
    /// </summary>
    private bool canAddAssociationToAssociationsTreeList(ExcelImportAssociationInformation information) =>
        information != null && information.SourceFieldType switch
        {
            ExcelImportSourceFieldType.Field => findSourceField(information.SourceFieldName) != null,
            ExcelImportSourceFieldType.Macro => ReadImportMacroNames().Contains(information.SourceFieldName),
            ExcelImportSourceFieldType.Text => !string.IsNullOrWhiteSpace(information.SourceFieldName),
            _ => throw new ArgumentOutOfRangeException(),
        };

    /// <summary>
    /// Appends the association and takes its destination (but the test case name, which several sources may fill) and its
    /// field source out of their lists; buttonRemove_Click puts them back.
    /// </summary>
    private void addAssociationToAssociationsTreeList(ExcelImportAssociationInformation information)
    {
        if (!canAddAssociationToAssociationsTreeList(information)) return;
        var destinationText = information.DestinationFieldType switch
        {
            ExcelImportDestinationFieldType.Attribute => information.DestinationAttributeName,
            ExcelImportDestinationFieldType.Quick => ReadImportQuickField(information.DestinationQuickStyleFieldID).Name,
            _ => StringHelper.GetEnumDescription(information.DestinationFieldType, true),
        };
        associationsTreeView.AppendNode(new object[] { information.SourceFieldName, destinationText }, null, information);

        if (information.DestinationFieldType == ExcelImportDestinationFieldType.Quick)
        {
            var quickNode = quickStyleFieldTreeListControl.Nodes.Cast<TreeListNode>().FirstOrDefault(node => ((QuickStyleField)node.Tag).ID == information.DestinationQuickStyleFieldID);
            if (quickNode != null) quickStyleFieldTreeListControl.Nodes.Remove(quickNode);
        }
        else if (information.DestinationFieldType is not (ExcelImportDestinationFieldType.TestCaseName or ExcelImportDestinationFieldType.Attribute))
        {
            var destinationNode = destinationFieldsTreeView.Nodes.Cast<TreeListNode>().FirstOrDefault(node => (ExcelImportDestinationFieldType)node.Tag == information.DestinationFieldType);
            if (destinationNode != null) destinationFieldsTreeView.Nodes.Remove(destinationNode);
        }
        if (information.SourceFieldType == ExcelImportSourceFieldType.Field && findSourceField(information.SourceFieldName) is { } sourceNode)
            sourceFieldsTreeView.Nodes.Remove(sourceNode);
    }

    private void buttonRemove_Click(object sender, EventArgs e)
    {
        // A copy of the selection, since removing nodes changes it.
        foreach (TreeListNode node in associationsTreeView.Selection.Cast<TreeListNode>().ToArray())
        {
            var information = (ExcelImportAssociationInformation)node.Tag;
            if (information.DestinationFieldType == ExcelImportDestinationFieldType.Quick)
            {
                var field = ReadImportQuickField(information.DestinationQuickStyleFieldID);
                quickStyleFieldTreeListControl.AppendNode(new object[] { field.Name }, null, field);
            }
            else if (information.DestinationFieldType is not (ExcelImportDestinationFieldType.TestCaseName or ExcelImportDestinationFieldType.Attribute))
            {
                destinationFieldsTreeView.AppendNode(new object[] { StringHelper.GetEnumDescription(information.DestinationFieldType, true) }, null, information.DestinationFieldType);
            }
            if (information.SourceFieldType == ExcelImportSourceFieldType.Field)
            {
                var column = (previewGrid.DataSource as DataTable)?.Columns[information.SourceFieldName];
                sourceFieldsTreeView.AppendNode(new object[] { information.SourceFieldName }, null, (object)column ?? information.SourceFieldName);
            }
            associationsTreeView.Nodes.Remove(node);
        }
        UpdateUI();
    }

    /// <summary>
    /// Below the destination settings: the attributes the import will write.
    /// </summary>
    private void InitializeAttributeTargetPreview(TablePanel destination)
    {
        _attributeTargetPreview = new MyMemoEdit { Name = "attributeTargetPreviewMemoEdit", Visible = false };
        _attributeTargetPreview.Properties.ReadOnly = true;
        WizardPageLayout.AddRow(destination, _attributeTargetPreview, fill: true);
    }

    /// <summary>
    /// Lists the attribute targets the rows resolve to; false, showing why, when a mapping is invalid or ambiguous.
    /// </summary>
    private bool RefreshAttributeTargetPreview()
    {
        try
        {
            var targets = new TestCaseExcelImportController(MainHost.Current.CurrentProject)
                .PreviewAttributeTargets(buildInfos(), previewGrid.DataSource as DataTable ?? new DataTable());
            _attributeTargetPreview.Text = string.Join(Environment.NewLine, targets);
            _attributeTargetPreview.Visible = targets.Length > 0;
            return true;
        }
        catch (InvalidOperationException exception)
        {
            _attributeTargetPreview.Text = exception.Message;
            _attributeTargetPreview.Visible = true;
            return false;
        }
    }
}
