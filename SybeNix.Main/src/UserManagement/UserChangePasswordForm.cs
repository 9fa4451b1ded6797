/*
 * Shows a modal dialog where a user types a new password twice, and stores it on a User object.
 * Both constructors build the controls in InitializeComponent and then pass the label and field
 * pairs to DialogTableLayout. The chosen user is kept in _user, which a constructor or Initialize
 * sets. On load, OnLoad sets the minimum width and then raises Load, whose handler centers the
 * dialog and runs UpdateUI; every edit runs UpdateUI again, so OK is enabled only while both
 * trimmed entries match and are not blank. Clicking OK checks the password against the current
 * project's complexity rules, then either saves it through SavePassword and closes, or shows the
 * error and keeps the dialog open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.Utils.Svg;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;

using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using ExtendedControlsLibrary.Specialized.MessageBox;

using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.ServerBackend;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

namespace SybeNix.Main.UserManagement
{
    /// <summary>
    /// Subclasses can override DoesFulfillPasswordComplexity and SavePassword to change the rule
    /// check or the storage step while keeping the dialog flow.
    /// </summary>
    public class UserChangePasswordForm : ExtendedFormBase
    {
        /// <summary>
        /// The account whose password is changed. It stays null after the public constructor in
        /// design mode unless Initialize is called. buttonOK_Click passes it to SavePassword as is.
        /// </summary>
        private User _user;

        /// <summary>
        /// Owns barManager, which is created with this container, so disposing it in Dispose
        /// releases the bar manager too.
        /// </summary>
        private IContainer components;
        private TablePanel panel1;
        private MySimpleButton buttonCancel;
        private MySimpleButton buttonOK;
        private MyTextEdit passwordTextBox;
        private MyLabelControl label3;
        private MyLabelControl label2;
        private MyTextEdit passwordRepeatTextBox;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem buttonMenuImport;
        private BarButtonItem buttonMenuLink;
        /// <summary>
        /// Footer panel. The OK and Cancel buttons end up inside footerTablePanel, which sits in
        /// this panel.
        /// </summary>
        private FormBottomPanel formBottomPanel1;
        private TablePanel footerTablePanel;

        /// <summary>
        ///     Checks whether the password fulfills the password rules
        /// </summary>
        /// <param name="password">Password to check</param>
        /// <param name="errorMessage">Error Message if check failed, empty if check succeeeded</param>
        /// <returns>True if password fulfils password complexity</returns>
        protected virtual bool DoesFulfillPasswordComplexity (
            string password, out string errorMessage)
        {
            // The rules come from MainHost.Current.CurrentProject, not from the edited user's
            // project. The caller passes the already trimmed text, so surrounding spaces never
            // count toward the rules. errorMessage is forwarded unchanged and is shown by
            // buttonOK_Click when the check fails.
            return new UserManagementPasswordComplexityController (MainHost.Current.CurrentProject).DoesFulfillPasswordComplexity (password,
                out errorMessage);
        }

        /// <summary>
        /// Writes the new password onto the user and persists it with Store. If Store throws, the
        /// backend notification below is never reached, so users are notified only after a
        /// successful store.
        /// </summary>
        protected virtual void SavePassword (User user, string password)
        {
            user.Password = password;
            user.Store();

            // Synchronization depends on the user's own project, which may differ from the project
            // used for the complexity check. A null project skips the notification.
            var currentProject = user.Project;
            if (currentProject != null && currentProject.SupportsPasswordSynchronization)
            {
                // Fire-and-forget in the thread pool means the dialog does not wait for the
                // backend call, and a slow call does not delay closing.
                new UserBackendCommunicationController
                    ().NotifyUsers (currentProject, false, ServerBackendCallKind.FireAndForgetInThreadPool);
            }
        }

        /// <summary>
        /// Subclass constructor that takes the user directly and never reads MainHost, unlike the
        /// public one. InitializeComponent must run first, because InitializeChangePasswordLayout
        /// works on panel1 and the controls created there.
        /// </summary>
        protected UserChangePasswordForm (User user)
        {
            InitializeComponent ();
            InitializeChangePasswordLayout ();
            _user = user;
        }

        /// <summary>
        /// Default constructor. It picks the currently logged-in user, but only at run time, so the
        /// designer can build the form without a running MainHost.
        /// </summary>
        public UserChangePasswordForm ()
        {
            InitializeComponent ();
            InitializeChangePasswordLayout ();
            if (!DesignModeHelper.IsDesignMode)
            {
                _user = MainHost.Current.CurrentUser;
            }
        }

        /// <summary>
        /// Lets a caller choose the user after construction. Passing null falls back to the current
        /// user, so _user is set again even if a constructor already chose one.
        /// </summary>
        public void Initialize (User user)
        {
            _user = user ?? MainHost.Current.CurrentUser;
        }

        /// <summary>
        /// Raised from base.OnLoad inside the OnLoad override, so the minimum size is already
        /// applied when the dialog is centered.
        /// </summary>
        private void UserChangePasswordForm_Load (object sender, EventArgs e)
        {
            CenterToParent ();

            // Sets the initial OK state. With both fields empty the texts match, but the blank
            // check fails, so OK starts disabled.
            UpdateUI ();
        }

        public override void UpdateUI ()
        {
            base.UpdateUI ();
            // Compares the trimmed texts with ordinal, case-sensitive string equality. For
            // example, "abc " and "abc" enable OK, "abc" and "ABC" do not, and two entries of only
            // spaces are equal but blank, so OK stays disabled.
            buttonOK.Enabled = passwordTextBox.Text.Trim () == passwordRepeatTextBox.Text.Trim () && !string.IsNullOrWhiteSpace (passwordTextBox.Text);
        }

        /// <summary>
        /// Re-evaluates OK on every change of the first field.
        /// </summary>
        private void passwordTextBox_EditValueChanged (object sender, EventArgs e)
        {
            UpdateUI ();
        }

        /// <summary>
        /// Re-evaluates OK on every change of the second field, so editing either side can enable
        /// or disable OK.
        /// </summary>
        private void passwordRepeatTextBox_EditValueChanged (object sender, EventArgs e)
        {
            UpdateUI ();
        }

        /// <summary>
        /// Runs only while OK is enabled, that is, when both trimmed entries match and are not
        /// blank.
        /// </summary>
        private void buttonOK_Click (object sender, EventArgs e)
        {
            // Trimming here matches the trimmed comparison in UpdateUI, so the stored password
            // never has leading or trailing whitespace.
            var password = passwordTextBox.Text.Trim ();
            string errorMessage;
            if (DoesFulfillPasswordComplexity (password, out errorMessage))
            {
                SavePassword (_user, password);

                // Sets OK explicitly before closing so the caller sees an accepted result.
                DialogResult = DialogResult.OK;
                Close ();
            }
            else
            {
                // The message box is owned by this dialog and shows the complexity error under the
                // application name.
                MyMessageBox.Show (new MyMessageBoxInformation
                                       {
                                           Owner = this,
                                           Text = errorMessage,
                                           Caption = AppVersionInfo.AppName,
                                           Buttons = MessageBoxButtons.OK,
                                           Icon = MessageBoxIcon.Exclamation,
                                           DefaultButton = MessageBoxDefaultButton.Button1,
                                       });
                // buttonOK carries DialogResult.OK, so without this reset the click would still
                // close the dialog as accepted even though nothing was saved.
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// The usual designer disposal pattern: on an explicit dispose, components releases
        /// barManager, then the base form cleans up.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose ();
            }

            base.Dispose (disposing);
        }

        /// <summary>
        /// Creates every control, loads its localized settings from the resource manager, then
        /// applies explicit layout code. Where both set the same property, such as AutoHeight, the
        /// later explicit assignment wins.
        /// </summary>
        private void InitializeComponent ()
        {
            components = new Container ();
            // All ApplyResources, GetObject and GetString calls below read from the resources
            // embedded for this form type.
            var resources = new ComponentResourceManager (typeof (UserChangePasswordForm));
            panel1 = new TablePanel ();
            passwordTextBox = new MyTextEdit ();
            label3 = new MyLabelControl ();
            label2 = new MyLabelControl ();
            passwordRepeatTextBox = new MyTextEdit ();
            buttonCancel = new MySimpleButton ();
            buttonOK = new MySimpleButton ();
            // Created with components so it is disposed together with the form.
            barManager = new BarManager (components);
            barDockControlTop = new BarDockControl ();
            barDockControlBottom = new BarDockControl ();
            barDockControlLeft = new BarDockControl ();
            barDockControlRight = new BarDockControl ();
            buttonMenuImport = new BarButtonItem ();
            buttonMenuLink = new BarButtonItem ();
            formBottomPanel1 = new FormBottomPanel ();
            ((ISupportInitialize) panel1).BeginInit ();
            // Layout is suspended here and resumed near the end, so the many property changes in
            // between cause one layout pass, not many.
            panel1.SuspendLayout ();
            ((ISupportInitialize) passwordTextBox.Properties).BeginInit ();
            ((ISupportInitialize) passwordRepeatTextBox.Properties).BeginInit ();
            ((ISupportInitialize) barManager).BeginInit ();
            formBottomPanel1.SuspendLayout ();
            // Created after the other controls but also wrapped in BeginInit/EndInit, like panel1.
            footerTablePanel = new TablePanel ();
            ((ISupportInitialize) footerTablePanel).BeginInit ();
            SuspendLayout ();
            // 
            // panel1
            // 
            resources.ApplyResources (panel1, "panel1");
            panel1.Controls.Add (passwordTextBox);
            panel1.Controls.Add (label3);
            panel1.Controls.Add (label2);
            panel1.Controls.Add (passwordRepeatTextBox);
            panel1.Name = "panel1";
            // 
            // passwordTextBox
            // 
            resources.ApplyResources (passwordTextBox, "passwordTextBox");
            passwordTextBox.Bold = false;
            passwordTextBox.Name = "passwordTextBox";
            passwordTextBox.Properties.AccessibleDescription = resources.GetString ("passwordTextBox.Properties.AccessibleDescription");
            passwordTextBox.Properties.AccessibleName = resources.GetString ("passwordTextBox.Properties.AccessibleName");
            passwordTextBox.Properties.Appearance.Font = (Font) resources.GetObject ("passwordTextBox.Properties.Appearance.Font");
            passwordTextBox.Properties.Appearance.FontSizeDelta = (int) resources.GetObject ("passwordTextBox.Properties.Appearance.FontSizeDelta");
            passwordTextBox.Properties.Appearance.FontStyleDelta = (FontStyle) resources.GetObject ("passwordTextBox.Properties.Appearance.FontStyleDelta");
            passwordTextBox.Properties.Appearance.GradientMode = (LinearGradientMode) resources.GetObject ("passwordTextBox.Properties.Appearance.GradientMode");
            passwordTextBox.Properties.Appearance.Image = (Image) resources.GetObject ("passwordTextBox.Properties.Appearance.Image");
            passwordTextBox.Properties.Appearance.Options.UseFont = true;
            passwordTextBox.Properties.AutoHeight = (bool) resources.GetObject ("passwordTextBox.Properties.AutoHeight");
            passwordTextBox.Properties.Mask.AutoComplete = (AutoCompleteType) resources.GetObject ("passwordTextBox.Properties.Mask.AutoComplete");
            passwordTextBox.Properties.Mask.BeepOnError = (bool) resources.GetObject ("passwordTextBox.Properties.Mask.BeepOnError");
            passwordTextBox.Properties.Mask.EditMask = resources.GetString ("passwordTextBox.Properties.Mask.EditMask");
            passwordTextBox.Properties.Mask.IgnoreMaskBlank = (bool) resources.GetObject ("passwordTextBox.Properties.Mask.IgnoreMaskBlank");
            passwordTextBox.Properties.Mask.MaskType = (MaskType) resources.GetObject ("passwordTextBox.Properties.Mask.MaskType");
            passwordTextBox.Properties.Mask.PlaceHolder = (char) resources.GetObject ("passwordTextBox.Properties.Mask.PlaceHolder");
            passwordTextBox.Properties.Mask.SaveLiteral = (bool) resources.GetObject ("passwordTextBox.Properties.Mask.SaveLiteral");
            passwordTextBox.Properties.Mask.ShowPlaceHolders = (bool) resources.GetObject ("passwordTextBox.Properties.Mask.ShowPlaceHolders");
            passwordTextBox.Properties.Mask.UseMaskAsDisplayFormat = (bool) resources.GetObject ("passwordTextBox.Properties.Mask.UseMaskAsDisplayFormat");
            passwordTextBox.Properties.NullValuePrompt = resources.GetString ("passwordTextBox.Properties.NullValuePrompt");
            passwordTextBox.Properties.NullValuePromptShowForEmptyValue = (bool) resources.GetObject ("passwordTextBox.Properties.NullValuePromptShowForEmptyValue");
            // Hides the typed characters.
            passwordTextBox.Properties.PasswordChar = '●';
            // Wiring the change event keeps the OK button state current while typing.
            passwordTextBox.EditValueChanged += passwordTextBox_EditValueChanged;
            // 
            // label3
            // 
            resources.ApplyResources (label3, "label3");
            label3.Appearance.Font = (Font) resources.GetObject ("label3.Appearance.Font");
            label3.Appearance.FontSizeDelta = (int) resources.GetObject ("label3.Appearance.FontSizeDelta");
            label3.Appearance.FontStyleDelta = (FontStyle) resources.GetObject ("label3.Appearance.FontStyleDelta");
            label3.Appearance.GradientMode = (LinearGradientMode) resources.GetObject ("label3.Appearance.GradientMode");
            label3.Appearance.Image = (Image) resources.GetObject ("label3.Appearance.Image");
            label3.Appearance.Options.UseFont = true;
            label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources (label2, "label2");
            label2.Appearance.Font = (Font) resources.GetObject ("label2.Appearance.Font");
            label2.Appearance.FontSizeDelta = (int) resources.GetObject ("label2.Appearance.FontSizeDelta");
            label2.Appearance.FontStyleDelta = (FontStyle) resources.GetObject ("label2.Appearance.FontStyleDelta");
            label2.Appearance.GradientMode = (LinearGradientMode) resources.GetObject ("label2.Appearance.GradientMode");
            label2.Appearance.Image = (Image) resources.GetObject ("label2.Appearance.Image");
            label2.Appearance.Options.UseFont = true;
            label2.Name = "label2";
            // 
            // passwordRepeatTextBox
            // 
            resources.ApplyResources (passwordRepeatTextBox, "passwordRepeatTextBox");
            passwordRepeatTextBox.Bold = false;
            passwordRepeatTextBox.Name = "passwordRepeatTextBox";
            passwordRepeatTextBox.Properties.AccessibleDescription = resources.GetString ("passwordRepeatTextBox.Properties.AccessibleDescription");
            passwordRepeatTextBox.Properties.AccessibleName = resources.GetString ("passwordRepeatTextBox.Properties.AccessibleName");
            passwordRepeatTextBox.Properties.Appearance.Font = (Font) resources.GetObject ("passwordRepeatTextBox.Properties.Appearance.Font");
            passwordRepeatTextBox.Properties.Appearance.FontSizeDelta = (int) resources.GetObject ("passwordRepeatTextBox.Properties.Appearance.FontSizeDelta");
            passwordRepeatTextBox.Properties.Appearance.FontStyleDelta = (FontStyle) resources.GetObject ("passwordRepeatTextBox.Properties.Appearance.FontStyleDelta");
            passwordRepeatTextBox.Properties.Appearance.GradientMode = (LinearGradientMode) resources.GetObject ("passwordRepeatTextBox.Properties.Appearance.GradientMode");
            passwordRepeatTextBox.Properties.Appearance.Image = (Image) resources.GetObject ("passwordRepeatTextBox.Properties.Appearance.Image");
            passwordRepeatTextBox.Properties.Appearance.Options.UseFont = true;
            passwordRepeatTextBox.Properties.AutoHeight = (bool) resources.GetObject ("passwordRepeatTextBox.Properties.AutoHeight");
            passwordRepeatTextBox.Properties.Mask.AutoComplete = (AutoCompleteType) resources.GetObject ("passwordRepeatTextBox.Properties.Mask.AutoComplete");
            passwordRepeatTextBox.Properties.Mask.BeepOnError = (bool) resources.GetObject ("passwordRepeatTextBox.Properties.Mask.BeepOnError");
            passwordRepeatTextBox.Properties.Mask.EditMask = resources.GetString ("passwordRepeatTextBox.Properties.Mask.EditMask");
            passwordRepeatTextBox.Properties.Mask.IgnoreMaskBlank = (bool) resources.GetObject ("passwordRepeatTextBox.Properties.Mask.IgnoreMaskBlank");
            passwordRepeatTextBox.Properties.Mask.MaskType = (MaskType) resources.GetObject ("passwordRepeatTextBox.Properties.Mask.MaskType");
            passwordRepeatTextBox.Properties.Mask.PlaceHolder = (char) resources.GetObject ("passwordRepeatTextBox.Properties.Mask.PlaceHolder");
            passwordRepeatTextBox.Properties.Mask.SaveLiteral = (bool) resources.GetObject ("passwordRepeatTextBox.Properties.Mask.SaveLiteral");
            passwordRepeatTextBox.Properties.Mask.ShowPlaceHolders = (bool) resources.GetObject ("passwordRepeatTextBox.Properties.Mask.ShowPlaceHolders");
            passwordRepeatTextBox.Properties.Mask.UseMaskAsDisplayFormat = (bool) resources.GetObject ("passwordRepeatTextBox.Properties.Mask.UseMaskAsDisplayFormat");
            passwordRepeatTextBox.Properties.NullValuePrompt = resources.GetString ("passwordRepeatTextBox.Properties.NullValuePrompt");
            passwordRepeatTextBox.Properties.NullValuePromptShowForEmptyValue = (bool) resources.GetObject ("passwordRepeatTextBox.Properties.NullValuePromptShowForEmptyValue");
            // Hides the typed characters in the repeat field, the same as the first field.
            passwordRepeatTextBox.Properties.PasswordChar = '●';
            passwordRepeatTextBox.EditValueChanged += passwordRepeatTextBox_EditValueChanged;
            // 
            // buttonCancel
            // 
            resources.ApplyResources (buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = (Font) resources.GetObject ("buttonCancel.Appearance.Font");
            buttonCancel.Appearance.FontSizeDelta = (int) resources.GetObject ("buttonCancel.Appearance.FontSizeDelta");
            buttonCancel.Appearance.FontStyleDelta = (FontStyle) resources.GetObject ("buttonCancel.Appearance.FontStyleDelta");
            buttonCancel.Appearance.GradientMode = (LinearGradientMode) resources.GetObject ("buttonCancel.Appearance.GradientMode");
            buttonCancel.Appearance.Image = (Image) resources.GetObject ("buttonCancel.Appearance.Image");
            buttonCancel.Appearance.Options.UseFont = true;
            // Closes the dialog with Cancel without saving anything; CancelButton below also maps
            // Escape to this button.
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.ImageOptions.ImageIndex = (int) resources.GetObject ("buttonCancel.ImageOptions.ImageIndex");
            buttonCancel.ImageOptions.SvgImage = (SvgImage) resources.GetObject ("buttonCancel.ImageOptions.SvgImage");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources (buttonOK, "buttonOK");
            buttonOK.Appearance.Font = (Font) resources.GetObject ("buttonOK.Appearance.Font");
            buttonOK.Appearance.FontSizeDelta = (int) resources.GetObject ("buttonOK.Appearance.FontSizeDelta");
            buttonOK.Appearance.FontStyleDelta = (FontStyle) resources.GetObject ("buttonOK.Appearance.FontStyleDelta");
            buttonOK.Appearance.GradientMode = (LinearGradientMode) resources.GetObject ("buttonOK.Appearance.GradientMode");
            buttonOK.Appearance.Image = (Image) resources.GetObject ("buttonOK.Appearance.Image");
            buttonOK.Appearance.Options.UseFont = true;
            // Makes a click return OK by default. buttonOK_Click resets this to None when the
            // password is rejected.
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.ImageOptions.ImageIndex = (int) resources.GetObject ("buttonOK.ImageOptions.ImageIndex");
            buttonOK.ImageOptions.SvgImage = (SvgImage) resources.GetObject ("buttonOK.ImageOptions.SvgImage");
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
            // The single handler that validates and saves.
            buttonOK.Click += buttonOK_Click;
            // 
            // barManager
            // 
            barManager.DockControls.Add (barDockControlTop);
            barManager.DockControls.Add (barDockControlBottom);
            barManager.DockControls.Add (barDockControlLeft);
            barManager.DockControls.Add (barDockControlRight);
            // Binds the bar manager and its four dock controls to this form.
            barManager.Form = this;
            barManager.Items.AddRange (new BarItem[] { buttonMenuImport, buttonMenuLink });
            // Ids 0 and 1 are given to the two bar items below, so the next free item id is 2.
            barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources (barDockControlTop, "barDockControlTop");
            barDockControlTop.Appearance.FontSizeDelta = (int) resources.GetObject ("barDockControlTop.Appearance.FontSizeDelta");
            barDockControlTop.Appearance.FontStyleDelta = (FontStyle) resources.GetObject ("barDockControlTop.Appearance.FontStyleDelta");
            barDockControlTop.Appearance.GradientMode = (LinearGradientMode) resources.GetObject ("barDockControlTop.Appearance.GradientMode");
            barDockControlTop.Appearance.Image = (Image) resources.GetObject ("barDockControlTop.Appearance.Image");
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Manager = barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources (barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Appearance.FontSizeDelta = (int) resources.GetObject ("barDockControlBottom.Appearance.FontSizeDelta");
            barDockControlBottom.Appearance.FontStyleDelta = (FontStyle) resources.GetObject ("barDockControlBottom.Appearance.FontStyleDelta");
            barDockControlBottom.Appearance.GradientMode = (LinearGradientMode) resources.GetObject ("barDockControlBottom.Appearance.GradientMode");
            barDockControlBottom.Appearance.Image = (Image) resources.GetObject ("barDockControlBottom.Appearance.Image");
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Manager = barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources (barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Appearance.FontSizeDelta = (int) resources.GetObject ("barDockControlLeft.Appearance.FontSizeDelta");
            barDockControlLeft.Appearance.FontStyleDelta = (FontStyle) resources.GetObject ("barDockControlLeft.Appearance.FontStyleDelta");
            barDockControlLeft.Appearance.GradientMode = (LinearGradientMode) resources.GetObject ("barDockControlLeft.Appearance.GradientMode");
            barDockControlLeft.Appearance.Image = (Image) resources.GetObject ("barDockControlLeft.Appearance.Image");
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Manager = barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources (barDockControlRight, "barDockControlRight");
            barDockControlRight.Appearance.FontSizeDelta = (int) resources.GetObject ("barDockControlRight.Appearance.FontSizeDelta");
            barDockControlRight.Appearance.FontStyleDelta = (FontStyle) resources.GetObject ("barDockControlRight.Appearance.FontStyleDelta");
            barDockControlRight.Appearance.GradientMode = (LinearGradientMode) resources.GetObject ("barDockControlRight.Appearance.GradientMode");
            barDockControlRight.Appearance.Image = (Image) resources.GetObject ("barDockControlRight.Appearance.Image");
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Manager = barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources (buttonMenuImport, "buttonMenuImport");
            buttonMenuImport.Id = 0;
            buttonMenuImport.ImageOptions.ImageIndex = (int) resources.GetObject ("buttonMenuImport.ImageOptions.ImageIndex");
            buttonMenuImport.ImageOptions.SvgImage = (SvgImage) resources.GetObject ("buttonMenuImport.ImageOptions.SvgImage");
            buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources (buttonMenuLink, "buttonMenuLink");
            buttonMenuLink.Id = 1;
            buttonMenuLink.ImageOptions.ImageIndex = (int) resources.GetObject ("buttonMenuLink.ImageOptions.ImageIndex");
            buttonMenuLink.ImageOptions.SvgImage = (SvgImage) resources.GetObject ("buttonMenuLink.ImageOptions.SvgImage");
            buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources (formBottomPanel1, "formBottomPanel1");
            // Both buttons are first added here and later added to footerTablePanel. Adding a
            // control to another Controls collection moves it, so footerTablePanel is their final
            // parent.
            formBottomPanel1.Controls.Add (buttonCancel);
            formBottomPanel1.Controls.Add (buttonOK);
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // UserChangePasswordForm
            // 
            AcceptButton = buttonOK;
            resources.ApplyResources (this, "$this");
            Appearance.FontSizeDelta = (int) resources.GetObject ("UserChangePasswordForm.Appearance.FontSizeDelta");
            Appearance.FontStyleDelta = (FontStyle) resources.GetObject ("UserChangePasswordForm.Appearance.FontStyleDelta");
            Appearance.GradientMode = (LinearGradientMode) resources.GetObject ("UserChangePasswordForm.Appearance.GradientMode");
            Appearance.Image = (Image) resources.GetObject ("UserChangePasswordForm.Appearance.Image");
            Appearance.Options.UseFont = true;
            // Layout scales with the font. The form was laid out at a 7×17 font size.
            AutoScaleDimensions = new SizeF (7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            // Docked controls are arranged in reverse of this add order, so the bar dock controls
            // added last take the edges first and panel1 docks last.
            Controls.Add (panel1);
            Controls.Add (formBottomPanel1);
            Controls.Add (barDockControlLeft);
            Controls.Add (barDockControlRight);
            Controls.Add (barDockControlBottom);
            Controls.Add (barDockControlTop);
            // A fixed, non-resizable dialog without minimize, maximize, icon or taskbar entry.
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "UserChangePasswordForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            // The Load event fires from base.OnLoad in the OnLoad override.
            Load += UserChangePasswordForm_Load;

            // A single relative column spans the full width. AutoSize lets the panel grow to fit
            // its rows, and it is docked to the top with 16 pixels of padding.
            panel1.Columns.Add (new TablePanelColumn (TablePanelEntityStyle.Relative, 100F));
            panel1.Dock = DockStyle.Top;
            panel1.AutoSize = true;
            panel1.Padding = new Padding (16);
            panel1.TabIndex = 0;

            // Row 0 holds the first label, which wraps and grows vertically so long text does not
            // get clipped.
            panel1.Rows.Add (new TablePanelRow (TablePanelEntityStyle.AutoSize, 1F));
            panel1.SetRow (label2, 0);
            panel1.SetColumn (label2, 0);
            label2.Dock = DockStyle.Top;
            label2.Margin = new Padding (0, 0, 0, 8);
            label2.MinimumSize = Size.Empty;
            label2.MaximumSize = Size.Empty;
            label2.TabIndex = 0;
            label2.AutoSizeMode = LabelAutoSizeMode.Vertical;
            label2.Appearance.TextOptions.WordWrap = WordWrap.Wrap;

            // Row 1 holds the first password field. TabIndex 1 follows the label so Tab moves down
            // the stack.
            panel1.Rows.Add (new TablePanelRow (TablePanelEntityStyle.AutoSize, 1F));
            panel1.SetRow (passwordTextBox, 1);
            panel1.SetColumn (passwordTextBox, 0);
            passwordTextBox.Dock = DockStyle.Top;
            passwordTextBox.Margin = new Padding (0, 0, 0, 8);
            passwordTextBox.MinimumSize = Size.Empty;
            passwordTextBox.MaximumSize = Size.Empty;
            passwordTextBox.TabIndex = 1;
            passwordTextBox.Properties.AutoHeight = true;

            // Row 2 holds the label for the repeat field, styled like the first label.
            panel1.Rows.Add (new TablePanelRow (TablePanelEntityStyle.AutoSize, 1F));
            panel1.SetRow (label3, 2);
            panel1.SetColumn (label3, 0);
            label3.Dock = DockStyle.Top;
            label3.Margin = new Padding (0, 0, 0, 8);
            label3.MinimumSize = Size.Empty;
            label3.MaximumSize = Size.Empty;
            label3.TabIndex = 2;
            label3.AutoSizeMode = LabelAutoSizeMode.Vertical;
            label3.Appearance.TextOptions.WordWrap = WordWrap.Wrap;

            // Row 3 holds the repeat field. TabIndex 0 to 3 match the top-to-bottom row order.
            panel1.Rows.Add (new TablePanelRow (TablePanelEntityStyle.AutoSize, 1F));
            panel1.SetRow (passwordRepeatTextBox, 3);
            panel1.SetColumn (passwordRepeatTextBox, 0);
            passwordRepeatTextBox.Dock = DockStyle.Top;
            passwordRepeatTextBox.Margin = new Padding (0, 0, 0, 8);
            passwordRepeatTextBox.MinimumSize = Size.Empty;
            passwordRepeatTextBox.MaximumSize = Size.Empty;
            passwordRepeatTextBox.TabIndex = 3;
            passwordRepeatTextBox.Properties.AutoHeight = true;

            // Footer setup: it sizes itself to the buttons with 12 pixels of padding and comes
            // after panel1 in the tab order.
            formBottomPanel1.Controls.Add (footerTablePanel);
            formBottomPanel1.AutoSize = true;
            formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            formBottomPanel1.Padding = new Padding (12);
            formBottomPanel1.TabIndex = 1;

            footerTablePanel.Name = "footerTablePanel";
            footerTablePanel.AutoSize = true;
            footerTablePanel.Dock = DockStyle.Top;
            // The transparent background lets the footer panel's own appearance show through.
            footerTablePanel.Appearance.BackColor = Color.Transparent;
            footerTablePanel.Appearance.Options.UseBackColor = true;
            footerTablePanel.Rows.Add (new TablePanelRow (TablePanelEntityStyle.AutoSize, 1F));
            // The first column is relative and takes the spare width, which pushes the two
            // auto-sized button columns to the right edge.
            footerTablePanel.Columns.Add (new TablePanelColumn (TablePanelEntityStyle.Relative, 100F));

            // Column 1 holds OK. The column fits the button, and the button fills its cell.
            footerTablePanel.Columns.Add (new TablePanelColumn (TablePanelEntityStyle.AutoSize, 1F));
            footerTablePanel.Controls.Add (buttonOK);
            footerTablePanel.SetRow (buttonOK, 0);
            footerTablePanel.SetColumn (buttonOK, 1);
            buttonOK.Dock = DockStyle.Fill;
            buttonOK.AutoSize = true;
            buttonOK.Margin = new Padding (3);
            // Keeps OK at least 75×28 even if its caption is short.
            buttonOK.MinimumSize = new Size (75, 28);
            buttonOK.TabIndex = 0;

            // Column 2 holds Cancel, to the right of OK, with the same sizing rules.
            footerTablePanel.Columns.Add (new TablePanelColumn (TablePanelEntityStyle.AutoSize, 1F));
            footerTablePanel.Controls.Add (buttonCancel);
            footerTablePanel.SetRow (buttonCancel, 0);
            footerTablePanel.SetColumn (buttonCancel, 2);
            buttonCancel.Dock = DockStyle.Fill;
            buttonCancel.AutoSize = true;
            buttonCancel.Margin = new Padding (3);
            buttonCancel.MinimumSize = new Size (75, 28);
            buttonCancel.TabIndex = 1;

            // The form fits its content. The minimum height is 0, so only the width is
            // constrained, and OnLoad later replaces this width.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            MinimumSize = new Size (440, 0);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            // Puts the caret in the first password field when the dialog opens.
            ActiveControl = passwordTextBox;

            ((ISupportInitialize) panel1).EndInit ();
            panel1.ResumeLayout (false);
            panel1.PerformLayout ();
            ((ISupportInitialize) passwordTextBox.Properties).EndInit ();
            ((ISupportInitialize) passwordRepeatTextBox.Properties).EndInit ();
            ((ISupportInitialize) barManager).EndInit ();
            formBottomPanel1.ResumeLayout (false);
            ((ISupportInitialize) footerTablePanel).EndInit ();
            ResumeLayout (false);
            PerformLayout ();
        }

        /// <summary>
        /// Runs after InitializeComponent in both constructors. It gives DialogTableLayout the
        /// panel and the two label and field pairs, each with a 6, plus a 0.4, replacing the row
        /// setup done above.
        /// </summary>
        private void InitializeChangePasswordLayout ()
        {
            DialogTableLayout.BuildLabelFieldGrid (panel1, [(label2, passwordTextBox, 6), (label3, passwordRepeatTextBox, 6)], 0.4);
        }

        /// <summary>
        /// Runs before the Load event handler, because base.OnLoad is what raises Load.
        /// </summary>
        protected override void OnLoad (EventArgs e)
        {
            // Reads the minimum outer size for this form type from its resources, passing 453×152
            // as the size argument.
            var minimumOuter = DialogTableLayout.ResourceMinimumOuter (this, typeof(UserChangePasswordForm), new Size (453, 152));
            // Only the width is kept and the height is left at 0, so the auto-sized form can grow
            // or shrink vertically with its rows.
            MinimumSize = new Size (minimumOuter.Width, 0);
            base.OnLoad (e);
        }
    }
}
