/*
 * Lets the user edit a report's data definition in a modal dialog: the project database, the
 * queries and the relations between them. Initialize copies the given definition into _edited
 * through an XML round trip, every button changes only that copy, and fillLists rebuilds all lists
 * and combo boxes from it after each change. accept writes the copy back into the same definition
 * object, and only when its connection string is valid, while Cancel leaves the definition as it
 * was. In connection-only mode UpdateUI keeps query and relation editing disabled, so only the
 * database can change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using ZetaShortPaths;
using SybeNix.AppVersion;
using SybeNix.ReportDesigner.Code;
using SybeNix.ReportDesigner.Properties;
using SybeNix.ReportDesigner.UI.Helper.Base;
using SybeNix.ReportRuntime.Code;

namespace SybeNix.ReportDesigner.UI.DataSetEditing
{
    /// <summary>
    /// Edits the data definition of a report: the project database it reads (its connection), the
    /// queries (one table of the report's data set each) and the relations between them. The changes
    /// are made on a copy and written back to the definition only on OK.
    /// </summary>
    public class DataSetEditingMainForm : FormBase
    {
        /// <summary>
        /// The caller's definition; only accept writes into it.
        /// </summary>
        private EvtaLioDesignerDataDefinition _definition;
        /// <summary>
        /// The working copy that every editing step changes; Initialize fills it, so Initialize
        /// must run before the form is shown.
        /// </summary>
        private readonly EvtaLioDesignerDataDefinition _edited = new EvtaLioDesignerDataDefinition();
        private XtraReport _report;
        /// <summary>
        /// When true, only the connection may change; UpdateUI keeps the query and relation buttons
        /// disabled.
        /// </summary>
        private bool _connectionOnly;

        private readonly TextBox _connectionTextBox = new TextBox { Name = "connectionTextBox", ReadOnly = true, Dock = DockStyle.Fill };
        private readonly ListBox _queriesListBox = new ListBox { Name = "queriesListBox", Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly ListBox _relationsListBox = new ListBox { Name = "relationsListBox", Dock = DockStyle.Fill, IntegralHeight = false };
        /// <summary>
        /// Drop-down lists holding query and column names as strings; addRelation casts their
        /// selected items back to string.
        /// </summary>
        private readonly ComboBox _parentQueryComboBox = newComboBox("parentQueryComboBox");
        private readonly ComboBox _parentColumnComboBox = newComboBox("parentColumnComboBox");
        private readonly ComboBox _childQueryComboBox = newComboBox("childQueryComboBox");
        private readonly ComboBox _childColumnComboBox = newComboBox("childColumnComboBox");
        private readonly MySimpleButton _selectConnectionButton = new MySimpleButton { Name = "buttonSelectConnection", Text = Resources.SelectConnection + "…" };
        private readonly MySimpleButton _addQueryButton = new MySimpleButton { Name = "buttonAddQuery", Text = "Add…" };
        private readonly MySimpleButton _editQueryButton = new MySimpleButton { Name = "buttonEditQuery", Text = "Edit…" };
        private readonly MySimpleButton _deleteQueryButton = new MySimpleButton { Name = "buttonDeleteQuery", Text = Resources.SR_Delete };
        private readonly MySimpleButton _addRelationButton = new MySimpleButton { Name = "buttonAddRelation", Text = "Add" };
        private readonly MySimpleButton _deleteRelationButton = new MySimpleButton { Name = "buttonDeleteRelation", Text = Resources.SR_Delete };
        private readonly MySimpleButton _okButton = new MySimpleButton { Name = "buttonOK", Text = "OK" };
        private readonly MySimpleButton _cancelButton = new MySimpleButton { Name = "buttonCancel", Text = Resources.SR_Cancel, DialogResult = DialogResult.Cancel };

        public DataSetEditingMainForm()
        {
            Name = "DataSetEditingMainForm";
            Text = "Report data";
            ClientSize = new Size(640, 520);
            ShowIcon = false;
            ShowInTaskbar = false;
            MinimizeBox = false;
            AcceptButton = _okButton;
            CancelButton = _cancelButton;

            // Two columns: the left takes the remaining width, the right is a fixed 150-pixel
            // column for the buttons, which buttonColumn makes 140 pixels wide.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            addRow(layout, SizeType.AutoSize, new MyLabelControl { Text = "Project database:" }, null);
            addRow(layout, SizeType.AutoSize, _connectionTextBox, _selectConnectionButton);
            addRow(layout, SizeType.AutoSize, new MyLabelControl { Text = "Queries (each one a table of the report's data):" }, null);
            // The two Percent rows, queries here and relations below, get the same weight in
            // addRow and so share the free height evenly.
            addRow(layout, SizeType.Percent, _queriesListBox, buttonColumn(_addQueryButton, _editQueryButton, _deleteQueryButton));
            addRow(layout, SizeType.AutoSize, new MyLabelControl { Text = "Relations (parent query and column, child query and column):" }, null);
            var relationEditor = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, WrapContents = false };
            relationEditor.Controls.AddRange(new Control[] { _parentQueryComboBox, _parentColumnComboBox, _childQueryComboBox, _childColumnComboBox });
            addRow(layout, SizeType.AutoSize, relationEditor, _addRelationButton);
            addRow(layout, SizeType.Percent, _relationsListBox, buttonColumn(_deleteRelationButton));
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40, Padding = new Padding(8, 4, 8, 4) };
            // With right-to-left flow the Cancel button, added first, stands at the right edge and
            // OK to its left.
            bottom.Controls.Add(_cancelButton);
            bottom.Controls.Add(_okButton);
            Controls.Add(layout);
            // Added after the Fill-docked layout, so it is docked first and the layout fills only
            // the space above it.
            Controls.Add(bottom);

            _selectConnectionButton.Click += (_, _) => selectConnection();
            _addQueryButton.Click += (_, _) => addQuery();
            _editQueryButton.Click += (_, _) => editQuery();
            // Double-click goes through editQuery's own Enabled check, so it cannot edit while the
            // Edit button is disabled.
            _queriesListBox.DoubleClick += (_, _) => editQuery();
            _deleteQueryButton.Click += (_, _) => deleteQuery();
            _addRelationButton.Click += (_, _) => addRelation();
            _deleteRelationButton.Click += (_, _) => deleteRelation();
            // Choosing a query refills the matching column list from that query's columns.
            _parentQueryComboBox.SelectedIndexChanged += (_, _) => fillColumns(_parentQueryComboBox, _parentColumnComboBox);
            _childQueryComboBox.SelectedIndexChanged += (_, _) => fillColumns(_childQueryComboBox, _childColumnComboBox);
            _queriesListBox.SelectedIndexChanged += (_, _) => UpdateUI();
            _relationsListBox.SelectedIndexChanged += (_, _) => UpdateUI();
            // Choosing a column may enable the Add relation button, so the state is recomputed.
            foreach (var comboBox in new[] { _parentColumnComboBox, _childColumnComboBox })
            {
                comboBox.SelectedIndexChanged += (_, _) => UpdateUI();
            }
            // The OK button has no DialogResult of its own; accept sets it only after the
            // connection check, so a failed check keeps the form open.
            _okButton.Click += (_, _) => accept();
            Load += dataSetEditingMainForm_Load;
            FormClosing += (_, _) => WinFormsPersistanceHelper.SaveState(this);
        }

        /// <summary>
        /// With <paramref name="connectionOnly"/> (a report being opened whose definition names no usable
        /// database) only the connection is chosen; the queries and relations are those of the file.
        /// </summary>
        public void Initialize(EvtaLioDesignerDataDefinition definition, bool connectionOnly, XtraReport report)
        {
            _definition = definition;
            _connectionOnly = connectionOnly;
            _report = report;
            // Round-tripping through XML gives _edited its own copy, so editing never touches the
            // caller's definition before accept.
            _edited.LoadFromXml(definition.SaveToXml(false));
        }

        public override void UpdateUI()
        {
            base.UpdateUI();

            // OK needs a connection, and so do adding and editing a query; deleting a query does
            // not.
            var hasConnection = !string.IsNullOrEmpty(_edited.ConnectionString);
            _addQueryButton.Enabled = hasConnection && !_connectionOnly;
            _editQueryButton.Enabled = hasConnection && !_connectionOnly && _queriesListBox.SelectedIndex >= 0;
            _deleteQueryButton.Enabled = !_connectionOnly && _queriesListBox.SelectedIndex >= 0;
            // A relation can be added only when both a parent and a child column are chosen.
            _addRelationButton.Enabled = !_connectionOnly && _parentColumnComboBox.SelectedItem != null && _childColumnComboBox.SelectedItem != null;
            _deleteRelationButton.Enabled = !_connectionOnly && _relationsListBox.SelectedIndex >= 0;
            _okButton.Enabled = hasConnection;
        }

        private void dataSetEditingMainForm_Load(object sender, EventArgs e)
        {
            // In the designer there is no definition to show, so nothing is restored or filled.
            if (DesignModeHelper.IsDesignMode)
            {
                return;
            }
            WinFormsPersistanceHelper.RestoreState(this);
            CenterToParent();
            fillLists();
        }

        private void fillLists()
        {
            _connectionTextBox.Text = _edited.ConnectionName ?? string.Empty;
            // The query selection is kept by index and clamped to the new last item: with index 2
            // selected and the third query deleted, two items remain and Math.Min(2, 1) selects
            // index 1. An unset selection of -1 stays -1.
            var selected = _queriesListBox.SelectedIndex;
            _queriesListBox.Items.Clear();
            _queriesListBox.Items.AddRange(_edited.Queries.Select(query => (object)query.Name).ToArray());
            _queriesListBox.SelectedIndex = Math.Min(selected, _queriesListBox.Items.Count - 1);
            _relationsListBox.Items.Clear();
            // Each relation is shown as its name, then parent query and columns, an arrow, then
            // child query and columns; the items follow the order of _edited.Relations, which
            // deleteRelation relies on.
            _relationsListBox.Items.AddRange(_edited.Relations.Select(relation =>
                (object)$"{relation.Name}: {relation.ParentQueryName}.{string.Join(", ", relation.ParentColumnNames)} → {relation.ChildQueryName}.{string.Join(", ", relation.ChildColumnNames)}").ToArray());
            foreach (var comboBox in new[] { _parentQueryComboBox, _childQueryComboBox })
            {
                // Clearing the items drops the previous query choice of both combo boxes.
                comboBox.Items.Clear();
                comboBox.Items.AddRange(_edited.Queries.Select(query => (object)query.Name).ToArray());
            }
            UpdateUI();
        }

        private void selectConnection()
        {
            // The last folder used, kept between sessions, with the user's Documents folder as the
            // first default.
            var initialFolderPath = PersistanceHelper.RestoreValue("SelectProject.InitialDirectory", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)) as string;
            var helper = new SelectProjectHelper(this, initialFolderPath);
            if (helper.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // Remembered so that the next selection starts in the same folder.
            PersistanceHelper.SaveValue("SelectProject.InitialDirectory", helper.FolderPath.FullName);
            // The connection string points to the VistaDB file in the chosen project's folder.
            var connectionString = ProjectHelper.GetConnectionString(new ZspFileOrDirectoryInfo(helper.FilePath.FullName));
            var connection = new Connection(EvtaLioDesignerDataDefinition.GetConnectionName(connectionString), connectionString);
            _edited.ConnectionName = connection.Name;
            _edited.ConnectionString = connection.ConnectionString;
            fillLists();
        }

        private void addQuery()
        {
            // Finds the first number whose formatted default name no existing query has, ignoring
            // case: if the names for 1 and 2 are taken and 3 is free, number ends at 3.
            var number = 1;
            while (_edited.Queries.Any(query => string.Equals(query.Name, string.Format(Resources.ReportDesigner_SR_TableDefaultName, number), StringComparison.OrdinalIgnoreCase)))
            {
                number++;
            }
            var newQuery = new EvtaLioDesignerQueryDefinition
            {
                Name = string.Format(Resources.ReportDesigner_SR_TableDefaultName, number),
                Query = Resources.ReportDesigner_SR_TableDefaultQuery,
            };
            // The new query joins the copy only when its editor closes with OK, and is then
            // selected as the last item.
            if (showQueryEditForm(newQuery))
            {
                _edited.Queries.Add(newQuery);
                fillLists();
                _queriesListBox.SelectedIndex = _queriesListBox.Items.Count - 1;
            }
        }

        private void editQuery()
        {
            // Also reached by double-click, so the Enabled state guards against no connection,
            // connection-only mode and no selection.
            if (!_editQueryButton.Enabled)
            {
                return;
            }
            var query = _edited.Queries[_queriesListBox.SelectedIndex];
            // The editor works on a copy, so Cancel leaves the stored query unchanged.
            var edited = new EvtaLioDesignerQueryDefinition();
            edited.CopyFrom(query);
            if (showQueryEditForm(edited))
            {
                // Relations follow a renamed query.
                foreach (var relation in _edited.Relations)
                {
                    if (relation.ParentQueryName == query.Name) relation.ParentQueryName = edited.Name;
                    if (relation.ChildQueryName == query.Name) relation.ChildQueryName = edited.Name;
                }
                // Copied back only after the relations are updated, because the loop compares
                // against the old name still held in query.Name.
                query.CopyFrom(edited);
                fillLists();
            }
        }

        private bool showQueryEditForm(EvtaLioDesignerQueryDefinition query)
        {
            using (var form = new QueryEditForm())
            {
                // The editor gets the whole working copy and the report, not only the query.
                form.Initialize(_edited, query, _report);
                return form.ShowDialog(this) == DialogResult.OK;
            }
        }

        private void deleteQuery()
        {
            // The list index matches _edited.Queries because fillLists adds the names in that
            // order.
            var query = _edited.Queries[_queriesListBox.SelectedIndex];
            if (confirmDelete(string.Format(Resources.ReportDesigner_SR_ConfirmDeleteQuery, query.Name)))
            {
                _edited.Queries.Remove(query);
                // Relations naming the deleted query as parent or child go with it, so none is
                // left pointing to a missing query.
                _edited.Relations.RemoveAll(relation => relation.ParentQueryName == query.Name || relation.ChildQueryName == query.Name);
                fillLists();
            }
        }

        private void fillColumns(ComboBox queryComboBox, ComboBox columnComboBox)
        {
            // Cleared first, so a query choice with no match leaves an empty column list and Add
            // relation disabled.
            columnComboBox.Items.Clear();
            var query = _edited.Queries.FirstOrDefault(q => q.Name == queryComboBox.SelectedItem as string);
            if (query != null)
            {
                // Report parameters in the query text are expanded against the report before the
                // columns are read.
                columnComboBox.Items.AddRange(_edited.GetQueryColumns(EvtaLioDesignerDataDefinition.ExpandReportParameters(_report, query.Query))
                    .Select(column => (object)column.ColumnName).ToArray());
            }
            UpdateUI();
        }

        private void addRelation()
        {
            // Each relation links exactly one parent column to one child column; its name is
            // formatted from the parent and child query names.
            var relation = new EvtaLioDesignerRelationDefinition
            {
                Name = string.Format(Resources.ReportDesigner_SR_RelationDefaultQuery, _parentQueryComboBox.SelectedItem, _childQueryComboBox.SelectedItem),
                ParentQueryName = (string)_parentQueryComboBox.SelectedItem,
                ChildQueryName = (string)_childQueryComboBox.SelectedItem,
            };
            relation.ParentColumnNames.Add((string)_parentColumnComboBox.SelectedItem);
            relation.ChildColumnNames.Add((string)_childColumnComboBox.SelectedItem);
            _edited.Relations.Add(relation);
            fillLists();
        }

        private void deleteRelation()
        {
            var relation = _edited.Relations[_relationsListBox.SelectedIndex];
            if (confirmDelete(string.Format(Resources.ReportDesigner_SR_ConfirmDeleteRelation, relation.Name)))
            {
                _edited.Relations.Remove(relation);
                fillLists();
            }
        }

        private bool confirmDelete(string text)
        {
            // Returns true only for Yes; No is the default button, so pressing Enter does not
            // delete.
            return MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = this,
                Text = text,
                Caption = $"SybeNix Management {AppVersionInfo.Version.Major} Report Designer",
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2,
            }.SetButtonText(DialogResult.Yes, Resources.SR_Delete).SetButtonText(DialogResult.No, Resources.SR_Cancel)) == DialogResult.Yes;
        }

        /// <summary>
        /// Closes with OK only when the database can be read; the definition then takes the edited copy.
        /// </summary>
        private void accept()
        {
            // On a failed check the user is told and the form stays open with all edits kept.
            if (!_edited.IsConnectionStringValid)
            {
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Resources.ReportDesigner_SR_CustomCommandHandler_needConnectionCallback_Info,
                    Caption = $"SybeNix Management {AppVersionInfo.Version.Major} Report Designer",
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Information,
                });
                return;
            }
            // The definition object itself is reloaded, so the caller keeps its reference and sees
            // the new data.
            _definition.LoadFromXml(_edited.SaveToXml(false));
            DialogResult = DialogResult.OK;
        }

        private static ComboBox newComboBox(string name)
        {
            // DropDownList allows only listed items, so SelectedItem is one of the added names or
            // null.
            return new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, Width = 110 };
        }

        private static void addRow(TableLayoutPanel layout, SizeType sizeType, Control left, Control right)
        {
            // The value 100 matters only for Percent rows, where it weights them equally; AutoSize
            // rows ignore it.
            layout.RowStyles.Add(new RowStyle(sizeType, 100));
            // RowCount++ yields the old count, which is the index of the new row.
            var row = layout.RowCount++;
            left.Dock = DockStyle.Fill;
            layout.Controls.Add(left, 0, row);
            // Rows without a right-hand control leave the button column empty.
            if (right != null)
            {
                layout.Controls.Add(right, 1, row);
            }
        }

        private static Control buttonColumn(params Control[] buttons)
        {
            var column = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true };
            foreach (var button in buttons)
            {
                // 140 pixels keeps the buttons inside the 150-pixel right column.
                button.Width = 140;
                column.Controls.Add(button);
            }
            return column;
        }
    }
}
