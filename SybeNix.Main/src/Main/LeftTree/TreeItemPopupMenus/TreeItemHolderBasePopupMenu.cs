/*
 * Provides the shared context menu for tree item holders. Each time the menu opens, it fills the
 * reporting submenu once from report info that subclasses supply, refreshes the owner's UI, and
 * builds a set of web-link entries chosen by the runtime type of the owner's item. On later
 * openings it only updates the web items' visibility and enabled state from the project setting
 * and the user's permissions. Deleting asks for confirmation, locks the item, removes it through a
 * non-cancelable background progress worker, then refreshes the UI. Moving up or down requires a
 * same-typed sibling in the tree and then the business logic controller's consent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList.Nodes;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Properties;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.WebAccess;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus
{
    /// <summary>
    /// The context menu for a directly test related tree item
    /// </summary>
    public abstract class TreeItemHolderBasePopupMenu : CodeBuildPopupMenu
    {
        #region Members

        /// <summary>
        /// Set only while Owner.UpdateUI runs. A nested call to UpdateUI during that time returns
        /// without doing anything.
        /// </summary>
        private bool _insideUpdateUI = false;

        /// <summary>
        /// Cache filled by CheckGetReportInfo on first use. After that the same info object is
        /// returned for the life of this menu.
        /// </summary>
        private ReportingTreeItemPopupMenusInformationBase _reportInfo;

        /// <summary>
        /// Becomes true on the first popup, so the reporting submenu is filled only once. Later
        /// popups only adjust the visibility of web-linked report items.
        /// </summary>
        private bool _reportingMenuProcessed = false;

        /// <summary>
        /// Stays null until the menu opens for a saved item (ID &gt; 0). For item types that have
        /// no links it becomes an empty list, so the type switch does not run again.
        /// </summary>
        private List<BarButtonItem> _webContextEntries = null;

        /// <summary>
        /// Reporting buttons that open web content. Their visibility follows ShowWindowsWebLinks on
        /// every popup.
        /// </summary>
        private readonly List<BarButtonItem> _webReportingItems = new List<BarButtonItem>();

        /// <summary>
        /// The "Share" entry, which also needs edit rights on the run or plan to be enabled.
        /// </summary>
        private BarButtonItem _shareEntry = null;

        /// <summary>
        /// Looks up web entry captions by the same keys that are passed to AddWebContextEntry, such
        /// as "Ci", "Share" and "Baselines".
        /// </summary>
        protected static readonly System.Resources.ResourceManager WebContextTexts = new System.Resources.ResourceManager("SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.WebContextResources", typeof(TreeItemHolderBasePopupMenu).Assembly);

        #endregion Members
        
        #region Construction

        /// <summary>
        /// Leaves Owner null. The move properties, CheckAddWebContextEntries and CanOpenWebContext
        /// read it through null-conditional access.
        /// </summary>
        protected TreeItemHolderBasePopupMenu(BarManager manager) : base(manager)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        protected TreeItemHolderBasePopupMenu(BarManager manager, TreeItemHolderBase owner) : base(manager)
        {
            // Owner is get-only, so this constructor is the only place it is set.
            Owner = owner;
        }

        #endregion Construction

        #region FieldsAndProperties

        /// <summary>
        /// the tree item holder this menu belongs to
        /// </summary>
        public TreeItemHolderBase Owner
        {
            get;
        }

        /// <summary>
        /// Whether the selected item in Element Tree can be moved down
        /// </summary>
        internal bool IsMoveDownEnabled
        {
            get
            {
                //
                // If our Node is the root, then dont allow this operation
                //
                TreeListNode node = Owner?.ConnectedNode;
                // A node without a parent is the root, which cannot be moved, so the result is
                // false.
                if (node != null && node.ParentNode != null)
                {
                    TreeListNode NextNode = node.NextNode;
                    // The next sibling must carry a Tag of the same runtime type. For example, if
                    // the sibling's Tag is of another type, the result is false and the controller
                    // is never asked.
                    if (NextNode != null && NextNode.Tag != null && Owner.ConnectedNode.NextNode.Tag.GetType() == Owner.ConnectedNode.Tag.GetType())
                    {
                        // The controller, built from the current project and user, gives the final
                        // answer.
                        return new BusinessLogicUserActionControllerBase(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser).CanMoveItemDown(Owner.Item);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Whether the selected item in Element Tree can be moved up
        /// </summary>
        internal bool IsMoveUpEnabled
        {
            get
            {
                //
                // If our Node is the root, then dont allow this operation
                //
                TreeListNode node = Owner?.ConnectedNode;
                if (node != null && node.ParentNode != null)
                {
                    TreeListNode PrevNode = node.PrevNode;
                    // Mirrors IsMoveDownEnabled, using the previous sibling instead of the next
                    // one.
                    if (PrevNode != null && PrevNode.Tag != null && Owner.ConnectedNode.PrevNode.Tag.GetType() == Owner.ConnectedNode.Tag.GetType())
                    {
                        return new BusinessLogicUserActionControllerBase(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser).CanMoveItemUp(Owner.Item);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Subclasses return their reporting submenu here. Null means CheckAddExtendedReportingMenu
        /// has nothing to fill.
        /// </summary>
        protected virtual BarSubItem ExtendedReportingMenuItem { get => null; }

        /// <summary>
        /// Subclasses return their report info, usually through CheckGetReportInfo. Null or empty
        /// entries disable the submenu.
        /// </summary>
        protected virtual ReportingTreeItemPopupMenusInformationBase ReportInfo { get => null; }

        #endregion FieldsAndProperties
        
        #region Methods

        /// <summary>
        /// GetSomeControl from main form
        /// </summary>
        public Control GetSomeControl()
        {
            // Used as the owner window for the delete dialog and the progress window.
            return MainHost.Current.MainForm;
        }

        /// <summary>
        /// Deletes the tree item after asking the user
        /// </summary>
        public void DeleteItem()
        {
            // Always asks for confirmation first.
            DeleteItem(true);
        }

        /// <summary>
        /// Deletes the tree item, optionally after asking the user
        /// </summary>
        public void DeleteItem(bool confirm)
        {
            DBObjectBase objectToDelete = Owner.Item;
            // The lock is held across the dialog, the deletion and UpdateUI, and is released when
            // the using block ends.
            using (objectToDelete.Project.LockManager.Lock((ILockable)objectToDelete))
            {
                // Supplies an item-specific question and delete button caption. The two helpers
                // fall back to generic texts when these are missing.
                DeleteQueryInfos deleteQueryInformation = objectToDelete.GetDeleteQueryInfos();
                // Passing confirm false skips the dialog. Button2 (No) is the default button, so
                // pressing Enter does not delete.
                if (confirm == false || MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = GetSomeControl(),
                    Text = GetDeleteText(deleteQueryInformation),
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button2
                }.SetButtonText(DialogResult.Yes, GetDeleteButtonCaption(deleteQueryInformation)).SetButtonText(DialogResult.No, Resources.SR_Cancel)) == DialogResult.Yes)
                {
                    BackgroundWorkerLongProgressGuiParameters longProgressGuiParameters = new BackgroundWorkerLongProgressGuiParameters();
                    // Once started, the deletion cannot be cancelled from the progress UI.
                    longProgressGuiParameters.CancellationMode = ProgressCancellationMode.NotCancelable;
                    longProgressGuiParameters.ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay;
                    longProgressGuiParameters.OwnerForm = GetSomeControl();
                    longProgressGuiParameters.WaitCursorOption = WaitCursorOption.DoNotUse;
                    // The worker delegate only calls RemoveAndDelete on the owner, and does
                    // nothing if Owner is null.
                    longProgressGuiParameters.Worker = ((senderW, eW) =>
                    {
                        Owner?.RemoveAndDelete();
                    });
                    longProgressGuiParameters.Text = Resources.SR_DeletingElement;
                    // The block body is empty; all the work is in the Worker delegate passed in
                    // through the parameters.
                    using (new BackgroundWorkerLongProgressGui(longProgressGuiParameters))
                    {
                        
                    }
                    // Refreshes the owner's UI after the deletion step.
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// The request to delete
        /// </summary>
        private static string GetDeleteText(DeleteQueryInfos di)
        {
            // Ampersands are doubled so they show literally instead of acting as mnemonic markers.
            // For example, "Delete A & B?" becomes "Delete A && B?".
            if (!string.IsNullOrEmpty(di?.QuestionToUser))
            {
                return di.QuestionToUser.Replace("&", "&&");
            }
            // Generic question used when no item-specific text is given.
            return Resources.SR_TreeItemHolderBaseContextMenuStrip_DeleteItem_DeleteTheSelectedItem;
        }

        /// <summary>
        /// the caption of the delete button
        /// </summary>
        private static string GetDeleteButtonCaption(DeleteQueryInfos di)
        {
            if (!string.IsNullOrEmpty(di?.DeleteButtonCaption))
            {
                return di.DeleteButtonCaption.Replace("&", "&&");
            }
            return Resources.SR_Delete;
        }

        /// <summary>
        /// The reporting submenu is prepared first, then the owner's UI is updated, then the web
        /// entries are refreshed, so their enabled state reflects current permissions.
        /// </summary>
        protected override void OnBeforePopup(CancelEventArgs e)
        {
            base.OnBeforePopup(e);

            CheckAddExtendedReportingMenu();

            this.UpdateUI();
            CheckAddWebContextEntries();
        }

        #region Generic stuff

        /// <summary>
        /// Updates the owner's UI state, guarding against reentrant calls.
        /// </summary>
        internal virtual void UpdateUI()
        {
            // Guards against reentrancy: if Owner.UpdateUI leads back here, the inner call is
            // skipped.
            if (_insideUpdateUI == false)
            {
                _insideUpdateUI = true;
                try
                {
                    Owner.UpdateUI();
                }
                finally
                {
                    // Resetting the flag in finally means an exception from Owner.UpdateUI does
                    // not block later updates.
                    _insideUpdateUI = false;
                }
            }
        }

        #endregion //Generic stuff
        
        #region Report

        /// <summary>
        /// Runs the factory only when nothing is cached. The release overview and quality report
        /// entries are added once, after the factory result exists.
        /// </summary>
        protected ReportingTreeItemPopupMenusInformationBase CheckGetReportInfo(CreateReportInfo createReportInfo)
        {
            if (_reportInfo == null)
            {
                _reportInfo = createReportInfo();
                WebLinkedReportingTreeItemPopupMenuInformation.AddReleaseOverview(_reportInfo);
                WebLinkedReportingTreeItemPopupMenuInformation.AddQualityReports(_reportInfo);
            }
            return _reportInfo;
        }

        private void CheckAddExtendedReportingMenu()
        {
            if (!_reportingMenuProcessed)
            {
                // The flag is set before any checks, so a null submenu or empty entries are also
                // treated as done and never retried.
                _reportingMenuProcessed = true;
                var reportingContextMenu = ExtendedReportingMenuItem;
                if (reportingContextMenu != null)
                {
                    var info = ReportInfo;
                    // When there are no entries, the submenu stays in place but is disabled rather
                    // than left empty.
                    if (info?.MenuEntries != null && info.MenuEntries.Count > 0)
                    {
                        // Removes existing links before the report buttons are added.
                        reportingContextMenu.ClearLinks();
                        foreach (IReportingTreeItemPopupMenuInformation reportInfo in info.MenuEntries)
                        {
                            reportingContextMenu.AddItem(CreateButton(reportInfo.MenuText, reportInfo.MenuImage, reportInfo.Handler, out BarButtonItem button));
                            // Web-linked report buttons are remembered so their visibility can be
                            // switched on later popups.
                            if (reportInfo is WebLinkedReportingTreeItemPopupMenuInformation)
                            {
                                _webReportingItems.Add(button);
                            }
                        }
                    }
                    else
                    {
                        reportingContextMenu.Enabled = false;
                    }
                }
            }

            // Runs on every popup, so a changed ShowWindowsWebLinks setting shows the next time
            // the menu opens.
            if (_webReportingItems.Count == 0)
            {
                return;
            }

            // Reads the setting from MainHost's current project, not from the item's project.
            var newVisibility = MainHost.Current.CurrentProject.Settings.ShowWindowsWebLinks
                                ? BarItemVisibility.Always
                                : BarItemVisibility.Never;

            foreach(var i in _webReportingItems)
            {
                i.Visibility = newVisibility;
            }
        }

        private void CheckAddWebContextEntries()
        {
            // Items without an owner and unsaved items (ID <= 0) get no web entries. The list
            // stays null, so it can still be built on a later popup once the item is saved.
            var item = Owner?.Item;
            if (item == null || item.ID <= 0)
            {
                return;
            }

            if (_webContextEntries == null)
            {
                _webContextEntries = new List<BarButtonItem>();
                // The invariant culture avoids culture-specific formatting. For a TestRun with ID
                // 42, this adds "project/ci?testRunId=42", "project/share/run/42" and
                // "project/result-feedback?testRunId=42".
                var id = item.ID.ToString(CultureInfo.InvariantCulture);
                switch (item)
                {
                    case TestRun:
                        AddWebContextEntry("Ci", $"project/ci?testRunId={id}");
                        AddWebContextEntry("Share", $"project/share/run/{id}");
                        AddWebContextEntry("ResultFeedback", $"project/result-feedback?testRunId={id}");
                        break;
                    case TestPlan:
                        AddWebContextEntry("Share", $"project/share/plan/{id}");
                        AddWebContextEntry("Exploratory", $"project/exploratory?testPlanId={id}");
                        break;
                    case TestCase:
                        AddWebContextEntry("Matrix", $"project/test-data-matrix?testCaseId={id}");
                        break;
                    case TestUnit:
                        AddWebContextEntry("Standards", $"project/standards?targetTestUnitId={id}");
                        AddWebContextEntry("Baselines", $"project/reference-baselines?testUnitID={id}");
                        break;
                    case ReqFolder:
                        AddWebContextEntry("Baselines", $"project/reference-baselines?requirementType=ReqFolders&requirementID={id}");
                        break;
                    case ReqDocument:
                        AddWebContextEntry("Baselines", $"project/reference-baselines?requirementType=ReqDocuments&requirementID={id}");
                        break;
                    case ReqChapter:
                        AddWebContextEntry("Baselines", $"project/reference-baselines?requirementType=ReqChapters&requirementID={id}");
                        break;
                }
            }

            if (_webContextEntries.Count == 0)
            {
                return;
            }

            // Computed once per popup. The Share entry additionally needs CanShareCurrentTarget.
            var enabled = CanOpenWebContext();
            foreach (var entry in _webContextEntries)
            {
                entry.Enabled = enabled && (entry != _shareEntry || CanShareCurrentTarget());
                // When the setting is off, the entries are hidden, and CanOpenWebContext also
                // returns false.
                entry.Visibility = item.Project.Settings.ShowWindowsWebLinks ? BarItemVisibility.Always : BarItemVisibility.Never;
            }
        }

        private void AddWebContextEntry(string key, string destination)
        {
            // The caption comes from WebContextTexts by key. Only the first entry starts a group
            // because the count is read before this button is added to the list. The click handler
            // checks permissions again, since they may change after the menu opened.
            AddItem(CreateVectorButton(WebContextTexts.GetString(key), ModernActionIcons.Vector("link"), (_, _) =>
            {
                if (CanOpenWebContext() && (key != "Share" || CanShareCurrentTarget()))
                {
                    WebAccessOpenFromWindowsUiController.CheckOpen(destination);
                }
            }, out var button)).BeginGroup = _webContextEntries.Count == 0;

            _webContextEntries.Add(button);
            // Only the "Share" key is tracked, for its extra enable check in
            // CheckAddWebContextEntries.
            if (key == "Share")
            {
                _shareEntry = button;
            }
        }

        /// <summary>
        /// Only test runs and test plans can be shared. Both the controller's edit check and the
        /// object's Edit permission (children ignored) must pass; every other item type gives
        /// false.
        /// </summary>
        private bool CanShareCurrentTarget()
        {
            var item = Owner.Item;
            var user = MainHost.Current.CurrentUser;
            return item switch
            {
                TestRun testRun => new TestRunUserActionsController(testRun.Project, user).CanEditTestRun()
                    && testRun.Project.ObjectPermissionManager.HasUserPermissionOnObject(user, testRun, AllowedObjectPermissions.Edit, ChildCheckMode.Ignore),
                TestPlan testPlan => new TestPlanUserActionsController(testPlan.Project, user).CanEditTestPlan(testPlan)
                    && testPlan.Project.ObjectPermissionManager.HasUserPermissionOnObject(user, testPlan, AllowedObjectPermissions.Edit, ChildCheckMode.Ignore),
                _ => false,
            };
        }

        private bool CanOpenWebContext()
        {
            var item = Owner?.Item;
            var user = MainHost.Current.CurrentUser;
            // Returns false for a missing or unsaved item, or a missing or inactive user.
            if (item == null || item.ID <= 0 || user == null || user.IsActive == false)
            {
                return false;
            }

            var project = item.Project;
            // Returns false when the project hides web links, regardless of view rights.
            if (project.Settings.ShowWindowsWebLinks == false)
            {
                return false;
            }

            // Each item type is checked by its own tree controller's view rule. Types not listed
            // here give false.
            return item switch
            {
                TestRun testRun => new TestRunTreeController(project, user).CanViewTestRun(testRun),
                TestPlan testPlan => new TestPlanTreeController(project, user).CanViewTestPlan(testPlan),
                TestCase testCase => new TestCaseTreeController(project, user).CanViewTestCase(testCase),
                TestUnit testUnit => new TestUnitTreeController(project, user).CanViewTestUnit(testUnit),
                ReqFolder folder => new ReqFolderTreeController(project, user).CanViewFolder(folder),
                ReqDocument document => new ReqDocumentTreeController(project, user).CanViewDocument(document),
                ReqChapter chapter => new ReqChapterTreeController(project, user).CanViewChapter(chapter),
                _ => false,
            };
        }

        #endregion //report

        #endregion //Methods

        #region Inner Classes

        /// <summary>
        /// Factory that CheckGetReportInfo calls at most once per menu.
        /// </summary>
        protected delegate ReportingTreeItemPopupMenusInformationBase CreateReportInfo();

        #endregion
    }
}
