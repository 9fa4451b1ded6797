/*
 * Runs one SQL text against a report database and shows the rows it returns in a read-only grid,
 * with their count below. Initialize only stores the connection string and the SQL; the query runs
 * in the Load handler, which picks a SQL Server or a VistaDB filler by the connection string.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.ReportDesigner.Properties;
using SybeNix.ReportDesigner.UI.Helper.Base;
using SybeNix.ReportRuntime.Code;

namespace SybeNix.ReportDesigner.UI.DataSetEditing
{
    /// <summary>
    /// Shows the rows a query returns from the report's database, with their count. Initialize must be
    /// called before the form loads, because Load runs the query.
    /// </summary>
    public class QueryResultForm : FormBase
    {
        /// <summary>
        /// Read-only, with no adding or deleting of rows, so the grid only displays the result.
        /// </summary>
        private readonly DataGridView _resultGrid = new DataGridView
        {
            Name = "resultGrid",
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells,
        };
        private readonly MyLabelControl _countLabel = new MyLabelControl { Name = "countLabel", Dock = DockStyle.Left, AutoSize = true };
        private string _connectionString;
        private string _sql;

        public QueryResultForm()
        {
            Text = "Query result";
            ClientSize = new Size(760, 480);
            ShowIcon = false;
            ShowInTaskbar = false;
            MinimizeBox = false;

            var closeButton = new MySimpleButton { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right, Width = 90 };
            var bottomPanel = new Panel { Dock = DockStyle.Bottom, Height = 34, Padding = new Padding(8, 4, 8, 4) };
            bottomPanel.Controls.Add(_countLabel);
            // The count label docks left and Close docks right in the bottom panel; Close is also
            // the Cancel button, so Escape closes the form.
            bottomPanel.Controls.Add(closeButton);
            Controls.Add(_resultGrid);
            // Added after the Fill-docked grid, so it is docked first and the grid fills only the
            // space above it.
            Controls.Add(bottomPanel);
            CancelButton = closeButton;
            Load += queryResultForm_Load;
            FormClosing += (_, _) => WinFormsPersistanceHelper.SaveState(this);
        }

        public void Initialize(string connectionString, string sql)
        {
            _connectionString = connectionString;
            _sql = sql;
        }

        private void queryResultForm_Load(object sender, EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return;
            }
            WinFormsPersistanceHelper.RestoreState(this);
            CenterToParent();

            // SQL Server gets the connection string without its provider part, the embedded database the full one.
            IReportDataSetFiller filler = EvtaLioDesignerDataDefinition.IsSqlServerConnection(_connectionString)
                ? new SqlServerReportDataSetFiller()
                : new VistaDBReportDataSetFiller();
            // The filler gets both the stripped and the full connection string and adds its tables
            // to a new DataSet.
            var dataSet = filler.Fill(new DataSet(), ConnectionHelper.RemoveProviderFromConnectionString(_connectionString), _connectionString, _sql);
            // When no table comes back an empty one is shown, so the grid is empty and the count
            // reads zero.
            var table = dataSet.Tables.Count > 0 ? dataSet.Tables[0] : new DataTable();

            _resultGrid.DataSource = table;
            // Exactly one row uses the singular text; any other count, zero included, is formatted
            // into the plural text, so 5 rows give the plural text with 5.
            _countLabel.Text = table.Rows.Count == 1 ? Resources.SR_OneRecord : string.Format(Resources.SR_CountRecords, table.Rows.Count);
        }
    }
}
