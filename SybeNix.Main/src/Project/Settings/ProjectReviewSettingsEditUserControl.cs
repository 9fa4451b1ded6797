/*
 * Edits a project's review settings through two parts: a property grid bound to a provider built
 * from the settings' project, and a list of review-trigger e-mail entries with New, Edit and
 * Delete buttons. Assigning Settings copies the entries into a working list and fills the
 * controls. The grid is rebuilt from that list after each change, and FillControlsToItem writes
 * the list back as a new array. UpdateUI ties the Edit and Delete buttons to the grid selection
 * and reruns on selection change, focus change and load. The four virtual hooks let a subclass
 * change where entries are read and stored, which provider is shown and how an entry is edited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.AppVersion;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects.SettingProperties;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Review;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Project.Settings;

public class ProjectReviewSettingsEditUserControl : ExtendedUserControlBase
{
    private ProjectReviewSettings _settings;
    private List<ReviewTriggerEMailInfo> _emailInfos;

    private IContainer components;
    private TablePanel contentTablePanel;
    private TablePanel listTablePanel;
    private TablePanel actionsTablePanel;
    private ExtendedPropertyGridControl settingsPropertyGrid;
    private MySimpleButton buttonDelete;
    private MySimpleButton buttonEdit;
    private MySimpleButton buttonNew;
    private MyGridControl emailGridControl;
    private MyGridView emailGridView;
    private GridColumn fromStateGridColumn;
    private GridColumn subjectGridColumn;
    private GridColumn toStateGridColumn;
    private MyLabelControl userNameLabel;

    /// <summary>
    /// Supplies the entries copied into the working list when Settings is assigned; it reads from
    /// _settings, so the setter assigns that field before calling it.
    /// </summary>
    protected virtual ReviewTriggerEMailInfo[] ReadReviewEmailInfos()
    {
        return _settings.TriggerEMailInfos;
    }

    /// <summary>
    /// Called only from FillControlsToItem, always with a freshly built array.
    /// </summary>
    protected virtual void StoreReviewEmailInfos(ReviewTriggerEMailInfo[] infos)
    {
        _settings.TriggerEMailInfos = infos;
    }

    /// <summary>
    /// Becomes the property grid's object; a new provider is built on every FillItemToControls
    /// call, from the settings' project rather than the settings object itself.
    /// </summary>
    protected virtual object CreateReviewSettingsProvider()
    {
        return new ProjectReviewSettingsPropertyGridProvider(_settings.Project);
    }

    /// <summary>
    /// Opens a modal editor on the given entry and returns its result; callers act only on OK. The
    /// form is disposed when the method returns.
    /// </summary>
    protected virtual DialogResult EditReviewEmailInfo(ReviewTriggerEMailInfo info)
    {
        using var form = new ReviewEMailTextEditForm();
        form.Initialize(info);
        return form.ShowDialog(this);
    }

    public ProjectReviewSettingsEditUserControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Hidden from the designer and not serialized; the setter reads the entries and fills the
    /// controls, so assign it before FillItemToControls or FillControlsToItem run.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ProjectReviewSettings Settings
    {
        get
        {
            return _settings;
        }
        set
        {
            _settings = value;
            // Work on a private copy of the list; the settings object sees additions, edits and
            // deletions only when FillControlsToItem stores them back.
            _emailInfos = ReadReviewEmailInfos().ToList();
            FillItemToControls();
        }
    }

    public override void UpdateUI()
    {
        base.UpdateUI();
        // Edit and Delete need exactly one selected row; with no selection or a multi-row
        // selection both stay disabled.
        buttonDelete.Enabled = emailGridView.GetSelectedDataRowCount() == 1;
        buttonEdit.Enabled = emailGridView.GetSelectedDataRowCount() == 1;
    }

    /// <summary>
    /// Replaces the property grid's object and the list rows but does not reread entries from the
    /// settings, so list changes not yet stored survive a refill.
    /// </summary>
    public override void FillItemToControls()
    {
        base.FillItemToControls();
        settingsPropertyGrid.SelectedObject = CreateReviewSettingsProvider();
        fillGrid();
    }

    private void fillGrid()
    {
        // Rows are rebuilt from the working list each time, wrapping the same entry objects, so
        // grid rows map back to list items by reference.
        emailGridControl.DataSource = _emailInfos
            .Select(i => new EMailWrapper(i))
            .ToArray();
    }

    public override void FillControlsToItem()
    {
        base.FillControlsToItem();
        // Store a new array so the settings do not share the working list.
        StoreReviewEmailInfos(_emailInfos.ToArray());
    }

    /// <summary>
    /// Selection and focus changes both rerun UpdateUI so the button state follows the grid.
    /// </summary>
    private void emailGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
    {
        UpdateUI();
    }

    private void emailGridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
    {
        UpdateUI();
    }

    private void buttonNew_Click(object sender, EventArgs e)
    {
        // The new entry joins the list only when the editor returns OK; on Cancel it is dropped
        // and nothing changes.
        var info = new ReviewTriggerEMailInfo();
        if (EditReviewEmailInfo(info) == DialogResult.OK)
        {
            _emailInfos.Add(info);
            fillGrid();
            UpdateUI();
        }
    }

    private void buttonEdit_Click(object sender, EventArgs e)
    {
        // Safe to take the first selected row only because the Edit button is enabled just when
        // exactly one row is selected.
        var info = ((EMailWrapper)emailGridView.GetRow(emailGridView.GetSelectedRows()[0])).Info;
        // Edit a clone so that Cancel leaves the listed entry untouched; changes are copied back
        // into the original only on OK.
        var newInfo = info.Clone() as ReviewTriggerEMailInfo;
        if (EditReviewEmailInfo(newInfo) == DialogResult.OK)
        {
            // CopyFrom updates the object the list already holds, so the rebuilt grid shows the
            // edit without replacing the list item.
            info.CopyFrom(newInfo, AttributeMaterialization.Materialize);
            fillGrid();
            UpdateUI();
        }
    }

    private void buttonDelete_Click(object sender, EventArgs e)
    {
        // Deletion asks for confirmation first, with No as the default button, so pressing Enter
        // cancels.
        if (MyMessageBox.Show(new MyMessageBoxInformation
        {
            Owner = this,
            Text = Resources.SR_ConfirmDeleteEMailText,
            Caption = AppVersionInfo.AppName,
            Buttons = MessageBoxButtons.YesNo,
            Icon = MessageBoxIcon.Question,
            DefaultButton = MessageBoxDefaultButton.Button2,
        }
        .SetButtonText(DialogResult.Yes, Resources.SR_Delete)
        .SetButtonText(DialogResult.No, Resources.SR_Cancel)) == DialogResult.Yes)
        {
            // Row handles stay valid during the loop because the grid is rebuilt only after it.
            // Remove matches the wrapped entry itself, so every selected row is deleted, even
            // though the button needs exactly one selected row to be enabled.
            foreach (int row in emailGridView.GetSelectedRows())
            {
                var info = ((EMailWrapper)emailGridView.GetRow(row)).Info;
                _emailInfos.Remove(info);
            }

            fillGrid();
            UpdateUI();
        }
    }

    private void emailGridView_DoubleClick(object sender, EventArgs e)
    {
        // Refresh the button state first so a double-click edits only when exactly one row is
        // selected.
        UpdateUI();
        if (buttonEdit.Enabled)
        {
            buttonEdit.PerformClick();
        }
    }

    /// <summary>
    /// Skipped in the designer; at runtime it sets the initial button state once the control loads.
    /// </summary>
    private void ProjectReviewSettingsEditUserControl_Load(object sender, EventArgs e)
    {
        if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
        {
            UpdateUI();
        }
    }

    /// <summary>
    /// Releases the designer component container together with the base control.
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
    /// Builds the controls and nests them in three table panels. The outer panel stacks the
    /// property grid, the wrapping label and the list area, splitting the free height 58 to 42
    /// between grid and list. The list panel puts the e-mail grid beside an auto-sized column of
    /// New, Edit and Delete buttons, each kept at least 95 by 28. The grid view is read-only with
    /// multi-select, and its column FieldName values bind to the wrapper's properties.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(ProjectReviewSettingsEditUserControl));
        settingsPropertyGrid = new ExtendedPropertyGridControl();
        buttonDelete = new MySimpleButton();
        buttonEdit = new MySimpleButton();
        buttonNew = new MySimpleButton();
        emailGridControl = new MyGridControl();
        emailGridView = new MyGridView();
        subjectGridColumn = new GridColumn();
        fromStateGridColumn = new GridColumn();
        toStateGridColumn = new GridColumn();
        userNameLabel = new MyLabelControl();
        ((ISupportInitialize)emailGridControl).BeginInit();
        ((ISupportInitialize)emailGridView).BeginInit();
        contentTablePanel = new TablePanel();
        ((ISupportInitialize)contentTablePanel).BeginInit();
        listTablePanel = new TablePanel();
        ((ISupportInitialize)listTablePanel).BeginInit();
        actionsTablePanel = new TablePanel();
        ((ISupportInitialize)actionsTablePanel).BeginInit();
        SuspendLayout();

        // settingsPropertyGrid
        resources.ApplyResources(settingsPropertyGrid, "settingsPropertyGrid");
        settingsPropertyGrid.Appearance.Font = (Font)resources.GetObject("settingsPropertyGrid.Appearance.Font");
        settingsPropertyGrid.Appearance.Options.UseFont = true;
        settingsPropertyGrid.Name = "settingsPropertyGrid";
        settingsPropertyGrid.ShowCategories = false;

        // buttonDelete
        resources.ApplyResources(buttonDelete, "buttonDelete");
        buttonDelete.Appearance.Font = (Font)resources.GetObject("buttonDelete.Appearance.Font");
        buttonDelete.Appearance.Options.UseFont = true;
        buttonDelete.Name = "buttonDelete";
        buttonDelete.WantDrawFocusRectangle = true;
        buttonDelete.Click += buttonDelete_Click;

        // buttonEdit
        resources.ApplyResources(buttonEdit, "buttonEdit");
        buttonEdit.Appearance.Font = (Font)resources.GetObject("buttonEdit.Appearance.Font");
        buttonEdit.Appearance.Options.UseFont = true;
        buttonEdit.Name = "buttonEdit";
        buttonEdit.WantDrawFocusRectangle = true;
        buttonEdit.Click += buttonEdit_Click;

        // buttonNew
        resources.ApplyResources(buttonNew, "buttonNew");
        buttonNew.Appearance.Font = (Font)resources.GetObject("buttonNew.Appearance.Font");
        buttonNew.Appearance.Options.UseFont = true;
        buttonNew.Name = "buttonNew";
        buttonNew.WantDrawFocusRectangle = true;
        buttonNew.Click += buttonNew_Click;

        // emailGridControl
        resources.ApplyResources(emailGridControl, "emailGridControl");
        emailGridControl.MainView = emailGridView;
        emailGridControl.Name = "emailGridControl";
        emailGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { emailGridView });

        // emailGridView
        emailGridView.Columns.AddRange(new[] { subjectGridColumn, fromStateGridColumn, toStateGridColumn });
        emailGridView.EmptyText = "No items";
        emailGridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
        emailGridView.GridControl = emailGridControl;
        resources.ApplyResources(emailGridView, "emailGridView");
        emailGridView.Name = "emailGridView";
        emailGridView.OptionsBehavior.AllowIncrementalSearch = true;
        emailGridView.OptionsBehavior.AutoExpandAllGroups = true;
        emailGridView.OptionsBehavior.Editable = false;
        emailGridView.OptionsCustomization.AllowFilter = false;
        emailGridView.OptionsCustomization.AllowGroup = false;
        emailGridView.OptionsDetail.EnableMasterViewMode = false;
        emailGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
        emailGridView.OptionsSelection.MultiSelect = true;
        emailGridView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
        emailGridView.OptionsView.ShowGroupPanel = false;
        emailGridView.OptionsView.ShowIndicator = false;
        emailGridView.SelectionChanged += emailGridView_SelectionChanged;
        emailGridView.FocusedRowChanged += emailGridView_FocusedRowChanged;
        emailGridView.DoubleClick += emailGridView_DoubleClick;

        // subjectGridColumn
        resources.ApplyResources(subjectGridColumn, "subjectGridColumn");
        subjectGridColumn.FieldName = "Subject";
        subjectGridColumn.Name = "subjectGridColumn";

        // fromStateGridColumn
        resources.ApplyResources(fromStateGridColumn, "fromStateGridColumn");
        fromStateGridColumn.FieldName = "FromState";
        fromStateGridColumn.Name = "fromStateGridColumn";
        fromStateGridColumn.OptionsColumn.FixedWidth = true;

        // toStateGridColumn
        resources.ApplyResources(toStateGridColumn, "toStateGridColumn");
        toStateGridColumn.FieldName = "ToState";
        toStateGridColumn.Name = "toStateGridColumn";
        toStateGridColumn.OptionsColumn.FixedWidth = true;

        // userNameLabel
        userNameLabel.Appearance.Font = (Font)resources.GetObject("userNameLabel.Appearance.Font");
        resources.ApplyResources(userNameLabel, "userNameLabel");
        userNameLabel.Name = "userNameLabel";

        // ProjectReviewSettingsEditUserControl
        Appearance.Font = (Font)resources.GetObject("ProjectReviewSettingsEditUserControl.Appearance.Font");
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(7f, 17f);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(userNameLabel);
        Controls.Add(buttonDelete);
        Controls.Add(buttonEdit);
        Controls.Add(buttonNew);
        Controls.Add(emailGridControl);
        Controls.Add(settingsPropertyGrid);
        Name = "ProjectReviewSettingsEditUserControl";
        resources.ApplyResources(this, "$this");
        Load += ProjectReviewSettingsEditUserControl_Load;

        // contentTablePanel
        Controls.Add(contentTablePanel);
        contentTablePanel.Name = "contentTablePanel";
        contentTablePanel.UseSkinIndents = false;
        contentTablePanel.Dock = DockStyle.Fill;
        contentTablePanel.AutoSize = false;
        contentTablePanel.Padding = new Padding(12);
        contentTablePanel.TabIndex = 0;
        contentTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
        contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 58f));
        contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 42f));

        contentTablePanel.Controls.Add(settingsPropertyGrid);
        contentTablePanel.SetRow(settingsPropertyGrid, 0);
        contentTablePanel.SetColumn(settingsPropertyGrid, 0);
        settingsPropertyGrid.Dock = DockStyle.Fill;
        settingsPropertyGrid.Margin = new Padding(0, 0, 0, 12);
        settingsPropertyGrid.TabIndex = 0;
        settingsPropertyGrid.MinimumSize = Size.Empty;
        settingsPropertyGrid.MaximumSize = Size.Empty;

        contentTablePanel.Controls.Add(userNameLabel);
        contentTablePanel.SetRow(userNameLabel, 1);
        contentTablePanel.SetColumn(userNameLabel, 0);
        userNameLabel.Dock = DockStyle.Top;
        userNameLabel.Margin = new Padding(0, 0, 0, 4);
        userNameLabel.TabIndex = 1;
        userNameLabel.MinimumSize = Size.Empty;
        userNameLabel.MaximumSize = Size.Empty;
        userNameLabel.AutoSizeMode = LabelAutoSizeMode.Vertical;
        userNameLabel.Appearance.TextOptions.WordWrap = WordWrap.Wrap;

        // listTablePanel
        contentTablePanel.Controls.Add(listTablePanel);
        listTablePanel.Name = "listTablePanel";
        listTablePanel.UseSkinIndents = false;
        listTablePanel.Dock = DockStyle.Fill;
        listTablePanel.AutoSize = false;
        listTablePanel.Padding = new Padding(0);
        listTablePanel.TabIndex = 0;
        contentTablePanel.SetRow(listTablePanel, 2);
        contentTablePanel.SetColumn(listTablePanel, 0);
        listTablePanel.Margin = new Padding(0);
        listTablePanel.TabIndex = 2;
        listTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
        listTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        listTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));

        listTablePanel.Controls.Add(emailGridControl);
        listTablePanel.SetRow(emailGridControl, 0);
        listTablePanel.SetColumn(emailGridControl, 0);
        emailGridControl.Dock = DockStyle.Fill;
        emailGridControl.Margin = new Padding(0, 0, 12, 0);
        emailGridControl.TabIndex = 0;
        emailGridControl.MinimumSize = Size.Empty;
        emailGridControl.MaximumSize = Size.Empty;

        // actionsTablePanel
        listTablePanel.Controls.Add(actionsTablePanel);
        actionsTablePanel.Name = "actionsTablePanel";
        actionsTablePanel.UseSkinIndents = false;
        actionsTablePanel.Dock = DockStyle.Top;
        actionsTablePanel.AutoSize = true;
        actionsTablePanel.Padding = new Padding(0);
        actionsTablePanel.TabIndex = 0;
        listTablePanel.SetRow(actionsTablePanel, 0);
        listTablePanel.SetColumn(actionsTablePanel, 1);
        actionsTablePanel.Margin = new Padding(0);
        actionsTablePanel.TabIndex = 1;
        actionsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        actionsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        actionsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        actionsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));

        actionsTablePanel.Controls.Add(buttonNew);
        actionsTablePanel.SetRow(buttonNew, 0);
        actionsTablePanel.SetColumn(buttonNew, 0);
        buttonNew.Dock = DockStyle.Fill;
        buttonNew.Margin = new Padding(0, 0, 0, 8);
        buttonNew.TabIndex = 0;
        buttonNew.MinimumSize = Size.Empty;
        buttonNew.MaximumSize = Size.Empty;

        actionsTablePanel.Controls.Add(buttonEdit);
        actionsTablePanel.SetRow(buttonEdit, 1);
        actionsTablePanel.SetColumn(buttonEdit, 0);
        buttonEdit.Dock = DockStyle.Fill;
        buttonEdit.Margin = new Padding(0, 0, 0, 8);
        buttonEdit.TabIndex = 1;
        buttonEdit.MinimumSize = Size.Empty;
        buttonEdit.MaximumSize = Size.Empty;

        actionsTablePanel.Controls.Add(buttonDelete);
        actionsTablePanel.SetRow(buttonDelete, 2);
        actionsTablePanel.SetColumn(buttonDelete, 0);
        buttonDelete.Dock = DockStyle.Fill;
        buttonDelete.Margin = new Padding(0);
        buttonDelete.TabIndex = 2;
        buttonDelete.MinimumSize = Size.Empty;
        buttonDelete.MaximumSize = Size.Empty;

        buttonNew.AutoSize = true;
        DialogTableLayout.KeepLogicalButtonMinimum(buttonNew, new Size(95, 28));
        buttonEdit.AutoSize = true;
        DialogTableLayout.KeepLogicalButtonMinimum(buttonEdit, new Size(95, 28));
        buttonDelete.AutoSize = true;
        DialogTableLayout.KeepLogicalButtonMinimum(buttonDelete, new Size(95, 28));
        fromStateGridColumn.OptionsColumn.FixedWidth = false;
        toStateGridColumn.OptionsColumn.FixedWidth = false;

        ((ISupportInitialize)emailGridControl).EndInit();
        ((ISupportInitialize)emailGridView).EndInit();
        ((ISupportInitialize)contentTablePanel).EndInit();
        ((ISupportInitialize)listTablePanel).EndInit();
        ((ISupportInitialize)actionsTablePanel).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Property names must match the grid column FieldName values.
    /// </summary>
    private sealed class EMailWrapper
    {
        /// <summary>
        /// Wraps one entry for display and keeps the object itself, so the handlers reach the list
        /// item through Info.
        /// </summary>
        public EMailWrapper(ReviewTriggerEMailInfo info)
        {
            Info = info;
        }

        public ReviewTriggerEMailInfo Info { get; }
        public string Subject => Info.Subject;
        /// <summary>
        /// Both state columns show text from StringHelper.GetEnumDescription rather than the raw
        /// enum value.
        /// </summary>
        public string FromState => StringHelper.GetEnumDescription(Info.FromState, true);
        public string ToState => StringHelper.GetEnumDescription(Info.ToState, true);
    }
}
