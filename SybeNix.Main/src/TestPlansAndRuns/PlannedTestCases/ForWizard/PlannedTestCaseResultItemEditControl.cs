/*
 * Edits one planned test case result in a split view: the first panel holds a tab control (result
 * editor, promoted attributes, attachments, bug trackers, information) and the second shows an
 * HTML summary of the result's variant. CoreLoad reloads the item, starts retest evidence, swaps
 * the inner editor between quick and full kinds, then fills lists before controls; CoreStore
 * writes control values back, decides whether modify user and date are set, binds the evidence and
 * stores. The splitter position is restored on Load under a per-form key prefix and saved on user
 * moves, while moves caused by resizing are deferred until Dispose. Protected virtual Create and
 * Read hooks supply child controls and host settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTab;
using DevExpress.XtraTab.ViewInfo;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCasesQuick.ForWizard;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.AppHost;
using SybeNix.Main.Attributes;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.EmbeddedBrowser;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.BugTracker.BugTrackerItemEditing;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Main.Attachments;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using DevExpress.Utils;
using ExtendedControlsLibrary.Skinning.CustomSplitContainer;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCases.ForWizard
{
    public class PlannedTestCaseResultItemEditControl : SybeNix.Main.Helper.Base.ExtendedUserControlBase, SybeNix.DynamicScripting.Code.TemplateScripting.IRenderScopeContextProvider
    {
        /// <summary>
        /// Split container that reports whether its own size is being changed, so the SplitterMoved
        /// handler can tell layout-driven moves from user drags.
        /// </summary>
        private sealed class ResultSplitContainer : MySimpleSplitContainerControl
        {
            internal bool IsChangingBounds
            {
                get;
                private set;
            }

            /// <summary>
            /// Only width or height changes set the flag; a pure move keeps it false. The previous
            /// value is restored in finally, so a nested call cannot clear the flag while an outer
            /// resize is still running, and an exception from the base call cannot leave it stuck
            /// on.
            /// </summary>
            protected override void SetBoundsCore(
                int x,
                int y,
                int width,
                int height,
                BoundsSpecified specified)
            {
                bool previous = IsChangingBounds;
                IsChangingBounds = IsChangingBounds
                    || width != Width
                    || height != Height;
                try
                {
                    base.SetBoundsCore(x, y, width, height, specified);
                }
                finally
                {
                    IsChangingBounds = previous;
                }
            }
        }

        /// <summary>
        /// Panel that keeps a one-pixel border around its docked child: DisplayRectangle is inset
        /// by 1 on each side and OnPaint draws the frame in the freed pixels. ResizeRedraw makes
        /// the whole frame repaint on every resize instead of leaving stale edges.
        /// </summary>
        private sealed class ResultBrowserFrame : System.Windows.Forms.Panel
        {
            public ResultBrowserFrame()
            {
                SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
            }

            public override Rectangle DisplayRectangle
            {
                get
                {
                    Rectangle bounds = ClientRectangle;
                    // For a 100x50 client area the children get (1, 1, 98, 48); Math.Max keeps
                    // width and height at 0 for areas narrower or shorter than 2 pixels.
                    return new Rectangle(
                        1,
                        1,
                        Math.Max(0, bounds.Width - 2),
                        Math.Max(0, bounds.Height - 2));
                }
            }

            protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
            {
                base.OnPaint(e);
                // Below 2 pixels there is no interior to frame. For a 100x50 client the rectangle
                // runs from (0,0) with size 99x49, which with a 1-pixel pen covers columns 0 to 99
                // and rows 0 to 49.
                if (ClientSize.Width < 2 || ClientSize.Height < 2)
                {
                    return;
                }

                using Pen border = new Pen(SystemColors.ControlDark, 1F);
                e.Graphics.DrawRectangle(
                    border,
                    0,
                    0,
                    ClientSize.Width - 1,
                    ClientSize.Height - 1);
            }
        }

        /// <summary>
        /// Inner editor on the test case tab; null until the first CoreLoad and again after
        /// ClearResult or Dispose.
        /// </summary>
        private IPlannedTestCaseResultItemEditControl _editControl;
        /// <summary>
        /// While true, SplitterMoved does not save; set around restoring and programmatic splitter
        /// adjustments.
        /// </summary>
        private bool _ignoreSplitterMove;
        /// <summary>
        /// Form name plus a dot, set on Load; stays null when the control has no form, so state is
        /// then stored without a form-specific prefix.
        /// </summary>
        private string _storagePrefix;
        private bool _isReadOnly;
        private System.ComponentModel.IContainer components;
        private SybeNix.Main.Helper.EmbeddedBrowser.ExtendedWebBrowserWebView2UserControl testCaseHtmlControl;
        private AttachmentsControl attachmentsControl;
        private ResultSplitContainer plannedTestCaseResultItemSplitContainer;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl mainTabControl;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage testCaseTabPage;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attachmentsTabPage;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
        private SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage bugTrackerTabPage;
        private MultipleBugTrackerItemControl bugTrackerItemsControl;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage promotedAttributesTabPage;
        private PromotedAttributesControl promotedAttributesControl;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Re-entry guard for UpdateResultSplitterMetrics, whose own changes to the splitter can
        /// raise SizeChanged again.
        /// </summary>
        private bool _adjustingResultSplitter;
        /// <summary>
        /// Becomes true only after the saved splitter state has been restored on Load;
        /// resize-driven moves before that are not marked as pending.
        /// </summary>
        private bool _resultSplitterStateLoaded;
        /// <summary>
        /// Set when a resize moved the splitter after loading; SavePendingResultSplitterPosition
        /// writes it on Dispose.
        /// </summary>
        private bool _resultSplitterBoundsDirty;

        /// <summary>
        /// Pushes the loaded item into the child controls. The bug tracker list is notified only
        /// when the module is enabled and allows multiple bugs, matching the case in which
        /// InitiallyFillLists keeps and initializes that tab. The preview is refreshed last.
        /// </summary>
        public override void FillItemToControls()
        {
            base.FillItemToControls();

            _editControl?.NotifyFillItemToControls();

            attachmentsControl.Initialize(PlannedTestCaseResultItem);

            if (ReadResultBugTrackerEnabled() == true
                && ReadResultMultipleBugs() == true)
            {
                bugTrackerItemsControl.NotifyLoaded(PlannedTestCaseResultItem);
            }

            LoadResultPreview();
        }

        /// <summary>
        /// Decides which optional tabs stay and binds lists. A disabled bug tracker removes its tab
        /// only on the first call, guarded by EverSetBugTrackerVisibility; an enabled tracker in
        /// single-bug mode removes the tab on every call. The information page is bound only while
        /// it is still in the tab control.
        /// </summary>
        public override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            _editControl?.NotifyInitiallyFillLists();

            if (!EverSetBugTrackerVisibility
                && ReadResultBugTrackerEnabled() == false)
            {
                mainTabControl.TabPages.Remove(bugTrackerTabPage);
            }

            if (ReadResultBugTrackerEnabled() == true)
            {
                if (ReadResultMultipleBugs() == true)
                {
                    bugTrackerItemsControl.Initialize(PlannedTestCaseResultItem);
                    bugTrackerItemsControl.AllowEdit = !IsReadOnly;
                }
                else
                {
                    mainTabControl.TabPages.Remove(bugTrackerTabPage);
                }
            }

            EverSetBugTrackerVisibility = true;

            if (mainTabControl.TabPages.Contains(informationTabPage))
            {
                BindResultInformation();
            }
        }

        private void fillControlsToItem()
        {
            _editControl?.NotifyFillControlsToItem();
        }

        /// <summary>
        /// Creates the inner editor on first use and recreates it when the loaded item's quick flag
        /// differs from the current editor's kind, e.g. switching from a full result to a quick
        /// one.
        /// </summary>
        private void ensureTestCaseControls()
        {
            bool isQuick = ReadResultIsQuick();
            if (_editControl == null)
            {
                addEditControl(isQuick);
                return;
            }

            if (isQuick != _editControl.IsQuick)
            {
                removeEditControl();
                addEditControl(isQuick);
            }
        }

        /// <summary>
        /// Order matters: the editor is notified first, then the field is cleared before
        /// Controls.Remove and Dispose, so anything running during those calls that reads
        /// _editControl finds null.
        /// </summary>
        private void removeEditControl()
        {
            IPlannedTestCaseResultItemEditControl current = _editControl;
            if (current == null)
            {
                return;
            }

            current.NotifyBeforeRemove();
            _editControl = null;
            testCaseTabPage.Controls.Remove(current.Self);
            current.Self.Dispose();
        }

        /// <summary>
        /// Leaves the control empty: the editor is removed, the item dropped, and any lock message
        /// taken away so the tab control is visible again.
        /// </summary>
        internal void ClearResult()
        {
            removeEditControl();
            PlannedTestCaseResultItem = null;
            SetUnlockedByOther();
        }

        /// <summary>
        /// The editor is added to the tab page before NotifyCreated(this), and
        /// NotifyReadOnlyChanged then lets it pick up the current IsReadOnly value.
        /// </summary>
        private void addEditControl(bool isQuick)
        {
            _editControl = CreateResultEditControl(isQuick);
            _editControl.Self.Dock = DockStyle.Fill;
            testCaseTabPage.Controls.Add(_editControl.Self);
            _editControl.NotifyCreated(this);
            _editControl.NotifyReadOnlyChanged();
        }

        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl _lockedLabel;

        /// <summary>
        /// Replaces the tab control by a centred, unwrapped message added to the tab control's
        /// parent; repeated calls only update the text. A null message shows an empty label.
        /// IsLockedByOther reports true while the label exists.
        /// </summary>
        internal void SetLockedByOther(string message)
        {
            if (_lockedLabel == null)
            {
                _lockedLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl
                {
                    Text = message ?? string.Empty,
                    Dock = DockStyle.Fill,
                    AutoSizeMode = LabelAutoSizeMode.None,
                    Padding = new Padding(LogicalToDeviceUnits(20)),
                };
                _lockedLabel.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
                _lockedLabel.Appearance.TextOptions.VAlignment = VertAlignment.Center;
                _lockedLabel.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
                _lockedLabel.Appearance.Options.UseTextOptions = true;
                mainTabControl.Parent?.Controls.Add(_lockedLabel);
                mainTabControl.Visible = false;
            }
            else
            {
                _lockedLabel.Text = message ?? string.Empty;
            }
        }

        /// <summary>
        /// Does nothing when no lock label is shown; otherwise removes and disposes it and shows
        /// the tab control again.
        /// </summary>
        internal void SetUnlockedByOther()
        {
            if (_lockedLabel != null)
            {
                mainTabControl.Parent?.Controls.Remove(_lockedLabel);
                _lockedLabel.Dispose();
                _lockedLabel = null;
                mainTabControl.Visible = true;
            }
        }

        public PlannedTestCaseResultItemEditControl()
        {
            this.InitializeComponent();

            // Event wiring and settings reads are skipped in the designer, where host services are
            // not used. The promoted attributes tab is removed unless the project setting asks for
            // it, and a custom tab title is used only when it is non-empty.
            if (!DesignModeHelper.IsDesignMode)
            {
                attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;
                attachmentsControl.NeedUpdateAttachmentCount += attachmentsControl_NeedUpdateAttachmentCount;
                attachmentsControl.AllowImport = true;
                attachmentsControl.AllowEdit = true;

                bugTrackerItemsControl.NeedUpdateItemCount += bugTrackerItemsControl_NeedUpdateItemCount;
                bugTrackerItemsControl.NeedUpdateItem += bugTrackerItemsControl_NeedUpdateItem;

                ConfigureResultInformationPage();

                if (ReadResultSettings().ShowTestRunPromotedAttributesOnSeparateTab == false)
                {
                    mainTabControl.TabPages.Remove(promotedAttributesTabPage);
                }
                else
                {
                    string separateTabName = ReadResultSettings().TestRunPromotedAttributesSeparateTabName;
                    if (!string.IsNullOrEmpty(separateTabName))
                    {
                        promotedAttributesTabPage.Text = separateTabName;
                    }
                }

                // Matches the preview frame's background to this control so the area inside the
                // border blends in.
                panel1.BackColor = BackColor;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowPreview
        {
            // The preview is the second panel; hiding it collapses that panel, and
            // UpdateResultSplitterMetrics then resets both minimum sizes to 0 and leaves the
            // distance alone.
            get => !plannedTestCaseResultItemSplitContainer.Panel2Collapsed;
            set
            {
                plannedTestCaseResultItemSplitContainer.Panel2Collapsed = !value;
                UpdateResultSplitterMetrics();
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                // Child controls are updated only on a real change, so assigning the same value
                // costs nothing.
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    ApplyResultReadOnly();
                }
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal MultipleBugTrackerItemControl BugTrackerItemsControl => bugTrackerItemsControl;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool IsLockedByOther => _lockedLabel != null;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AttachmentsControl AttachmentsControl => attachmentsControl;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal PlannedTestCaseResultItem PlannedTestCaseResultItem
        {
            get;
            set;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        DBObjectBaseCollection IRenderScopeContextProvider.SelectedObjects => ReadResultScopeVariant() is PlannedTestCaseVariant variant
            ? new DBObjectBaseCollection { variant }
            : new DBObjectBaseCollection();

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool EverSetBugTrackerVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// A splitter position moved by a resize is saved first, while the split container is still
        /// alive; the editor is then removed, and tab pages no longer in the tab control are
        /// disposed explicitly, since they are no longer reached through it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SavePendingResultSplitterPosition();
                removeEditControl();
                DisposeDetachedResultPages();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Besides the designer layout, three child controls come from protected virtual factories.
        /// These run during the base constructor, before a subclass constructor body, so overrides
        /// must not depend on subclass fields set there. InitializeResultHostLayout at the end
        /// overrides several designer settings, including FixedPanel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlannedTestCaseResultItemEditControl));
            this.plannedTestCaseResultItemSplitContainer = new ResultSplitContainer();
            this.mainTabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.testCaseTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.promotedAttributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.promotedAttributesControl = this.CreateResultPromotedAttributes();
            this.attachmentsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.attachmentsControl = this.CreateResultAttachments();
            this.bugTrackerTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.bugTrackerItemsControl = this.CreateResultBugTracker();
            this.informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.propertyGrid = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
            this.testCaseHtmlControl = new SybeNix.Main.Helper.EmbeddedBrowser.ExtendedWebBrowserWebView2UserControl();
            this.panel1 = new ResultBrowserFrame();
            ((System.ComponentModel.ISupportInitialize)(this.plannedTestCaseResultItemSplitContainer)).BeginInit();
            this.plannedTestCaseResultItemSplitContainer.Panel1.SuspendLayout();
            this.plannedTestCaseResultItemSplitContainer.Panel2.SuspendLayout();
            this.plannedTestCaseResultItemSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainTabControl)).BeginInit();
            this.mainTabControl.SuspendLayout();
            this.promotedAttributesTabPage.SuspendLayout();
            this.attachmentsTabPage.SuspendLayout();
            this.bugTrackerTabPage.SuspendLayout();
            this.informationTabPage.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.plannedTestCaseResultItemSplitContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            resources.ApplyResources(this.plannedTestCaseResultItemSplitContainer, "plannedTestCaseResultItemSplitContainer");
            this.plannedTestCaseResultItemSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.plannedTestCaseResultItemSplitContainer.Name = "plannedTestCaseResultItemSplitContainer";
            resources.ApplyResources(this.plannedTestCaseResultItemSplitContainer.Panel1, "plannedTestCaseResultItemSplitContainer.Panel1");
            this.plannedTestCaseResultItemSplitContainer.Panel1.Controls.Add(this.mainTabControl);
            resources.ApplyResources(this.plannedTestCaseResultItemSplitContainer.Panel2, "plannedTestCaseResultItemSplitContainer.Panel2");
            this.plannedTestCaseResultItemSplitContainer.Panel2.Controls.Add(this.panel1);
            this.plannedTestCaseResultItemSplitContainer.SplitterMoved += plannedTestCaseResultItemSplitContainer_SplitterMoved;
            this.mainTabControl.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("mainTabControl.AppearancePage.Header.Font")));
            this.mainTabControl.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(this.mainTabControl, "mainTabControl");
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.SelectedTabPage = this.testCaseTabPage;
            this.mainTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.testCaseTabPage,
            this.promotedAttributesTabPage,
            this.attachmentsTabPage,
            this.bugTrackerTabPage,
            this.informationTabPage});
            resources.ApplyResources(this.testCaseTabPage, "testCaseTabPage");
            this.testCaseTabPage.Name = "testCaseTabPage";
            this.promotedAttributesTabPage.Controls.Add(this.promotedAttributesControl);
            resources.ApplyResources(this.promotedAttributesTabPage, "promotedAttributesTabPage");
            this.promotedAttributesTabPage.Name = "promotedAttributesTabPage";
            this.promotedAttributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("promotedAttributesControl.Appearance.Font")));
            this.promotedAttributesControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.promotedAttributesControl, "promotedAttributesControl");
            this.promotedAttributesControl.ItemToEdit = null;
            this.promotedAttributesControl.Name = "promotedAttributesControl";
            this.promotedAttributesControl.Hidden += promotedAttributesControl_Hidden;
            resources.ApplyResources(this.attachmentsTabPage, "attachmentsTabPage");
            this.attachmentsTabPage.Controls.Add(this.attachmentsControl);
            this.attachmentsTabPage.Name = "attachmentsTabPage";
            this.attachmentsControl.AllowEdit = false;
            this.attachmentsControl.AllowImport = false;
            this.attachmentsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attachmentsControl.Appearance.Font")));
            this.attachmentsControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.attachmentsControl, "attachmentsControl");
            this.attachmentsControl.Name = "attachmentsControl";
            resources.ApplyResources(this.bugTrackerTabPage, "bugTrackerTabPage");
            this.bugTrackerTabPage.Controls.Add(this.bugTrackerItemsControl);
            this.bugTrackerTabPage.Name = "bugTrackerTabPage";
            this.bugTrackerItemsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("bugTrackerItemsControl.Appearance.Font")));
            this.bugTrackerItemsControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.bugTrackerItemsControl, "bugTrackerItemsControl");
            this.bugTrackerItemsControl.Name = "bugTrackerItemsControl";
            resources.ApplyResources(this.informationTabPage, "informationTabPage");
            this.informationTabPage.Controls.Add(this.propertyGrid);
            this.informationTabPage.Name = "informationTabPage";
            this.propertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Appearance.Font")));
            this.propertyGrid.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.ShowCategories = true;
            this.testCaseHtmlControl.AllowPrint = false;
            this.testCaseHtmlControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCaseHtmlControl.Appearance.Font")));
            this.testCaseHtmlControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.testCaseHtmlControl, "testCaseHtmlControl");
            this.testCaseHtmlControl.Name = "testCaseHtmlControl";
            this.testCaseHtmlControl.WebBrowserShortcutsEnabled = true;
            this.panel1.Controls.Add(this.testCaseHtmlControl);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("PlannedTestCaseResultItemEditControl.Appearance.Font")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.plannedTestCaseResultItemSplitContainer);
            this.Name = "PlannedTestCaseResultItemEditControl";
            resources.ApplyResources(this, "$this");
            InitializeResultHostLayout();
            this.Load += plannedTestCaseResultItemEditControl_Load;
            this.plannedTestCaseResultItemSplitContainer.Panel1.ResumeLayout(false);
            this.plannedTestCaseResultItemSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.plannedTestCaseResultItemSplitContainer)).EndInit();
            this.plannedTestCaseResultItemSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainTabControl)).EndInit();
            this.mainTabControl.ResumeLayout(false);
            this.promotedAttributesTabPage.ResumeLayout(false);
            this.attachmentsTabPage.ResumeLayout(false);
            this.bugTrackerTabPage.ResumeLayout(false);
            this.informationTabPage.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Writes current edits into the item before attachments are imported, and calls
        /// StoreIfEmpty when the item reports IsEmpty.
        /// </summary>
        private void attachmentsControl_BeforeImport(object sender, EventArgs e)
        {
            fillControlsToItem();
            if (PlannedTestCaseResultItem?.IsEmpty == true)
            {
                PlannedTestCaseResultItem.StoreIfEmpty();
            }
        }

        private void attachmentsControl_NeedUpdateAttachmentCount(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows the bug count in the tab title using the localized format string.
        /// </summary>
        private void bugTrackerItemsControl_NeedUpdateItemCount(object sender, EventArgs e)
        {
            this.bugTrackerTabPage.Text = string.Format(Properties.Resources.BugTrackerCount, this.bugTrackerItemsControl.BugTrackerItemCount);
        }

        /// <summary>
        /// The bug tracker list asks for current control values, so edits are written into the item
        /// first.
        /// </summary>
        private void bugTrackerItemsControl_NeedUpdateItem(object sender, EventArgs e)
        {
            fillControlsToItem();
        }

        protected virtual AttachmentsControl CreateResultAttachments()
        {
            return new AttachmentsControl();
        }

        protected virtual MultipleBugTrackerItemControl CreateResultBugTracker()
        {
            return new MultipleBugTrackerItemControl();
        }

        protected virtual PromotedAttributesControl CreateResultPromotedAttributes()
        {
            return new PromotedAttributesControl();
        }

        /// <summary>
        /// The full editor receives the promoted attributes control so the two can work with the
        /// same attributes; the quick editor does not.
        /// </summary>
        protected virtual IPlannedTestCaseResultItemEditControl CreateResultEditControl(bool quick)
        {
            if (!quick)
            {
                return new PlannedTestCaseResultItemCoreEditControl
                {
                    OtherPromotedAttributesControl = promotedAttributesControl
                };
            }
            else
            {
                return new PlannedTestCaseResultItemCoreQuickEditControl();
            }
        }

        #region Result master-detail layout

        /// <summary>
        /// Forces a flat, fill-docked layout: paddings are cleared, all content controls fill their
        /// parents with no size limits, and FixedPanel is reset to None. Splitter limits are
        /// recomputed on every container resize and after DPI changes.
        /// </summary>
        private void InitializeResultHostLayout()
        {
            Padding = Padding.Empty;

            plannedTestCaseResultItemSplitContainer.Dock = DockStyle.Fill;
            plannedTestCaseResultItemSplitContainer.FixedPanel = FixedPanel.None;
            plannedTestCaseResultItemSplitContainer.BorderStyle = BorderStyle.None;
            mainTabControl.BorderStyle = BorderStyles.NoBorder;
            mainTabControl.BorderStylePage = BorderStyles.Simple;
            panel1.BorderStyle = BorderStyle.None;
            panel1.Padding = Padding.Empty;
            mainTabControl.Dock = DockStyle.Fill;
            mainTabControl.Padding = mainTabControl.Margin = Padding.Empty;

            foreach (XtraTabPage page in mainTabControl.TabPages)
            {
                page.Padding = Padding.Empty;
            }

            Control[] contents = {
                promotedAttributesControl,
                attachmentsControl,
                bugTrackerItemsControl,
                propertyGrid,
                panel1,
                testCaseHtmlControl,
            };
            foreach (Control content in contents)
            {
                content.Dock = DockStyle.Fill;
                content.MinimumSize = content.MaximumSize = Size.Empty;
            }

            plannedTestCaseResultItemSplitContainer.SizeChanged += delegate { UpdateResultSplitterMetrics(); };
            DpiChangedAfterParent += delegate { UpdateResultSplitterMetrics(); };
            UpdateResultSplitterMetrics();
        }

        /// <summary>
        /// Sets minimum panel sizes from the usable width. For usable = 900 device pixels at 100%
        /// scale: preview = min(440, 600) = 440, editing = min(220, 460) = 220, distance clamped to
        /// [440, 680]. For usable = 300: preview = 200, editing = 100, and the distance is forced
        /// to 200.
        /// </summary>
        private void UpdateResultSplitterMetrics()
        {
            MySimpleSplitContainerControl split = plannedTestCaseResultItemSplitContainer;
            if (_adjustingResultSplitter || split == null || split.IsDisposed)
            {
                return;
            }

            // Both flags are raised so the adjustments below neither re-enter this method nor get
            // saved as user moves; the finally block restores them even on the early return.
            _adjustingResultSplitter = true;
            bool oldIgnore = _ignoreSplitterMove;
            _ignoreSplitterMove = true;
            try
            {
                // Minimums are zeroed before the width calculation so a new, smaller distance is
                // not rejected by the old limits.
                split.Panel1MinSize = split.Panel2MinSize = 0;
                split.SplitterWidth = LogicalToDeviceUnits(6);
                int usable = split.ClientSize.Width - split.SplitterWidth;
                // With a collapsed panel or almost no width there is nothing to balance, and the
                // minimums stay at 0.
                if (split.Panel1Collapsed || split.Panel2Collapsed || usable < 2)
                {
                    return;
                }

                int preview = Math.Min(LogicalToDeviceUnits(440), usable * 2 / 3);
                int editing = Math.Min(LogicalToDeviceUnits(220), usable - preview);
                // The distance is clamped before the new minimums are set, keeping the clamped
                // value within the limits that are about to apply.
                split.SplitterDistance = Math.Clamp(split.SplitterDistance, preview, usable - editing);
                split.Panel1MinSize = preview;
                split.Panel2MinSize = editing;
            }
            finally
            {
                _ignoreSplitterMove = oldIgnore;
                _adjustingResultSplitter = false;
            }
        }

        /// <summary>
        /// Only these three pages can be taken out of the tab control; a page that is still inside
        /// it is left for the tab control to dispose.
        /// </summary>
        private void DisposeDetachedResultPages()
        {
            MyXtraTabPage[] pages = { promotedAttributesTabPage, bugTrackerTabPage, informationTabPage };
            foreach (MyXtraTabPage page in pages)
            {
                if (page != null
                    && !page.IsDisposed
                    && !mainTabControl.TabPages.Contains(page))
                {
                    page.Dispose();
                }
            }
        }
        
        #endregion

        
        /// <summary>
        /// Restores the stored splitter position for this hosting form. Saving is suppressed during
        /// the restore so it is not written straight back; UpdateResultSplitterMetrics then clamps
        /// the restored distance to the current width before loading counts as done.
        /// </summary>
        private void plannedTestCaseResultItemEditControl_Load(object sender, EventArgs e)
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                Form parentForm = FindForm();
                if (parentForm != null)
                {
                    _storagePrefix = parentForm.Name + ".";
                }

                _ignoreSplitterMove = true;

                ExtendedFormBase.RestoreState(plannedTestCaseResultItemSplitContainer, new RestoreInformation
                {
                    AdditionalPrefix = _storagePrefix,
                    AllowSplitterPercentageRestore = false,
                });

                _ignoreSplitterMove = false;
                UpdateResultSplitterMetrics();
                _resultSplitterStateLoaded = true;
            }
        }

        /// <summary>
        /// A move while the container is changing size is not saved at once; after loading it is
        /// only marked pending, and before loading it is ignored entirely.
        /// </summary>
        private void plannedTestCaseResultItemSplitContainer_SplitterMoved(object sender, EventArgs e)
        {
            if (!DesignMode && !_ignoreSplitterMove)
            {
                if (plannedTestCaseResultItemSplitContainer.IsChangingBounds)
                {
                    _resultSplitterBoundsDirty |= _resultSplitterStateLoaded;
                    return;
                }

                saveSplitterPosition();
            }
        }

        /// <summary>
        /// With batched storage the write runs inside a batch; any other storage gets a direct
        /// save. Either way the pending flag is cleared.
        /// </summary>
        private void saveSplitterPosition()
        {
            void Save()
            {
                ExtendedFormBase.SaveState(plannedTestCaseResultItemSplitContainer, new SaveInformation
                {
                    AdditionalPrefix = _storagePrefix,
                });
            }

            if (PersistanceHelper.Storage is BatchedPersistentXmlFilePairStorage batchedStorage)
            {
                batchedStorage.RunBatch(Save);
            }
            else
            {
                Save();
            }

            _resultSplitterBoundsDirty = false;
        }
        
        #endregion

        /// <summary>
        /// Clears the editor and blanks the preview but keeps the loaded item and editor instance.
        /// </summary>
        public void Clear()
        {
            _editControl?.NotifyClear();
            testCaseHtmlControl.SafeNavigateToBlankPage();
        }

        public bool HasTestResultSelected
        {
            get
            {
                // False while no inner editor exists.
                IPlannedTestCaseResultItemEditControl current = _editControl;
                return current != null && current.HasTestResultSelected;
            }
        }

        /// <summary>
        /// Removing the page here leaves it detached, so DisposeDetachedResultPages disposes it
        /// later.
        /// </summary>
        private void promotedAttributesControl_Hidden(object sender, EventArgs e)
        {
            mainTabControl.TabPages.Remove(promotedAttributesTabPage);
        }

        /// <summary>
        /// Loads an item into all controls with redrawing paused. A null item is accepted: the
        /// reload is skipped, the full editor is used and the preview goes blank. The item must be
        /// assigned before BeginRetestExecution and ensureTestCaseControls, which both read it, and
        /// the editor must exist before the fill steps notify it. Read-only state is applied last
        /// so it covers controls created during the load.
        /// </summary>
        internal void CoreLoad(PlannedTestCaseResultItem plannedTestCaseResultItem)
        {
            using (new ControlRedrawPauser(this))
            {
                plannedTestCaseResultItem?.ClearRelatedDatabaseCaches();
                plannedTestCaseResultItem?.Reload();
                PlannedTestCaseResultItem = plannedTestCaseResultItem;
                BeginRetestExecution();

                ensureTestCaseControls();

                InitiallyFillLists();
                FillItemToControls();

                _editControl?.NotifyCoreLoad();
                ApplyResultReadOnly();
            }
        }

        /// <summary>
        /// Saves the loaded item; a non-null PlannedTestCaseResultItem is required, since Store and
        /// the final log dereference it. Returns the options passed to Store: null for a normal
        /// store, or options that keep the modify user and date.
        /// </summary>
        internal DBObjectStoreOptions CoreStore()
        {
            ProjectSettings settings = ReadResultSettings();
            LogCentral.Current.LogInfo("[WIZSTORE] About to store test result item with " +
                $"ID '{PlannedTestCaseResultItem?.ID}' and OLD description '{PlannedTestCaseResultItem?.Description}' for user '{MainHost.Current.CurrentUser?.SamName}'.");
            fillControlsToItem();

            // Example: with TestRunStoreOnlyWhenTestResultChanged on, a full editor and an
            // unchanged result, this is false and the modify user and date are left as they were.
            // It is true for quick editors, a changed result, or when the setting is off.
            bool setModifyDateUser = !settings.TestRunStoreOnlyWhenTestResultChanged
                || _editControl?.IsQuick == true
                || _editControl?.TestResultChanged == true;

            // Only a changed result records the current user as the tester.
            if (_editControl?.TestResultChanged == true)
            {
                PlannedTestCaseResultItem.TestingUser = MainHost.Current.CurrentUser;
            }

            DBObjectStoreOptions options = setModifyDateUser ? null : new DBObjectStoreOptions { SetModifyUserAndDate = false };
            // Evidence from the load is linked before Store, so it is saved together with the
            // item.
            BindRetestExecution();
            PlannedTestCaseResultItem.Store(options);
            LogCentral.Current.LogInfo("[WIZSTORE] Stored test result item with " +
                $"ID '{PlannedTestCaseResultItem.ID}' and NEW description '{PlannedTestCaseResultItem.Description}' for user '{MainHost.Current.CurrentUser?.SamName}'.");
            if (ReadResultBugTrackerEnabled() == true && ReadResultMultipleBugs() == true)
            {
                bugTrackerItemsControl.NotifyStored(PlannedTestCaseResultItem);
            }

            _editControl?.NotifyStore();
            return options;
        }

        /// <summary>
        /// Shows the variant's compact summary page, or a blank page when there is no variant.
        /// </summary>
        protected virtual void LoadResultPreview()
        {
            using (new WaitCursor(this))
            {
                if (ReadResultScopeVariant() is not PlannedTestCaseVariant variant)
                {
                    testCaseHtmlControl.SafeNavigateToBlankPage();
                }
                else
                {
                    testCaseHtmlControl.SafeNavigateToUrl(DesktopViewClient.Open(
                        "PlannedTestCase/compact-summary.html",
                        variant));
                }
            }
        }

        /// <summary>
        /// Propagates IsReadOnly to every child that edits data; attachment import and editing are
        /// switched together.
        /// </summary>
        private void ApplyResultReadOnly()
        {
            attachmentsControl.AllowEdit = attachmentsControl.AllowImport = !IsReadOnly;
            bugTrackerItemsControl.AllowEdit = !IsReadOnly;
            SetResultAttributesReadOnly(promotedAttributesControl, IsReadOnly);
            _editControl?.NotifyReadOnlyChanged();
        }

        /// <summary>
        /// Only editors whose read-only flag differs are touched. Each one's value is captured
        /// before Initialize and restored in a second pass after every editor has been
        /// re-initialized, so values survive the rebuild. Null or disposed containers are ignored.
        /// </summary>
        internal static void SetResultAttributesReadOnly(
            PromotedAttributesControl attributes,
            bool readOnly)
        {
            if (attributes == null || attributes.IsDisposed)
            {
                return;
            }

            attributes.IsReadOnly = readOnly;
            var editors = FindResultAttributeEditors(attributes)
                .Where(editor => editor.IsReadOnly != readOnly)
                .Select(editor => (Editor: editor, Value: editor.Value))
                .ToArray();
            foreach ((AttributeValueDynamicControl editor, string _) in editors)
            {
                editor.IsReadOnly = readOnly;
                editor.Initialize(editor.Attribute, attributes);
            }

            foreach ((AttributeValueDynamicControl editor, string value) in editors)
            {
                editor.Value = value;
            }
        }

        /// <summary>
        /// Depth-first search over nested controls; a found editor's own children are not searched.
        /// </summary>
        private static IEnumerable<AttributeValueDynamicControl> FindResultAttributeEditors(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is AttributeValueDynamicControl editor)
                {
                    yield return editor;
                    continue;
                }

                foreach (AttributeValueDynamicControl nested in FindResultAttributeEditors(child))
                {
                    yield return nested;
                }
            }
        }

        /// <summary>
        /// Evidence started when an item is loaded and bound to it on store; null when the item has
        /// no variant.
        /// </summary>
        internal RetestExecutionEvidence RetestEvidence { get; private set; }

        protected virtual RetestExecutionEvidence BeginResultExecution(
            PlannedTestCaseVariant variant)
        {
            // Without a variant no execution is started and RetestEvidence becomes null.
            return variant == null
                ? null
                : RetestAnalysisService.BeginExecution(variant, MainHost.Current.CurrentUser);
        }

        private void BeginRetestExecution()
            => RetestEvidence = BeginResultExecution(ReadResultScopeVariant());

        /// <summary>
        /// Skipped when no evidence was started, so items without a variant are stored without
        /// binding.
        /// </summary>
        internal void BindRetestExecution()
        {
            if (RetestEvidence != null)
            {
                RetestAnalysisService.BindExecution(
                    PlannedTestCaseResultItem,
                    RetestEvidence);
            }
        }

        /// <summary>
        /// Protected virtual reads of host state, so subclasses can supply settings and module
        /// flags without the application host.
        /// </summary>
        protected virtual ProjectSettings ReadResultSettings()
            => MainHost.Current.CurrentProject.Settings;

        protected virtual bool ReadResultBugTrackerEnabled()
            => MainHost.Current.BugTrackerModule.IsEnabled;

        protected virtual bool ReadResultMultipleBugs()
            => MainHost.Current.BugTrackerModule.AllowMultipleBugsPerTestCase;

        /// <summary>
        /// False when the item, its variant or its test case is missing, which selects the full
        /// editor.
        /// </summary>
        protected virtual bool ReadResultIsQuick()
            => PlannedTestCaseResultItem?.PlannedTestCaseVariant?.PlannedTestCase?.IsQuick == true;

        protected virtual PlannedTestCaseVariant ReadResultScopeVariant()
            => PlannedTestCaseResultItem?.PlannedTestCaseVariant;

        protected virtual void ConfigureResultInformationPage()
        {
            ExtendedFormBase.CheckHideInformationTabPage(informationTabPage);
        }

        protected virtual void BindResultInformation()
        {
            ExtendedFormBase.BindInformationsToPropertyGrid(PlannedTestCaseResultItem, propertyGrid);
        }

        /// <summary>
        /// Writes a resize-driven splitter position only when it happened after the state was
        /// restored, so an unrestored default never overwrites stored state.
        /// </summary>
        private void SavePendingResultSplitterPosition()
        {
            if (_resultSplitterStateLoaded && _resultSplitterBoundsDirty)
            {
                saveSplitterPosition();
            }
        }
    }
}
