/*
 * Shows a modal dialog that edits the settings of whichever project the application host currently
 * holds, one tab page per settings area, chosen from a side list instead of tab headers. The
 * constructor builds the designer controls and then moves them into TablePanel grids. Load fills
 * lists, copies the settings into the controls and builds the side navigation. OK copies the
 * controls back and stores the settings. Every project access goes through protected virtual hooks
 * and Create factory methods, so a subclass can change where settings, bug tracker data, change
 * log and hosted editors come from. The side list width and the form's minimum height are worked
 * out in device units and recomputed when the DPI changes.
 */
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.AppVersion;
using SybeNix.Main.Attachments;
using SybeNix.Main.Attributes;
using SybeNix.Main.EMail;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Project.Environments;
using SybeNix.Main.Project.HtmlEditorTextModules;
using SybeNix.Main.Project.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Main.Project.Settings;
// The program's own Main and Project namespaces would hide the root namespace and the project class here.
using Main = global::SybeNix.Main;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using Timer = System.Windows.Forms.Timer;

/// <summary>
/// Base class for the dialog with the global settings
/// </summary>
public class GlobalProjectSettingsForm : ExtendedFormBase
{
    /// <summary>
    /// Owns barManager and filterStartTimer, which are created with it, so Dispose releases both
    /// through this container.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Attached to this form through the four dock controls below, and holds two bar items whose
    /// Ids 0 and 1 stay below its MaxItemId of 2.
    /// </summary>
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonConfigureBugTracker;
    private TestResultsControl testResultsControl;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label21;
    private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit userToolsTextBox;
    private CombinedHtmlOrMarkdownEditorControl descriptionControl;
    private AttachmentsControl attachmentsControl;
    private AttributesControl attributesControl;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl changeLogInfoLabel;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonClearChangeLog;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonShowChangeLog;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl tabControl;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage2;
    private ExtendedPropertyGridControl globalSettingsPropertyGrid;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage3;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage descriptionTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage testResultsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage userToolsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attachmentsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attributesTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
    private ExtendedPropertyGridControl propertyGrid1;
    /// <summary>
    /// Built in code by InitializeGlobalSettingsLayout rather than by the designer. Column 0 holds
    /// the side list and column 1 the tab control. UpdateGlobalSettingsNavigation resets column 0's
    /// width.
    /// </summary>
    private TablePanel globalSettingsTablePanel;
    /// <summary>
    /// Filled from the tab pages during Load by PutTabNavigationToListView.
    /// UpdateGlobalSettingsMinimumHeight sums the heights of its items.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomListBox.ForTabSide.MyTabSideListBoxControl optionsTabPageSelectorControl;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl1;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl2;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl3;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl4;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl5;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl6;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl7;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl8;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl9;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage dashboardTabPage;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl10;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label3;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label4;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label7;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label8;
    /// <summary>
    /// The five dashboard combos hold DashboardUsage values only after the constructor has called
    /// Initialize with that enum type. Reset and FillItemToControls both rely on that.
    /// </summary>
    private AlternativeEnumComboBox dashboardStyleTestEnvironmentControl;
    private AlternativeEnumComboBox dashboardStyleTestRunControl;
    private AlternativeEnumComboBox dashboardStyleProjectControl;
    private AlternativeEnumComboBox dashboardStyleTestContainerControl;
    private AlternativeEnumComboBox dashboardStyleTestPlanControl;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonReset;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage emailTextsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl11;
    private Main.EMail.EMailTextsControl eMailTextsControl1;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage webUserToolsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl12;
    private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit webUserToolsTextBox;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage htmlEditorTextModulesTabPage;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl13;
    private HtmlEditorTextModulesControl htmlEditorTextModulesControl1;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage guiSettingsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs myGroupControl1;
    private ProjectGuiSettingsEditUserControl guiSettingsControl;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage reviewTabPage;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs myGroupControl2;
    private ProjectReviewSettingsEditUserControl projectReviewSettingsControl;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage environmentsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs environmentsGroupControl;
    private PredefinedEnvironmentsUserControl environmentsUserControl;
    private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit changeLogCheckEdit;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl1;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonFolder;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonStrings;
    private ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit filterTextBox;
    /// <summary>
    /// Used to delay filtering. Each edit restarts it, and its Tick runs the filter once, so fast
    /// typing filters the grid only after a pause.
    /// </summary>
    private Timer filterStartTimer;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage reportsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs myGroupControlForArrowDialogs1;
    private ProjectReportSettingsEditUserControl projectReportSettingsEditUserControl1;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl bugTrackerInfosLabel;

    /// <summary>
    /// The button's Enabled state is set once per load in InitiallyFillLists. This handler only
    /// passes the call on to the overridable hook.
    /// </summary>
    private void buttonConfigureBugTracker_Click(object sender, EventArgs e)
    {
        ConfigureProjectBugTracker();
    }

    /// <summary>
    /// Asks before deleting because clearing cannot be undone from this dialog. The log is cleared
    /// at once, not when OK is pressed.
    /// </summary>
    private void buttonClearChangeLog_Click(object sender, EventArgs e)
    {
        // The Yes and No buttons are relabelled Delete and Cancel, but they still return
        // DialogResult.Yes and No. DefaultButton Button2 makes Cancel the default, so pressing
        // Enter does not delete.
        var infoBox = new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation()
        {
            Owner = this,
            Text = SybeNix.Main.Properties.Resources.SR_GlobalProjectSettingsForm_buttonClearChangeLog_Click_Confirm,
            Caption = AppVersionInfo.AppName,
            Buttons = MessageBoxButtons.YesNo,
            Icon = MessageBoxIcon.Question,
            DefaultButton = MessageBoxDefaultButton.Button2
        }.SetButtonText(DialogResult.Yes, SybeNix.Main.Properties.Resources.SR_Delete)
         .SetButtonText(DialogResult.No, SybeNix.Main.Properties.Resources.SR_Cancel);

        // Anything other than Yes, such as No or closing the box, leaves the log untouched.
        var result = ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(infoBox);
        if (result == DialogResult.Yes)
        {
            // After clearing, the count label and button states are refreshed from the now-empty
            // log.
            ClearProjectChangeLog();
            updateChangeLogCount();
            UpdateUI();
        }
    }

    /// <summary>
    /// Called from InitiallyFillLists and again after a clear. Example: a count of 0 formats the
    /// label with 0 and disables both buttons; a count of 12 shows 12 and enables them.
    /// </summary>
    private void updateChangeLogCount()
    {
        var count = GetProjectChangeLogSize();
        changeLogInfoLabel.Text = string.Format(
            SybeNix.Main.Properties.Resources.SR_GlobalProjectSettingsForm_updateChangeLogCount, count);
        // Show and Clear are enabled only while the change log has entries.
        buttonClearChangeLog.Enabled = buttonShowChangeLog.Enabled = count > 0;
    }

    /// <summary>
    /// Collecting the raw log can take a while, so it runs under a progress GUI, and the text is
    /// shown only afterwards.
    /// </summary>
    private void buttonShowChangeLog_Click(object sender, EventArgs e)
    {
        string rawChangeLog = null;
        // The using block has an empty body. rawChangeLog is read right after it, so the progress
        // GUI must have run Worker to completion before disposal returns. The work is not
        // cancelable, so the log is only shown after collecting has finished.
        using (new BackgroundWorkerLongProgressGui(
                   new BackgroundWorkerLongProgressGuiParameters
                   {
                       Worker = delegate { rawChangeLog = GetProjectRawChangeLog(); },
                       Text = SybeNix.Main.Properties.Resources
                           .SR_GlobalProjectSettingsForm_buttonShowChangeLog_Click_Collecting,
                       CancellationMode = ProgressCancellationMode.NotCancelable
                   }))
        {
        }

        // The text goes to an overridable hook, so a subclass can show it differently.
        ShowProjectChangeLog(rawChangeLog);
    }

    /// <summary>
    /// Sets all five dashboard combos to DashboardUsage.None. This also gives every combo a value,
    /// which FillControlsToItem needs for its casts.
    /// </summary>
    private void buttonReset_Click(object sender, EventArgs e)
    {
        // Resetting changes only the combos. Nothing is persisted until OK.
        dashboardStyleProjectControl.SelectedValue = DashboardUsage.None;
        dashboardStyleTestContainerControl.SelectedValue = DashboardUsage.None;
        dashboardStyleTestEnvironmentControl.SelectedValue = DashboardUsage.None;
        dashboardStyleTestPlanControl.SelectedValue = DashboardUsage.None;
        dashboardStyleTestRunControl.SelectedValue = DashboardUsage.None;
    }

    /// <summary>
    /// Passes the call on to the overridable OpenProjectFolder hook.
    /// </summary>
    private void buttonFolder_Click(object sender, EventArgs e)
    {
        OpenProjectFolder();
    }

    /// <summary>
    /// Passes the call on to the overridable ShowProjectStrings hook.
    /// </summary>
    private void buttonStrings_Click(object sender, EventArgs e)
    {
        ShowProjectStrings();
    }

    /// <summary>
    /// The project is resolved from the host on every access, so all hooks act on whichever project
    /// is current at call time.
    /// </summary>
    private static Project project => SybeNix.Main.AppHost.MainHost.Current.CurrentProject;

    /// <summary>
    /// FillItemToControls and FillControlsToItem both read settings through this hook, so an
    /// override changes which object is loaded into and written from the controls.
    /// </summary>
    protected virtual ProjectSettings GetProjectSettings()
    {
        return project.Settings;
    }

    /// <summary>
    /// By default the grid edits the settings' PropertyGridProvider, reached through
    /// GetProjectSettings, so overriding that hook also changes the grid's object.
    /// </summary>
    protected virtual object GetGlobalSettingsProvider()
    {
        return GetProjectSettings().PropertyGridProvider;
    }

    /// <summary>
    /// Called as the last step of FillControlsToItem, after every page has written its values.
    /// </summary>
    protected virtual void StoreProjectSettings()
    {
        project.Settings.Store();
    }

    /// <summary>
    /// The &amp;&amp; short-circuits, so IsConfigurable is never called when the module is null.
    /// </summary>
    protected virtual bool CanConfigureProjectBugTracker()
    {
        // A missing module means the project bug tracker cannot be configured.
        return SybeNix.Main.AppHost.MainHost.Current.BugTrackerModule != null &&
               SybeNix.Main.AppHost.MainHost.Current.BugTrackerModule.IsConfigurable(project);
    }

