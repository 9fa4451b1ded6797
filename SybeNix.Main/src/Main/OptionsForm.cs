/*
 * Hosts the settings dialog: it runs maintenance actions against the loaded project, edits the
 * server URL, API key and proxy, switches logging and profiling, and edits host options plus a
 * theme through property grids. On Load it restores window state, builds the action list once,
 * copies the current settings into the controls and snapshots the logging and profiling states,
 * then links the side selector list to the tab pages. Selecting an action enables the perform
 * button through UpdateUI. Clicking it confirms when needed, runs the action under a progress form
 * or directly, and then offers a restart or a success message. OK writes the server settings,
 * applies logging and profiling only when they differ from the snapshot, and saves the theme,
 * while every close saves window and tab state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using VelbeLio;
using ZetaShortPaths;
using SybeNix.AppVersion;
using SybeNix.Main;
using SybeNix.Main.App;
using SybeNix.Main.AppHost;
using SybeNix.Main.AppHost.Kestrel;
using SybeNix.Main.App.Theme;
using SybeNix.Main.BugTracker.StatusSyncingFromBugTracker;
using SybeNix.Main.DynamicModules;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Logging;
using SybeNix.Main.Project.Copying;
using SybeNix.Main.Project.Exporting;
using SybeNix.Main.Project.Moving;
using SybeNix.Main.ServerBackend;
using SybeNix.Main.Tools;
using SybeNix.Main.WebAccess;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Data.VistaDB;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.AppHost.SettingProperties;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.RuntimeBase.Code.Sys;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomListBox.ForTabSide;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;

namespace SybeNix.Main.Main;

/// <summary>
/// Settings dialog with tabs for actions, server, logging, options and information. The action list
/// is built once when the form loads.
/// </summary>
public class OptionsForm : ExtendedFormBase
{
    #region variables and properties

    /// <summary>
    /// These are snapshots taken in FillItemToControls. FillControlsToItem compares against them to
    /// decide whether to apply logging or profiling changes and ask for a restart.
    /// </summary>
    private bool _initialActivateLoggingCheckBoxChecked;
    /// <summary>
    /// Besides triggering the restart prompt, this snapshot decides whether the profiling module is
    /// downloaded. That happens only when it was false and the box is now checked.
    /// </summary>
    private bool _initialActivateProfilingCheckBoxChecked;

    #endregion variables and properties

    /// <summary>
    /// Which actions appear depends on several conditions: a loaded project, an enabled bug tracker
    /// module, an administrator or missing user, a non-VistaDB querier, and a manufacturer
    /// installation.
    /// </summary>
    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();

        // The host reference is captured once. Delegates that read host.BugTrackerModule,
        // host.CurrentUser or host.MainForm still read those members when the action runs, not
        // when the list is built.
        MainHost host = MainHost.Current;

        // InformationTabPage
        if (CheckHideInformationTabPage(informationTabPage))
        {
            // propertyGrid1 is bound only when CheckHideInformationTabPage returns true for the
            // page. Otherwise the information grid is left unbound.
            BindInformationsToPropertyGrid(host, propertyGrid1);
        }

        // ActionsTabPage
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project? project = host.CurrentProject;

        // The project is read once, when the list is built. Every action delegate uses this
        // captured reference, not the host's current project at the time it runs.
        var actions = new List<SimpleActionToPerform>
                    {
                        new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_ActionServerAdminName,
                                              Properties.Resources.SR_OptionsForm_ActionServerAdminDescription,
                                              delegate(Cancelable cancelationToken, Action<string> reportProgressHandler)
                                              {
                                                  // This action is added whatever the project state.
                                                  // It re-checks IsLoaded when it runs and passes null
                                                  // when no loaded project was captured, so the
                                                  // dashboard still opens without one.
                                                  new ServerBackendDashboardShower().ShowDashboard(project != null && project.IsLoaded ? project : null);
                                              })
                    };

        // Project actions are added only for a loaded project. Inside this block project is
        // non-null, which is why the delegates dereference it without checks.
        if (project != null && project.IsLoaded)
        {
            // The recalculation pair is added only inside the loaded-project block. The cancelable
            // and progress reporter handed to the delegate go straight on to the recalculator.
            actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_Action03Name, Properties.Resources.SR_OptionsForm_Action03Description,
                                              delegate(Cancelable cancelationToken, Action<string> reportProgressHandler)
                                              {
                                                  // Dangling test containers are deleted before
                                                  // recalculation starts, so the recalculated values
                                                  // do not count them.
                                                  new DangelingTestContainersDeleter(project).Delete();
                                                  // The web proxy is passed as a function, so the
                                                  // recalculator reads
                                                  // WebServiceManager.Current.WebProxy whenever it
                                                  // calls it, not at list-build time. Work it wants
                                                  // protected is wrapped through
                                                  // ProxyProtect.DoProxyProtect with this form as
                                                  // owner.
                                                  new ProjectRecalculator(project,
                                                        host.BugTrackerModule,
                                                        () => WebServiceManager.Current.WebProxy,
                                                        a => ProxyProtect.DoProxyProtect(null, this, delegate { a(); }),
                                                        AsynchronousMode.EnsureAsyncIfOnUiThread,
                                                        cancelationToken, reportProgressHandler).
                                                        RecalculateCalculatedValues();
                                              }, true, true)
                            {
                                // The cancelable handed to this delegate is passed on to the
                                // recalculator.
                                CancellationMode = ProgressCancellationMode.Cancelable
                            });

            // import bug tracker status changes
            if(host.BugTrackerModule.IsEnabled)
            {
                // The import action needs both a loaded project and an enabled bug tracker module.
                // The refresh receives this form, not the captured project.
                actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_ActionImportBugTrackerIssuesName, Properties.Resources.SR_OptionsForm_ActionImportBugTrackerIssuesDescription,
                                              delegate(Cancelable cancelationToken, Action<string> reportProgressHandler)
                                              {
                                                  // The status refresh is marshalled to the UI thread
                                                  // because the action body may run on the progress
                                                  // worker.
                                                  this.InvokeOnUiThread(() => BugTrackerUIStatusController.RefreshAllStatusFromBugTracker(this));
                                              })
                            {
                                CancellationMode = ProgressCancellationMode.Cancelable
                            });
            }

            // ResetUniqueID
            actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_Action04Name, Properties.Resources.SR_OptionsForm_Action04Description,
                                              (cancellationToken, reportProgressHandler) =>
                                              {
                                                  // Both the project and its settings are stored after
                                                  // the ID reset, so the new ID is persisted.
                                                  project.ResetUniqueID();
                                                  project.Store();
                                                  project.Settings.Store();
                                              }, true, true,
                                              false, Properties.Resources.SR_OptionsForm_IDSuccessfullyReset));
            // deactivate all variants
            actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_Action05Name, Properties.Resources.SR_OptionsForm_Action05Description,
                                              delegate(Cancelable cancelationToken, Action<string> reportProgressHandler)
                                              {
                                                  // The captured project is handed to a new
                                                  // deactivator for each run, so nothing is kept
                                                  // between runs of this action.
                                                  new ProjectVariantsDeactivator(project).DeactivateVariants();
                                              }, true, true,
                                              true));
            // AdjustImageUrls
            actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_Action06Name, Properties.Resources.SR_OptionsForm_Action06Description,
                                              (cancellationToken, reportProgressHandler) =>
                                              {
                                                  // Like the other project actions, this works on the
                                                  // project captured when the list was built, even if
                                                  // the host has loaded another one since.
                                                  new ProjectInlineImagesUrlAdjuster(project).AdjustImageUrls();
                                              }, true, true, true));
            // Clear Caches
            actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_ActionClearCachesName, Properties.Resources.SR_OptionsForm_ActionClearCachesDescription,
                                              delegate(Cancelable cancelationToken, Action<string> reportProgressHandler)
                                              {
                                                  // This uses the short constructor with no extra
                                                  // flags, the same form used by the wizard actions
                                                  // below.
                                                  project.ClearAllCaches();
                                              }));

            // The user is read once, while the list is built, so the role decision stays fixed
            // until the form is opened again.
            User? currentUser = host.CurrentUser;
            // A missing user passes this check just as an administrator does.
            if (currentUser is null || UserManager.UserHasRole(currentUser, UserRole.Administrator))
            {
                actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_Action09Name, Properties.Resources.SR_OptionsForm_Action09Description,
                                                (cancellationToken, reportProgressHandler) =>
                                                {
                                                    using ExportProjectWizardForm form = new();
                                                    // The export wizard is modal over this form, and the
                                                    // using declaration disposes it as soon as the
                                                    // dialog returns and the delegate ends.
                                                    form.ShowDialog(this);
                                                }));
                actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_Action10Name, Properties.Resources.SR_OptionsForm_Action10Description,
                                                (cancellationToken, reportProgressHandler) =>
                                                {
                                                    using CopyProjectWizardForm form = new();
                                                    // The copy wizard follows the same pattern: modal
                                                    // over the options form and disposed when the
                                                    // delegate ends.
                                                    form.ShowDialog(this);
                                                }));
                actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_Action12Name, Properties.Resources.SR_OptionsForm_Action12Description,
                                                (cancellationToken, reportProgressHandler) =>
                                                {
                                                    // DeleteAllUnused returns the count and summed size
                                                    // used below. The message box is marshalled to the
                                                    // UI thread because this delegate may run on the
                                                    // progress worker.
                                                    UnusedInlineImagesDeleter.ResultInfo deleted = new UnusedInlineImagesDeleter(project).DeleteAllUnused();
                                                    // For example, 0 deleted gives NoFilesDeleted and 1
                                                    // gives the singular text. 3 deleted gives the
                                                    // plural text with the count 3 and the summed size
                                                    // formatted for the current language.
                                                    this.InvokeOnUiThread(() => MyMessageBox.Show(new MyMessageBoxInformation
                                                    {
                                                        Owner = this,
                                                        Text = deleted.DeletedCount <= 0
                                                            ? Properties.Resources.NoFilesDeleted
                                                            : String.Format(deleted.DeletedCount == 1
                                                                ? Properties.Resources.OneFileMovedToRecycleBin
                                                                : Properties.Resources.FilesMovedToRecycleBin,
                                                                deleted.DeletedCount,
                                                                FormattingHelperLanguageAware.FormatFileSize(deleted.DeletedSizeSum)),
                                                        Caption = AppVersionInfo.AppName,
                                                        Buttons = MessageBoxButtons.OK,
                                                        Icon = MessageBoxIcon.Information,
                                                        DefaultButton = MessageBoxDefaultButton.Button1
                                                    }));
                                                }, true, true));

                // The optimization action is offered only when the querier is not the VistaDB one.
                if (project.DataQuerier is AdoNetVistaDBQuerier == false)
                {
                    // The querier type is tested while the list is built, but project.DataQuerier
                    // is read again when the action runs.
                    actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_Action13Name, Properties.Resources.SR_OptionsForm_Action13Description,
                                                    delegate(Cancelable cancelationToken, Action<string> reportProgressHandler)
                                                    {
                                                        // This action runs without a cancelable path, which
                                                        // matches its NotCancelable mode set below.
                                                        SqlServerOptimizationApplier.ApplyOptimizations(project.DataQuerier!);
                                                    }, false, true, false)
                                {
                                    // This action cannot be cancelled once started.
                                    CancellationMode = ProgressCancellationMode.NotCancelable
                                });
                }
            }
        }
        // This block is outside the project check, so it depends only on the installation type and
        // works on the host rather than a project.
        if (MainHost.IsManufacturerInstallation)
        {
            // The adjuster receives the host itself, not the captured project.
            actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_Action07Name, Properties.Resources.SR_OptionsForm_Action07Description,
                                              (cancellationToken, reportProgressHandler) =>
                                              {
                                                  new ExampleProjectsDateAdjuster(host).AdjustDates();
                                              }, true, true));
        }

        // The move wizard is always offered. Its delegate picks between a close-and-reopen path
        // and a plain dialog, depending on the captured project.
        actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_Action11Name, Properties.Resources.SR_OptionsForm_Action11Description,
                                              (cancellationToken, reportProgressHandler) =>
                                              {
                                                  if (project != null && project.IsLoaded)
                                                  {
                                                      // The folder and login name are read before the
                                                      // project is closed, because they are needed to
                                                      // reopen it afterwards.
                                                      string projectDir = project.BaseFolderPath.FullName;
                                                      // With no current user this is null, and the null is
                                                      // passed on as the one-time login name.
                                                      string? loginUser = host.CurrentUser?.SamName;

                                                      // The main form is read from the host when the
                                                      // action runs.
                                                      MainForm mainForm = host.MainForm;
                                                      // The project is closed before the wizard opens and
                                                      // is reopened only after the dialog returns.
                                                      mainForm.CloseProjectIntelligent();

                                                      using (NewMoveProjectFromToSqlServerWizardForm form = new())
                                                      {
                                                          form.ShowDialog(this);
                                                          // The project is reopened from its old folder with
                                                          // the remembered login and with the backup skipped.
                                                          // This happens whatever result the wizard dialog
                                                          // returns.
                                                          mainForm.OneTimeLoginUserSamName = loginUser;
                                                          mainForm.OneIgnoreBackup = true;
                                                          // The reload uses the path string saved before
                                                          // closing, wrapped in a new ZspFileOrDirectoryInfo,
                                                          // not the closed project object.
                                                          mainForm.LoadProject(new ZspFileOrDirectoryInfo(projectDir));
                                                      }
                                                  }
                                                  else
                                                  {
                                                      using NewMoveProjectFromToSqlServerWizardForm form = new();
                                                      // Without a loaded project the wizard is shown
                                                      // alone, and nothing is closed or reopened
                                                      // afterwards.
                                                      form.ShowDialog(this);
                                                  }
                                              }));

        // and an exception
        actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_Action02Name, Properties.Resources.SR_OptionsForm_Action02Description,
                                              (cancellationToken, reportProgressHandler) =>
                                              {
                                                  // The throw is the whole body of this action.
                                                  // buttonPerformSelectedAction_Click has no try
                                                  // block, so any handling happens inside the code it
                                                  // calls or above the click handler.
                                                  throw new Exception(Properties.Resources.SR_OptionsForm_Action02ExceptionName);
                                              }));
        // Any thread may run this action, because the only thing it does is show the form through
        // InvokeOnUiThread.
        actions.Add(new SimpleActionToPerform(Properties.Resources.SR_OptionsForm_ActionEncryptStringName, Properties.Resources.SR_OptionsForm_ActionEncryptStringDescription,
                                              (cancellationToken, reportProgressHandler) =>
                                              {
                                                  // The form is shown on the UI thread, so the action
                                                  // works whether or not it runs on the progress
                                                  // worker.
                                                  this.InvokeOnUiThread(() =>
                                                  {
                                                      using EncryptStringForm form = new();
                                                      form.ShowDialog(this);
                                                  });
                                              }));
        // Display order is alphabetical by name, ignoring case, so the order in which actions are
        // added above does not matter.
        actions.Sort((x, y) => x.Name.CompareNoCase(y.Name));
        // AddRange takes an object array, hence the cast.
        actionsListView.Items.AddRange(actions.Cast<object>().ToArray());
    }

    /// <summary>
    /// The description box mirrors the list selection. It is called after UpdateUI from the
    /// selection-change handler.
    /// </summary>
    private void updateActionDetails()
    {
        // A description is shown only for a single selection. Any other selection clears the box.
        if (actionsListView.SelectedItems.Count == 1)
        {
            // The cast holds because InitiallyFillLists adds only SimpleActionToPerform items to
            // this list.
            SimpleActionToPerform item = (SimpleActionToPerform)actionsListView.SelectedItems[0];
            actionDescriptionTextBox.Text = item.DescriptionIntelligent;
            return;
        }

        actionDescriptionTextBox.Text = String.Empty;
    }

    /// <summary>
    /// Double-clicking an item is a shortcut for the perform button, and it honours the same
    /// single-selection rule.
    /// </summary>
    private void actionsListView_DoubleClick(object sender, EventArgs e)
    {
        // UpdateUI runs first so the button's Enabled state reflects the current selection before
        // it is clicked programmatically.
        UpdateUI();
        if(buttonPerformSelectedAction.Enabled)
        {
            // PerformClick routes through buttonPerformSelectedAction_Click, including its
            // confirmation prompt.
            buttonPerformSelectedAction.PerformClick();
        }
    }

    /// <summary>
    /// Both the perform button state and the description box follow each selection change.
    /// </summary>
    private void actionsListView_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();
        updateActionDetails();
    }

    /// <summary>
    /// This reads SelectedItems[0] without checking. It relies on UpdateUI enabling the button only
    /// when exactly one item is selected.
    /// </summary>
    private void buttonPerformSelectedAction_Click(object sender, EventArgs e)
    {
        // The item is read once here. The confirmation, execution and follow-up messages all use
        // this same action, even if the selection changes meanwhile.
        object item = actionsListView.SelectedItems[0];
        SimpleActionToPerform action = (SimpleActionToPerform)item;

        // The confirmation is shown only when NeedConfirm is set, because the condition
        // short-circuits. Its default button is No, so pressing Enter does not start the action.
        if (!action.NeedConfirm ||
            MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = this,
                Text = Properties.Resources.SR_OptionsForm_buttonPerformSelectedActionClick_DoYouReallyWantToPerformTheSelectedAction,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }.SetButtonText(DialogResult.Yes, Properties.Resources.SR_Perform).
              SetButtonText(DialogResult.No, Properties.Resources.SR_Cancel)) == DialogResult.Yes)
        {
            // With a progress form the action gets a cancelable and a progress reporter. Its body
            // may run on the worker thread, which is why some actions marshal their UI work back
            // with InvokeOnUiThread.
            if (action.ShowProgressForm)
            {
                // The parameters object carries the worker delegate and the cancel mode. The
                // progress GUI below is built from it.
                BackgroundWorkerLongProgressGuiParameters innerWorker = new();
                innerWorker.Worker = delegate(object? _, DoWorkEventArgs _1)
                {
                    // The worker's sender is the BackgroundWorkerLongProgress that runs this
                    // delegate. Its cancelable and progress text come from that object.
                    BackgroundWorkerLongProgress bw = (BackgroundWorkerLongProgress)_!;
                    // The cancelable comes from the running progress object, so a cancel in the
                    // progress form reaches actions that watch it.
                    action.ExecuteAction(bw.ToCancelable(), msg =>
                    {
                        // Null or empty messages are dropped. Others update the progress text and
                        // are also logged.
                        if (String.IsNullOrEmpty(msg) == false)
                        {
                            bw.SetProgressText(msg);

                            // Each non-empty progress message both updates the progress form and
                            // goes to the log.
                            LogCentral.Current.Info(msg);
                        }
                    });
                };
                // This is copied from the action, so whether the user may cancel is decided per
                // action.
                innerWorker.CancellationMode = action.CancellationMode;

                using BackgroundWorkerLongProgressGui _ = new(innerWorker);
            }
            else
            {
                // Without a progress form the action runs on the calling thread with a null
                // cancelable, and progress messages are only logged.
                action.ExecuteAction(null, msg =>
                {
                    // The same filter as the progress path is used, so null or empty messages are
                    // never logged.
                    if (String.IsNullOrEmpty(msg) == false)
                    {
                        LogCentral.Current.Info(msg);
                    }
                });
            }

            // A restart replaces the success message. If the user declines the restart,
            // SuccessMessage is not shown either.
            if (action.RestartAfterwards)
            {
                // Here the default button is Yes, unlike the confirmation prompt where No is the
                // default.
                if (MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Properties.Resources.OptionsForm_buttonPerformSelectedAction_Click_SybeNix_needs_to_restart__Do_you_want_to_restart_now_,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button1
                }.SetButtonText(DialogResult.Yes, Properties.Resources.SR_Restart).
                  SetButtonText(DialogResult.No, Properties.Resources.SR_Cancel)) == DialogResult.Yes)
                {
                    // The form is closed before the restart. The return skips UpdateUI on a form
                    // that is already closing.
                    Close();
                    // The restart follows Close. No success message or UpdateUI follows on this
                    // path.
                    MainHost.Current.Restart();
                    return;
                }
            }
            else
            {
                // An empty or null SuccessMessage shows no box at all.
                if (String.IsNullOrEmpty(action.SuccessMessage) == false)
                {
                    // The success box closes itself after the default countdown.
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        VisualCloseCountDown = true,
                        CloseCountDown = MyMessageBoxInformation.DefaultCloseCountDown,
                        Owner = this,
                        Text = action.SuccessMessage,
                        Caption = AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.OK,
                        Icon = MessageBoxIcon.Information,
                        DefaultButton = MessageBoxDefaultButton.Button1
                    });
                }
            }

            // UpdateUI refreshes the button states after the action finishes, whether or not a
            // message was shown.
            UpdateUI();
        }
    }

    /// <summary>
    /// The constructor only builds and adjusts controls. Data loading waits for optionsForm_Load.
    /// </summary>
    public OptionsForm()
    {
        InitializeComponent();
        // The page frame is removed because the side list, not the tab headers, is used to move
        // between pages.
        MyXtraTabControl.RemovePageFrame(this.tabControl);

        // The call comes after InitializeComponent so the vector icons replace whatever images the
        // designer resources gave the two picture edits.
        initializeWarningVectors();

        // InitializeComponent already ends by setting both buttons to buttonCancel. This block
        // sets them again and adds the tooltips only at run time.
        if (ExtendedControlsLibrary.DesignModeHelper.IsDesignMode == false)
        {
            // Outside the designer, both Enter and Escape map to the cancel button. Neither key
            // runs buttonOK_Click, so neither applies the settings.
            AcceptButton = buttonCancel;
            // This leaves buttonOK reachable only by clicking or keyboard focus, never through
            // Enter.
            CancelButton = buttonCancel;

            // The labels are DevExpress HTML markup, which renders only because setToolTip turns
            // on AllowHtmlText for both the tooltip and its item.
            this.setToolTip(pictureEdit1, "<b><color=red>" + Properties.Resources.Warning + "</color></b> " + Properties.Resources.LoggingSlow);
            this.setToolTip(pictureEdit2, "<b><color=red>" + Properties.Resources.Warning + "</color></b> " + Properties.Resources.ProfilingHdd);
        }
    }

    /// <summary>
    /// This replaces any earlier SuperTip on the control with a single-item tooltip.
    /// </summary>
    private void setToolTip(PictureEdit control, string infos)
    {
        SuperToolTip st = new SuperToolTip() { AllowHtmlText = DefaultBoolean.True };
        st.Items.Add(new ToolTipItem() { AllowHtmlText = DefaultBoolean.True, Text = infos });
        control.SuperTip = st;
    }

    /// <summary>
    /// The snapshot must be taken after the check boxes are loaded from LogFileManager. Otherwise
    /// unchanged settings would be treated as changed, or the reverse.
    /// </summary>
    protected override void FillItemToControls()
    {
        // The base fill runs first, and the form-specific values are loaded on top of it.
        base.FillItemToControls();

        // The theme provider is created here, which makes _desktopOptions non-null for
        // SaveThemeOptions.
        InitializeThemeOptions();
        // The server fields show what WebServiceManager holds now. They are written back only
        // through FillControlsToItem.
        serverUrlTextBox.Text = WebServiceManager.Current.ServerUrl;
        serverApiKeyTextBox.Text = WebServiceManager.Current.ServerApiKey;

        // Setting Checked fires CheckedChanged, which calls UpdateUI before the snapshot is taken.
        useApplicationLoggingCheckBox.Checked = LogFileManager.IsLoggingActivated;
        useProfilingCheckEdit.Checked = LogFileManager.IsProfilingActivated;

        _initialActivateLoggingCheckBoxChecked = useApplicationLoggingCheckBox.Checked;
        _initialActivateProfilingCheckBoxChecked = useProfilingCheckEdit.Checked;
    }

    /// <summary>
    /// Lists and control values are filled before the tab navigation is set up. UpdateUI runs last
    /// so enabled states match the loaded values.
    /// </summary>
    private void optionsForm_Load(object sender, EventArgs e)
    {
        // CenterToParent runs after RestoreState, so centering has the last word on the form's
        // position.
        this.RestoreState();
        base.CenterToParent();

        // Lists are filled before values, so the action list exists before any control state is
        // restored into it.
        InitiallyFillLists();
        FillItemToControls();

        // The selector is wired to the tabs first, then its saved state is restored and the
        // visible page is synced to that selection.
        PutTabNavigationToListView(tabControl, optionsTabPageSelectorControl);
        RestoreTabPageSelector();
        RefreshTabNavigationFromSelection(tabControl, optionsTabPageSelectorControl);

        // UpdateUI runs last, so the perform button and API key box match the loaded values.
        UpdateUI();
    }

    /// <summary>
    /// The URL and API key are trimmed and saved even when the key box is disabled.
    /// </summary>
    protected override void FillControlsToItem()
    {
        // The base write runs first, and the server and logging values follow.
        base.FillControlsToItem();

        WebServiceManager.Current.ServerUrl = serverUrlTextBox.Text.Trim();
        WebServiceManager.Current.ServerApiKey = serverApiKeyTextBox.Text.Trim();

        // Nothing is applied and no restart is offered unless at least one of the two check boxes
        // differs from its initial state.
        if (_initialActivateLoggingCheckBoxChecked != useApplicationLoggingCheckBox.Checked
         || _initialActivateProfilingCheckBoxChecked != useProfilingCheckEdit.Checked)
        {
            // Logging
            ApplyLoggingConfigurationChange();

            // Profiling
            if (useProfilingCheckEdit.Checked)
            {
                // The profiling setter runs whenever either box changed, so a logging-only change
                // applies the current profiling state again too.
                LogFileManager.SetProfilingActive();
                // The profiling module is downloaded only when profiling is switched on from off,
                // not when it was already active.
                if (!_initialActivateProfilingCheckBoxChecked)
                {
                    // The module is requested by the fixed name "profiling".
                    DynamicModulesHelper.CheckAndDownloadModule("profiling");
                }
            }
            else
            {
                // Unchecking profiling needs no module handling and only switches the stored state
                // off.
                LogFileManager.SetProfilingInactive();
            }

            // The settings are already written at this point. Choosing to continue working only
            // postpones the restart and undoes nothing.
            if (MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = this,
                Text = Properties.Resources.SR_DiagnosticCenterForm_CmdOKClick_RestartSybeNixForTheSettingsToTakeEffect,
                Icon = MessageBoxIcon.Warning,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                DefaultButton = MessageBoxDefaultButton.Button1
            }.SetButtonText(DialogResult.Yes, Properties.Resources.RestartNow).
              SetButtonText(DialogResult.No, Properties.Resources.ContinueWorking)) == DialogResult.Yes)
            {
                // The restart is triggered from within the OK click, before the dialog finishes
                // closing.
                MainHost.Current.Restart();
            }
        }
    }

    /// <summary>
    /// Window and tab state are saved on every close, whether the user chose OK or Cancel.
    /// </summary>
    private void optionsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Both saves run for every close reason, including closes that came from an action that
        // restarts.
        this.SaveState();
        SaveTabPageSelector();
    }

    /// <summary>
    /// The proxy dialog edits WebServiceManager's proxy directly rather than any value held by this
    /// form.
    /// </summary>
    private void cmdConfigureLoggingHttpProxy_Click(object sender, EventArgs e)
    {
        using ConfigureWebServiceProxyServerForm dlg = new();
        // The dialog opens prefilled with the proxy currently in use.
        dlg.SetProxySettings(WebServiceManager.Current.WebProxy);

        if (dlg.ShowDialog(this) == DialogResult.OK)
        {
            // The proxy is applied as soon as its own dialog returns OK. Cancelling this form
            // afterwards does not undo it.
            WebServiceManager.Current.SetProxySettings(dlg.GetWebProxy());
        }
    }

    /// <summary>
    /// This is the single place where the perform button and the API key box get their enabled
    /// state.
    /// </summary>
    public override void UpdateUI()
    {
        base.UpdateUI();

        // Zero or several selected items disable the button. buttonPerformSelectedAction_Click
        // relies on this.
        buttonPerformSelectedAction.Enabled = actionsListView.SelectedItems.Count == 1;
        // The API key can be edited only when the URL holds something other than whitespace.
        serverApiKeyTextBox.Enabled = !String.IsNullOrWhiteSpace(serverUrlTextBox.Text);
    }

    /// <summary>
    /// This handler is shared by the logging and profiling check boxes.
    /// </summary>
    private void ActivateLoggingCheckBox_CheckedChanged(object sender, EventArgs e)
    {
        // Only the UI state is refreshed here. The actual logging change waits for OK.
        UpdateUI();
    }

    /// <summary>
    /// The whole job is delegated to LogFileManager. This handler adds nothing of its own.
    /// </summary>
    private void buttonSendFiles_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        LogFileManager.SendLogFilesToElteVan();
    }

    /// <summary>
    /// This forwards the menu click to LogFileManager to open the log folders.
    /// </summary>
    private void buttonOpenFolder_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        LogFileManager.OpenLogFilesFolders();
    }

    /// <summary>
    /// This forwards the menu click to LogFileManager. No confirmation is asked here.
    /// </summary>
    private void buttonDeleteFiles_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        LogFileManager.DeleteLogFiles();
    }

    /// <summary>
    /// buttonOK carries DialogResult.OK, so the form closes after this handler has written the
    /// settings.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
        // FillControlsToItem runs first and may call MainHost.Current.Restart() from its own
        // prompt. SaveThemeOptions is reached only after that call returns.
        FillControlsToItem();
        SaveThemeOptions();
    }

    /// <summary>
    /// Each edit of the URL re-evaluates whether the API key box is enabled.
    /// </summary>
    private void serverUrlTextBox_EditValueChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// The early return means that changing only profiling does not rewrite the logging
    /// configuration.
    /// </summary>
    private void ApplyLoggingConfigurationChange()
    {
        // The same comparison is used in FillControlsToItem, repeated here so the method acts only
        // on the logging box.
        if (_initialActivateLoggingCheckBoxChecked == useApplicationLoggingCheckBox.Checked)
        {
            return;
        }

        // The setter is chosen from the new box state. Both setters return a result that reports
        // success or failure.
        WebLoggingPreferenceWriteResult writeResult = useApplicationLoggingCheckBox.Checked
            ? LogFileManager.SetLoggingActive()
            : LogFileManager.SetLoggingInactive();
        // On success nothing is shown, and any restart prompt is left to the caller.
        if (writeResult.IsSuccess)
        {
            return;
        }

        // On failure the message gives the configuration file path, the desired state and the
        // error text, so the user can make the change by hand.
        MyMessageBox.Show(new MyMessageBoxInformation
        {
            Owner = this,
            Text = string.Format(
                Properties.Resources.WebLoggingConfigurationCouldNotBeChangedManually,
                writeResult.ConfigurationFilePath,
                useApplicationLoggingCheckBox.Checked ? "enabled" : "disabled",
                writeResult.ErrorMessage),
            Icon = MessageBoxIcon.Warning,
            Caption = AppVersionInfo.AppName,
            Buttons = MessageBoxButtons.OK
        });
    }

    /// <summary>
    /// This stays null until FillItemToControls runs, and SaveThemeOptions does nothing while it is
    /// null.
    /// </summary>
    private DesktopOptionsPropertyGridProvider? _desktopOptions;

    /// <summary>
    /// Each call builds a new provider, so the Theme value is loaded from the preference store
    /// afresh.
    /// </summary>
    private void InitializeThemeOptions()
    {
        _desktopOptions = new DesktopOptionsPropertyGridProvider(MainHost.Current.Options);

        // The options grid edits the provider, and through it the host options and the theme.
        propertyGrid.SelectedObject = _desktopOptions;
    }

    /// <summary>
    /// Only the theme is saved here. The host options shown in the same grid are not touched by
    /// this method.
    /// </summary>
    private void SaveThemeOptions()
    {
        if (_desktopOptions == null)
        {
            return;
        }

        // The preference is saved before the refresh, so a running theme controller picks up the
        // new value. When no controller exists, only the stored value changes.
        WindowsThemePreferenceStore.Save(_desktopOptions.Theme);
        // The null-conditional call skips the refresh when no theme controller exists.
        WindowsThemeController.Current?.Refresh();
    }

    /// <summary>
    /// Both warning icons are set up identically, and their tooltips come from setToolTip.
    /// </summary>
    private void initializeWarningVectors()
    {
        // The bitmap is cleared so the 16×16 warning vector is what both icons display.
        foreach (PictureEdit control in new[] { pictureEdit1, pictureEdit2 })
        {
            // Clearing Image leaves SvgImage as the only picture source.
            control.Image = null;
            control.SvgImage = ModernActionIcons.Vector("sign_warning", false);
            control.SvgImageColorizationMode = SvgImageColorizationMode.Default;
            // The vector is drawn at 16×16 inside the 20×20 controls that InitializeComponent sets
            // up.
            control.SvgImageSize = new Size(16, 16);
            // Squeeze mode shrinks the picture when needed but does not enlarge it.
            control.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Squeeze;
        }
    }

    /// <summary>
    /// This provider adds a Theme property to the host options grid. Its initial value is loaded
    /// from the preference store when the provider is created.
    /// </summary>
    private sealed class DesktopOptionsPropertyGridProvider : HostOptionsPropertyGridProvider
    {
        /// <summary>
        /// The options object is passed to the base provider unchanged. Only the Theme property is
        /// added here.
        /// </summary>
        public DesktopOptionsPropertyGridProvider(RuntimeAppBaseHostOptions options)
            : base(options)
        {
        }

        /// <summary>
        /// The category, name and description are resource keys looked up in Properties.Resources.
        /// The converter shows enum descriptions in the grid, and System is marked as the default
        /// value.
        /// </summary>
        [LocalizableCategory("ThemeCategory", typeof(Properties.Resources))]
        [LocalizableDisplayName("ThemeName", typeof(Properties.Resources))]
        [LocalizableDescription("ThemeDescription", typeof(Properties.Resources))]
        [DefaultValue(WindowsThemePreference.System)]
        [System.ComponentModel.TypeConverter(typeof(EnumDescriptionConverter))]
        public WindowsThemePreference Theme { get; set; } = WindowsThemePreferenceStore.Load();
    }

    #region Designer

    /// <summary>
    /// The popup menu and the bar manager are created with this container, so Dispose releases them
    /// through it.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// This button carries DialogResult.Cancel and ends up as both the accept and the cancel
    /// button.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
    /// <summary>
    /// This button sits on the server tab and opens the proxy dialog.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton CmdConfigureLoggingHttpProxy;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label7;
    /// <summary>
    /// This button is enabled only while exactly one action is selected.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonPerformSelectedAction;
    /// <summary>
    /// The pages are added in the order actions, server, logging, options, information, and the
    /// actions page is selected first.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl tabControl;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage optionsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage actionsTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
    /// <summary>
    /// This grid sits on the options page and shows the theme provider.
    /// </summary>
    private SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid;
    /// <summary>
    /// This grid sits on the information page and is bound only when CheckHideInformationTabPage
    /// allows it.
    /// </summary>
    private SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid1;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage serverTabPage;
    /// <summary>
    /// The box is read-only and skipped by Tab. Its null-value prompt shows while it is empty.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit actionDescriptionTextBox;
    /// <summary>
    /// This side list replaces the tab headers for moving between pages.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomListBox.ForTabSide.MyTabSideListBoxControl optionsTabPageSelectorControl;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl1;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl3;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl4;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs groupControl5;
    /// <summary>
    /// Its items are the sorted SimpleActionToPerform objects.
    /// </summary>
    private SybeNix.Main.Helper.ExtendedControl.ListBoxWithoutFocusRectangle actionsListView;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage loggingTabPage;
    /// <summary>
    /// This box shares its CheckedChanged handler with the profiling box.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit useApplicationLoggingCheckBox;
    private ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs myGroupControl1;
    /// <summary>
    /// The manager hosts the three log-file menu items.
    /// </summary>
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    /// <summary>
    /// The profiling box is compared against its snapshot when OK is pressed.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit useProfilingCheckEdit;
    private DevExpress.XtraBars.BarDockControl barDockControl1;
    private DevExpress.XtraBars.BarDockControl barDockControl2;
    private DevExpress.XtraBars.BarDockControl barDockControl3;
    private DevExpress.XtraBars.BarDockControl barDockControl4;
    /// <summary>
    /// The menu holds three items, and the open-folder item starts a new group.
    /// </summary>
    private DevExpress.XtraBars.PopupMenu actionsPopupMenu;
    /// <summary>
    /// This button opens the log-file popup menu.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton optionsDropDownButton;
    private DevExpress.XtraBars.BarButtonItem buttonSendFiles;
    private DevExpress.XtraBars.BarButtonItem buttonOpenFolder;
    private DevExpress.XtraBars.BarButtonItem buttonDeleteFiles;
    /// <summary>
    /// This is the warning icon next to the profiling box.
    /// </summary>
    private DevExpress.XtraEditors.PictureEdit pictureEdit2;
    /// <summary>
    /// This is the warning icon next to the logging box.
    /// </summary>
    private DevExpress.XtraEditors.PictureEdit pictureEdit1;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label6;
    /// <summary>
    /// Its EditValueChanged event drives whether the API key box is enabled.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit serverUrlTextBox;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl1;
    /// <summary>
    /// This field is disabled while the URL is empty or whitespace, but its text is still saved on
    /// OK.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit serverApiKeyTextBox;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl3;
    /// <summary>
    /// This button carries DialogResult.OK, and its click writes the settings.
    /// </summary>
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
    /// <summary>
    /// The bottom panel auto-sizes around the footer table with 12-pixel padding.
    /// </summary>
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    /// <summary>
    /// The layout is a fixed 150-pixel selector column and a tab column that takes the remaining
    /// width.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel mainTablePanel;
    /// <summary>
    /// The list and description split the height 70 to 30, above an auto-sized button row.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel actionsTablePanel;
    /// <summary>
    /// Eight auto-sized rows stack the server controls, and a final relative row takes the spare
    /// height.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel serverTablePanel;
    /// <summary>
    /// The check boxes and icons sit in auto-sized columns, with a relative column taking the rest.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel loggingTablePanel;
    /// <summary>
    /// A relative first column pushes OK and Cancel to the right.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel footerTablePanel;

    /// <summary>
    /// The container disposes the components created with it. The base Form disposes the child
    /// controls.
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
    /// Where a property is set twice, the later assignment wins. So AcceptButton ends as
    /// buttonCancel, and the margins end as the later values. Adding a control to a table panel
    /// moves it out of the group or form that held it before.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.mainTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((System.ComponentModel.ISupportInitialize)(this.mainTablePanel)).BeginInit();
        this.actionsTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).BeginInit();
        this.serverTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((System.ComponentModel.ISupportInitialize)(this.serverTablePanel)).BeginInit();
        this.loggingTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((System.ComponentModel.ISupportInitialize)(this.loggingTablePanel)).BeginInit();
        this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
        this.optionsTabPageSelectorControl = new ExtendedControlsLibrary.Skinning.CustomListBox.ForTabSide.MyTabSideListBoxControl();
        this.tabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
        this.actionsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        this.groupControl4 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
        this.actionsListView = new SybeNix.Main.Helper.ExtendedControl.ListBoxWithoutFocusRectangle();
        this.actionDescriptionTextBox = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
        this.buttonPerformSelectedAction = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        this.serverTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        this.groupControl3 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
        this.serverApiKeyTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
        this.myLabelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        this.label6 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        this.serverUrlTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
        this.CmdConfigureLoggingHttpProxy = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        this.myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        this.label7 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        this.loggingTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        this.myGroupControl1 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
        this.pictureEdit2 = new DevExpress.XtraEditors.PictureEdit();
        this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
        this.optionsDropDownButton = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
        this.actionsPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
        this.buttonSendFiles = new DevExpress.XtraBars.BarButtonItem();
        this.buttonOpenFolder = new DevExpress.XtraBars.BarButtonItem();
        this.buttonDeleteFiles = new DevExpress.XtraBars.BarButtonItem();
        this.barManager = new DevExpress.XtraBars.BarManager(this.components);
        this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        this.useProfilingCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
        this.useApplicationLoggingCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
        this.optionsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        this.groupControl5 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
        this.propertyGrid = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
        this.informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
        this.groupControl1 = new ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide.MyGroupControlForArrowDialogs();
        this.propertyGrid1 = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
        this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
        this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
        this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)(this.optionsTabPageSelectorControl)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
        this.tabControl.SuspendLayout();
        this.actionsTabPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl4)).BeginInit();
        this.groupControl4.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.actionsListView)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.actionDescriptionTextBox.Properties)).BeginInit();
        this.serverTabPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).BeginInit();
        this.groupControl3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.serverApiKeyTextBox.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.serverUrlTextBox.Properties)).BeginInit();
        this.loggingTabPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.myGroupControl1)).BeginInit();
        this.myGroupControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.actionsPopupMenu)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.useProfilingCheckEdit.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.useApplicationLoggingCheckBox.Properties)).BeginInit();
        this.optionsTabPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).BeginInit();
        this.groupControl5.SuspendLayout();
        this.informationTabPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
        this.groupControl1.SuspendLayout();
        this.formBottomPanel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // optionsTabPageSelectorControl
        // 
        this.optionsTabPageSelectorControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsTabPageSelectorControl.Appearance.Font")));
        this.optionsTabPageSelectorControl.Appearance.Options.UseFont = true;
        this.optionsTabPageSelectorControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.optionsTabPageSelectorControl.Cursor = System.Windows.Forms.Cursors.Default;
        resources.ApplyResources(this.optionsTabPageSelectorControl, "optionsTabPageSelectorControl");
        this.optionsTabPageSelectorControl.Name = "optionsTabPageSelectorControl";
        // 
        // tabControl
        // 
        this.tabControl.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("tabControl.AppearancePage.Header.Font")));
        this.tabControl.AppearancePage.Header.Options.UseFont = true;
        resources.ApplyResources(this.tabControl, "tabControl");
        this.tabControl.Name = "tabControl";
        this.tabControl.SelectedTabPage = this.actionsTabPage;
        this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.actionsTabPage,
            this.serverTabPage,
            this.loggingTabPage,
            this.optionsTabPage,
            this.informationTabPage});
        // 
        // actionsTabPage
        // 
        this.actionsTabPage.Controls.Add(this.groupControl4);
        this.actionsTabPage.Name = "actionsTabPage";
        resources.ApplyResources(this.actionsTabPage, "actionsTabPage");
        // 
        // groupControl4
        // 
        this.groupControl4.Controls.Add(this.actionsListView);
        this.groupControl4.Controls.Add(this.actionDescriptionTextBox);
        this.groupControl4.Controls.Add(this.buttonPerformSelectedAction);
        resources.ApplyResources(this.groupControl4, "groupControl4");
        this.groupControl4.Name = "groupControl4";
        // 
        // actionsListView
        // 
        resources.ApplyResources(this.actionsListView, "actionsListView");
        this.actionsListView.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("actionsListView.Appearance.Font")));
        this.actionsListView.Appearance.Options.UseFont = true;
        this.actionsListView.Name = "actionsListView";
        this.actionsListView.SelectedIndexChanged += new System.EventHandler(this.actionsListView_SelectedIndexChanged);
        this.actionsListView.DoubleClick += new System.EventHandler(this.actionsListView_DoubleClick);
        // 
        // actionDescriptionTextBox
        // 
        resources.ApplyResources(this.actionDescriptionTextBox, "actionDescriptionTextBox");
        this.actionDescriptionTextBox.Name = "actionDescriptionTextBox";
        this.actionDescriptionTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("actionDescriptionTextBox.Properties.Appearance.Font")));
        this.actionDescriptionTextBox.Properties.Appearance.Options.UseFont = true;
        this.actionDescriptionTextBox.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.actionDescriptionTextBox.Properties.NullValuePrompt = resources.GetString("actionDescriptionTextBox.Properties.NullValuePrompt");
        this.actionDescriptionTextBox.Properties.ReadOnly = true;
        this.actionDescriptionTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorReadOnly | DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue;
        this.actionDescriptionTextBox.TabStop = false;
        // 
        // buttonPerformSelectedAction
        // 
        resources.ApplyResources(this.buttonPerformSelectedAction, "buttonPerformSelectedAction");
        this.buttonPerformSelectedAction.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonPerformSelectedAction.Appearance.Font")));
        this.buttonPerformSelectedAction.Appearance.Options.UseFont = true;
        this.buttonPerformSelectedAction.Name = "buttonPerformSelectedAction";
        this.buttonPerformSelectedAction.WantDrawFocusRectangle = true;
        this.buttonPerformSelectedAction.Click += new System.EventHandler(this.buttonPerformSelectedAction_Click);
        // 
        // serverTabPage
        // 
        this.serverTabPage.Controls.Add(this.groupControl3);
        this.serverTabPage.Name = "serverTabPage";
        resources.ApplyResources(this.serverTabPage, "serverTabPage");
        // 
        // groupControl3
        // 
        this.groupControl3.Controls.Add(this.serverApiKeyTextBox);
        this.groupControl3.Controls.Add(this.myLabelControl3);
        this.groupControl3.Controls.Add(this.label6);
        this.groupControl3.Controls.Add(this.serverUrlTextBox);
        this.groupControl3.Controls.Add(this.CmdConfigureLoggingHttpProxy);
        this.groupControl3.Controls.Add(this.myLabelControl1);
        this.groupControl3.Controls.Add(this.label7);
        resources.ApplyResources(this.groupControl3, "groupControl3");
        this.groupControl3.Name = "groupControl3";
        // 
        // serverApiKeyTextBox
        // 
        resources.ApplyResources(this.serverApiKeyTextBox, "serverApiKeyTextBox");
        this.serverApiKeyTextBox.Bold = false;
        this.serverApiKeyTextBox.Name = "serverApiKeyTextBox";
        this.serverApiKeyTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("serverApiKeyTextBox.Properties.Appearance.Font")));
        this.serverApiKeyTextBox.Properties.Appearance.Options.UseFont = true;
        this.serverApiKeyTextBox.Properties.Mask.EditMask = resources.GetString("serverApiKeyTextBox.Properties.Mask.EditMask");
        this.serverApiKeyTextBox.Properties.NullValuePrompt = resources.GetString("serverApiKeyTextBox.Properties.NullValuePrompt");
        this.serverApiKeyTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorReadOnly | DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue;
        // 
        // myLabelControl3
        // 
        this.myLabelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl3.Appearance.Font")));
        this.myLabelControl3.Appearance.Options.UseFont = true;
        resources.ApplyResources(this.myLabelControl3, "myLabelControl3");
        this.myLabelControl3.Name = "myLabelControl3";
        // 
        // label6
        // 
        this.label6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label6.Appearance.Font")));
        this.label6.Appearance.Options.UseFont = true;
        resources.ApplyResources(this.label6, "label6");
        this.label6.Name = "label6";
        // 
        // serverUrlTextBox
        // 
        resources.ApplyResources(this.serverUrlTextBox, "serverUrlTextBox");
        this.serverUrlTextBox.Bold = false;
        this.serverUrlTextBox.Name = "serverUrlTextBox";
        this.serverUrlTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("serverUrlTextBox.Properties.Appearance.Font")));
        this.serverUrlTextBox.Properties.Appearance.Options.UseFont = true;
        this.serverUrlTextBox.Properties.Mask.EditMask = resources.GetString("serverUrlTextBox.Properties.Mask.EditMask");
        this.serverUrlTextBox.Properties.NullValuePrompt = resources.GetString("serverUrlTextBox.Properties.NullValuePrompt");
        this.serverUrlTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorReadOnly | DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue;
        this.serverUrlTextBox.EditValueChanged += new System.EventHandler(this.serverUrlTextBox_EditValueChanged);
        // 
        // CmdConfigureLoggingHttpProxy
        // 
        this.CmdConfigureLoggingHttpProxy.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("CmdConfigureLoggingHttpProxy.Appearance.Font")));
        this.CmdConfigureLoggingHttpProxy.Appearance.Options.UseFont = true;
        resources.ApplyResources(this.CmdConfigureLoggingHttpProxy, "CmdConfigureLoggingHttpProxy");
        this.CmdConfigureLoggingHttpProxy.Name = "CmdConfigureLoggingHttpProxy";
        this.CmdConfigureLoggingHttpProxy.WantDrawFocusRectangle = true;
        this.CmdConfigureLoggingHttpProxy.Click += new System.EventHandler(this.cmdConfigureLoggingHttpProxy_Click);
        // 
        // myLabelControl1
        // 
        resources.ApplyResources(this.myLabelControl1, "myLabelControl1");
        this.myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
        this.myLabelControl1.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
        this.myLabelControl1.Appearance.Options.UseFont = true;
        this.myLabelControl1.Appearance.Options.UseForeColor = true;
        this.myLabelControl1.Appearance.Options.UseTextOptions = true;
        this.myLabelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
        this.myLabelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        this.myLabelControl1.Name = "myLabelControl1";
        // 
        // label7
        // 
        resources.ApplyResources(this.label7, "label7");
        this.label7.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label7.Appearance.Font")));
        this.label7.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
        this.label7.Appearance.Options.UseFont = true;
        this.label7.Appearance.Options.UseForeColor = true;
        this.label7.Appearance.Options.UseTextOptions = true;
        this.label7.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
        this.label7.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        this.label7.Name = "label7";
        // 
        // loggingTabPage
        // 
        this.loggingTabPage.Controls.Add(this.myGroupControl1);
        this.loggingTabPage.Name = "loggingTabPage";
        resources.ApplyResources(this.loggingTabPage, "loggingTabPage");
        // 
        // myGroupControl1
        // 
        this.myGroupControl1.Controls.Add(this.pictureEdit2);
        this.myGroupControl1.Controls.Add(this.pictureEdit1);
        this.myGroupControl1.Controls.Add(this.optionsDropDownButton);
        this.myGroupControl1.Controls.Add(this.useProfilingCheckEdit);
        this.myGroupControl1.Controls.Add(this.useApplicationLoggingCheckBox);
        resources.ApplyResources(this.myGroupControl1, "myGroupControl1");
        this.myGroupControl1.Name = "myGroupControl1";
        // 
        // pictureEdit2
        // 
        this.pictureEdit2.Cursor = System.Windows.Forms.Cursors.Help;
        resources.ApplyResources(this.pictureEdit2, "pictureEdit2");
        this.pictureEdit2.Name = "pictureEdit2";
        this.pictureEdit2.Properties.AllowFocused = false;
        this.pictureEdit2.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
        this.pictureEdit2.Properties.Appearance.Options.UseBackColor = true;
        this.pictureEdit2.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.pictureEdit2.Properties.ReadOnly = true;
        // 
        // pictureEdit1
        // 
        this.pictureEdit1.Cursor = System.Windows.Forms.Cursors.Help;
        resources.ApplyResources(this.pictureEdit1, "pictureEdit1");
        this.pictureEdit1.Name = "pictureEdit1";
        this.pictureEdit1.Properties.AllowFocused = false;
        this.pictureEdit1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
        this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
        this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.pictureEdit1.Properties.ReadOnly = true;
        // 
        // optionsDropDownButton
        // 
        this.optionsDropDownButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("optionsDropDownButton.Appearance.Font")));
        this.optionsDropDownButton.Appearance.Options.UseFont = true;
        this.optionsDropDownButton.DropDownControl = this.actionsPopupMenu;
        this.optionsDropDownButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopRight;
        resources.ApplyResources(this.optionsDropDownButton, "optionsDropDownButton");
        this.optionsDropDownButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
        this.optionsDropDownButton.ImageOptions.Image = null;
        this.optionsDropDownButton.MenuManager = this.barManager;
        this.optionsDropDownButton.Name = "optionsDropDownButton";
        // 
        // actionsPopupMenu
        // 
        this.actionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonSendFiles),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonOpenFolder, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonDeleteFiles)});
        this.actionsPopupMenu.Manager = this.barManager;
        this.actionsPopupMenu.Name = "actionsPopupMenu";
        // 
        // buttonSendFiles
        // 
        resources.ApplyResources(this.buttonSendFiles, "buttonSendFiles");
        this.buttonSendFiles.Id = 2;
        this.buttonSendFiles.Name = "buttonSendFiles";
        this.buttonSendFiles.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonSendFiles_ItemClick);
        // 
        // buttonOpenFolder
        // 
        resources.ApplyResources(this.buttonOpenFolder, "buttonOpenFolder");
        this.buttonOpenFolder.Id = 3;
        this.buttonOpenFolder.Name = "buttonOpenFolder";
        this.buttonOpenFolder.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonOpenFolder_ItemClick);
        // 
        // buttonDeleteFiles
        // 
        resources.ApplyResources(this.buttonDeleteFiles, "buttonDeleteFiles");
        this.buttonDeleteFiles.Id = 4;
        this.buttonDeleteFiles.Name = "buttonDeleteFiles";
        this.buttonDeleteFiles.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonDeleteFiles_ItemClick);
        // 
        // barManager
        // 
        this.barManager.DockControls.Add(this.barDockControlTop);
        this.barManager.DockControls.Add(this.barDockControlBottom);
        this.barManager.DockControls.Add(this.barDockControlLeft);
        this.barManager.DockControls.Add(this.barDockControlRight);
        this.barManager.Form = this;
        this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonSendFiles,
            this.buttonOpenFolder,
            this.buttonDeleteFiles});
        this.barManager.MaxItemId = 5;
        // 
        // barDockControlTop
        // 
        this.barDockControlTop.CausesValidation = false;
        resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
        this.barDockControlTop.Manager = this.barManager;
        // 
        // barDockControlBottom
        // 
        this.barDockControlBottom.CausesValidation = false;
        resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
        this.barDockControlBottom.Manager = this.barManager;
        // 
        // barDockControlLeft
        // 
        this.barDockControlLeft.CausesValidation = false;
        resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
        this.barDockControlLeft.Manager = this.barManager;
        // 
        // barDockControlRight
        // 
        this.barDockControlRight.CausesValidation = false;
        resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
        this.barDockControlRight.Manager = this.barManager;
        // 
        // useProfilingCheckEdit
        // 
        resources.ApplyResources(this.useProfilingCheckEdit, "useProfilingCheckEdit");
        this.useProfilingCheckEdit.Name = "useProfilingCheckEdit";
        this.useProfilingCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("useProfilingCheckEdit.Properties.Appearance.Font")));
        this.useProfilingCheckEdit.Properties.Appearance.Options.UseFont = true;
        this.useProfilingCheckEdit.Properties.AutoWidth = true;
        this.useProfilingCheckEdit.Properties.Caption = resources.GetString("useProfilingCheckEdit.Properties.Caption");
        this.useProfilingCheckEdit.CheckedChanged += new System.EventHandler(this.ActivateLoggingCheckBox_CheckedChanged);
        // 
        // useApplicationLoggingCheckBox
        // 
        resources.ApplyResources(this.useApplicationLoggingCheckBox, "useApplicationLoggingCheckBox");
        this.useApplicationLoggingCheckBox.Name = "useApplicationLoggingCheckBox";
        this.useApplicationLoggingCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("useApplicationLoggingCheckBox.Properties.Appearance.Font")));
        this.useApplicationLoggingCheckBox.Properties.Appearance.Options.UseFont = true;
        this.useApplicationLoggingCheckBox.Properties.AutoWidth = true;
        this.useApplicationLoggingCheckBox.Properties.Caption = resources.GetString("useApplicationLoggingCheckBox.Properties.Caption");
        this.useApplicationLoggingCheckBox.CheckedChanged += new System.EventHandler(this.ActivateLoggingCheckBox_CheckedChanged);
        // 
        // optionsTabPage
        // 
        this.optionsTabPage.Controls.Add(this.groupControl5);
        this.optionsTabPage.Name = "optionsTabPage";
        resources.ApplyResources(this.optionsTabPage, "optionsTabPage");
        // 
        // groupControl5
        // 
        this.groupControl5.Controls.Add(this.propertyGrid);
        resources.ApplyResources(this.groupControl5, "groupControl5");
        this.groupControl5.Name = "groupControl5";
        // 
        // propertyGrid
        // 
        this.propertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Appearance.Font")));
        this.propertyGrid.Appearance.Options.UseFont = true;
        resources.ApplyResources(this.propertyGrid, "propertyGrid");
        this.propertyGrid.Name = "propertyGrid";
        this.propertyGrid.ShowCategories = true;
        // 
        // informationTabPage
        // 
        this.informationTabPage.Controls.Add(this.groupControl1);
        this.informationTabPage.Name = "informationTabPage";
        resources.ApplyResources(this.informationTabPage, "informationTabPage");
        // 
        // groupControl1
        // 
        this.groupControl1.Controls.Add(this.propertyGrid1);
        resources.ApplyResources(this.groupControl1, "groupControl1");
        this.groupControl1.Name = "groupControl1";
        // 
        // propertyGrid1
        // 
        this.propertyGrid1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid1.Appearance.Font")));
        this.propertyGrid1.Appearance.Options.UseFont = true;
        resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
        this.propertyGrid1.Name = "propertyGrid1";
        this.propertyGrid1.ShowCategories = true;
        // 
        // buttonCancel
        // 
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
        this.buttonCancel.Appearance.Options.UseFont = true;
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.WantDrawFocusRectangle = true;
        // 
        // buttonOK
        // 
        resources.ApplyResources(this.buttonOK, "buttonOK");
        this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
        this.buttonOK.Appearance.Options.UseFont = true;
        this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.WantDrawFocusRectangle = true;
        this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
        // 
        // barDockControl1
        // 
        this.barDockControl1.CausesValidation = false;
        resources.ApplyResources(this.barDockControl1, "barDockControl1");
        this.barDockControl1.Manager = null;
        // 
        // barDockControl2
        // 
        this.barDockControl2.CausesValidation = false;
        resources.ApplyResources(this.barDockControl2, "barDockControl2");
        this.barDockControl2.Manager = null;
        // 
        // barDockControl3
        // 
        this.barDockControl3.CausesValidation = false;
        resources.ApplyResources(this.barDockControl3, "barDockControl3");
        this.barDockControl3.Manager = null;
        // 
        // barDockControl4
        // 
        this.barDockControl4.CausesValidation = false;
        resources.ApplyResources(this.barDockControl4, "barDockControl4");
        this.barDockControl4.Manager = null;
        // 
        // formBottomPanel1
        // 
        this.formBottomPanel1.Controls.Add(this.buttonOK);
        this.formBottomPanel1.Controls.Add(this.buttonCancel);
        resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
        this.formBottomPanel1.Name = "formBottomPanel1";
        // 
        // OptionsForm
        // 
        this.AcceptButton = this.buttonOK;
        this.Appearance.Options.UseFont = true;
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        resources.ApplyResources(this, "$this");
        this.Controls.Add(this.tabControl);
        this.Controls.Add(this.optionsTabPageSelectorControl);
        this.Controls.Add(this.barDockControl1);
        this.Controls.Add(this.barDockControl2);
        this.Controls.Add(this.barDockControl3);
        this.Controls.Add(this.barDockControl4);
        this.Controls.Add(this.formBottomPanel1);
        this.Controls.Add(this.barDockControlLeft);
        this.Controls.Add(this.barDockControlRight);
        this.Controls.Add(this.barDockControlBottom);
        this.Controls.Add(this.barDockControlTop);
        this.IconOptions.ShowIcon = false;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "OptionsForm";
        this.ShowInTaskbar = false;
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.optionsForm_FormClosing);
        this.Load += new System.EventHandler(this.optionsForm_Load);
        // 
        // table panels
        // 
        this.mainTablePanel.Name = "mainTablePanel";
        this.mainTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.mainTablePanel.Margin = new System.Windows.Forms.Padding(0);
        this.actionsTablePanel.Name = "actionsTablePanel";
        this.actionsTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.actionsTablePanel.Margin = new System.Windows.Forms.Padding(0);
        this.serverTablePanel.Name = "serverTablePanel";
        this.serverTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.serverTablePanel.Margin = new System.Windows.Forms.Padding(0);
        this.loggingTablePanel.Name = "loggingTablePanel";
        this.loggingTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.loggingTablePanel.Margin = new System.Windows.Forms.Padding(0);
        this.footerTablePanel.Name = "footerTablePanel";
        this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.footerTablePanel.Margin = new System.Windows.Forms.Padding(0);
        // 
        // mainTablePanel
        // 
        this.mainTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 150F));
        this.mainTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        this.mainTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        this.mainTablePanel.Controls.Add(this.optionsTabPageSelectorControl);
        this.mainTablePanel.SetColumn(this.optionsTabPageSelectorControl, 0);
        this.mainTablePanel.SetRow(this.optionsTabPageSelectorControl, 0);
        this.optionsTabPageSelectorControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.optionsTabPageSelectorControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.mainTablePanel.Controls.Add(this.tabControl);
        this.mainTablePanel.SetColumn(this.tabControl, 1);
        this.mainTablePanel.SetRow(this.tabControl, 0);
        this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tabControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.optionsTabPageSelectorControl.Margin = new System.Windows.Forms.Padding(0);
        this.tabControl.Margin = new System.Windows.Forms.Padding(0);
        this.Controls.Add(this.mainTablePanel);
        this.mainTablePanel.BringToFront();
        // 
        // actionsTablePanel
        // 
        this.actionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.actionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 70F));
        this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 30F));
        this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.actionsTablePanel.Controls.Add(this.actionsListView);
        this.actionsTablePanel.SetColumn(this.actionsListView, 0);
        this.actionsTablePanel.SetRow(this.actionsListView, 0);
        this.actionsTablePanel.SetColumnSpan(this.actionsListView, 2);
        this.actionsListView.Dock = System.Windows.Forms.DockStyle.Fill;
        this.actionsListView.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.actionsTablePanel.Controls.Add(this.actionDescriptionTextBox);
        this.actionsTablePanel.SetColumn(this.actionDescriptionTextBox, 0);
        this.actionsTablePanel.SetRow(this.actionDescriptionTextBox, 1);
        this.actionsTablePanel.SetColumnSpan(this.actionDescriptionTextBox, 2);
        this.actionDescriptionTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.actionDescriptionTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.actionsTablePanel.Controls.Add(this.buttonPerformSelectedAction);
        this.actionsTablePanel.SetColumn(this.buttonPerformSelectedAction, 0);
        this.actionsTablePanel.SetRow(this.buttonPerformSelectedAction, 2);
        this.buttonPerformSelectedAction.Dock = System.Windows.Forms.DockStyle.Fill;
        this.buttonPerformSelectedAction.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.groupControl4.Controls.Add(this.actionsTablePanel);
        // 
        // serverTablePanel
        // 
        this.serverTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        this.serverTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.serverTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.serverTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.serverTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.serverTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.serverTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.serverTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.serverTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.serverTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        this.serverTablePanel.Controls.Add(this.label6);
        this.serverTablePanel.SetColumn(this.label6, 0);
        this.serverTablePanel.SetRow(this.label6, 0);
        this.label6.Dock = System.Windows.Forms.DockStyle.Fill;
        this.label6.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
        this.serverTablePanel.Controls.Add(this.serverUrlTextBox);
        this.serverTablePanel.SetColumn(this.serverUrlTextBox, 0);
        this.serverTablePanel.SetRow(this.serverUrlTextBox, 1);
        this.serverUrlTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.serverUrlTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.serverTablePanel.Controls.Add(this.myLabelControl1);
        this.serverTablePanel.SetColumn(this.myLabelControl1, 0);
        this.serverTablePanel.SetRow(this.myLabelControl1, 2);
        this.myLabelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.myLabelControl1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.serverTablePanel.Controls.Add(this.myLabelControl3);
        this.serverTablePanel.SetColumn(this.myLabelControl3, 0);
        this.serverTablePanel.SetRow(this.myLabelControl3, 3);
        this.myLabelControl3.Dock = System.Windows.Forms.DockStyle.Fill;
        this.myLabelControl3.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
        this.serverTablePanel.Controls.Add(this.serverApiKeyTextBox);
        this.serverTablePanel.SetColumn(this.serverApiKeyTextBox, 0);
        this.serverTablePanel.SetRow(this.serverApiKeyTextBox, 4);
        this.serverApiKeyTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.serverApiKeyTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.serverTablePanel.Controls.Add(this.CmdConfigureLoggingHttpProxy);
        this.serverTablePanel.SetColumn(this.CmdConfigureLoggingHttpProxy, 0);
        this.serverTablePanel.SetRow(this.CmdConfigureLoggingHttpProxy, 5);
        this.CmdConfigureLoggingHttpProxy.Dock = System.Windows.Forms.DockStyle.Fill;
        this.CmdConfigureLoggingHttpProxy.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.serverTablePanel.Controls.Add(this.label7);
        this.serverTablePanel.SetColumn(this.label7, 0);
        this.serverTablePanel.SetRow(this.label7, 6);
        this.label7.Dock = System.Windows.Forms.DockStyle.Fill;
        this.label7.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.groupControl3.Controls.Add(this.serverTablePanel);
        this.label6.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        this.label6.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        this.myLabelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        this.myLabelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        this.myLabelControl3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        this.myLabelControl3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        this.label7.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        this.label7.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        this.CmdConfigureLoggingHttpProxy.Dock = System.Windows.Forms.DockStyle.Left;
        // 
        // loggingTablePanel
        // 
        this.loggingTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.loggingTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.loggingTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        this.loggingTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.loggingTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.loggingTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.loggingTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        this.loggingTablePanel.Controls.Add(this.useApplicationLoggingCheckBox);
        this.loggingTablePanel.SetColumn(this.useApplicationLoggingCheckBox, 0);
        this.loggingTablePanel.SetRow(this.useApplicationLoggingCheckBox, 0);
        this.useApplicationLoggingCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.useApplicationLoggingCheckBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.loggingTablePanel.Controls.Add(this.pictureEdit1);
        this.loggingTablePanel.SetColumn(this.pictureEdit1, 1);
        this.loggingTablePanel.SetRow(this.pictureEdit1, 0);
        this.pictureEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pictureEdit1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.loggingTablePanel.Controls.Add(this.useProfilingCheckEdit);
        this.loggingTablePanel.SetColumn(this.useProfilingCheckEdit, 0);
        this.loggingTablePanel.SetRow(this.useProfilingCheckEdit, 1);
        this.useProfilingCheckEdit.Dock = System.Windows.Forms.DockStyle.Fill;
        this.useProfilingCheckEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.loggingTablePanel.Controls.Add(this.pictureEdit2);
        this.loggingTablePanel.SetColumn(this.pictureEdit2, 1);
        this.loggingTablePanel.SetRow(this.pictureEdit2, 1);
        this.pictureEdit2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pictureEdit2.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.loggingTablePanel.Controls.Add(this.optionsDropDownButton);
        this.loggingTablePanel.SetColumn(this.optionsDropDownButton, 0);
        this.loggingTablePanel.SetRow(this.optionsDropDownButton, 2);
        this.optionsDropDownButton.Dock = System.Windows.Forms.DockStyle.Fill;
        this.optionsDropDownButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.myGroupControl1.Controls.Add(this.loggingTablePanel);
        this.useApplicationLoggingCheckBox.AutoSize = true;
        this.useProfilingCheckEdit.AutoSize = true;
        this.pictureEdit1.Size = new System.Drawing.Size(20, 20);
        this.pictureEdit1.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
        this.pictureEdit1.Dock = System.Windows.Forms.DockStyle.None;
        this.pictureEdit1.Anchor = System.Windows.Forms.AnchorStyles.None;
        this.pictureEdit1.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
        this.pictureEdit2.Size = new System.Drawing.Size(20, 20);
        this.pictureEdit2.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
        this.pictureEdit2.Dock = System.Windows.Forms.DockStyle.None;
        this.pictureEdit2.Anchor = System.Windows.Forms.AnchorStyles.None;
        this.pictureEdit2.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
        // 
        // footerTablePanel
        // 
        this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        this.footerTablePanel.Controls.Add(this.buttonOK);
        this.footerTablePanel.SetColumn(this.buttonOK, 1);
        this.footerTablePanel.SetRow(this.buttonOK, 0);
        this.buttonOK.Dock = System.Windows.Forms.DockStyle.Fill;
        this.buttonOK.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.footerTablePanel.Controls.Add(this.buttonCancel);
        this.footerTablePanel.SetColumn(this.buttonCancel, 2);
        this.footerTablePanel.SetRow(this.buttonCancel, 0);
        this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.buttonCancel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.buttonOK.AutoSize = true;
        this.buttonOK.MinimumSize = new System.Drawing.Size(75, 28);
        this.buttonOK.Margin = new System.Windows.Forms.Padding(3);
        this.buttonCancel.AutoSize = true;
        this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 28);
        this.buttonCancel.Margin = new System.Windows.Forms.Padding(3);
        this.buttonPerformSelectedAction.AutoSize = true;
        this.buttonPerformSelectedAction.MinimumSize = new System.Drawing.Size(75, 28);
        this.buttonPerformSelectedAction.Margin = new System.Windows.Forms.Padding(3);
        this.CmdConfigureLoggingHttpProxy.AutoSize = true;
        this.CmdConfigureLoggingHttpProxy.MinimumSize = new System.Drawing.Size(75, 28);
        this.CmdConfigureLoggingHttpProxy.Margin = new System.Windows.Forms.Padding(3);
        this.optionsDropDownButton.AutoSize = true;
        this.optionsDropDownButton.MinimumSize = new System.Drawing.Size(75, 28);
        this.optionsDropDownButton.Margin = new System.Windows.Forms.Padding(3);
        this.footerTablePanel.AutoSize = true;
        this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
        this.footerTablePanel.Appearance.Options.UseBackColor = true;
        this.formBottomPanel1.Controls.Add(this.footerTablePanel);
        this.formBottomPanel1.AutoSize = true;
        this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
        this.MinimumSize = new System.Drawing.Size(640, 480);
        this.AcceptButton = this.buttonCancel;
        this.CancelButton = this.buttonCancel;
        this.mainTablePanel.TabIndex = 0;
        this.optionsTabPageSelectorControl.TabIndex = 0;
        this.tabControl.TabIndex = 1;
        this.formBottomPanel1.TabIndex = 1;
        this.footerTablePanel.TabIndex = 0;
        this.buttonOK.TabIndex = 0;
        this.buttonCancel.TabIndex = 1;
        ((System.ComponentModel.ISupportInitialize)(this.optionsTabPageSelectorControl)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
        this.tabControl.ResumeLayout(false);
        this.actionsTabPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.groupControl4)).EndInit();
        this.groupControl4.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.actionsListView)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.actionDescriptionTextBox.Properties)).EndInit();
        this.serverTabPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).EndInit();
        this.groupControl3.ResumeLayout(false);
        this.groupControl3.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.serverApiKeyTextBox.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.serverUrlTextBox.Properties)).EndInit();
        this.loggingTabPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.myGroupControl1)).EndInit();
        this.myGroupControl1.ResumeLayout(false);
        this.myGroupControl1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.actionsPopupMenu)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.useProfilingCheckEdit.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.useApplicationLoggingCheckBox.Properties)).EndInit();
        this.optionsTabPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).EndInit();
        this.groupControl5.ResumeLayout(false);
        this.informationTabPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
        this.groupControl1.ResumeLayout(false);
        this.formBottomPanel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.mainTablePanel)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.serverTablePanel)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.loggingTablePanel)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion Designer
}
