/*
 * Handles commands raised by the embedded browser, the main window's first load, the idle-time
 * status bar and the login check that runs when a project is opened. A browser command arrives by
 * name. Most names are queued onto the UI thread, where they read an "id" parameter and look up
 * that object in the project that was current when the event fired. They then open an editor,
 * select the object in the main tree or export its progress to a file. On load the window restores
 * its saved layout and subscribes to Application.Idle, which from then on keeps the two status
 * labels in step with the thread pool. When a project is opened, CheckOpen tries a fixed chain of
 * ways to find a user and stops at the first that succeeds. The chain is command-line credentials,
 * then a server token, then a one-time SAM name, then auto-login or implicit Windows and cookie
 * login, and finally the login dialog. The one-time SAM name is the state shared with other code:
 * it is set from outside and consumed once here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Main.LeftTree;
using DevExpress.XtraBars;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Main.Main;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.App;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Main.ServerBackend;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;
using SybeNix.Main.Tools.Splash;
using SybeNix.Main.LogIn;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Main.Main.Ribbons.Helper;
using SybeNix.Main.Helper.EmbeddedBrowser.AppCommand;
using System.IO;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Main.TestPlansAndRuns.TestRuns;
using SybeNix.Main.TestPlansAndRuns.TestRuns.Wizard;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Main.Helper.Base;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
namespace SybeNix.Main.Main
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public partial class MainForm
    {
        /// <summary>
        /// Dispatches a browser application command by its CommandName. UpdateUI runs first for
        /// every command, including unknown ones. Apart from ShowManual and the default case, every
        /// case posts its work with InvokeNonBlockingOnUiThread, so this handler returns before
        /// that work has run.
        /// </summary>
        private void extendedWebBrowserControl_StaticAppCommand(object sender, AppCommandEventArgs e)
        {
            UpdateUI();

            // The project is read once here and captured by every lambda below. Queued work
            // therefore acts on this project even if it runs later.
            Project project = AppHost.MainHost.Current.CurrentProject;

            switch (e.CommandName)
            {
                // The only case that acts directly on the calling thread instead of posting its
                // work to the UI thread.
                case "ShowManual":
                    AppHost.MainHost.Current.ShowPdfManual();
                    break;

                case "OpenProject":
                    // Goes through the menu item rather than calling its handler directly, so the
                    // browser can only open a project when the menu currently allows it. If the
                    // item is disabled, the command does nothing.
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        if (this.openProjectToolStripMenuItem.Enabled)
                        {
                            this.openProjectToolStripMenuItem.PerformClick();
                        }
                    }));
                    break;

                case "ShowStartupCenter":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        if (this.showStartupCenterToolStripMenuItem.Enabled)
                        {
                            this.showStartupCenterToolStripMenuItem.PerformClick();
                        }
                    }));
                    break;

                case "OpenAttachment":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        // Every id-based case reads CommandParameters["id"] the same way and
                        // converts it with ConvertHelper.ToInt32 before looking the object up in
                        // the captured project.
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        SybeNix.Runtime.Code.BusinessLogic.Attachments.Attachment attachment = project.AttachmentManager.GetAttachmentByID(id);

                        SybeNix.Main.Attachments.AttachmentMainController.OpenAttachmentLocally(attachment);
                    }));
                    break;

                case "OpenTestCaseReadOnly":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase = project.TestCaseManager.GetTestCaseByID(id);
                        SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases.EditHelper.EditTestCaseSimple(testCase, true);
                    }));
                    break;

                case "JumpToTestCaseInTestRunWizard":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);

                        // This command expects a PerformTestsWizardForm to be open. First() takes
                        // the first one in Application.OpenForms and throws
                        // InvalidOperationException if there is none.
                        PerformTestsWizardForm testRunWizardForm = Application.OpenForms.OfType<PerformTestsWizardForm>().First();
                        bool wasJumppedTo = testRunWizardForm.JumpToTestCaseId(id);
                        // JumpToTestCaseId returns false when the id is not part of the run. The
                        // warning is then owned by the wizard, so it appears over the wizard
                        // rather than over the main form.
                        if (!wasJumppedTo)
                        {
                            MyMessageBox.Show(new MyMessageBoxInformation()
                            {
                                Owner = testRunWizardForm,
                                Caption = AppVersion.AppVersionInfo.AppName,
                                Text = Properties.Resources.SR_TestCaseNotInTestRun,
                                Buttons = MessageBoxButtons.OK,
                                Icon = MessageBoxIcon.Warning,
                            });
                        }
                    }));
                    break;

                case "EditPlannedTestCaseResultItem":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem plannedTestCaseResultItem = project.TestRunManager.GetPlannedTestCaseResultItemByID(id);

                        // The result item stays locked for the whole time the modal dialog is
                        // open. The lock is released when the using block ends, whether the user
                        // confirms or cancels.
                        using (project.LockManager.Lock(plannedTestCaseResultItem))
                        {
                            using (SybeNix.Main.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItemEditForm plannedTestCaseResultItemEditForm = new SybeNix.Main.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItemEditForm())
                            {
                                plannedTestCaseResultItemEditForm.PlannedTestCaseResultItem = plannedTestCaseResultItem;
                                // Changes are stored only when the dialog returns OK. Any other
                                // result leaves the item unstored.
                                if (plannedTestCaseResultItemEditForm.ShowDialog(this) == DialogResult.OK)
                                {
                                    plannedTestCaseResultItem.Store();
                                }
                            }
                        }
                    }));
                    break;

                case "SelectPlannedTestCaseInTree":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase plannedTestCase = project.TestRunManager.GetPlannedTestCaseByID(id);

                        // The object that was looked up is handed to the tree, which selects it.
                        // The same pattern repeats for each Select*InTree case, with only the
                        // manager and lookup method changing.
                        this.MainTree.TreeView.SelectOneObjectIntelligent(plannedTestCase, null);
                    }));
                    break;

                case "SelectPlannedTestSuitInTree":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnit plannedTestUnit = project.TestRunManager.GetPlannedTestUnitByID(id);

                        this.MainTree.TreeView.SelectOneObjectIntelligent(plannedTestUnit, null);
                    }));
                    break;

                case "SelectTestPlanInTree":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan testPlan = project.TestPlanManager.GetTestPlanByID(id);

                        this.MainTree.TreeView.SelectOneObjectIntelligent(testPlan, null);
                    }));
                    break;

                case "SelectTestContainerInTree":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer testContainer = project.TestContainerManager.GetTestContainerByID(id);

                        this.MainTree.TreeView.SelectOneObjectIntelligent(testContainer, null);
                    }));
                    break;

                case "SelectTestRunInTree":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        var TestRun = project.TestRunManager.GetTestRunByID(id);

                        this.MainTree.TreeView.SelectOneObjectIntelligent(TestRun, null);
                    }));
                    break;

                case "SelectTestCaseInTree":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        var TestCase = project.TestCaseManager.GetTestCaseByID(id);

                        this.MainTree.TreeView.SelectOneObjectIntelligent(TestCase, null);
                    }));
                    break;

                case "SelectTestUnitInTree":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        var TestUnit = project.TestUnitManager.GetTestUnitByID(id);

                        this.MainTree.TreeView.SelectOneObjectIntelligent(TestUnit, null);
                    }));
                    break;

                case "SelectObjectInTree":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        // Unlike the typed Select cases, this one also needs a "type" parameter.
                        // The id and type string together are passed to LoadDynamicDBObject, which
                        // returns a DBObjectBase for the tree to select.
                        string type = e.CommandParameters["type"];
                        SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase obj = project.LoadDynamicDBObject(id, type);

                        this.MainTree.TreeView.SelectOneObjectIntelligent(obj, null);
                    }));
                    break;

                case "AddPlannedTestCaseHistoryItem":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase plannedTestCase = project.TestRunManager.GetPlannedTestCaseByID(id);

                        // The new result item is created for the current user. It is attached to
                        // the planned test case and linked to it through a ChainingManager before
                        // the dialog is shown. That is why a cancelled dialog has to be undone by
                        // reloading the planned test case.
                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem plannedTestCaseResultItem = project.TestRunManager.CreateNewPlannedTestCaseResultItem(SybeNix.Main.AppHost.MainHost.Current.CurrentUser);
                        plannedTestCaseResultItem.PlannedTestCase = plannedTestCase;
                        ChainingManager chainingManager = new ChainingManager(project);
                        chainingManager.LinkChainElementToOtherChainElement(plannedTestCaseResultItem, plannedTestCase);

                        // This locks the parent planned test case, not the new item. The edit case
                        // above locks the existing result item instead.
                        using (project.LockManager.Lock(plannedTestCase))
                        {
                            using (SybeNix.Main.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItemEditForm plannedTestCaseResultItemEditForm = new SybeNix.Main.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItemEditForm())
                            {
                                plannedTestCaseResultItemEditForm.PlannedTestCaseResultItem = plannedTestCaseResultItem;
                                if (plannedTestCaseResultItemEditForm.ShowDialog(this) == DialogResult.OK)
                                {
                                    plannedTestCaseResultItem.Store();
                                }
                                else
                                {
                                    // We are reloading, so we don't have the unsaved new item
                                    plannedTestCase.Reload();
                                }
                            }
                        }
                    }));
                    break;

                case "ExportTestContainerProgressAsExcel":
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        // The two Excel export cases are identical except for which object is
                        // loaded and which exporter method runs. A change to one usually belongs
                        // in both.
                        using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog())
                        {
                            saveFileDialog.AddExtension = true;
                            saveFileDialog.DefaultExt = ".xls";
                            saveFileDialog.DereferenceLinks = true;
                            // The suggested file name is the current date from PrintingHelper plus
                            // ".xls". AddExtension and DefaultExt append ".xls" when the user
                            // types a name without an extension.
                            saveFileDialog.FileName = SybeNix.Main.Print.PrintingHelper.CurrentDateAsFileName + ".xls";
                            saveFileDialog.ValidateNames = true;
                            saveFileDialog.OverwritePrompt = true;
                            string initialStorePath = SybeNix.Main.Print.PrintingHelper.InitialStoreFolderPath;
                            // The preferred folder is used only when it is set and still exists on
                            // disk. Otherwise the dialog falls back to its own default directory.
                            if (!string.IsNullOrEmpty(initialStorePath) && Directory.Exists(initialStorePath))
                            {
                                saveFileDialog.InitialDirectory = initialStorePath;
                            }

                            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                            {
                                using (new WaitCursor(this))
                                {
                                    // The chosen path is copied into a local so the worker lambda
                                    // can capture it.
                                    string filePath = saveFileDialog.FileName;
                                    SybeNix.Main.Helper.Progress.BackgroundWorkerLongProgressGuiParameters param = new SybeNix.Main.Helper.Progress.BackgroundWorkerLongProgressGuiParameters();
                                    // The id lookup, the container load and the export all happen
                                    // inside the worker delegate. None of them run until the
                                    // progress object below invokes it.
                                    param.Worker = (workerSender, workerArgs) =>
                                    {
                                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer testContainer = project.TestContainerManager.GetTestContainerByID(id);

                                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.ProjectProgressExcelExporter excelProgressExporter = new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.ProjectProgressExcelExporter(project);
                                        excelProgressExporter.ExportTestContainerProgressToFile(testContainer, filePath);
                                    };

                                    // The using body is empty. Its whole effect comes from
                                    // constructing the progress object with param and disposing
                                    // it, and the file check below runs only after that.
                                    using (new SybeNix.Main.Helper.Progress.BackgroundWorkerLongProgressGui(param))
                                    {
                                    }

                                    // The exported file is opened with the shell only when a file
                                    // exists at the chosen path.
                                    if (File.Exists(saveFileDialog.FileName))
                                    {
                                        AppHost.MainHost.Current.ShellExecute(saveFileDialog.FileName);
                                    }
                                }
                            }
                        }
                    }));
                    break;

                case "ExportTestPlanProgressAsExcel":
                    // Same flow as the test container export above, but it loads a test plan and
                    // calls ExportTestPlanProgressToFile.
                    this.InvokeNonBlockingOnUiThread((Action)(() =>
                    {
                        using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog())
                        {
                            saveFileDialog.AddExtension = true;
                            saveFileDialog.DefaultExt = ".xls";
                            saveFileDialog.DereferenceLinks = true;
                            saveFileDialog.FileName = SybeNix.Main.Print.PrintingHelper.CurrentDateAsFileName + ".xls";
                            saveFileDialog.ValidateNames = true;
                            saveFileDialog.OverwritePrompt = true;
                            string initialStorePath = SybeNix.Main.Print.PrintingHelper.InitialStoreFolderPath;
                            if (!string.IsNullOrEmpty(initialStorePath) && Directory.Exists(initialStorePath))
                            {
                                saveFileDialog.InitialDirectory = initialStorePath;
                            }

                            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                            {
                                using (new WaitCursor(this))
                                {
                                    string filePath = saveFileDialog.FileName;
                                    SybeNix.Main.Helper.Progress.BackgroundWorkerLongProgressGuiParameters param = new SybeNix.Main.Helper.Progress.BackgroundWorkerLongProgressGuiParameters();
                                    param.Worker = (workerSender, workerArgs) =>
                                    {
                                        int id = ConvertHelper.ToInt32(e.CommandParameters["id"]);
                                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan testPlan = project.TestPlanManager.GetTestPlanByID(id);

                                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.ProjectProgressExcelExporter excelProgressExporter = new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.ProjectProgressExcelExporter(project);
                                        excelProgressExporter.ExportTestPlanProgressToFile(testPlan, filePath);
                                    };

                                    using (new SybeNix.Main.Helper.Progress.BackgroundWorkerLongProgressGui(param))
                                    {
                                    }

                                    if (File.Exists(saveFileDialog.FileName))
                                    {
                                        AppHost.MainHost.Current.ShellExecute(saveFileDialog.FileName);
                                    }
                                }
                            }
                        }
                    }));
                    break;

                default:
                    // An unrecognised command name is only logged as a warning. Nothing is thrown
                    // and nothing else happens apart from the UpdateUI call already made.
                    LogCentral.Current.Warn("Unknown application command from browser: '{0}'.", e.CommandName);
                    break;
            }
        }

        /// <summary>
        /// Shows the About box modally with the main form as owner, and disposes it when it closes.
        /// </summary>
        private void infoToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (AboutForm aboutForm = new AboutForm())
            {
                aboutForm.ShowDialog(this);
            }
        }

        private void mainForm_Load(object sender, EventArgs e)
        {
            // All load work, including the Idle subscription, is skipped in design mode.
            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                // The restore options switch off ratio preservation and automatic position and
                // size correction, and suggest a zoom of 95 percent.
                var restoreInformation = new RestoreInformation()
                {
                    RespectWindowRatio = false,
                    SuggestZoomPercent = 95,
                    AutoCorrectPositionAndSize = false
                };
                // The result is kept so the code can tell below whether the saved state actually
                // moved the window.
                var restoreResult = WinFormsPersistanceHelper.RestoreState(this, restoreInformation);

                this.myMainFormBarAndDockingController1.Apply(this.Font);

                Helper.Base.ExtendedFormBase.RestoreState(this.mainFormSplitContainer);

                // A window that was not repositioned from saved state is centred on the screen
                // instead, so a first start or missing state still gives a sensible position.
                if (!restoreResult.DidMoveForm)
                {
                    CenterToScreen();
                }

                UpdateUI();
                this.InitiallyFillLists();

                this.updateFilterLabel();

                // The Idle handler is subscribed only here, once per load. From then on it runs
                // each time the message loop becomes idle.
                Application.Idle += this.application_Idle;

                // Logs the window handle as eight hexadecimal digits. Reading Handle here requires
                // the handle to exist, which holds during Load.
                LogCentral.Current.Info("Main Form Handle is 0x{0:X8}.", this.Handle.ToInt64());
            }
        }

        private void application_Idle(object sender, EventArgs e)
        {
            // The two labels are kept mutually exclusive. When the thread pool is idle the
            // background label is hidden (Never) and the info label is shown (Always); when work
            // is pending it is the other way round.
            this.backgroundStateToolStripLabel.Visibility = ThreadPoolManager.Instance.IsIdle ? BarItemVisibility.Never : BarItemVisibility.Always;
            this.mainStatusStripInfoLabel.Visibility = (this.backgroundStateToolStripLabel.Visibility == BarItemVisibility.Never) ? BarItemVisibility.Always : BarItemVisibility.Never;
        }

        /// <summary>
        /// Resolves the current user for a project that is being opened. The first method that
        /// yields a user returns, and only when none does is the interactive login dialog shown.
        /// </summary>
        private void currentProject_CheckOpen(object sender, ProjectCheckOpenEventArgs e)
        {
            // This runs blocking on the UI thread, so the code that raised CheckOpen does not
            // continue until the whole user-resolution chain has finished, including any dialog.
            this.InvokeBlockingOnUiThread(() =>
                {
                    // The sender is cast to Project, so this handler expects to be raised by the
                    // project being opened.
                    Project currentProject = (Project)sender;
                    var mainHost = AppHost.MainHost.Current;

                    // The upgrade check runs before user resolution, whether or not a user is
                    // already logged in.
                    checkUpgradeAllProjects(currentProject);

                    // The null-conditional makes a missing user and a user with an empty SamName
                    // both count as not logged in. If a user with a SamName is already set,
                    // nothing below runs.
                    if (string.IsNullOrEmpty(mainHost.CurrentUser?.SamName))
                    {
                        // check if we have a token passed via command line (server network class, and token passed from there)
                        var appCommandLineInfo = new SybeNixCommandLineInfo(mainHost);
                        // A user name on the command line takes priority over every other method.
                        // If that login fails, an exception is thrown rather than falling back to
                        // the other methods.
                        if (!string.IsNullOrEmpty(appCommandLineInfo.UserName))
                        {
                            if (!ProjectLogInUiController.LogInFromCommandLine(currentProject, appCommandLineInfo.UserName, appCommandLineInfo.Password))
                            {
                                throw new ApplicationException(Properties.Resources.SR_MainForm_CurrentProjectCheckOpen_InvalidPasswordPassedOnTheCommandLine);
                            }
                        }
                        else
                        {
                            // The token path only applies when no user name was passed on the
                            // command line. A missing URL info or empty token skips straight to
                            // the one-time login check.
                            var objectViaUrlInfo = appCommandLineInfo.GetObjectViaUrlInfo();
                            if (!string.IsNullOrEmpty(objectViaUrlInfo?.ServerToken))
                            {
                                LogCentral.Current.Info("Trying to get user from server via token.");
                                // Asks the server backend, through its GenericAction method, to
                                // resolve the token. The request uses the action
                                // "LookupWindowsOpenToken" with the token as its only value.
                                var genericActionOutput = ServerBackendCallerUiHelper.CallServerBackendService(new ServerBackendCallerUiJsonInformation<GenericActionInfoModel, GenericActionResultModel>()
                                {
                                    CallKind = ServerBackendCallKind.ShowProgressDialogIfApplicable,
                                    MethodName = "GenericAction",
                                    InputModel = new GenericActionInfoModel()
                                    {
                                        Action = "LookupWindowsOpenToken",
                                        Values = new Dictionary<string, string>()
                                        {
                                            { "Token", objectViaUrlInfo.ServerToken }
                                        }
                                    },
                                });
                                if (genericActionOutput.IsSuccess)
                                {
                                    // On success the server's "UserID" value is converted to an
                                    // int and looked up in this project's user manager.
                                    int userId = ConvertHelper.ToInt32(genericActionOutput.Values["UserID"]);
                                    LogCentral.Current.Info($"Returned user ID '{userId}'.");
                                    User user = currentProject.UserManager.GetUserByID(userId);

                                    // The user must exist and be active. In every other case the
                                    // outcome is only logged and resolution continues with the
                                    // next method.
                                    if (!user.IsNullOrEmpty() && user.IsActive)
                                    {
                                        mainHost.SetCurrentUser(user);
                                        return;
                                    }
                                    else
                                    {
                                        LogCentral.Current.Info($"User not found or not active for user ID '{userId}'.");
                                    }
                                }
                                else
                                {
                                    // A failed server call is not treated as fatal. The error
                                    // message is logged and resolution falls through to the next
                                    // method.
                                    LogCentral.Current.Info("Server lookup of token failed with error message '" + genericActionOutput.ErrorMessage + "'.");
                                }
                            }

                            // A one-time SAM name set from outside takes precedence over auto and
                            // implicit login.
                            if (!string.IsNullOrWhiteSpace(this.OneTimeLoginUserSamName))
                            {
                                // LogIn is all we need (password was already checked)
                                mainHost.SetCurrentUser(currentProject.UserManager.GetUserBySamName(this.OneTimeLoginUserSamName));
                                // Cleared right after use, so the one-time name applies to a
                                // single project open only.
                                this.OneTimeLoginUserSamName = null;
                                return;
                            }

                            // check auto login (not really for showing a UI)
                            if (currentProject.Settings.IsUserManagementDisabled)
                            {
                                // Auto-login is tried only when user management is disabled in the
                                // project settings. The configured AutoLoginUserName decides which
                                // user is used.
                                try
                                {
                                    User user = currentProject.UserManager.GetUserBySamName(currentProject.Settings.AutoLoginUserName);
                                    if (!user.IsNullOrEmpty() && user.IsActive)
                                    {
                                        mainHost.SetCurrentUser(user);
                                        return;
                                    }
                                    else
                                    {
                                        // A missing or inactive auto-login user turns the disabled
                                        // flag off and throws. The catch below logs that, so the
                                        // flow moves on to the normal login dialog instead of
                                        // failing the open.
                                        currentProject.Settings.IsUserManagementDisabled = false;
                                        throw new ApplicationException(string.Format(Properties.Resources.SR_MainForm_CurrentProjectCheckOpen_UserWasDeletedOrDeactivated, currentProject.Settings.AutoLoginUserName));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any exception from the auto-login lookup, not only the one
                                    // thrown above, is logged and ignored.
                                    LogCentral.Current.LogError("Auto login failed. Ignoring and continuing with normal login.", ex);
                                }
                            }
                            else
                            {
                                // Try implicit login via Windows Login Name
                                foreach (var samNameForImplicitLoginCheck in UserController.GetSamNamesForImplicitLoginCheck())
                                {
                                    var userDirectly = currentProject.UserManager.GetUserBySamName(samNameForImplicitLoginCheck);
                                    if (!userDirectly.IsNullOrEmpty() && userDirectly != null && userDirectly.IsActive && userDirectly.AllowImplicitWindowsUserLogin)
                                    {
                                        mainHost.SetCurrentUser(userDirectly);
                                        return;
                                    }
                                }

                                // cookie based login for Single Sign On via BrowserExtension
                                if (ProjectLogInUiController.CheckAutoLogIn(currentProject))
                                {
                                    return;
                                }
                            }

                            // normal Login
                            SplashScreenController.HideSplashScreen();
                            ProjectLogInUiController.DoLogIn(this, currentProject);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Set from outside MainForm and readable only within it. CheckOpen consumes it once and
        /// then clears it to null.
        /// </summary>
        internal string OneTimeLoginUserSamName { private get; set; }

        internal bool OneIgnoreBackup { private get; set; }
    }
}
