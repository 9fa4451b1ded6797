/*
 * Dialog that edits the name and SQL text of one report query. Outside design mode the constructor
 * covers the designer's memo box with a syntax-coloring editor, and every later read or write of
 * the query text goes through that editor. Initialize must run before the form loads, because
 * Load, Test, Show and OK all read the stored definitions. Any edit re-evaluates which buttons are
 * enabled. Test runs the SQL against SQL Server or VistaDB, Show opens a result dialog, and OK
 * writes the trimmed name and query back into the stored query definition.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraReports.UI;

using ExtendedControlsLibrary;
using ExtendedControlsLibrary.General.Base;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized.MessageBox;

using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;

using SybeNix.AppVersion;
using SybeNix.ReportDesigner.Properties;
using SybeNix.ReportDesigner.UI.Helper;
using SybeNix.ReportRuntime.Code;

namespace SybeNix.ReportDesigner.UI.DataSetEditing
{
    public class QueryEditForm : DevExpressXtraFormBase
    {
        /// <summary>
        /// These three stay null until Initialize runs; the null-forgiving reads below rely on that
        /// call having happened first.
        /// </summary>
        private EvtaLioDesignerDataDefinition? _dataDefinition;
        private EvtaLioDesignerQueryDefinition? _queryDefinition;
        private XtraReport? _report;
        /// <summary>
        /// Created only by switchSqlEditor, so it stays null in design mode, which is why each
        /// handler checks the same design-mode flag before touching it.
        /// </summary>
        private ExtendedControls.ScintillaSyntaxColoringEditorControl? _sqlEditor;

        private IContainer components;
        private MyPanelControl panelControl1;
        private MySimpleButton buttonOK;
        private MySimpleButton buttonCancel;
        private MyMemoEdit queryTextBox;
        private MySimpleButton buttonShow;
        private MySimpleButton buttonTest;
        private AvailableTablesUserControl availableTablesUserControl1;
        private MyTextEdit nameTextBox;
        private MyLabelControl labelControl1;
        private MyLabelControl labelControl2;
        private TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem buttonMenuImport;
        private BarButtonItem buttonMenuLink;

        public QueryEditForm()
        {
            InitializeComponent();

            if (DesignModeHelper.IsDesignMode is false)
            {
                switchSqlEditor();
            }
        }

        /// <summary>
        /// The new editor copies the memo's anchor, location, tab index and size so it takes the
        /// memo's slot; the memo is hidden but stays in its parent.
        /// </summary>
        private void switchSqlEditor()
        {
            _sqlEditor = new ExtendedControls.ScintillaSyntaxColoringEditorControl
            {
                Anchor = queryTextBox.Anchor,
                Location = queryTextBox.Location,
                TabIndex = queryTextBox.TabIndex,
                Size = queryTextBox.Size,
                Visible = true
            };
            // Routes editor changes into the memo's change handler so button state follows typing
            // in the visible editor.
            _sqlEditor.SoruceTextChanged += (c, e) =>
            {
                queryTextBox_EditValueChanged(this, EventArgs.Empty);
            };

            queryTextBox.Visible = false;
            queryTextBox.Parent!.Controls.Add(_sqlEditor);
        }

        private void updateUI()
        {
            // OK needs a non-blank name and query, while Test and Show need only a query; for
            // example, name "  " with query "SELECT 1" enables Test and Show but leaves OK
            // disabled.
            buttonOK.Enabled = nameTextBox.Text.Trim().Length > 0 && _sqlEditor!.Text.Trim().Length > 0;
            buttonTest.Enabled = buttonShow.Enabled = _sqlEditor!.Text.Trim().Length > 0;
        }

        public void Initialize(EvtaLioDesignerDataDefinition dataDefinition, EvtaLioDesignerQueryDefinition queryDefinition, XtraReport report)
        {
            _dataDefinition = dataDefinition;
            _queryDefinition = queryDefinition;
            _report = report;

            availableTablesUserControl1.Initialize(dataDefinition, report);
        }

        private void QueryEditForm_Load(object sender, EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode is false)
            {
                // CenterToParent runs after the restore, so the final position comes from
                // centering.
                WinFormsPersistanceHelper.RestoreState(this);
                CenterToParent();

                nameTextBox.Text = _queryDefinition!.Name;
                _sqlEditor!.Text = _queryDefinition!.Query;

                // Called directly so the buttons match the loaded values even if filling the
                // fields raises no change event.
                updateUI();
            }
        }

        private void QueryEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DesignModeHelper.IsDesignMode is false)
            {
                WinFormsPersistanceHelper.SaveState(this);
            }
        }

        private void nameTextBox_EditValueChanged(object sender, EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode is false)
            {
                updateUI();
            }
        }

        private void queryTextBox_EditValueChanged(object sender, EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode is false)
            {
                updateUI();
            }
        }

        /// <summary>
        /// The button's DialogResult is OK, so the dialog closes after this handler; Cancel leaves
        /// the definition untouched.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            _queryDefinition!.Name = nameTextBox.Text.Trim();
            _queryDefinition!.Query = _sqlEditor!.Text.Trim();
        }

        private void buttonTest_Click(object sender, EventArgs e)
        {
            // SQL Server gets ConnectionStringWithoutProvider, while VistaDB gets the full
            // ConnectionString.
            if (EvtaLioDesignerDataDefinition.IsSqlServerConnection(_dataDefinition!.ConnectionString))
            {
                using (Microsoft.Data.SqlClient.SqlConnection conn = new Microsoft.Data.SqlClient.SqlConnection(_dataDefinition!.ConnectionStringWithoutProvider))
                {
                    conn.Open();

                    Microsoft.Data.SqlClient.SqlCommand cmd = new Microsoft.Data.SqlClient.SqlCommand();
                    cmd.Connection = conn;
                    // Report parameters are expanded into the trimmed TextOrSelected text before
                    // execution; any returned rows are discarded by ExecuteNonQuery.
                    cmd.CommandText = EvtaLioDesignerDataDefinition.ExpandReportParameters(_report!, _sqlEditor!.TextOrSelected.Trim());
                    cmd.ExecuteNonQuery();
                }
            }
            else
            {
                using (VistaDB.Provider.VistaDBConnection conn = new VistaDB.Provider.VistaDBConnection(_dataDefinition!.ConnectionString))
                {
                    conn.Open();

                    VistaDB.Provider.VistaDBCommand cmd = new VistaDB.Provider.VistaDBCommand();
                    cmd.Connection = conn;
                    cmd.CommandText = EvtaLioDesignerDataDefinition.ExpandReportParameters(_report!, _sqlEditor!.TextOrSelected.Trim());
                    cmd.ExecuteNonQuery();
                }
            }

            // Reached only when opening and executing did not throw; a failure propagates out of
            // the handler and this message is skipped.
            MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = this,
                Text = Resources.ReportDesigner_SR_QuerySuccessful,
                Caption = $"SybeNix Management {AppVersionInfo.Version.Major} Report Designer",
                Buttons = MessageBoxButtons.OK,
                Icon = MessageBoxIcon.Information
            });
        }

        private void buttonShow_Click(object sender, EventArgs e)
        {
            using (QueryResultForm frm = new QueryResultForm())
            {
                // Unlike Test, this passes the full connection string, including the provider
                // part, along with the parameter-expanded SQL.
                frm.Initialize(_dataDefinition!.ConnectionString, EvtaLioDesignerDataDefinition.ExpandReportParameters(_report!, _sqlEditor!.TextOrSelected.Trim()));
                frm.ShowDialog(this);
            }
        }

        private void availableTablesUserControl1_WantInsertText(object sender, AvailableTablesUserControl.WantInsertTextEventArgs e)
        {
            // The text from the tables list replaces the editor's current selection, then focus
            // returns to the editor so typing can continue there.
            _sqlEditor!.SelectedText = e.Text;

            _sqlEditor.Select();
            _sqlEditor.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // components owns the BarManager, so disposing it also releases the bars.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout built in the designer; buttonOK and buttonCancel become AcceptButton and
        /// CancelButton, so Enter and Escape close the dialog with their DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(QueryEditForm));
            nameTextBox = new MyTextEdit();
            labelControl1 = new MyLabelControl();
            labelControl2 = new MyLabelControl();
            buttonShow = new MySimpleButton();
            queryTextBox = new MyMemoEdit();
            buttonTest = new MySimpleButton();
            availableTablesUserControl1 = new AvailableTablesUserControl();
            panelControl1 = new MyPanelControl();
            tableLayoutPanel1 = new TableLayoutPanel();
            panel2 = new System.Windows.Forms.Panel();
            panel1 = new System.Windows.Forms.Panel();
            buttonOK = new MySimpleButton();
            buttonCancel = new MySimpleButton();
            barManager = new BarManager(components);
            barDockControlTop = new BarDockControl();
            barDockControlBottom = new BarDockControl();
            barDockControlLeft = new BarDockControl();
            barDockControlRight = new BarDockControl();
            buttonMenuImport = new BarButtonItem();
            buttonMenuLink = new BarButtonItem();
            ((ISupportInitialize)nameTextBox.Properties).BeginInit();
            ((ISupportInitialize)queryTextBox.Properties).BeginInit();
            ((ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            panel2.SuspendLayout();
            panel1.SuspendLayout();
            ((ISupportInitialize)barManager).BeginInit();
            SuspendLayout();
            //
            // nameTextBox
            //
            resources.ApplyResources(nameTextBox, "nameTextBox");
            nameTextBox.Bold = false;
            nameTextBox.Name = "nameTextBox";
            nameTextBox.Properties.Appearance.Font = (Font)resources.GetObject("nameTextBox.Properties.Appearance.Font");
            nameTextBox.Properties.Appearance.Options.UseFont = true;
            nameTextBox.Properties.NullValuePrompt = resources.GetString("nameTextBox.Properties.NullValuePrompt");
            nameTextBox.EditValueChanged += nameTextBox_EditValueChanged;
            //
            // labelControl1
            //
            labelControl1.Appearance.Font = (Font)resources.GetObject("labelControl1.Appearance.Font");
            labelControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.Name = "labelControl1";
            //
            // labelControl2
            //
            labelControl2.Appearance.Font = (Font)resources.GetObject("labelControl2.Appearance.Font");
            labelControl2.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl2, "labelControl2");
            labelControl2.Name = "labelControl2";
            //
            // buttonShow
            //
            resources.ApplyResources(buttonShow, "buttonShow");
            buttonShow.Appearance.Font = (Font)resources.GetObject("buttonShow.Appearance.Font");
            buttonShow.Appearance.Options.UseFont = true;
            buttonShow.Name = "buttonShow";
            buttonShow.WantDrawFocusRectangle = true;
            buttonShow.Click += buttonShow_Click;
            //
            // queryTextBox
            //
            resources.ApplyResources(queryTextBox, "queryTextBox");
            queryTextBox.Name = "queryTextBox";
            queryTextBox.Properties.AcceptsTab = true;
            queryTextBox.Properties.Appearance.Font = (Font)resources.GetObject("queryTextBox.Properties.Appearance.Font");
            queryTextBox.Properties.Appearance.Options.UseFont = true;
            queryTextBox.Properties.NullValuePrompt = resources.GetString("queryTextBox.Properties.NullValuePrompt");
            queryTextBox.EditValueChanged += queryTextBox_EditValueChanged;
            //
            // buttonTest
            //
            resources.ApplyResources(buttonTest, "buttonTest");
            buttonTest.Appearance.Font = (Font)resources.GetObject("buttonTest.Appearance.Font");
            buttonTest.Appearance.Options.UseFont = true;
            buttonTest.Name = "buttonTest";
            buttonTest.WantDrawFocusRectangle = true;
            buttonTest.Click += buttonTest_Click;
            //
            // availableTablesUserControl1
            //
            availableTablesUserControl1.Appearance.BackColor = (Color)resources.GetObject("availableTablesUserControl1.Appearance.BackColor");
            availableTablesUserControl1.Appearance.Font = (Font)resources.GetObject("availableTablesUserControl1.Appearance.Font");
            availableTablesUserControl1.Appearance.Options.UseBackColor = true;
            availableTablesUserControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(availableTablesUserControl1, "availableTablesUserControl1");
            availableTablesUserControl1.Name = "availableTablesUserControl1";
            availableTablesUserControl1.WantInsertText += availableTablesUserControl1_WantInsertText;
            //
            // panelControl1
            //
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(tableLayoutPanel1);
            panelControl1.Controls.Add(buttonOK);
            panelControl1.Controls.Add(buttonCancel);
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Name = "panelControl1";
            //
            // tableLayoutPanel1
            //
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(panel2, 0, 1);
            tableLayoutPanel1.Controls.Add(panel1, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            //
            // panel2
            //
            panel2.BackColor = Color.Transparent;
            panel2.Controls.Add(availableTablesUserControl1);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            //
            // panel1
            //
            panel1.BackColor = Color.Transparent;
            panel1.Controls.Add(nameTextBox);
            panel1.Controls.Add(buttonTest);
            panel1.Controls.Add(queryTextBox);
            panel1.Controls.Add(labelControl1);
            panel1.Controls.Add(buttonShow);
            panel1.Controls.Add(labelControl2);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            //
            // buttonOK
            //
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Appearance.Font = (Font)resources.GetObject("buttonOK.Appearance.Font");
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
            buttonOK.Click += buttonOK_Click;
            //
            // buttonCancel
            //
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = (Font)resources.GetObject("buttonCancel.Appearance.Font");
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            //
            // barManager
            //
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new BarItem[] { buttonMenuImport, buttonMenuLink });
            barManager.MaxItemId = 2;
            //
            // barDockControlTop
            //
            barDockControlTop.CausesValidation = false;
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.Manager = barManager;
            //
            // barDockControlBottom
            //
            barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Manager = barManager;
            //
            // barDockControlLeft
            //
            barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Manager = barManager;
            //
            // barDockControlRight
            //
            barDockControlRight.CausesValidation = false;
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Manager = barManager;
            //
            // buttonMenuImport
            //
            resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
            buttonMenuImport.Id = 0;
            buttonMenuImport.Name = "buttonMenuImport";
            //
            // buttonMenuLink
            //
            resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
            buttonMenuLink.Id = 1;
            buttonMenuLink.Name = "buttonMenuLink";
            //
            // QueryEditForm
            //
            AcceptButton = buttonOK;
            Appearance.Options.UseFont = true;
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = buttonCancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(panelControl1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "QueryEditForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += QueryEditForm_FormClosing;
            Load += QueryEditForm_Load;
            ((ISupportInitialize)nameTextBox.Properties).EndInit();
            ((ISupportInitialize)queryTextBox.Properties).EndInit();
            ((ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)barManager).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
