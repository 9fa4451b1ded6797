/*
 * Modal email dialog that builds an EMailInformation from the receiver, subject, body and
 * attachment fields, then hands it to a send hook. InitializeComponent creates the controls, and
 * InitializeEmailLayout then moves them into a table grid, so it must run second. On load, the
 * saved window state, receiver history, project addresses, subject and body are restored. Every
 * text change calls UpdateUI, which keeps the Send button in step with the fields. The attachment
 * path travels in attachmentsTextBox.Tag, and the object from SetElement feeds the placeholder
 * replacer at send time. The virtual hooks let a subclass change where templates, addresses and
 * files come from and how mail is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.General.Base;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.AppHost;

using SybeNix.Main.Helper;
using SybeNix.Main.Properties;
using SybeNix.Main.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase.Code.Collections;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.AppVersion;
using ZetaShortPaths;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using DevExpress.Utils.Layout;
using System.Drawing;
using SybeNix.Runtime.Code.BusinessLogic.Base;


namespace SybeNix.Main.EMail {
  /// <summary>
  /// Modal dialog that sends one message to the addresses typed in the receiver box, with at most
  /// one attached file. Subject, body and receivers are restored on load and saved on every close,
  /// whether or not the mail was sent.
  /// </summary>
  public class SendEMailForm : ExtendedFormBase {
    /// <summary>
    /// Set true by the first refillComboBox call, so the template list is filled only once for each
    /// form instance.
    /// </summary>
    private bool _isFilled;
    /// <summary>
    /// Passed to DefaultEMailPlaceholderReplacer when sending. It stays null unless SetElement was
    /// called before Send is clicked.
    /// </summary>
    private DBObjectBase _element;

    /// <summary>
    /// Only re-runs UpdateUI, which shows or hides the delete button based on the current
    /// attachment text.
    /// </summary>
    private void attachmentsTextBox_SelectedIndexChanged(Object sender, EventArgs e) {
      UpdateUI();
    }

    private void attachmentsTextBox_ButtonClick(Object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e) {
      // Index 0 is delete and index 1 is add. This must match the order of the buttons added in
      // InitializeComponent.
      switch (e.Button.Index) {
        case 0: //delete
          // Löschung
          attachmentsTextBox.Text = null;
          // Tag holds the full path that is sent, while Text shows only the file name. Both must
          // be cleared together.
          attachmentsTextBox.Tag = null;
          // The text is now empty, so UpdateUI hides the delete button.
          UpdateUI();
          break;
        case 1: //add
          // Cancelling returns null, and SetAttachment ignores that, so the previous attachment
          // stays in place.
          string f = ChooseEmailAttachmentFile();
          SetAttachment(f);
          break;
        default:
          // Nicht definiert
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Chooses one file to attach. May be overwritten
    /// </summary>
    protected virtual string ChooseEmailAttachmentFile() {
      var myDefaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
      // The last folder is read from persisted settings, with My Documents as the default when
      // nothing was saved.
      var folder = (string) PersistanceHelper.RestoreValue("AttachmentImportFolderPath", myDefaultFolder);
      // This falls back to My Documents when the remembered folder is empty or no longer exists.
      if (string.IsNullOrEmpty(folder) || !System.IO.Directory.Exists(folder))
        folder = myDefaultFolder;
      using (OpenFileDialog d = new OpenFileDialog()) {
        // The project's attachment limits supply the filter. When that returns null, a single
        // all-files entry is built from the resource label plus "|*.*".
        d.Filter = new AttachmentLimitController(MainHost.Current.CurrentProject).GetOpenFilter() 
           ?? (Resources.SR_AttachmentsControl_buttonImportClick_AllFiles + "|*.*");
        d.FilterIndex = 0;
        d.InitialDirectory = folder;
        // With CheckFileExists, the returned path named an existing file when it was chosen. It is
        // not checked again at send time.
        d.CheckFileExists = true;
        d.Multiselect = false;
        // Returns null when the dialog is cancelled.
        return d.ShowDialog(this) == DialogResult.OK ? d.FileName : null;
      }
    }

    /// <summary>
    /// Gets all templates to show in the select-email-template combo box. May be overwritten
    /// </summary>
    protected virtual EMailTextCollection GetEmailTemplates() {
      // Read once by refillComboBox, which ignores the result on later calls.
      return MainHost.Current.CurrentProject.EMailTextManager.GetEMailTexts();
    }

    /// <summary>
    /// Gets all EMail addresses of project users. May be overwritten.
    /// </summary>
    protected virtual string[] GetProjectRecipientAddresses() {
      // Load appends these to the receiver combo after its history is restored.
      return MainHost.Current.CurrentProject.UserManager.GetAllDistinctEMailAddresses();
    }

    /// <summary>
    /// Sends the given email message information. May be overwritten
    /// </summary>
    protected virtual void SendEmailInformation(EMailInformation information) {
      // Any exception thrown here is caught in SendButton_Click, which reports it and sets the
      // dialog result to Cancel.
      EMailSendingController.SendEMailMessages(information);
    }

    /// <summary>
    /// shows error message to the user. May be overwritten.
    /// </summary>
    /// <param name="exception"></param>
    protected virtual void NotifyAboutException(Exception exception) {
      ((IGuiEnvironment)MainHost.Current).NotifyAboutException(exception);
    }

    /// <summary>
    /// Opens an user selection dialog and chooses an EMail address, if one chosen.
    /// </summary>
    protected virtual string ChooseEmailRecipient() {
      using (UserSelectionForm form = new UserSelectionForm()) {
        // Only the first selected user is used below.
        form.Initialize(false, true);
        if (form.ShowDialog(this) != DialogResult.OK) return null;

        UserCollection users = form.SelectedUsers;
        // Only the first selected user's address is used. Null is returned when nobody was picked.
        return users.Count > 0 ? users[0].EMail : null;
      }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public SendEMailForm() {
      // Creates the designer controls. InitializeEmailLayout below needs these controls to exist
      // before it can move them into the table grid.
      InitializeComponent();
      InitializeEmailLayout();
     }

    /// <summary>
    /// sets the attachment
    /// </summary>
    public void SetAttachment(string filePath) {
      // An empty or null path means the file dialog was cancelled. In that case the current
      // attachment is left unchanged.
      if (!string.IsNullOrEmpty(filePath)) {
        // Only the file name is shown, while Tag keeps the full path that SendButton_Click
        // attaches. A new path replaces the old one, so at most one file is attached.
        this.attachmentsTextBox.Text = ZetaShortPaths.ZspPathHelper.GetFileNameFromFilePath(filePath);
        this.attachmentsTextBox.Tag = filePath;
        UpdateUI();
      }
    }

    /// <summary>
    /// sets the element
    /// </summary>
    public void SetElement(DBObjectBase obj) {
      // Can be called at any time before Send is clicked, because the element is only read when
      // the message is built.
      _element = obj;
    }

    public override void UpdateUI() {
      base.UpdateUI();
      // Send requires a non-blank receiver text that passes the address check, and at least one of
      // subject or body. Whitespace alone does not count.
      SendButton.Enabled = ReceiverControl.Text.Trim().Length > 0 && (SubjectControl.Text.Trim().Length > 0 || ContentControl.Text.Trim().Length > 0) && Ralvenor.VoyagerLibrary.Core.Tools.Text.StringHelper.IsValidEMailAddress(ReceiverControl.Text.Trim());

      // The delete button is shown only while an attachment is set.
      attachmentsTextBox.Properties.Buttons[0].Visible = !String.IsNullOrWhiteSpace(attachmentsTextBox.Text);
    }

    /// <summary>
    /// Called once from Load, after the window state and minimum size have been applied.
    /// </summary>
    protected override void InitiallyFillLists() {
      refillComboBox();
    }

    private void SendEMailForm_Load(object sender, EventArgs e) {
      // In the designer there is no project or persisted state to read, so all loading is skipped.
      if (ExtendedControlsLibrary.DesignModeHelper.IsDesignMode) return;

      // Saved window state is restored inside the layout callback. The minimum size and centering
      // are applied only after that restore.
      DialogTableLayout.LoadWithOriginalSize(this, typeof(SendEMailForm), new Size(473, 336), () => {
        WinFormsPersistanceHelper.RestoreState(this);
      });
      // Runs after the saved size is restored, so the restored size is then held to the computed
      // minimum.
      UpdateEmailMinimumSize();
      this.CenterToParent();
      InitiallyFillLists();
      this.FillItemToControls();

      // History and saved receiver text are loaded first, then the project users' addresses are
      // added as choices.
      ReceiverControl.LoadHistory();
      // The history list must be loaded before the saved receiver text is restored.
      PersistanceExtensions.RestoreState(ReceiverControl, null);
      var emailAddresses = GetProjectRecipientAddresses();
      ReceiverControl.AddRange(emailAddresses);

      SybeNixPersistanceHelper.RestoreState(SubjectControl);
      SybeNixPersistanceHelper.RestoreState(ContentControl);

      // Restoring text also fires the TextChanged handlers. This final call still makes sure the
      // Send and delete buttons match the loaded state.
      UpdateUI();
    }

    private void ContentControl_TextChanged(object sender, EventArgs e) {
      UpdateUI();
    }

    private void SubjectControl_TextChanged(object sender, EventArgs e) {
      UpdateUI();
    }

    private void ReceiverControl_TextChanged(object sender, EventArgs e) {
      UpdateUI();
    }

    /// <summary>
    /// This runs on every close, including cancel and after sending, so unsent drafts are kept too.
    /// </summary>
    private void SendEMailForm_FormClosing(object sender, FormClosingEventArgs e) {
      // Saves the same items in the same order that Load restores them, so the dialog reopens as
      // it was closed.
      WinFormsPersistanceHelper.SaveState(this);
      ReceiverControl.SaveHistory();
      PersistanceExtensions.SaveState(ReceiverControl, null);

      SybeNixPersistanceHelper.SaveState(SubjectControl);
      SybeNixPersistanceHelper.SaveState(ContentControl);
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      // The components container holds the bar manager, so disposing it also disposes the bar
      // manager.
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Vom Windows Form-Designer generierter Code

    /// <summary>
    /// Designer-generated. SendButton carries DialogResult OK and buttonCancel carries Cancel, and
    /// they also serve as the Accept and Cancel buttons. The order of the two attachmentsTextBox
    /// buttons fixes the indexes 0 and 1 used in attachmentsTextBox_ButtonClick.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendEMailForm));
      DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
      DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions2 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject5 = new DevExpress.Utils.SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject6 = new DevExpress.Utils.SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject7 = new DevExpress.Utils.SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject8 = new DevExpress.Utils.SerializableAppearanceObject();
      this.SendButton = new MySimpleButton();
      this.labelControl1 = new MyLabelControl();
      this.SubjectControl = new MyTextEdit();
      this.SubjectLabel = new MyLabelControl();
      this.labelControl2 = new MyLabelControl();
      this.ContentControl = new MyMemoEdit();
      this.buttonCancel = new MySimpleButton();
      this.SelectEMailTextControl = new MyComboBoxEdit();
      this.labelControl3 = new MyLabelControl();
      this.panelControl1 = new MyPanelControl();
      this.attachmentsTextBox = new MyComboBoxEdit();
      this.ReceiverControl = new HistoryComboBox();
      this.myLabelControl1 = new MyLabelControl();
      this.barManager = new DevExpress.XtraBars.BarManager(this.components);
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
      this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
      this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
      this.formBottomPanel1 = new FormBottomPanel();
      ((System.ComponentModel.ISupportInitialize)(this.SubjectControl.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ContentControl.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.SelectEMailTextControl.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
      this.panelControl1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.attachmentsTextBox.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ReceiverControl.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
      this.formBottomPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // SendButton
      // 
      resources.ApplyResources(this.SendButton, "SendButton");
      this.SendButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("SendButton.Appearance.Font")));
      this.SendButton.Appearance.Options.UseFont = true;
      this.SendButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.SendButton.Name = "SendButton";
      this.SendButton.WantDrawFocusRectangle = true;
      this.SendButton.Click += new System.EventHandler(this.SendButton_Click);
      // 
      // labelControl1
      // 
      this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
      this.labelControl1.Appearance.Options.UseFont = true;
      resources.ApplyResources(this.labelControl1, "labelControl1");
      this.labelControl1.Name = "labelControl1";
      // 
      // SubjectControl
      // 
      resources.ApplyResources(this.SubjectControl, "SubjectControl");
      this.SubjectControl.Bold = false;
      this.SubjectControl.Name = "SubjectControl";
      this.SubjectControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("SubjectControl.Properties.Appearance.Font")));
      this.SubjectControl.Properties.Appearance.Options.UseFont = true;
      this.SubjectControl.Properties.Mask.EditMask = resources.GetString("SubjectControl.Properties.Mask.EditMask");
      this.SubjectControl.Properties.NullValuePrompt = resources.GetString("SubjectControl.Properties.NullValuePrompt");
      this.SubjectControl.TextChanged += new System.EventHandler(this.SubjectControl_TextChanged);
      // 
      // SubjectLabel
      // 
      this.SubjectLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("SubjectLabel.Appearance.Font")));
      this.SubjectLabel.Appearance.Options.UseFont = true;
      resources.ApplyResources(this.SubjectLabel, "SubjectLabel");
      this.SubjectLabel.Name = "SubjectLabel";
      // 
      // labelControl2
      // 
      this.labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
      this.labelControl2.Appearance.Options.UseFont = true;
      resources.ApplyResources(this.labelControl2, "labelControl2");
      this.labelControl2.Name = "labelControl2";
      // 
      // ContentControl
      // 
      resources.ApplyResources(this.ContentControl, "ContentControl");
      this.ContentControl.Name = "ContentControl";
      this.ContentControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ContentControl.Properties.Appearance.Font")));
      this.ContentControl.Properties.Appearance.Options.UseFont = true;
      this.ContentControl.Properties.NullValuePrompt = resources.GetString("ContentControl.Properties.NullValuePrompt");
      this.ContentControl.TextChanged += new System.EventHandler(this.ContentControl_TextChanged);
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
      // SelectEMailTextControl
      // 
      resources.ApplyResources(this.SelectEMailTextControl, "SelectEMailTextControl");
      this.SelectEMailTextControl.Name = "SelectEMailTextControl";
      this.SelectEMailTextControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("SelectEMailTextControl.Properties.Appearance.Font")));
      this.SelectEMailTextControl.Properties.Appearance.Options.UseFont = true;
      this.SelectEMailTextControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("SelectEMailTextControl.Properties.Buttons"))))});
      this.SelectEMailTextControl.Properties.NullValuePrompt = resources.GetString("SelectEMailTextControl.Properties.NullValuePrompt");
      this.SelectEMailTextControl.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.SelectEMailTextControl.SelectedValueChanged += new System.EventHandler(this.SelectEMailTextControl_SelectedValueChanged);
      // 
      // labelControl3
      // 
      this.labelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl3.Appearance.Font")));
      this.labelControl3.Appearance.Options.UseFont = true;
      resources.ApplyResources(this.labelControl3, "labelControl3");
      this.labelControl3.Name = "labelControl3";
      // 
      // panelControl1
      // 
      this.panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
      this.panelControl1.Appearance.Options.UseBackColor = true;
      this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.panelControl1.Controls.Add(this.attachmentsTextBox);
      this.panelControl1.Controls.Add(this.ReceiverControl);
      this.panelControl1.Controls.Add(this.myLabelControl1);
      this.panelControl1.Controls.Add(this.labelControl3);
      this.panelControl1.Controls.Add(this.labelControl1);
      this.panelControl1.Controls.Add(this.SelectEMailTextControl);
      this.panelControl1.Controls.Add(this.labelControl2);
      this.panelControl1.Controls.Add(this.SubjectControl);
      this.panelControl1.Controls.Add(this.ContentControl);
      this.panelControl1.Controls.Add(this.SubjectLabel);
      resources.ApplyResources(this.panelControl1, "panelControl1");
      this.panelControl1.Name = "panelControl1";
      // 
      // attachmentsTextBox
      // 
      resources.ApplyResources(this.attachmentsTextBox, "attachmentsTextBox");
      this.attachmentsTextBox.Name = "attachmentsTextBox";
      this.attachmentsTextBox.Properties.AllowFocused = false;
      this.attachmentsTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attachmentsTextBox.Properties.Appearance.Font")));
      this.attachmentsTextBox.Properties.Appearance.Options.UseFont = true;
      resources.ApplyResources(editorButtonImageOptions2, "editorButtonImageOptions2");
      this.attachmentsTextBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("attachmentsTextBox.Properties.Buttons"))), resources.GetString("attachmentsTextBox.Properties.Buttons1"), ((int)(resources.GetObject("attachmentsTextBox.Properties.Buttons2"))), ((bool)(resources.GetObject("attachmentsTextBox.Properties.Buttons3"))), ((bool)(resources.GetObject("attachmentsTextBox.Properties.Buttons4"))), ((bool)(resources.GetObject("attachmentsTextBox.Properties.Buttons5"))), editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, resources.GetString("attachmentsTextBox.Properties.Buttons6"), resources.GetObject("attachmentsTextBox.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("attachmentsTextBox.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("attachmentsTextBox.Properties.Buttons9")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("attachmentsTextBox.Properties.Buttons10"))), resources.GetString("attachmentsTextBox.Properties.Buttons11"), ((int)(resources.GetObject("attachmentsTextBox.Properties.Buttons12"))), ((bool)(resources.GetObject("attachmentsTextBox.Properties.Buttons13"))), ((bool)(resources.GetObject("attachmentsTextBox.Properties.Buttons14"))), ((bool)(resources.GetObject("attachmentsTextBox.Properties.Buttons15"))), editorButtonImageOptions2, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject5, serializableAppearanceObject6, serializableAppearanceObject7, serializableAppearanceObject8, resources.GetString("attachmentsTextBox.Properties.Buttons16"), resources.GetObject("attachmentsTextBox.Properties.Buttons17"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("attachmentsTextBox.Properties.Buttons18"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("attachmentsTextBox.Properties.Buttons19"))))});
      this.attachmentsTextBox.Properties.NullValuePrompt = resources.GetString("attachmentsTextBox.Properties.NullValuePrompt");
      this.attachmentsTextBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.attachmentsTextBox.SelectedIndexChanged += new System.EventHandler(this.attachmentsTextBox_SelectedIndexChanged);
      this.attachmentsTextBox.ButtonClick += this.attachmentsTextBox_ButtonClick;
      // 
      // ReceiverControl
      // 
      resources.ApplyResources(this.ReceiverControl, "ReceiverControl");
      this.ReceiverControl.ControlValue = "";
      this.ReceiverControl.Name = "ReceiverControl";
      this.ReceiverControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ReceiverControl.Properties.Appearance.Font")));
      this.ReceiverControl.Properties.Appearance.Options.UseFont = true;
      this.ReceiverControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("ReceiverControl.Properties.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton()});
      this.ReceiverControl.Properties.NullValuePrompt = resources.GetString("ReceiverControl.Properties.NullValuePrompt");
      this.ReceiverControl.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ReceiverControl_Properties_ButtonClick);
      this.ReceiverControl.TextChanged += new System.EventHandler(this.ReceiverControl_TextChanged);
      // 
      // myLabelControl1
      // 
      resources.ApplyResources(this.myLabelControl1, "myLabelControl1");
      this.myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
      this.myLabelControl1.Appearance.Options.UseFont = true;
      this.myLabelControl1.Name = "myLabelControl1";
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
      // formBottomPanel1
      // 
      this.formBottomPanel1.Controls.Add(this.buttonCancel);
      this.formBottomPanel1.Controls.Add(this.SendButton);
      resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
      this.formBottomPanel1.Name = "formBottomPanel1";
      // 
      // SendEMailForm
      // 
      this.Appearance.Options.UseFont = true;
      this.AcceptButton = this.SendButton;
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
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
      this.MaximizeBox = true;
      this.MinimizeBox = false;
      this.Name = "SendEMailForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SendEMailForm_FormClosing);
      this.Load += new System.EventHandler(this.SendEMailForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.SubjectControl.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ContentControl.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.SelectEMailTextControl.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
      this.panelControl1.ResumeLayout(false);
      this.panelControl1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.attachmentsTextBox.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ReceiverControl.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
      this.formBottomPanel1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

        /// <summary>
        /// Replaces the designer placement with a TablePanel inside panelControl1. Each label and
        /// field pair becomes one row, and the footer panel holds the Send and Cancel buttons.
        /// </summary>
        private void InitializeEmailLayout() {
            panelControl1.Dock = DockStyle.Fill;
            panelControl1.Padding = Padding.Empty;
            panelControl1.TabIndex = 0;

            emailFieldsTablePanel = new TablePanel
            {
                Name = "emailFieldsTablePanel",
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                Padding = new Padding(16)
            };
            emailFieldsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 1));
            emailFieldsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));

            panelControl1.Controls.Add(emailFieldsTablePanel);
            // The table is added after the designer controls, so it is moved to the front of the
            // panel's z-order so it is drawn above them.
            emailFieldsTablePanel.BringToFront();

            // The order of these tuples sets the row indexes. Index 1 is used by
            // SetEmailTemplatesVisible and index 3 by the lines below, so reordering the list
            // breaks both.
            DialogTableLayout.BuildLabelFieldGrid(emailFieldsTablePanel, [
                (labelControl1, ReceiverControl, 10),
                (labelControl2, SelectEMailTextControl, 10),
                (SubjectLabel, SubjectControl, 10),
                (labelControl3, ContentControl, 10),
                (myLabelControl1, attachmentsTextBox, 0)
            ], 0.4);
            // Row 3 is the body row, following the order of the list above. Making it relative
            // lets the body take all extra height when the dialog is resized.
            emailFieldsTablePanel.Rows[3].Style = TablePanelEntityStyle.Relative;
            emailFieldsTablePanel.Rows[3].Height = 100;
            DialogTableLayout.AddFooter(this, formBottomPanel1, SendButton, buttonCancel, true, typeof(SendEMailForm));
            // Every layout pass of the table asks for a new minimum, for example when rows are
            // hidden or fonts change. QueueEmailMinimum collapses these requests into one update.
            emailFieldsTablePanel.Layout += (_, _) => QueueEmailMinimum();
            // A direct call is needed here because the window handle does not exist yet, so
            // QueueEmailMinimum would return without doing anything.
            UpdateEmailMinimumSize();
        }

        private void QueueEmailMinimum() {
            // This merges a burst of Layout events into one deferred update. BeginInvoke needs a
            // window handle, hence the handle check. The flag is cleared before the update runs,
            // so a layout pass caused by the update can queue one more.
            if (_emailMinimumQueued || !IsHandleCreated || IsDisposed) return;
            _emailMinimumQueued = true;
            BeginInvoke(new Action(() => {
                _emailMinimumQueued = false;
                UpdateEmailMinimumSize();
            }));
        }

        private void SetEmailTemplatesVisible(bool visible) {
            // The chained assignment hides or shows the label and the combo box together.
            SelectEMailTextControl.Visible = labelControl2.Visible = visible;
            // Row 1 is the template row. Hiding it collapses the gap the empty combo box would
            // leave.
            emailFieldsTablePanel.Rows[1].Visible = visible;
        }

        private void UpdateEmailMinimumSize() {
            // Gap is everything in the table except the memo: the other rows plus padding. The
            // minimum height keeps four body lines visible. For example, gap 200 + font height 17
            // × 4 + 12 + footer 56 gives 336.
            int gap = emailFieldsTablePanel.Height - ContentControl.Height;
            // The fallback size 473 × 336 is the same value Load passes to LoadWithOriginalSize.
            DialogMinimum.Fit(this, typeof(SendEMailForm), new Size(473, 336),
                gap + ContentControl.Font.Height * 4 + LogicalToDeviceUnits(12) + formBottomPanel1.Height, 0);
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e) {
            // Font height and LogicalToDeviceUnits both change with DPI, so the minimum size must
            // be recomputed.
            base.OnDpiChanged(e);
            UpdateEmailMinimumSize();
        }

    #endregion

    /// <summary>
    /// choose recipient
    /// </summary>
    private void ReceiverControl_Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e) {
      // Only the ellipsis button opens the user picker. Other buttons keep their default
      // behaviour.
      if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis) {
        // A non-null result replaces the whole receiver text, including any addresses typed
        // earlier. It also fires ReceiverControl_TextChanged, which re-runs UpdateUI.
        string value = ChooseEmailRecipient();
        if (value != null)
          ReceiverControl.Text = value;
      }
    }

    /// <summary>
    /// send now
    /// </summary>
    private void SendButton_Click(Object sender, System.EventArgs e) {
      // Addresses are split from the trimmed text, then each one is trimmed again.
      List<string> receivers = new List<string>(Ralvenor.VoyagerLibrary.Core.Tools.Text.StringHelper.SplitEMailAddresses(this.ReceiverControl.Text.Trim(), true));
      // The list is copied so its entries can be trimmed in place before it is turned into the
      // receiver array.
      for (int i=0; i<receivers.Count; ++i)
        receivers[i] = receivers[i].Trim();

      // Subject and body are trimmed too, so leading or trailing blank lines in the body are not
      // sent.
      EMailInformation information = new EMailInformation {
        MessageSubject = this.SubjectControl.Text.Trim(), 
        MessageBody = this.ContentControl.Text.Trim(), 
        ReceiverEMailAddresses = receivers.ToArray(),
       EMailPlaceholderReplacer = new DefaultEMailPlaceholderReplacer(this._element)
      };
      // Tag is null after delete, in which case no attachment paths are set.
      var attachment = this.attachmentsTextBox.Tag as string;
      // With no attachment, AttachmentFilePaths is left at its default and is never set.
      if (!String.IsNullOrEmpty(attachment)) {
        information.AttachmentFilePaths = new [] {attachment};
      }
      try {
        SendEmailInformation(information);
      } catch (Exception ex) {
        // The user sees the error first. The draft is then kept by FormClosing, because that
        // handler runs on every close.
        NotifyAboutException(ex);
        // The send button's own DialogResult is OK. Resetting it to Cancel here makes the caller
        // see Cancel when sending failed, so a failure is not read as a sent mail.
        this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        // For a modal dialog, setting DialogResult closes the form. The history update and success
        // message below are skipped.
        return;
      }
      // The receiver text is added to the history only after a successful send.
      ReceiverControl.AddHistoryItem();

      // Danke-Meldung anzeigen
       MyMessageBox.Show(new MyMessageBoxInformation {
        Owner =  this, 
        Text =  Resources.SR_SendEmailForm_Send_Email_Sucessful,
        Caption = AppVersionInfo.AppName,
        Buttons = MessageBoxButtons.OK,
        Icon = MessageBoxIcon.Information,
        CloseCountDown = MyMessageBoxInformation.DefaultCloseCountDownShort,
        VisualCloseCountDown = true
        }); 
      // DialogResult is already OK from the button, so the caller sees OK. FormClosing then saves
      // the state.
      this.Close();
    }

    private void SelectEMailTextControl_SelectedValueChanged(object sender, EventArgs e) {
      // SelectedItem may be null, which the null check below absorbs. Choosing a template
      // overwrites any subject and body already typed.
      var comboBoxValue = (MyTuple<string, EMailText>) this.SelectEMailTextControl.SelectedItem;
      // Item2 is the EMailText. Item1 is only the name used for sorting.
      var emailText = comboBoxValue?.Item2;
      if (emailText != null) {
        // Both fields are overwritten even when the template's subject or content is empty.
        this.SubjectControl.Text = emailText.Subject;
        this.ContentControl.Text = emailText.Content;
      }
    }

    /// <summary>
    /// True while a deferred minimum-size update is waiting, so at most one is queued at a time.
    /// </summary>
    private bool _emailMinimumQueued;

    /// <summary>
    /// (re)fill listbox
    /// </summary>
    private void refillComboBox() {
      // The templates are fetched before the guard, so GetEmailTemplates runs even on calls that
      // fill nothing.
      EMailTextCollection emails = GetEmailTemplates();
      // The list is filled only once per form. Templates are fetched on every call, but later
      // calls ignore them.
      if (!this.DesignMode && !this._isFilled) {
        this.SelectEMailTextControl.Properties.Items.Clear();
        this._isFilled = true;
        if (emails.Any()) {
          // Each entry pairs a template's name with the template, so the list can be sorted by
          // name and SelectedValueChanged can read the template back.
          List<MyTuple<string, EMailText>> texts = emails.Select(text => new MyTuple<string, EMailText>(text.Name, text)).ToList();

          // Sortiert nach Name
          texts.Sort((a, b) => a.Item1.CompareNoCase(b.Item1));

          foreach (var text in texts) {
            this.SelectEMailTextControl.Properties.Items.Add(text);
          }

          // The drop-down shows at most 20 rows. For example, 7 templates show 7 rows, and 35
          // templates show 20.
          SelectEMailTextControl.Properties.DropDownRows = texts.Count < 20 ? texts.Count : 20;
        }
        else {
          // With no templates, the whole template row is hidden.
          this.SetEmailTemplatesVisible(false);
        }
      }
    }

    // Steuerelement deklarieren
    private MyComboBoxEdit SelectEMailTextControl;
    // Container für erforderliche Designervariable.
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Created in InitializeEmailLayout, not by the designer, so it is not in the components
    /// container.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel emailFieldsTablePanel;

    private MyLabelControl labelControl1;
    private MyTextEdit SubjectControl;
    private MyLabelControl SubjectLabel;
    private MyLabelControl labelControl2;
    private MyMemoEdit ContentControl;
    private MySimpleButton buttonCancel;
    private MySimpleButton SendButton;
    private MyLabelControl labelControl3;
    private MyPanelControl panelControl1;
    /// <summary>
    /// Keeps a persisted list of earlier receiver texts. A new entry is added only after a
    /// successful send.
    /// </summary>
    private HistoryComboBox ReceiverControl;
    /// <summary>
    /// A combo box whose text editor is disabled, used only to show the attached file name next to
    /// its delete and add buttons. Tag holds the full path.
    /// </summary>
    private MyComboBoxEdit attachmentsTextBox;
    private MyLabelControl myLabelControl1;

    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
    private FormBottomPanel formBottomPanel1;
  }
}
