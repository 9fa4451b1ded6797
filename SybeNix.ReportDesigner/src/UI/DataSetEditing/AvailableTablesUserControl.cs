/*
 * Lists the tables and report parameters of a data definition, shows the columns of the selected
 * table, and turns double-clicks into text offered to subscribers through WantInsertText. The host
 * calls Initialize before the control loads, because the Load handler reads the stored data
 * definition and report to fill the tables and parameters grids. A focus or selection change
 * rebuilds the columns grid from a one-row query on the selected table. The data button opens up
 * to 1000 rows of that table in a modal form. Table and column names are bracket-quoted before
 * they go into SQL or inserted text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.General.Base;
using SybeNix.ReportDesigner.UI.Helper;
using SybeNix.ReportRuntime.Code;

namespace SybeNix.ReportDesigner.UI.DataSetEditing
{
  public partial class AvailableTablesUserControl : DevExpressXtraUserControlBase
  {
    /// <summary>
    /// Exposes a DataColumn through ColumnName and ColumnType, the field names the columns grid
    /// binds to; ColumnType gives the short type name, such as Int32 for an integer column.
    /// </summary>
    private sealed class ColumnWrapper
    {
      private DataColumn _column;

      public ColumnWrapper(DataColumn column)
      {
        _column = column;
      }

      public string ColumnName
      {
        get
        {
          return _column.ColumnName;
        }
      }

      public string ColumnType
      {
        get
        {
          return _column.DataType.Name;
        }
      }
    }

    /// <summary>
    /// Adapts a report parameter to the ParameterName field bound by the parameters grid, and keeps
    /// the parameter itself so a double-click can check its type.
    /// </summary>
    private sealed class ParameterWrapper
    {
      public ParameterWrapper(DevExpress.XtraReports.Parameters.Parameter parameter)
      {
        Parameter = parameter;
      }

      public DevExpress.XtraReports.Parameters.Parameter Parameter
      {
        get;
      }

      public string ParameterName
      {
        get
        {
          return Parameter.Name;
        }
      }
    }

    /// <summary>
    /// Gives each table name a TableName property, which is the field name the tables grid binds
    /// to.
    /// </summary>
    private sealed class TableWrapper
    {
      public TableWrapper(string tableName)
      {
        TableName = tableName;
      }

      public string TableName
      {
        get;
      }
    }

    private EvtaLioDesignerDataDefinition _dataDefinition;
    private DevExpress.XtraReports.UI.XtraReport _report;

    public AvailableTablesUserControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Stores the values that Load and the event handlers read, so it must run before the control
    /// is loaded.
    /// </summary>
    public void Initialize(EvtaLioDesignerDataDefinition dataDefinition, DevExpress.XtraReports.UI.XtraReport report)
    {
      _dataDefinition = dataDefinition;
      _report = report;
    }

    private void AvailableTablesUserControl_Load(object sender, EventArgs e)
    {
      // In the designer no data definition or report is set, so data access is skipped.
      if (!DesignModeHelper.IsDesignMode)
      {
        availableTablesGridControl.DataSource = _dataDefinition.GetTableNames().Select(tableName => new TableWrapper(tableName)).ToArray();

        List<ParameterWrapper> parameters = new List<ParameterWrapper>();
        foreach (var parameter in _report.Parameters)
        {
          parameters.Add(new ParameterWrapper(parameter));
        }
        availableParametersGridControl.DataSource = parameters.ToArray();
      }
    }

    /// <summary>
    /// The parameters grid is wired to this handler too, yet the refresh always reads the tables
    /// grid's selection.
    /// </summary>
    private void availableTablesGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
      if (!DesignModeHelper.IsDesignMode)
      {
        fillDetails();
      }
    }

    private void availableTablesGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
    {
      if (!DesignModeHelper.IsDesignMode)
      {
        fillDetails();
        // The data button works on a single table, so it is enabled only when exactly one table
        // row is selected.
        buttonData.Enabled = availableTablesGridView.GetSelectedDataRowCount() == 1;
      }
    }

    /// <summary>
    /// Brackets a name and doubles each closing bracket inside it, so a]b becomes [a]]b] and cannot
    /// end the quoted identifier early; null is treated as an empty name.
    /// </summary>
    private static string quoteTableName(string tableName)
    {
      return "[" + (tableName ?? string.Empty).Replace("]", "]]") + "]";
    }

    private void fillDetails()
    {
      if (availableTablesGridView.GetSelectedDataRowCount() > 0)
      {
        TableWrapper table = availableTablesGridView.GetRow(availableTablesGridView.GetSelectedRows()[0]) as TableWrapper;
        // Only the column schema is needed here, so the query fetches at most one row.
        columnsGridControl.DataSource = _dataDefinition.GetQueryColumns("SELECT TOP 1 * FROM " + quoteTableName(table.TableName))
          .Select(column => new ColumnWrapper(column)).ToArray();
        columnsGridView.RefreshData();
      }
      else
      {
        // With no table selected, the columns grid is emptied.
        columnsGridControl.DataSource = null;
        columnsGridView.RefreshData();
      }
    }

    /// <summary>
    /// Relies on the button being enabled only while one table is selected; the using block
    /// disposes the form after its modal dialog closes.
    /// </summary>
    private void buttonData_Click(object sender, EventArgs e)
    {
      TableWrapper table = availableTablesGridView.GetRow(availableTablesGridView.GetSelectedRows()[0]) as TableWrapper;
      using (QueryResultForm form = new QueryResultForm())
      {
        form.Initialize(_dataDefinition.ConnectionString, "SELECT TOP 1000 * FROM " + quoteTableName(table.TableName));
        form.ShowDialog(this);
      }
    }

    #region Events ---------------------------------------------------------------------

    public event EventHandler<WantInsertTextEventArgs> WantInsertText;

    public sealed class WantInsertTextEventArgs : EventArgs
    {
      public WantInsertTextEventArgs(string text)
      {
        Text = text;
      }

      public string Text
      {
        get;
      }
    }

    private void availableTablesGridView_DoubleClick(object sender, EventArgs e)
    {
      if (availableTablesGridView.GetSelectedDataRowCount() > 0)
      {
        TableWrapper table = availableTablesGridView.GetRow(availableTablesGridView.GetSelectedRows()[0]) as TableWrapper;
        doWantInsertText(quoteTableName(table.TableName));
      }
    }

    private void availableParametersGridView_DoubleClick(object sender, EventArgs e)
    {
      if (availableParametersGridView.GetSelectedDataRowCount() > 0)
      {
        ParameterWrapper parameter = availableParametersGridView.GetRow(availableParametersGridView.GetSelectedRows()[0]) as ParameterWrapper;
        // Doubled braces are escapes, so a parameter named Id yields {{Id}}, and a string
        // parameter is wrapped in single quotes as '{{Id}}'.
        doWantInsertText(string.Format("{1}{{{{{0}}}}}{1}",
                                      parameter.Parameter.Name,
                                      parameter.Parameter.Type == typeof(string) ? "'" : string.Empty));
      }
    }

    private void columnsGridView_DoubleClick(object sender, EventArgs e)
    {
      if (columnsGridView.GetSelectedDataRowCount() > 0)
      {
        // The table comes from the tables grid's selection, because the listed columns belong to
        // it; Orders and Id give [Orders].[Id].
        TableWrapper table = availableTablesGridView.GetRow(availableTablesGridView.GetSelectedRows()[0]) as TableWrapper;
        ColumnWrapper column = columnsGridView.GetRow(columnsGridView.GetSelectedRows()[0]) as ColumnWrapper;
        doWantInsertText($"{quoteTableName(table.TableName)}.{quoteTableName(column.ColumnName)}");
      }
    }

    private void doWantInsertText(string text)
    {
      // Copying the handler to a local keeps it from becoming null between the check and the call;
      // empty text is never raised.
      EventHandler<WantInsertTextEventArgs> handler = WantInsertText;
      if (handler != null && !string.IsNullOrEmpty(text))
      {
        handler(this, new WantInsertTextEventArgs(text));
      }
    }

    #endregion
  }
}
