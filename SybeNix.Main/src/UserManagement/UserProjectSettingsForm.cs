/*
 * A dialog for viewing and editing the project settings of one or more users in a property grid.
 * Callers run Fill, with one user or a collection, before the form loads; each call adds users to
 * _users and hands their settings providers to the grid. On load the form restores its saved size
 * and window state, centers itself and refreshes its controls. Text typed in the filter box
 * filters the grid once typing pauses, or at once on Enter. OK stores every user, any other close
 * reloads them, and password change is offered only when exactly one user is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;

using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using ExtendedControlsLibrary;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;

namespace SybeNix.Main.UserManagement
{
    public class UserProjectSettingsForm : ExtendedFormBase
    {
        private System.ComponentModel.IContainer components;

        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private ExtendedPropertyGridControl propertyGrid;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonChangePassword;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem buttonMenuImport;
        private BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit filterTextBox;
        private Timer filterStartTimer;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        private TablePanel contentTablePanel;
        private TablePanel footerTablePanel;

        /// <summary>
        /// Every user handed to Fill; OK stores each entry, a non-OK close reloads each entry, and
        /// its count decides whether password change is shown.
        /// </summary>
        private readonly UserCollection _users = new UserCollection();

        public UserProjectSettingsForm()
        {
            InitializeComponent();

            InitializeUserSettingsLayout();

            if (!DesignModeHelper.IsDesignMode)
            {
                // The filter delay follows the system hover time, so with a 400 ms setting the
                // grid filters 400 ms after the last keystroke.
                this.filterStartTimer.Interval = SystemInformation.MouseHoverTime;
                // The clear button stays hidden until some filter text is entered.
                this.filterTextBox.Properties.Buttons[0].Visible = false;
            }
        }

        /// <summary>
        /// Users accumulate in _users across calls, and only the first call finds "{UserName}" to
        /// replace in the title.
        /// </summary>
        public void Fill(User user)
        {
            // The grid gets this provider as its only selected object, so grid edits change the
            // user's settings directly.
            UserProjectSettingsPropertyGridProvider p = user.ProjectSettings.PropertyGridProvider;

            this._users.Add(user);

            this.propertyGrid.SelectedObject = p;
            this.Text = this.Text.Replace("{UserName}", user.NameIntelli);
        }

        public void Fill(UserCollection users)
        {
            this._users.AddRange(users);

            // ConvertAll turns the typed provider array into the object array that SelectedObjects
            // needs, so every provider in the collection is bound to the grid at once.
            this.propertyGrid.SelectedObjects = Array.ConvertAll<UserProjectSettingsPropertyGridProvider, object>(users.ProjectSettingsPropertyGridProviders.ToArray(), x => x);
            // Expects at least one user; First() throws on an empty collection.
            this.Text = this.Text.Replace("{UserName}", users.Count > 1 ? Resources.SR_UserProjectSettingsForm_Fill_Multiple : users.First().NameIntelli);
        }

        private void currentUserProjectSettings_Load(object sender, EventArgs e)
        {
            // 482 x 437 is passed as the form's original size, and the saved window state is
            // restored inside the callback.
            DialogTableLayout.LoadWithOriginalSize(this, typeof(UserProjectSettingsForm), new System.Drawing.Size(482, 437), () =>
            {
                WinFormsPersistanceHelper.RestoreState(this);
            });
            // Centering follows the size restore, so it uses the restored size.
            this.CenterToParent();
            // These steps run after Fill has filled _users, so UpdateUI sees the final user count.
            this.InitiallyFillLists();
            this.FillItemToControls();
            this.UpdateUI();
        }

        protected virtual bool IsUserManagementEnabled()
        {
            // Reads the current project's setting on each call, so the result reflects the setting
            // at the time UpdateUI runs.
            return !MainHost.Current.CurrentProject.Settings.IsUserManagementDisabled;
        }

        public override void UpdateUI()
        {
            base.UpdateUI();
            // Password change works on a single user only.
            this.buttonChangePassword.Visible = this._users.Count == 1 && IsUserManagementEnabled();
        }

        private void currentUserProjectSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saved before the reload so the window state persists whichever way the dialog
            // closes.
            WinFormsPersistanceHelper.SaveState(this);

            // Edits in the grid go straight to the live user objects, so anything but OK reloads
            // each user to drop unsaved changes.
            if (this.DialogResult != DialogResult.OK)
            {
                foreach (User user in this._users)
                {
                    user.Reload();
                }
            }
        }

        /// <summary>
        /// The button's DialogResult is OK, so the closing handler skips the reload and the stored
        /// values stay.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            foreach (User user in this._users)
            {
                user.Store();
            }
        }

        private void buttonChangePassword_Click(object sender, EventArgs e)
        {
            using (UserChangePasswordForm f = new UserChangePasswordForm())
            {
                // The button is only visible with exactly one user, so index 0 is that user.
                f.Initialize(this._users[0]);
                f.ShowDialog(this);
            }
        }

        private void filterTextBox_EditValueChanged(object sender, EventArgs e)
        {
            // Restarting on every change filters only after typing pauses for the mouse hover
            // time.
            this.filterStartTimer.Stop();
            this.filterStartTimer.Start();
        }

        private void filterStartTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so each pause triggers exactly one filter pass.
            this.filterStartTimer.Stop();

            // Runs the filter pass that the pause was waiting for.
            this.doFilterPropertiesGrid();
        }

        private void doFilterPropertiesGrid()
        {
            // Trimming makes whitespace-only input count as empty, so "  " hides the clear button
            // and filters with an empty string.
            string filterString = this.filterTextBox.Text.Trim();

            // Button 0 clears the filter, so it is shown only while a filter is in effect.
            this.filterTextBox.Properties.Buttons[0].Visible = !String.IsNullOrEmpty(filterString);

            this.propertyGrid.UnderlyingGrid.Filter(filterString);
        }

        private void filterTextBox_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // Filters at once instead of waiting for the timer, so the full grid comes back
            // straight away.
            this.filterTextBox.Text = String.Empty;
            this.doFilterPropertiesGrid();
        }

        void filterTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Marks Enter as input so the dialog's accept button does not close the form, then
                // filters at once.
                e.IsInputKey = true;

                // Calls the tick handler directly, which stops any pending timer and filters at
                // once; the handler does not use its arguments.
                this.filterStartTimer_Tick(null, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The container holds the bar manager and the filter timer, so both are disposed with
            // the form.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, then lays out the grid and filter in contentTablePanel and the
        /// buttons in footerTablePanel. In the footer the relative middle column takes the spare
        /// width, which places password change on the left and OK and Cancel on the right.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contentTablePanel = new TablePanel();
            this.footerTablePanel = new TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserProjectSettingsForm));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.filterTextBox = new ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit();
            this.propertyGrid = new ExtendedPropertyGridControl();
            this.buttonChangePassword = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.barManager = new BarManager(this.components);
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.buttonMenuImport = new BarButtonItem();
            this.buttonMenuLink = new BarButtonItem();
            this.filterStartTimer = new Timer(this.components);
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.filterTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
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
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
            // 
            // panelControl1
            // 
            this.panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.filterTextBox);
            this.panelControl1.Controls.Add(this.propertyGrid);
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.panelControl1.Name = "panelControl1";
            // 
            // filterTextBox
            // 
            resources.ApplyResources(this.filterTextBox, "filterTextBox");
            this.filterTextBox.Bold = false;
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("filterTextBox.Properties.Appearance.Font")));
            this.filterTextBox.Properties.Appearance.Options.UseFont = true;
            this.filterTextBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("filterTextBox.Properties.Buttons"))), resources.GetString("filterTextBox.Properties.Buttons1"), ((int)(resources.GetObject("filterTextBox.Properties.Buttons2"))), ((bool)(resources.GetObject("filterTextBox.Properties.Buttons3"))), ((bool)(resources.GetObject("filterTextBox.Properties.Buttons4"))), ((bool)(resources.GetObject("filterTextBox.Properties.Buttons5"))), editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, resources.GetString("filterTextBox.Properties.Buttons6"), resources.GetObject("filterTextBox.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("filterTextBox.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("filterTextBox.Properties.Buttons9"))))});
            this.filterTextBox.Properties.Mask.EditMask = resources.GetString("filterTextBox.Properties.Mask.EditMask");
            this.filterTextBox.Properties.NullValuePrompt = resources.GetString("filterTextBox.Properties.NullValuePrompt");
            this.filterTextBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.filterTextBox_ButtonClick);
            this.filterTextBox.EditValueChanged += new EventHandler(this.filterTextBox_EditValueChanged);
            this.filterTextBox.PreviewKeyDown += new PreviewKeyDownEventHandler(this.filterTextBox_PreviewKeyDown);
            // 
            // propertyGrid
            // 
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Appearance.Font")));
            this.propertyGrid.Appearance.Options.UseFont = true;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.ShowCategories = true;
            // 
            // buttonChangePassword
            // 
            resources.ApplyResources(this.buttonChangePassword, "buttonChangePassword");
            this.buttonChangePassword.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonChangePassword.Appearance.Font")));
            this.buttonChangePassword.Appearance.Options.UseFont = true;
            this.buttonChangePassword.Name = "buttonChangePassword";
            this.buttonChangePassword.WantDrawFocusRectangle = true;
            this.buttonChangePassword.Click += new System.EventHandler(this.buttonChangePassword_Click);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonMenuImport,
            this.buttonMenuLink});
            this.barManager.MaxItemId = 2;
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
            // buttonMenuImport
            // 
            resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.Name = "buttonMenuLink";
            // 
            // filterStartTimer
            // 
            this.filterStartTimer.Tick += new System.EventHandler(this.filterStartTimer_Tick);
            // 
            // formBottomPanel1
            // 
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            this.formBottomPanel1.Controls.Add(this.buttonChangePassword);
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // UserProjectSettingsForm
            // 
            this.AcceptButton = this.buttonOK;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserProjectSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.currentUserProjectSettings_FormClosing);
            this.Load += new System.EventHandler(this.currentUserProjectSettings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.filterTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);

            this.contentTablePanel.Name = "contentTablePanel";
            this.contentTablePanel.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.contentTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.contentTablePanel.Controls.Add(this.filterTextBox);
            this.contentTablePanel.Controls.Add(this.propertyGrid);
            this.contentTablePanel.SetColumn(this.filterTextBox, 0);
            this.contentTablePanel.SetRow(this.filterTextBox, 0);
            this.contentTablePanel.SetColumn(this.propertyGrid, 0);
            this.contentTablePanel.SetRow(this.propertyGrid, 1);
            this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filterTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filterTextBox.Properties.AutoHeight = true;
            this.filterTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.filterTextBox.TabIndex = 0;
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.Margin = new System.Windows.Forms.Padding(0);
            this.propertyGrid.TabIndex = 1;
            this.panelControl1.Controls.Add(this.contentTablePanel);
            this.panelControl1.Padding = new System.Windows.Forms.Padding(12);

            this.footerTablePanel.Name = "footerTablePanel";
            this.footerTablePanel.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.footerTablePanel.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Controls.Add(this.buttonChangePassword);
            this.footerTablePanel.Controls.Add(this.buttonOK);
            this.footerTablePanel.Controls.Add(this.buttonCancel);
            this.footerTablePanel.SetColumn(this.buttonChangePassword, 0);
            this.footerTablePanel.SetRow(this.buttonChangePassword, 0);
            this.footerTablePanel.SetColumn(this.buttonOK, 2);
            this.footerTablePanel.SetRow(this.buttonOK, 0);
            this.footerTablePanel.SetColumn(this.buttonCancel, 3);
            this.footerTablePanel.SetRow(this.buttonCancel, 0);
            this.buttonChangePassword.AutoSize = true;
            this.buttonChangePassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonChangePassword.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonChangePassword.Margin = new System.Windows.Forms.Padding(3);
            this.buttonChangePassword.TabIndex = 0;
            this.buttonOK.AutoSize = true;
            this.buttonOK.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonOK.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(3);
            this.buttonOK.TabIndex = 1;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3);
            this.buttonCancel.TabIndex = 2;
            this.footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.footerTablePanel.Appearance.Options.UseBackColor = true;
            this.footerTablePanel.AutoSize = true;
            this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
            this.MinimumSize = new System.Drawing.Size(480, 340);
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Runs after InitializeComponent and overrides its layout: the grid moves to the top row
        /// and the filter below it, with tab order to match.
        /// </summary>
        private void InitializeUserSettingsLayout()
        {
            // Ties panelControl1 to contentTablePanel before the rows are rebuilt.
            DialogContentInset.Bind(this.panelControl1, this.contentTablePanel);

            // The rows are rebuilt rather than edited: a relative row 0 lets the grid take all
            // spare height, and an auto-size row 1 fits the filter box.
            this.contentTablePanel.Rows.Clear();
            this.contentTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.contentTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.SetRow(this.propertyGrid, 0);
            this.contentTablePanel.SetRow(this.filterTextBox, 1);
            this.propertyGrid.TabIndex = 0;
            this.filterTextBox.TabIndex = 1;
            // The gap of 8 moves to the top margin because the filter box now sits below the grid.
            this.filterTextBox.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            // Replaces the footer padding of 12 set in InitializeComponent.
            this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(15);
            foreach (ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton button in new[] { this.buttonOK, this.buttonCancel })
            {
                // Each of OK and Cancel gets the size its resources give it, passed as the
                // button's logical minimum.
                DialogTableLayout.KeepLogicalButtonMinimum(button, DialogTableLayout.ResourceButtonSize(typeof(UserProjectSettingsForm), button));
            }
        }
    }
}
