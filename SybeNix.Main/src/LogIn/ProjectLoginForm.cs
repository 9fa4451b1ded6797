/*
 * Shows a modal sign-in dialog for one project, where the user picks or types a user name from a
 * history kept on the server, enters a password and may choose to stay signed in. On load the
 * history is fetched from the server backend. Pressing OK copies the fields, switches the form to
 * a working state and runs the sign-in call on a BackgroundWorker. Its completion handler, back on
 * the UI thread, either saves the history and closes with OK, or shows a warning and lets the user
 * try again. One state field decides which controls UpdateUI enables and whether FormClosing lets
 * the form close, and the three server calls are virtual so a derived form can override them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SybeNix.AppVersion;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using SybeNix.Main.ServerBackend;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using ExtendedControlsLibrary.Specialized;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;

namespace SybeNix.Main.LogIn;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public class ProjectLoginForm : ExtendedFormBase
{
    /// <summary>
    /// Passed as HintProject to every server call and to the remembered-token store; set once in
    /// the constructor.
    /// </summary>
    private readonly Project _project;
    /// <summary>
    /// Idle or Working; written only by buttonOK_Click and the completion handler, and read by
    /// UpdateUI and FormClosing.
    /// </summary>
    private ProcessState _state = ProcessState.Idle;
    /// <summary>
    /// Server remark from the latest sign-in attempt; when it is null or empty, the failure message
    /// falls back to the generic wrong-password text.
    /// </summary>
    private string? _additionalHint;
    /// <summary>
    /// Null until Load fetches the history; on success the completion handler writes the combo box
    /// history back into this same storage before sending it.
    /// </summary>
    private IPersistentPairStorage? _userValues;
    /// <summary>
    /// Returned by ResourceButtonSizes.Bind in the constructor and invoked on each layout refresh;
    /// the call is null-conditional.
    /// </summary>
    private readonly Action? _remeasureLoginFooter;
    /// <summary>
    /// Title font created and owned by this form; it is replaced on every layout refresh and
    /// disposed in Dispose.
    /// </summary>
    private Font? _scaledProjectTitleFont;

    private IContainer? components;
    private DevExpress.Utils.Layout.TablePanel contentTablePanel = null!;
    private DevExpress.Utils.Layout.TablePanel fieldsTablePanel = null!;
    private DevExpress.Utils.Layout.TablePanel footerTablePanel = null!;
    private MyLargeLabelControl projectTitleLabel = null!;
    private MyTextEdit passwordTextBox = null!;
    private MyLabelControl passwordLabel = null!;
    private MyLabelControl userNameLabel = null!;
    private MySimpleButton buttonCancel = null!;
    private MySimpleButton buttonOK = null!;
    private MyCheckEdit keepLoggedInCheckBox = null!;
    private MyPanelControl panelControl1 = null!;
    private LinearGradientPanel linearGradientPanel1 = null!;
    private HistoryComboBox userNameTextBox = null!;
    private DevExpress.XtraEditors.MarqueeProgressBarControl loginProgressBarControl = null!;
    private BackgroundWorker loginBackgroundWorker = null!;
    private DevExpress.XtraBars.BarManager barManager = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlTop = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlRight = null!;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport = null!;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink = null!;
    private FormBottomPanel formBottomPanel1 = null!;

    /// <summary>
    /// Called from Load on the UI thread and returns the GetHistory reply as storage, which feeds
    /// both LoadHistory and RestoreState on the combo box.
    /// </summary>
    protected virtual IPersistentPairStorage LoadUserHistory()
    {
        UserLogInGetHistoryResultModel userLogInHistoryResult = ServerBackendCallerUiHelper.CallServerBackendService(
            new ServerBackendCallerUiJsonInformation<UserLogInGetHistoryInfoModel, UserLogInGetHistoryResultModel>
            {
                HintProject = _project,
                CallKind = ServerBackendCallKind.ShowProgressDialogIfApplicable,
                MethodName = "GetHistory",
                InputModel = new UserLogInGetHistoryInfoModel(),
            });

        // Both the result and its values are assumed non-null; a missing history from the server
        // ends in an exception here.
        return userLogInHistoryResult!.Values!.ToPersistentPairStorage()!;
    }

    /// <summary>
    /// Called from DoWork on the worker thread, so this method and any override must not touch
    /// controls; any exception it throws reaches the completion handler as e.Error.
    /// </summary>
    protected virtual UserLogInResultModel AuthenticateUser(UserLogInInfoModel input)
    {
        // log in without progress dialog
        var bc = new ServerBackendCallerUiJsonInformation<UserLogInInfoModel, UserLogInResultModel>
        {
            HintProject = _project,
            CallKind = ServerBackendCallKind.CallDirectlyBlocking,
            MethodName = "LogIn",
            InputModel = input
        };
        var res = ServerBackendCallerUiHelper.CallServerBackendService(bc);
        if (res!.LogInSuccess)
        {
            // The remembered token is stored only on success; a failed sign-in leaves any earlier
            // stored token as it is.
            ProjectRememberedLoginTokenStore.Save(_project, res.RememberedLoginToken);
        }

        return res;
    }

    /// <summary>
    /// Converts the storage to a string dictionary for the SetHistory request; within this class it
    /// is called only after a successful sign-in.
    /// </summary>
    protected virtual void SaveUserHistory(IPersistentPairStorage values)
    {
        // History saving runs fire-and-forget in the thread pool, so closing the dialog does not
        // wait for it.
        ServerBackendCallerUiHelper.CallServerBackendService(
            new ServerBackendCallerUiJsonInformation<UserLogInSetHistoryInfoModel, UserLogInSetHistoryResultModel>
            {
                HintProject = _project,
                CallKind = ServerBackendCallKind.FireAndForgetInThreadPool,
                MethodName = "SetHistory",
                InputModel = new UserLogInSetHistoryInfoModel { Values = values.ToStringStringDictionary()! },
            });
    }

    /// <summary>
    /// Snapshot of the three inputs, handed to the worker as its argument.
    /// </summary>
    private class Info
    {
        public string UserName { get; set; } = null!;
        public string Password { get; set; } = null!;
        public bool KeepLoggedIn { get; set; }
    }

    private enum ProcessState
    {
        Idle,
        Working
    }

    /// <summary>
    /// Uses the project's name as the title in the header.
    /// </summary>
    public ProjectLoginForm(Project project)
        : this(project, project.Name)
    {
    }

    /// <summary>
    /// Lets a derived form show a title other than the project name. InitializeComponent must run
    /// first, because UpdateTitleColors and the title label need the controls it creates.
    /// </summary>
    protected ProjectLoginForm(Project project, string projectTitle)
    {
        InitializeComponent();
        UpdateTitleColors();
        // The gradient and title colours are applied again whenever the skin switches between
        // light and dark.
        LookAndFeel.StyleChanged += (_, _) => UpdateTitleColors();
        // The title comes from a resource template; only the {ProjectTitle} placeholder is
        // replaced, and the tooltip shows the full title when the label cuts it off with an
        // ellipsis.
        projectTitleLabel.Text = projectTitleLabel.Text.Replace("{ProjectTitle}", projectTitle);
        projectTitleLabel.ToolTip = projectTitle;
        _project = project;
        // Bind receives the OK and Cancel buttons; the action it returns is kept so
        // RefreshLoginLayoutMetrics can remeasure them after a font change.
        _remeasureLoginFooter = ResourceButtonSizes.Bind(
            typeof(ProjectLoginForm),
            new DevExpress.XtraEditors.SimpleButton[] { buttonOK, buttonCancel },
            true,
            false);
    }

    /// <summary>
    /// Picks one of two fixed colour sets by the skin's dark flag; the gradient runs horizontally
    /// from start to end, as set in InitializeComponent.
    /// </summary>
    private void UpdateTitleColors()
    {
        bool isDark = GarravioSkinHelper.IsDarkTheme;
        linearGradientPanel1.GradientStart = isDark
            ? Color.FromArgb(38, 41, 46)
            : SystemColors.Window;
        linearGradientPanel1.GradientEnd = isDark
            ? Color.FromArgb(47, 68, 94)
            : Color.CornflowerBlue;
        projectTitleLabel.Appearance.ForeColor = isDark
            ? Color.WhiteSmoke
            : Color.Black;
    }

    /// <summary>
    /// Rebuilds fonts and layout from the form's current Font; called from Load, OnFontChanged and
    /// OnDpiChanged.
    /// </summary>
    private void RefreshLoginLayoutMetrics()
    {
        // Font and DPI changes can arrive while InitializeComponent is still running, before the
        // table panels exist, so the refresh is skipped then.
        if (footerTablePanel is null || contentTablePanel is null)
        {
            return;
        }

        // The new bold title font is set before the old one is disposed, so the label never holds
        // a disposed font.
        Font? oldTitleFont = _scaledProjectTitleFont;
        // Replaces the resource font from InitializeComponent: with a 9-point form font, the title
        // becomes 9-point bold in the same family.
        _scaledProjectTitleFont = new Font(Font.FontFamily, Font.SizeInPoints, FontStyle.Bold, GraphicsUnit.Point);
        projectTitleLabel.Appearance.Font = _scaledProjectTitleFont;
        oldTitleFont?.Dispose();

        foreach (var label in new DevExpress.XtraEditors.LabelControl[]
        {
            userNameLabel,
            passwordLabel
        })
        {
            // The labels' appearance font is overwritten because InitializeComponent loaded a
            // resource font into it with UseFont turned on.
            label.Appearance.Font = Font;
        }

        // Each editor gets the font both on the control and on its Properties appearance, the
        // latter being where InitializeComponent put the resource font.
        userNameTextBox.Font = userNameTextBox.Properties.Appearance.Font = Font;
        passwordTextBox.Font = passwordTextBox.Properties.Appearance.Font = Font;
        keepLoggedInCheckBox.Font = keepLoggedInCheckBox.Properties.Appearance.Font = Font;

        foreach (var button in new DevExpress.XtraEditors.SimpleButton[] { buttonOK, buttonCancel })
        {
            button.Font = button.Appearance.Font = Font;
        }

        // Button sizes are measured again after the fonts change, and before the panels are laid
        // out, so the footer fits the new text.
        _remeasureLoginFooter?.Invoke();

        // Layout runs from the inner panels outward, so each container sizes itself to children
        // that are already measured.
        fieldsTablePanel.PerformLayout();
        panelControl1.PerformLayout();
        linearGradientPanel1.PerformLayout();
        contentTablePanel.PerformLayout();
        footerTablePanel.PerformLayout();
        formBottomPanel1.PerformLayout();
        PerformLayout();
    }

    protected override void OnFontChanged(EventArgs e)
    {
        // The base handler runs first, so the refresh reads the font that was just set.
        base.OnFontChanged(e);
        RefreshLoginLayoutMetrics();
    }

    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        // Refreshing after the base handler lets the fonts and button sizes follow the values left
        // by the DPI change.
        base.OnDpiChanged(e);
        RefreshLoginLayoutMetrics();
    }

    public string UserSamName
    {
        // The name and the password are both trimmed, so leading and trailing spaces are never
        // sent to the server.
        get { return userNameTextBox.Text.Trim(); }
    }

    private string password
    {
        get { return passwordTextBox.Text.Trim(); }
    }

    private bool keepLoggedIn
    {
        get { return keepLoggedInCheckBox.Checked; }
    }

    /// <summary>
    /// Called after every state change, on text or selection changes in the fields, and from Load,
    /// so control states always follow _state.
    /// </summary>
    public override void UpdateUI()
    {
        base.UpdateUI();

        switch (_state)
        {
            case ProcessState.Idle:
                // OK is enabled only when the trimmed user name is not empty; the password may be
                // empty.
                buttonOK.Enabled = userNameTextBox.Text.Trim().Length > 0;
                userNameLabel.Enabled = true;
                userNameTextBox.Enabled = true;
                passwordLabel.Enabled = true;
                passwordTextBox.Enabled = true;
                buttonCancel.Enabled = true;
                keepLoggedInCheckBox.Enabled = true;
                // The marquee bar is shown only while a sign-in is running.
                loginProgressBarControl.Visible = false;
                break;
            case ProcessState.Working:
                buttonOK.Enabled = false;
                userNameLabel.Enabled = false;
                userNameTextBox.Enabled = false;
                passwordLabel.Enabled = false;
                passwordTextBox.Enabled = false;
                buttonOK.Enabled = false;
                buttonCancel.Enabled = false;
                keepLoggedInCheckBox.Enabled = false;
                loginProgressBarControl.Visible = true;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Runs once, after the constructor and before the form is first shown.
    /// </summary>
    private void ProjectLoginForm_Load(object sender, EventArgs e)
    {
        // The minimum width is the scaled client width from resources plus the frame width. For
        // example, a 320-pixel client at 150 % is 480, and with a 16-pixel frame the minimum
        // becomes 496.
        MinimumSize = new Size(LogicalToDeviceUnits(DialogTableLayout.ResourceClientSize(typeof(ProjectLoginForm), new Size(320, 219)).Width) + Width - ClientSize.Width, 0);
        // The layout refresh comes before CenterToParent, so the centring uses the size that the
        // new fonts produce.
        RefreshLoginLayoutMetrics();
        CenterToParent();
        UpdateUI();
        // The history is loaded after the first UpdateUI call; with ShowProgressDialogIfApplicable
        // a progress dialog may appear while the form is loading.
        _userValues = LoadUserHistory();
        // The list and the saved combo box state both come from the same storage that the
        // completion handler later writes back.
        userNameTextBox.LoadHistory(_userValues);
        userNameTextBox.RestoreState(_userValues);
    }

    /// <summary>
    /// Wired to the combo box's SelectedIndexChanged, so picking a history entry re-checks whether
    /// OK may be enabled.
    /// </summary>
    private void userNameTextBox_TextChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// Re-evaluates the controls on each password edit, although only the user name decides whether
    /// OK is enabled.
    /// </summary>
    private void passwordTextBox_TextChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// Wired to the combo box's EditValueChanged, so a change of the typed name also re-checks OK.
    /// </summary>
    private void userNameTextBox_TextUpdate(object sender, EventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// Also runs on Enter, because buttonOK is the form's AcceptButton.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
        // Clearing the result first stops the OK button's preset DialogResult from closing the
        // form before the background sign-in returns; only the completion handler sets OK.
        DialogResult = DialogResult.None;

        // disable gui
        _state = ProcessState.Working;
        // UpdateUI disables OK before the worker starts, so a second click or Enter cannot call
        // RunWorkerAsync while the worker is busy.
        UpdateUI();

        // The field values are copied into an Info object here because DoWork runs off the UI
        // thread and must not read the controls.
        loginBackgroundWorker.RunWorkerAsync(new Info
        {
            UserName = UserSamName,
            Password = password,
            KeepLoggedIn = keepLoggedIn,
        });
    }

    /// <summary>
    /// Runs on a thread-pool thread and uses only the Info argument; an exception thrown here is
    /// caught by the BackgroundWorker and passed on as e.Error.
    /// </summary>
    private void loginBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        var info = (Info)e.Argument!;
        var userLogInResult = AuthenticateUser(new UserLogInInfoModel
        {
            UserName = info.UserName,
            Password = info.Password,
            KeepLoggedIn = info.KeepLoggedIn,
        });

        e.Result = userLogInResult.LogInSuccess;
        // This field is written on the worker thread and read in the completion handler, which
        // runs after DoWork has finished.
        _additionalHint = userLogInResult.AdditionalRemarks;
    }

    private void loginBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
    }

    /// <summary>
    /// Runs on the UI thread once DoWork has returned or thrown.
    /// </summary>
    private void loginBackgroundWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
    {
        // enable gui
        _state = ProcessState.Idle;
        UpdateUI();

        // Rethrowing here surfaces a server or network failure from DoWork on the UI thread; the
        // form is already back in the Idle state.
        if (e.Error != null)
            throw new Exception(Resources.ErrorLoggingIn, e.Error);

        if (!e.Cancelled)
        {
            // The result is set only by DoWork as the server's success flag, so the cast holds
            // whenever there was no error and no cancellation.
            if ((bool)e.Result!)
            {
                // The history is saved to the server only after a successful sign-in, so names
                // that failed never enter the list.
                userNameTextBox.AddHistoryItem();
                // AddHistoryItem adds the current name to the list; the list and the combo box
                // state are then written into the storage that Load filled, and that storage is
                // sent to the server.
                userNameTextBox.SaveHistory(_userValues!);
                userNameTextBox.SaveState(_userValues!);
                SaveUserHistory(_userValues!);

                // The fields stay disabled while the dialog closes so nothing can be edited
                // between success and closing; Update repaints them at once.
                userNameTextBox.Enabled = false;
                passwordTextBox.Enabled = false;
                buttonOK.Enabled = false;
                buttonCancel.Enabled = false;
                Update();

                // On a modal form, setting DialogResult closes it; FormClosing lets this close
                // through because _state was set back to Idle at the start of this handler.
                DialogResult = DialogResult.OK;
            }
            else
            {
                // With no remark from the server, a generic wrong-password text is shown;
                // otherwise the trimmed remark is put into the hint text.
                string msg = string.IsNullOrEmpty(_additionalHint)
                   ? Resources.WrongPassword
                   : string.Format(Resources.WrongUserNameHint, _additionalHint!.Trim());
                // The warning box is owned by this form and uses the application name as its
                // caption.
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Caption = AppVersionInfo.AppName,
                    Text = msg,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Warning
                });

                // Keeping DialogResult at None leaves the dialog open for another attempt after
                // the warning.
                DialogResult = DialogResult.None;
            }
        }
    }

    /// <summary>
    /// Cancel is already disabled while working, so this mainly stops the title bar close button
    /// and Alt+F4.
    /// </summary>
    private void ProjectLoginForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // While the background sign-in runs, every close request is refused, so the completion
        // handler never touches a disposed form.
        if (_state == ProcessState.Working)
        {
            e.Cancel = true;
        }
    }

    /// <summary>
    /// The title font is not in components, so it is disposed here, after base.Dispose has disposed
    /// the label that used it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);

        if (disposing)
        {
            _scaledProjectTitleFont?.Dispose();
            _scaledProjectTitleFont = null;
        }
    }

    /// <summary>
    /// Creates the controls and applies texts, fonts and sizes from resources, then rearranges them
    /// into three table panels. Because a control has only one parent, the later Controls.Add calls
    /// move controls out of panelControl1 and formBottomPanel1. contentTablePanel stacks the
    /// gradient title over panelControl1, fieldsTablePanel holds labels in column 0 and editors in
    /// column 1 across three rows, and footerTablePanel places the progress bar, OK and Cancel in
    /// one row. Where a property is set twice, such as Dock or MinimumSize, the later value wins
    /// until Load sets MinimumSize again.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((ISupportInitialize)contentTablePanel).BeginInit();
        fieldsTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((ISupportInitialize)fieldsTablePanel).BeginInit();
        footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((ISupportInitialize)footerTablePanel).BeginInit();
        var resources = new ComponentResourceManager(typeof(ProjectLoginForm));
        projectTitleLabel = new MyLargeLabelControl();
        passwordTextBox = new MyTextEdit();
        passwordLabel = new MyLabelControl();
        userNameLabel = new MyLabelControl();
        buttonCancel = new MySimpleButton();
        buttonOK = new MySimpleButton();
        keepLoggedInCheckBox = new MyCheckEdit();
        panelControl1 = new MyPanelControl();
        loginProgressBarControl = new DevExpress.XtraEditors.MarqueeProgressBarControl();
        userNameTextBox = new HistoryComboBox();
        linearGradientPanel1 = new LinearGradientPanel();
        loginBackgroundWorker = new BackgroundWorker();
        barManager = new DevExpress.XtraBars.BarManager(components);
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        formBottomPanel1 = new FormBottomPanel();
        ((ISupportInitialize)passwordTextBox.Properties).BeginInit();
        ((ISupportInitialize)keepLoggedInCheckBox.Properties).BeginInit();
        ((ISupportInitialize)panelControl1).BeginInit();
        panelControl1.SuspendLayout();
        ((ISupportInitialize)loginProgressBarControl.Properties).BeginInit();
        ((ISupportInitialize)userNameTextBox.Properties).BeginInit();
        linearGradientPanel1.SuspendLayout();
        ((ISupportInitialize)barManager).BeginInit();
        formBottomPanel1.SuspendLayout();
        SuspendLayout();
        //
        // projectTitleLabel
        //
        resources.ApplyResources(projectTitleLabel, "projectTitleLabel");
        projectTitleLabel.Appearance.BackColor = Color.Transparent;
        projectTitleLabel.Appearance.Font = (Font)resources.GetObject("projectTitleLabel.Appearance.Font");
        projectTitleLabel.Appearance.Options.UseBackColor = true;
        projectTitleLabel.Appearance.Options.UseFont = true;
        projectTitleLabel.Appearance.Options.UseTextOptions = true;
        projectTitleLabel.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
        projectTitleLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
        projectTitleLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        projectTitleLabel.AutoEllipsis = true;
        projectTitleLabel.Name = "projectTitleLabel";
        //
        // passwordTextBox
        //
        resources.ApplyResources(passwordTextBox, "passwordTextBox");
        passwordTextBox.Bold = false;
        passwordTextBox.Name = "passwordTextBox";
        passwordTextBox.Properties.Appearance.Font = (Font)resources.GetObject("passwordTextBox.Properties.Appearance.Font");
        passwordTextBox.Properties.Appearance.Options.UseFont = true;
        passwordTextBox.Properties.NullValuePrompt = resources.GetString("passwordTextBox.Properties.NullValuePrompt");
        passwordTextBox.Properties.PasswordChar = '●';
        passwordTextBox.Properties.ShowNullValuePrompt =
            DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused |
            DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorReadOnly;
        passwordTextBox.TextChanged += passwordTextBox_TextChanged;
        //
        // passwordLabel
        //
        passwordLabel.Appearance.Font = (Font)resources.GetObject("passwordLabel.Appearance.Font");
        passwordLabel.Appearance.Options.UseFont = true;
        resources.ApplyResources(passwordLabel, "passwordLabel");
        passwordLabel.Name = "passwordLabel";
        //
        // userNameLabel
        //
        userNameLabel.Appearance.Font = (Font)resources.GetObject("userNameLabel.Appearance.Font");
        userNameLabel.Appearance.Options.UseFont = true;
        resources.ApplyResources(userNameLabel, "userNameLabel");
        userNameLabel.Name = "userNameLabel";
        //
        // buttonCancel
        //
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.Appearance.Font = (Font)resources.GetObject("buttonCancel.Appearance.Font");
        buttonCancel.Appearance.Options.UseFont = true;
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Name = "buttonCancel";
        buttonCancel.WantDrawFocusRectangle = true;
        //
        // buttonOK
        //
        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.Appearance.Font = (Font)resources.GetObject("buttonOK.Appearance.Font");
        buttonOK.Appearance.Options.UseFont = true;
        buttonOK.DialogResult = DialogResult.OK;
        buttonOK.Name = "buttonOK";
        buttonOK.WantDrawFocusRectangle = true;
        buttonOK.Click += buttonOK_Click;
        //
        // keepLoggedInCheckBox
        //
        resources.ApplyResources(keepLoggedInCheckBox, "keepLoggedInCheckBox");
        keepLoggedInCheckBox.Name = "keepLoggedInCheckBox";
        keepLoggedInCheckBox.Properties.Appearance.Font = (Font)resources.GetObject("keepLoggedInCheckBox.Properties.Appearance.Font");
        keepLoggedInCheckBox.Properties.Appearance.Options.UseFont = true;
        keepLoggedInCheckBox.Properties.AutoWidth = true;
        keepLoggedInCheckBox.Properties.Caption = resources.GetString("keepLoggedInCheckBox.Properties.Caption");
        //
        // panelControl1
        //
        panelControl1.Appearance.BackColor = Color.Transparent;
        panelControl1.Appearance.Options.UseBackColor = true;
        panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        panelControl1.Controls.Add(loginProgressBarControl);
        panelControl1.Controls.Add(userNameTextBox);
        panelControl1.Controls.Add(keepLoggedInCheckBox);
        panelControl1.Controls.Add(passwordTextBox);
        panelControl1.Controls.Add(userNameLabel);
        panelControl1.Controls.Add(passwordLabel);
        resources.ApplyResources(panelControl1, "panelControl1");
        panelControl1.Name = "panelControl1";
        //
        // loginProgressBarControl
        //
        resources.ApplyResources(loginProgressBarControl, "loginProgressBarControl");
        loginProgressBarControl.Name = "loginProgressBarControl";
        //
        // userNameTextBox
        //
        resources.ApplyResources(userNameTextBox, "userNameTextBox");
        userNameTextBox.ControlValue = "";
        userNameTextBox.Name = "userNameTextBox";
        userNameTextBox.Properties.Appearance.Font = (Font)resources.GetObject("userNameTextBox.Properties.Appearance.Font");
        userNameTextBox.Properties.Appearance.Options.UseFont = true;
        userNameTextBox.Properties.Buttons.AddRange(new[]
        {
            new DevExpress.XtraEditors.Controls.EditorButton(
                (DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("userNameTextBox.Properties.Buttons")!)
        });
        userNameTextBox.Properties.DropDownRows = 20;
        userNameTextBox.Properties.NullValuePrompt = resources.GetString("userNameTextBox.Properties.NullValuePrompt");
        userNameTextBox.Properties.ShowNullValuePrompt =
            DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused |
            DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorReadOnly;
        userNameTextBox.SelectedIndexChanged += userNameTextBox_TextChanged;
        userNameTextBox.EditValueChanged += userNameTextBox_TextUpdate;
        //
        // linearGradientPanel1
        //
        linearGradientPanel1.GradientDirection = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
        linearGradientPanel1.Controls.Add(projectTitleLabel);
        resources.ApplyResources(linearGradientPanel1, "linearGradientPanel1");
        linearGradientPanel1.Name = "linearGradientPanel1";
        //
        // loginBackgroundWorker
        //
        loginBackgroundWorker.WorkerReportsProgress = true;
        loginBackgroundWorker.WorkerSupportsCancellation = true;
        loginBackgroundWorker.DoWork += loginBackgroundWorker_DoWork;
        loginBackgroundWorker.ProgressChanged += loginBackgroundWorker_ProgressChanged;
        loginBackgroundWorker.RunWorkerCompleted += loginBackgroundWorker_RunWorkerCompleted;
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
        formBottomPanel1.Controls.Add(buttonOK);
        formBottomPanel1.Controls.Add(buttonCancel);
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Name = "formBottomPanel1";
        //
        // ProjectLoginForm
        //
        AcceptButton = buttonOK;
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(7f, 17f);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        resources.ApplyResources(this, "$this");
        Controls.Add(panelControl1);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        IconOptions.ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ProjectLoginForm";
        ShowInTaskbar = false;
        FormClosing += ProjectLoginForm_FormClosing;
        Load += ProjectLoginForm_Load;
        //
        // table panels
        //
        contentTablePanel.Name = "contentTablePanel";
        contentTablePanel.Dock = DockStyle.Top;
        contentTablePanel.AutoSize = true;
        contentTablePanel.Margin = new Padding(0);
        fieldsTablePanel.Name = "fieldsTablePanel";
        fieldsTablePanel.Dock = DockStyle.Top;
        fieldsTablePanel.AutoSize = true;
        fieldsTablePanel.Margin = new Padding(0);
        footerTablePanel.Name = "footerTablePanel";
        footerTablePanel.Dock = DockStyle.Top;
        footerTablePanel.AutoSize = true;
        footerTablePanel.Margin = new Padding(0);
        //
        // contentTablePanel layout
        //
        contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
        contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
        contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
        contentTablePanel.Controls.Add(linearGradientPanel1);
        contentTablePanel.SetColumn(linearGradientPanel1, 0);
        contentTablePanel.SetRow(linearGradientPanel1, 0);
        linearGradientPanel1.Dock = DockStyle.Fill;
        linearGradientPanel1.Margin = new Padding(0, 0, 0, 8);
        contentTablePanel.Controls.Add(panelControl1);
        contentTablePanel.SetColumn(panelControl1, 0);
        contentTablePanel.SetRow(panelControl1, 1);
        panelControl1.Dock = DockStyle.Fill;
        panelControl1.Margin = new Padding(0, 0, 0, 8);
        linearGradientPanel1.Dock = DockStyle.Top;
        linearGradientPanel1.AutoSize = true;
        linearGradientPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        linearGradientPanel1.Padding = new Padding(12);
        linearGradientPanel1.Margin = new Padding(0);
        projectTitleLabel.Dock = DockStyle.Top;
        projectTitleLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        projectTitleLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
        projectTitleLabel.Margin = new Padding(0);
        panelControl1.AutoSize = true;
        panelControl1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        panelControl1.Dock = DockStyle.Top;
        panelControl1.Padding = new Padding(12);
        panelControl1.Margin = new Padding(0);
        //
        // fieldsTablePanel layout
        //
        fieldsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
        fieldsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
        fieldsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
        fieldsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
        fieldsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
        fieldsTablePanel.Controls.Add(userNameLabel);
        fieldsTablePanel.SetColumn(userNameLabel, 0);
        fieldsTablePanel.SetRow(userNameLabel, 0);
        userNameLabel.Dock = DockStyle.Fill;
        userNameLabel.Margin = new Padding(0, 0, 0, 8);
        fieldsTablePanel.Controls.Add(userNameTextBox);
        fieldsTablePanel.SetColumn(userNameTextBox, 1);
        fieldsTablePanel.SetRow(userNameTextBox, 0);
        userNameTextBox.Dock = DockStyle.Fill;
        userNameTextBox.Margin = new Padding(0, 0, 0, 8);
        fieldsTablePanel.Controls.Add(passwordLabel);
        fieldsTablePanel.SetColumn(passwordLabel, 0);
        fieldsTablePanel.SetRow(passwordLabel, 1);
        passwordLabel.Dock = DockStyle.Fill;
        passwordLabel.Margin = new Padding(0, 0, 0, 8);
        fieldsTablePanel.Controls.Add(passwordTextBox);
        fieldsTablePanel.SetColumn(passwordTextBox, 1);
        fieldsTablePanel.SetRow(passwordTextBox, 1);
        passwordTextBox.Dock = DockStyle.Fill;
        passwordTextBox.Margin = new Padding(0, 0, 0, 8);
        fieldsTablePanel.Controls.Add(keepLoggedInCheckBox);
        fieldsTablePanel.SetColumn(keepLoggedInCheckBox, 1);
        fieldsTablePanel.SetRow(keepLoggedInCheckBox, 2);
        keepLoggedInCheckBox.Dock = DockStyle.Fill;
        keepLoggedInCheckBox.Margin = new Padding(0, 0, 0, 8);
        userNameLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        userNameLabel.Dock = DockStyle.None;
        userNameLabel.Anchor = AnchorStyles.Left;
        userNameLabel.Margin = new Padding(0, 0, 12, 8);
        passwordLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        passwordLabel.Dock = DockStyle.None;
        passwordLabel.Anchor = AnchorStyles.Left;
        passwordLabel.Margin = new Padding(0, 0, 12, 8);
        userNameTextBox.Properties.AutoHeight = true;
        passwordTextBox.Properties.AutoHeight = true;
        keepLoggedInCheckBox.AutoSize = true;
        userNameTextBox.TabIndex = 0;
        passwordTextBox.TabIndex = 1;
        keepLoggedInCheckBox.TabIndex = 2;
        panelControl1.Controls.Add(fieldsTablePanel);
        //
        // footerTablePanel layout
        //
        footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
        footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
        footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
        footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
        footerTablePanel.Controls.Add(loginProgressBarControl);
        footerTablePanel.SetColumn(loginProgressBarControl, 0);
        footerTablePanel.SetRow(loginProgressBarControl, 0);
        loginProgressBarControl.Dock = DockStyle.Fill;
        loginProgressBarControl.Margin = new Padding(0, 0, 0, 8);
        footerTablePanel.Controls.Add(buttonOK);
        footerTablePanel.SetColumn(buttonOK, 1);
        footerTablePanel.SetRow(buttonOK, 0);
        buttonOK.Dock = DockStyle.Fill;
        buttonOK.Margin = new Padding(0, 0, 0, 8);
        footerTablePanel.Controls.Add(buttonCancel);
        footerTablePanel.SetColumn(buttonCancel, 2);
        footerTablePanel.SetRow(buttonCancel, 0);
        buttonCancel.Dock = DockStyle.Fill;
        buttonCancel.Margin = new Padding(0, 0, 0, 8);
        loginProgressBarControl.Dock = DockStyle.None;
        loginProgressBarControl.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        loginProgressBarControl.Size = new Size(120, 8);
        loginProgressBarControl.Margin = new Padding(0, 0, 12, 0);
        buttonOK.AutoSize = true;
        buttonOK.MinimumSize = new Size(75, 28);
        buttonOK.Margin = new Padding(3);
        buttonCancel.AutoSize = true;
        buttonCancel.MinimumSize = new Size(75, 28);
        buttonCancel.Margin = new Padding(3);
        footerTablePanel.Appearance.BackColor = Color.Transparent;
        footerTablePanel.Appearance.Options.UseBackColor = true;
        formBottomPanel1.Controls.Add(footerTablePanel);
        formBottomPanel1.AutoSize = true;
        formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        formBottomPanel1.Padding = new Padding(12);
        Controls.Add(contentTablePanel);
        contentTablePanel.TabIndex = 0;
        panelControl1.TabIndex = 0;
        formBottomPanel1.TabIndex = 1;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        MinimumSize = new Size(440, 0);
        AcceptButton = buttonOK;
        CancelButton = buttonCancel;
        ((ISupportInitialize)passwordTextBox.Properties).EndInit();
        ((ISupportInitialize)keepLoggedInCheckBox.Properties).EndInit();
        ((ISupportInitialize)panelControl1).EndInit();
        panelControl1.ResumeLayout(false);
        panelControl1.PerformLayout();
        ((ISupportInitialize)loginProgressBarControl.Properties).EndInit();
        ((ISupportInitialize)userNameTextBox.Properties).EndInit();
        linearGradientPanel1.ResumeLayout(false);
        ((ISupportInitialize)barManager).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ((ISupportInitialize)contentTablePanel).EndInit();
        ((ISupportInitialize)fieldsTablePanel).EndInit();
        ((ISupportInitialize)footerTablePanel).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
