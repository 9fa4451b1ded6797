/*
 * Builds DevExpress grid columns for quick-style fields, with one method per kind of field editor.
 * Each method creates a fresh repository item (the cell editor) and registers it in the grid
 * control's RepositoryItems. It then adds an unbound column captioned and named after the field,
 * with sorting and filtering mostly turned off. Editability comes from canEdit and width and
 * resizing from the field info. The column is placed last in visible order. The two text methods
 * swap in a read-only HTML rich-text column when editing is off and the field allows markdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.Main.TestUnitsAndCases.TestCasesQuick;

/// <summary>
/// Holds no state; each call adds one repository item and appends one column to the given view, so
/// calling twice for the same field produces two columns.
/// </summary>
public static class QuickGridColumnRepositoryAdder
{
    #region ------  Basic Field Types  ------

    // ReSharper disable once InconsistentNaming
    internal static void AddColumnTextBoxSingleLine(QuickStyleField field, ColumnView gridView, bool canEdit)
    {
        // The plain text editor is used unless the column is read-only and the field allows
        // markdown; for example canEdit=false with AllowMarkdown=true takes the else branch and
        // shows the value as HTML.
        if (canEdit || !field.FieldInfo.AllowMarkdown)
        {
            // A new GUID name per editor keeps every repository item's Name distinct, even when
            // the same field is added to several views.
            var repositoryItemTextBox = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit { Name = Guid.NewGuid().ToString() };
            gridView.GridControl.RepositoryItems.Add(repositoryItemTextBox);

            var newColumn = gridView.Columns.Add();
            newColumn.Visible = true;
            newColumn.UnboundType = UnboundColumnType.String;
            // The width is at least 75 logical units, scaled by LogicalToDeviceUnits. A
            // DefaultWidthInGrids of 40 becomes 75, which becomes more pixels on a high-DPI
            // display.
            newColumn.Width = gridView.GridControl.LogicalToDeviceUnits(Math.Max(field.FieldInfo.DefaultWidthInGrids, 75));
            newColumn.Caption = field.Name;
            newColumn.FieldName = field.Name;
            newColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
            newColumn.OptionsFilter.AllowAutoFilter = false;
            newColumn.OptionsFilter.AllowFilter = false;
            newColumn.OptionsColumn.AllowEdit = canEdit;
            // FixedWidth and AllowSize are always set as opposites, so a fixed-width column cannot
            // be resized by the user.
            newColumn.OptionsColumn.FixedWidth = field.FieldInfo.HasFixedWidthInGrids;
            newColumn.OptionsColumn.AllowSize = !field.FieldInfo.HasFixedWidthInGrids;
            newColumn.ColumnEdit = repositoryItemTextBox;
            // After Add the new column is the last in the collection, so Count - 1 puts it at the
            // right end and call order decides column order.
            newColumn.VisibleIndex = gridView.Columns.Count - 1;
        }
        else
        {
            // False is passed explicitly, so this fallback column can never be edited.
            addColumnRichTextForHtml(field, gridView, false);
        }
    }

    /// <summary>
    /// Shows the field value as HTML in a rich-text editor. Both callers pass canEdit=false, and
    /// the caret is hidden because the cell is only for display.
    /// </summary>
    private static void addColumnRichTextForHtml(QuickStyleField field, ColumnView gridView, bool canEdit)
    {
        var repositoryItemRichText = new DevExpress.XtraEditors.Repository.RepositoryItemRichTextEdit
        {
            Name = Guid.NewGuid().ToString(),
            ShowCaretInReadOnly = false,
            DocumentFormat = DevExpress.XtraRichEdit.DocumentFormat.Html,
        };
        gridView.GridControl.RepositoryItems.Add(repositoryItemRichText);

        var newColumn = gridView.Columns.Add();
        newColumn.Visible = true;
        newColumn.UnboundType = UnboundColumnType.String;
        newColumn.Width = gridView.GridControl.LogicalToDeviceUnits(Math.Max(field.FieldInfo.DefaultWidthInGrids, 75));
        newColumn.Caption = field.Name;
        newColumn.FieldName = field.Name;
        newColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
        newColumn.OptionsFilter.AllowAutoFilter = false;
        newColumn.OptionsFilter.AllowFilter = false;
        newColumn.OptionsColumn.AllowEdit = canEdit;
        newColumn.OptionsColumn.FixedWidth = field.FieldInfo.HasFixedWidthInGrids;
        newColumn.OptionsColumn.AllowSize = !field.FieldInfo.HasFixedWidthInGrids;
        newColumn.ColumnEdit = repositoryItemRichText;
        newColumn.VisibleIndex = gridView.Columns.Count - 1;
    }

    internal static void AddColumnNumericIntegerUpDown(QuickStyleField field, ColumnView gridView, bool canEdit)
    {
        // The cast throws if FieldInfo is not the integer up-down provider, so this method must
        // only be used for that field kind. Its min and max bound the spin editor.
        var fi = (QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown) field.FieldInfo;
        var repositoryItemSpinEdit = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit
        {
            Name = Guid.NewGuid().ToString(),
            MinValue = fi.MinValue,
            MaxValue = fi.MaxValue
        };
        gridView.GridControl.RepositoryItems.Add(repositoryItemSpinEdit);

        var newColumn = gridView.Columns.Add();
        newColumn.FieldName = field.Name;
        newColumn.Caption = field.Name;
        // Narrow numeric columns are allowed, with a minimum of 28 logical units instead of 75.
        newColumn.Width = gridView.GridControl.LogicalToDeviceUnits(Math.Max(field.FieldInfo.DefaultWidthInGrids, 28));
        newColumn.UnboundType = UnboundColumnType.Integer;
        newColumn.Visible = true;
        newColumn.OptionsColumn.FixedWidth = true;
        newColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
        newColumn.OptionsFilter.AllowAutoFilter = false;
        newColumn.OptionsFilter.AllowFilter = false;
        newColumn.OptionsColumn.AllowEdit = canEdit;
        newColumn.OptionsColumn.FixedWidth = field.FieldInfo.HasFixedWidthInGrids;
        newColumn.OptionsColumn.AllowSize = !field.FieldInfo.HasFixedWidthInGrids;
        newColumn.ColumnEdit = repositoryItemSpinEdit;
        newColumn.VisibleIndex = gridView.Columns.Count - 1;
    }

    // ReSharper disable once InconsistentNaming
    internal static void AddColumnTextBoxMultiLine(QuickStyleField field, ColumnView gridView, bool canEdit)
    {
        if (canEdit || !field.FieldInfo.AllowMarkdown)
        {
            var repositoryItemMemo = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit
            {
                Name = Guid.NewGuid().ToString(),
                AutoHeight = true,
            };
            gridView.GridControl.RepositoryItems.Add(repositoryItemMemo);

            var newColumn = gridView.Columns.Add();
            newColumn.Visible = true;
            newColumn.UnboundType = UnboundColumnType.String;
            newColumn.Width = gridView.GridControl.LogicalToDeviceUnits(Math.Max(field.FieldInfo.DefaultWidthInGrids, 75));
            newColumn.Caption = field.Name;
            newColumn.FieldName = field.Name;
            newColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
            newColumn.OptionsFilter.AllowAutoFilter = false;
            newColumn.OptionsFilter.AllowFilter = false;
            newColumn.OptionsColumn.AllowEdit = canEdit;
            newColumn.OptionsColumn.FixedWidth = field.FieldInfo.HasFixedWidthInGrids;
            newColumn.OptionsColumn.AllowSize = !field.FieldInfo.HasFixedWidthInGrids;
            newColumn.ColumnEdit = repositoryItemMemo;
            newColumn.VisibleIndex = gridView.Columns.Count - 1;
        }
        else
        {
            addColumnRichTextForHtml(field, gridView, false);
        }
    }

    internal static void AddColumnDatePicker(QuickStyleField field, ColumnView gridView, bool canEdit)
    {
        var repositoryItemDateEdit = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit
        {
            Name = Guid.NewGuid().ToString()
        };
        gridView.GridControl.RepositoryItems.Add(repositoryItemDateEdit);

        // Unlike the other methods, sorting and filtering are left at the grid's defaults for date
        // columns.
        var newColumn = gridView.Columns.Add();
        newColumn.VisibleIndex = int.MaxValue;

        newColumn.FieldName = field.Name;
        newColumn.Caption = field.Name;
        // Date columns have a minimum width of 90 logical units.
        newColumn.Width = gridView.GridControl.LogicalToDeviceUnits(Math.Max(field.FieldInfo.DefaultWidthInGrids, 90));
        newColumn.UnboundType = UnboundColumnType.DateTime;
        newColumn.Visible = true;
        newColumn.OptionsColumn.FixedWidth = true;
        newColumn.OptionsColumn.AllowEdit = canEdit;
        newColumn.OptionsColumn.FixedWidth = field.FieldInfo.HasFixedWidthInGrids;
        newColumn.OptionsColumn.AllowSize = !field.FieldInfo.HasFixedWidthInGrids;
        newColumn.ColumnEdit = repositoryItemDateEdit;
        newColumn.VisibleIndex = gridView.Columns.Count - 1;
    }

    internal static void AddColumnCheckBox(QuickStyleField field, ColumnView gridView, bool canEdit)
    {
        var repositoryItemCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit
        {
            Name = Guid.NewGuid().ToString()
        };
        gridView.GridControl.RepositoryItems.Add(repositoryItemCheckEdit);

        // Turning off the grayed state keeps the check box to two states, checked and unchecked,
        // matching the Boolean unbound type.
        repositoryItemCheckEdit.AllowGrayed = false;

        var newColumn = gridView.Columns.Add();
        newColumn.FieldName = field.Name;
        newColumn.Caption = field.Name;
        newColumn.Width = gridView.GridControl.LogicalToDeviceUnits(Math.Max(field.FieldInfo.DefaultWidthInGrids, 28));
        newColumn.UnboundType = UnboundColumnType.Boolean;
        newColumn.Visible = true;
        newColumn.OptionsColumn.FixedWidth = true;
        newColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
        newColumn.OptionsFilter.AllowAutoFilter = false;
        newColumn.OptionsFilter.AllowFilter = false;
        newColumn.OptionsColumn.AllowEdit = canEdit;
        newColumn.OptionsColumn.FixedWidth = field.FieldInfo.HasFixedWidthInGrids;
        newColumn.OptionsColumn.AllowSize = !field.FieldInfo.HasFixedWidthInGrids;
        newColumn.ColumnEdit = repositoryItemCheckEdit;
        newColumn.VisibleIndex = gridView.Columns.Count - 1;
    }

    /// <summary>
    /// resultTitles is read only for ModuleResultAddOn fields. When null, the titles come from the
    /// project's test results.
    /// </summary>
    internal static void AddColumnDropDownList(QuickStyleField field, ColumnView gridView, bool canEdit, IEnumerable<string> resultTitles = null)
    {
        // For ModuleResultAddOn fields FieldInfo is not cast to the drop-down provider and
        // fieldInfo stays null. FieldInfo itself must still be non-null, because the width below
        // reads from it.
        var fieldInfo = field.FieldMainType == QuickStyleFieldMainType.ModuleResultAddOn
            ? null
            : (QuickStyleFieldPropertyGridProviderGenericDropDownList)field.FieldInfo;
        var repositoryItemComboBox = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox
        {
            TextEditStyle = fieldInfo == null || !fieldInfo.TextEnterable ? TextEditStyles.DisableTextEditor : TextEditStyles.Standard
        };
        gridView.GridControl.RepositoryItems.Add(repositoryItemComboBox);


        var newColumn = gridView.Columns.Add();

        newColumn.FieldName = field.Name;
        newColumn.Caption = field.Name;
        newColumn.Width = gridView.GridControl.LogicalToDeviceUnits(Math.Max(field.FieldInfo.DefaultWidthInGrids, 90));
        newColumn.UnboundType = UnboundColumnType.String;
        newColumn.Visible = true;
        newColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
        newColumn.OptionsFilter.AllowAutoFilter = false;
        newColumn.OptionsFilter.AllowFilter = false;
        newColumn.OptionsColumn.AllowEdit = canEdit;
        newColumn.OptionsColumn.FixedWidth = field.FieldInfo.HasFixedWidthInGrids;
        newColumn.OptionsColumn.AllowSize = !field.FieldInfo.HasFixedWidthInGrids;
        newColumn.ColumnEdit = repositoryItemComboBox;
        newColumn.VisibleIndex = gridView.Columns.Count - 1;


        if (field.FieldMainType == QuickStyleFieldMainType.ModuleResultAddOn)
        {
            // ??= fills in titles only when the caller gave none. The Select runs lazily, while
            // the foreach below enumerates it.
            resultTitles ??= field.Project.TestResultManager.GetAllTestResults().Select(result => result.TitleIntelligent);
            // The empty first entry lets a cell be set back to having no result.
            repositoryItemComboBox.Items.Add(string.Empty);
            foreach (string title in resultTitles)
            {
                repositoryItemComboBox.Items.Add(title);
            }
        }
        else if (fieldInfo != null)
        {
            // Cast<object>().ToArray() produces the object array that Items.AddRange takes. If the
            // provider has no items, the list stays empty.
            repositoryItemComboBox.Items.AddRange(fieldInfo.DropDownItems.Cast<object>().ToArray());
        }
    }

    internal static void AddColumnEditableHyperLink(QuickStyleField field, ColumnView gridView, bool canEdit)
    {
        var repositoryItemHyperLinkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit
        {
            Name = Guid.NewGuid().ToString(),
            TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard
        };
        gridView.GridControl.RepositoryItems.Add(repositoryItemHyperLinkEdit);

        // Setting Handled stops the editor's default handling of a link click, so the cell behaves
        // as editable text rather than opening the link.
        repositoryItemHyperLinkEdit.OpenLink += (_, e) =>
        {
            e.Handled = true;
        };
        var newColumn = gridView.Columns.Add();

        newColumn.FieldName = field.Name;
        newColumn.Caption = field.Name;
        newColumn.Width = gridView.GridControl.LogicalToDeviceUnits(Math.Max(field.FieldInfo.DefaultWidthInGrids, 75));
        newColumn.UnboundType = UnboundColumnType.String;
        newColumn.Visible = true;
        newColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
        newColumn.OptionsFilter.AllowAutoFilter = false;
        newColumn.OptionsFilter.AllowFilter = false;
        newColumn.OptionsColumn.AllowEdit = canEdit;
        newColumn.OptionsColumn.FixedWidth = field.FieldInfo.HasFixedWidthInGrids;
        newColumn.OptionsColumn.AllowSize = !field.FieldInfo.HasFixedWidthInGrids;
        newColumn.ColumnEdit = repositoryItemHyperLinkEdit;
        newColumn.VisibleIndex = gridView.Columns.Count - 1;
    }

    #endregion
}
