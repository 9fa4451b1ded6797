/*
 * Edits the review data of one IReviewable item: its review state and reviewer group, plus a
 * read-only view of the most recent comment and a button that opens the full review history.
 * Callers must call Initialize before the control is first shown. The first VisibleChanged then
 * copies the item's values into the editors. User edits set _anythingChanged, and Store writes the
 * values back only while that flag is set. After the designer controls are created, they are
 * placed in a scrollable two-column table. Size, text, DPI and visibility events all feed one
 * posted measuring pass, which pins editor sizes and sets the table height for scrolling.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Text.RegularExpressions;

using Ralvenor.VoyagerLibrary.Core.Common;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using ExtendedControlsLibrary;

using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.UserManagement;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
#endregion

#pragma warning disable ZTAPIV001

namespace SybeNix.Main.Reviews
{
    /// <summary>
    /// Holds two sets of state. The review fields are read from and written back to _reviewable.
    /// The layout fields are used only by the queued measuring pass.
    /// </summary>
    public class ItemReviewControl : ExtendedUserControlBase
    {
        /// <summary>
        /// Set by a state change and by either group button. fillData overwrites it after loading,
        /// and Store does nothing while it is false.
        /// </summary>
        private bool _anythingChanged = false;
        /// <summary>
        /// Becomes true on the first visible show, so fillData runs only once per control instance.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Set only by Initialize. checkAndInitialize throws on the first show while this is still
        /// false.
        /// </summary>
        private bool _isInitializedFromExternal = false;
        /// <summary>
        /// Null until Initialize is called. UpdateUI, fillData and Store all check for null before
        /// using it.
        /// </summary>
        private IReviewable _reviewable;
        /// <summary>
        /// Working copy of the item's group ID, where 0 or less means no group. Store copies it
        /// back to the item.
        /// </summary>
        private int _userGroupID = 0;
        private bool _allowEdit = false;
        private DevExpress.XtraEditors.XtraScrollableControl _reviewScroll = null!;
        /// <summary>
        /// True from the moment a measuring pass is posted until that pass starts running, so
        /// further requests are dropped.
        /// </summary>
        private bool _reviewLayoutQueued;
        /// <summary>
        /// True only while MeasureItemReviewLayout runs, so size events raised by the measuring
        /// itself do not queue another pass.
        /// </summary>
        private bool _measuringReview;
        private FlowLayoutPanel _reviewActions = null!;
        /// <summary>
        /// Captured once at the end of InitializeItemReviewLayout and applied again at the start of
        /// every measuring pass.
        /// </summary>
        private readonly LogicalMetrics _reviewMetrics = new LogicalMetrics();

        #region Constructor
        /// <summary>
        /// The order matters: the designer controls must exist before the layout code places them
        /// in the table, and both must exist before AllowEdit refreshes their enabled state.
        /// </summary>
        public ItemReviewControl()
        {
            this.InitializeComponent();
            InitializeItemReviewLayout();

            // The setter calls UpdateUI, so this must come after the controls are created.
            this.AllowEdit = true;

            // The current project's settings are read only at run time, never in the designer.
            if (DesignModeHelper.IsDesignMode == false)
            {
                // The list of states depends on the project setting, which is read only once here
                // at construction.
                if (MainHost.Current.CurrentProject.Settings.ReviewSettings.AllowUsageOfUnreviewedItems)
                {
                    // Offers the ReviewItemState enum without an explicit list of values.
                    reviewStateComboBox.Initialize(typeof(ReviewItemState), null);
                }
                else
                {
                    // Passes these three states explicitly to Initialize.
                    reviewStateComboBox.Initialize(typeof(ReviewItemState), null, ReviewItemState.Reviewed, ReviewItemState.Unreviewed, ReviewItemState.ReviewInProcess);
                }
            }
        }
        #endregion


        #region public bool AllowEdit
        /// <summary>
        /// Only this control reads the value. Each assignment recomputes which editors are enabled.
        /// </summary>
        public bool AllowEdit
        {
            private get
            {
                return this._allowEdit;
            }
            set
            {
                this._allowEdit = value;

                this.UpdateUI();
            }
        }
        #endregion

        #region public override void UpdateUI()
        /// <summary>
        /// Enables the editors only when both AllowEdit and the base class's writability check
        /// allow it. The result depends on _reviewable and _userGroupID, so it is called again
        /// after each of them changes.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();

            // With no item yet, only AllowEdit decides whether the editors are enabled.
            bool controlsAreWritable = true;

            if (this._reviewable != null)
            {
                // Every IReviewable passed to Initialize must derive from DBObjectBase, or this
                // cast throws.
                controlsAreWritable = this.ControlsAreWritable((DBObjectBase)this._reviewable);
            }

            this.reviewStateComboBox.Enabled = controlsAreWritable && this.AllowEdit;
            this.reviewUserGroupComboBox.Enabled = controlsAreWritable && this.AllowEdit;

            // History is available only for an item that already has a review record and a recent
            // comment.
            this.reviewHistoryButton.Enabled = controlsAreWritable && this.AllowEdit && this._reviewable != null && this._reviewable.ReviewItemID > 0 && string.IsNullOrEmpty(this._reviewable.ReviewMostRecentComment) == false;

            // The second editor button is shown only while a group ID is set.
            this.reviewUserGroupComboBox.Properties.Buttons[1].Visible = this._userGroupID > 0;
        }
        #endregion


        #region private void TestCaseReviewControl_VisibleChanged(object sender, EventArgs e)
        /// <summary>
        /// Runs on every show; checkAndInitialize loads data only the first time.
        /// </summary>
        void TestCaseReviewControl_VisibleChanged(object? sender, EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode == false)
            {
                if (this.Visible == true)
                {
                    // Data is loaded before UpdateUI, because the group button's visibility
                    // depends on _userGroupID, which fillData sets.
                    checkAndInitialize();
                    this.UpdateUI();
                }
            }
        }
        #endregion

        #region private void checkAndInitialize()
        /// <summary>
        /// Loads the editors on the first show only. Later shows leave the current editor contents
        /// as they are.
        /// </summary>
        private void checkAndInitialize()
        {
            if (this._initialized == false)
            {
                if (this._isInitializedFromExternal == false)
                {
                    // Initialize must be called before the control first becomes visible;
                    // otherwise showing it throws.
                    throw new Exception();
                }

                // The flag is set before fillData, so data is loaded only on the first show and
                // later shows keep the user's edits.
                this._initialized = true;

                this.fillData();
            }
        }
        #endregion

        #region public void Initialize(IReviewable elementToEdit)
        /// <summary>
        /// Only stores the item and refreshes enabled state; the editors are filled later, on the
        /// first show. If this is called again after the first show, the editors are not reloaded,
        /// because _initialized is already true.
        /// </summary>
        public void Initialize(IReviewable elementToEdit)
        {
            this._reviewable = elementToEdit;
            this._isInitializedFromExternal = true;

            this.UpdateUI();
        }
        #endregion
        #region public void Store()

        /// <summary>
        /// Writes the group, state and a cleared comment to the item, but only after an edit. If
        /// the control was never shown or never edited, the item is left untouched.
        /// </summary>
        public void Store()
        {
            if (this._anythingChanged == true)
            {
                if (this._reviewable != null)
                {
                    this._reviewable.ReviewUserGroupID = this._userGroupID;

                    // Storing any change clears the item's most recent comment.
                    this._reviewable.ReviewMostRecentComment = null!;

                    // Unboxing to the enum throws if SelectedValue is null.
                    var reviewState = (ReviewItemState)this.reviewStateComboBox.SelectedValue;
                    // The starter user is recorded only on a transition into ReviewInProcess. This
                    // comparison must run before the state is assigned below, or the transition
                    // could never be detected.
                    if (reviewState == ReviewItemState.ReviewInProcess && this._reviewable.ReviewState != ReviewItemState.ReviewInProcess)
                    {
                        this._reviewable.ReviewStarterUserID = MainHost.Current.CurrentUser.ID;
                    }

                    this._reviewable.ReviewState = reviewState;
                }
            }
        }
        #endregion

        #region private void fillData()
        /// <summary>
        /// Copies the item's group, state and most recent comment into the editors. It then resets
        /// the change flag so that loading alone does not count as an edit, unless the group text
        /// had to change.
        /// </summary>
        private void fillData()
        {
            if (this._reviewable != null)
            {
                IReviewable reviewable = this._reviewable;
                // The ID is copied first because fillUserGroup may replace a missing group with
                // the project default.
                this._userGroupID = reviewable.ReviewUserGroupID;

                var userGroupChanged = this.fillUserGroup();

                this.reviewStateComboBox.SelectedValue = reviewable.ReviewState;

                this.mostRecentReviewCommentMemoEdit.Text = string.IsNullOrEmpty(reviewable.ReviewMostRecentComment) ? string.Empty : reviewable.ReviewMostRecentComment;


                // Setting SelectedValue above raises SelectedIndexChanged, which sets
                // _anythingChanged, and this line overrides that. After loading, the flag is true
                // only when the group combo text changed. On first load that happens whenever a
                // group name is shown, including a project default.
                this._anythingChanged = userGroupChanged;
            }
        }
        #endregion

        #region private bool fillUserGroup()
        /// <summary>
        /// Resolves _userGroupID to a group name in the combo box and returns whether the displayed
        /// text changed. If the item has no group, it first substitutes the ID parsed from the
        /// project's default-group setting.
        /// </summary>
        private bool fillUserGroup()
        {
            // The project default applies only when the item has no group (ID of 0 or less).
            if (this._userGroupID <= 0)
            {
                var settingsReviewUserGroup = MainHost.Current.CurrentProject.Settings.ReviewSettings.DefaultReviewUserGroup;
                if (!string.IsNullOrEmpty(settingsReviewUserGroup))
                {
                    // The greedy ".*" makes the group capture the last "ID=<digits>" in the
                    // setting. For example, "A (ID=3) B (ID=12)" gives "ID=12", which becomes 12.
                    var regex = new Regex(".*(ID=[0-9]+)");
                    var matches = regex.Match(settingsReviewUserGroup).Groups;
                    // The last group of the match is the "ID=<digits>" capture, not the whole
                    // match.
                    var IDString = matches[matches.Count - 1].Value;
                    // Strips the brackets and the "ID=" prefix, leaving only the digits. For
                    // example, "ID=12" becomes "12".
                    IDString = IDString.Replace("(", string.Empty).Replace("ID=", string.Empty).Replace(")", string.Empty);
                    this._userGroupID = ConvertHelper.ToInt32(IDString);
                }
            }


            // The text before and after the lookup are compared, so the caller learns whether the
            // group shown has changed.
            var tbefore = this.reviewUserGroupComboBox.Text;

            // If no group has this ID, the text is cleared, and the return value still reports
            // whether that was a change.
            var userGroup = MainHost.Current.CurrentProject.UserManager.GetUserGroupByID(this._userGroupID);
            this.reviewUserGroupComboBox.Text = userGroup == null ? string.Empty : userGroup.Name;

            var tafter = this.reviewUserGroupComboBox.Text;

            return tbefore != tafter;
        }
        #endregion


        #region private void reviewHistoryButton_Click(object sender, EventArgs e)
        /// <summary>
        /// Builds the full history text for the current item with ReviewController and shows it in
        /// a modal dialog owned by this control.
        /// </summary>
        private void reviewHistoryButton_Click(object sender, EventArgs e)
        {
            // The dialog is disposed when it closes.
            using (var textBoxForm = new TextBoxForm())
            {
                var fullReview = new ReviewController().CreateFullReview(this._reviewable);
                textBoxForm.Initialize(false, fullReview, this.reviewHistoryButton.Text);
                textBoxForm.UseNonProportionalFont = false;
                textBoxForm.ShowDialog(this);
            }
        }
        #endregion

        #region private void reviewStateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        /// <summary>
        /// This also fires when fillData sets SelectedValue, which is why fillData resets the flag
        /// afterwards.
        /// </summary>
        private void reviewStateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this._anythingChanged = true;
        }
        #endregion
        #region private void reviewUserGroupComboBox_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        /// <summary>
        /// Handles the two editor buttons added in InitializeComponent, which clear the group or
        /// pick one from a dialog.
        /// </summary>
        private void reviewUserGroupComboBox_ButtonClick(object? sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            switch (e.Button.Kind)
            {
                case DevExpress.XtraEditors.Controls.ButtonPredefines.Delete:
                    {
                        // After clearing, fillUserGroup falls back to the project default group
                        // again if one is configured.
                        this._userGroupID = 0;
                        this.fillUserGroup();
                        // UpdateUI runs after the ID changes so that the second button's
                        // visibility follows the new ID.
                        this.UpdateUI();
                        this._anythingChanged = true;
                        break;
                    }
                case DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis:
                    {
                        using (var form = new UserGroupSelectionForm())
                        {
                            // The dialog opens with the current group preselected. For an ID of 0
                            // this is whatever the lookup returns for that ID.
                            var selectedUserGroup = MainHost.Current.CurrentProject.UserManager.GetUserGroupByID(this._userGroupID);

                            form.Initialize(selectedUserGroup, null);

                            if (form.ShowDialog(this) == DialogResult.OK)
                            {
                                selectedUserGroup = form.SelectedUserGroup;

                                // Only the ID is kept; the name shown is looked up again by
                                // fillUserGroup.
                                this._userGroupID = selectedUserGroup.ID;

                                this.fillUserGroup();

                                this.UpdateUI();

                                this._anythingChanged = true;
                            }
                        }
                        break;
                    }
                default:
                    {
                        // Only the Delete and Ellipsis buttons are handled; any other button kind
                        // throws.
                        throw new Exception();
                    }
            }
        }
        #endregion


        #region Fields

        private System.ComponentModel.IContainer? components = null;
        /// <summary>
        /// Created with a null placeholder and assigned in InitializeItemReviewLayout, which builds
        /// the table.
        /// </summary>
        private DevExpress.Utils.Layout.TablePanel itemReviewTablePanel = null!;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2 = null!;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1 = null!;
        private EnumComboBox reviewStateComboBox = null!;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl2 = null!;
        private ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit mostRecentReviewCommentMemoEdit = null!;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton reviewHistoryButton = null!;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit reviewUserGroupComboBox = null!;

        #endregion




        #region Dispose

        /// <summary>
        /// Disposes the designer component container before the base control disposes itself and
        /// its child controls.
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

        #region InitializeComponent

        /// <summary>
        /// Creates the child controls, applies their localized resources and wires the event
        /// handlers. The controls are first added directly to this control, and
        /// InitializeItemReviewLayout then places them in the table.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ItemReviewControl));
            this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.reviewStateComboBox = new EnumComboBox();
            this.labelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.mostRecentReviewCommentMemoEdit = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            this.reviewHistoryButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.reviewUserGroupComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.mostRecentReviewCommentMemoEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reviewUserGroupComboBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            this.label2.Name = "label2";
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            this.labelControl1.Name = "labelControl1";
            // 
            // reviewStateComboBox
            // 
            resources.ApplyResources(this.reviewStateComboBox, "reviewStateComboBox");
            this.reviewStateComboBox.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("reviewStateComboBox.Appearance.Font")));
            this.reviewStateComboBox.Appearance.Options.UseFont = true;
            this.reviewStateComboBox.Name = "reviewStateComboBox";
            this.reviewStateComboBox.Initialize(null);
            this.reviewStateComboBox.SelectedIndexChanged += new System.EventHandler(this.reviewStateComboBox_SelectedIndexChanged);
            // 
            // labelControl2
            // 
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
            this.labelControl2.Name = "labelControl2";
            // 
            // mostRecentReviewCommentMemoEdit
            // 
            resources.ApplyResources(this.mostRecentReviewCommentMemoEdit, "mostRecentReviewCommentMemoEdit");
            this.mostRecentReviewCommentMemoEdit.Name = "mostRecentReviewCommentMemoEdit";
            this.mostRecentReviewCommentMemoEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("mostRecentReviewCommentMemoEdit.Properties.Appearance.Font")));
            this.mostRecentReviewCommentMemoEdit.Properties.Appearance.Options.UseFont = true;
            this.mostRecentReviewCommentMemoEdit.Properties.NullValuePrompt = resources.GetString("mostRecentReviewCommentMemoEdit.Properties.NullValuePrompt");
            this.mostRecentReviewCommentMemoEdit.Properties.ReadOnly = true;
            // 
            // reviewHistoryButton
            // 
            resources.ApplyResources(this.reviewHistoryButton, "reviewHistoryButton");
            this.reviewHistoryButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("reviewHistoryButton.Appearance.Font")));
            this.reviewHistoryButton.Appearance.Options.UseFont = true;
            this.reviewHistoryButton.Name = "reviewHistoryButton";
            this.reviewHistoryButton.WantDrawFocusRectangle = true;
            this.reviewHistoryButton.Click += new System.EventHandler(this.reviewHistoryButton_Click);
            // 
            // reviewUserGroupComboBox
            // 
            this.reviewUserGroupComboBox.AllowInitialize = SybeNix.Main.Helper.Base.AllowInitializationBehaviour.AlwaysOnInitializeComponent;
            resources.ApplyResources(this.reviewUserGroupComboBox, "reviewUserGroupComboBox");
            this.reviewUserGroupComboBox.Name = "reviewUserGroupComboBox";
            this.reviewUserGroupComboBox.Properties.AllowFocused = false;
            this.reviewUserGroupComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("reviewUserGroupComboBox.Properties.Appearance.Font")));
            this.reviewUserGroupComboBox.Properties.Appearance.Options.UseFont = true;
            this.reviewUserGroupComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("reviewUserGroupComboBox.Properties.Buttons"))))});
            this.reviewUserGroupComboBox.Properties.DropDownRows = 20;
            this.reviewUserGroupComboBox.Properties.NullValuePrompt = resources.GetString("reviewUserGroupComboBox.Properties.NullValuePrompt");
            this.reviewUserGroupComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.reviewUserGroupComboBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.reviewUserGroupComboBox_ButtonClick);
            // 
            // ItemReviewControl
            // 
            resources.ApplyResources(this, "$this");
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("TestCaseReviewControl.Appearance.Font")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.reviewUserGroupComboBox);
            this.Controls.Add(this.reviewHistoryButton);
            this.Controls.Add(this.mostRecentReviewCommentMemoEdit);
            this.Controls.Add(this.reviewStateComboBox);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.label2);
            this.Name = "ItemReviewControl";
            this.VisibleChanged += new System.EventHandler(this.TestCaseReviewControl_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.mostRecentReviewCommentMemoEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reviewUserGroupComboBox.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Builds a fill-docked scroll control holding a top-docked two-column table. It places the
        /// designer controls in rows 0 to 4 and subscribes every event that can change sizes to
        /// QueueItemReviewLayout.
        /// </summary>
        private void InitializeItemReviewLayout()
        {
            // The padding is cleared so the scroll control fills the whole client area; spacing
            // comes from the table's own padding.
            this.Padding = Padding.Empty;

            var reviewScroll = new XtraScrollableControl();
            reviewScroll.Name = "itemReviewScroll";
            reviewScroll.Dock = DockStyle.Fill;
            reviewScroll.AutoScroll = true;
            this._reviewScroll = reviewScroll;
            this.Controls.Add(this._reviewScroll);

            var itemReviewTablePanel = new DevExpress.Utils.Layout.TablePanel();
            itemReviewTablePanel.Name = "itemReviewTablePanel";
            // A top-docked table keeps whatever height it is given, so MeasureItemReviewLayout
            // sets that height explicitly and the scroll control can scroll it.
            itemReviewTablePanel.Dock = DockStyle.Top;
            itemReviewTablePanel.Padding = new Padding(16);
            itemReviewTablePanel.Margin = Padding.Empty;
            this.itemReviewTablePanel = itemReviewTablePanel;
            this._reviewScroll.Controls.Add(this.itemReviewTablePanel);
            new HostedContentPadding(this, this.itemReviewTablePanel, 16);

            // The labels get a fixed 118-pixel column, and the editors get all of the remaining
            // width.
            this.itemReviewTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 118F));
            this.itemReviewTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            // There are five auto-sized rows: state, group, comment label, comment memo and the
            // action buttons.
            for (var row = 0; row < 5; row++)
            {
                this.itemReviewTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            }

            // The arguments are row and then column, so each label sits in column 0 and its editor
            // in column 1 of the same row.
            DialogTableLayout.AddCell(this.itemReviewTablePanel, this.labelControl1, 0, 0, new Padding(0, 3, 6, 8));
            DialogTableLayout.AddCell(this.itemReviewTablePanel, this.reviewStateComboBox, 0, 1, new Padding(0, 0, 0, 5));
            DialogTableLayout.AddCell(this.itemReviewTablePanel, this.label2, 1, 0, new Padding(0, 3, 6, 8));
            DialogTableLayout.AddCell(this.itemReviewTablePanel, this.reviewUserGroupComboBox, 1, 1, new Padding(0, 0, 0, 13));
            DialogTableLayout.AddCell(this.itemReviewTablePanel, this.labelControl2, 2, 0, new Padding(0, 0, 0, 3));
            DialogTableLayout.AddCell(this.itemReviewTablePanel, this.mostRecentReviewCommentMemoEdit, 3, 0, new Padding(0, 0, 0, 6));
            this.itemReviewTablePanel.SetColumnSpan(this.labelControl2, 2);
            this.itemReviewTablePanel.SetColumnSpan(this.mostRecentReviewCommentMemoEdit, 2);
            DialogTableLayout.BindLabelColumn(this.itemReviewTablePanel, new[] { this.labelControl1, this.label2 }, 112);

            this.reviewStateComboBox.AutoSize = true;
            this.reviewUserGroupComboBox.Properties.AutoHeight = true;
            var reviewActions = new FlowLayoutPanel();
            reviewActions.Name = "itemReviewActions";
            reviewActions.AutoSize = true;
            reviewActions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // Right-to-left flow keeps the history button at the right edge of the spanning row.
            reviewActions.FlowDirection = FlowDirection.RightToLeft;
            reviewActions.WrapContents = true;
            reviewActions.Padding = Padding.Empty;
            this._reviewActions = reviewActions;
            // The action panel sits in row 4 and spans both columns, like the comment label and
            // memo above it.
            DialogTableLayout.AddCell(this.itemReviewTablePanel, reviewActions, 4, 0, Padding.Empty);
            this.itemReviewTablePanel.SetColumnSpan(reviewActions, 2);
            reviewActions.Controls.Add(this.reviewHistoryButton);
            // Docking and anchoring are cleared so that the flow panel alone positions the button.
            this.reviewHistoryButton.Dock = DockStyle.None;
            this.reviewHistoryButton.Anchor = AnchorStyles.None;
            this.reviewHistoryButton.AutoSize = true;
            this.reviewHistoryButton.Margin = Padding.Empty;
            // The resource size is in logical units and is converted for the current DPI.
            // MeasureItemReviewLayout recomputes it after DPI changes.
            this.reviewHistoryButton.MinimumSize = LogicalToDeviceUnits(DialogTableLayout.ResourceButtonSize(typeof(ItemReviewControl), this.reviewHistoryButton));

            // The labels wrap and grow vertically, so a text or font change can change their
            // height and must trigger a new measuring pass.
            foreach (var label in new[] { this.label2, this.labelControl1, this.labelControl2 })
            {
                label.AutoSizeMode = LabelAutoSizeMode.Vertical;
                label.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
                label.Appearance.Options.UseTextOptions = true;
                // One handler is created per label and attached to both the text and the
                // appearance changes.
                void QueueIfChanged(object? _, EventArgs __) => QueueItemReviewLayout();
                label.TextChanged += QueueIfChanged;
                label.Appearance.Changed += QueueIfChanged;
            }
            // A viewport resize changes the minimum table height, and DPI changes alter every
            // logical-to-device conversion.
            this._reviewScroll.SizeChanged += (_, __) => QueueItemReviewLayout();
            this.HandleCreated += (_, __) => QueueItemReviewLayout();
            this.VisibleChanged += (_, __) => QueueItemReviewLayout();
            this.DpiChangedAfterParent += (_, __) => QueueItemReviewLayout();
            this.reviewStateComboBox.SizeChanged += (_, __) => QueueItemReviewLayout();
            this.reviewUserGroupComboBox.Properties.Appearance.Changed += (_, __) => QueueItemReviewLayout();
            this.reviewHistoryButton.TextChanged += (_, __) => QueueItemReviewLayout();
            this.reviewHistoryButton.Appearance.Changed += (_, __) => QueueItemReviewLayout();
            // The predicate finds the table by the name set above, so renaming that table would
            // break the match.
            this._reviewMetrics.Capture(this, table => table.Name == "itemReviewTablePanel");
            // If there is no window handle yet, this returns at once; the HandleCreated
            // subscription above then queues the first pass.
            this.QueueItemReviewLayout();
        }

        /// <summary>
        /// Posts at most one MeasureItemReviewLayout call at a time to the UI thread and skips the
        /// pass if the control has meanwhile been disposed or hidden.
        /// </summary>
        private void QueueItemReviewLayout()
        {
            // Many events can fire in one burst, and this coalesces them into a single posted
            // pass. BeginInvoke needs a window handle, so nothing is queued before HandleCreated,
            // which queues again. Measuring changes sizes that raise SizeChanged, and
            // _measuringReview stops that from queuing another pass endlessly.
            if (!this.IsHandleCreated || this.IsDisposed || this.Disposing || this._reviewLayoutQueued || this._measuringReview)
            {
                return;
            }

            // The flag is set before posting, so every request made until the posted call runs is
            // dropped.
            this._reviewLayoutQueued = true;
            this.BeginInvoke(new Action(() =>
            {
                // The flag is cleared before the visibility check, so a hidden control can queue
                // again later; VisibleChanged requeues when it is shown.
                this._reviewLayoutQueued = false;
                if (this.IsDisposed || this.Disposing || !this.Visible)
                {
                    return;
                }

                // The finally block clears the guard even if measuring throws, so later events can
                // still queue.
                this._measuringReview = true;
                try
                {
                    this.MeasureItemReviewLayout();
                }
                finally
                {
                    this._measuringReview = false;
                }
            }));
        }

        /// <summary>
        /// Recomputes the sizes that depend on DPI and text, sums the resulting row heights and
        /// sets the table and scroll heights from that sum.
        /// </summary>
        private void MeasureItemReviewLayout()
        {
            this._reviewMetrics.Apply(this);

            // Equal minimum and maximum pin the memo height at 96 logical pixels, for example 192
            // device pixels at 200% scaling. A width of 0 leaves the width unconstrained.
            this.mostRecentReviewCommentMemoEdit.MinimumSize = this.mostRecentReviewCommentMemoEdit.MaximumSize =
                new Size(0, this.LogicalToDeviceUnits(96));
            // Horizontal padding is 12 logical pixels and vertical padding is 4. At 150% scaling
            // this gives 18 and 6 device pixels.
            this.reviewHistoryButton.Padding = new Padding(
                this.LogicalToDeviceUnits(12), this.LogicalToDeviceUnits(4),
                this.LogicalToDeviceUnits(12), this.LogicalToDeviceUnits(4));
            // Reconverted on every pass, so the button's minimum size follows DPI changes after
            // construction.
            this.reviewHistoryButton.MinimumSize = this.LogicalToDeviceUnits(
                DialogTableLayout.ResourceButtonSize(typeof(ItemReviewControl), this.reviewHistoryButton));
            // The action row is never shorter than the button's minimum or its current height,
            // whichever is larger.
            this._reviewActions.MinimumSize = new Size(
                0, Math.Max(this.reviewHistoryButton.MinimumSize.Height, this.reviewHistoryButton.Height));
            foreach (var label in new[] { this.label2, this.labelControl1, this.labelControl2 })
            {
                // Resets the old minimum first so the preferred height is measured freshly and a
                // label can shrink after it gets wider. Math.Max(1, …) keeps the width constraint
                // above zero before the first layout.
                label.MinimumSize = Size.Empty;
                // Measured at the label's current width, so narrower columns give taller wrapped
                // labels.
                label.MinimumSize = new Size(0, label.GetPreferredSize(
                    new Size(Math.Max(1, label.Width), 0)).Height);
            }
            // Lays out first so the child heights summed below reflect the minimum sizes just set;
            // the second PerformLayout applies the new table height.
            this.itemReviewTablePanel.PerformLayout();
            // The sum starts with the table's top and bottom padding, which is 16 + 16 = 32 pixels
            // as set in InitializeItemReviewLayout.
            var contentHeight = this.itemReviewTablePanel.Padding.Vertical;
            foreach (Control child in this.itemReviewTablePanel.Controls)
            {
                // The two combo boxes share rows 0 and 1 with labelControl1 and label2, so those
                // rows are already counted through their labels; adding the combos too would count
                // those rows twice.
                contentHeight += child == this.reviewStateComboBox || child == this.reviewUserGroupComboBox
                    ? 0 : child.Height + child.Margin.Vertical;
            }
            // The table is at least as tall as the viewport so it fills the space when content is
            // short, and taller when content overflows. Setting AutoScrollMinSize to the same
            // height makes the scroll control show a bar only in the overflow case.
            this.itemReviewTablePanel.Height = Math.Max(this._reviewScroll.ClientSize.Height, contentHeight);
            this._reviewScroll.AutoScrollMinSize = new Size(0, this.itemReviewTablePanel.Height);
            // A second layout is needed because the height assigned above changes the table's
            // bounds after the first layout has run.
            this.itemReviewTablePanel.PerformLayout();
        }
    }
}
