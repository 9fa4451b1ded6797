/*
 * Collects SQL Server connection settings in a WinForms control and turns them into a
 * SqlServerMoveConfiguration, or fills the fields back from one. The server list is enumerated at
 * most once, when a server popup opens. Database names are read on demand with the main
 * credentials and cached until the server, authentication, user name or password changes. The
 * Configuration getter builds two strings from the same server and database: a live connection
 * that carries the plain password and is passed to Initialize, and a config-file string whose
 * password may be protected and may come from the user-level credentials in the advanced panel.
 * Expanding or collapsing that panel resizes one layout row and reports the height change through
 * AfterExpandCollapse, while SaveSettings and RestoreSettings persist the fields under keys
 * prefixed by the parent's name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Microsoft.Data.Sql;
using Microsoft.Data.SqlClient;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using ZetaShortPaths;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Progress;
using SybeNix.Runtime.Code.BusinessLogic.Encryption;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;
using SybeNix.Runtime.Code.Data;

namespace SybeNix.Main.Project.Moving
{
    /// <summary>
    /// The main credentials (authenticationComboBox, userNameTextBox, passwordTextBox) drive
    /// database listing, database creation and the live connection. The user-level fields in the
    /// advanced panel only replace the config-file string, and only while labelInfoAdvanced is
    /// checked.
    /// </summary>
    public class NewConfigureSqlServerConnectionUserControl : ExtendedUserControlBase, IMoveConfigurationControl
    {
        /// <summary>
        /// Raised only when the expand state changes with notify set. It carries the resulting
        /// height change.
        /// </summary>
        public event EventHandler<ExpandCollapseEventArgs> AfterExpandCollapse;

        /// <summary>
        /// WasExpanded holds the state just applied, because SetAdvancedExpanded passes its
        /// expanded argument, so true means the panel is now open.
        /// </summary>
        public class ExpandCollapseEventArgs : EventArgs
        {
            public ExpandCollapseEventArgs(bool wasExpanded, int deltaHeightChanged)
            {
                WasExpanded = wasExpanded;
                DeltaHeightChanged = deltaHeightChanged;
            }

            public bool WasExpanded { get; }
            public int DeltaHeightChanged { get; }
        }

        /// <summary>
        /// Set to true once the server enumeration has been attempted and never reset, so the list
        /// is built at most once per control instance.
        /// </summary>
        bool _serversFilled;

        bool _eatDbExceptions;
        /// <summary>
        /// Cache flag for the databaseComboBox items. InvalidateDatabaseNames clears it, and
        /// checkFillDatabases sets it after a fill.
        /// </summary>
        bool _databasesFilled;

        /// <summary>
        /// The connection built by checkFillDatabases has no InitialCatalog, so the schema query
        /// runs against the login's default database. Because the method is virtual, a subclass can
        /// supply names without contacting a server.
        /// </summary>
        protected virtual List<string> ReadDatabaseNames(SqlConnectionStringBuilder connection)
        {
            List<string> names = new List<string>();

            BackgroundWorkerLongProgressGuiParameters activity = new BackgroundWorkerLongProgressGuiParameters();
            activity.ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay;
            activity.Worker = delegate
            {
                try
                {
                    // The whole string is unprotected because the password entered in the box may
                    // be in protected form.
                    using (SqlConnection sqlConnection = new SqlConnection(EncryptionHelper.CheckUnprotect(connection.ConnectionString)))
                    {
                        sqlConnection.Open();
                        // The Databases schema collection lists every database on the server in a
                        // database_name column. Closing right away means no connection is held
                        // while isEmptyDatabase opens its own connection for each name.
                        DataTable dataTable = sqlConnection.GetSchema("Databases");
                        sqlConnection.Close();
                        foreach (DataRow row in dataTable.Rows)
                        {
                            // Only DbException is caught per row, so a failing emptiness check
                            // skips one name. Any other exception leaves the loop and is handled
                            // by the outer catch.
                            try
                            {
                                string name = (string)row["database_name"];
                                // System databases are excluded; the comparison ignores case.
                                if (name.ToLowerInvariant() != "master" &&
                                    name.ToLowerInvariant() != "model" &&
                                    name.ToLowerInvariant() != "msdb" &&
                                    name.ToLowerInvariant() != "tempdb")
                                {
                                    // With AllowOnlyEmptyDatabases set, every listed database
                                    // opens one extra connection through isEmptyDatabase. A
                                    // DbException there skips only that database.
                                    if (!AllowOnlyEmptyDatabases || isEmptyDatabase(name))
                                    {
                                        names.Add(name);
                                    }
                                }
                            }
                            catch (System.Data.Common.DbException ex)
                            {
                                LogCentral.Current.Warn(ex, "Ignoring SQL exception while filling DB drop down list.");
                            }
                        }
                        // Uses the default culture-aware string comparison. The resulting order
                        // matters because RestoreSettings restores the database by its index into
                        // this list.
                        names.Sort();
                    }
                }
                catch (Exception ex)
                {
                    LogCentral.Current.Warn(ex, "Ignoring exception while filling DB drop down list.");
                    // _eatDbExceptions is true only while RestoreSettings fills the list, so stale
                    // saved credentials do not throw during restore. At any other time the error
                    // reaches the caller.
                    if (!_eatDbExceptions)
                    {
                        throw;
                    }
                }
            };
            // The user cannot abort the listing from the progress window.
            activity.CancellationMode = ProgressCancellationMode.NotCancelable;
            using (new BackgroundWorkerLongProgressGui(activity))
            {
            }

            // The names list is filled by the worker delegate and returned after the progress
            // GUI's using block ends.
            return names;
        }

        /// <summary>
        /// Results depend on which instances answer the network enumeration, so the list can differ
        /// between machines and calls, or be empty.
        /// </summary>
        protected virtual List<string> ReadServerNames()
        {
            List<string> names = new List<string>();

            BackgroundWorkerLongProgressGuiParameters activity = new BackgroundWorkerLongProgressGuiParameters();
            activity.ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay;
            activity.Worker = delegate
            {
                foreach (DataRow row in SqlDataSourceEnumerator.Instance.GetDataSources().AsEnumerable())
                {
                    string serverName = ConvertHelper.ToString(row["ServerName"]);
                    string instanceName = ConvertHelper.ToString(row["InstanceName"]);
                    // A named instance becomes "SERVER\INSTANCE", for example "DBHOST" and
                    // "SQLEXPRESS" give "DBHOST\SQLEXPRESS". A default instance gives just the
                    // server name, or an empty string when the name is null.
                    names.Add(string.IsNullOrEmpty(instanceName) ? serverName ?? string.Empty : serverName + "\\" + instanceName);
                }
                // Sorted before checkFillServers adds the names to the server drop-down.
                names.Sort();
            };
            activity.CancellationMode = ProgressCancellationMode.NotCancelable;
            using (new BackgroundWorkerLongProgressGui(activity))
            {
            }

            return names;
        }

        /// <summary>
        /// Virtual, so a subclass can return a name without showing the dialog.
        /// </summary>
        protected virtual string EditNewDatabaseName(string[] namesToIgnore)
        {
            using (NewSqlServerDatabaseForm form = new NewSqlServerDatabaseForm())
            {
                form.Initialize(namesToIgnore);
                // Returns null on cancel, and the caller then creates nothing.
                return form.ShowDialog(this) == System.Windows.Forms.DialogResult.OK ? form.NewDatabaseName : null;
            }
        }

        /// <summary>
        /// The statement runs through the Configuration getter, which builds a fresh configuration
        /// from the current fields. If a database is already chosen it connects there; otherwise it
        /// connects to master.
        /// </summary>
        protected virtual void CreateDatabase(string databaseName)
        {
            // Brackets quote the name, and any ']' is doubled. For example, a]b becomes [a]]b].
            // Nothing runs when Configuration is null.
            Configuration?.DataQuerier.ExecuteNonQuery("CREATE DATABASE [" + databaseName?.Replace("]", "]]") + "]");
        }

        /// <summary>
        /// For example, " DBHOST " with "Sales" matches "dbhost" with "SALES", whatever
        /// authentication either control uses.
        /// </summary>
        public bool IsSameAs(IMoveConfigurationControl other)
        {
            // Only server and database are compared, trimmed and case-insensitive. Credentials are
            // ignored.
            return other is NewConfigureSqlServerConnectionUserControl otherControl && 
                (serverNameComboBox.Text.Trim().EqualsNoCase(otherControl.serverNameComboBox.Text.Trim()) && 
                    databaseComboBox.Text.Trim().EqualsNoCase(otherControl.databaseComboBox.Text.Trim()));
        }

        /// <summary>
        /// With ignoreDB true only the server text is checked, which is all the Configuration
        /// getter needs.
        /// </summary>
        public bool IsValid(bool ignoreDB)
        {
            // Index −1 means no database is selected from the list, even if text was typed.
            return serverNameComboBox.Text.Trim().Length > 0 && (ignoreDB || databaseComboBox.SelectedIndex >= 0);
        }

        /// <summary>
        /// Holds only the server and catalog, and each caller adds its own credentials. The
        /// Configuration getter calls it twice, so the main string and the user-level string always
        /// share server and database.
        /// </summary>
        private SqlConnectionStringBuilder CreateConnectionStringBuilder()
        {
            SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder();
            connection.DataSource = serverNameComboBox.Text.Trim();
            // With no database chosen, "master" is used so a connection can still open.
            connection.InitialCatalog = string.IsNullOrEmpty(databaseComboBox.Text.Trim()) ? "master" : databaseComboBox.Text.Trim();
            return connection;
        }

        /// <summary>
        /// Nothing is cached: every get builds a new SqlServerMoveConfiguration with a new
        /// placeholder from the current field values.
        /// </summary>
        public IMoveConfiguration Configuration
        {
            get
            {
                // IsValid(true) does not require a database, so a configuration can be returned
                // that points at master.
                if (IsValid(true))
                {
                    SqlConnectionStringBuilder connection = CreateConnectionStringBuilder();
                    // The placeholder is a GUID in "N" format: 32 hex digits with no hyphens, so
                    // it cannot clash with other text in the connection string. The builder then
                    // only ever quotes this plain token, and the protected password is pasted into
                    // the finished string afterwards, outside the builder's escaping. A password
                    // that is not protected is given to the builder itself, which quotes it.
                    string passwordPlaceHolder = Guid.NewGuid().ToString("N");
                    // Index 0 is integrated security. Any other index, including −1 when nothing
                    // is selected, takes the SQL login branch.
                    if (authenticationComboBox.SelectedIndex == 0)
                    {
                        connection.IntegratedSecurity = true;
                    }
                    else
                    {
                        connection.IntegratedSecurity = false;
                        connection.UserID = userNameTextBox.Text.Trim();
                        connection.Password = encryptPasswordCheckEdit.Checked ? passwordPlaceHolder : passwordTextBox.Text.Trim();
                    }

                    SqlServerMoveConfiguration result = new SqlServerMoveConfiguration();
                    result.AlternativeConnectionStringForConfigFile = connection.ConnectionString;
                    // This swaps the placeholder in the config-file string for the password as
                    // returned by CheckProtect. With integrated security or an unprotected
                    // password no placeholder was written, so the Replace leaves the string
                    // unchanged.
                    result.AlternativeConnectionStringForConfigFile = result.AlternativeConnectionStringForConfigFile.Replace(passwordPlaceHolder, EncryptionHelper.CheckProtect(passwordTextBox.Text.Trim(), encryptPasswordCheckEdit.Checked, true));
                    // True only on the SQL login branch with a protected password. The live
                    // connection gets the plain password back, while the config-file string keeps
                    // the protected form.
                    if (connection.Password == passwordPlaceHolder)
                    {
                        connection.Password = passwordTextBox.Text.Trim();
                    }
                    result.Initialize(connection);

                    // When the user-level option is checked, the config-file string is rebuilt
                    // from the user-level fields and replaces the one set above. The live
                    // connection passed to Initialize keeps the main credentials. The same
                    // placeholder is reused.
                    if (labelInfoAdvanced.Checked)
                    {
                        // Built by the same helper as the main builder, so only the credentials
                        // differ from the main string.
                        SqlConnectionStringBuilder connectionUser = CreateConnectionStringBuilder();
                        if (authenticationUserLevelComboBox.SelectedIndex == 0)
                        {
                            connectionUser.IntegratedSecurity = true;
                        }
                        else
                        {
                            connectionUser.IntegratedSecurity = false;
                            connectionUser.UserID = userNameUserLevelTextBox.Text.Trim();
                            connectionUser.Password = encryptPasswordUserLevelCheckEdit.Checked ? passwordPlaceHolder : passwordUserLevelTextBox.Text.Trim();
                        }
                        result.AlternativeConnectionStringForConfigFile = connectionUser.ConnectionString;
                        result.AlternativeConnectionStringForConfigFile = result.AlternativeConnectionStringForConfigFile.Replace(passwordPlaceHolder, EncryptionHelper.CheckProtect(passwordUserLevelTextBox.Text.Trim(), encryptPasswordUserLevelCheckEdit.Checked, true));
                    }
                    return result;
                }
                else
                {
                    // Returned when the server box is blank. The null-conditional call in
                    // CreateDatabase depends on this.
                    return null;
                }
            }
            // Only the server, catalog and main credentials are copied into the fields. The
            // advanced user-level fields and both encrypt checkboxes keep their current state.
            set
            {
                // A null value clears server and database only. The credential fields keep their
                // text.
                if (value == null)
                {
                    serverNameComboBox.Text = string.Empty;
                    databaseComboBox.SelectedIndex = -1;
                }
                else
                {
                    // The whole string is unprotected before parsing. The builder constructor
                    // throws ArgumentException if the result is not a valid connection string.
                    SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder(EncryptionHelper.CheckUnprotect(value.DataQuerier.ConnectionString.ConnectionString));
                    // Assigning the server text raises TextChanged when the text differs. That
                    // clears the cached database list, so the catalog written next has no matching
                    // item until the next fill.
                    serverNameComboBox.Text = connection.DataSource;
                    databaseComboBox.Text = connection.InitialCatalog;
                    if (connection.IntegratedSecurity)
                    {
                        authenticationComboBox.SelectedIndex = 0;
                    }
                    else
                    {
                        authenticationComboBox.SelectedIndex = 1;
                        userNameTextBox.Text = connection.UserID;
                        // The password inside the string may itself be protected, so it is
                        // unprotected separately.
                        passwordTextBox.Text = EncryptionHelper.CheckUnprotect(connection.Password) ?? string.Empty;
                    }
                }
                // Called directly so the enabled states follow the new values even when a change
                // event does not fire, for example when the authentication index is unchanged.
                UpdateUI();
            }
        }

        public NewConfigureSqlServerConnectionUserControl()
        {
            InitializeComponent();
            SybeNix.Main.Helper.WizardPageLayout.ConfigureCompactToggle(buttonAdvanced, labelAdvanced);
            // The panel is collapsed only at run time, so the designer shows the advanced section.
            // notify is false because no listener exists yet during construction.
            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                collapse(false);
            }
        }

        /// <summary>
        /// Null until the first SetAdvancedExpanded call, then true or false. isExpanded treats
        /// null as collapsed.
        /// </summary>
        private bool? _advancedExpanded;

        private bool isExpanded => _advancedExpanded == true;

        /// <summary>
        /// UpdateUI uses this to enable databaseComboBox, buttonNewDB and buttonRefresh.
        /// checkFillDatabases and buttonNewDB_Click check it again, because they can run without a
        /// user click.
        /// </summary>
        private bool CanQueryDatabases
        {
            get
            {
                // Index 0 is integrated security; index 1 needs a user name. The password may be
                // empty.
                return !string.IsNullOrWhiteSpace(serverNameComboBox.Text) && 
                    (authenticationComboBox.SelectedIndex == 0 || 
                    authenticationComboBox.SelectedIndex == 1 && !string.IsNullOrWhiteSpace(userNameTextBox.Text));
            }
        }

        /// <summary>
        /// Only sets Enabled flags from the current selections and changes no values, so every
        /// change handler can call it any number of times.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            // The credential fields are enabled only for SQL login (index 1).
            userNameTextBox.Enabled = passwordTextBox.Enabled = encryptPasswordCheckEdit.Enabled = authenticationComboBox.SelectedIndex == 1;
            databaseComboBox.Enabled = buttonNewDB.Enabled = buttonRefresh.Enabled = CanQueryDatabases;
            authenticationUserLevelComboBox.Enabled = labelInfoAdvanced.Checked;
            userNameUserLevelTextBox.Enabled = passwordUserLevelTextBox.Enabled = encryptPasswordUserLevelCheckEdit.Enabled = authenticationUserLevelComboBox.SelectedIndex == 1 && labelInfoAdvanced.Checked;
        }

        /// <summary>
        /// Wired to serverNameComboBox.TextChanged, so each keystroke in the server box discards
        /// the cached database list.
        /// </summary>
        private void serverNameTextBox_TextChanged(object sender, EventArgs e)
        {
            InvalidateDatabaseNames();
            UpdateUI();
        }

        private void authenticationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This handler is shared with authenticationUserLevelComboBox. Only the main
            // credentials are used to list databases, so only they invalidate the list.
            if (sender == authenticationComboBox)
            {
                InvalidateDatabaseNames();
            }
            UpdateUI();
        }

        private void userNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // This handler is shared with userNameUserLevelTextBox, and only the main box
            // invalidates the database list.
            if (sender == userNameTextBox)
            {
                InvalidateDatabaseNames();
            }
            UpdateUI();
        }

        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            // This handler is shared with passwordUserLevelTextBox, and only the main box
            // invalidates the database list.
            if (sender == passwordTextBox)
            {
                InvalidateDatabaseNames();
            }
            UpdateUI();
        }

        /// <summary>
        /// Clearing the list forces the next popup to query again with the current server and
        /// credentials.
        /// </summary>
        private void InvalidateDatabaseNames()
        {
            _databasesFilled = false;
            databaseComboBox.Properties.Items.Clear();
        }

        private void databaseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// When true, ReadDatabaseNames keeps only databases that isEmptyDatabase reports as having
        /// no user tables. Changing the property does not clear the cache; it takes effect on the
        /// next forced or invalidated fill.
        /// </summary>
        [DefaultValue(false)]
        public bool AllowOnlyEmptyDatabases { get; set; }

        /// <summary>
        /// Wired to the Popup event and also called directly by RestoreSettings. The fill is not
        /// forced, so a valid cache is reused.
        /// </summary>
        private void databaseComboBox_DropDown(object sender, EventArgs e)
        {
            checkFillDatabases(false);
        }

        /// <summary>
        /// Sets the initial enabled states once the control loads, before any user input.
        /// </summary>
        private void configureSqlServerConnectionUserControl_Load(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Forces a re-read even when the cache is valid, for example after databases were created
        /// outside this control.
        /// </summary>
        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            checkFillDatabases(true);
            UpdateUI();
        }

        private void serverNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void serverNameComboBox_DropDown(object sender, EventArgs e)
        {
            checkFillServers();
        }

        /// <summary>
        /// Both QueryPopUp and Popup call checkFillServers. Whichever runs second finds
        /// _serversFilled already set and returns at once.
        /// </summary>
        private void serverNameComboBox_QueryPopUp(object sender, CancelEventArgs e)
        {
            checkFillServers();
        }

        private void databaseComboBox_QueryPopUp(object sender, CancelEventArgs e)
        {
            // Shares the cache with the Popup handler. The second of the two calls returns without
            // a query, unless the first fill threw before setting the flag.
            checkFillDatabases();
        }

        /// <summary>
        /// Passes notify as true, so AfterExpandCollapse fires for user clicks but not for the
        /// collapse done in the constructor.
        /// </summary>
        private void buttonAdvanced_Click(object sender, EventArgs e)
        {
            if (isExpanded)
            {
                collapse(true);
                return;
            }
            expand(true);
        }

        /// <summary>
        /// Also wired to encryptPasswordCheckEdit.CheckedChanged, so toggling either checkbox
        /// refreshes the enabled states.
        /// </summary>
        private void labelInfoAdvanced_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Unlike CreateConnectionStringBuilder, the connection built here sets no InitialCatalog
        /// and ignores the encrypt checkbox. The password goes in as typed, and ReadDatabaseNames
        /// unprotects the whole string.
        /// </summary>
        private void checkFillDatabases(bool force = false)
        {
            // Returns when the server is blank, or when SQL login has no user name, leaving the
            // items and the cache flag as they are.
            if (!CanQueryDatabases)
            {
                return;
            }
            // force is set by Refresh and after creating a database. Otherwise the cached list is
            // kept.
            if (force || !_databasesFilled)
            {
                // Items are cleared before the read, so a read that throws leaves the drop-down
                // empty.
                databaseComboBox.Properties.Items.Clear();
                using (new WaitCursor(this))
                {
                    SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder();
                    connection.DataSource = serverNameComboBox.Text.Trim();
                    if (authenticationComboBox.SelectedIndex == 0)
                    {
                        connection.IntegratedSecurity = true;
                    }
                    else
                    {
                        connection.IntegratedSecurity = false;
                        connection.UserID = userNameTextBox.Text.Trim();
                        connection.Password = passwordTextBox.Text.Trim();
                    }

                    List<string> names = ReadDatabaseNames(connection);
                    // The items collection takes an object array, so the strings are cast first.
                    databaseComboBox.Properties.Items.AddRange(names.Cast<object>().ToArray());
                    // This is set only after a successful fill. If ReadDatabaseNames throws, the
                    // flag stays false and the next popup tries again.
                    _databasesFilled = true;
                }
            }
        }

        /// <summary>
        /// Opens a separate connection for each database with the main credentials. A login that
        /// cannot open that database fails in Open with a SqlException, a DbException, which
        /// ReadDatabaseNames catches per row, so that database is left out of the list.
        /// </summary>
        private bool isEmptyDatabase(string databaseName)
        {
            SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder();
            connection.DataSource = serverNameComboBox.Text.Trim();
            // The listed name is used as InitialCatalog so the sys.objects query runs inside that
            // database.
            connection.InitialCatalog = databaseName;
            if (authenticationComboBox.SelectedIndex == 0)
            {
                connection.IntegratedSecurity = true;
            }
            else
            {
                connection.IntegratedSecurity = false;
                connection.UserID = userNameTextBox.Text.Trim();
                connection.Password = passwordTextBox.Text.Trim();
            }

            using (SqlConnection sqlConnection = new SqlConnection(EncryptionHelper.CheckUnprotect(connection.ConnectionString)))
            {
                sqlConnection.Open();

                // Counts user tables that were not shipped by Microsoft and have no
                // 'microsoft_database_tools_support' extended property. The LEFT JOIN with IS NULL
                // drops tables carrying that property, so a database with only such tables still
                // counts as empty.
                string sqlExternalTables =
                    @"SELECT COUNT(*)
                    FROM sys.objects o
                    LEFT OUTER JOIN
                    sys.extended_properties ep
                    ON o.[object_id] = ep.major_id
                    AND ep.class_desc = 'OBJECT_OR_COLUMN'
                    AND ep.[name] = 'microsoft_database_tools_support'
                    WHERE
                    o.is_ms_shipped = 0
                    AND ep.major_id IS NULL
                    AND type = 'U';";

                // A count of 0 means empty. ToInt32 accepts whatever object ExecuteScalar returns.
                return ConvertHelper.ToInt32(new SqlCommand(sqlExternalTables, sqlConnection).ExecuteScalar()) <= 0;
            }
        }

        /// <summary>
        /// Flow: ask for a name, run CREATE DATABASE through Configuration, force a refresh, then
        /// select the new name by text.
        /// </summary>
        private void buttonNewDB_Click(object sender, EventArgs e)
        {
            if (!CanQueryDatabases)
            {
                return;
            }
            var ignores = new List<string> { "master", "model", "msdb", "tempdb" };
            // Names already listed are passed to the dialog to be rejected. System names are added
            // because ReadDatabaseNames filters them out of the list.
            foreach (string existing in databaseComboBox.Properties.Items)
            {
                ignores.Add(existing);
            }
            string databaseName = EditNewDatabaseName(ignores.ToArray());
            if (databaseName != null)
            {
                // If this throws, the refresh and selection below do not run.
                CreateDatabase(databaseName);
                // A forced refresh makes the new database appear in the items before it is
                // selected by text.
                checkFillDatabases(true);
                // Selection is by name because the forced refresh re-sorts the list, so the new
                // entry's index depends on the other names.
                databaseComboBox.Text = databaseName;
                UpdateUI();
            }
        }

        private void checkFillServers()
        {
            if (!_serversFilled)
            {
                using (new WaitCursor(this, WaitCursorOption.ShortSleep))
                {
                    // This is set before the read, so the server enumeration runs at most once per
                    // control, even if it throws.
                    _serversFilled = true;
                    List<string> names = ReadServerNames();
                    serverNameComboBox.Properties.Items.AddRange(names.Cast<object>().ToArray());
                }
            }
        }

        /// <summary>
        /// Standard designer disposal. base.Dispose also disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        # region Designer

        private System.ComponentModel.IContainer components;

        private DevExpress.XtraEditors.XtraScrollableControl contentScrollPanel;
        private DevExpress.Utils.Layout.TablePanel contentTablePanel;
        private DevExpress.Utils.Layout.TablePanel databaseActionsTablePanel;
        private DevExpress.Utils.Layout.TablePanel advancedHeaderTablePanel;
        private DevExpress.Utils.Layout.TablePanel advancedTablePanel;

        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit passwordTextBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl2;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl3;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl4;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit userNameTextBox;

        private SybeNix.Main.Helper.ExtendedControl.HistoryComboBox serverNameComboBox;
        private SybeNix.Main.Helper.ExtendedControl.HistoryComboBox authenticationComboBox;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonNewDB;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonRefresh;
        private SybeNix.Main.Helper.ExtendedControl.HistoryComboBox databaseComboBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl5;

        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl authenticationUserLevelLabel;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl userNameUserLevelLabel;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl passwordUserLevelLabel;

        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit passwordUserLevelTextBox;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit userNameUserLevelTextBox;
        private SybeNix.Main.Helper.ExtendedControl.HistoryComboBox authenticationUserLevelComboBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelAdvanced;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonAdvanced;

        private SybeNix.Main.Helper.ExtendedControl.LineUserControl lineUserControl1;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit labelInfoAdvanced;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit encryptPasswordCheckEdit;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit encryptPasswordUserLevelCheckEdit;

        /// <summary>
        /// Builds a Fill-docked scroll panel that hosts contentTablePanel: a 120-pixel label
        /// column, a stretching editor column and ten auto-size rows. Row 4 holds the encrypt
        /// checkbox, row 6 the New and Refresh buttons, row 8 the plus/minus header and row 9
        /// advancedTablePanel with the user-level fields. SetAdvancedExpanded addresses row 9 by
        /// index, so adding or moving rows here must keep that panel at index 9. Adding each editor
        /// to a table panel moves it out of the control's own Controls collection.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewConfigureSqlServerConnectionUserControl));
            this.passwordTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.myLabelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.myLabelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.myLabelControl4 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.userNameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.serverNameComboBox = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
            this.authenticationComboBox = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
            this.buttonNewDB = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonRefresh = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.databaseComboBox = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
            this.myLabelControl5 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.authenticationUserLevelLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.userNameUserLevelLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.passwordUserLevelLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.passwordUserLevelTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.userNameUserLevelTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.authenticationUserLevelComboBox = new SybeNix.Main.Helper.ExtendedControl.HistoryComboBox();
            this.labelAdvanced = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.buttonAdvanced = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.lineUserControl1 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.labelInfoAdvanced = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.encryptPasswordCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.encryptPasswordUserLevelCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.userNameTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.serverNameComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.authenticationComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.databaseComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordUserLevelTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.userNameUserLevelTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.authenticationUserLevelComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelInfoAdvanced.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.encryptPasswordCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.encryptPasswordUserLevelCheckEdit.Properties)).BeginInit();
            this.contentScrollPanel = new DevExpress.XtraEditors.XtraScrollableControl();
            this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
            this.databaseActionsTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.databaseActionsTablePanel)).BeginInit();
            this.advancedHeaderTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.advancedHeaderTablePanel)).BeginInit();
            this.advancedTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.advancedTablePanel)).BeginInit();
            this.SuspendLayout();
            // 
            // passwordTextBox
            // 
            resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
            this.passwordTextBox.Bold = false;
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("passwordTextBox.Properties.Appearance.Font")));
            this.passwordTextBox.Properties.Appearance.Options.UseFont = true;
            this.passwordTextBox.Properties.Mask.EditMask = resources.GetString("passwordTextBox.Properties.Mask.EditMask");
            this.passwordTextBox.Properties.NullValuePrompt = resources.GetString("passwordTextBox.Properties.NullValuePrompt");
            this.passwordTextBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            this.passwordTextBox.Properties.UseSystemPasswordChar = true;
            this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
            this.label1.Appearance.Options.UseFont = true;
            this.label1.Name = "label1";
            // 
            // myLabelControl1
            // 
            resources.ApplyResources(this.myLabelControl1, "myLabelControl1");
            this.myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
            this.myLabelControl1.Appearance.Options.UseFont = true;
            this.myLabelControl1.Name = "myLabelControl1";
            // 
            // myLabelControl2
            // 
            resources.ApplyResources(this.myLabelControl2, "myLabelControl2");
            this.myLabelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl2.Appearance.Font")));
            this.myLabelControl2.Appearance.Options.UseFont = true;
            this.myLabelControl2.Name = "myLabelControl2";
            // 
            // myLabelControl3
            // 
            resources.ApplyResources(this.myLabelControl3, "myLabelControl3");
            this.myLabelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl3.Appearance.Font")));
            this.myLabelControl3.Appearance.Options.UseFont = true;
            this.myLabelControl3.Name = "myLabelControl3";
            // 
            // myLabelControl4
            // 
            resources.ApplyResources(this.myLabelControl4, "myLabelControl4");
            this.myLabelControl4.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl4.Appearance.Font")));
            this.myLabelControl4.Appearance.Options.UseFont = true;
            this.myLabelControl4.Name = "myLabelControl4";
            // 
            // userNameTextBox
            // 
            resources.ApplyResources(this.userNameTextBox, "userNameTextBox");
            this.userNameTextBox.Bold = false;
            this.userNameTextBox.Name = "userNameTextBox";
            this.userNameTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userNameTextBox.Properties.Appearance.Font")));
            this.userNameTextBox.Properties.Appearance.Options.UseFont = true;
            this.userNameTextBox.Properties.Mask.EditMask = resources.GetString("userNameTextBox.Properties.Mask.EditMask");
            this.userNameTextBox.Properties.NullValuePrompt = resources.GetString("userNameTextBox.Properties.NullValuePrompt");
            this.userNameTextBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            this.userNameTextBox.TextChanged += new System.EventHandler(this.userNameTextBox_TextChanged);
            // 
            // serverNameComboBox
            // 
            resources.ApplyResources(this.serverNameComboBox, "serverNameComboBox");
            this.serverNameComboBox.ControlValue = "";
            this.serverNameComboBox.Name = "serverNameComboBox";
            this.serverNameComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("serverNameComboBox.Properties.Appearance.Font")));
            this.serverNameComboBox.Properties.Appearance.Options.UseFont = true;
            this.serverNameComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("serverNameComboBox.Properties.Buttons"))))});
            this.serverNameComboBox.Properties.DropDownRows = 20;
            this.serverNameComboBox.Properties.NullValuePrompt = resources.GetString("serverNameComboBox.Properties.NullValuePrompt");
            this.serverNameComboBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            this.serverNameComboBox.SelectedIndexChanged += new System.EventHandler(this.serverNameComboBox_SelectedIndexChanged);
            this.serverNameComboBox.Popup += new System.EventHandler(this.serverNameComboBox_DropDown);
            this.serverNameComboBox.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.serverNameComboBox_QueryPopUp);
            this.serverNameComboBox.TextChanged += new System.EventHandler(this.serverNameTextBox_TextChanged);
            // 
            // authenticationComboBox
            // 
            resources.ApplyResources(this.authenticationComboBox, "authenticationComboBox");
            this.authenticationComboBox.ControlValue = "";
            this.authenticationComboBox.Name = "authenticationComboBox";
            this.authenticationComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("authenticationComboBox.Properties.Appearance.Font")));
            this.authenticationComboBox.Properties.Appearance.Options.UseFont = true;
            this.authenticationComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("authenticationComboBox.Properties.Buttons"))))});
            this.authenticationComboBox.Properties.DropDownRows = 20;
            this.authenticationComboBox.Properties.Items.AddRange(new object[] {
            resources.GetString("authenticationComboBox.Properties.Items"),
            resources.GetString("authenticationComboBox.Properties.Items1")});
            this.authenticationComboBox.Properties.NullValuePrompt = resources.GetString("authenticationComboBox.Properties.NullValuePrompt");
            this.authenticationComboBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            this.authenticationComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.authenticationComboBox.SelectedIndexChanged += new System.EventHandler(this.authenticationComboBox_SelectedIndexChanged);
            // 
            // buttonNewDB
            // 
            resources.ApplyResources(this.buttonNewDB, "buttonNewDB");
            this.buttonNewDB.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonNewDB.Appearance.Font")));
            this.buttonNewDB.Appearance.Options.UseFont = true;
            this.buttonNewDB.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.buttonNewDB.ImageToTextIndent = 6;
            this.buttonNewDB.ImageOptions.Image = null;
            this.buttonNewDB.ImageOptions.SvgImage = global::SybeNix.Main.Main.ModernActionIcons.Vector("add", false);
            this.buttonNewDB.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            this.buttonNewDB.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            this.buttonNewDB.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.buttonNewDB.Name = "buttonNewDB";
            this.buttonNewDB.WantDrawFocusRectangle = true;
            this.buttonNewDB.Click += new System.EventHandler(this.buttonNewDB_Click);
            // 
            // buttonRefresh
            // 
            resources.ApplyResources(this.buttonRefresh, "buttonRefresh");
            this.buttonRefresh.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonRefresh.Appearance.Font")));
            this.buttonRefresh.Appearance.Options.UseFont = true;
            this.buttonRefresh.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.buttonRefresh.ImageToTextIndent = 6;
            this.buttonRefresh.ImageOptions.Image = null;
            this.buttonRefresh.ImageOptions.SvgImage = global::SybeNix.Main.Main.ModernActionIcons.Vector("refresh", false);
            this.buttonRefresh.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            this.buttonRefresh.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            this.buttonRefresh.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.WantDrawFocusRectangle = true;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // databaseComboBox
            // 
            resources.ApplyResources(this.databaseComboBox, "databaseComboBox");
            this.databaseComboBox.ControlValue = "";
            this.databaseComboBox.Name = "databaseComboBox";
            this.databaseComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("databaseComboBox.Properties.Appearance.Font")));
            this.databaseComboBox.Properties.Appearance.Options.UseFont = true;
            this.databaseComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("databaseComboBox.Properties.Buttons"))))});
            this.databaseComboBox.Properties.DropDownRows = 20;
            this.databaseComboBox.Properties.NullValuePrompt = resources.GetString("databaseComboBox.Properties.NullValuePrompt");
            this.databaseComboBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            this.databaseComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.databaseComboBox.SelectedIndexChanged += new System.EventHandler(this.databaseComboBox_SelectedIndexChanged);
            this.databaseComboBox.Popup += new System.EventHandler(this.databaseComboBox_DropDown);
            this.databaseComboBox.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.databaseComboBox_QueryPopUp);
            // 
            // myLabelControl5
            // 
            resources.ApplyResources(this.myLabelControl5, "myLabelControl5");
            this.myLabelControl5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl5.Appearance.Font")));
            this.myLabelControl5.Appearance.Options.UseFont = true;
            this.myLabelControl5.Name = "myLabelControl5";
            // 
            // authenticationUserLevelLabel
            // 
            resources.ApplyResources(this.authenticationUserLevelLabel, "authenticationUserLevelLabel");
            this.authenticationUserLevelLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("authenticationUserLevelLabel.Appearance.Font")));
            this.authenticationUserLevelLabel.Appearance.Options.UseFont = true;
            this.authenticationUserLevelLabel.Name = "authenticationUserLevelLabel";
            // 
            // userNameUserLevelLabel
            // 
            resources.ApplyResources(this.userNameUserLevelLabel, "userNameUserLevelLabel");
            this.userNameUserLevelLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userNameUserLevelLabel.Appearance.Font")));
            this.userNameUserLevelLabel.Appearance.Options.UseFont = true;
            this.userNameUserLevelLabel.Name = "userNameUserLevelLabel";
            // 
            // passwordUserLevelLabel
            // 
            resources.ApplyResources(this.passwordUserLevelLabel, "passwordUserLevelLabel");
            this.passwordUserLevelLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("passwordUserLevelLabel.Appearance.Font")));
            this.passwordUserLevelLabel.Appearance.Options.UseFont = true;
            this.passwordUserLevelLabel.Name = "passwordUserLevelLabel";
            // 
            // passwordUserLevelTextBox
            // 
            resources.ApplyResources(this.passwordUserLevelTextBox, "passwordUserLevelTextBox");
            this.passwordUserLevelTextBox.Bold = false;
            this.passwordUserLevelTextBox.Name = "passwordUserLevelTextBox";
            this.passwordUserLevelTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("passwordUserLevelTextBox.Properties.Appearance.Font")));
            this.passwordUserLevelTextBox.Properties.Appearance.Options.UseFont = true;
            this.passwordUserLevelTextBox.Properties.Mask.EditMask = resources.GetString("passwordUserLevelTextBox.Properties.Mask.EditMask");
            this.passwordUserLevelTextBox.Properties.NullValuePrompt = resources.GetString("passwordUserLevelTextBox.Properties.NullValuePrompt");
            this.passwordUserLevelTextBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            this.passwordUserLevelTextBox.Properties.UseSystemPasswordChar = true;
            this.passwordUserLevelTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
            // 
            // userNameUserLevelTextBox
            // 
            resources.ApplyResources(this.userNameUserLevelTextBox, "userNameUserLevelTextBox");
            this.userNameUserLevelTextBox.Bold = false;
            this.userNameUserLevelTextBox.Name = "userNameUserLevelTextBox";
            this.userNameUserLevelTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userNameUserLevelTextBox.Properties.Appearance.Font")));
            this.userNameUserLevelTextBox.Properties.Appearance.Options.UseFont = true;
            this.userNameUserLevelTextBox.Properties.Mask.EditMask = resources.GetString("userNameUserLevelTextBox.Properties.Mask.EditMask");
            this.userNameUserLevelTextBox.Properties.NullValuePrompt = resources.GetString("userNameUserLevelTextBox.Properties.NullValuePrompt");
            this.userNameUserLevelTextBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            this.userNameUserLevelTextBox.TextChanged += new System.EventHandler(this.userNameTextBox_TextChanged);
            // 
            // authenticationUserLevelComboBox
            // 
            resources.ApplyResources(this.authenticationUserLevelComboBox, "authenticationUserLevelComboBox");
            this.authenticationUserLevelComboBox.ControlValue = "";
            this.authenticationUserLevelComboBox.Name = "authenticationUserLevelComboBox";
            this.authenticationUserLevelComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("authenticationUserLevelComboBox.Properties.Appearance.Font")));
            this.authenticationUserLevelComboBox.Properties.Appearance.Options.UseFont = true;
            this.authenticationUserLevelComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("authenticationUserLevelComboBox.Properties.Buttons"))))});
            this.authenticationUserLevelComboBox.Properties.DropDownRows = 20;
            this.authenticationUserLevelComboBox.Properties.Items.AddRange(new object[] {
            resources.GetString("authenticationUserLevelComboBox.Properties.Items"),
            resources.GetString("authenticationUserLevelComboBox.Properties.Items1")});
            this.authenticationUserLevelComboBox.Properties.NullValuePrompt = resources.GetString("authenticationUserLevelComboBox.Properties.NullValuePrompt");
            this.authenticationUserLevelComboBox.Properties.ShowNullValuePrompt = ((DevExpress.XtraEditors.ShowNullValuePromptOptions)((DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused)));
            this.authenticationUserLevelComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.authenticationUserLevelComboBox.SelectedIndexChanged += new System.EventHandler(this.authenticationComboBox_SelectedIndexChanged);
            // 
            // labelAdvanced
            // 
            resources.ApplyResources(this.labelAdvanced, "labelAdvanced");
            this.labelAdvanced.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelAdvanced.Appearance.Font")));
            this.labelAdvanced.Appearance.Options.UseFont = true;
            this.labelAdvanced.Name = "labelAdvanced";
            // 
            // buttonAdvanced
            // 
            resources.ApplyResources(this.buttonAdvanced, "buttonAdvanced");
            this.buttonAdvanced.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonAdvanced.Appearance.Font")));
            this.buttonAdvanced.Appearance.Options.UseFont = true;
            this.buttonAdvanced.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.buttonAdvanced.Name = "buttonAdvanced";
            this.buttonAdvanced.WantDrawFocusRectangle = true;
            this.buttonAdvanced.Click += new System.EventHandler(this.buttonAdvanced_Click);
            // 
            // lineUserControl1
            // 
            resources.ApplyResources(this.lineUserControl1, "lineUserControl1");
            this.lineUserControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl1.Appearance.Font")));
            this.lineUserControl1.Appearance.Options.UseFont = true;
            this.lineUserControl1.Name = "lineUserControl1";
            this.lineUserControl1.TabStop = false;
            // 
            // labelInfoAdvanced
            // 
            resources.ApplyResources(this.labelInfoAdvanced, "labelInfoAdvanced");
            this.labelInfoAdvanced.Name = "labelInfoAdvanced";
            this.labelInfoAdvanced.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelInfoAdvanced.Properties.Appearance.Font")));
            this.labelInfoAdvanced.Properties.Appearance.Options.UseFont = true;
            this.labelInfoAdvanced.Properties.AutoWidth = true;
            this.labelInfoAdvanced.Properties.Caption = resources.GetString("labelInfoAdvanced.Properties.Caption");
            this.labelInfoAdvanced.Properties.DisplayValueChecked = resources.GetString("labelInfoAdvanced.Properties.DisplayValueChecked");
            this.labelInfoAdvanced.Properties.DisplayValueGrayed = resources.GetString("labelInfoAdvanced.Properties.DisplayValueGrayed");
            this.labelInfoAdvanced.Properties.DisplayValueUnchecked = resources.GetString("labelInfoAdvanced.Properties.DisplayValueUnchecked");
            this.labelInfoAdvanced.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("labelInfoAdvanced.Properties.GlyphVerticalAlignment")));
            this.labelInfoAdvanced.CheckedChanged += new System.EventHandler(this.labelInfoAdvanced_CheckedChanged);
            // 
            // encryptPasswordCheckEdit
            // 
            resources.ApplyResources(this.encryptPasswordCheckEdit, "encryptPasswordCheckEdit");
            this.encryptPasswordCheckEdit.Name = "encryptPasswordCheckEdit";
            this.encryptPasswordCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("encryptPasswordCheckEdit.Properties.Appearance.Font")));
            this.encryptPasswordCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.encryptPasswordCheckEdit.Properties.AutoWidth = true;
            this.encryptPasswordCheckEdit.Properties.Caption = resources.GetString("encryptPasswordCheckEdit.Properties.Caption");
            this.encryptPasswordCheckEdit.Properties.DisplayValueChecked = resources.GetString("encryptPasswordCheckEdit.Properties.DisplayValueChecked");
            this.encryptPasswordCheckEdit.Properties.DisplayValueGrayed = resources.GetString("encryptPasswordCheckEdit.Properties.DisplayValueGrayed");
            this.encryptPasswordCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("encryptPasswordCheckEdit.Properties.DisplayValueUnchecked");
            this.encryptPasswordCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("encryptPasswordCheckEdit.Properties.GlyphVerticalAlignment")));
            this.encryptPasswordCheckEdit.CheckedChanged += new System.EventHandler(this.labelInfoAdvanced_CheckedChanged);
            // 
            // encryptPasswordUserLevelCheckEdit
            // 
            resources.ApplyResources(this.encryptPasswordUserLevelCheckEdit, "encryptPasswordUserLevelCheckEdit");
            this.encryptPasswordUserLevelCheckEdit.Name = "encryptPasswordUserLevelCheckEdit";
            this.encryptPasswordUserLevelCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("encryptPasswordUserLevelCheckEdit.Properties.Appearance.Font")));
            this.encryptPasswordUserLevelCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.encryptPasswordUserLevelCheckEdit.Properties.AutoWidth = true;
            this.encryptPasswordUserLevelCheckEdit.Properties.Caption = resources.GetString("encryptPasswordUserLevelCheckEdit.Properties.Caption");
            this.encryptPasswordUserLevelCheckEdit.Properties.DisplayValueChecked = resources.GetString("encryptPasswordUserLevelCheckEdit.Properties.DisplayValueChecked");
            this.encryptPasswordUserLevelCheckEdit.Properties.DisplayValueGrayed = resources.GetString("encryptPasswordUserLevelCheckEdit.Properties.DisplayValueGrayed");
            this.encryptPasswordUserLevelCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("encryptPasswordUserLevelCheckEdit.Properties.DisplayValueUnchecked");
            this.encryptPasswordUserLevelCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("encryptPasswordUserLevelCheckEdit.Properties.GlyphVerticalAlignment")));
            // 
            // NewConfigureSqlServerConnectionUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("NewConfigureSqlServerConnectionUserControl.Appearance.Font")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.encryptPasswordUserLevelCheckEdit);
            this.Controls.Add(this.encryptPasswordCheckEdit);
            this.Controls.Add(this.labelInfoAdvanced);
            this.Controls.Add(this.labelAdvanced);
            this.Controls.Add(this.lineUserControl1);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.buttonAdvanced);
            this.Controls.Add(this.buttonNewDB);
            this.Controls.Add(this.userNameUserLevelTextBox);
            this.Controls.Add(this.authenticationUserLevelComboBox);
            this.Controls.Add(this.databaseComboBox);
            this.Controls.Add(this.passwordUserLevelTextBox);
            this.Controls.Add(this.authenticationComboBox);
            this.Controls.Add(this.serverNameComboBox);
            this.Controls.Add(this.userNameTextBox);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.passwordUserLevelLabel);
            this.Controls.Add(this.myLabelControl5);
            this.Controls.Add(this.userNameUserLevelLabel);
            this.Controls.Add(this.myLabelControl4);
            this.Controls.Add(this.authenticationUserLevelLabel);
            this.Controls.Add(this.myLabelControl3);
            this.Controls.Add(this.myLabelControl2);
            this.Controls.Add(this.myLabelControl1);
            this.Controls.Add(this.label1);
            this.Name = "NewConfigureSqlServerConnectionUserControl";
            this.Load += new System.EventHandler(this.configureSqlServerConnectionUserControl_Load);
            // 
            // contentScrollPanel
            // 
            this.Controls.Add(this.contentScrollPanel);
            this.contentScrollPanel.Name = "contentScrollPanel";
            this.contentScrollPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentScrollPanel.AutoScroll = true;
            this.contentScrollPanel.TabIndex = 0;
            this.contentScrollPanel.Controls.Add(this.contentTablePanel);

            // 
            // contentTablePanel
            // 
            this.contentTablePanel.Name = "contentTablePanel";
            this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.contentTablePanel.AutoSize = true;
            this.contentTablePanel.Padding = new System.Windows.Forms.Padding(12);
            this.contentTablePanel.TabIndex = 0;
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 120F));
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));

            this.contentTablePanel.Controls.Add(this.label1);
            this.contentTablePanel.SetRow(this.label1, 0);
            this.contentTablePanel.SetColumn(this.label1, 0);
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.TabIndex = 0;
            this.label1.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
            this.label1.MinimumSize = System.Drawing.Size.Empty;
            this.label1.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.serverNameComboBox);
            this.contentTablePanel.SetRow(this.serverNameComboBox, 0);
            this.contentTablePanel.SetColumn(this.serverNameComboBox, 1);
            this.serverNameComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.serverNameComboBox.TabIndex = 1;
            this.serverNameComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.serverNameComboBox.MinimumSize = System.Drawing.Size.Empty;
            this.serverNameComboBox.MaximumSize = System.Drawing.Size.Empty;

            this.contentTablePanel.Controls.Add(this.myLabelControl1);
            this.contentTablePanel.SetRow(this.myLabelControl1, 1);
            this.contentTablePanel.SetColumn(this.myLabelControl1, 0);
            this.myLabelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.myLabelControl1.TabIndex = 2;
            this.myLabelControl1.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
            this.myLabelControl1.MinimumSize = System.Drawing.Size.Empty;
            this.myLabelControl1.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.authenticationComboBox);
            this.contentTablePanel.SetRow(this.authenticationComboBox, 1);
            this.contentTablePanel.SetColumn(this.authenticationComboBox, 1);
            this.authenticationComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.authenticationComboBox.TabIndex = 3;
            this.authenticationComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.authenticationComboBox.MinimumSize = System.Drawing.Size.Empty;
            this.authenticationComboBox.MaximumSize = System.Drawing.Size.Empty;

            this.contentTablePanel.Controls.Add(this.myLabelControl2);
            this.contentTablePanel.SetRow(this.myLabelControl2, 2);
            this.contentTablePanel.SetColumn(this.myLabelControl2, 0);
            this.myLabelControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.myLabelControl2.TabIndex = 4;
            this.myLabelControl2.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
            this.myLabelControl2.MinimumSize = System.Drawing.Size.Empty;
            this.myLabelControl2.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.userNameTextBox);
            this.contentTablePanel.SetRow(this.userNameTextBox, 2);
            this.contentTablePanel.SetColumn(this.userNameTextBox, 1);
            this.userNameTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.userNameTextBox.TabIndex = 5;
            this.userNameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.userNameTextBox.MinimumSize = System.Drawing.Size.Empty;
            this.userNameTextBox.MaximumSize = System.Drawing.Size.Empty;

            this.contentTablePanel.Controls.Add(this.myLabelControl3);
            this.contentTablePanel.SetRow(this.myLabelControl3, 3);
            this.contentTablePanel.SetColumn(this.myLabelControl3, 0);
            this.myLabelControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.myLabelControl3.TabIndex = 6;
            this.myLabelControl3.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
            this.myLabelControl3.MinimumSize = System.Drawing.Size.Empty;
            this.myLabelControl3.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.passwordTextBox);
            this.contentTablePanel.SetRow(this.passwordTextBox, 3);
            this.contentTablePanel.SetColumn(this.passwordTextBox, 1);
            this.passwordTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.passwordTextBox.TabIndex = 7;
            this.passwordTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.passwordTextBox.MinimumSize = System.Drawing.Size.Empty;
            this.passwordTextBox.MaximumSize = System.Drawing.Size.Empty;

            this.contentTablePanel.Controls.Add(this.myLabelControl4);
            this.contentTablePanel.SetRow(this.myLabelControl4, 5);
            this.contentTablePanel.SetColumn(this.myLabelControl4, 0);
            this.myLabelControl4.Dock = System.Windows.Forms.DockStyle.Top;
            this.myLabelControl4.TabIndex = 10;
            this.myLabelControl4.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
            this.myLabelControl4.MinimumSize = System.Drawing.Size.Empty;
            this.myLabelControl4.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.databaseComboBox);
            this.contentTablePanel.SetRow(this.databaseComboBox, 5);
            this.contentTablePanel.SetColumn(this.databaseComboBox, 1);
            this.databaseComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.databaseComboBox.TabIndex = 11;
            this.databaseComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.databaseComboBox.MinimumSize = System.Drawing.Size.Empty;
            this.databaseComboBox.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.encryptPasswordCheckEdit);
            this.contentTablePanel.SetRow(this.encryptPasswordCheckEdit, 4);
            this.contentTablePanel.SetColumn(this.encryptPasswordCheckEdit, 1);
            this.encryptPasswordCheckEdit.Dock = System.Windows.Forms.DockStyle.Top;
            this.encryptPasswordCheckEdit.TabIndex = 9;
            this.encryptPasswordCheckEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 12);
            this.encryptPasswordCheckEdit.MinimumSize = System.Drawing.Size.Empty;
            this.encryptPasswordCheckEdit.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.databaseActionsTablePanel);
            this.databaseActionsTablePanel.Name = "databaseActionsTablePanel";
            this.databaseActionsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.databaseActionsTablePanel.AutoSize = true;
            this.databaseActionsTablePanel.Padding = new System.Windows.Forms.Padding(0);
            this.databaseActionsTablePanel.TabIndex = 0;
            this.contentTablePanel.SetRow(this.databaseActionsTablePanel, 6);
            this.contentTablePanel.SetColumn(this.databaseActionsTablePanel, 1);
            this.databaseActionsTablePanel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.databaseActionsTablePanel.TabIndex = 12;
            this.databaseActionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.databaseActionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.databaseActionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.databaseActionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.databaseActionsTablePanel.Controls.Add(this.buttonNewDB);
            this.databaseActionsTablePanel.SetRow(this.buttonNewDB, 0);
            this.databaseActionsTablePanel.SetColumn(this.buttonNewDB, 1);
            this.buttonNewDB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonNewDB.TabIndex = 0;
            this.buttonNewDB.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.buttonNewDB.MinimumSize = System.Drawing.Size.Empty;
            this.buttonNewDB.MaximumSize = System.Drawing.Size.Empty;
            this.databaseActionsTablePanel.Controls.Add(this.buttonRefresh);
            this.databaseActionsTablePanel.SetRow(this.buttonRefresh, 0);
            this.databaseActionsTablePanel.SetColumn(this.buttonRefresh, 2);
            this.buttonRefresh.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonRefresh.TabIndex = 1;
            this.buttonRefresh.Margin = new System.Windows.Forms.Padding(0);
            this.buttonRefresh.MinimumSize = System.Drawing.Size.Empty;
            this.buttonRefresh.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.myLabelControl5);
            this.contentTablePanel.SetRow(this.myLabelControl5, 7);
            this.contentTablePanel.SetColumn(this.myLabelControl5, 1);
            this.myLabelControl5.Dock = System.Windows.Forms.DockStyle.Top;
            this.myLabelControl5.TabIndex = 13;
            this.myLabelControl5.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.myLabelControl5.MinimumSize = System.Drawing.Size.Empty;
            this.myLabelControl5.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.advancedHeaderTablePanel);
            this.advancedHeaderTablePanel.Name = "advancedHeaderTablePanel";
            this.advancedHeaderTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.advancedHeaderTablePanel.AutoSize = true;
            this.advancedHeaderTablePanel.Padding = new System.Windows.Forms.Padding(0);
            this.advancedHeaderTablePanel.TabIndex = 0;
            this.contentTablePanel.SetRow(this.advancedHeaderTablePanel, 8);
            this.contentTablePanel.SetColumn(this.advancedHeaderTablePanel, 0);
            this.contentTablePanel.SetColumnSpan(this.advancedHeaderTablePanel, 2);
            this.advancedHeaderTablePanel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.advancedHeaderTablePanel.TabIndex = 14;
            this.advancedHeaderTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.advancedHeaderTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.advancedHeaderTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.advancedHeaderTablePanel.Controls.Add(this.buttonAdvanced);
            this.advancedHeaderTablePanel.SetRow(this.buttonAdvanced, 0);
            this.advancedHeaderTablePanel.SetColumn(this.buttonAdvanced, 0);
            this.buttonAdvanced.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonAdvanced.TabIndex = 0;
            this.buttonAdvanced.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
            this.buttonAdvanced.MinimumSize = System.Drawing.Size.Empty;
            this.buttonAdvanced.MaximumSize = System.Drawing.Size.Empty;
            this.advancedHeaderTablePanel.Controls.Add(this.labelAdvanced);
            this.advancedHeaderTablePanel.SetRow(this.labelAdvanced, 0);
            this.advancedHeaderTablePanel.SetColumn(this.labelAdvanced, 1);
            this.labelAdvanced.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelAdvanced.TabIndex = 1;
            this.labelAdvanced.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.labelAdvanced.MinimumSize = System.Drawing.Size.Empty;
            this.labelAdvanced.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.advancedTablePanel);
            this.advancedTablePanel.Name = "advancedTablePanel";
            this.advancedTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.advancedTablePanel.AutoSize = true;
            this.advancedTablePanel.Padding = new System.Windows.Forms.Padding(0);
            this.advancedTablePanel.TabIndex = 0;
            this.contentTablePanel.SetRow(this.advancedTablePanel, 9);
            this.contentTablePanel.SetColumn(this.advancedTablePanel, 0);
            this.contentTablePanel.SetColumnSpan(this.advancedTablePanel, 2);
            this.advancedTablePanel.Margin = new System.Windows.Forms.Padding(0);
            this.advancedTablePanel.TabIndex = 15;
            this.advancedTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 120F));
            this.advancedTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.advancedTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.advancedTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.advancedTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.advancedTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.advancedTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.advancedTablePanel.Controls.Add(this.labelInfoAdvanced);
            this.advancedTablePanel.SetRow(this.labelInfoAdvanced, 0);
            this.advancedTablePanel.SetColumn(this.labelInfoAdvanced, 0);
            this.labelInfoAdvanced.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelInfoAdvanced.TabIndex = 0;
            this.labelInfoAdvanced.Margin = new System.Windows.Forms.Padding(0, 0, 0, 12);
            this.labelInfoAdvanced.MinimumSize = System.Drawing.Size.Empty;
            this.labelInfoAdvanced.MaximumSize = System.Drawing.Size.Empty;
            this.advancedTablePanel.SetColumnSpan(this.labelInfoAdvanced, 2);
            this.advancedTablePanel.Controls.Add(this.authenticationUserLevelLabel);
            this.advancedTablePanel.SetRow(this.authenticationUserLevelLabel, 1);
            this.advancedTablePanel.SetColumn(this.authenticationUserLevelLabel, 0);
            this.authenticationUserLevelLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.authenticationUserLevelLabel.TabIndex = 1;
            this.authenticationUserLevelLabel.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
            this.authenticationUserLevelLabel.MinimumSize = System.Drawing.Size.Empty;
            this.authenticationUserLevelLabel.MaximumSize = System.Drawing.Size.Empty;
            this.advancedTablePanel.Controls.Add(this.authenticationUserLevelComboBox);
            this.advancedTablePanel.SetRow(this.authenticationUserLevelComboBox, 1);
            this.advancedTablePanel.SetColumn(this.authenticationUserLevelComboBox, 1);
            this.authenticationUserLevelComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.authenticationUserLevelComboBox.TabIndex = 2;
            this.authenticationUserLevelComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.authenticationUserLevelComboBox.MinimumSize = System.Drawing.Size.Empty;
            this.authenticationUserLevelComboBox.MaximumSize = System.Drawing.Size.Empty;
            this.advancedTablePanel.Controls.Add(this.userNameUserLevelLabel);
            this.advancedTablePanel.SetRow(this.userNameUserLevelLabel, 2);
            this.advancedTablePanel.SetColumn(this.userNameUserLevelLabel, 0);
            this.userNameUserLevelLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.userNameUserLevelLabel.TabIndex = 3;
            this.userNameUserLevelLabel.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
            this.userNameUserLevelLabel.MinimumSize = System.Drawing.Size.Empty;
            this.userNameUserLevelLabel.MaximumSize = System.Drawing.Size.Empty;
            this.advancedTablePanel.Controls.Add(this.userNameUserLevelTextBox);
            this.advancedTablePanel.SetRow(this.userNameUserLevelTextBox, 2);
            this.advancedTablePanel.SetColumn(this.userNameUserLevelTextBox, 1);
            this.userNameUserLevelTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.userNameUserLevelTextBox.TabIndex = 4;
            this.userNameUserLevelTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.userNameUserLevelTextBox.MinimumSize = System.Drawing.Size.Empty;
            this.userNameUserLevelTextBox.MaximumSize = System.Drawing.Size.Empty;
            this.advancedTablePanel.Controls.Add(this.passwordUserLevelLabel);
            this.advancedTablePanel.SetRow(this.passwordUserLevelLabel, 3);
            this.advancedTablePanel.SetColumn(this.passwordUserLevelLabel, 0);
            this.passwordUserLevelLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.passwordUserLevelLabel.TabIndex = 5;
            this.passwordUserLevelLabel.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
            this.passwordUserLevelLabel.MinimumSize = System.Drawing.Size.Empty;
            this.passwordUserLevelLabel.MaximumSize = System.Drawing.Size.Empty;
            this.advancedTablePanel.Controls.Add(this.passwordUserLevelTextBox);
            this.advancedTablePanel.SetRow(this.passwordUserLevelTextBox, 3);
            this.advancedTablePanel.SetColumn(this.passwordUserLevelTextBox, 1);
            this.passwordUserLevelTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.passwordUserLevelTextBox.TabIndex = 6;
            this.passwordUserLevelTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.passwordUserLevelTextBox.MinimumSize = System.Drawing.Size.Empty;
            this.passwordUserLevelTextBox.MaximumSize = System.Drawing.Size.Empty;
            this.advancedTablePanel.Controls.Add(this.encryptPasswordUserLevelCheckEdit);
            this.advancedTablePanel.SetRow(this.encryptPasswordUserLevelCheckEdit, 4);
            this.advancedTablePanel.SetColumn(this.encryptPasswordUserLevelCheckEdit, 1);
            this.encryptPasswordUserLevelCheckEdit.Dock = System.Windows.Forms.DockStyle.Top;
            this.encryptPasswordUserLevelCheckEdit.TabIndex = 7;
            this.encryptPasswordUserLevelCheckEdit.Margin = new System.Windows.Forms.Padding(0);
            this.encryptPasswordUserLevelCheckEdit.MinimumSize = System.Drawing.Size.Empty;
            this.encryptPasswordUserLevelCheckEdit.MaximumSize = System.Drawing.Size.Empty;
            this.encryptPasswordCheckEdit.AutoSizeInLayoutControl = true;
            this.encryptPasswordCheckEdit.Properties.AutoWidth = false;
            this.encryptPasswordCheckEdit.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.encryptPasswordCheckEdit.Properties.GlyphVerticalAlignment = DevExpress.Utils.VertAlignment.Top;
            this.labelInfoAdvanced.AutoSizeInLayoutControl = true;
            this.labelInfoAdvanced.Properties.AutoWidth = false;
            this.labelInfoAdvanced.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelInfoAdvanced.Properties.GlyphVerticalAlignment = DevExpress.Utils.VertAlignment.Top;
            this.encryptPasswordUserLevelCheckEdit.AutoSizeInLayoutControl = true;
            this.encryptPasswordUserLevelCheckEdit.Properties.AutoWidth = false;
            this.encryptPasswordUserLevelCheckEdit.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.encryptPasswordUserLevelCheckEdit.Properties.GlyphVerticalAlignment = DevExpress.Utils.VertAlignment.Top;
            this.label1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.myLabelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.myLabelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.myLabelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.myLabelControl2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.myLabelControl3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.myLabelControl3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.myLabelControl4.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.myLabelControl4.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.myLabelControl5.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.myLabelControl5.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelAdvanced.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelAdvanced.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.authenticationUserLevelLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.authenticationUserLevelLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.userNameUserLevelLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.userNameUserLevelLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.passwordUserLevelLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.passwordUserLevelLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;

            this.buttonNewDB.AutoSize = true;
            this.buttonNewDB.MinimumSize = new System.Drawing.Size(28, 28);
            this.buttonRefresh.AutoSize = true;
            this.buttonRefresh.MinimumSize = new System.Drawing.Size(28, 28);
            this.buttonAdvanced.AutoSize = true;
            this.buttonAdvanced.MinimumSize = new System.Drawing.Size(28, 28);
            this.lineUserControl1.Visible = false;

            this.contentScrollPanel.BringToFront();

            ((System.ComponentModel.ISupportInitialize)(this.passwordTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userNameTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.serverNameComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.authenticationComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.databaseComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordUserLevelTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userNameUserLevelTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.authenticationUserLevelComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelInfoAdvanced.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.encryptPasswordCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.encryptPasswordUserLevelCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.databaseActionsTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.advancedHeaderTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.advancedTablePanel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Both wrappers go through SetAdvancedExpanded, which does nothing when the state is
        /// unchanged.
        /// </summary>
        private void collapse(bool notify)
        {
            SetAdvancedExpanded(false, notify);
        }

        private void expand(bool notify)
        {
            SetAdvancedExpanded(true, notify);
        }

        private void SetAdvancedExpanded(bool expanded, bool notify)
        {
            // _advancedExpanded starts as null, so the first collapse(false) in the constructor is
            // not skipped by this check.
            if (_advancedExpanded == expanded)
            {
                return;
            }

            // The height is read before layout is suspended, so the delta taken after the
            // ResumeLayout calls covers the whole change.
            int oldH = contentTablePanel.Height;

            contentScrollPanel.SuspendLayout();
            contentTablePanel.SuspendLayout();
            advancedHeaderTablePanel.SuspendLayout();
            try
            {
                _advancedExpanded = expanded;

                advancedTablePanel.Visible = expanded;
                // While collapsed, row 9 becomes Absolute with height 0, so the hidden panel takes
                // no space. AutoSize lets it grow again when expanded.
                contentTablePanel.Rows[9].Style = expanded ? DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize : DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute;
                contentTablePanel.Rows[9].Height = expanded ? 1 : 0;

                buttonAdvanced.Text = expanded ? "-" : "+";

                if (!expanded)
                {
                    // Collapsing unchecks the user-level option, so settings the user can no
                    // longer see do not affect Configuration.
                    labelInfoAdvanced.Checked = false;
                }
            }
            finally
            {
                // Resumed innermost first, in reverse order of suspension, each time with layout
                // performed. contentTablePanel.Height is therefore current when the delta is
                // computed below.
                advancedHeaderTablePanel.ResumeLayout(true);
                contentTablePanel.ResumeLayout(true);
                contentScrollPanel.ResumeLayout(true);
            }

            if (notify)
            {
                // The delta is the content height after layout minus before. For example, 300 →
                // 440 reports +140, and collapsing back reports −140.
                AfterExpandCollapse?.Invoke(this, new ExpandCollapseEventArgs(expanded, contentTablePanel.Height - oldH));
            }
        }

        #region Save/Restore UI settings

        public void SaveSettings()
        {
            // Keys are prefixed with the parent's name so separate wizard pages keep separate
            // values. For example, a parent named "sourcePage" gives
            // "sourcePageMoveWizard.Sql.ServerName". Only the server, authentication index, user
            // name and database index are saved.
            PersistanceHelper.SaveValue(Parent?.Name + "MoveWizard.Sql.ServerName", serverNameComboBox.Text);
            // With no parent, Parent?.Name is null, and the concatenation gives the bare key, for
            // example "MoveWizard.Sql.Authentication".
            PersistanceHelper.SaveValue(Parent?.Name + "MoveWizard.Sql.Authentication", authenticationComboBox.SelectedIndex);
            PersistanceHelper.SaveValue(Parent?.Name + "MoveWizard.Sql.UserName", userNameTextBox.Text);
            PersistanceHelper.SaveValue(Parent?.Name + "MoveWizard.Sql.Database", databaseComboBox.SelectedIndex);
        }

        /// <summary>
        /// The password is not saved or restored. An SQL-login fill below runs with whatever the
        /// password box already holds, and with the default eaten-exception path a wrong password
        /// leaves the list empty instead of throwing.
        /// </summary>
        public void RestoreSettings()
        {
            // The current control value is passed as the default, so a missing key leaves the
            // field unchanged.
            serverNameComboBox.Text = (PersistanceHelper.RestoreValue(Parent?.Name + "MoveWizard.Sql.ServerName", serverNameComboBox.Text) as string) ?? string.Empty;
            authenticationComboBox.SelectedIndex = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(Parent?.Name + "MoveWizard.Sql.Authentication", authenticationComboBox.SelectedIndex));
            userNameTextBox.Text = (PersistanceHelper.RestoreValue(Parent?.Name + "MoveWizard.Sql.UserName", userNameTextBox.Text) as string) ?? string.Empty;
            
            // This must run before the Enabled check below, because databaseComboBox.Enabled
            // follows CanQueryDatabases for the restored values.
            UpdateUI();

            if (databaseComboBox.Enabled)
            {
                _eatDbExceptions = true;
                // Calls the Popup handler directly for a fill that is not forced. If any restored
                // value changed, the handlers above have already cleared the cache, so this read
                // uses the restored server and credentials.
                databaseComboBox_DropDown(databaseComboBox, EventArgs.Empty);
                _eatDbExceptions = false;
            }
            int selectedIndex = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(Parent?.Name + "MoveWizard.Sql.Database", databaseComboBox.SelectedIndex));
            // The database is restored by index into the sorted list, not by name. An index of −1
            // also passes this check and clears the selection.
            if (selectedIndex < databaseComboBox.Properties.Items.Count)
            {
                // For example, a saved index of 2 against the sorted list [Alpha, Beta, Gamma]
                // selects Gamma. If the server now lists only two names, 2 < 2 fails and the
                // current selection stays.
                databaseComboBox.SelectedIndex = selectedIndex;
            }
        }

        #endregion
    }
}