    protected virtual string GetProjectBugTrackerSummary()
    {
        // This yields null when no bug tracker module exists, which leaves the summary label
        // empty.
        return SybeNix.Main.AppHost.MainHost.Current.BugTrackerModule?.GetTextualSummary(this, project);
    }

    /// <summary>
    /// Runs from the configure button's click handler.
    /// </summary>
    protected virtual void ConfigureProjectBugTracker()
    {
        // The module is not null-checked here. The button is enabled only when
        // CanConfigureProjectBugTracker returned true, which requires a non-null module.
        SybeNix.Main.AppHost.MainHost.Current.BugTrackerModule.Configure(this, project);
    }

    /// <summary>
    /// Called from InitiallyFillLists. That is before the navigation list is built in Load, so
    /// pages hidden here do not appear as navigation entries.
    /// </summary>
    protected virtual void InitializeOptionalProjectSettingsPages()
    {
        CheckHideAttributesTabPage(attributesTabPage);
        // The information grid is bound only when the check returns true.
        if (CheckHideInformationTabPage(informationTabPage))
        {
            // The information grid on informationTabPage shows the project's data through
            // BindInformationsToPropertyGrid.
            BindInformationsToPropertyGrid(project, propertyGrid1);
        }
    }

    /// <summary>
    /// Called from FillItemToControls, so the attachments and attributes editors are bound to the
    /// current project on each fill.
    /// </summary>
    protected virtual void InitializeProjectObjectEditors()
    {
        attachmentsControl.Initialize(project);
        attributesControl.Initialize(project, null, false);
    }

    /// <summary>
    /// Loads the stored raw description into the editor together with the project's inline images
    /// folder and the images URL from the desktop resources.
    /// </summary>
    protected virtual void InitializeProjectDescription()
    {
        descriptionControl.SetRawText(GetProjectSettings().DescriptionRaw,
            project.HtmlEditorInlineImagesFolderPath.FullName,
            SybeNix.Main.AppHost.MainHost.Current.DesktopResources.GetImagesUrl(project),
            ImagesFolderPathPlaceHolderUsage.Use,
            OldImagesDeletion.CanDelete);
    }

    /// <summary>
    /// Called from FillControlsToItem to produce the DescriptionRaw value that is stored.
    /// </summary>
    protected virtual string ReadProjectDescription()
    {
        // The path and options match SetRawText, so inline image paths convert the same way in
        // both directions.
        return descriptionControl.GetRawText(project.HtmlEditorInlineImagesFolderPath.FullName,
            ImagesFolderPathPlaceHolderUsage.Use, OldImagesDeletion.CanDelete);
    }

    /// <summary>
    /// Feeds updateChangeLogCount, which uses the returned size for the label and the button
    /// states.
    /// </summary>
    protected virtual int GetProjectChangeLogSize()
    {
        return project.ChangeLogManager.GetChangeLogSize();
    }

    /// <summary>
    /// Runs on the progress GUI's worker in buttonShowChangeLog_Click, not directly on a click.
    /// </summary>
    protected virtual string GetProjectRawChangeLog()
    {
        return project.ChangeLogManager.GetRawChangeLog();
    }

    /// <summary>
    /// Called only after the user confirms in buttonClearChangeLog_Click.
    /// </summary>
    protected virtual void ClearProjectChangeLog()
    {
        project.ChangeLogManager.ClearChangeLog();
    }

    /// <summary>
    /// Shows the log in a modal TextBoxForm whose title is the show button's caption. The using
    /// block disposes the form once it closes.
    /// </summary>
    protected virtual void ShowProjectChangeLog(string rawChangeLog)
    {
        using (var form = new TextBoxForm())
        {
            form.Initialize(false, rawChangeLog, buttonShowChangeLog.Text);
            form.ShowDialog();
        }
    }

    protected virtual void OpenProjectFolder()
    {
        // Opening a folder path needs shell execution. UseShellExecute defaults to false on .NET.
        Process.Start(new ProcessStartInfo
        {
            FileName = project.BaseFolderPath.FullName,
            UseShellExecute = true
        });
    }

    /// <summary>
    /// The strings editor opens modally with this dialog as owner and is disposed when it closes.
    /// </summary>
    protected virtual void ShowProjectStrings()
    {
        using (var propWindow = new DBStringsEditForm())
        {
            propWindow.ShowDialog(this);
        }
    }

    /// <summary>
    /// Order matters here: the controls must exist before the layout code moves them into tables,
    /// and the event wiring and combo setup need a running application rather than the designer.
    /// </summary>
    public GlobalProjectSettingsForm()
    {
        InitializeComponent();
        // This moves the designer-placed controls into TablePanels, so it must follow
        // InitializeComponent. It runs in design mode too.
        InitializeGlobalSettingsLayout();

        // In the designer no project or host is available, so the event hooks, enum setup and
        // timer setup are skipped there.
        if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
        {
            attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;
            attributesControl.BeforeNew += attributesControl_BeforeNew;

            // Each combo must know the enum type before FillItemToControls assigns a
            // DashboardUsage to SelectedValue.
            dashboardStyleProjectControl.Initialize(typeof(DashboardUsage));
            dashboardStyleTestContainerControl.Initialize(typeof(DashboardUsage));
            dashboardStyleTestEnvironmentControl.Initialize(typeof(DashboardUsage));
            dashboardStyleTestPlanControl.Initialize(typeof(DashboardUsage));
            dashboardStyleTestRunControl.Initialize(typeof(DashboardUsage));

            // Using the system mouse hover time as the pause before filtering keeps the delay in
            // step with the user's system settings.
            filterStartTimer.Interval = SystemInformation.MouseHoverTime;
            // The first editor button is the filter's clear button. filterGlobalSettings shows it
            // once a filter is entered.
            this.filterTextBox.Properties.Buttons[0].Visible = false;
        }
    }

    private void attachmentsControl_BeforeImport(object sender, EventArgs e)
    {
    }

    private void attributesControl_BeforeNew(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Runs after Load, after the change log is cleared and whenever the change log check box
    /// changes, so the editors follow the current OK button state each time.
    /// </summary>
    public override void UpdateUI()
    {
        base.UpdateUI();
        // Attachment and attribute editing follow the OK button's enabled state.
        attachmentsControl.AllowImport = attachmentsControl.AllowEdit = buttonOK.Enabled;
        attributesControl.AllowNew = attributesControl.AllowEdit = buttonOK.Enabled;
    }

    /// <summary>
    /// All setup is skipped in design mode because it needs the project from the host.
    /// </summary>
    private void ProjectSettingsForm_Load(object sender, EventArgs e)
    {
        if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
        {
            // Run again here so the side list width and the folder button size use the form's DPI
            // at load time before the saved layout is applied.
            UpdateGlobalSettingsNavigation();
            // The layout is first set up at the 714x528 design size, and the saved window state is
            // restored on top of it.
            DialogTableLayout.LoadWithOriginalSize(this, typeof(GlobalProjectSettingsForm), new Size(714, 528), () => { WinFormsPersistanceHelper.RestoreState(this); });
            // Centring runs after the saved state is restored, so the dialog opens centred on its
            // parent whatever position was saved.
            this.CenterToParent();
            InitiallyFillLists();
            // Lists are filled before values. Tab navigation is then built from the tab pages,
            // after InitializeOptionalProjectSettingsPages may have hidden some. The minimum
            // height is computed last because it sums the navigation list's item heights.
            FillItemToControls();
            this.PutTabNavigationToListView(tabControl, optionsTabPageSelectorControl);
            this.RestoreTabPageSelector();
            this.RefreshTabNavigationFromSelection(tabControl, optionsTabPageSelectorControl);
            UpdateGlobalSettingsMinimumHeight();
            UpdateUI();
        }
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
        // This only writes and stores. The button's DialogResult of OK then closes the form.
        FillControlsToItem();
    }

    private void ProjectSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Window state and the selected page are saved on every close, including Cancel.
        WinFormsPersistanceHelper.SaveState(this);
        this.SaveTabPageSelector();
    }

