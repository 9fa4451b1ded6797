/*
 * Lets the user pick a VistaDB database file for a project move and turns that path into a move
 * configuration. The path lives only in the read-only memo box. The browse button, restored
 * settings and the Configuration setter are what write it, and each change is followed by
 * UpdateUI. Reading Configuration checks the trimmed path, runs the upgrade check on the file's
 * folder, then builds a pooled, non-exclusive connection string and initializes a
 * VistaDBMoveConfiguration with it. SaveSettings and RestoreSettings keep the raw text under a key
 * built from the parent's name, and IsSameAs compares two such controls by path.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using VistaDB;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.Project.Moving;
// The program's Project namespace would hide the project class here.
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public class NewConfigureVistaDBConnectionUserControl : ExtendedUserControlBase, IMoveConfigurationControl
{
    /// <summary>
    /// Runs on each read of Configuration with a valid path, so an override here changes the
    /// upgrade step for every caller of the getter.
    /// </summary>
    protected virtual void PrepareVistaDBProjectFile(FileInfo databaseFile)
    {
        // The upgrade check is handed the file's folder, not the file itself.
        VistaDBConvertHelper.CheckConvertToVistaDBLatest(databaseFile.Directory);
    }

    /// <summary>
    /// Returns null when no file was chosen, and the click handler then keeps the current path.
    /// </summary>
    protected virtual FileInfo BrowseForVistaDBProjectFile()
    {
        // The dialog starts in the last project folder, or in the projects folder if none was
        // stored.
        var startFolderPath = PersistanceHelper.RestoreValue("LastProjectFolderPath", MainHost.Current.ProjectsFolder.FullName) as string;
        // Falls back to the main form as owner when this control is not yet on a form.
        var selectVistaDBHelper = new SelectVistaDBHelper(FindForm() ?? MainHost.Current.MainForm, startFolderPath ?? string.Empty);
        // Any result other than OK, such as Cancel, counts as no choice.
        if (selectVistaDBHelper.ShowDialog() != DialogResult.OK)
        {
            return null;
        }

        return selectVistaDBHelper.FilePath;
    }

    #region Constructors and Destructor
    //---------------

    public NewConfigureVistaDBConnectionUserControl()
    {

        // Creates and lays out the child controls, so the path box exists only after this call.
        InitializeComponent();

    }
    #endregion

    #region Public
    //---------------
    public bool IsSameAs(IMoveConfigurationControl other)
    {
        // Paths match case-insensitively after trimming. A control of any other type never
        // matches.
        var vistUc = other as NewConfigureVistaDBConnectionUserControl;
        return ((vistUc is not null) && ZspExtensions.EqualsNoCase(this.projectFilePathTextBox.Text.Trim(), vistUc.projectFilePathTextBox.Text.Trim()));
    }

    /// <summary>
    /// Validity rests on the trimmed text alone, so a path with trailing spaces is checked without
    /// them.
    /// </summary>
    public bool IsValid(bool ignoreDB)
    {
        return Project.IsValidDatabaseFilePath(projectFilePathTextBox.Text.Trim());
    }
    public void SaveSettings()
    {
        // The key is prefixed with the parent's name so each host keeps its own path. Without a
        // parent the key is just "MoveWizard.VistaDB.Path". Restore must build the same key.
        PersistanceHelper.SaveValue(Parent?.Name + "MoveWizard.VistaDB.Path", projectFilePathTextBox.Text);
    }

    public void RestoreSettings()
    {
        // The current text is the fallback when nothing is stored, and a non-string result becomes
        // empty.
        projectFilePathTextBox.Text = PersistanceHelper.RestoreValue(Parent?.Name + "MoveWizard.VistaDB.Path", projectFilePathTextBox.Text) as string ?? string.Empty;
    }

    //--------
    public IMoveConfiguration Configuration
    {
        get
        {
            // The getter has side effects: every read of a valid path may upgrade the database
            // before returning a configuration. It returns null while the path is invalid.
            if (IsValid(false))
            {
                PrepareVistaDBProjectFile(new FileInfo(projectFilePathTextBox.Text.Trim()));

                // The same trimmed text that was checked and prepared above becomes the data
                // source.
                var vistaDBFileName = projectFilePathTextBox.Text.Trim();
                // Non-exclusive read-write open mode, so other connections can keep the same file
                // open during the move.
                var connectionString = new VistaDBConnectionStringBuilder
                {
                    DataSource = vistaDBFileName,
                    OpenMode = VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
                    Pooling = true
                };

                // A new configuration is built on every read, so two reads return two separate
                // instances.
                var primaryArgUb = new VistaDBMoveConfiguration();
                primaryArgUb.Initialize(connectionString);
                return primaryArgUb;
            }

            return null;
        }
        set
        {
            if (value is not null)
            {
                // Only the data source is taken back from the stored connection string. A null
                // value clears the path.
                VistaDBConnectionStringBuilder connectionString = new VistaDBConnectionStringBuilder(value.DataQuerier.ConnectionString.ConnectionString);
                projectFilePathTextBox.Text = connectionString.DataSource;
            }
            else
            {
                projectFilePathTextBox.Text = string.Empty;
            }

            // Runs even when the assigned text equals the old one and no change event fires.
            UpdateUI();
        }
    }
    //---------------
    #endregion

    #region Protected
    //---------------
    #endregion

    #region Events and Delegates
    //---------------


    private void projectFilePathTextBox_TextChanged(object sender, EventArgs e)
    {
        // This handler and the EditValueChanged handler both refresh the UI, so one edit may
        // refresh it twice.
        UpdateUI();
    }

    private void buttonBrowseForFile_Click(object sender, EventArgs e)
    {
        var file = BrowseForVistaDBProjectFile();
        if (file is null)
        {
            return;
        }

        // FullName stores an absolute path, which is what the getter later trims, checks and uses.
        projectFilePathTextBox.Text = file.FullName;
        UpdateUI();
    }

    private void ConfigureVistaDBConnectionUserControl_Load(object sender, EventArgs e)
    {
        // Refreshes once the control loads, after any settings or Configuration applied before it
        // was shown.
        UpdateUI();
    }

    private void projectFilePathTextBox_EditValueChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }
    //---------------
    #endregion

    #region Internal Members
    //---------------
    #endregion

    #region Private Members
    //---------------
    #endregion

    #region Component Designer generated code

    private IContainer components;
    private TablePanel contentTablePanel;
    private TablePanel actionsTablePanel;
    private MySimpleButton buttonBrowseForFile;
    /// <summary>
    /// The box is read-only, so its text comes only from browsing, restored settings or the
    /// Configuration setter.
    /// </summary>
    private MyMemoEdit projectFilePathTextBox;
    private MyLabelControl labelControl14;

    /// <summary>
    /// Disposes the designer's component container, if one was created, before the base class
    /// cleans up.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The content panel has three rows: the label on an auto-sized row, the path box filling the
    /// relative row, and the actions panel with the browse button in its auto-sized right column.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(NewConfigureVistaDBConnectionUserControl));
        this.buttonBrowseForFile = new MySimpleButton();
        this.projectFilePathTextBox = new MyMemoEdit();
        this.labelControl14 = new MyLabelControl();
        ((ISupportInitialize)this.projectFilePathTextBox.Properties).BeginInit();
        this.contentTablePanel = new TablePanel();
        ((ISupportInitialize)this.contentTablePanel).BeginInit();
        this.actionsTablePanel = new TablePanel();
        ((ISupportInitialize)this.actionsTablePanel).BeginInit();
        this.SuspendLayout();
        // 
        // buttonBrowseForFile
        // 
        resources.ApplyResources(this.buttonBrowseForFile, "buttonBrowseForFile");
        this.buttonBrowseForFile.Appearance.Font = (Font)resources.GetObject("buttonBrowseForFile.Appearance.Font");
        this.buttonBrowseForFile.Appearance.FontSizeDelta = (int)resources.GetObject("buttonBrowseForFile.Appearance.FontSizeDelta");
        this.buttonBrowseForFile.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonBrowseForFile.Appearance.FontStyleDelta");
        this.buttonBrowseForFile.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("buttonBrowseForFile.Appearance.GradientMode");
        this.buttonBrowseForFile.Appearance.Image = (Image)resources.GetObject("buttonBrowseForFile.Appearance.Image");
        this.buttonBrowseForFile.Appearance.Options.UseFont = true;
        this.buttonBrowseForFile.ImageOptions.ImageIndex = (int)resources.GetObject("buttonBrowseForFile.ImageOptions.ImageIndex");
        this.buttonBrowseForFile.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonBrowseForFile.ImageOptions.SvgImage");
        this.buttonBrowseForFile.Name = "buttonBrowseForFile";
        this.buttonBrowseForFile.WantDrawFocusRectangle = true;
        this.buttonBrowseForFile.Click += new EventHandler(this.buttonBrowseForFile_Click);
        // 
        // projectFilePathTextBox
        // 
        resources.ApplyResources(this.projectFilePathTextBox, "projectFilePathTextBox");
        this.projectFilePathTextBox.Name = "projectFilePathTextBox";
        this.projectFilePathTextBox.Properties.AccessibleDescription = resources.GetString("projectFilePathTextBox.Properties.AccessibleDescription");
        this.projectFilePathTextBox.Properties.AccessibleName = resources.GetString("projectFilePathTextBox.Properties.AccessibleName");
        this.projectFilePathTextBox.Properties.Appearance.Font = (Font)resources.GetObject("projectFilePathTextBox.Properties.Appearance.Font");
        this.projectFilePathTextBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("projectFilePathTextBox.Properties.Appearance.FontSizeDelta");
        this.projectFilePathTextBox.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("projectFilePathTextBox.Properties.Appearance.FontStyleDelta");
        this.projectFilePathTextBox.Properties.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("projectFilePathTextBox.Properties.Appearance.GradientMode");
        this.projectFilePathTextBox.Properties.Appearance.Image = (Image)resources.GetObject("projectFilePathTextBox.Properties.Appearance.Image");
        this.projectFilePathTextBox.Properties.Appearance.Options.UseFont = true;
        this.projectFilePathTextBox.Properties.NullValuePrompt = resources.GetString("projectFilePathTextBox.Properties.NullValuePrompt");
        this.projectFilePathTextBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("projectFilePathTextBox.Properties.NullValuePromptShowForEmptyValue");
        this.projectFilePathTextBox.Properties.ReadOnly = true;
        this.projectFilePathTextBox.EditValueChanged += new EventHandler(this.projectFilePathTextBox_EditValueChanged);
        this.projectFilePathTextBox.TextChanged += new EventHandler(this.projectFilePathTextBox_TextChanged);
        // 
        // labelControl14
        // 
        resources.ApplyResources(this.labelControl14, "labelControl14");
        this.labelControl14.Appearance.Font = (Font)resources.GetObject("labelControl14.Appearance.Font");
        this.labelControl14.Appearance.FontSizeDelta = (int)resources.GetObject("labelControl14.Appearance.FontSizeDelta");
        this.labelControl14.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("labelControl14.Appearance.FontStyleDelta");
        this.labelControl14.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("labelControl14.Appearance.GradientMode");
        this.labelControl14.Appearance.Image = (Image)resources.GetObject("labelControl14.Appearance.Image");
        this.labelControl14.Appearance.Options.UseFont = true;
        this.labelControl14.Appearance.Options.UseTextOptions = true;
        this.labelControl14.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
        this.labelControl14.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
        this.labelControl14.Name = "labelControl14";
        // 
        // NewConfigureVistaDBConnectionUserControl
        // 
        resources.ApplyResources(this, "$this");
        this.Appearance.Font = (Font)resources.GetObject("NewConfigureVistaDBConnectionUserControl.Appearance.Font");
        this.Appearance.FontSizeDelta = (int)resources.GetObject("NewConfigureVistaDBConnectionUserControl.Appearance.FontSizeDelta");
        this.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("NewConfigureVistaDBConnectionUserControl.Appearance.FontStyleDelta");
        this.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("NewConfigureVistaDBConnectionUserControl.Appearance.GradientMode");
        this.Appearance.Image = (Image)resources.GetObject("NewConfigureVistaDBConnectionUserControl.Appearance.Image");
        this.Appearance.Options.UseFont = true;
        this.AutoScaleDimensions = new SizeF(7f, 17f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.buttonBrowseForFile);
        this.Controls.Add(this.projectFilePathTextBox);
        this.Controls.Add(this.labelControl14);
        this.Name = "NewConfigureVistaDBConnectionUserControl";
        this.Load += new EventHandler(this.ConfigureVistaDBConnectionUserControl_Load);
        // 
        // contentTablePanel
        // 
        this.Controls.Add(this.contentTablePanel);
        this.contentTablePanel.Name = "contentTablePanel";
        this.contentTablePanel.Dock = DockStyle.Fill;
        this.contentTablePanel.AutoSize = false;
        this.contentTablePanel.Padding = new Padding(12);
        this.contentTablePanel.TabIndex = 0;
        this.contentTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
        this.contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        this.contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));
        this.contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        this.contentTablePanel.Controls.Add(this.labelControl14);
        this.contentTablePanel.SetRow(this.labelControl14, 0);
        this.contentTablePanel.SetColumn(this.labelControl14, 0);
        this.labelControl14.Dock = DockStyle.Top;
        this.labelControl14.Margin = new Padding(0, 0, 0, 4);
        this.labelControl14.TabIndex = 0;
        this.labelControl14.MinimumSize = Size.Empty;
        this.labelControl14.MaximumSize = Size.Empty;
        this.labelControl14.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        this.labelControl14.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
        this.contentTablePanel.Controls.Add(this.projectFilePathTextBox);
        this.contentTablePanel.SetRow(this.projectFilePathTextBox, 1);
        this.contentTablePanel.SetColumn(this.projectFilePathTextBox, 0);
        this.projectFilePathTextBox.Dock = DockStyle.Fill;
        this.projectFilePathTextBox.Margin = new Padding(0, 0, 0, 12);
        this.projectFilePathTextBox.TabIndex = 1;
        this.projectFilePathTextBox.MinimumSize = Size.Empty;
        this.projectFilePathTextBox.MaximumSize = Size.Empty;
        // 
        // actionsTablePanel
        // 
        this.contentTablePanel.Controls.Add(this.actionsTablePanel);
        this.actionsTablePanel.Name = "actionsTablePanel";
        this.actionsTablePanel.Dock = DockStyle.Top;
        this.actionsTablePanel.AutoSize = true;
        this.actionsTablePanel.Padding = new Padding(0);
        this.actionsTablePanel.TabIndex = 0;
        this.contentTablePanel.SetRow(this.actionsTablePanel, 2);
        this.contentTablePanel.SetColumn(this.actionsTablePanel, 0);
        this.actionsTablePanel.Margin = new Padding(0);
        this.actionsTablePanel.TabIndex = 2;
        this.actionsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
        this.actionsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        this.actionsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        this.actionsTablePanel.Controls.Add(this.buttonBrowseForFile);
        this.actionsTablePanel.SetRow(this.buttonBrowseForFile, 0);
        this.actionsTablePanel.SetColumn(this.buttonBrowseForFile, 1);
        this.buttonBrowseForFile.Dock = DockStyle.Fill;
        this.buttonBrowseForFile.Margin = new Padding(0);
        this.buttonBrowseForFile.TabIndex = 0;
        this.buttonBrowseForFile.MinimumSize = Size.Empty;
        this.buttonBrowseForFile.MaximumSize = Size.Empty;
        this.buttonBrowseForFile.AutoSize = true;
        this.buttonBrowseForFile.MinimumSize = new Size(95, 28);
        ((ISupportInitialize)this.projectFilePathTextBox.Properties).EndInit();
        ((ISupportInitialize)this.contentTablePanel).EndInit();
        ((ISupportInitialize)this.actionsTablePanel).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion
}
