/*
 * Runs a wizard that imports test cases from a spreadsheet or .xml source. The user picks a source
 * file, chooses a table from a preview grid, maps source fields, macros or literal text onto
 * destination fields, quick-style fields or attributes, and then starts processing. UpdateUI is
 * the central gate: the selection and text handlers at the end call it, and it recomputes, for the
 * current page, whether Next, Back and Cancel and the connect and remove buttons are enabled.
 * refillBindingListSources rebuilds every mapping list from the preview DataTable's columns and
 * from project data, then restores the existing mappings. Changing the source path marks the table
 * and binding lists stale and drops the preview.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraWizard;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using ZetaShortPaths;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.RuntimeBase.Code.Collections;


namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel
{
  using Main = global::SybeNix.Main;

  public partial class ImportTestCasesFromExcelWizardForm : ExtendedFormBase
  {
    /// <summary>
    /// Both refill flags start true and are set to true again whenever the source path changes,
    /// marking the table list and the mapping lists as stale.
    /// </summary>
    bool _mustRefillBindingsLists = true;
    bool _mustRefillTablesList = true;
    /// <summary>
    /// Re-entry guard for refillBindingListSources. It is set for the whole refill and cleared in a
    /// finally block, so a nested call made while a refill runs does nothing, and an exception
    /// cannot leave the guard stuck.
    /// </summary>
    bool _isInsideRefillBindingListSources;
    /// <summary>
    /// Stays false until the first refill completes; only after that does a refill call
    /// storeBindingLists before clearing the lists.
    /// </summary>
    bool _everRefilledBindingsLists;
    bool _everRefilledTableList;
    bool _initialImportSettingsExpanded;
    TestUnit _parentTestUnit;
    ExcelImportInformationLight _info;
    ExcelImportResult _importerResult;
    /// <summary>
    /// Holds the failure shown by the two error-detail buttons: as a Logger trace message, or raw
    /// in an ObjectInspectorForm.
    /// </summary>
    Exception _exception;

    // The layout the wizard's pages are arranged in at run time (InitializeExcelLayout).
    TablePanel excelSourceTablePanel;
    TablePanel _excelPreviewTable;
    TablePanel _excelPreviewOptions;
    TablePanel _excelMappingsTable;
    TablePanel _excelMappingChoices;
    TablePanel _excelAttributeTargets;
    FlowLayoutPanel _importSettingsActions;
    LabelControl _excelMappingOptionsCaption;
    bool _excelMetricsQueued;
    bool _excelViewportLayoutQueued;
    bool _updatingExcelPreviewLayout;
    bool _updatingExcelMappingsLayout;

    /// <summary>
    /// The designer-built controls must exist before InitializeExcelLayout runs, so the two calls
    /// keep this order.
    /// </summary>
    public ImportTestCasesFromExcelWizardForm()
    {
      InitializeComponent();
      InitializeExcelLayout();
    }

    /// <summary>
    /// True only when the trimmed source path ends in .xml. Path.GetExtension includes the dot, so
    /// "cases.xml " gives ".xml" and returns true, while "cases.xlsx" gives ".xlsx" and returns
    /// false.
    /// </summary>
    private bool useNativeXmlFormat
    {
      get
      {
        return Path.GetExtension(sourceFilePathTextBox.Text.Trim()).EqualsNoCase(".xml");
      }
    }

    /// <summary>
    /// Stores the parent test unit. It shows the attributes destination tab only when the current
    /// project enables attribute styles, and the quick rows tab only when the project allows quick
    /// test cases.
    /// </summary>
    public void Initialize(TestUnit parentTestUnit)
    {
      _parentTestUnit = parentTestUnit;

      bool attrsEnableds = MainHost.Current.CurrentProject.Settings.SettingsAttributeStyles.AttributesEnabled;
      bool quiksEnabled = MainHost.Current.CurrentProject.Settings.SettingsQuickStyles.AllowQuickTestCases;

      destinationAttributesTabPage.PageVisible = attrsEnableds;
      destinationQuickRowsTabPage.PageVisible = quiksEnabled;
    }

    /// <summary>
    /// Performs a full rebuild rather than an incremental update: every list is cleared, refilled
    /// from macros, preview columns, the destination enum, quick fields and attribute data, and
    /// then restoreBindingLists puts the mappings back.
    /// </summary>
    private void refillBindingListSources()
    {
      if (!_isInsideRefillBindingListSources)
      {
        _isInsideRefillBindingListSources = true;
        try
        {
          // On every refill after the first, storeBindingLists is called with a fresh
          // ExcelImportInformationLight before anything is cleared.
          if (_everRefilledBindingsLists)
          {
            var iii = new ExcelImportInformationLight();
            storeBindingLists(ref iii);
          }
          // The associations tree is cleared as well, so mappings shown after the refill come only
          // from restoreBindingLists.
          sourceFieldsTreeView.Nodes.Clear();
          sourceMacrosTreeView.Nodes.Clear();
          destinationFieldsTreeView.Nodes.Clear();
          quickStyleFieldTreeListControl.Nodes.Clear();
          quickGroupFieldComboBox.Properties.Items.Clear();

          attributeNameComboBox.Properties.Items.Clear();
          attributeTypeComboBox.Properties.Items.Clear();

          associationsTreeView.Nodes.Clear();
          string[] macroNames = ReadImportMacroNames();
          foreach (string name in macroNames)
          {
            // Each macro node keeps its name as both the cell value and the Tag, and uses image 5.
            TreeListNode tln = sourceMacrosTreeView.AppendNode(new object[] { name }, null, name);
            tln.SelectImageIndex = tln.ImageIndex = 5;
          }

          // Precondition: previewGrid.DataSource must be a DataTable. If it is null, the cast
          // yields null and the foreach throws a NullReferenceException.
          foreach (DataColumn column in ((DataTable)previewGrid.DataSource).Columns)
          {
            TreeListNode tln = sourceFieldsTreeView.AppendNode(new object[] { column.ColumnName }, null, column);
            tln.SelectImageIndex = tln.ImageIndex = 3;
            int index = quickGroupFieldComboBox.Properties.Items.Add(column.ColumnName);
            // Selects as the default quick group field any column whose name contains ID as a
            // whole word, e.g. "ID" or "Test ID", but not "TestID" or "IDENT". Each match
            // overwrites SelectedIndex, so the last matching column wins.
            if (Regex.IsMatch(column.ColumnName, @"\bID\b"))
            {
              quickGroupFieldComboBox.SelectedIndex = index;
            }
          }

          // Attribute and Quick are left out because they have their own destination tabs. Each
          // node's Tag holds the enum value, which buttonConnect_Click casts back.
          foreach (ExcelImportDestinationFieldType importDestinationFieldType in Enum.GetValues(typeof(ExcelImportDestinationFieldType)))
          {
            if (importDestinationFieldType == ExcelImportDestinationFieldType.Attribute) continue;
            if (importDestinationFieldType == ExcelImportDestinationFieldType.Quick) continue; // Quick ist invisible als Ziel, denn man mappt nicht auf "Quick".

            TreeListNode tln = destinationFieldsTreeView.AppendNode(new object[] { StringHelper.GetEnumDescription(importDestinationFieldType, true) }, null, importDestinationFieldType);
            tln.SelectImageIndex = tln.ImageIndex = 2;
          }

          {
            QuickStyleField[] quickStyleFields = ReadImportQuickFields();
            foreach (var quickStyleField in quickStyleFields)
              quickStyleFieldTreeListControl.AppendNode(new object[] { quickStyleField.Name }, null, quickStyleField);
          }

          // Index 0 is the automatic entry, with a null type. UpdateUI forces this index whenever
          // the name matches an existing attribute field. The FreeText entry is preselected.
          attributeTypeComboBox.Properties.Items.Add(new MyTuple<string, AttributeStyleFieldType?>(Main.Properties.Resources.ImportTestCasesFromExcelWizardForm_refillBindingListSources__Automatic_, null));
          // Distinct drops duplicate values that Enum.GetValues returns when several enum names
          // share a value, so each type is listed once.
          foreach(AttributeStyleFieldType attributeStyleFieldType in Enum.GetValues(typeof(AttributeStyleFieldType)).Cast<AttributeStyleFieldType>().Distinct())
          {
            var index = attributeTypeComboBox.Properties.Items.Add(new MyTuple<string, AttributeStyleFieldType?>(StringHelper.GetEnumDescription(attributeStyleFieldType, true), attributeStyleFieldType));
            if (attributeStyleFieldType == AttributeStyleFieldType.FreeText) attributeTypeComboBox.SelectedIndex = index;
          }

          // A null field list means names come from ReadImportAttributeNames. Otherwise only the
          // names of the returned attribute fields are offered.
          var attributeFields = ReadImportAttributeFields();
          if (attributeFields == null)
          {
            // Gesamtes Projekt verwenden.
            var attributeNames = ReadImportAttributeNames();
            foreach (string attributeName in attributeNames)
              attributeNameComboBox.Properties.Items.Add(attributeName);
          }
          else
          {
            // Alle referenzierten verwenden.
            foreach (var attributeField in attributeFields)
              attributeNameComboBox.Properties.Items.Add(attributeField.Name);
          }

          // Set before restoreBindingLists so that every later refill stores first.
          _everRefilledBindingsLists = true;
          restoreBindingLists();
        }
        finally
        {
          _isInsideRefillBindingListSources = false;
        }
      }
    }

    /// <summary>
    /// Compares trimmed names, ignoring case, so " Priority " matches a field named "priority".
    /// Empty or whitespace names return false, and so does a null field list.
    /// </summary>
    bool isAttributeStyleFieldName(string name)
    {
      if (string.IsNullOrEmpty(name) || name.Trim().Length <= 0) return false;

      var attributeStyleFields = ReadImportAttributeFields();
      return attributeStyleFields != null && attributeStyleFields.Any(field => string.Compare(name.Trim(), field.Name.Trim(), StringComparison.OrdinalIgnoreCase) == 0);
    }

    /// <summary>
    /// Returns false when an attribute association already holds this name in column 1, compared
    /// ignoring case. This keeps each attribute name to at most one mapping. A non-string cell
    /// becomes null and never matches.
    /// </summary>
    bool canAddAttributeWithName(string attributeName)
    {
      foreach (TreeListNode tln in associationsTreeView.Nodes)
        if (((ExcelImportAssociationInformation)tln.Tag).DestinationFieldType == ExcelImportDestinationFieldType.Attribute &&
            string.Compare((tln[1]) as string, attributeName, StringComparison.OrdinalIgnoreCase) == 0)
          return false;
      return true;
    }

    /// <summary>
    /// Gates Next on the destination page and starts as true.
    /// </summary>
    bool _attributeTargetsValid = true;

    /// <summary>
    /// Each page branch fills nullable allow flags, and only non-null flags are written, so null
    /// leaves a page's current setting untouched. The early return keeps calls that arrive while
    /// the form is disposing away from the controls. Any page not listed throws.
    /// </summary>
    public override void UpdateUI()
    {
      if (IsDisposed || Disposing) return;

      base.UpdateUI();

      bool? allowNext = null, allowBack = null, allowCancel = null;

      if (wizardControl.SelectedPage == sourceSelectWizardPage)
      {
        // Only the directories are checked, not the files. "C:\in\a.xlsx" passes whenever C:\in
        // exists. A bare "a.xlsx" fails, because GetDirectoryName returns "" and
        // Directory.Exists("") is false. The settings file is optional, but when it is given its
        // directory must exist.
        allowNext = !string.IsNullOrEmpty(sourceFilePathTextBox.Text.Trim()) &&
                    Directory.Exists(Path.GetDirectoryName(sourceFilePathTextBox.Text.Trim())) &&
                    (string.IsNullOrEmpty(importSettingsFileTextEdit.Text.Trim()) || Directory.Exists(Path.GetDirectoryName(importSettingsFileTextEdit.Text.Trim())));
        buttonNoImportSettings.Enabled = !string.IsNullOrEmpty(importSettingsFileTextEdit.Text.Trim());
      }
      else if (wizardControl.SelectedPage == tableSelectionWizardPage)
      {
        // Needs exactly one selected table and a DataTable preview with at least one row. If Rows
        // were null, the lifted comparison null > 0 would be false.
        allowNext = tableListView.SelectedItems.Count == 1 && previewGrid.DataSource is DataTable dt && dt.Rows?.Count > 0; // Wichtig: Auch wenn Liste gewählt wurde, aber keine Rows drin.
      }
      else if (wizardControl.SelectedPage == fieldAssociationsWizardPage)
      {
        // Connect needs one source (a selected field, a selected macro, or non-blank text) and one
        // destination. A quick destination also needs a group column index within the combo's
        // range. An attribute destination needs a non-blank name not yet mapped. Because && binds
        // tighter than ||, the unparenthesised text and attribute clauses group as intended.
        buttonConnect.Enabled =
          (
           (sourceTabControl.SelectedTabPage == sourceFieldsTabPage && sourceFieldsTreeView.Selection.Count == 1) ||
           (sourceTabControl.SelectedTabPage == sourceMacrosTabPage && sourceMacrosTreeView.Selection.Count == 1) ||
           sourceTabControl.SelectedTabPage == sourceTextTabPage && sourceTextTextEdit.Text.Trim().Length > 0
          )
          &&
          (
           (destinationTabControl.SelectedTabPage == destinationFieldsTabPage && destinationFieldsTreeView.Selection.Count == 1) ||
           (destinationTabControl.SelectedTabPage == destinationQuickRowsTabPage && quickStyleFieldTreeListControl.Selection.Count == 1 && quickGroupFieldComboBox.SelectedIndex >= 0 && quickGroupFieldComboBox.SelectedIndex < quickGroupFieldComboBox.Properties.Items.Count) ||
           destinationTabControl.SelectedTabPage == destinationAttributesTabPage && attributeNameComboBox.Text.Trim().Length > 0 && canAddAttributeWithName(attributeNameComboBox.Text.Trim())
          ); // Ziel muss gewähl sein.

        buttonRemove.Enabled = associationsTreeView.Selection.Count > 0;
        associationOptionsPanel.Visible = associationsTreeView.Selection.Count > 0;
        // For a name that matches an existing attribute field, the type combo is disabled and
        // reset to index 0, the automatic entry.
        attributeTypeComboBox.Enabled = !isAttributeStyleFieldName(attributeNameComboBox.Text.Trim()); // Readonly unless a fresh attribute key is used.
        if (!attributeTypeComboBox.Enabled) attributeTypeComboBox.SelectedIndex = 0;
        // The group column is locked once countQuickAssociations reports one or more quick
        // mappings.
        quickGroupFieldComboBox.Enabled = 0 >= countQuickAssociations();

        allowNext = associationsTreeView.Nodes.Count > 0; // Mind. 1 Mapping.
      }
      else if (wizardControl.SelectedPage == destinationWizardPage)
      {
        allowNext = _attributeTargetsValid; // Start
      }
      else if (wizardControl.SelectedPage == processingWizardPage)
      {
        // While processing runs, only Cancel stays available.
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
      else throw new Exception();

      // Only flags that a page branch set are applied; the others keep the page's current value.
      if (allowCancel != null) wizardControl.SelectedPage.AllowCancel = allowCancel.Value;
      if (allowNext != null) wizardControl.SelectedPage.AllowNext = allowNext.Value;
      if (allowBack != null) wizardControl.SelectedPage.AllowBack = allowBack.Value;
    }

    /// <summary>
    /// Finish is always hidden. The destination page relabels Next as Start. Processing shows only
    /// Cancel. Success shows only Cancel, relabelled Close. Any page not listed throws.
    /// </summary>
    private void wizardControl_CustomizeCommandButtons(object sender, CustomizeCommandButtonsEventArgs e)
    {
      e.FinishButton.Visible = false; // Irritiert

      if (wizardControl.SelectedPage == sourceSelectWizardPage)
      {
      }
      else if (wizardControl.SelectedPage == tableSelectionWizardPage)
      {
      }
      else if (wizardControl.SelectedPage == fieldAssociationsWizardPage)
      {
      }
      else if (wizardControl.SelectedPage == destinationWizardPage)
      {
        e.NextButton.Text = Main.Properties.Resources.SR_Start;
      }
      else if (wizardControl.SelectedPage == processingWizardPage)
      {
        e.CancelButton.Visible = true;
        e.PrevButton.Visible = false;
        e.NextButton.Visible = false;
      }
      else if (wizardControl.SelectedPage == errorOccurredWizardPage)
      {
      }
      else if (wizardControl.SelectedPage == successWizardPage)
      {
        e.CancelButton.Visible = true;
        e.CancelButton.Text = Main.Properties.Resources.SR_Close;
        e.PrevButton.Visible = false;
        e.NextButton.Visible = false;
      }
      else throw new Exception();
    }

    /// <summary>
    /// This handler and the other selection and text handlers below only call UpdateUI, so the
    /// button states follow every edit and selection.
    /// </summary>
    private void sourceTabControl_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
    {
      UpdateUI();
    }

    private void destinationTabControl_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
    {
      UpdateUI();
    }

    /// <summary>
    /// Drops the preview and stops the timer. UpdateUI then disables Next on the table page until a
    /// new DataTable with rows is set.
    /// </summary>
    private void sourceFilePathTextBox_EditValueChanged(object sender, EventArgs e)
    {
      _mustRefillTablesList = _mustRefillBindingsLists = true;
      updatePreviewTimer.Stop();
      previewGrid.DataSource = null;
      UpdateUI();
    }

    private void detailedErrorsButton_ItemClick(object sender, ItemClickEventArgs e)
    {
      // Formats the stored exception as a trace message and shows it in a modal TextBoxForm.
      string detailedExceptionInfos = Logger.MakeTraceMessage(_exception);
      using (var textBoxForm = new TextBoxForm())
      {
        textBoxForm.Initialize(false, detailedExceptionInfos, detailedErrorsButton.Caption);
        textBoxForm.ShowDialog(this);
      }
    }

    private void underylingExceptionButton_ItemClick(object sender, ItemClickEventArgs e)
    {
      using (var objectInspectorForm = new ObjectInspectorForm(null, _exception))
        objectInspectorForm.ShowDialog(this);
    }

    /// <summary>
    /// Builds one ExcelImportAssociationInformation from the pair of selected tabs. The source name
    /// is cell 0 of the first selected node, or the trimmed text. The destination comes from the
    /// node's enum Tag, from a quick field ID plus group column, or from an attribute type and
    /// name. Selection[0] relies on UpdateUI having enabled Connect only when those selections
    /// exist. An unknown tab throws.
    /// </summary>
    private void buttonConnect_Click(object sender, EventArgs e)
    {
      if (destinationTabControl.SelectedTabPage == destinationFieldsTabPage)
      {
        if (sourceTabControl.SelectedTabPage == sourceFieldsTabPage)
        {
          ExcelImportAssociationInformation eii = new ExcelImportAssociationInformation
          {
            SourceFieldName = sourceFieldsTreeView.Selection[0][0] as string,
            SourceFieldType = ExcelImportSourceFieldType.Field,
            DestinationFieldType = (ExcelImportDestinationFieldType)destinationFieldsTreeView.Selection[0].Tag
          };
          addAssociationToAssociationsTreeList(eii);
        }
        else if (sourceTabControl.SelectedTabPage == sourceMacrosTabPage)
        {
          ExcelImportAssociationInformation eii = new ExcelImportAssociationInformation
          {
            SourceFieldName = sourceMacrosTreeView.Selection[0][0] as string,
            SourceFieldType = ExcelImportSourceFieldType.Macro,
            DestinationFieldType = (ExcelImportDestinationFieldType)destinationFieldsTreeView.Selection[0].Tag
          };
          addAssociationToAssociationsTreeList(eii);
        }
        else if (sourceTabControl.SelectedTabPage == sourceTextTabPage)
        {
          ExcelImportAssociationInformation eii = new ExcelImportAssociationInformation
          {
            SourceFieldName = sourceTextTextEdit.Text.Trim(),
            SourceFieldType = ExcelImportSourceFieldType.Text,
            DestinationFieldType = (ExcelImportDestinationFieldType)destinationFieldsTreeView.Selection[0].Tag
          };
          addAssociationToAssociationsTreeList(eii);
        }
        else throw new Exception();
      }
      else if (destinationTabControl.SelectedTabPage == destinationQuickRowsTabPage)
      {
        if (sourceTabControl.SelectedTabPage == sourceFieldsTabPage)
        {
          // The group column name is cast from the selected combo item, which holds the plain
          // column name added during the refill.
          ExcelImportAssociationInformation eii = new ExcelImportAssociationInformation
          {
            SourceFieldName = sourceFieldsTreeView.Selection[0][0] as string,
            SourceFieldType = ExcelImportSourceFieldType.Field,
            DestinationFieldType = ExcelImportDestinationFieldType.Quick,
            DestinationQuickStyleFieldID = ((QuickStyleField)quickStyleFieldTreeListControl.Selection[0].Tag).ID,
            SourceQuickGroupFieldName = (string)quickGroupFieldComboBox.SelectedItem
          };
          addAssociationToAssociationsTreeList(eii);
        }
        else if (sourceTabControl.SelectedTabPage == sourceMacrosTabPage)
        {
          ExcelImportAssociationInformation eii = new ExcelImportAssociationInformation
          {
            SourceFieldName = sourceMacrosTreeView.Selection[0][0] as string,
            SourceFieldType = ExcelImportSourceFieldType.Macro,
            DestinationFieldType = ExcelImportDestinationFieldType.Quick,
            DestinationQuickStyleFieldID = ((QuickStyleField)quickStyleFieldTreeListControl.Selection[0].Tag).ID,
            SourceQuickGroupFieldName = (string)quickGroupFieldComboBox.SelectedItem
          };
          addAssociationToAssociationsTreeList(eii);
        }
        else if (sourceTabControl.SelectedTabPage == sourceTextTabPage)
        {
          ExcelImportAssociationInformation eii = new ExcelImportAssociationInformation
          {
            SourceFieldName = sourceTextTextEdit.Text.Trim(),
            SourceFieldType = ExcelImportSourceFieldType.Text,
            DestinationFieldType = ExcelImportDestinationFieldType.Quick,
            DestinationQuickStyleFieldID = ((QuickStyleField)quickStyleFieldTreeListControl.Selection[0].Tag).ID,
            SourceQuickGroupFieldName = (string)quickGroupFieldComboBox.SelectedItem
          };
          addAssociationToAssociationsTreeList(eii);
        }
        else throw new Exception();
      }
      else if (destinationTabControl.SelectedTabPage == destinationAttributesTabPage)
      {
        if (sourceTabControl.SelectedTabPage == sourceFieldsTabPage)
        {
          // Item2 is null when the automatic entry is chosen.
          ExcelImportAssociationInformation eii = new ExcelImportAssociationInformation
          {
            SourceFieldName = sourceFieldsTreeView.Selection[0][0] as string,
            SourceFieldType = ExcelImportSourceFieldType.Field,
            DestinationFieldType = ExcelImportDestinationFieldType.Attribute,
            DestinationAttributeStyleFieldType = ((MyTuple<string, AttributeStyleFieldType?>)attributeTypeComboBox.SelectedItem).Item2,
            DestinationAttributeName = attributeNameComboBox.Text.Trim()
          };
          addAssociationToAssociationsTreeList(eii);
        }
        else if (sourceTabControl.SelectedTabPage == sourceMacrosTabPage)
        {
          ExcelImportAssociationInformation eii = new ExcelImportAssociationInformation
          {
            SourceFieldName = sourceMacrosTreeView.Selection[0][0] as string,
            SourceFieldType = ExcelImportSourceFieldType.Macro,
            DestinationFieldType = ExcelImportDestinationFieldType.Attribute,
            DestinationAttributeStyleFieldType = ((MyTuple<string, AttributeStyleFieldType?>)attributeTypeComboBox.SelectedItem).Item2,
            DestinationAttributeName = attributeNameComboBox.Text.Trim()
          };
          addAssociationToAssociationsTreeList(eii);
        }
        else if (sourceTabControl.SelectedTabPage == sourceTextTabPage)
        {
          ExcelImportAssociationInformation eii = new ExcelImportAssociationInformation
          {
            SourceFieldName = sourceTextTextEdit.Text.Trim(),
            SourceFieldType = ExcelImportSourceFieldType.Text,
            DestinationFieldType = ExcelImportDestinationFieldType.Attribute,
            DestinationAttributeStyleFieldType = ((MyTuple<string, AttributeStyleFieldType?>)attributeTypeComboBox.SelectedItem).Item2,
            DestinationAttributeName = attributeNameComboBox.Text.Trim()
          };
          addAssociationToAssociationsTreeList(eii);
        }
        else throw new Exception();
      }
      else throw new Exception();

      // Refreshes the UI after adding a mapping, which can enable Next on the mapping page (at
      // least one mapping is required).
      UpdateUI();
    }

    private void attributeNameComboBox_EditValueChanged(object sender, EventArgs e)
    {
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

    private void destinationFieldsTreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
    {
      UpdateUI();
    }

    private void destinationFieldsTreeView_SelectionChanged(object sender, EventArgs e)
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

    private void attributeNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateUI();
    }

    private void attributeTypeComboBox_SelectedIndexChanged_1(object sender, EventArgs e)
    {
      UpdateUI();
    }

    private void associationsTreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
    {
      // The option fields are filled before UpdateUI makes the options panel visible, so the panel
      // shows the newly selected association.
      fillAssociationOptionsFromList();
      UpdateUI();
    }

    private void associationsTreeView_SelectionChanged(object sender, EventArgs e)
    {
      fillAssociationOptionsFromList();
      UpdateUI();
    }

    private void attributeNameComboBox_TextChanged(object sender, EventArgs e)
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

    private void sourceTextTextEdit_EditValueChanged(object sender, EventArgs e)
    {
      UpdateUI();
    }
  }
}
