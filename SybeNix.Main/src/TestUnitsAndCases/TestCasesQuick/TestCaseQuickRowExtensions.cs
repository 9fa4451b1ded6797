/*
 * Moves test case quick rows between stored TestCaseQuickRow objects and an editable DataTable.
 * TestCasesQuickDataSourceGenerator builds one column for each style-column field, tagging each
 * column with its QuickStyleField under the extended property "F". It also adds a hidden object
 * column that holds the quick row itself. TestCaseQuickRowStorer reads such a DataRow back,
 * writing every cell and the row's order position to storage. Both classes depend on the
 * "_ZT_HIDDEN_COLUMN" name and the "F" key, so these must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Main.TestUnitsAndCases.TestCasesQuick
{
  /// <summary>
  /// The protected virtual hooks wrap the project and database calls, so a subclass can replace
  /// them.
  /// </summary>
  public class TestCaseQuickRowStorer
  {
    private readonly TestCaseVariant _testCaseVariant;
    public TestCaseQuickRowStorer(TestCaseVariant testCaseVariant)
    {
      _testCaseVariant = testCaseVariant;
    }

    public void StoreRowToObject(TestCaseQuickRow? destinationRow, DataRow sourceRow, int index)
    {
      // A null destination stands for a new grid row, so a fresh quick row is created through the
      // project's test case manager.
      if (destinationRow is null)
        destinationRow = CreateQuickRow();
      
      destinationRow.Variant = _testCaseVariant;
      // The row is stored if empty and then placed in the hidden column, so later reads of
      // sourceRow reach this same object.
      destinationRow.StoreIfEmpty();
      sourceRow["_ZT_HIDDEN_COLUMN"] = destinationRow;

      EnsureQuickCells(destinationRow);
      foreach (DataColumn dc in sourceRow.Table.Columns)
      {
        if (dc.ColumnName == "_ZT_HIDDEN_COLUMN")
          continue;
        // Each data column is expected to carry its field under "F", as generateColumns sets it.
        QuickStyleField field = (QuickStyleField)dc.ExtendedProperties["F"]!;
        TestCaseQuickCell? cel = ReadQuickCell(destinationRow, field);

        // This check runs once per column. For a row that no longer exists, every cell is skipped,
        // yet its order position is still set and Store is still called.
        if (QuickRowExists(destinationRow) == false)
        {
          LogCentral.Current.Info($"TestCaseQuickEditRow mit ID '{destinationRow.ID}' ist nicht (mehr) vorhanden. Speichere TestCaseQuickCell mit ID '{cel?.ID}' NICHT.");
          continue;
        }

        // ValueRaw keeps the entered text. Value holds the Markdown-converted HTML when the field
        // allows Markdown, and the same text otherwise.
        cel!.ValueRaw = DBHelper.ReadFieldString(sourceRow[dc]);
        cel.Value = field.FieldInfo.AllowMarkdown ? MarkdownToHtmlConverter.Convert(DBHelper.ReadFieldString(sourceRow[dc])) : DBHelper.ReadFieldString(sourceRow[dc]);
        cel.Store();
      }
      // The caller's index becomes OrderPosition, so the grid order persists.
      destinationRow.OrderPosition = index;
      destinationRow.Store();
    }

    protected virtual TestCaseQuickRow CreateQuickRow()
    {
      return _testCaseVariant.Project.TestCaseManager.CreateNewTestCaseQuickRow();
    }

    protected virtual void EnsureQuickCells(TestCaseQuickRow row)
    {
      row.EnsureCells();
    }

    protected virtual TestCaseQuickCell? ReadQuickCell(TestCaseQuickRow row, QuickStyleField field)
    {
      return row.Cells.GetCellForStyleField(field);
    }

    protected virtual bool QuickRowExists(TestCaseQuickRow row)
    {
      return row.ExistsInDb();
    }
  }

  internal sealed class TestCasesQuickDataSourceGenerator
  {
    private readonly IEnumerable<QuickStyleField> _fields;
    private readonly TestCaseQuickRowCollection _rows;
    private readonly Func<TestCaseQuickRow, TestCaseQuickCellCollection> _readCells;

    /// <summary>
    /// Reads cells through row.Cells. The other constructor takes a delegate so cells can come from
    /// elsewhere.
    /// </summary>
    public TestCasesQuickDataSourceGenerator(QuickStyle style, TestCaseQuickRowCollection rows)
      : this(style.Fields, rows, row => row.Cells)
    {
    }

    public TestCasesQuickDataSourceGenerator(
      IEnumerable<QuickStyleField> fields,
      TestCaseQuickRowCollection rows,
      Func<TestCaseQuickRow, TestCaseQuickCellCollection> readCells)
    {
      _fields = fields;
      _rows = rows;
      _readCells = readCells;
    }

    public DataTable Generate()
    {
      var table = new DataTable("TestCaseQuick");

      generateColumns(table);
      generateRows(table);

      return table;
    }

    private void generateColumns(DataTable table)
    {
      // Only StyleColumn fields become columns, and the hidden column is added after them.
      foreach (QuickStyleField field in _fields.Where(field => field.FieldMainType == QuickStyleFieldMainType.StyleColumn))
        table.Columns.Add(createColumn(field));

      var hiddenDC = new DataColumn("_ZT_HIDDEN_COLUMN", typeof(object))
      {
        Caption = "_ZT_HIDDEN_COLUMN"
      };
      table.Columns.Add(hiddenDC);
    }

    private static DataColumn createColumn(QuickStyleField field)
    {
      // The column type comes from the field type's .NET type. The field itself is kept under "F"
      // for doFillRow and the storer.
      return new DataColumn(field.Name, field.FieldType.NetType())
      {
        Caption = field.Name,
        ExtendedProperties =
        {
          ["F"] = field
        }
      };
    }

    private void generateRows(DataTable table)
    {
      // A null or empty row collection yields a table with columns but no rows.
      if (_rows != null && _rows.Count > 0)
      {
        foreach (var quickRow in _rows)
        {
          var newRow = table.NewRow();
          doFillRow(newRow, quickRow);
          table.Rows.Add(newRow);
        }
      }
    }

    private void doFillRow(DataRow row, TestCaseQuickRow quickRow)
    {
      var cellsCollection = _readCells(quickRow);
      foreach (var column in row.Table.Columns.Cast<DataColumn>())
      {
        // Spalte mit Verknüpfung zur quickrow
        if (column.ColumnName == "_ZT_HIDDEN_COLUMN")
        {
          row[column] = quickRow;
          continue;
        }

        QuickStyleField? field = (QuickStyleField?)column.ExtendedProperties["F"];
        var info = field?.FieldInfo;

        var cell = cellsCollection.GetCellForStyleField(field);

        // Values are converted for editing without Markdown conversion, so the grid shows raw
        // text. The storer converts again on save.
        var formatInformation = new ConvertFormFormatInformation { AllowMarkdown = false, Convert = false, IsDuringEditing = true };
        // When the row has no cell for the field, the field's expanded default value is shown
        // instead.
        row[column] = cell != null
          ? field?.ConvertValue(cell.ValueRaw, formatInformation)
          : field?.ConvertValue(info?.DefaultValueExpanded, formatInformation);
      }
    }
  }
}
