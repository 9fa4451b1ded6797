/*
 * Hosts the right-hand main area: a tab control with an overview browser, an optional details
 * browser and an optional dashboard page, all refilled when the tree selection changes. A
 * selection change only records the holder and restarts a timer. The timer tick reads template
 * paths and flags from that holder, shows or hides the details and dashboard pages, and then fills
 * the selected page. Each page is filled at most once per selection, through work queued on a
 * lazily created background work item group, and results are applied back on the UI thread. Font
 * changes are pushed to tab headers, pages, browsers and dashboard controls, and repeated requests
 * collapse into one queued BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraTab;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.EmbeddedBrowser;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.RightArea.Dashboard.Common;
using SybeNix.Main.ServerBackend;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainDashboardCalculation;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeWindowsMain.Code.UI;
using SybeNix.Main.Properties;
using Timer = System.Windows.Forms.Timer;

namespace SybeNix.Main.Main.RightArea.Main
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    /// <summary>
    /// Registers itself as a UI command routing target, but both routing methods pass every command
    /// on unchanged.
    /// </summary>
    public class MainAreaControl : ExtendedUserControlBase, IUICommandRoutingTarget
    {
        /// <summary>
        /// Created lazily by checkCreateWorkItemGroup. It is set back to null when the project
        /// unloads or content is disposed, so the next enqueue creates a fresh group.
        /// </summary>
        private ThreadPoolWorkItemGroup _backgroundActionsGroup;

        /// <summary>
        /// Pages already filled for the current tree selection. handleSelectedTabChange skips pages
        /// listed here, and each timer tick clears the list so a new selection fills each page once
        /// more.
        /// </summary>
        private readonly List<MyXtraTabPage> _mustCalcs
            = new List<MyXtraTabPage>();

        /// <summary>
        /// Taken from the tree item holder on each timer tick; the details tab additionally needs a
        /// non-empty details template path.
        /// </summary>
        private bool _hasDashboard;
        private bool _hasDetailsTab;
        /// <summary>
        /// Set while pages are shown, hidden or reselected in code, and permanently once content is
        /// disposed, so those selection changes start no fill.
        /// </summary>
        private bool _ignoreSelectedPageChanged;
        /// <summary>
        /// Template paths for the details and overview browsers; a null or empty path makes that
        /// browser show a blank page.
        /// </summary>
        private string _relativeDetailsFilePath;
        private string _relativeSummaryFilePath;

        /// <summary>
        /// Latest holder passed to NotifyTreeSelectionChanged. The timer tick reads it, and so does
        /// the dashboard background work, which sees whichever holder is current when it runs.
        /// </summary>
        private TreeItemHolderBase _tih;
        /// <summary>
        /// Timestamp of the dashboard fill that most recently started running; a finished fill
        /// applies its result only if its own timestamp still matches this one.
        /// </summary>
        private DateTime _currentUnique;
        /// <summary>
        /// Creates the group first without throwing. If the group cannot be created, the ?. call
        /// queues nothing and neither callback runs. The post-execute callback is wrapped by
        /// ThreadPoolManager.MakePostExecuteCallback before it is queued.
        /// </summary>
        private void enqueueBackgroundAction(string description,
            ThreadQueueWorkItemCallback backgroundAction,
            ThreadQueuePostExecuteCallback postForegroundAction)
        {
            checkCreateWorkItemGroup(false);
            _backgroundActionsGroup?.QueueWorkItem(
                description,
                backgroundAction,
                ThreadPoolManager.MakePostExecuteCallback(postForegroundAction));
        }

        /// <summary>
        /// Passes wait through to the group's CancelAll; with no group there is nothing to cancel.
        /// </summary>
        private void CancelEnqueuedBackgroundActions(bool wait)
        {
            _backgroundActionsGroup?.CancelAll(wait);
        }

        /// <summary>
        /// Returns true when a group already exists or has just been created. If the manager
        /// returns null, it throws with the resource message when throwOnFailure is true. Otherwise
        /// it returns false and leaves the field null, so the next call tries again.
        /// </summary>
        private bool checkCreateWorkItemGroup(bool throwOnFailure = true)
        {
            if (_backgroundActionsGroup == null)
            {
                _backgroundActionsGroup = ThreadPoolManager.Instance.CreateWorkItemGroup("mainArea");
                if (_backgroundActionsGroup == null)
                {
                    if (throwOnFailure)
                    {
                        throw new ThreadPoolCannotCreateWorkItemGroupException(
                            Resources.MainAreaControl_checkCreateWorkItemGroup_Too_early_to_create_a_background_work_item_group_);
                    }

                    return false;
                }

                return true;
            }

            return true;
        }

        public MainAreaControl()
        {
            InitializeComponent();

            // In design mode only the designer setup runs; routing registration, browser wiring
            // and layout changes are skipped.
            if (DesignModeHelper.IsDesignMode)
            {
                return;
            }

            UICommandRoutingEngine.Current.AddTarget(this);

            summaryWebBrowser.WebBrowserShortcutsEnabled = false;
            detailsWebBrowser.WebBrowserShortcutsEnabled = false;

            // Status text from either browser is forwarded to the main form's status bar.
            summaryWebBrowser.StatusTextChanged += summaryWebBrowserStatusTextChanged;
            detailsWebBrowser.StatusTextChanged += detailsWebBrowserStatusTextChanged;

            // Pads each designer tab title, so "Details" becomes three spaces, "Details" and three
            // spaces.
            foreach (MyXtraTabPage page in tabControl.TabPages)
            {
                page.Text = spaceTitle(page.Text);
            }

            // Debounces selection changes: each change restarts the timer, so only a selection
            // held for one mouse hover time triggers a refill.
            notifyChangedTimer.Interval = SystemInformation.MouseHoverTime;
            initializeMainAreaLayout();
        }

        /// <summary>
        /// Hidden from the designer and property grid. Setting false cancels queued work with wait
        /// on, drops the group so a later load gets a new one, and clears the dashboard. Setting
        /// true only stores the flag; filling then waits for the next timer tick.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(
            System.ComponentModel.EditorBrowsableState.Never)]
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool IsProjectLoaded
        {
            get { return _isProjectLoaded; }
            set
            {
                _isProjectLoaded = value;
                if (value == false)
                {
                    CancelEnqueuedBackgroundActions(true);
                    _backgroundActionsGroup = null;
                    clearDashboardFast();
                }
            }
        }

        #region Implementation of IUICommandRoutingTarget

        /// <summary>
        /// Never changes isEnabled and always continues routing, so commands pass through to other
        /// targets.
        /// </summary>
        public UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command,
            UICommandEventArgs args)
        {
            return UICommandResultInformation.ContinueRouting;
        }

        public UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
        {
            return UICommandResultInformation.ContinueRouting;
        }

        #endregion

        #region Implementation of IUICommandRoutingTarget

        /// <summary>
        /// The routing engine observes this control itself.
        /// </summary>
        public Control ObservableControl
        {
            get { return this; }
        }

        #endregion

        /// <summary>
        /// Trims the value, then pads it with three spaces on each side, so " Details " becomes "
        /// Details   ". Null and empty values are returned unchanged.
        /// </summary>
        private static string spaceTitle(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return "   " + value.Trim() + "   ";
        }

        /// <summary>
        /// Does nothing when there is no main form or a project is closing. Otherwise it shows the
        /// load icon on the dashboard tab and clears the existing dashboard. It then queues a
        /// blocking backend call, and the tree item holder applies the result to the fill
        /// information. A later UI step creates or refills the dashboard control.
        /// </summary>
        private void handleSelectedTabChangeDashboardPage()
        {
            MainForm f = MainHost.Current.MainForm;
            if ((f != null) && (!f.IsClosingProject))
            {
                TabPageLoadIconSwitcher tpis = new TabPageLoadIconSwitcher(dashboardTabPage);
                clearDashboardFast();
                DashboardFillInformation info = new DashboardFillInformation(MainHost.Current.CurrentProject);

                MainDashboardCalculationResultModel serveResult = null;
                // Tags this fill. If fill A starts running at t1 and fill B at t2, _currentUnique
                // ends as t2, so A's UI step sees t2 differ from t1 and logs instead of
                // overwriting B's dashboard.
                DateTime myUnique = DateTime.Now;
                enqueueBackgroundAction(
                    "Filling dashboard",
                    (ThreadQueueWorkItemCallbackParameters state) =>
                        {
                            try
                            {
                                // Set when the work actually runs, not when it is queued.
                                _currentUnique = myUnique;
                                // A holder without an item sends ID 0 and a null table name;
                                // DashboardUsage is sent as its integer value.
                                serveResult = ServerBackendCallerUiHelper
                                    .CallServerBackendService<
                                        MainDashboardCalculationInfoModel,
                                        MainDashboardCalculationResultModel>(
                                        new ServerBackendCallerUiJsonInformation<
                                            MainDashboardCalculationInfoModel,
                                            MainDashboardCalculationResultModel>
                                        {
                                            CallKind = ServerBackendCallKind.CallDirectlyBlocking,
                                            MethodName = "CalculateMainDashboard",
                                            InputModel = new MainDashboardCalculationInfoModel
                                            {
                                                NodeItemID = _tih.Item?.ID ?? 0,
                                                NodeItemTableName = _tih.Item?.TableName,
                                                DashboardUsage = (int)_tih.DashboardUsage
                                            }
                                        });

                                // Runs on the background thread, so info is filled from the server
                                // result before the UI step reads it.
                                _tih.FillAndConfigureDashboard(info, serveResult);
                            }
                            finally
                            {
                                // The load icon is marked finished whether the call succeeds or
                                // throws.
                                tpis.MarkAsFinished();
                            }
                        },
                    postExecuteState =>
                        {
                            // This check looks only at cancellation, not at an exception, so
                            // serveResult can still be null when the UI step runs.
                            if (!postExecuteState.IsCanceled)
                            {
                                FormHelper.InvokeNonBlockingOnUiThread(
                                    this,
                                    () =>
                                        {
                                            try
                                            {
                                                DateTime tmp = _currentUnique;
                                                if (myUnique == tmp)
                                                {
                                                    checkEnsureDashboard(info, serveResult);
                                                }
                                                else
                                                {
                                                    LogCentral.Current.Info(
                                                        $"NOT setting dashboard content, because current worked on unique '{tmp}' does not match the unique associated with this action '{myUnique}'.");
                                                }
                                            }
                                            finally
                                            {
                                                tpis.MarkAsFinished();
                                            }
                                        });
                            }
                        });
            }
        }

        /// <summary>
        /// Clears only the first control on the dashboard page, and only if it implements
        /// IMainWindowRightAreaDashboard; an empty page is left as it is.
        /// </summary>
        private void clearDashboardFast()
        {
            if (dashboardTabPage.Controls.Cast<Control>().Count() > 0)
            {
                (dashboardTabPage.Controls[0] as IMainWindowRightAreaDashboard)?.ClearFast();
            }
        }

        /// <summary>
        /// Runs on the UI thread after a fill. It stops if the project is unloaded or the control
        /// is going away, and it logs and stops when the holder supplied no dashboard type. A new
        /// control is created when the page is empty or holds a control of another type. A repeat
        /// selection of the same kind therefore reuses the existing control and only refills it.
        /// </summary>
        private void checkEnsureDashboard(DashboardFillInformation info,
            MainDashboardCalculationResultModel serveResult)
        {
            if ((IsProjectLoaded == false)
                || IsDisposed
                || Disposing)
            {
                return;
            }

            if (info?.DashboardControlType == null)
            {
                LogCentral.Current.Info("Not creating dashboard, because dashboard type is NULL.");
                return;
            }

            if (dashboardTabPage.Controls.Cast<Control>().Count() <= 0)
            {
                createDashboard(info.DashboardControlType);
            }
            else
            {
                if (dashboardTabPage.Controls[0].GetType() != info.DashboardControlType)
                {
                    createDashboard(info.DashboardControlType);
                }
            }

            ((IMainWindowRightAreaDashboard)dashboardTabPage.Controls[0]).Refill(dashboardTabPage, info, serveResult);
        }

        /// <summary>
        /// The type must derive from Control and have a public parameterless constructor. Under
        /// suspended layout the new control is added before the old ones are removed and disposed.
        /// The page is never empty in between, and the new control ends up at index 0, where
        /// checkEnsureDashboard and clearDashboardFast look.
        /// </summary>
        private void createDashboard(Type dashboardType)
        {
            Control c = (Control)Activator.CreateInstance(dashboardType);
            c.Dock = DockStyle.Fill;
            c.Margin = Padding.Empty;
            c.Font = Font;
            // Fonts are reapplied once the new control gets a window handle.
            c.HandleCreated += (_, __) => queueMainAreaMetrics();

            Control[] oldControls = dashboardTabPage.Controls.Cast<Control>().ToArray();
            dashboardTabPage.SuspendLayout();
            try
            {
                dashboardTabPage.Controls.Add(c);
                foreach (Control oldControl in oldControls)
                {
                    dashboardTabPage.Controls.Remove(oldControl);
                    oldControl.Dispose();
                }
            }
            finally
            {
                dashboardTabPage.ResumeLayout(true);
            }

            // Also covers a handle that already exists by now, when HandleCreated will not fire
            // again.
            queueMainAreaMetrics();
        }

        /// <summary>
        /// Main-area content is torn down first, stopping the timer, selection events and
        /// background work before the designer components and the base control are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposeMainAreaContent();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The designer adds all three pages. Load hides details and dashboard until a selection
        /// asks for them.
        /// </summary>
        private MyXtraTabControl tabControl;
        private MyXtraTabPage overviewTabPage;
        private SybeNix.Main.Helper.EmbeddedBrowser.ExtendedWebBrowserWebView2UserControl summaryWebBrowser;
        private MyXtraTabPage dashboardTabPage;
        private MyXtraTabPage detailsTabPage;
        private SybeNix.Main.Helper.EmbeddedBrowser.ExtendedWebBrowserWebView2UserControl detailsWebBrowser;
        /// <summary>
        /// Debounce timer for tree selection changes; its interval is set in the constructor.
        /// </summary>
        private Timer notifyChangedTimer;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainAreaControl));
            this.summaryWebBrowser = new SybeNix.Main.Helper.EmbeddedBrowser.ExtendedWebBrowserWebView2UserControl();
            this.detailsWebBrowser = new SybeNix.Main.Helper.EmbeddedBrowser.ExtendedWebBrowserWebView2UserControl();
            this.tabControl = new MyXtraTabControl();
            this.overviewTabPage = new MyXtraTabPage();
            this.dashboardTabPage = new MyXtraTabPage();
            this.detailsTabPage = new MyXtraTabPage();
            this.notifyChangedTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.overviewTabPage.SuspendLayout();
            this.detailsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("tabControl.AppearancePage.Header.Font")));
            this.tabControl.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.IsForMainWindow = true;
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedTabPage = this.overviewTabPage;
            this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.dashboardTabPage,
            this.overviewTabPage,
            this.detailsTabPage});
            this.tabControl.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.tabControlSelectedPageChanged);
            // 
            // overviewTabPage
            // 
            this.overviewTabPage.Controls.Add(this.summaryWebBrowser);
            this.overviewTabPage.Name = "overviewTabPage";
            resources.ApplyResources(this.overviewTabPage, "overviewTabPage");
            // 
            // summaryWebBrowser
            // 
            this.summaryWebBrowser.AllowPrint = false;
            this.summaryWebBrowser.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("summaryWebBrowser.Appearance.Font")));
            this.summaryWebBrowser.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.summaryWebBrowser, "summaryWebBrowser");
            this.summaryWebBrowser.Name = "summaryWebBrowser";
            // 
            // dashboardTabPage
            // 
            this.dashboardTabPage.Name = "dashboardTabPage";
            resources.ApplyResources(this.dashboardTabPage, "dashboardTabPage");
            // 
            // detailsTabPage
            // 
            this.detailsTabPage.Controls.Add(this.detailsWebBrowser);
            this.detailsTabPage.Name = "detailsTabPage";
            resources.ApplyResources(this.detailsTabPage, "detailsTabPage");
            // 
            // detailsWebBrowser
            // 
            this.detailsWebBrowser.AllowPrint = false;
            resources.ApplyResources(this.detailsWebBrowser, "detailsWebBrowser");
            this.detailsWebBrowser.Name = "detailsWebBrowser";
            // 
            // notifyChangedTimer
            // 
            this.notifyChangedTimer.Tick += new System.EventHandler(this.notifyChangedTimerTick);
            // 
            // MainAreaControl
            // 
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("MainAreaControl.Appearance.Font")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "MainAreaControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.mainAreaControlLoad);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.overviewTabPage.ResumeLayout(false);
            this.detailsTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Puts the tab control into the single auto-sized cell of a TablePanel docked to fill this
        /// control, with single-line, non-stretched headers, and docks both browsers. Font changes,
        /// handle creation, Load and DPI changes each queue a metrics pass. A font change also
        /// applies the fonts at once.
        /// </summary>
        private void initializeMainAreaLayout()
        {
            SuspendLayout();
            try
            {
                Padding = Padding.Empty;
                TablePanel table = new TablePanel
                {
                    Name = "mainAreaTablePanel",
                    Dock = DockStyle.Fill,
                    Padding = Padding.Empty,
                    Margin = Padding.Empty
                };
                table.Columns.Add(new TablePanelColumn(
                    TablePanelEntityStyle.AutoSize, 100f));
                table.Rows.Add(new TablePanelRow(
                    TablePanelEntityStyle.AutoSize, 100f));
                Controls.Add(table);

                DialogTableLayout.AddCell(
                    table,
                    tabControl,
                    0,
                    0,
                    Padding.Empty);
                tabControl.MultiLine = DefaultBoolean.False;
                tabControl.HeaderAutoFill = DefaultBoolean.False;
                table.BringToFront();

                foreach (ExtendedWebBrowserWebView2UserControl browser in new[]
                {
                    summaryWebBrowser,
                    detailsWebBrowser
                })
                {
                    Control browserControl = (Control)browser;
                    browserControl.Dock = DockStyle.Fill;
                    browserControl.Margin = Padding.Empty;
                    browserControl.HandleCreated += (_, __) => queueMainAreaMetrics();
                }
            }
            finally
            {
                ResumeLayout(true);
            }

            FontChanged += (_, __) =>
            {
                applyMainAreaMetrics();
                queueMainAreaMetrics();
            };
            HandleCreated += (_, __) => queueMainAreaMetrics();
            tabControl.HandleCreated += (_, __) => queueMainAreaMetrics();
            Load += (_, __) => queueMainAreaMetrics();
            DpiChangedAfterParent += (_, __) => queueMainAreaMetrics();
            // Applied once now, because before a handle exists queueMainAreaMetrics does nothing.
            applyMainAreaMetrics();
        }
        /// <summary>
        /// True while a metrics pass is posted but has not yet run; further requests in that window
        /// are dropped.
        /// </summary>
        private bool _mainAreaMetricsQueued;
        private bool _isProjectLoaded;
        /// <summary>
        /// Set once by disposeMainAreaContent; it blocks later metrics passes and repeated
        /// teardown.
        /// </summary>
        private bool _mainAreaContentDisposed;
        /// <summary>
        /// Coalesces requests: this control, the tab control and both browsers can each raise
        /// HandleCreated in a row, but only one pass is posted. BeginInvoke needs a handle, so
        /// without one the request is dropped. The flag is cleared before applying, so a request
        /// made during the pass posts a new one.
        /// </summary>
        private void queueMainAreaMetrics()
        {
            if (_mainAreaMetricsQueued
                || !IsHandleCreated
                || IsDisposed
                || Disposing
                || _mainAreaContentDisposed)
            {
                return;
            }
            _mainAreaMetricsQueued = true;
            BeginInvoke((Action)(() =>
            {
                _mainAreaMetricsQueued = false;
                if (!IsDisposed
                    && !Disposing
                    && !_mainAreaContentDisposed)
                {
                    applyMainAreaMetrics();
                }
            }));
        }
        /// <summary>
        /// Copies this control's Font onto the tab control, onto all three header appearances (with
        /// UseFont on so the appearance font is used), onto each page, both browsers and every
        /// control on the dashboard page.
        /// </summary>
        private void applyMainAreaMetrics()
        {
            if (IsDisposed
                || Disposing
                || _mainAreaContentDisposed)
            {
                return;
            }
            tabControl.Font = Font;
            foreach (AppearanceObject appearance in new[]
            {
                tabControl.AppearancePage.Header,
                tabControl.AppearancePage.HeaderActive,
                tabControl.AppearancePage.HeaderHotTracked
            })
            {
                appearance.Font = Font;
                appearance.Options.UseFont = true;
            }
            foreach (MyXtraTabPage page in new[]
            {
                overviewTabPage,
                detailsTabPage,
                dashboardTabPage
            })
            {
                page.Font = Font;
            }
            summaryWebBrowser.Font =
                detailsWebBrowser.Font = Font;
            foreach (Control dashboardControl in dashboardTabPage.Controls)
            {
                dashboardControl.Font = Font;
            }
        }
        /// <summary>
        /// Runs only once. Selection handling is suppressed and the handler detached before the
        /// pages are disposed, so disposing them cannot start a fill. Queued work is canceled
        /// without waiting and the group is dropped.
        /// </summary>
        private void disposeMainAreaContent()
        {
            if (_mainAreaContentDisposed)
            {
                return;
            }
            _mainAreaContentDisposed = true;
            _ignoreSelectedPageChanged = true;
            notifyChangedTimer?.Stop();
            if (tabControl != null)
            {
                tabControl.SelectedPageChanged -= tabControlSelectedPageChanged;
            }
            CancelEnqueuedBackgroundActions(false);
            _backgroundActionsGroup = null;
            overviewTabPage?.Dispose();
            detailsTabPage?.Dispose();
            dashboardTabPage?.Dispose();
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Shows the details browser's status text in the main form's status bar.
        /// </summary>
        private void detailsWebBrowserStatusTextChanged(object sender, EventArgs e)
        {
            MainHost.Current.MainForm.StatusBarMainText = detailsWebBrowser.StatusText;
        }

        private void summaryWebBrowserStatusTextChanged(object sender, EventArgs e)
        {
            MainHost.Current.MainForm.StatusBarMainText = summaryWebBrowser.StatusText;
        }

        #endregion

        /// <summary>
        /// Fills the given page once per selection. It returns early while selection handling is
        /// suppressed or when the page is already listed. Otherwise it cancels other queued work
        /// without waiting, starts the page-specific fill and records the page. Any page other than
        /// the three known ones throws ArgumentException. Example: after one tick shows overview,
        /// switching to details and back fills details once and does not fill overview again.
        /// </summary>
        private void handleSelectedTabChange(MyXtraTabPage tabPage)
        {
            if (_ignoreSelectedPageChanged)
            {
                return;
            }

            if (_mustCalcs.Contains(tabPage))
            {
                return;
            }

            CancelEnqueuedBackgroundActions(false);

            if (ReferenceEquals(tabPage, overviewTabPage))
            {
                handleSelectedTabChangeSummaryPage();
            }
            else if (ReferenceEquals(tabPage, detailsTabPage))
            {
                handleSelectedTabChangeDetailsPage();
            }
            else if (ReferenceEquals(tabPage, dashboardTabPage))
            {
                handleSelectedTabChangeDashboardPage();
            }
            else
            {
                throw new ArgumentException();
            }

            _mustCalcs.Add(tabPage);
        }

        /// <summary>
        /// Renders the overview template into the summary browser.
        /// </summary>
        private void handleSelectedTabChangeSummaryPage()
        {
            doFillBrowserWithRenderedText(
                _relativeSummaryFilePath,
                summaryWebBrowser,
                overviewTabPage);
        }

        private void handleSelectedTabChangeDetailsPage()
        {
            doFillBrowserWithRenderedText(
                _relativeDetailsFilePath,
                detailsWebBrowser,
                detailsTabPage);
        }

        #region event handlers

        /// <summary>
        /// Only stores the holder and restarts the timer; type is not used. Rapid selections within
        /// the hover interval keep restarting the timer, so only the last holder is filled. A null
        /// holder leads the tick to show the empty summary template.
        /// </summary>
        public void NotifyTreeSelectionChanged(TreeItemHolderBase tih,
            TreeSelectionType type)
        {
            _tih = tih;

            notifyChangedTimer.Stop();
            notifyChangedTimer.Start();
        }

        private void notifyChangedTimerTick(object sender, EventArgs e)
        {
            // Stops itself first, so it fires once per burst of selections.
            notifyChangedTimer.Stop();
            Project project = MainHost.Current.CurrentProject;
            // IsProjectLoaded stays false while a project opens and its user signs in, which the
            // project's own IsLoaded already reports as loaded; the load selects again after that.
            if ((project == null) || (!project.IsLoaded) || !IsProjectLoaded)
            {
                return;
            }

            tabControl.SuspendLayout();
            try
            {
                // Emptying the list lets each page be filled again for the new selection.
                _mustCalcs.Clear();
                // The selected position, not the page, is restored after pages are shown or
                // hidden. Example: with dashboard, overview and details at index 0, a holder
                // without a dashboard removes it, and index 0 then selects overview.
                int index = tabControl.SelectedTabPageIndex;
                if (_tih == null)
                {
                    _relativeSummaryFilePath = @"empty\main-summary.html";
                    _relativeDetailsFilePath = null;
                    _hasDashboard = false;
                    _hasDetailsTab = false;
                }
                else
                {
                    _relativeSummaryFilePath = _tih.HtmlSummaryTemplateRelativeFilePath;
                    _relativeDetailsFilePath = _tih.HtmlDetailsTemplateRelativeFilePath;
                    _hasDashboard = _tih.HasDashboard;
                    // Any null link in this chain counts as false, hiding the details tab.
                    _hasDetailsTab = _tih.Item?.Project?.Settings?.ShowDetailTabs == true;
                }

                // Suppressed so that showing, hiding and reselecting pages do not each start a
                // fill. The previous value is restored rather than cleared, which keeps the
                // permanent suppression set at teardown.
                bool oldIgnore = _ignoreSelectedPageChanged;
                _ignoreSelectedPageChanged = true;
                try
                {
                    showHideTabPage(
                        detailsTabPage,
                        _hasDetailsTab
                        && (!string.IsNullOrEmpty(_relativeDetailsFilePath)),
                        false);
                    showHideTabPage(
                        dashboardTabPage,
                        _hasDashboard,
                        true);
                    tabControl.SelectedTabPageIndex = index;
                }
                finally
                {
                    _ignoreSelectedPageChanged = oldIgnore;
                }
                // One explicit fill for whatever page ends up selected.
                handleSelectedTabChange(
                    (MyXtraTabPage)tabControl.SelectedTabPage);
            }
            finally
            {
                tabControl.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Adds a missing page when visible is true, at the front if front is set and otherwise at
        /// the end. It removes a present page when visible is false. A page already in the wanted
        /// state is left where it is, so repeated calls change nothing.
        /// </summary>
        private void showHideTabPage(MyXtraTabPage tabPage, bool visible, bool front)
        {
            XtraTabPageCollection pages = tabControl.TabPages;
            if (visible && (!pages.Contains(tabPage)))
            {
                if (front)
                {
                    pages.Insert(0, tabPage);
                }
                else
                {
                    pages.Add(tabPage);
                }
            }
            else if ((!visible) && pages.Contains(tabPage))
            {
                // Ignore it, if the group is not available yet.
                try
                {
                    pages.Remove(tabPage);
                }
                catch (ThreadPoolCannotCreateWorkItemGroupException x)
                {
                    LogCentral.Current.LogInfo("Ignoring exception while removing tab page.", x);
                }
                catch (NullReferenceException x)
                {
                    LogCentral.Current.LogInfo("Ignoring exception while removing tab page.", x);
                }
            }
        }


        /// <summary>
        /// Starts with only the overview page; details and dashboard appear on the first timer tick
        /// that asks for them.
        /// </summary>
        private void mainAreaControlLoad(object sender, EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return;
            }

            showHideTabPage(detailsTabPage, false, false);
            showHideTabPage(dashboardTabPage, false, true);
        }

        /// <summary>
        /// User tab switches go through the same once-per-selection filling as the timer tick.
        /// </summary>
        private void tabControlSelectedPageChanged(object sender, TabPageChangedEventArgs e)
        {
            handleSelectedTabChange((MyXtraTabPage)tabControl.SelectedTabPage);
        }

        #endregion

        /// <summary>
        /// Hides details and dashboard and blanks the summary browser; the details browser and the
        /// filled-page list are left unchanged.
        /// </summary>
        public void Clear()
        {
            showHideTabPage(detailsTabPage, false, false);
            showHideTabPage(dashboardTabPage, false, true);

            summaryWebBrowser.SafeNavigateToBlankPage();
        }

        /// <summary>
        /// Blanks the browser when the main form exists and the template path is null or empty.
        /// Otherwise it shows the load icon and passes a callback that blanks the browser on its UI
        /// thread. It then queues rendering through DesktopViewClient.Open with the template path
        /// and one ID and table name per selected holder. When the work neither failed nor was
        /// canceled, the UI step navigates the browser to the resulting Uri.
        /// </summary>
        private void doFillBrowserWithRenderedText(string relativeSourceFilePath,
            IEmbeddedBrowserHost browser,
            MyXtraTabPage tabPage)
        {
            MainForm f = MainHost.Current.MainForm;
            if ((f == null) || f.IsClosingProject)
            {
                return;
            }

            // Load with empty document.
            if (string.IsNullOrEmpty(relativeSourceFilePath))
            {
                browser.SafeNavigateToBlankPage();
                return;
            }

            TabPageLoadIconSwitcher tpis = new TabPageLoadIconSwitcher(
                tabPage,
                () =>
                {
                    FormHelper.InvokeNonBlockingOnUiThread(
                        browser.BrowserHostControl,
                        () => browser.SafeNavigateToBlankPage());
                });

            // Selected holders are taken on the UI thread before queuing, so the background work
            // uses this collection rather than reading the tree view.
            MainHost thisMainHost = MainHost.Current;
            TreeItemHolderBaseCollection tihs = thisMainHost.MainForm.MainTree.TreeView
                .CurrentSelectedItemHolders;
            enqueueBackgroundAction(
                "Filling browser with rendered text",
                (ThreadQueueWorkItemCallbackParameters state) =>
                    {
                        try
                        {
                            // Null holders or items map to ID 0 and a null table name.
                            state.PostExecuteTag =
                                DesktopViewClient.Open(
                                    new RuntimeClientServerShared.CommunicationModels.MainHtmlRendering.MainHtmlRenderingInfoModel
                                    {
                                        RelativeTemplateFilePath = relativeSourceFilePath,
                                        Items = tihs
                                            .Select(tih =>
                                                new RuntimeClientServerShared.CommunicationModels.MainHtmlRendering.MainHtmlRenderingSingleItemInfoModel
                                                {
                                                    ID = tih?.Item?.ID ?? 0,
                                                    TableName = tih?.Item?.TableName
                                                })
                                            .ToArray()
                                    });
                        }
                        finally
                        {
                            tpis.MarkAsFinished();
                        }
                    },
                state =>
                    {
                        // Logged for every outcome, including failure and cancellation.
                        LogCentral.Current.LogInfo("Inside post-execute method for '" + state.Description + "'.");
                        if ((state.Exception == null) && (state.IsCanceled == false))
                        {
                            try
                            {
                                FormHelper.InvokeNonBlockingOnUiThread(
                                    browser.BrowserHostControl,
                                    () =>
                                        {
                                            try
                                            {
                                                if (state.Exception != null)
                                                {
                                                    browser.SafeNavigateToBlankPage();
                                                    return;
                                                }

                                                if (state.IsCanceled == false)
                                                {
                                                    Uri urlInformation = (Uri)state.Tag;
                                                    browser.SafeNavigateToUrl(urlInformation);
                                                }
                                            }
                                            finally
                                            {
                                                tpis.MarkAsFinished();
                                            }
                                        });
                            }
                            finally
                            {
                                tpis.MarkAsFinished();
                            }
                        }
                        else
                        {
                            // The load icon is marked finished on this path too, so failure and
                            // cancellation also end it.
                            tpis.MarkAsFinished();
                        }
                    });
        }
    }
}
