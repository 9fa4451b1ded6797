/*
 * A dialog that lets the current user review one item. It shows an HTML preview of the item in an
 * embedded browser, and the user picks a review state and writes a comment. CoreLoad reloads the
 * item and stores it in Reviewable; the Load handler then fills the status list again and renders
 * the preview again, and that path assumes Reviewable is already set. OK stays enabled only while
 * IsValid holds. The OK handler builds a ReviewItem and saves it under a revision guard keyed by
 * the fingerprint captured at the latest preview render. Layout metrics are recalculated on the
 * message loop after font, DPI, size or first-show events.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors.Repository;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Specialized;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.EmbeddedBrowser;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using SybeNix.RuntimeBase.Code.Collections;

#endregion

namespace SybeNix.Main.Reviews
{
    /// <summary>
    /// Dialog used to review a test cases.
    /// </summary>
    public partial class PerformItemReviewForm : ExtendedFormBase, IRenderScopeContextProvider
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformItemReviewForm"/> class.
        /// </summary>
        public PerformItemReviewForm() : base()
        {
            // Designer controls must exist before InitializeReviewLayout moves them into the table
            // panel.
            InitializeComponent();
            InitializeReviewLayout();

            // IsValid depends on the browser having loaded its view, so every view-state change
            // re-evaluates whether OK can be pressed.
            this.testCaseHtmlControl.ViewStateChanged += (_, _) => this.buttonOK.Enabled = this.IsValid();

            if (DesignModeHelper.IsDesignMode == false)
            {
                // panel1 later gets a one-device-unit padding around the docked browser, so its
                // back colour shows as a thin frame.
                this.panel1.BackColor = GarravioSkinHelper.ControlBorderColor;
            }
        }
        #endregion

        /// <summary>
        /// Hidden from the designer and from property serialization; it is set only at runtime
        /// through CoreLoad.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private IReviewable? Reviewable
        {
            get;
            set;
        }

        /// <summary>
        /// Wraps Reviewable in a one-element collection for the render scope; the cast assumes
        /// every reviewable shown here is a DBObjectBase.
        /// </summary>
        DBObjectBaseCollection? IRenderScopeContextProvider.SelectedObjects => new DBObjectBaseCollection { (DBObjectBase)Reviewable! };
        #region Public Functions

        /// <summary>
        /// Main entry point, loads the item to review.
        /// </summary>
        internal void CoreLoad(IReviewable reviewable)
        {
            // Reloads the argument before assigning the property, so the preview and validity
            // checks work on fresh data with cleared related caches.
            ReloadReviewable(reviewable);
            this.Reviewable = reviewable;

            InitiallyFillLists();

            FillItemToControls();
        }

        #endregion

        #region Event Functions

        /// <summary>
        /// Loads dialog.
        /// </summary>
        private void TestCaseToReviewDetailForm_Load(object sender, EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode == false)
            {
                // Applies resource-based start and minimum sizes with these fallbacks, then
                // restores the persisted window state through the callback.
                ResourceFormSize.ApplyStartAndMinimum(
                    this,
                    typeof(PerformItemReviewForm),
                    new Size(569, 555),
                    new Size(585, 594),
                    () => WinFormsPersistanceHelper.RestoreState(this));

                // Runs after sizing, so centering uses the final form size.
                this.CenterToParent();

                InitiallyFillLists();

                FillItemToControls();

                this.UpdateUI();
            }
        }
        #endregion

        #region GUI Functions

        /// <summary>
        /// Fills all controls with data from the Item.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();

            // Clears first because FillItemToControls runs from both CoreLoad and Load; without
            // this the three states would appear twice.
            this.testCaseEditReviewStatusControl.Properties.Items.Clear();

            // Each entry pairs the enum description shown to the user with the enum value;
            // buttonOK_Click casts SelectedItem back to this tuple type to read Item2.
            this.testCaseEditReviewStatusControl.Properties.Items.Add(new MyTuple<string, ReviewItemState>(StringHelper.GetEnumDescription(ReviewItemState.Unknown, true), ReviewItemState.Unknown));
            this.testCaseEditReviewStatusControl.Properties.Items.Add(new MyTuple<string, ReviewItemState>(StringHelper.GetEnumDescription(ReviewItemState.ReviewedAndAccepted, true), ReviewItemState.ReviewedAndAccepted));
            this.testCaseEditReviewStatusControl.Properties.Items.Add(new MyTuple<string, ReviewItemState>(StringHelper.GetEnumDescription(ReviewItemState.ReviewedAndRejected, true), ReviewItemState.ReviewedAndRejected));

            LoadTestCasePage();
        }

        /// <summary>
        /// Loads test case page
        /// </summary>
        private void LoadTestCasePage()
        {
            // The preview request is synchronous, so a wait cursor is shown until navigation has
            // been started.
            using (new WaitCursor(this))
            {
                this.testCaseHtmlControl.SafeNavigateToUrl(RenderReviewPreview());
            }
        }

        #endregion

        #region Form Event Functions

        /// <summary>
        /// Dialog form closed with OK.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Validity is checked again at click time, because the preview state or the current
            // user may have changed since the button was last enabled.
            if (!IsValid())
            {
                return;
            }

            MyTuple<string, ReviewItemState> selectedItemTuple = (MyTuple<string, ReviewItemState>)this.testCaseEditReviewStatusControl.SelectedItem;

            // PreviousReviewState is read here, before StoreReviewItem overwrites
            // Reviewable.ReviewState. ReadReviewUserId()!.Value relies on IsValid having confirmed
            // that a positive user id exists.
            ReviewItem reviewItem = new ReviewItem
            {
                ObjectID = Reviewable!.ReviewItemID,
                ObjectType = Reviewable!.ReviewItemTableName,
                PreviousReviewState = Reviewable!.ReviewState,
                ReviewState = selectedItemTuple.Item2,
                ReviewComment = this.testCaseEditReviewCommentControl.Text.Trim(),
                ReviewDate = DateTime.Now,
                ReviewUserID = ReadReviewUserId()!.Value,
                OwningManager = ((DBObjectBase)Reviewable!).OwningManager
            };

            // On failure, DialogResult is reset to None so the dialog does not close with a
            // result, and the exception is rethrown to the caller.
            try
            {
                StoreReviewItem(reviewItem);
            }
            catch (Exception)
            {
                this.DialogResult = DialogResult.None;
                throw;
            }

            // The refresh command goes out only after a successful store.
            RefreshReviewDisplay();

            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Comment text is changed.
        /// </summary>
        private void testCaseEditReviewCommentControl_TextChanged(object sender, EventArgs e)
        {
            this.buttonOK.Enabled = IsValid();
        }

        /// <summary>
        /// Check for valid input.
        /// </summary>
        private bool IsValid()
        {
            if (Reviewable != null)
            {
                // Every condition must hold. Example: with a minimum of 10 characters, the comment
                // "  looks good  " trims to 10 characters and passes, while "ok" fails.
                int? reviewUserId = ReadReviewUserId();

                if (reviewUserId.HasValue
                    && reviewUserId.Value > 0
                    && IsReviewPreviewReady
                    && this.testCaseEditReviewStatusControl.SelectedItem != null)
                {
                    return this.testCaseEditReviewCommentControl.Text.Trim().Length
                        >= MainHost.Current.CurrentProject!.Settings.ReviewSettings.ReviewCommentMinCharacters;
                }
            }

            return false;
        }

        /// <summary>
        /// Selection of review status has changed.
        /// </summary>
        private void testCaseEditReviewStatusControl_SelectedValueChanged(object sender, EventArgs e)
        {
            this.buttonOK.Enabled = IsValid();
        }

        /// <summary>
        /// Form is closing.
        /// </summary>
        private void TestCaseToReviewDetailForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Pairs with the RestoreState callback used in the Load handler.
            WinFormsPersistanceHelper.SaveState(this);
        }

        #endregion

        #region Dispose Handling

        /// <summary>
        /// Disposes the designer container, which owns components such as the bar manager, then the
        /// base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer? components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PerformItemReviewForm));
            buttonOK = new MySimpleButton();
            buttonCancel = new MySimpleButton();
            testCaseEditReviewStatusControl = new MyComboBoxEdit();
            testCaseEditReviewCommentControl = new MyMemoEdit();
            panelControl1 = new MyPanelControl();
            panel1 = new Panel();
            testCaseHtmlControl = new ExtendedWebBrowserWebView2UserControl();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            formBottomPanel1 = new FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)testCaseEditReviewStatusControl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)testCaseEditReviewCommentControl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.DialogResult = DialogResult.None;
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
            buttonOK.Click += buttonOK_Click;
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
            // testCaseEditReviewStatusControl
            // 
            resources.ApplyResources(testCaseEditReviewStatusControl, "testCaseEditReviewStatusControl");
            testCaseEditReviewStatusControl.Name = "testCaseEditReviewStatusControl";
            testCaseEditReviewStatusControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCaseEditReviewStatusControl.Properties.Appearance.Font")));
            testCaseEditReviewStatusControl.Properties.Appearance.Options.UseFont = true;
            testCaseEditReviewStatusControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("testCaseEditReviewStatusControl.Properties.Buttons")))) });
            testCaseEditReviewStatusControl.Properties.DropDownRows = 20;
            testCaseEditReviewStatusControl.Properties.NullValuePrompt = resources.GetString("testCaseEditReviewStatusControl.Properties.NullValuePrompt");
            testCaseEditReviewStatusControl.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            testCaseEditReviewStatusControl.SelectedValueChanged += testCaseEditReviewStatusControl_SelectedValueChanged;
            // 
            // testCaseEditReviewCommentControl
            // 
            resources.ApplyResources(testCaseEditReviewCommentControl, "testCaseEditReviewCommentControl");
            testCaseEditReviewCommentControl.Name = "testCaseEditReviewCommentControl";
            testCaseEditReviewCommentControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCaseEditReviewCommentControl.Properties.Appearance.Font")));
            testCaseEditReviewCommentControl.Properties.Appearance.Options.UseFont = true;
            testCaseEditReviewCommentControl.Properties.NullValuePrompt = resources.GetString("testCaseEditReviewCommentControl.Properties.NullValuePrompt");
            testCaseEditReviewCommentControl.TextChanged += testCaseEditReviewCommentControl_TextChanged;
            // 
            // panelControl1
            // 
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(panel1);
            panelControl1.Controls.Add(testCaseEditReviewStatusControl);
            panelControl1.Controls.Add(testCaseEditReviewCommentControl);
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Name = "panelControl1";
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.BackColor = Color.FromArgb(200, 200, 200);
            panel1.Controls.Add(testCaseHtmlControl);
            panel1.Name = "panel1";
            // 
            // testCaseHtmlControl
            // 
            this.testCaseHtmlControl.AllowPrint = false;
            testCaseHtmlControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCaseHtmlControl.Appearance.Font")));
            testCaseHtmlControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(testCaseHtmlControl, "testCaseHtmlControl");
            testCaseHtmlControl.Name = "testCaseHtmlControl";
            this.testCaseHtmlControl.WebBrowserShortcutsEnabled = true;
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
            // formBottomPanel1
            // 
            formBottomPanel1.Controls.Add(buttonCancel);
            formBottomPanel1.Controls.Add(buttonOK);
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // PerformItemReviewForm
            // 
            AcceptButton = buttonOK;
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(panelControl1);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PerformItemReviewForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += TestCaseToReviewDetailForm_FormClosing;
            Load += TestCaseToReviewDetailForm_Load;
            ((System.ComponentModel.ISupportInitialize)testCaseEditReviewStatusControl.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)testCaseEditReviewCommentControl.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            formBottomPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Created in InitializeReviewLayout, not in designer code. QueueReviewMetrics reads it
        /// when its queued work runs.
        /// </summary>
        private DevExpress.Utils.Layout.TablePanel reviewTablePanel;

        private ExtendedWebBrowserWebView2UserControl testCaseHtmlControl;
        private MyMemoEdit testCaseEditReviewCommentControl;
        private MySimpleButton buttonOK;
        private MySimpleButton buttonCancel;
        private MyComboBoxEdit testCaseEditReviewStatusControl;
        private MyPanelControl panelControl1;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private FormBottomPanel formBottomPanel1;
        private Panel panel1;
        /// <summary>
        /// Keeps bursts of font, DPI and resize events down to one pending recalculation; it is
        /// cleared in the finally block of the queued work.
        /// </summary>
        private bool _reviewMetricsQueued;
        /// <summary>
        /// Set by RenderReviewPreview and consumed by StoreReviewItem, so a save is checked against
        /// the revision that was actually displayed.
        /// </summary>
        private string? _reviewRevisionFingerprint;
        #endregion
        private void InitializeReviewLayout()
        {
            this.panelControl1.Dock = DockStyle.Fill;
            // Three rows: the preview and the comment share the remaining height 68:32, and the
            // last row auto-sizes to the status combo.
            reviewTablePanel = PresetLayout.Content(this.panelControl1, "reviewTablePanel", 12);
            reviewTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 68));
            reviewTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 32));
            reviewTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            DialogTableLayout.AddCell(reviewTablePanel, this.panel1, 0, 0, new Padding(0, 0, 0, 8));
            DialogTableLayout.AddCell(reviewTablePanel, this.testCaseEditReviewCommentControl, 1, 0, new Padding(0, 0, 0, 8));
            DialogTableLayout.AddCell(reviewTablePanel, this.testCaseEditReviewStatusControl, 2, 0, Padding.Empty);
            // Undocked and anchored top-left so the combo keeps the explicit width set in
            // QueueReviewMetrics instead of stretching.
            this.testCaseEditReviewStatusControl.Dock = DockStyle.None;
            this.testCaseEditReviewStatusControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.testCaseHtmlControl.Dock = DockStyle.Fill;
            this.testCaseEditReviewStatusControl.Properties.AutoHeight = true;
            PresetLayout.Footer(this.formBottomPanel1, this.buttonCancel, this.buttonOK);
            this.buttonOK.TabIndex = 0;
            this.buttonCancel.TabIndex = 1;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.Sizable;
            // The logical 569x555 size is scaled to the current DPI; at 144 DPI it becomes roughly
            // 854x833.
            ClientSize = LogicalToDeviceUnits(new Size(569, 555));
            // All four triggers go through QueueReviewMetrics, which posts the recalculation
            // rather than running it inside the event.
            FontChanged += (_, _) => QueueReviewMetrics();
            DpiChanged += (_, _) => QueueReviewMetrics();
            Shown += (_, _) => QueueReviewMetrics();
            ClientSizeChanged += (_, _) => QueueReviewMetrics();
        }

        private void QueueReviewMetrics()
        {
            // BeginInvoke needs a window handle, so nothing is queued before the handle exists;
            // Shown later triggers the first run.
            if (_reviewMetricsQueued || !IsHandleCreated || IsDisposed || Disposing)
            {
                return;
            }

            _reviewMetricsQueued = true;
            BeginInvoke(new Action(() =>
            {
                try
                {
                    // The form may have been disposed between queuing and execution.
                    if (IsDisposed || Disposing)
                    {
                        return;
                    }

                    // Paddings and margins are recalculated from logical units, so they follow DPI
                    // changes.
                    reviewTablePanel.Padding = new Padding(LogicalToDeviceUnits(12));
                    this.panel1.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(8));
                    this.testCaseEditReviewCommentControl.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(8));
                    // Applies the form font explicitly to both editors, because their appearance
                    // font otherwise overrides the inherited one.
                    foreach (BaseEdit edit in new BaseEdit[] { this.testCaseEditReviewCommentControl, this.testCaseEditReviewStatusControl })
                    {
                        Font font = Font;
                        edit.Properties.Appearance.Font = font;
                        edit.Font = font;
                        edit.Properties.Appearance.Options.UseFont = true;
                    }

                    int minimumReviewStatusWidth = LogicalToDeviceUnits(180);
                    Size clientSize = reviewTablePanel.ClientSize;
                    // Example at 96 DPI with a 12pt font: the scaled width is ceil(220 × 1.2) =
                    // 264. With 200 px of usable column width, the combo gets min(200, 264) = 200.
                    // Fonts of 10pt or smaller keep the factor at 1, giving 220, and usable width
                    // never counts as below 180.
                    int availableColumnWidth = Math.Max(
                        minimumReviewStatusWidth,
                        clientSize.Width - reviewTablePanel.Padding.Horizontal);
                    int fontScaledReviewStatusWidth = LogicalToDeviceUnits(
                        (int)Math.Ceiling(220 * Math.Max(1, Font.SizeInPoints / 10)));
                    int reviewStatusWidth = Math.Min(availableColumnWidth, fontScaledReviewStatusWidth);
                    // Setting equal minimum and maximum widths pins the combo to exactly
                    // reviewStatusWidth.
                    this.testCaseEditReviewStatusControl.MinimumSize = new Size(reviewStatusWidth, 0);
                    this.testCaseEditReviewStatusControl.MaximumSize = new Size(reviewStatusWidth, 0);
                    this.testCaseEditReviewStatusControl.Width = reviewStatusWidth;

                    Padding buttonPadding = new Padding(
                        LogicalToDeviceUnits(12),
                        LogicalToDeviceUnits(4),
                        LogicalToDeviceUnits(12),
                        LogicalToDeviceUnits(4));
                    foreach (MySimpleButton button in new[] { this.buttonOK, this.buttonCancel })
                    {
                        // Resets the minimum so GetPreferredSize below measures content instead of
                        // a previous minimum.
                        button.MinimumSize = Size.Empty;
                        Font font = Font;
                        button.Appearance.Font = font;
                        button.Font = font;
                        button.Appearance.Options.UseFont = true;
                        button.Padding = buttonPadding;
                        button.Margin = new Padding(0, 0, LogicalToDeviceUnits(6), 0);
                    }

                    Size configuredButtonSize = DialogTableLayout.ResourceButtonSize(typeof(PerformItemReviewForm), this.buttonCancel);
                    // Both buttons get the larger of the resource-configured size and their own
                    // preferred sizes, so they match. Height is at least 28 logical units.
                    int widestButton = Math.Max(
                        LogicalToDeviceUnits(configuredButtonSize.Width),
                        Math.Max(
                            this.buttonOK.GetPreferredSize(Size.Empty).Width,
                            this.buttonCancel.GetPreferredSize(Size.Empty).Width));
                    int footerButtonHeight = Math.Max(
                        LogicalToDeviceUnits(28),
                        Math.Max(
                            this.buttonOK.GetPreferredSize(Size.Empty).Height,
                            this.buttonCancel.GetPreferredSize(Size.Empty).Height));
                    foreach (MySimpleButton button in new[] { this.buttonOK, this.buttonCancel })
                    {
                        button.MinimumSize = new Size(widestButton, footerButtonHeight);
                    }

                    // Single throws unless the footer holds exactly one TablePanel, the one
                    // PresetLayout.Footer is expected to create.
                    TablePanel footerPanel = this.formBottomPanel1.Controls.OfType<TablePanel>().Single();
                    this.formBottomPanel1.NormalizeFooterLayout();
                    footerPanel.PerformLayout();

                    this.panel1.Padding = new Padding(LogicalToDeviceUnits(1));
                    // Minimum heights are expressed in text lines: four for the preview area and
                    // three for the comment box.
                    this.panel1.MinimumSize = new Size(0, Font.Height * 4);
                    this.testCaseEditReviewCommentControl.MinimumSize = new Size(0, Font.Height * 3);
                    reviewTablePanel.PerformLayout();
                    // Example at 96 DPI with Font.Height 15 and a 40 px footer: 15 × 9 + 40 + 48 =
                    // 223, so the height floor of 440 wins and the minimum client size is 569x440.
                    MinimumSize = SizeFromClientSize(new Size(
                        LogicalToDeviceUnits(569),
                        Math.Max(LogicalToDeviceUnits(440), Font.Height * 9 + formBottomPanel1.Height + LogicalToDeviceUnits(48))));
                }
                finally
                {
                    // Cleared in finally so an exception during layout does not block all later
                    // recalculations.
                    _reviewMetricsQueued = false;
                }
            }));
        }

        /// <summary>
        /// Protected virtual members isolate the preview state, the data access, the user lookup,
        /// rendering, storage and refresh, so a derived form can override each one.
        /// </summary>
        protected virtual bool IsReviewPreviewReady => this.testCaseHtmlControl.HasLoadedTrustedView;
        protected virtual void ReloadReviewable(IReviewable reviewable)
        {
            ((DBObjectBase)reviewable).ClearRelatedDatabaseCaches();
            ((DBObjectBase)reviewable).Reload();
        }
        /// <summary>
        /// Returns null when no user is logged in, which makes IsValid false.
        /// </summary>
        protected virtual int? ReadReviewUserId() => MainHost.Current.CurrentUser?.ID;
        protected virtual Uri RenderReviewPreview()
        {
            DBObjectBase dbObject = (DBObjectBase)this.Reviewable!;
            // Requests the item's "main-summary.html" template from its reviewable template
            // folder, for this single item, in review mode.
            SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering.MainHtmlRenderingInfoModel model = new()
            {
                RelativeTemplateFilePath = this.Reviewable!.ReviewItemTemplateFolderName + "/main-summary.html",
                Items =
                [
                    new SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering.MainHtmlRenderingSingleItemInfoModel()
                    {
                        ID = dbObject.ID,
                        TableName = dbObject.TableName
                    }
                ],
                ForReview = true
            };

            SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering.MainHtmlRenderingResultModel result =
                DesktopViewClient.Request(model);
            // Captures the revision fingerprint of the rendered content. Every later render
            // replaces it, including the second render triggered by Load.
            _reviewRevisionFingerprint = result.ReviewRevisionFingerprint;
            return new Uri(result.ViewUrl!);
        }
        protected virtual void StoreReviewItem(ReviewItem reviewItem)
        {
            // Binds the expected revision to the review record, then runs the updates inside the
            // guard with the same fingerprint. The item's new state and most recent comment are
            // stored before the review record itself.
            reviewItem.BindExpectedRevision(_reviewRevisionFingerprint);
            ReviewRevisionGuard.Execute(this.Reviewable!, _reviewRevisionFingerprint, () =>
            {
                int reviewState = (int)reviewItem.ReviewState;
                this.Reviewable!.ReviewState = (ReviewItemState)reviewState;
                this.Reviewable!.ReviewMostRecentComment = ReviewController.formatOneItem(reviewItem);
                ((DBObjectBase)this.Reviewable!).Store();
                ((DBObjectBase)reviewItem).Store();
            });
        }
        /// <summary>
        /// Broadcasts a refresh command so other views show the new review state.
        /// </summary>
        protected virtual void RefreshReviewDisplay() =>
            SybeNix.Main.CommandRouting.UICommandRoutingEngine.Current.ExecuteCommand(
                SybeNix.Main.CommandRouting.AppCommandTypes.RefreshReviewDisplay,
                SybeNix.Main.CommandRouting.IterateKind.Linear);
    }
}