    /// <summary>
    /// The check box is only read when OK is pressed. Here it just refreshes dependent UI.
    /// </summary>
    private void changeLogCheckEdit_CheckedChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Designer code releases the components container, which owns the bar manager and the filter
    /// timer.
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GlobalProjectSettingsForm));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            optionsTabPageSelectorControl = new ExtendedControlsLibrary.Skinning.CustomListBox.ForTabSide.MyTabSideListBoxControl();
            tabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl1 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            globalSettingsPropertyGrid = new ExtendedPropertyGridControl();
            filterTextBox = new ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit();
            environmentsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            environmentsGroupControl = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            environmentsUserControl = CreateProjectEnvironmentsControl();
            xtraTabPage2 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl2 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            bugTrackerInfosLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            buttonConfigureBugTracker = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            dashboardTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl10 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            buttonReset = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            dashboardStyleTestRunControl = new AlternativeEnumComboBox();
            dashboardStyleProjectControl = new AlternativeEnumComboBox();
            dashboardStyleTestContainerControl = new AlternativeEnumComboBox();
            dashboardStyleTestPlanControl = new AlternativeEnumComboBox();
            dashboardStyleTestEnvironmentControl = new AlternativeEnumComboBox();
            label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            label4 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            label7 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            label8 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            guiSettingsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            myGroupControl1 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            buttonStrings = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            guiSettingsControl = CreateProjectGuiSettingsControl();
            reviewTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            myGroupControl2 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            projectReviewSettingsControl = CreateProjectReviewSettingsControl();
            xtraTabPage3 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl3 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            changeLogCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            buttonClearChangeLog = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            changeLogInfoLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            buttonShowChangeLog = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            descriptionTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl4 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            descriptionControl = new CombinedHtmlOrMarkdownEditorControl();
            testResultsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl5 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            testResultsControl = CreateProjectTestResultsControl();
            userToolsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl6 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            userToolsTextBox = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            label21 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            webUserToolsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl12 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            webUserToolsTextBox = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            attachmentsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl7 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            attachmentsControl = CreateProjectAttachmentsControl();
            htmlEditorTextModulesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl13 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            htmlEditorTextModulesControl1 = CreateProjectTextModulesControl();
            emailTextsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl11 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            eMailTextsControl1 = CreateProjectEmailTextsControl();
            reportsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            myGroupControlForArrowDialogs1 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            projectReportSettingsEditUserControl1 = CreateProjectReportSettingsControl();
            attributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl9 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            attributesControl = CreateProjectAttributesControl();
            informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            groupControl8 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
            propertyGrid1 = new ExtendedPropertyGridControl();
            buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonFolder = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            filterStartTimer = new System.Windows.Forms.Timer(components);
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(optionsTabPageSelectorControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(tabControl)).BeginInit();
            tabControl.SuspendLayout();
            xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl1)).BeginInit();
            groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(filterTextBox.Properties)).BeginInit();
            environmentsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(environmentsGroupControl)).BeginInit();
            environmentsGroupControl.SuspendLayout();
            xtraTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl2)).BeginInit();
            groupControl2.SuspendLayout();
            dashboardTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl10)).BeginInit();
            groupControl10.SuspendLayout();
            guiSettingsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(myGroupControl1)).BeginInit();
            myGroupControl1.SuspendLayout();
            reviewTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(myGroupControl2)).BeginInit();
            myGroupControl2.SuspendLayout();
            xtraTabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl3)).BeginInit();
            groupControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(changeLogCheckEdit.Properties)).BeginInit();
            descriptionTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl4)).BeginInit();
            groupControl4.SuspendLayout();
            testResultsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl5)).BeginInit();
            groupControl5.SuspendLayout();
            userToolsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl6)).BeginInit();
            groupControl6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(userToolsTextBox.Properties)).BeginInit();
            webUserToolsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl12)).BeginInit();
            groupControl12.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(webUserToolsTextBox.Properties)).BeginInit();
            attachmentsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl7)).BeginInit();
            groupControl7.SuspendLayout();
            htmlEditorTextModulesTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl13)).BeginInit();
            groupControl13.SuspendLayout();
            emailTextsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl11)).BeginInit();
            groupControl11.SuspendLayout();
            reportsTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(myGroupControlForArrowDialogs1)).BeginInit();
            myGroupControlForArrowDialogs1.SuspendLayout();
            attributesTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl9)).BeginInit();
            groupControl9.SuspendLayout();
            informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl8)).BeginInit();
            groupControl8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(barManager)).BeginInit();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // optionsTabPageSelectorControl
            // 
            optionsTabPageSelectorControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsTabPageSelectorControl.Appearance.Font")));
            optionsTabPageSelectorControl.Appearance.Options.UseFont = true;
            optionsTabPageSelectorControl.BorderStyle = BorderStyles.NoBorder;
            optionsTabPageSelectorControl.Cursor = Cursors.Default;
            resources.ApplyResources(optionsTabPageSelectorControl, "optionsTabPageSelectorControl");
            optionsTabPageSelectorControl.Name = "optionsTabPageSelectorControl";
            // 
            // tabControl
            // 
            tabControl.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("tabControl.AppearancePage.Header.Font")));
            tabControl.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(tabControl, "tabControl");
            tabControl.Name = "tabControl";
            tabControl.SelectedTabPage = xtraTabPage1;
            tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            xtraTabPage1,
            environmentsTabPage,
            xtraTabPage2,
            dashboardTabPage,
            guiSettingsTabPage,
            reviewTabPage,
            xtraTabPage3,
            descriptionTabPage,
            testResultsTabPage,
            userToolsTabPage,
            webUserToolsTabPage,
            attachmentsTabPage,
            htmlEditorTextModulesTabPage,
            emailTextsTabPage,
            reportsTabPage,
            attributesTabPage,
            informationTabPage});
            // 
            // xtraTabPage1
            // 
            xtraTabPage1.Controls.Add(groupControl1);
            xtraTabPage1.Name = "xtraTabPage1";
            resources.ApplyResources(xtraTabPage1, "xtraTabPage1");
            // 
            // groupControl1
            // 
            groupControl1.Controls.Add(globalSettingsPropertyGrid);
            groupControl1.Controls.Add(filterTextBox);
            resources.ApplyResources(groupControl1, "groupControl1");
            groupControl1.Name = "groupControl1";
            // 
            // globalSettingsPropertyGrid
            // 
            globalSettingsPropertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("globalSettingsPropertyGrid.Appearance.Font")));
            globalSettingsPropertyGrid.Appearance.Options.UseFont = true;
            resources.ApplyResources(globalSettingsPropertyGrid, "globalSettingsPropertyGrid");
            globalSettingsPropertyGrid.Name = "globalSettingsPropertyGrid";
            globalSettingsPropertyGrid.ShowCategories = true;
            globalSettingsPropertyGrid.ExtendedPropertyGridCellValueChanged += globalSettingsPropertyGrid_ExtendedPropertyGridCellValueChanged;
            // 
            // filterTextBox
            // 
            filterTextBox.Bold = false;
            resources.ApplyResources(filterTextBox, "filterTextBox");
            filterTextBox.Name = "filterTextBox";
            // 
            // filterTextBox.Properties
            // 
            filterTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("filterTextBox.Properties.Appearance.Font")));
            filterTextBox.Properties.Appearance.Options.UseFont = true;
            filterTextBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("filterTextBox.Properties.Buttons"), resources.GetString("filterTextBox.Properties.Buttons1"), (int)resources.GetObject("filterTextBox.Properties.Buttons2"), (bool)resources.GetObject("filterTextBox.Properties.Buttons3"), (bool)resources.GetObject("filterTextBox.Properties.Buttons4"), (bool)resources.GetObject("filterTextBox.Properties.Buttons5"), editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, resources.GetString("filterTextBox.Properties.Buttons6"), resources.GetObject("filterTextBox.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("filterTextBox.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("filterTextBox.Properties.Buttons9")))) });
            filterTextBox.Properties.Mask.EditMask = resources.GetString("filterTextBox.Properties.Mask.EditMask");
            filterTextBox.Properties.NullValuePrompt = resources.GetString("filterTextBox.Properties.NullValuePrompt");
            filterTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            filterTextBox.ButtonClick += filterTextBox_ButtonClick;
            filterTextBox.EditValueChanged += filterTextBox_EditValueChanged;
            filterTextBox.PreviewKeyDown += filterTextBox_PreviewKeyDown;
            // 
            // environmentsTabPage
            // 
            environmentsTabPage.Controls.Add(environmentsGroupControl);
            environmentsTabPage.Name = "environmentsTabPage";
            resources.ApplyResources(environmentsTabPage, "environmentsTabPage");
            // 
            // environmentsGroupControl
            // 
            environmentsGroupControl.Controls.Add(environmentsUserControl);
            resources.ApplyResources(environmentsGroupControl, "environmentsGroupControl");
            environmentsGroupControl.Name = "environmentsGroupControl";
            // 
            // environmentsUserControl
            // 
            environmentsUserControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("environmentsUserControl.Appearance.Font")));
            environmentsUserControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(environmentsUserControl, "environmentsUserControl");
            environmentsUserControl.Name = "environmentsUserControl";
            // 
            // xtraTabPage2
            // 
            xtraTabPage2.Controls.Add(groupControl2);
            xtraTabPage2.Name = "xtraTabPage2";
            resources.ApplyResources(xtraTabPage2, "xtraTabPage2");
            // 
            // groupControl2
            // 
            groupControl2.Controls.Add(bugTrackerInfosLabel);
            groupControl2.Controls.Add(buttonConfigureBugTracker);
            resources.ApplyResources(groupControl2, "groupControl2");
            groupControl2.Name = "groupControl2";
            // 
            // bugTrackerInfosLabel
            // 
            resources.ApplyResources(bugTrackerInfosLabel, "bugTrackerInfosLabel");
            bugTrackerInfosLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("bugTrackerInfosLabel.Appearance.Font")));
            bugTrackerInfosLabel.Appearance.ForeColor = Color.FromArgb(40, 40, 40);
            bugTrackerInfosLabel.Appearance.Options.UseFont = true;
            bugTrackerInfosLabel.Appearance.Options.UseForeColor = true;
            bugTrackerInfosLabel.Appearance.Options.UseTextOptions = true;
            bugTrackerInfosLabel.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            bugTrackerInfosLabel.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            bugTrackerInfosLabel.Name = "bugTrackerInfosLabel";
            // 
            // buttonConfigureBugTracker
            // 
            buttonConfigureBugTracker.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonConfigureBugTracker.Appearance.Font")));
            buttonConfigureBugTracker.Appearance.Options.UseFont = true;
            resources.ApplyResources(buttonConfigureBugTracker, "buttonConfigureBugTracker");
            buttonConfigureBugTracker.Name = "buttonConfigureBugTracker";
            buttonConfigureBugTracker.WantDrawFocusRectangle = true;
            buttonConfigureBugTracker.Click += buttonConfigureBugTracker_Click;
            // 
            // dashboardTabPage
            // 
            dashboardTabPage.Controls.Add(groupControl10);
            dashboardTabPage.Name = "dashboardTabPage";
            resources.ApplyResources(dashboardTabPage, "dashboardTabPage");
            // 
            // groupControl10
            // 
            groupControl10.Controls.Add(buttonReset);
            groupControl10.Controls.Add(dashboardStyleTestRunControl);
            groupControl10.Controls.Add(dashboardStyleProjectControl);
            groupControl10.Controls.Add(dashboardStyleTestContainerControl);
            groupControl10.Controls.Add(dashboardStyleTestPlanControl);
            groupControl10.Controls.Add(dashboardStyleTestEnvironmentControl);
            groupControl10.Controls.Add(label1);
            groupControl10.Controls.Add(label2);
            groupControl10.Controls.Add(label3);
            groupControl10.Controls.Add(label4);
            groupControl10.Controls.Add(label7);
            groupControl10.Controls.Add(label8);
            resources.ApplyResources(groupControl10, "groupControl10");
            groupControl10.Name = "groupControl10";
            // 
            // buttonReset
            // 
            resources.ApplyResources(buttonReset, "buttonReset");
            buttonReset.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonReset.Appearance.Font")));
            buttonReset.Appearance.Options.UseFont = true;
            buttonReset.Name = "buttonReset";
            buttonReset.WantDrawFocusRectangle = true;
            buttonReset.Click += buttonReset_Click;
            // 
            // dashboardStyleTestRunControl
            // 
            resources.ApplyResources(dashboardStyleTestRunControl, "dashboardStyleTestRunControl");
            dashboardStyleTestRunControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("dashboardStyleTestRunControl.Appearance.Font")));
            dashboardStyleTestRunControl.Properties.Appearance.Options.UseFont = true;
            dashboardStyleTestRunControl.Name = "dashboardStyleTestRunControl";
            dashboardStyleTestRunControl.SelectedIndex = -1;
            // 
            // dashboardStyleProjectControl
            // 
            resources.ApplyResources(dashboardStyleProjectControl, "dashboardStyleProjectControl");
            dashboardStyleProjectControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("dashboardStyleProjectControl.Appearance.Font")));
            dashboardStyleProjectControl.Properties.Appearance.Options.UseFont = true;
            dashboardStyleProjectControl.Name = "dashboardStyleProjectControl";
            dashboardStyleProjectControl.SelectedIndex = -1;
            // 
            // dashboardStyleTestContainerControl
            // 
            resources.ApplyResources(dashboardStyleTestContainerControl, "dashboardStyleTestContainerControl");
            dashboardStyleTestContainerControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("dashboardStyleTestContainerControl.Appearance.Font")));
            dashboardStyleTestContainerControl.Properties.Appearance.Options.UseFont = true;
            dashboardStyleTestContainerControl.Name = "dashboardStyleTestContainerControl";
            dashboardStyleTestContainerControl.SelectedIndex = -1;
            // 
            // dashboardStyleTestPlanControl
            // 
            resources.ApplyResources(dashboardStyleTestPlanControl, "dashboardStyleTestPlanControl");
            dashboardStyleTestPlanControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("dashboardStyleTestPlanControl.Appearance.Font")));
            dashboardStyleTestPlanControl.Properties.Appearance.Options.UseFont = true;
            dashboardStyleTestPlanControl.Name = "dashboardStyleTestPlanControl";
            dashboardStyleTestPlanControl.SelectedIndex = -1;
            // 
            // dashboardStyleTestEnvironmentControl
            // 
            resources.ApplyResources(dashboardStyleTestEnvironmentControl, "dashboardStyleTestEnvironmentControl");
            dashboardStyleTestEnvironmentControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("dashboardStyleTestEnvironmentControl.Appearance.Font")));
            dashboardStyleTestEnvironmentControl.Properties.Appearance.Options.UseFont = true;
            dashboardStyleTestEnvironmentControl.Name = "dashboardStyleTestEnvironmentControl";
            dashboardStyleTestEnvironmentControl.SelectedIndex = -1;
            // 
            // label1
            // 
            label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
            label1.Appearance.Options.UseFont = true;
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            label2.Appearance.Options.UseFont = true;
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label3
            // 
            label3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label3.Appearance.Font")));
            label3.Appearance.Options.UseFont = true;
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label4
            // 
            label4.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label4.Appearance.Font")));
            label4.Appearance.Options.UseFont = true;
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label7
            // 
            label7.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label7.Appearance.Font")));
            label7.Appearance.Options.UseFont = true;
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // label8
            // 
            label8.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label8.Appearance.Font")));
            label8.Appearance.Options.UseFont = true;
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // guiSettingsTabPage
            // 
            guiSettingsTabPage.Controls.Add(myGroupControl1);
            guiSettingsTabPage.Name = "guiSettingsTabPage";
            resources.ApplyResources(guiSettingsTabPage, "guiSettingsTabPage");
            // 
            // myGroupControl1
            // 
            myGroupControl1.Controls.Add(buttonStrings);
            myGroupControl1.Controls.Add(guiSettingsControl);
            resources.ApplyResources(myGroupControl1, "myGroupControl1");
            myGroupControl1.Name = "myGroupControl1";
            // 
            // buttonStrings
            // 
            resources.ApplyResources(buttonStrings, "buttonStrings");
            buttonStrings.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonStrings.Appearance.Font")));
            buttonStrings.Appearance.Options.UseFont = true;
            buttonStrings.Name = "buttonStrings";
            buttonStrings.WantDrawFocusRectangle = true;
            buttonStrings.Click += buttonStrings_Click;
            // 
            // guiSettingsControl
            // 
            resources.ApplyResources(guiSettingsControl, "guiSettingsControl");
            guiSettingsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("guiSettingsControl.Appearance.Font")));
            guiSettingsControl.Appearance.Options.UseFont = true;
            guiSettingsControl.Name = "guiSettingsControl";
            // 
            // reviewTabPage
            // 
            reviewTabPage.Controls.Add(myGroupControl2);
            reviewTabPage.Name = "reviewTabPage";
            resources.ApplyResources(reviewTabPage, "reviewTabPage");
            // 
            // myGroupControl2
            // 
            myGroupControl2.Controls.Add(projectReviewSettingsControl);
            resources.ApplyResources(myGroupControl2, "myGroupControl2");
            myGroupControl2.Name = "myGroupControl2";
            // 
            // projectReviewSettingsControl
            // 
            projectReviewSettingsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("projectReviewSettingsControl.Appearance.Font")));
            projectReviewSettingsControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(projectReviewSettingsControl, "projectReviewSettingsControl");
            projectReviewSettingsControl.Name = "projectReviewSettingsControl";
            // 
            // xtraTabPage3
            // 
            xtraTabPage3.Controls.Add(groupControl3);
            xtraTabPage3.Name = "xtraTabPage3";
            resources.ApplyResources(xtraTabPage3, "xtraTabPage3");
            // 
            // groupControl3
            // 
            groupControl3.Controls.Add(myLabelControl1);
            groupControl3.Controls.Add(changeLogCheckEdit);
            groupControl3.Controls.Add(buttonClearChangeLog);
            groupControl3.Controls.Add(changeLogInfoLabel);
            groupControl3.Controls.Add(buttonShowChangeLog);
            resources.ApplyResources(groupControl3, "groupControl3");
            groupControl3.Name = "groupControl3";
            // 
            // myLabelControl1
            // 
            resources.ApplyResources(myLabelControl1, "myLabelControl1");
            myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
            myLabelControl1.Appearance.ForeColor = SystemColors.GrayText;
            myLabelControl1.Appearance.Options.UseFont = true;
            myLabelControl1.Appearance.Options.UseForeColor = true;
            myLabelControl1.Appearance.Options.UseTextOptions = true;
            myLabelControl1.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            myLabelControl1.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            myLabelControl1.Name = "myLabelControl1";
            // 
            // changeLogCheckEdit
            // 
            resources.ApplyResources(changeLogCheckEdit, "changeLogCheckEdit");
            changeLogCheckEdit.Name = "changeLogCheckEdit";
            // 
            // changeLogCheckEdit.Properties
            // 
            changeLogCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("changeLogCheckEdit.Properties.Appearance.Font")));
            changeLogCheckEdit.Properties.Appearance.Options.UseFont = true;
            changeLogCheckEdit.Properties.AutoWidth = true;
            changeLogCheckEdit.Properties.Caption = resources.GetString("changeLogCheckEdit.Properties.Caption");
            changeLogCheckEdit.CheckedChanged += changeLogCheckEdit_CheckedChanged;
            // 
            // buttonClearChangeLog
            // 
            buttonClearChangeLog.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonClearChangeLog.Appearance.Font")));
            buttonClearChangeLog.Appearance.Options.UseFont = true;
            resources.ApplyResources(buttonClearChangeLog, "buttonClearChangeLog");
            buttonClearChangeLog.Name = "buttonClearChangeLog";
            buttonClearChangeLog.WantDrawFocusRectangle = true;
            buttonClearChangeLog.Click += buttonClearChangeLog_Click;
            // 
            // changeLogInfoLabel
            // 
            changeLogInfoLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("changeLogInfoLabel.Appearance.Font")));
            changeLogInfoLabel.Appearance.Options.UseFont = true;
            resources.ApplyResources(changeLogInfoLabel, "changeLogInfoLabel");
            changeLogInfoLabel.Name = "changeLogInfoLabel";
            // 
            // buttonShowChangeLog
            // 
            buttonShowChangeLog.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonShowChangeLog.Appearance.Font")));
            buttonShowChangeLog.Appearance.Options.UseFont = true;
            resources.ApplyResources(buttonShowChangeLog, "buttonShowChangeLog");
            buttonShowChangeLog.Name = "buttonShowChangeLog";
            buttonShowChangeLog.WantDrawFocusRectangle = true;
            buttonShowChangeLog.Click += buttonShowChangeLog_Click;
            // 
            // descriptionTabPage
            // 
            descriptionTabPage.Controls.Add(groupControl4);
            descriptionTabPage.Name = "descriptionTabPage";
            resources.ApplyResources(descriptionTabPage, "descriptionTabPage");
            // 
            // groupControl4
            // 
            groupControl4.Controls.Add(descriptionControl);
            resources.ApplyResources(groupControl4, "groupControl4");
            groupControl4.Name = "groupControl4";
            // 
            // descriptionControl
            // 
            descriptionControl.BackColor = SystemColors.ControlDark;
            resources.ApplyResources(descriptionControl, "descriptionControl");
            descriptionControl.Name = "descriptionControl";
            // 
            // testResultsTabPage
            // 
            testResultsTabPage.Controls.Add(groupControl5);
            testResultsTabPage.Name = "testResultsTabPage";
            resources.ApplyResources(testResultsTabPage, "testResultsTabPage");
            // 
            // groupControl5
            // 
            groupControl5.Controls.Add(testResultsControl);
            resources.ApplyResources(groupControl5, "groupControl5");
            groupControl5.Name = "groupControl5";
            // 
            // testResultsControl
            // 
            testResultsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testResultsControl.Appearance.Font")));
            testResultsControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(testResultsControl, "testResultsControl");
            testResultsControl.Name = "testResultsControl";
            // 
            // userToolsTabPage
            // 
            userToolsTabPage.Controls.Add(groupControl6);
            userToolsTabPage.Name = "userToolsTabPage";
            resources.ApplyResources(userToolsTabPage, "userToolsTabPage");
            // 
            // groupControl6
            // 
            groupControl6.Controls.Add(userToolsTextBox);
            groupControl6.Controls.Add(label21);
            resources.ApplyResources(groupControl6, "groupControl6");
            groupControl6.Name = "groupControl6";
            // 
            // userToolsTextBox
            // 
            resources.ApplyResources(userToolsTextBox, "userToolsTextBox");
            userToolsTextBox.Name = "userToolsTextBox";
            // 
            // userToolsTextBox.Properties
            // 
            userToolsTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userToolsTextBox.Properties.Appearance.Font")));
            userToolsTextBox.Properties.Appearance.Options.UseFont = true;
            userToolsTextBox.Properties.HideSelection = false;
            userToolsTextBox.Properties.NullValuePrompt = resources.GetString("userToolsTextBox.Properties.NullValuePrompt");
            userToolsTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // label21
            // 
            label21.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label21.Appearance.Font")));
            label21.Appearance.Options.UseFont = true;
            label21.Appearance.Options.UseTextOptions = true;
            label21.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            label21.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            resources.ApplyResources(label21, "label21");
            label21.Name = "label21";
            // 
            // webUserToolsTabPage
            // 
            webUserToolsTabPage.Controls.Add(groupControl12);
            webUserToolsTabPage.Name = "webUserToolsTabPage";
            resources.ApplyResources(webUserToolsTabPage, "webUserToolsTabPage");
            // 
            // groupControl12
            // 
            groupControl12.Controls.Add(webUserToolsTextBox);
            groupControl12.Controls.Add(labelControl1);
            resources.ApplyResources(groupControl12, "groupControl12");
            groupControl12.Name = "groupControl12";
            // 
            // webUserToolsTextBox
            // 
            resources.ApplyResources(webUserToolsTextBox, "webUserToolsTextBox");
            webUserToolsTextBox.Name = "webUserToolsTextBox";
            // 
            // webUserToolsTextBox.Properties
            // 
            webUserToolsTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("webUserToolsTextBox.Properties.Appearance.Font")));
            webUserToolsTextBox.Properties.Appearance.Options.UseFont = true;
            webUserToolsTextBox.Properties.HideSelection = false;
            webUserToolsTextBox.Properties.NullValuePrompt = resources.GetString("webUserToolsTextBox.Properties.NullValuePrompt");
            webUserToolsTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // labelControl1
            // 
            labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            labelControl1.Appearance.Options.UseFont = true;
            labelControl1.Appearance.Options.UseTextOptions = true;
            labelControl1.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            labelControl1.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.Name = "labelControl1";
            // 
            // attachmentsTabPage
            // 
            attachmentsTabPage.Controls.Add(groupControl7);
            attachmentsTabPage.Name = "attachmentsTabPage";
            resources.ApplyResources(attachmentsTabPage, "attachmentsTabPage");
            // 
            // groupControl7
            // 
            groupControl7.Controls.Add(attachmentsControl);
            resources.ApplyResources(groupControl7, "groupControl7");
            groupControl7.Name = "groupControl7";
            // 
            // attachmentsControl
            // 
            attachmentsControl.AllowEdit = true;
            attachmentsControl.AllowImport = true;
            attachmentsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attachmentsControl.Appearance.Font")));
            attachmentsControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(attachmentsControl, "attachmentsControl");
            attachmentsControl.Name = "attachmentsControl";
            // 
            // htmlEditorTextModulesTabPage
            // 
            htmlEditorTextModulesTabPage.Controls.Add(groupControl13);
            htmlEditorTextModulesTabPage.Name = "htmlEditorTextModulesTabPage";
            resources.ApplyResources(htmlEditorTextModulesTabPage, "htmlEditorTextModulesTabPage");
            // 
            // groupControl13
            // 
            groupControl13.Controls.Add(htmlEditorTextModulesControl1);
            resources.ApplyResources(groupControl13, "groupControl13");
            groupControl13.Name = "groupControl13";
            // 
            // htmlEditorTextModulesControl1
            // 
            htmlEditorTextModulesControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("htmlEditorTextModulesControl1.Appearance.Font")));
            htmlEditorTextModulesControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(htmlEditorTextModulesControl1, "htmlEditorTextModulesControl1");
            htmlEditorTextModulesControl1.Name = "htmlEditorTextModulesControl1";
            // 
            // emailTextsTabPage
            // 
            emailTextsTabPage.Controls.Add(groupControl11);
            emailTextsTabPage.Name = "emailTextsTabPage";
            resources.ApplyResources(emailTextsTabPage, "emailTextsTabPage");
            // 
            // groupControl11
            // 
            groupControl11.Controls.Add(eMailTextsControl1);
            resources.ApplyResources(groupControl11, "groupControl11");
            groupControl11.Name = "groupControl11";
            // 
            // eMailTextsControl1
            // 
            eMailTextsControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("eMailTextsControl1.Appearance.Font")));
            eMailTextsControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(eMailTextsControl1, "eMailTextsControl1");
            eMailTextsControl1.Name = "eMailTextsControl1";
            // 
            // reportsTabPage
            // 
            reportsTabPage.Controls.Add(myGroupControlForArrowDialogs1);
            reportsTabPage.Name = "reportsTabPage";
            resources.ApplyResources(reportsTabPage, "reportsTabPage");
            // 
            // myGroupControlForArrowDialogs1
            // 
            myGroupControlForArrowDialogs1.Controls.Add(projectReportSettingsEditUserControl1);
            resources.ApplyResources(myGroupControlForArrowDialogs1, "myGroupControlForArrowDialogs1");
            myGroupControlForArrowDialogs1.Name = "myGroupControlForArrowDialogs1";
            // 
            // projectReportSettingsEditUserControl1
            // 
            projectReportSettingsEditUserControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("projectReportSettingsEditUserControl1.Appearance.Font")));
            projectReportSettingsEditUserControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(projectReportSettingsEditUserControl1, "projectReportSettingsEditUserControl1");
            projectReportSettingsEditUserControl1.Name = "projectReportSettingsEditUserControl1";
            // 
            // attributesTabPage
            // 
            attributesTabPage.Controls.Add(groupControl9);
            attributesTabPage.Name = "attributesTabPage";
            resources.ApplyResources(attributesTabPage, "attributesTabPage");
            // 
            // groupControl9
            // 
            groupControl9.Controls.Add(attributesControl);
            resources.ApplyResources(groupControl9, "groupControl9");
            groupControl9.Name = "groupControl9";
            // 
            // attributesControl
            // 
            attributesControl.AllowEdit = true;
            attributesControl.AllowNew = true;
            attributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attributesControl.Appearance.Font")));
            attributesControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(attributesControl, "attributesControl");
            attributesControl.Name = "attributesControl";
            // 
            // informationTabPage
            // 
            informationTabPage.Controls.Add(groupControl8);
            informationTabPage.Name = "informationTabPage";
            resources.ApplyResources(informationTabPage, "informationTabPage");
            // 
            // groupControl8
            // 
            groupControl8.Controls.Add(propertyGrid1);
            resources.ApplyResources(groupControl8, "groupControl8");
            groupControl8.Name = "groupControl8";
            // 
            // propertyGrid1
            // 
            propertyGrid1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid1.Appearance.Font")));
            propertyGrid1.Appearance.Options.UseFont = true;
            resources.ApplyResources(propertyGrid1, "propertyGrid1");
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.ShowCategories = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
            buttonOK.Click += buttonOK_Click;
            // 
            // buttonFolder
            // 
            resources.ApplyResources(buttonFolder, "buttonFolder");
            buttonFolder.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonFolder.Appearance.Font")));
            buttonFolder.Appearance.Options.UseFont = true;
            buttonFolder.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            buttonFolder.ImageToTextIndent = 6;
            buttonFolder.ImageOptions.Image = null;
            buttonFolder.ImageOptions.SvgImage = global::SybeNix.Main.Main.ModernActionIcons.Vector("folder");
            buttonFolder.ImageOptions.SvgImageSize = new Size(16, 16);
            ((DevExpress.Utils.ImageOptions)buttonFolder.ImageOptions).SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.None;
            buttonFolder.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            buttonFolder.Name = "buttonFolder";
            buttonFolder.WantDrawFocusRectangle = true;
            buttonFolder.Click += buttonFolder_Click;
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonMenuImport, buttonMenuLink });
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
            // filterStartTimer
            // 
            filterStartTimer.Tick += filterStartTimer_Tick;
            // 
            // formBottomPanel1
            // 
            formBottomPanel1.Controls.Add(buttonFolder);
            formBottomPanel1.Controls.Add(buttonCancel);
            formBottomPanel1.Controls.Add(buttonOK);
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // GlobalProjectSettingsForm
            // 
            AcceptButton = buttonOK;
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(tabControl);
            Controls.Add(optionsTabPageSelectorControl);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            IconOptions.ShowIcon = false;
            MaximizeBox = true;
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            Name = "GlobalProjectSettingsForm";
            ShowInTaskbar = false;
            FormClosing += ProjectSettingsForm_FormClosing;
            Load += ProjectSettingsForm_Load;
            ((System.ComponentModel.ISupportInitialize)(optionsTabPageSelectorControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(tabControl)).EndInit();
            tabControl.ResumeLayout(false);
            xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl1)).EndInit();
            groupControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(filterTextBox.Properties)).EndInit();
            environmentsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(environmentsGroupControl)).EndInit();
            environmentsGroupControl.ResumeLayout(false);
            xtraTabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl2)).EndInit();
            groupControl2.ResumeLayout(false);
            dashboardTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl10)).EndInit();
            groupControl10.ResumeLayout(false);
            groupControl10.PerformLayout();
            guiSettingsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(myGroupControl1)).EndInit();
            myGroupControl1.ResumeLayout(false);
            reviewTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(myGroupControl2)).EndInit();
            myGroupControl2.ResumeLayout(false);
            xtraTabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl3)).EndInit();
            groupControl3.ResumeLayout(false);
            groupControl3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(changeLogCheckEdit.Properties)).EndInit();
            descriptionTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl4)).EndInit();
            groupControl4.ResumeLayout(false);
            testResultsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl5)).EndInit();
            groupControl5.ResumeLayout(false);
            userToolsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl6)).EndInit();
            groupControl6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(userToolsTextBox.Properties)).EndInit();
            webUserToolsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl12)).EndInit();
            groupControl12.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(webUserToolsTextBox.Properties)).EndInit();
            attachmentsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl7)).EndInit();
            groupControl7.ResumeLayout(false);
            htmlEditorTextModulesTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl13)).EndInit();
            groupControl13.ResumeLayout(false);
            emailTextsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl11)).EndInit();
            groupControl11.ResumeLayout(false);
            reportsTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(myGroupControlForArrowDialogs1)).EndInit();
            myGroupControlForArrowDialogs1.ResumeLayout(false);
            attributesTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl9)).EndInit();
            groupControl9.ResumeLayout(false);
            informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl8)).EndInit();
            groupControl8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(barManager)).EndInit();
            formBottomPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

    /// <summary>
    /// The Create factories are called from InitializeComponent, which this class's constructor
    /// runs. An override therefore runs before a subclass's own constructor body, and must not rely
    /// on fields that body sets.
    /// </summary>
    protected virtual AttachmentsControl CreateProjectAttachmentsControl()
    {
        return new AttachmentsControl();
    }

    /// <summary>
    /// The control returned here gets its BeforeNew handler in the constructor and its AllowNew and
    /// AllowEdit flags in UpdateUI.
    /// </summary>
    protected virtual AttributesControl CreateProjectAttributesControl()
    {
        return new AttributesControl();
    }

    /// <summary>
    /// InitializeGlobalSettingsPages moves the control returned here out of
    /// environmentsGroupControl into a single-cell table.
    /// </summary>
    protected virtual PredefinedEnvironmentsUserControl CreateProjectEnvironmentsControl()
    {
        return new PredefinedEnvironmentsUserControl();
    }

    /// <summary>
    /// The test results control is moved into its own table cell, just like the other hosted
    /// editors.
    /// </summary>
    protected virtual TestResultsControl CreateProjectTestResultsControl()
    {
        return new TestResultsControl();
    }

    /// <summary>
    /// The text modules control returned here fills its group through a single-cell table made in
    /// InitializeGlobalSettingsPages.
    /// </summary>
    protected virtual HtmlEditorTextModulesControl CreateProjectTextModulesControl()
    {
        return new HtmlEditorTextModulesControl();
    }

    /// <summary>
    /// The e-mail texts control is hosted in emailTextsTabPage inside groupControl11.
    /// </summary>
    protected virtual EMailTextsControl CreateProjectEmailTextsControl()
    {
        return new EMailTextsControl();
    }

    /// <summary>
    /// The settings object is handed in by FillItemToControls and read back from Settings by
    /// FillControlsToItem, so an override must return a control that keeps that property.
    /// </summary>
    protected virtual ProjectGuiSettingsEditUserControl CreateProjectGuiSettingsControl()
    {
        return new ProjectGuiSettingsEditUserControl();
    }

    /// <summary>
    /// The review control must write its values back in its own FillControlsToItem, because that is
    /// how this form collects review settings on OK.
    /// </summary>
    protected virtual ProjectReviewSettingsEditUserControl CreateProjectReviewSettingsControl()
    {
        return new ProjectReviewSettingsEditUserControl();
    }

    /// <summary>
    /// The report settings control is written back through its own FillControlsToItem, like the
    /// review control.
    /// </summary>
    protected virtual ProjectReportSettingsEditUserControl CreateProjectReportSettingsControl()
    {
        return new ProjectReportSettingsEditUserControl();
    }

    private void globalSettingsPropertyGrid_ExtendedPropertyGridCellValueChanged(
        object sender,
        ExtendedPropertyGridCellValueChangedEventArgs e)
    {
        // This warns only when UseTestVariants is switched off. The new value is kept; the message
        // does not revert it.
        if (e.FieldName.Equals("UseTestVariants") && !ConvertHelper.ToBoolean(e.FieldValue))
        {
            var infoBox = new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation()
            {
                Owner = this,
                Text = SybeNix.Main.Properties.Resources.SR_GlobalProjectSettingsForm_reallyChangeVariantsValue,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.OK,
                Icon = MessageBoxIcon.Warning,
                DefaultButton = MessageBoxDefaultButton.Button1
            };
            // The box is modal with a single OK button, so the handler just waits for it to be
            // acknowledged.
            ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(infoBox);
        }
    }

    private void filterTextBox_EditValueChanged(object sender, EventArgs e)
    {
        // Stop-then-Start restarts the countdown on every keystroke. The grid is filtered once,
        // after typing pauses for the system mouse-hover time set in the constructor.
        filterStartTimer.Stop();
        filterStartTimer.Start();
    }

    private void filterStartTimer_Tick(object sender, EventArgs e)
    {
        // The timer is stopped first so each burst of edits filters exactly once, not on every
        // later interval.
        filterStartTimer.Stop();
        filterGlobalSettings();
    }

    /// <summary>
    /// Called from the timer tick, the clear button and the Return key. The text is trimmed, so "
    /// mail " filters on "mail", and text of only spaces counts as an empty filter.
    /// </summary>
    private void filterGlobalSettings()
    {
        var filter = filterTextBox.Text.Trim();
        // The clear button is shown only while the trimmed filter is non-empty. The constructor
        // hides it initially.
        filterTextBox.Properties.Buttons[0].Visible = !string.IsNullOrEmpty(filter);
        globalSettingsPropertyGrid.UnderlyingGrid.Filter(filter);
    }

    private void filterTextBox_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
        // Clearing Text also raises EditValueChanged, so the timer runs the empty filter once more
        // after this direct call. The result is the same.
        filterTextBox.Text = string.Empty;
        filterGlobalSettings();
    }

    private void filterTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        if (e.KeyCode == Keys.Return)
        {
            // Marking Return as an input key keeps it in the filter box. Otherwise the form treats
            // it as a dialog key and the AcceptButton (OK) saves and closes the dialog. The filter
            // then runs at once instead of waiting for the timer.
            e.IsInputKey = true;
            // The tick handler ignores its arguments, so nulls are passed. It also stops any
            // pending countdown, so the filter does not run a second time for the same edit.
            filterStartTimer_Tick(null, null);
        }
    }

    /// <summary>
    /// Called from the constructor after InitializeComponent. It builds the outer two-column grid,
    /// then the footer, then the page layouts, and finally sizes the navigation column.
    /// </summary>
    private void InitializeGlobalSettingsLayout()
    {
        globalSettingsTablePanel = new TablePanel
        {
            UseSkinIndents = false,
            Name = "globalSettingsTablePanel",
            Dock = DockStyle.Fill,
            Margin = Padding.Empty,
            Padding = Padding.Empty
        };
        // The side list column starts at 177 pixels. UpdateGlobalSettingsNavigation replaces this
        // width with a DPI-scaled value or the widest caption plus a margin.
        globalSettingsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 177));
        globalSettingsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        // A single relative row, so the side list and the tab control both take the full height
        // the table gets.
        globalSettingsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
        // The table is added after the designer controls, so the BringToFront call below is needed
        // to put it at the front.
        Controls.Add(globalSettingsTablePanel);

        // Adding the side list and tab control to the table moves them out of the form's own
        // Controls into cells 0 and 1 of row 0.
        AddGlobalSettingsCell(globalSettingsTablePanel, optionsTabPageSelectorControl, 0, 0, Padding.Empty);
        AddGlobalSettingsCell(globalSettingsTablePanel, tabControl, 0, 1, Padding.Empty);
        // In WinForms docking, the control frontmost in z-order is laid out last. A Fill-docked
        // table must be at the front to take only the space left by the bottom panel and bar dock
        // controls.
        globalSettingsTablePanel.BringToFront();
        ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl.RemovePageFrame(tabControl);

        // The footer comes first so that formBottomPanel1 is docked at the bottom before the pages
        // are built. Navigation comes last because it sets the width of column 0 of
        // globalSettingsTablePanel, which must exist by then.
        InitializeGlobalSettingsFooter();
        InitializeGlobalSettingsPages();
        UpdateGlobalSettingsNavigation();
    }

    /// <summary>
    /// Turns the designer's bottom panel into a bottom-docked, auto-sized strip with 15 pixels of
    /// padding that holds one four-column row of buttons.
    /// </summary>
    private void InitializeGlobalSettingsFooter()
    {
        formBottomPanel1.Dock = DockStyle.Bottom;
        formBottomPanel1.Padding = new Padding(15);
        formBottomPanel1.AutoSize = true;
        formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        // Disabling validation on the panel and its table lets focus move onto the footer without
        // validating the editor being left.
        formBottomPanel1.CausesValidation = false;

        // The columns are: folder button, a relative filler, OK and Cancel. The filler takes the
        // spare width, so the folder button sits left and OK and Cancel sit right.
        var table = new TablePanel
        {
            UseSkinIndents = false,
            Name = "globalSettingsActionsTablePanel",
            Dock = DockStyle.Top,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = Padding.Empty,
            BackColor = Color.Transparent,
            CausesValidation = false
        };
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        formBottomPanel1.Controls.Add(table);

        AddGlobalSettingsCell(table, buttonFolder, 0, 0, Padding.Empty);
        // Column 1 stays empty as the filler. With four columns, TabIndex gives folder 0, OK 2 and
        // Cancel 3, so Tab moves left to right.
        AddGlobalSettingsCell(table, buttonOK, 0, 2, new Padding(8, 0, 0, 0));
        AddGlobalSettingsCell(table, buttonCancel, 0, 3, new Padding(8, 0, 0, 0));
        // AutoSize is turned off right after this shared setup, so the fixed minimum and maximum
        // below decide the folder button's size.
        ConfigureGlobalSettingsButton(buttonFolder);
        buttonFolder.AutoSize = false;
        // The folder button is fixed at 32x28 logical pixels and scaled to the current DPI.
        // UpdateGlobalSettingsNavigation repeats this after DPI changes.
        buttonFolder.MinimumSize = buttonFolder.MaximumSize = LogicalToDeviceUnits(new Size(32, 28));
        ConfigureGlobalSettingsButton(buttonOK);
        ConfigureGlobalSettingsButton(buttonCancel);
        // This minimum is in addition to the 75x28 set by ConfigureGlobalSettingsButton.
        foreach (var button in new[] { buttonOK, buttonCancel })
        {
            // OK and Cancel also keep at least the size given in the form's resources.
            button.KeepLogicalButtonMinimum(DialogTableLayout.ResourceButtonSize(typeof(GlobalProjectSettingsForm),
                button));
        }

        // Cancel must not trigger validation, so the dialog can be left even while an editor holds
        // an invalid value.
        buttonCancel.CausesValidation = false;
        // Lays out the footer table at once so that the auto-sized panel has its real height
        // before the minimum height is computed.
        table.PerformLayout();
        // Set again after the buttons are reparented, so Enter and Esc still map to OK and Cancel.
        AcceptButton = buttonOK;
        CancelButton = buttonCancel;
    }

    /// <summary>
    /// Called from the layout setup, from Load and after a DPI change. Each call measures again
    /// from the visible pages and the current DPI.
    /// </summary>
    private void UpdateGlobalSettingsNavigation()
    {
        buttonFolder.MinimumSize = buttonFolder.MaximumSize = LogicalToDeviceUnits(new Size(32, 28));
        // DefaultIfEmpty keeps Max from throwing when no page is visible. Width then falls back to
        // the 177 minimum.
        int navigationTextWidth = tabControl.TabPages.Cast<DevExpress.XtraTab.XtraTabPage>()
            .Where(page => page.PageVisible)
            .Select(page => TextRenderer.MeasureText(page.Text, ExtendedControlsLibrary.Skinning.GarravioSkinHelper.ArrowImageListBoxFont).Width)
            .DefaultIfEmpty(0)
            .Max();
        // The column is at least 177 logical pixels, or the widest visible caption plus 48. At
        // 100% DPI, a 150 px caption gives max(177, 198) = 198. At 200% DPI the minimum becomes
        // 354 and the margin 96.
        globalSettingsTablePanel.Columns[0].Width = Math.Max(LogicalToDeviceUnits(177), navigationTextWidth + LogicalToDeviceUnits(48));
    }

    /// <summary>
    /// Called at the end of Load and after a DPI change. Load calls it only after the side list is
    /// filled, since an empty list would give only the 4-pixel slack.
    /// </summary>
    private void UpdateGlobalSettingsMinimumHeight()
    {
        // Both sizes use the 714x528 design size that Load also passes to LoadWithOriginalSize, so
        // the chrome difference computed below matches the restored layout.
        var minimumOuter = DialogTableLayout.ResourceMinimumOuter(this, typeof(GlobalProjectSettingsForm), new Size(714, 528));
        var clientOriginal = DialogTableLayout.ResourceClientDevice(this, typeof(GlobalProjectSettingsForm), new Size(714, 528));
        var list = optionsTabPageSelectorControl;
        // This is the total navigation item height plus 4 logical pixels of slack. It is then
        // combined with the footer and window chrome. Example: chrome 528 − 489 = 39, items 17 ×
        // 30 + 4 = 514, footer 58, so the minimum height is max(528, 611) = 611.
        var contentHeight = Enumerable.Range(0, list.ItemCount).Sum(index => list.GetItemRectangle(index).Height) + LogicalToDeviceUnits(4);
        // Only the height is derived. The width stays at the minimum from resources.
        var minimum = new Size(minimumOuter.Width, Math.Max(minimumOuter.Height,
            contentHeight + formBottomPanel1.Height + (minimumOuter.Height - clientOriginal.Height)));
        // The assignment is skipped when the minimum is already the same, so repeated calls after
        // a DPI change do nothing.
        if (MinimumSize != minimum)
        {
            MinimumSize = minimum;
        }
    }

    /// <summary>
    /// Both navigation width and minimum height are in device units, so they are recomputed for the
    /// new DPI.
    /// </summary>
    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        // The base handler runs first, so the device units used by the two updates below already
        // reflect the new DPI.
        base.OnDpiChanged(e);
        UpdateGlobalSettingsNavigation();
        UpdateGlobalSettingsMinimumHeight();
    }

    /// <summary>
    /// Without scroll, the table fills the group. With scroll, it docks to the top of a scroll area
    /// and auto-sizes to its content, so content taller than the group becomes scrollable.
    /// </summary>
    private static TablePanel CreateGlobalSettingsTable(Control group, bool scroll = false)
    {
        // The group fills its tab page with no margin. All page groups pass through here.
        group.Dock = DockStyle.Fill;
        group.Margin = Padding.Empty;
        Control container = group;
        if (scroll)
        {
            XtraScrollableControl scrollControl = new XtraScrollableControl
            {
                Name = group.Name + "ScrollArea",
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            // The scroll area goes inside the group, and the table then goes into the scroll area
            // instead of into the group itself.
            group.Controls.Add(scrollControl);
            // The scroll area is brought to the front so it fills the space left after the group's
            // other docked children.
            scrollControl.BringToFront();
            container = scrollControl;
        }

        // Name is taken from the group, for example groupControl2 gives groupControl2TablePanel.
        var table = new TablePanel
        {
            UseSkinIndents = false,
            Name = group.Name + "TablePanel",
            Dock = scroll ? DockStyle.Top : DockStyle.Fill,
            AutoSize = scroll,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = Padding.Empty,
            Margin = Padding.Empty
        };
        // There is one relative column by default. Callers add rows and may replace the columns.
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        container.Controls.Add(table);
        // BringToFront makes this table the last docked child laid out, so a Fill-docked table
        // takes only what other docked children leave.
        table.BringToFront();
        return table;
    }

    /// <summary>
    /// Puts child into one cell of table, filling it with the given margin. Rows and columns must
    /// already exist; callers add them before each call.
    /// </summary>
    private static void AddGlobalSettingsCell(
        TablePanel table,
        Control child,
        int row,
        int column,
        Padding margin)
    {
        // Adding child here removes it from its previous parent, such as a designer group or the
        // form.
        table.Controls.Add(child);
        table.SetCell(child, row, column);
        child.Dock = DockStyle.Fill;
        // Designer min/max sizes are cleared so the table cell alone decides the control's size.
        child.MinimumSize = child.MaximumSize = Size.Empty;
        child.Margin = margin;
        // TabIndex runs row-major over the columns present when the cell is added. For example,
        // row 2, column 1 of a two-column table gets 5. Columns must therefore be defined before
        // cells are added.
        child.TabIndex = row * table.Columns.Count + column;
        // Labels grow vertically and wrap, so their height follows the column width.
        if (child is DevExpress.XtraEditors.LabelControl label)
        {
            label.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            label.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
        }
    }

    /// <summary>
    /// Used for hosted editors that bring their own inner padding, so they sit flush against their
    /// group's table.
    /// </summary>
    private static void RemoveEmbeddedGlobalSettingsPadding(Control child)
    {
        HostedContentPadding.UseHostInset(child);
        // Only Fill-docked tables directly inside the child lose their skin indents and padding.
        // Other nested tables keep theirs.
        foreach (var table in child.Controls.OfType<TablePanel>().Where(
                     table => table.Dock == DockStyle.Fill))
        {
            table.UseSkinIndents = false;
            table.Padding = Padding.Empty;
        }
    }

    /// <summary>
    /// Shared by the footer, change log, bug tracker and action-strip buttons: width follows the
    /// caption, with a fixed logical minimum.
    /// </summary>
    private static void ConfigureGlobalSettingsButton(ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton button)
    {
        button.AutoSize = true;
        // The 75x28 logical minimum keeps short captions from producing tiny buttons.
        button.KeepLogicalButtonMinimum(new Size(75, 28));
    }

    /// <summary>
    /// When leftAligned is false, a relative filler column comes first, pushing the button to the
    /// right in column 1. Otherwise the button sits in column 0 and the filler follows.
    /// </summary>
    private static TablePanel CreateGlobalSettingsRightAlignedAction(
        ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton button,
        bool leftAligned = false)
    {
        // Name is taken from the button, for example buttonReset gives
        // buttonResetActionsTablePanel.
        var table = new TablePanel
        {
            UseSkinIndents = false,
            Name = button.Name + "ActionsTablePanel",
            Dock = DockStyle.Top,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = Padding.Empty,
            Margin = Padding.Empty
        };
        // With leftAligned false the columns are [relative 100, auto]; with true they are [auto,
        // relative 100]. The button always goes into the auto column.
        if (!leftAligned)
        {
            table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        }

        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        if (leftAligned)
        {
            table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        }

        table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        // The button goes into whichever column is auto-sized: column 1 when right-aligned, column
        // 0 when left-aligned.
        AddGlobalSettingsCell(table, button, 0, leftAligned ? 0 : 1, Padding.Empty);
        ConfigureGlobalSettingsButton(button);
        return table;
    }

    /// <summary>
    /// Called once from InitializeGlobalSettingsLayout. It rebuilds every settings page as a
    /// TablePanel inside its designer group and leaves the group in place as the visible frame.
    /// </summary>
    private void InitializeGlobalSettingsPages()
    {
        // Setting this flag before the loop is why the attachments control is excluded from the
        // padding removal below.
        attachmentsControl.UseContentPadding = false;
        foreach (var control in new Control[]
                 {
                     environmentsUserControl,
                     projectReviewSettingsControl,
                     descriptionControl,
                     testResultsControl,
                     attachmentsControl,
                     htmlEditorTextModulesControl1,
                     eMailTextsControl1,
                     projectReportSettingsEditUserControl1,
                     attributesControl,
                     propertyGrid1
                 })
        {
            // Parent is read before the control is moved. Adding it to the new table takes it out
            // of its designer group.
            var table = CreateGlobalSettingsTable(control.Parent);
            // One relative row, so each hosted editor fills its whole group.
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
            AddGlobalSettingsCell(table, control, 0, 0, Padding.Empty);
            // The attachments control is excluded because its content padding was already turned
            // off through UseContentPadding above.
            if (control != attachmentsControl)
            {
                RemoveEmbeddedGlobalSettingsPadding(control);
            }
        }

        // The global settings page puts the property grid in a relative row and the filter box in
        // an auto-sized row below it, 8 pixels lower.
        var globalTable = CreateGlobalSettingsTable(groupControl1);
        globalTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
        globalTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        AddGlobalSettingsCell(globalTable, globalSettingsPropertyGrid, 0, 0, Padding.Empty);
        AddGlobalSettingsCell(globalTable, filterTextBox, 1, 0, new Padding(0, 8, 0, 0));

        // The GUI page puts the settings control in a relative row above an auto-sized row holding
        // the strings button.
        var guiTable = CreateGlobalSettingsTable(myGroupControl1);
        guiTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
        guiTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        AddGlobalSettingsCell(guiTable, guiSettingsControl, 0, 0, Padding.Empty);
        RemoveEmbeddedGlobalSettingsPadding(guiSettingsControl);
        // buttonStrings is left-aligned in its strip, unlike the reset button on the dashboard
        // page, which uses the default right alignment.
        AddGlobalSettingsCell(guiTable, CreateGlobalSettingsRightAlignedAction(buttonStrings, true), 1, 0,
            new Padding(0, 8, 0, 0));
        // The user tools and web user tools pages share one layout: the memo fills, and its help
        // label sits below it.
        InitializeGlobalSettingsMemo(groupControl6, label21, userToolsTextBox);
        InitializeGlobalSettingsMemo(groupControl12, labelControl1, webUserToolsTextBox);
        InitializeGlobalSettingsDashboard();
        InitializeGlobalSettingsChangeLog();
        // The bug tracker page scrolls, so a long summary label does not push the configure button
        // out of view.
        var dialogTable = CreateGlobalSettingsTable(groupControl2, true);
        dialogTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        dialogTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        AddGlobalSettingsCell(dialogTable, bugTrackerInfosLabel, 0, 0, new Padding(0, 0, 0, 12));
        AddGlobalSettingsCell(dialogTable, buttonConfigureBugTracker, 1, 0, Padding.Empty);
        // The button is sized by caption here, and the undocking below then keeps that size inside
        // its auto-sized row.
        ConfigureGlobalSettingsButton(buttonConfigureBugTracker);
        // Undocking and anchoring top-left keep the configure button at its own size instead of
        // stretching across the cell.
        buttonConfigureBugTracker.Dock = DockStyle.None;
        buttonConfigureBugTracker.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        dialogTable.KeepLabelHeightsCurrent(bugTrackerInfosLabel);
    }

    /// <summary>
    /// Two rows: a memo that fills, and below it a wrapping label 12 pixels lower.
    /// </summary>
    private static void InitializeGlobalSettingsMemo(Control group, DevExpress.XtraEditors.LabelControl label,
        DevExpress.XtraEditors.MemoEdit memo)
    {
        var table = CreateGlobalSettingsTable(group);
        table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
        table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        AddGlobalSettingsCell(table, memo, 0, 0, Padding.Empty);
        AddGlobalSettingsCell(table, label, 1, 0, new Padding(0, 12, 0, 0));
    }

    /// <summary>
    /// Builds the scrollable dashboard page as a grid: a heading across both columns, five label
    /// and combo rows, then the reset strip.
    /// </summary>
    private void InitializeGlobalSettingsDashboard()
    {
        var table = CreateGlobalSettingsTable(groupControl10, true);
        // The 4-pixel right padding keeps the combos clear of the scroll area's edge.
        table.Padding = new Padding(0, 0, 4, 0);
        // The default column is replaced by a 35/65 split before any cell is added, so TabIndex
        // values count two columns.
        table.Columns.Clear();
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 35));
        table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 65));
        table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        // The heading spans both columns and is followed by a 16-pixel gap before the first pair.
        AddGlobalSettingsCell(table, label1, 0, 0, new Padding(0, 0, 0, 16));
        table.SetColumnSpan(label1, 2);
        var labels = new[] { label2, label3, label4, label7, label8 };
        var controls = new[]
        {
            dashboardStyleProjectControl,
            dashboardStyleTestContainerControl,
            dashboardStyleTestPlanControl,
            dashboardStyleTestEnvironmentControl,
            dashboardStyleTestRunControl
        };
        // Row 0 holds the heading label, so each label/combo pair goes one row lower. The labels
        // and controls arrays are paired by index and must stay the same length.
        for (int index = 0; index < labels.Length; index++)
        {
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            AddGlobalSettingsCell(table, labels[index], index + 1, 0, new Padding(0, 0, 12, 12));
            // With two columns, TabIndex is row × 2 + column. The first pair in row 1 gets 2 and
            // 3, the last pair in row 5 gets 10 and 11, and the reset strip in row 6 gets 12.
            AddGlobalSettingsCell(table, controls[index], index + 1, 1, new Padding(0, 0, 0, 12));
        }

        table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        var resetTable = CreateGlobalSettingsRightAlignedAction(buttonReset);
        // Row 6 is the first row after the heading and the five pairs, which is labels.Length + 1.
        AddGlobalSettingsCell(table, resetTable, 6, 0, new Padding(0, 4, 0, 0));
        table.SetColumnSpan(resetTable, 2);
        // The heading and all five row labels are passed, so every wrapping label on the page is
        // tracked.
        table.KeepLabelHeightsCurrent(new[] { label1 }.Concat(labels).ToArray());
    }

    /// <summary>
    /// Builds the scrollable change log page: a description label in row 0, the enable check box in
    /// row 1, the count label in row 2, and a strip with the Show and Clear buttons in row 3.
    /// </summary>
    private void InitializeGlobalSettingsChangeLog()
    {
        var table = CreateGlobalSettingsTable(groupControl3, true);
        var controls = new Control[] { myLabelControl1, changeLogCheckEdit, changeLogInfoLabel };
        for (int index = 0; index < controls.Length; index++)
        {
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            AddGlobalSettingsCell(table, controls[index], index, 0, new Padding(0, 0, 0, 12));
        }

        // The check box caption wraps and its height grows, matching the wrapping labels in the
        // same column.
        changeLogCheckEdit.Properties.AutoHeight = true;
        changeLogCheckEdit.Properties.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
        var actionTable = new TablePanel
        {
            UseSkinIndents = false,
            Name = "changeLogActionsTablePanel",
            Dock = DockStyle.Top,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = Padding.Empty
        };
        // The column layout auto, auto, relative keeps Show and Clear side by side on the left,
        // with the filler taking the rest of the width.
        actionTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        actionTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
        actionTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
        actionTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        // Row 3 follows the three rows added by the loop above.
        AddGlobalSettingsCell(table, actionTable, 3, 0, Padding.Empty);
        // Show gets TabIndex 0 and Clear 1 in the strip's three-column grid, and an 8-pixel gap
        // separates them.
        AddGlobalSettingsCell(actionTable, buttonShowChangeLog, 0, 0, new Padding(0, 0, 8, 0));
        AddGlobalSettingsCell(actionTable, buttonClearChangeLog, 0, 1, Padding.Empty);
        table.KeepLabelHeightsCurrent(myLabelControl1, changeLogInfoLabel);
        ConfigureGlobalSettingsButton(buttonShowChangeLog);
        ConfigureGlobalSettingsButton(buttonClearChangeLog);
    }

    /// <summary>
    /// Base lists are filled first. The bug tracker state and change log count are read once per
    /// load.
    /// </summary>
    protected override void InitiallyFillLists()
    {
        // Base lists are filled before the project-specific state below is read.
        base.InitiallyFillLists();

        // The Enabled state is set only here in this form, so it reflects the module as it was
        // when the dialog loaded.
        buttonConfigureBugTracker.Enabled = CanConfigureProjectBugTracker();
        bugTrackerInfosLabel.Text = GetProjectBugTrackerSummary();

        updateChangeLogCount();

        // Runs last, so page hiding happens after the bug tracker and change log state are read,
        // and before Load builds the navigation.
        InitializeOptionalProjectSettingsPages();
    }

    /// <summary>
    /// Copies the settings into the controls. It runs once from Load, after InitiallyFillLists, and
    /// gets its object from the overridable GetProjectSettings.
    /// </summary>
    protected override void FillItemToControls()
    {
        base.FillItemToControls();
        var projectSettings = GetProjectSettings();

        // The grid edits the provider object, not the settings instance directly.
        globalSettingsPropertyGrid.SelectedObject = GetGlobalSettingsProvider();

        InitializeProjectDescription();
        // Raw command lines are loaded one per memo line; FillControlsToItem reads Lines back the
        // same way.
        userToolsTextBox.Lines = projectSettings.RawUserToolCommandLines;
        webUserToolsTextBox.Lines = projectSettings.RawWebUserToolCommandLines;

        // Each assignment needs the combo's enum type, which the constructor set.
        dashboardStyleProjectControl.SelectedValue = projectSettings.DefaultDashboardUsageForProject;
        dashboardStyleTestContainerControl.SelectedValue = projectSettings.DefaultDashboardUsageForTestContainers;
        dashboardStyleTestEnvironmentControl.SelectedValue = projectSettings.DefaultDashboardUsageForTestEnvironments;
        dashboardStyleTestPlanControl.SelectedValue = projectSettings.DefaultDashboardUsageForTestPlans;
        dashboardStyleTestRunControl.SelectedValue = projectSettings.DefaultDashboardUsageForTestRuns;

        // The attachments and attributes editors are bound to the project here, after the
        // description and dashboard values are set.
        InitializeProjectObjectEditors();
        // The GUI, review and report controls receive the settings' sub-objects. Only GUI settings
        // are assigned back later; review and report are written back by the controls themselves.
        guiSettingsControl.Settings = projectSettings.GuiSettings;
        projectReviewSettingsControl.Settings = projectSettings.ReviewSettings;
        projectReportSettingsEditUserControl1.Settings = projectSettings.ReportSettings;
        // Changing Checked raises CheckedChanged, which runs UpdateUI, and Load then calls
        // UpdateUI once more.
        changeLogCheckEdit.Checked = projectSettings.EnableChangeLog;
    }

    /// <summary>
    /// Runs from the OK click before the dialog closes. Base values come first, then each page
    /// writes into the same settings object, and storing comes last.
    /// </summary>
    protected override void FillControlsToItem()
    {
        base.FillControlsToItem();
        var projectSettings = GetProjectSettings();

        // Each memo line becomes one raw command line, the reverse of FillItemToControls.
        projectSettings.RawUserToolCommandLines = userToolsTextBox.Lines;
        projectSettings.RawWebUserToolCommandLines = webUserToolsTextBox.Lines;
        // The description is converted back with the same image folder options used when it was
        // loaded.
        projectSettings.DescriptionRaw = ReadProjectDescription();

        // The unboxing casts need every combo to hold a DashboardUsage. The designer leaves
        // SelectedIndex at -1, so FillItemToControls or the reset button must have set all five
        // first.
        projectSettings.DefaultDashboardUsageForProject = (DashboardUsage)dashboardStyleProjectControl.SelectedValue;
        projectSettings.DefaultDashboardUsageForTestContainers =
            (DashboardUsage)dashboardStyleTestContainerControl.SelectedValue;
        projectSettings.DefaultDashboardUsageForTestEnvironments =
            (DashboardUsage)dashboardStyleTestEnvironmentControl.SelectedValue;
        projectSettings.DefaultDashboardUsageForTestPlans = (DashboardUsage)dashboardStyleTestPlanControl.SelectedValue;
        projectSettings.DefaultDashboardUsageForTestRuns = (DashboardUsage)dashboardStyleTestRunControl.SelectedValue;

        // The GUI settings object is taken back from the control's Settings property.
        projectSettings.GuiSettings = guiSettingsControl.Settings;
        // Review and report settings are written back by their own controls, into the objects
        // handed to them in FillItemToControls. GUI settings are instead copied back by
        // assignment.
        projectReviewSettingsControl.FillControlsToItem();
        projectReportSettingsEditUserControl1.FillControlsToItem();

        // The check box value is written here, and it is stored together with all other edits by
        // the call below.
        projectSettings.EnableChangeLog = changeLogCheckEdit.Checked;

        // Storing comes last, after every page has written into the settings object. Moving it
        // earlier would persist only part of the edits.
        StoreProjectSettings();
    }

        #endregion
}
