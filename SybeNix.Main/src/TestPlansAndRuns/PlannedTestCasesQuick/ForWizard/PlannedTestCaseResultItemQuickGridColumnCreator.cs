/*
 * Rebuilds a DevExpress grid's columns from a set of quick style fields. Result fields become
 * read-only columns and all other fields become editable ones, and a flag sets which group comes
 * first. The whole rebuild runs inside BeginUpdate/EndUpdate: old columns and their editors are
 * released, the two groups are added, widths are adjusted, and a header draw handler is attached.
 */
namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCasesQuick.ForWizard;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using SybeNix.Main.TestUnitsAndCases.TestCasesQuick;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using QuickStyleFieldMainType = SybeNix.Main.TestPlansAndRuns.PlannedTestCasesQuick.ForWizard.WizardQuickStyleFieldMainType;

/// <exclude />
internal sealed class PlannedTestCaseResultItemQuickGridColumnCreator
{
    private readonly IEnumerable<QuickStyleField> _fields;
    private readonly bool _resultColumnsComeFirst;
    private readonly IEnumerable<string> _resultTitles;

    public PlannedTestCaseResultItemQuickGridColumnCreator(IEnumerable<QuickStyleField> fields, bool resultColumnsComeFirst, IEnumerable<string> resultTitles)
    {
        this._fields = fields;
        this._resultColumnsComeFirst = resultColumnsComeFirst;
        this._resultTitles = resultTitles;
    }

    public void CreateColumns(DataTable table, GridView gridView)
    {
        // Batching the changes means the grid repaints once, and EndUpdate in finally still runs
        // if a column type throws.
        gridView.BeginUpdate();
        try
        {
            // Clears the previous columns first, so calling this again does not stack duplicate
            // columns or leak editors.
            ReleaseColumns(gridView);
            // When the flag is true, the non-Result columns are added before the Result columns.
            // When it is false, the Result columns come first.
            if (this._resultColumnsComeFirst)
            {
                this.createLeftColumns(gridView);
                this.createRightColumns(gridView);
            }
            else
            {
                this.createRightColumns(gridView);
                this.createLeftColumns(gridView);
            }
            this.ConfigureExecutionColumnWidths(gridView);
            // Unsubscribing before subscribing keeps exactly one handler attached however many
            // times the columns are rebuilt.
            gridView.CustomDrawColumnHeader -= DrawQuickResultHeader;
            gridView.CustomDrawColumnHeader += DrawQuickResultHeader;
        }
        finally
        {
            gridView.EndUpdate();
        }
    }

    /// <summary>
    /// Runs after the columns exist, because it looks each one up by field name. Fields that have a
    /// fixed grid width are left untouched.
    /// </summary>
    private void ConfigureExecutionColumnWidths(GridView view)
    {
        foreach (var field in this._fields)
        {
            var column = view.Columns[field.Name];
            if (!field.FieldInfo.HasFixedWidthInGrids)
            {
                // Fields that are neither Check nor List keep their width and only get a 75-unit
                // minimum.
                int minimumWidth = 75;
                if (field.FieldMainType == QuickStyleFieldMainType.Check)
                {
                    minimumWidth = 40;
                    column.OptionsColumn.FixedWidth = true;
                    // A default width of 75 becomes 56 for checkbox columns, and any other default
                    // is used as it is. Values are logical units, scaled to the device's DPI.
                    column.Width = view.GridControl.LogicalToDeviceUnits(field.FieldInfo.DefaultWidthInGrids == 75
                        ? 56
                        : field.FieldInfo.DefaultWidthInGrids);
                }
                else if (field.FieldMainType == QuickStyleFieldMainType.List)
                {
                    minimumWidth = 90;
                    column.OptionsColumn.FixedWidth = true;
                    // List columns are at least 140 wide. For example, a default of 100 gives 140,
                    // and a default of 200 stays 200.
                    column.Width = view.GridControl.LogicalToDeviceUnits(Math.Max(140, field.FieldInfo.DefaultWidthInGrids));
                }

                column.MinWidth = view.GridControl.LogicalToDeviceUnits(minimumWidth);
            }
        }
    }

    private static void DrawQuickResultHeader(object sender, ColumnHeaderCustomDrawEventArgs args)
    {
        // Forcing the Normal state draws headers without hover or pressed looks.
        args.Info.State = ObjectState.Normal;
    }

    internal static void ReleaseColumns(GridView view)
    {
        // Editors are collected before Clear, while the columns can still be reached. Distinct
        // makes sure an editor shared by several columns is removed and disposed only once.
        var repositoryItems = view.Columns.Cast<GridColumn>().Select(column => column.ColumnEdit).Where(editor => editor is not null).Distinct().ToArray();
        view.Columns.Clear();
        foreach (var repositoryItem in repositoryItems)
        {
            // The editor is removed from the control's repository before it is disposed, so the
            // grid keeps no reference to a disposed item.
            view.GridControl.RepositoryItems.Remove(repositoryItem);
            repositoryItem.Dispose();
        }
    }

    private void createLeftColumns(ColumnView gridView)
    {
        // Every field whose main type is not Result becomes an editable column.
        foreach (var field in this._fields.Where(field => field.FieldMainType != QuickStyleFieldMainType.Result))
        {
            this.createColumn(field, gridView, true);
        }
    }

    private void createRightColumns(ColumnView gridView)
    {
        // Result fields are created with editing turned off.
        foreach (var field in this._fields.Where(field => field.FieldMainType == QuickStyleFieldMainType.Result))
        {
            this.createColumn(field, gridView, false);
        }
    }

    private void createColumn(QuickStyleField field, ColumnView gridView, bool canEdit)
    {
        switch (field.FieldType)
        {
            // Checkbox-style fields ignore canEdit and are always editable. A List field also gets
            // the result titles as its drop-down choices.
            case QuickStyleFieldType.CheckControl:
                switch (field.FieldMainType)
                {
                    case QuickStyleFieldMainType.List:
                        QuickGridColumnRepositoryAdder.AddColumnDropDownList(field, gridView, true, this._resultTitles);
                        break;

                    case QuickStyleFieldMainType.Check:
                        QuickGridColumnRepositoryAdder.AddColumnCheckBox(field, gridView, true);
                        break;

                    // A CheckControl field whose main type is neither List nor Check cannot be
                    // shown and throws.
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                break;

            case QuickStyleFieldType.TextBoxSingleLine:
                QuickGridColumnRepositoryAdder.AddColumnTextBoxSingleLine(field, gridView, canEdit);
                break;

            case QuickStyleFieldType.NumericIntegerUpDown:
                QuickGridColumnRepositoryAdder.AddColumnNumericIntegerUpDown(field, gridView, canEdit);
                break;

            case QuickStyleFieldType.TextBoxMultiLine:
                QuickGridColumnRepositoryAdder.AddColumnTextBoxMultiLine(field, gridView, canEdit);
                break;

            case QuickStyleFieldType.DatePicker:
                QuickGridColumnRepositoryAdder.AddColumnDatePicker(field, gridView, canEdit);
                break;

            case QuickStyleFieldType.CheckBox:
                QuickGridColumnRepositoryAdder.AddColumnCheckBox(field, gridView, canEdit);
                break;

            case QuickStyleFieldType.DropDownListControl:
                // A plain drop-down gets null choices, unlike the result list above.
                QuickGridColumnRepositoryAdder.AddColumnDropDownList(field, gridView, canEdit, null);
                break;

            case QuickStyleFieldType.EditableHyperLink:
                QuickGridColumnRepositoryAdder.AddColumnEditableHyperLink(field, gridView, canEdit);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
