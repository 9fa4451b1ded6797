/*
 * Main window of the application: it builds the ribbon, status bar and project tree, and reacts to
 * menu, keyboard, link and window-message input. The constructor wires the form into shared static
 * services: the host, the command routing engine, the logging link event and the app-command
 * event. UpdateUI recomputes which ribbon items are enabled or visible from the current project
 * and user, and from what the routing engine reports for edit and test-run commands. The routing
 * engine reaches this form through the IUICommandRoutingTarget members. MRU clicks close the open
 * project and load the picked one. Vector icons replace the raster images once the designer has
 * built the controls.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Repository;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.General.Base;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomSplitContainer;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Backup;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.EmbeddedBrowser.AppCommand;
using SybeNix.Main.Main.LeftTree;
using SybeNix.Main.Main.Ribbons;
using SybeNix.Main.Main.Ribbons.Helper;
using SybeNix.Main.Main.RightArea.Main;
using SybeNix.Main.Updating.Program;
using SybeNix.Main.WebAccess.BackendContracts;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.Main
{
    /// <summary>
    /// The main GUI of the application.
    /// It allows for both test-case design and execution.
    /// </summary>
    public partial class MainForm : RibbonFormBase, IUICommandRoutingTarget
    {
        /// <summary>
        /// Windows message id of WM_QUIT; WndProc compares every incoming message against it.
        /// </summary>
        private const int WmQuit = 0x0012;

        public MainForm()
        {
            // The host and the static subscriptions below are only set up at run time, never when
            // the form is opened in the designer.
            if (!DesignModeHelper.IsDesignMode)
            {
                // Assigned before InitializeComponent so the host is already in place while the
                // designer-created components are being built.
                DevExpressRibbonFormBase.InternalHost = MainHost.Current;
            }
            InitializeComponent();
            // Must follow InitializeComponent, because setActionIcon reads the ribbon's pages and
            // groups, which only exist once the designer code has run.
            applyModernActionIcons();

            // ReSharper disable RedundantBoolCompare
            if (!DesignModeHelper.IsDesignMode)

            {
                // Takes the count of the links the designer placed in the user tools submenu
                // before initializeUserToolsMenu runs; the field is readonly, so the constructor
                // is the only place it can be set.
                _nonUserToolMenuItemCount = userToolsBarSubMenuItem.ItemLinks.Count;

                initializeUserToolsMenu(true);
                LoggingRichEditControl.GlobalLinkClickedEx += new LinkClickedExHandler(loggingControl_GlobalLinkClickedEx);
                MainAppCommandCentral.StaticAppCommand += extendedWebBrowserControl_StaticAppCommand;

                // Once registered, the engine can call CheckCommandEnabled and ExecuteCommand on
                // this form and uses it as a target for routed commands.
                UICommandRoutingEngine.Current.AddTarget(this);

                // The MRU controller fills openProjectsDropDownItem and calls
                // mruMenu_ProjectClicked when an entry is picked.
                _mruMenu = new MainFormMruController(
                openProjectsDropDownItem,
                new MainFormMruMenuClickedEventHandler(mruMenu_ProjectClicked),
                1,
                2);

                ribbon.SelectedPage = startRibbonPage;
                // The caption holds a {VERSION} placeholder that is replaced with the major
                // version only; for example, with major version 7 the text "X {VERSION}" becomes
                // "X 7".
                Text = Text.Replace("{VERSION}", AppVersionInfo.VersionMajor.ToString());
                ribbon.ApplicationCaption = ribbon.ApplicationCaption.Replace("{VERSION}", AppVersionInfo.VersionMajor.ToString());
            }
            // ReSharper restore RedundantBoolCompare
        }

        /// <summary>
        /// Returns the form itself, typed as Form.
        /// </summary>
        public Form Self { get { return this; } }

        /// <summary>
        /// Set once in the constructor and used to remove entries whose files no longer exist.
        /// </summary>
        private readonly MainFormMruController _mruMenu;

        /// <summary>
        ///   Indicates if we have received a Close() via WM_QUIT WndProc message
        /// </summary>
        public bool WMQuit { get; private set; }

        /// <summary>
        ///   Text of the status label in our main status bar at the bottom
        /// </summary>
        public String StatusBarMainText
        {
            // Set-only: the text goes through the rules below before it becomes the caption of the
            // status label.
            set
            {
                // Null or empty clears the label.
                if (string.IsNullOrEmpty(value))
                {
                    mainStatusStripInfoLabel.Caption = string.Empty;
                }
                else
                {
                    var statusText = value.Trim();
                    // Only the comparison copy is stripped of dots and lowercased; the shown text
                    // keeps its case and dots. For example, "Ready..." becomes "ready" for the
                    // check and is hidden, while " Loading project " is shown as "Loading
                    // project".
                    var textForComparison = statusText.Trim('.').ToLowerInvariant();
                    bool hideStatusText = textForComparison == "bereit" || textForComparison == "ready" ||
                                          textForComparison == "fertig" || textForComparison == "finish";

                    // Idle messages and texts starting with one of these link prefixes are blanked
                    // instead of being shown.
                    if (hideStatusText ||
                        textForComparison.StartsWith("ztmapp:") ||
                        textForComparison.StartsWith("ztmapp://") ||
                        textForComparison.StartsWith("http://ztmapp/"))
                    {
                        statusText = String.Empty;
                    }

                    mainStatusStripInfoLabel.Caption = statusText;
                }
            }
        }

        /// <summary>
        /// Exposes the designer's tree control; UpdateUI uses its navigation state for the back and
        /// forward buttons.
        /// </summary>
        public MainTreeControlNew MainTree { get { return mainTreeControl; } }

        #region Persisted settings
        /// <summary>
        /// gets or sets if we've ever loaded a project on this system.
        /// </summary>
        private static bool hasEverLoadedAProject
        {
            // Read from the persisted store under the key "HasEverLoadedAProject"; false is passed
            // as the fallback for when the stored value is missing or can't be converted.
            get { return ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("HasEverLoadedAProject"), false); }
            set { PersistanceHelper.SaveValue("HasEverLoadedAProject", value); }
        }
        #endregion

        #region UpdateUI

        /// <summary>
        /// Recomputes the state of the ribbon items. CheckCommandEnabled also calls it, so it runs
        /// whenever the engine asks this form about project settings or user management.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();

            updateButtonVisbilities();

            var mainInstance = MainHost.Current;
            var project = mainInstance.CurrentProject;
            var user = mainInstance.CurrentUser;
            // A new rights controller is built on every call from the current project and user, so
            // the results always follow the latest login and project.
            var userActivityController = new ProjectUserActionsController(project, user);

            // ***********
            // Main window buttons
            // ***********

            // project settings
            attributeStylesToolStripMenuItem.SetVisible(userActivityController.CanEditAttributeStyles());
            testvariantsToolStripMenuItem.SetVisible(userActivityController.CanEditVariants());
            buttonQuickStyles.SetVisible(userActivityController.CanEditQuickStyles());
            userManagementToolStripMenuItem.SetVisible(userActivityController.CanEditUserManagement());
            // An empty user tools submenu is hidden; this item, like a few below, goes through
            // SetVisibleIfAlreadyVisible rather than SetVisible.
            userToolsBarSubMenuItem.SetVisibleIfAlreadyVisible(userToolsBarSubMenuItem.ItemLinks.Count > 0);

            // ***********
            // Main window ribbonbar
            // ***********

            // project
            closeCurrentProjectToolStripMenuItem.Enabled = userActivityController.CanCloseProject();

            // edit
            refreshAllToolStripMenuItem.Enabled = userActivityController.CanRefreshProject();
            // Enabled flags are set on every call, both to true and to false, so a later call
            // fully replaces an earlier state.
            filterToolStripDropDownButton.Enabled = (userActivityController.CanFilter());
            findToolStripMenuItem.Enabled = userActivityController.CanSearch();
            buttonFindTestCases.Enabled = userActivityController.CanSearch();
            projectSettingsToolStripMenuItem.Enabled = userActivityController.CanEditProjectSettings();
            userManagementToolStripMenuItem.Enabled = userActivityController.CanEditUserManagement();
            attributeStylesToolStripMenuItem.Enabled = userActivityController.CanEditAttributeStyles();
            testvariantsToolStripMenuItem.Enabled = userActivityController.CanEditVariants();
            buttonQuickStyles.Enabled = userActivityController.CanEditQuickStyles();
            inviteWebAccessUsersButton.SetVisibleIfAlreadyVisible(userActivityController.CanInviteWebAccessUsers());
            buttonOpenProjectInWeb.SetVisibleIfAlreadyVisible(userActivityController.CanOpenProjectInWeb());
            SendEMailButton.Enabled = userActivityController.CanSendEMail();
            cannedExternalToolsButton.SetVisibleIfAlreadyVisible(userActivityController.CanEditCannedExternalTools());

            // settings
            myPersonalProjectSettingsToolStripMenuItem.Enabled = userActivityController.CanPersonalSettings();
            optionsToolStripMenuItem.Enabled = userActivityController.CanOptions();
            buttonCreateBackup.Enabled = userActivityController.CanCreateBackup();
            buttonRestoreBackup.Enabled = userActivityController.CanRestoreBackup();
            configureBackupToolStripMenuItem.Enabled = userActivityController.CanConfigureBackup();

            // *** test runs ***
            backToolStripButton.Enabled = MainTree.TreeView.CanNavigateBackward;
            forwardToolStripButton.Enabled = MainTree.TreeView.CanNavigateForward;
            // These items ask the routing engine, which polls its registered targets. This form
            // returns ContinueRouting for all of these commands, so another target has to decide.
            startTestToolStripMenuItem.Enabled = UICommandRoutingEngine.Current.IsCommandEnabled(AppCommandTypes.StartTestRun);
            continueTestToolStripButton.Enabled = UICommandRoutingEngine.Current.IsCommandEnabled(AppCommandTypes.ContinueTestRun);

            editToolStripMenuItem1.Enabled = UICommandRoutingEngine.Current.IsCommandEnabled(AppCommandTypes.Properties);
            cutToolStripMenuItem.Enabled = UICommandRoutingEngine.Current.IsCommandEnabled(AppCommandTypes.Cut);
            copyToolStripMenuItem.Enabled = UICommandRoutingEngine.Current.IsCommandEnabled(AppCommandTypes.Copy);
            pasteToolStripMenuItem.Enabled = UICommandRoutingEngine.Current.IsCommandEnabled(AppCommandTypes.Paste);
            deleteToolStripMenuItem.Enabled = UICommandRoutingEngine.Current.IsCommandEnabled(AppCommandTypes.Delete);

            // ***********
            // Update check
            // ***********
            if (buttonCheckForUpdates.IsVisible() && !project.IsLoaded)
            {
                buttonCheckForUpdates.SetVisible(false);
            }
        }

        #endregion

        #region IUICommandRoutingTarget

        /// <summary>
        /// Answers the engine's enabled query for two commands by reading the state of the matching
        /// menu item; ContinueRouting passes every other command to the next target.
        /// </summary>
        UICommandResultInformation IUICommandRoutingTarget.CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
        {
            if (command == AppCommandTypes.ProjectSettings)
            {
                // UpdateUI runs first so the item's Enabled and visibility reflect the current
                // project and user rather than the state from the last refresh.
                UpdateUI();
                // The command is enabled only if the item is both enabled and visible; an item
                // hidden for lack of rights reports false even when its Enabled flag is true.
                isEnabled = projectSettingsToolStripMenuItem.Enabled && projectSettingsToolStripMenuItem.IsVisible();
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.UserManagement)
            {
                UpdateUI();
                isEnabled = userManagementToolStripMenuItem.Enabled && userManagementToolStripMenuItem.IsVisible();
                return UICommandResultInformation.WasProcessed;
            }
            return UICommandResultInformation.ContinueRouting;
        }

        /// <summary>
        /// Runs routed commands. Most of them are delegated to the same code the ribbon buttons
        /// use, then WasProcessed stops the routing so no other target runs the command as well.
        /// </summary>
        UICommandResultInformation IUICommandRoutingTarget.ExecuteCommand(UICommand command, UICommandEventArgs args)
        {
            if (command == AppCommandTypes.ProjectSettings)
            {
                // PerformClick runs the menu item's own click handler, so the routed command and a
                // mouse click behave the same.
                projectSettingsToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.UserManagement)
            {
                userManagementToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.CreateBackup)
            {
                BackupUIController.CreateBackup(this);
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.RestoreBackup)
            {
                // LoadProject is passed in so the backup controller can load the restored project
                // through this form.
                BackupUIController.RestoreBackup(this, new NeedLoadProjectDelegate(LoadProject));
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.ConfigureBackup)
            {
                BackupUIController.ConfigureBackups(this);
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.CheckUpdates)
            {
                new ProgramUpdateChecker().CoreCheckForUpdates(false);
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.EditCannedExternalTools)
            {
                cannedExternalToolsButton.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.RefreshReviewDisplay)
            {
                // The workbook node shows the count of the user's due reviews, whatever the tree's selection.
                TreeReviewHelper.SetReviewCountToWorkbookTreeNode();
                // ContinueRouting is returned on purpose, so other targets can also react to this
                // command after the workbook node is refreshed.
                return UICommandResultInformation.ContinueRouting;
            }

            return UICommandResultInformation.ContinueRouting;
        }

        /// <summary>
        /// The engine is given the form itself as the control to observe.
        /// </summary>
        Control IUICommandRoutingTarget.ObservableControl { get { return this; } }

        #endregion
        #region Menu actions

        /// <summary>
        /// Every dialog key first passes through handleGlobalKeys; the base call still follows, so
        /// the key is not swallowed by this step.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            handleGlobalKeys(keyData);

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Opens a project picked from the MRU list. If the file still exists, the current project
        /// is closed before the new one is loaded; otherwise the user is warned and the entry is
        /// dropped from the list.
        /// </summary>
        void mruMenu_ProjectClicked(object sender, MainFormMruMenuClickedEventArgs e)
        {
            if (e.Path.Exists)
            {
                // The current project is closed first so that the one being loaded replaces it.
                CloseProjectIntelligent(new AsynchronousCancelTimeOutWrapper(AsynchronousCancelTimeOutWrapper.Normal), true);
                LoadProject(e.Path, false);
            }
            else
            {
                // The warning box closes itself after the default countdown and shows the
                // countdown to the user.
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Caption = AppVersionInfo.AppName,
                    Text = Properties.Resources.SR_MainForm_mruMenuClicked_NotFoundAndWillBeRemovedFromTheList,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Warning,
                    CloseCountDown = MyMessageBoxInformation.DefaultCloseCountDown,
                    VisualCloseCountDown = true
                });
                // Removed after the message box returns, so the entry only disappears once the
                // user has been told.
                _mruMenu.RemoveFile(e.Path);
            }

            // Runs in both branches, since either a project change or a shorter MRU list can
            // change which items are enabled.
            UpdateUI();
        }
        #endregion

        #region WMQuit
        /// <summary>
        /// Only records that WM_QUIT arrived; every message, including that one, is still handled
        /// by the base class.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            #region WM_QUIT
            if (m.Msg == WmQuit)
            {
                // Set here and not reset anywhere in this class, so once a WM_QUIT has arrived the
                // flag stays true for the rest of the form's life.
                WMQuit = true;
            }
            #endregion
            base.WndProc(ref m);
        }
        #endregion

        #region browser controls

        /// <summary>
        /// Handles link clicks from every logging rich-edit control, because the event is static.
        /// </summary>
        void loggingControl_GlobalLinkClickedEx(object sender, LinkClickedExEventArgs args)
        {
            // The link's URL is used if present; otherwise its visible text is used. For example,
            // a link with an empty URL and the text "report.txt" opens "report.txt". When both are
            // empty, nothing is opened.
            var linkTargetToOpen = string.IsNullOrEmpty(args.LinkUrl) ? args.LinkText : args.LinkUrl;
            if (!string.IsNullOrEmpty(linkTargetToOpen))
            {
                MainHost.Current.ShellExecute(linkTargetToOpen);
            }
        }

        #endregion

        private UpdatePresentCheckResult _updateResult;
        private UpdatePresentCheckResult _postPonedUpdateAvailableResult;
        private bool? _postponedForceDialog;

        private int _closeRequestCount = 0;

        /// <summary>
        /// Number of designer-placed links in the user tools submenu, taken in the constructor
        /// before any user tools were added.
        /// </summary>
        private readonly int _nonUserToolMenuItemCount;
        private bool _everInitializedUserToolsMenu;

        #region Controls

        /// <summary>
        /// The fields in this region are the designer-created controls; InitializeComponent assigns
        /// them, so they are only usable after that call.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private MyRibbonControl ribbon;
        private RibbonPage startRibbonPage;
        private RibbonPageGroup projectRibbonPageGroup;
        private RibbonStatusBar statusStrip1;
        private MyPanelControl clientPanel;
        private MySimpleSplitContainerControl mainFormSplitContainer;
        private MainAreaControl mainAreaControl;
        private BarButtonItem openProjectToolStripMenuItem;
        private BarButtonItem buttonCreateNewProject;
        private BarButtonItem closeCurrentProjectToolStripMenuItem;
        private RibbonPageGroup ribbonPageGroup2;
        private RibbonPageGroup ribbonPageGroup3;
        private RibbonPageGroup ribbonPageGroup4;
        private RibbonPage manageRibbonPage;
        private RibbonPageGroup ribbonPageGroup6;
        private RibbonPageGroup applicationSettingsRibbonPageGroup;
        private BarButtonItem attributeStylesToolStripMenuItem;
        private BarButtonItem testvariantsToolStripMenuItem;
        private BarButtonItem userManagementToolStripMenuItem;
        private BarButtonItem myPersonalProjectSettingsToolStripMenuItem;
        private BarButtonItem projectSettingsToolStripMenuItem;
        private BarButtonItem editToolStripMenuItem1;
        private BarButtonItem cutToolStripMenuItem;
        private BarButtonItem copyToolStripMenuItem;
        private BarButtonItem pasteToolStripMenuItem;
        private BarButtonItem deleteToolStripMenuItem;
        private BarButtonItem findToolStripMenuItem;
        private BarButtonItem refreshAllToolStripMenuItem;
        private BarButtonItem optionsToolStripMenuItem;
        private BarButtonItem showStartupCenterToolStripMenuItem;
        private BarButtonItem showCachingStatisticsToolStripMenuItem;
        private BarButtonItem licensingToolStripMenuItem;
        private BarButtonItem backToolStripButton;
        private BarButtonItem forwardToolStripButton;
        private BarButtonItem startTestToolStripMenuItem;
        private BarButtonItem continueTestToolStripButton;
        private BarButtonItem onlineManualToolStripButton;
        private RibbonPageGroup ribbonPageGroup5;
        private BarButtonItem remoteSupportToolStripMenuItem;
        private RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private BarStaticItem backgroundStateToolStripLabel;
        private BarStaticItem mainStatusStripInfoLabel;
        private BarStaticItem loggedInUserToolStripStatusLabel;
        private BarButtonItem infoToolStripMenuItem;
        private System.Windows.Forms.Timer keepAliveTimer;
        private BarButtonItem barButtonItem1;
        private BarButtonItem barButtonItem2;
        private BarButtonItem barButtonItem3;
        private BarButtonItem barButtonItem4;
        private BarSubItem userToolsBarSubMenuItem;
        private BarSubItem filterToolStripDropDownButton;
        private BarButtonItem removeFilterToolStripMenuItem;
        private BarButtonItem inviteWebAccessUsersButton;
        private MainTreeControlNew mainTreeControl;
        private BarButtonItem buttonStartReportDesigner;
        private BarStaticItem warningStaticLabel;
        private BarButtonItem SendEMailButton;
        private BarStaticItem betaStaticLabel;
        private BarSubItem openProjectsDropDownItem;
        private BarButtonItem buttonClearMruList;
        private BarSubItem buttonClipboard;
        private MyMainFormBarAndDockingController myMainFormBarAndDockingController1;
        private BarButtonItem buttonQuickStyles;
        private BarButtonItem buttonUpdateAvailable;
        private RibbonPageGroup updateAvailablePageGroup;
        private BarSubItem buttonBackup;
        private BarButtonItem buttonCreateBackup;
        private BarButtonItem buttonRestoreBackup;
        private BarButtonItem configureBackupToolStripMenuItem;
        private BarButtonItem buttonCheckForUpdates;
        private RibbonPage helpRibbonPage;
        private RibbonPageGroup ribbonPageGroup1;
        private BarButtonItem cannedExternalToolsButton;
        private BarSubItem findSubMenu;
        private BarButtonItem buttonFindTestCases;
        private BarButtonItem buttonOpenProjectInWeb;
        private BarButtonItem buttonOpenServerAdministration;
        private BarButtonItem buttonOpenSystemHealth;

        #endregion

        /// <summary>
        /// Gives every listed item a vector icon chosen by name. Some names are used for more than
        /// one item, for example "folder_open" for both the open button and the MRU dropdown.
        /// </summary>
        private void applyModernActionIcons()
        {
            setActionIcon(openProjectToolStripMenuItem, "folder_open");
            setActionIcon(buttonCreateNewProject, "window_star");
            setActionIcon(closeCurrentProjectToolStripMenuItem, "window_close");
            setActionIcon(attributeStylesToolStripMenuItem, "painters_palette");
            setActionIcon(testvariantsToolStripMenuItem, "objects_transform");
            setActionIcon(userManagementToolStripMenuItem, "users");
            setActionIcon(myPersonalProjectSettingsToolStripMenuItem, "user");
            setActionIcon(projectSettingsToolStripMenuItem, "document_gear");
            setActionIcon(editToolStripMenuItem1, "edit");
            setActionIcon(cutToolStripMenuItem, "cut");
            setActionIcon(copyToolStripMenuItem, "copy");
            setActionIcon(pasteToolStripMenuItem, "clipboard_paste");
            setActionIcon(deleteToolStripMenuItem, "delete");
            setActionIcon(refreshAllToolStripMenuItem, "refresh");
            setActionIcon(optionsToolStripMenuItem, "gearwheels");
            setActionIcon(showStartupCenterToolStripMenuItem, "home");
            setActionIcon(showCachingStatisticsToolStripMenuItem, "chart_area");
            setActionIcon(licensingToolStripMenuItem, "key");
            setActionIcon(backToolStripButton, "navigate_left");
            setActionIcon(forwardToolStripButton, "navigate_right");
            setActionIcon(startTestToolStripMenuItem, "media_play");
            setActionIcon(continueTestToolStripButton, "media_step_forward");
            setActionIcon(onlineManualToolStripButton, "book_open");
            setActionIcon(remoteSupportToolStripMenuItem, "user_headset");
            setActionIcon(infoToolStripMenuItem, "information");
            setActionIcon(backgroundStateToolStripLabel, "gearwheel");
            setActionIcon(loggedInUserToolStripStatusLabel, "user");
            setActionIcon(warningStaticLabel, "sign_warning");
            setActionIcon(betaStaticLabel, "test_card");
            setActionIcon(userToolsBarSubMenuItem, "tools");
            setActionIcon(filterToolStripDropDownButton, "funnel");
            setActionIcon(removeFilterToolStripMenuItem, "navigate_cross");
            setActionIcon(barButtonItem1, "navigate_cross");
            setActionIcon(inviteWebAccessUsersButton, "user_message");
            setActionIcon(buttonStartReportDesigner, "document_chart");
            setActionIcon(SendEMailButton, "mail");
            setActionIcon(openProjectsDropDownItem, "folder_open");
            setActionIcon(buttonClipboard, "clipboard");
            setActionIcon(buttonQuickStyles, "painters_palette_brush");
            setActionIcon(buttonUpdateAvailable, "cloud_download");
            setActionIcon(buttonBackup, "data_floppy_disk");
            setActionIcon(buttonCheckForUpdates, "cloud_refresh");
            setActionIcon(cannedExternalToolsButton, "toolbox");
            setActionIcon(findSubMenu, "magnifying_glass");
            setActionIcon(buttonOpenProjectInWeb, "window_earth");
            setActionIcon(buttonOpenServerAdministration, "server_cloud");
            setActionIcon(buttonOpenSystemHealth, "heartbeat");
        }

        /// <summary>
        /// Replaces an item's raster images with a vector icon whose variant depends on where the
        /// item is placed in the ribbon.
        /// </summary>
        private void setActionIcon(BarItem item, string iconName)
        {
            // Both raster images are cleared so the SVG is the only image left on the item.
            item.ImageOptions.Image = null;
            item.ImageOptions.LargeImage = null;
            // True when any group on any ribbon page holds a link to this exact item. Items linked
            // only elsewhere, for example in the status bar or only inside a submenu, get the
            // other variant. The check runs once, in the constructor, so a link added to a group
            // later doesn't change the icon.
            var useWhiteIconAndAcceptButton = ribbon.Pages.Cast<RibbonPage>().SelectMany(page => page.Groups.Cast<RibbonPageGroup>()).Any(group => group.ItemLinks.Cast<BarItemLink>().Any(link => link.Item == item));
            // The chosen variant comes from the icon name and the placement flag computed just
            // above.
            item.ImageOptions.SvgImage = ModernActionIcons.Vector(iconName, useWhiteIconAndAcceptButton);
            // Sets the colorization mode to Default for every item, whichever variant was chosen.
            item.ImageOptions.SvgImageColorizationMode = SvgImageColorizationMode.Default;
        }

    }
}
