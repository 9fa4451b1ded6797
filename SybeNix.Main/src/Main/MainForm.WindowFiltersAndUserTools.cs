/*
 * Implements the main window's keyboard shortcuts, its font and on-screen placement upkeep, the
 * tree filter drop-down, ribbon visibility from GUI settings, and the per-project user tools
 * sub-menu. The font, handle, DPI and size overrides lead into applyMainWindowFont and
 * clampMainWindowToWorkingArea, so these changes also re-fit the window to its screen once its
 * controls exist. The filter drop-down is rebuilt lazily: clearFilterDropDownMenu trims it back to
 * its first link, and the next opening fills it again from the current project's filters and marks
 * the active one. Filter changes go through MainTree.TreeView and the current user's project
 * settings, and updateFilterLabel then refreshes the caption. The tools sub-menu keeps a fixed
 * block of links at its end and inserts the project's user tools in front of it; each tool runs
 * either through the shell or as a local bridge process request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ExtendedControlsLibrary.Skinning.CustomSplitContainer;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.AppVersion;
using SybeNix.LocalBridge.Execution;
using SybeNix.LocalBridge.Protocol;
using SybeNix.LocalBridge.Policy;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Main.LeftTree;
using SybeNix.Main.Main.Ribbons;
using SybeNix.Main.Main.Ribbons.Helper;
using SybeNix.Main.Main.RightArea.Main;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Project.Exporting;
using SybeNix.Main.Project.Settings;
using SybeNix.Main.Properties;
using SybeNix.Main.ServerBackend;
using SybeNix.Runtime.Code.BusinessLogic.Administration;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.Main
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    /// <summary>
    /// The main form of the application.
    /// </summary>
    public partial class MainForm : RibbonFormBase, IUICommandRoutingTarget
    {
        #region Window Code

        /// <summary>
        /// Handle form level key strokes in preview mode
        /// </summary>
        private void handleGlobalKeys(Keys keyData)
        {
            // Each shortcut calls UpdateUI before acting; keys not listed here are ignored.
            switch (keyData)
            {
                case Keys.Control | Keys.Shift | Keys.P:
                    UpdateUI();

                    Project? project = MainHost.Current.CurrentProject;
                    if (project is not null && project.IsLoaded)
                    {
                        // Opens the loaded project's base folder through the shell;
                        // UseShellExecute lets the shell open a folder path, where Process.Start
                        // would otherwise try to run the path as an executable and fail.
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = project.BaseFolderPath.FullName,
                            UseShellExecute = true,
                        });
                    }

                    return;
                case Keys.Control | Keys.Shift | Keys.R:
                    UpdateUI();

                    // The shortcut does no more than the ribbon button would: if the button is
                    // disabled, nothing happens.
                    if (buttonStartReportDesigner.Enabled)
                    {
                        buttonStartReportDesigner.PerformClick();
                    }
                    return;
                // D1 is the 1 key on the main row, so this is Ctrl+Shift+1; the export wizard is
                // shown modally over this form and disposed when it closes.
                case Keys.Control | Keys.Shift | Keys.D1:
                    UpdateUI();

                    using (var form = new ExportProjectWizardForm())
                    {
                        form.ShowDialog(this);
                    }
                    return;
            }
        }

        /// <summary>
        /// Font changes, handle creation and DPI changes all copy the form's font to the split
        /// container, tree, main area and bar controller; the base handler runs first so its own
        /// processing is done before the font is copied.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            applyMainWindowFont();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            applyMainWindowFont();
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            applyMainWindowFont();
        }

        /// <summary>
        /// Any resize is re-checked, including one made by clampMainWindowToWorkingArea itself;
        /// that nested pass finds the size already within bounds and sets nothing, so it does not
        /// loop.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            clampMainWindowToWorkingArea();
        }

        private void applyMainWindowFont()
        {
            // Returns while any of the three controls is still null, as when these overrides fire
            // before the controls are created.
            if (mainFormSplitContainer is null || mainTreeControl is null || mainAreaControl is null)
                return;

            mainFormSplitContainer.SplitterWidth = 1;
            mainFormSplitContainer.Font = Font;
            mainTreeControl.Font = Font;
            mainAreaControl.Font = Font;
            myMainFormBarAndDockingController1?.Apply(Font);
            clampMainWindowToWorkingArea();
        }

        private void clampMainWindowToWorkingArea()
        {
            // Only a visible, normal-state window with a handle is adjusted; maximized or
            // minimized windows are left as they are.
            if (!IsHandleCreated || !Visible || WindowState != FormWindowState.Normal)
                return;

            // Screen.FromControl picks the screen holding the largest part of the window, so on
            // several monitors the window is fitted to that screen's working area, which excludes
            // the taskbar.
            Rectangle workingArea = Screen.FromControl(this).WorkingArea;
            // Example: a 2000x900 window on a 1920x1040 working area becomes 1920x900; a window
            // that already fits keeps its size.
            Size clampedSize = new Size(Math.Min(Width, workingArea.Width), Math.Min(Height, workingArea.Height));
            if (Size != clampedSize)
            {
                Size = clampedSize;
            }

            // Location is computed after the resize, so Width and Height are the clamped values.
            // Continuing the example with Left at 100 and the area starting at 0: the allowed
            // range is 0 to 1920-1920 = 0, so Left becomes 0. Math.Max keeps the upper bound from
            // falling below the lower one, which Math.Clamp rejects with an exception.
            Point clampedLocation = new Point(
                Math.Clamp(Left, workingArea.Left, Math.Max(workingArea.Left, workingArea.Right - Width)),
                Math.Clamp(Top, workingArea.Top, Math.Max(workingArea.Top, workingArea.Bottom - Height)));
            if (Location != clampedLocation)
            {
                Location = clampedLocation;
            }
        }

        private void CompleteConfirmedProjectUpgrade(Project project)
        {
            // Settings are stored first; only then is the password migration status read and
            // reported.
            project.Settings.Store();
            var status = ProjectWriteProtocol.ReadPasswordMigrationStatus(project);

            // The information icon is used only when no action is required; every other status is
            // shown as a warning.
            MyMessageBox.Show(
                new MyMessageBoxInformation
                {
                    Owner = this,
                    Caption = project.ProjectName,
                    Text = ProjectWriteProtocol.DescribePasswordMigrationStatus(status),
                    Buttons = MessageBoxButtons.OK,
                    Icon = status == ProjectPasswordMigrationStatus.NoActionRequired ? MessageBoxIcon.Information : MessageBoxIcon.Warning,
                });
        }

        /// <summary>
        /// Open the server administration dashboard for the active project.
        /// </summary>
        private void buttonOpenServerAdministration_ItemClick(object sender, ItemClickEventArgs e)
        {
            // A new shower is created for each click, and the current project is passed to it as
            // it stands.
            ServerBackendDashboardShower shower = new ServerBackendDashboardShower();
            shower.ShowDashboard(MainHost.Current.CurrentProject);
        }

        /// <summary>
        /// Open the general system-health dashboard.
        /// </summary>
        private void buttonOpenSystemHealth_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Same pattern as the administration dashboard, but it opens the system-health view.
            ServerBackendDashboardShower shower = new ServerBackendDashboardShower();
            shower.ShowSystemHealth(MainHost.Current.CurrentProject);
        }

        /// <summary>
        /// Clears the filter menu, leaving only the default static menu items.
        /// </summary>
        private void clearFilterDropDownMenu()
        {
            // Link 0 is the only item kept; everything after it is removed, which brings the count
            // to 1 and tells the next drop-down opening to rebuild the filter entries.
            while(filterToolStripDropDownButton.ItemLinks.Count > 1)
            {
                filterToolStripDropDownButton.ItemLinks.RemoveAt(1);
            }

            updateFilterLabel();
        }

        /// <summary>
        /// Updates the "filter" label with the currently active filter.
        /// </summary>
        private void updateFilterLabel()
        {
            var currentFilter = MainTree.TreeView.FilterInformation;
            // The caption holds the active tree filter's name, or the None text when no tree
            // filter is set.
            filterToolStripDropDownButton.Caption = string.Format(Resources.SR_MainForm_updateFilterLabel_Filter,
                                                                currentFilter == null ? Resources.SR_MainForm_updateFilterLabel_None : currentFilter.FilterName);

            var currentStatusFilter = MainTree.TreeView.ResultStatusFilter;
            // An active result status filter appends a separator and its caption, which is
            // computed from all of the current project's test results each time the label updates.
            if (currentStatusFilter.IsActive)
            {
                filterToolStripDropDownButton.Caption += " · " + string.Format(ResultStatusFilterText.Get("Active"), ResultStatusFilterText.Caption(currentStatusFilter, SybeNix.Main.AppHost.MainHost.Current.CurrentProject.TestResultManager.GetAllTestResults()));
            }
        }

        /// <summary>
        /// Opens the filter context menu.
        /// </summary>
        private void filterToolStripDropDownButton_DropDownOpening(object sender, EventArgs e)
        {
            // A count of 1 means only the first link is present, either on the first opening or
            // after clearFilterDropDownMenu; otherwise the entries built earlier are reused, so
            // filters added to the project since then do not appear until the menu is cleared.
            if (filterToolStripDropDownButton.ItemLinks.Count == 1)
            {
                // Add static part of filter-type selection context menu

                BarButtonItem editResultStatusFilter = new BarButtonItem { Caption = ResultStatusFilterText.Get("Menu") };
                editResultStatusFilter.ItemClick += (s, args) => EditResultStatusFilter();
                // BeginGroup draws a separator above the result status filter entry.
                filterToolStripDropDownButton.ItemLinks.Add(editResultStatusFilter).BeginGroup = true;

                TreeFilterInformationCollection allTreeFilter = MainHost.Current.CurrentProject.FilterManager.AllTreeFilter;
                if (allTreeFilter.Count <= 0)
                {
                    // Add dynamic part of filter-type selection context menu (no filters available)

                    var item = new BarCheckItem { Caption = Resources.SR_MainForm_filterToolStripDropDownButtonDropDownOpening_NoFilterAvailable, Enabled = false, Visibility = BarItemVisibility.Always };
                    // The placeholder has no Tag, so the check-mark loops below skip it.
                    filterToolStripDropDownButton.ItemLinks.Add(item).BeginGroup = true;
                }
                else
                {
                    // Add dynamic part of filter-type selection context menu (filters available)

                    int cnt = 0;
                    foreach (var elem in allTreeFilter)
                    {
                        // Each filter item carries its TreeFilterInformation in Tag; both the
                        // click handler and the check-mark loops below depend on that.
                        var item = new BarCheckItem { Caption = elem.FilterName, Tag = elem, Enabled = true, Visibility = BarItemVisibility.Always };
                        item.ItemClick += (s, args) =>
                        {
                            var newFilter = (TreeFilterInformation)args.Item.Tag;
                            using (new WaitCursor(this))
                            {
                                // Applies the chosen filter with fill and persist both true, the
                                // same argument order removeTreeFilter uses, so the tree is
                                // refreshed and the choice kept; then the caption is updated.
                                MainTree.TreeView.SetFilterInformation(newFilter, true, true);
                                updateFilterLabel();
                            }
                        };

                        var link = filterToolStripDropDownButton.ItemLinks.Add(item);
                        // Only the first filter item starts a group, which puts one separator
                        // between the status filter entry and the filter list.
                        if (cnt == 0)
                            link.BeginGroup = true;

                        cnt++;
                    }
                }
            }

            // This part runs on every opening, so the check marks and the remove item follow
            // filter changes made since the menu was built.
            var curFilter = MainTree.TreeView.FilterInformation;

            // Set yes/no state of "Remove Filter" item

            if (curFilter == null)
            {
                // With no tree filter, removal still applies while a result status filter is
                // active, because removeTreeFilter also resets that filter when persisting.
                removeFilterToolStripMenuItem.Enabled = false;

                if (MainTree.TreeView.ResultStatusFilter.IsActive)
                    removeFilterToolStripMenuItem.Enabled = true;

                // and remove check marks for all filters

                foreach (BarItemLink link in filterToolStripDropDownButton.ItemLinks)
                {
                    // Only links tagged with a filter are touched; the untagged items are skipped,
                    // so the BarCheckItem cast applies to filter items alone.
                    if (link.Item.Tag as TreeFilterInformation is not null)
                        ((BarCheckItem)link.Item).Checked = false;
                }
            }
            else
            {
                removeFilterToolStripMenuItem.Enabled = true;

                // mark currently selected type of filter

                foreach (BarItemLink link in filterToolStripDropDownButton.ItemLinks)
                {
                    // The item whose ObjectID matches the active filter's, ignoring case, is
                    // checked; every other filter item is unchecked.
                    var filter = link.Item.Tag as TreeFilterInformation;
                    if (filter is not null)
                    {
                        ((BarCheckItem)link.Item).Checked = string.Compare(filter.ObjectID, curFilter.ObjectID, StringComparison.OrdinalIgnoreCase) == 0;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the currently selected tree filter.
        /// </summary>
        private void removeFilterToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // The menu command always refreshes the tree and persists that no filter is set.
            removeTreeFilter(fill: true, persist: true);
        }

        /// <summary>
        /// Removes the currently selected tree filter.
        /// </summary>
        /// <param name="fill">Whether to refresh tree elements after removing filter</param>
        /// <param name="persist">Whether to persist information that no filter is used anymore</param>
        private void removeTreeFilter(bool fill, bool persist)
        {
            // Only a persisting removal replaces the user's stored result status filter with a new
            // ResultStatusFilter; a non-persisting call leaves it as it is and clears just the
            // tree filter.
            if (persist)
                MainHost.Current.CurrentUser.ProjectSettings.ResultStatusFilter = new ResultStatusFilter();
            MainTree.TreeView.SetFilterInformation(null, fill, persist);
            updateFilterLabel();
        }

        private void EditResultStatusFilter()
        {
            var project = MainHost.Current.CurrentProject;
            // Users without permission get no dialog and no message; the method simply returns.
            if (!ResultStatusFilterPermissions.CanUse(project, MainHost.Current.CurrentUser))
                return;

            // The dialog starts from all of the project's test results and the tree's current
            // status filter.
            using (var form = new ResultStatusFilterForm(project.TestResultManager.GetAllTestResults(), MainTree.TreeView.ResultStatusFilter))
            {
                // Any result other than OK leaves the stored filter unchanged.
                if (form.ShowDialog(this) is not DialogResult.OK)
                    return;

                using (new WaitCursor(this))
                {
                    // On OK the selection goes into the user's project settings, then the tree is
                    // refilled and the caption updated under a wait cursor.
                    MainHost.Current.CurrentUser.ProjectSettings.ResultStatusFilter = form.Selection;
                    MainTree.TreeView.Fill();
                    updateFilterLabel();
                }
            }
        }

        /// <summary>
        /// Updates the visiblity of certain menu-items w.r.t. user settings
        /// </summary>
        private void updateButtonVisbilities()
        {
            // Each control's visibility is set from the GUI settings by its GuiElement; several
            // controls can share one element, as the three Find entries do.
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(buttonOpenProjectInWeb, GuiElement.OpenProjectInWebUi);

            Project currentProject = MainHost.Current.CurrentProject;
            User currentUser = MainHost.Current.CurrentUser;

            // The access policy is evaluated once and its result is used for both server buttons.
            ServerAdministrationProjectAccess serverAdministrationAccess =
                ServerAdministrationProjectAccessPolicy.Evaluate(currentProject, currentUser);

            // The GUI setting is applied first and the policy result after it; Enabled follows
            // CanShow directly, whatever the visibility outcome.
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(buttonOpenServerAdministration, GuiElement.ServerAdministration);
            buttonOpenServerAdministration.SetVisibleIfAlreadyVisible(serverAdministrationAccess.CanShow);
            buttonOpenServerAdministration.Enabled = serverAdministrationAccess.CanShow;

            // System health is governed by the same GUI element and the same access result as the
            // administration button.
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(buttonOpenSystemHealth, GuiElement.ServerAdministration);
            buttonOpenSystemHealth.SetVisibleIfAlreadyVisible(serverAdministrationAccess.CanShow);
            buttonOpenSystemHealth.Enabled = serverAdministrationAccess.CanShow;

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(openProjectsDropDownItem, GuiElement.OpenProject);
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(closeCurrentProjectToolStripMenuItem, GuiElement.CloseProject);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(buttonCreateNewProject, GuiElement.CreateNewProject);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(findSubMenu, GuiElement.Find);
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(findToolStripMenuItem, GuiElement.Find);
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(buttonFindTestCases, GuiElement.Find);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(userToolsBarSubMenuItem, GuiElement.UserTools);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(onlineManualToolStripButton, GuiElement.OnlineManual);
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(filterToolStripDropDownButton, GuiElement.Filter);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(SendEMailButton, GuiElement.SendEMail);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(projectSettingsToolStripMenuItem, GuiElement.ProjectSettings);
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(myPersonalProjectSettingsToolStripMenuItem, GuiElement.PersonalProjectSettings);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(inviteWebAccessUsersButton, GuiElement.InviteToWeb);
            
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(optionsToolStripMenuItem, GuiElement.Options);
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(showStartupCenterToolStripMenuItem, GuiElement.StartupCenter);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(licensingToolStripMenuItem, GuiElement.LicensesToA);
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(remoteSupportToolStripMenuItem, GuiElement.RemoteSupport);
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(infoToolStripMenuItem, GuiElement.VersionInfo);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(buttonStartReportDesigner, GuiElement.ReportDesigner);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(startRibbonPage, GuiElement.MainPageRibbonStart);
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(manageRibbonPage, GuiElement.MainPageRibbonManage);
            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(helpRibbonPage, GuiElement.MainPageRibbonHelp);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(buttonBackup, GuiElement.ProjectBackup);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(buttonCheckForUpdates, GuiElement.CheckForUpdates);

            GuiSettingsMainMenuVisibilityApplier.ApplyGuiVisiblity(cannedExternalToolsButton, GuiElement.CannedExternalTools);

            // hide sub-menus if they are empty

            foreach (RibbonPage page in ribbon.Pages)
            {
                // Runs after all items are set: a group with no visible links is hidden, and a
                // page whose groups are all hidden is hidden too. This loop only ever hides; it
                // never makes a group or page visible again.
                int visiblePageGroups = 0;

                foreach (RibbonPageGroup group in page.Groups)
                {
                    if (group.ItemLinks.Count(link => link.Visible) <= 0)
                        group.Visible = false;

                    if (group.Visible)
                        visiblePageGroups++;
                }

                if (visiblePageGroups <= 0)
                    page.Visible = false;
            }
        }

        #region GUI-Menu-Setting routines

        /// <summary>
        /// Initializes the list of external commands in the "tools" sub-menu
        /// </summary>
        /// <param name="force">whether to forcefully recreate list of user tool commands</param>
        private void initializeUserToolsMenu(bool force)
        {
            // Without force the menu is built once; the flag is set before the reset, so later
            // non-forced calls return even when the project has no tools.
            if (!force && _everInitializedUserToolsMenu)
                return;

            _everInitializedUserToolsMenu = true;

            // first remove all previously BarInformationItems from the collection 

            resetUserToolsMenu();

            // add new items to the collection

            Project? currentProject = MainHost.Current.CurrentProject;
            // With no project or an unloaded one, the menu keeps only its fixed links.
            var userTools = currentProject is { IsLoaded: true }
                ? currentProject.Settings.UserTools
                : null;

            if (userTools is null || userTools.Length <= 0)
                return;

            // firstFlag records that a separator entry was seen, so the next real tool begins a
            // group; several separators in a row give one break, and a trailing separator gives
            // none.
            bool firstFlag = false;

            foreach (UserTool curTool in userTools)
            {
                // split up tools by empty string (Title: "-"; CommandLine: "" or "-")

                if (curTool.Title == "-")
                {
                    // A tool titled "-" with a real command line is not a separator and becomes a
                    // normal item captioned "-".
                    if (string.IsNullOrEmpty(curTool.CommandLine) || curTool.CommandLine == "-")
                    {
                        firstFlag = true;

                        continue;
                    }
                }

                var menuItem = new BarButtonItem { Tag = curTool, Caption = curTool.Title, Glyph = Resources.Img_Hammer };
                menuItem.ItemClick += (s, e) => executeUserTool((UserTool)e.Item.Tag);

                // Tools are inserted just before the fixed trailing links. Example with two fixed
                // links and tools A, -, B: A goes in at index 0 (count 2 minus 2), then B at index
                // 1 with BeginGroup, giving A, a separator, B, then the fixed links.
                userToolsBarSubMenuItem.ItemLinks.Insert(userToolsBarSubMenuItem.ItemLinks.Count - _nonUserToolMenuItemCount, menuItem).BeginGroup = firstFlag;

                firstFlag = false;
            }
        }

        /// <summary>
        /// Executes the passed user tool
        /// </summary>
        /// <param name="userTool">the user tool to execute</param>
        private void executeUserTool(UserTool userTool)
        {
            // Plain tools hand their command line to the shell; this path lies outside the try
            // block, so its failures are not caught here.
            if (!userTool.IsLocalBridgeTool)
            {
                MainHost.Current.ShellExecute(userTool.CommandLine);
                return;
            }

            try
            {
                Project project = MainHost.Current.CurrentProject;
                User user = MainHost.Current.CurrentUser;
                // The request carries the tool's action id plus project and user details under
                // case-insensitive keys; null names become empty strings, and the user ID is
                // written with the invariant culture so it does not depend on regional number
                // formats.
                var action = JsonSerializer.SerializeToElement(new ConfiguredProcessRequest
                {
                    ActionId = userTool.LocalBridgeActionId,
                    Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        ["projectUniqueId"] = project.UniqueIDAsString,
                        ["projectName"] = project.Name ?? string.Empty,
                        ["userId"] = user.ID.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        ["userName"] = user.NameIntelli ?? string.Empty,
                    },
                }, NativeMessageJson.Options);
                // The request, serialized with NativeMessageJson.Options into a JsonElement, is
                // started by a new runner on each call.
                var runner = new ConfiguredProcessRunner(new BridgePolicyProvider(null), null);
                runner.Start(action);
            }
            catch (Exception exception)
            {
                // Any failure while building, serializing or starting the request is shown with
                // its message in an error box and is not rethrown.
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Caption = AppVersionInfo.AppName,
                    Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.SR_MainForm_LocalBridgeUserToolCouldNotBeStarted, exception.Message),
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Error,
                });
            }
        }

        /// <summary>
        /// Restores the default "tools" sub-menu
        /// </summary>
        private void resetUserToolsMenu()
        {
            // Removes links from the front until only _nonUserToolMenuItemCount remain, so the
            // fixed links must sit at the end of the sub-menu, which is where
            // initializeUserToolsMenu inserts in front of them.
            while (userToolsBarSubMenuItem.ItemLinks.Count > _nonUserToolMenuItemCount)
            {
                userToolsBarSubMenuItem.ItemLinks.RemoveAt(0);
            }
        }

        /// <summary>
        /// Force reinitialization of user-specific tools menu on each "dropping down menu"-event
        /// </summary>
        private void toolsToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // Passing false means only the first opening builds the menu; later openings keep the
            // existing items because _everInitializedUserToolsMenu stays set, and a rebuild takes
            // a call with force set to true.
            initializeUserToolsMenu(false);
        }

        #endregion

        #endregion
    }
}
