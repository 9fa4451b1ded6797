/*
 * Builds the columns of a DevExpress GridView from the column-type fields of a quick style,
 * picking an editor for each field type through QuickGridColumnRepositoryAdder. CreateColumns
 * turns off automatic column widths, and CreateColumnsCore clears the old columns, removes and
 * disposes their editors, adds one column per field and records a width for it in logical pixels.
 * GetConfiguredWidth later reads that record, scaled to a control's DPI. The recorded widths live
 * in a static table shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using SybeNix.Runtime.Code.BusinessLogic.Quicks;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using Control = System.Windows.Forms.Control;

namespace SybeNix.Main.TestUnitsAndCases.TestCasesQuick
{
  internal sealed class TestCaseQuickGridColumnCreator
  {
    /// <summary>
    /// The table holds its column keys weakly, so an entry goes away once its column is collected.
    /// </summary>
    private static readonly ConditionalWeakTable<GridColumn, ConfiguredWidth>
      ConfiguredWidths = new();

    private sealed record ConfiguredWidth(int LogicalPixels);

    internal static int GetConfiguredWidth(GridColumn column, Control control)
    {
      if (!ConfiguredWidths.TryGetValue(column, out var configuredWidth))
      {
        // Columns that have no recorded width fall back to their current Width.
        return column.Width;
      }

      // At 144 DPI (150%), 90 logical pixels become 135 device pixels.
      return control.LogicalToDeviceUnits(configuredWidth.LogicalPixels);
    }

    private IEnumerable<QuickStyleField> _fields;
    private bool _allowEdit;

    public TestCaseQuickGridColumnCreator(IEnumerable<QuickStyleField> fields, bool allowEdit)
    {
      _fields = fields;
      _allowEdit = allowEdit;
    }

    public TestCaseQuickGridColumnCreator(QuickStyle style, bool allowEdit) : this(style.Fields, allowEdit)
    {
    }

    public void CreateColumns(DataTable table, GridView gridView)
    {
      // The finally block restores this setting even if an adder or an unknown field type throws.
      var previousAutoWidth = gridView.OptionsView.ColumnAutoWidth;
      gridView.OptionsView.ColumnAutoWidth = false;

      try
      {
        CreateColumnsCore(gridView);
      }
      finally
      {
        gridView.OptionsView.ColumnAutoWidth = previousAutoWidth;
      }
    }

    private void CreateColumnsCore(GridView gridView)
    {
      // Entferne die von anderen Quicks übrig gebliebenen RepositoryItems
      RepositoryItem[] repositoryItems = gridView.Columns
        .Cast<GridColumn>()
        .Select(column => column.ColumnEdit)
        .Where(editor => editor is not null)
        .Distinct()
        .ToArray();
      // Editors are gathered before the columns are cleared, because the columns are what
      // reference them. Distinct keeps an editor shared by several columns from being disposed
      // twice.
      gridView.Columns.Clear();
      foreach (RepositoryItem repositoryItem in repositoryItems)
      {
        gridView.GridControl.RepositoryItems.Remove(repositoryItem);
        repositoryItem.Dispose();
      }

      foreach (QuickStyleField quickStyleField in _fields.Where(field => field.FieldMainType == QuickStyleFieldMainType.Column))
      {
        createColumn(quickStyleField, gridView);

        // This takes the last column, assuming createColumn appends exactly one.
        var column = gridView.Columns[gridView.Columns.Count - 1];

        // A Date field with DefaultWidthInGrids 60 gets Math.Max(60, 90) = 90, while one with 120
        // keeps 120.
        int minimumWidth = quickStyleField.FieldType switch
        {
          QuickStyleFieldType.IntegerNumber or QuickStyleFieldType.OptCheckBox
                      => 28,
          QuickStyleFieldType.Date or QuickStyleFieldType.DropDown => 90,
          _ => 75
        };
        ConfiguredWidths.Add(column, new(Math.Max(quickStyleField.FieldInfo.DefaultWidthInGrids, minimumWidth)));
      }

      // Unsubscribing first keeps a single handler attached when the same view is rebuilt.
      gridView.CustomDrawColumnHeader -= DrawQuickColumnHeader;
      gridView.CustomDrawColumnHeader += DrawQuickColumnHeader;
    }

    private static void DrawQuickColumnHeader(object sender, ColumnHeaderCustomDrawEventArgs args)
    {
      // Every header is drawn in the normal state, so hover and pressed highlighting do not
      // appear.
      args.Info.State = ObjectState.Normal;
    }

    private void createColumn(QuickStyleField field, ColumnView gridView)
    {
      switch (field.FieldType)
      {
        case QuickStyleFieldType.NormalText:
          QuickGridColumnRepositoryAdder.AddColumnTextBoxSingleLine(field, gridView, _allowEdit);
          break;

        case QuickStyleFieldType.IntegerNumber:
          QuickGridColumnRepositoryAdder.AddColumnNumericIntegerUpDown(field, gridView, _allowEdit);
          break;

        case QuickStyleFieldType.Memo:
          QuickGridColumnRepositoryAdder.AddColumnTextBoxMultiLine(field, gridView, _allowEdit);
          break;

        case QuickStyleFieldType.Date:
          QuickGridColumnRepositoryAdder.AddColumnDatePicker(field, gridView, _allowEdit);
          break;

        case QuickStyleFieldType.OptCheckBox:
          QuickGridColumnRepositoryAdder.AddColumnCheckBox(field, gridView, _allowEdit);
          break;

        case QuickStyleFieldType.DropDown:
          QuickGridColumnRepositoryAdder.AddColumnDropDownList(field, gridView, _allowEdit, null);
          break;

        case QuickStyleFieldType.Hyperlink:
          QuickGridColumnRepositoryAdder.AddColumnEditableHyperLink(field, gridView, _allowEdit);
          break;
        default:
          // A field type without a case stops column creation at that field.
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
