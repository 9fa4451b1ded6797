/*
 * Shows a modal dialog that edits one requirement folder's title, rich-text description, promoted
 * attributes, attachments, permissions and attributes. Load restores the saved window state, then
 * runs InitiallyFillLists, FillItemToControls and UpdateUI in that order, each reading the
 * ReqFolder the caller set. FillControlsToItem copies the controls back into the folder, both when
 * OK is clicked and before any child control adds a permission, attachment or attribute. UpdateUI
 * ties the OK button and the child controls' edit rights to the folder's writability and a
 * non-blank title. Protected virtual hooks let derived editors change tab handling and image
 * locations.
 */
using System.Windows.Forms;

using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;

using SybeNix.Main.AppHost;
using SybeNix.Main.Attachments;
using SybeNix.Main.Attributes;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;

namespace SybeNix.Main.Requirements.Folder;

using MultiLineEditors = SybeNix.Main.Helper.MultiLineEditors;

/// <summary>
/// Edit dialog for a ReqFolder. The caller sets ReqFolder and reads the DialogResult.
/// </summary>
public class ReqFolderEditForm : ExtendedFormBase
{
    /// <summary>
    /// Created once in the constructor and used in Load to apply the starting size.
    /// </summary>
    private RequirementEditorLayout _requirementLayout;

    public ReqFolderEditForm()
    {
        InitializeComponent();
        // Must follow InitializeComponent, because the layout receives the control fields, which
        // are still null before it.
        InitializeRequirementLayout();

        // Handlers are wired only at runtime, so the designer never triggers stores.
        if (DesignModeHelper.IsDesignMode == false)
        {
            // The three handlers run the same fill-then-store sequence before a child control
            // creates something that belongs to the folder.
            attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;
            permissionsEditControl.BeforeAdd += permissionsEditControl_BeforeAdd;
            attributesControl.BeforeNew += attributesControl_BeforeNew;
        }
    }

    /// <summary>
    /// Must be set before the form loads, because every fill and permission check reads it.
    /// </summary>
    public ReqFolder ReqFolder { private get; set; }

    /// <summary>
    /// A new permission, attachment or attribute needs its owner. The folder is therefore filled
    /// from the controls first, so whatever StoreIfEmpty persists carries the current title,
    /// description and promoted attributes.
    /// </summary>
    private void permissionsEditControl_BeforeAdd(object sender, System.EventArgs e)
    {
        FillControlsToItem();
        ReqFolder.StoreIfEmpty();
    }

    /// <summary>
    /// Same sequence as the permissions handler, run before an attachment import.
    /// </summary>
    private void attachmentsControl_BeforeImport(object sender, System.EventArgs e)
    {
        FillControlsToItem();
        ReqFolder.StoreIfEmpty();
    }

    /// <summary>
    /// Same sequence, run before a new attribute is created.
    /// </summary>
    private void attributesControl_BeforeNew(object sender, System.EventArgs e)
    {
        FillControlsToItem();
        ReqFolder.StoreIfEmpty();
    }

    public override void UpdateUI()
    {
        base.UpdateUI();

        // A title of only spaces counts as empty. The three child controls below follow the OK
        // button, so a read-only folder or a blank title also blocks attachment, permission and
        // attribute edits.
        buttonOK.Enabled = ControlsAreWritable(ReqFolder) && titleTextBox.Text.Trim().Length > 0;
        // The chained assignment gives both flags the OK state. For a title of "   ", Trim leaves
        // length 0, so OK and all six flags become false.
        attachmentsControl.AllowImport = attachmentsControl.AllowEdit = buttonOK.Enabled;
        permissionsEditControl.AllowNew = permissionsEditControl.AllowEdit = buttonOK.Enabled;
        attributesControl.AllowNew = attributesControl.AllowEdit = buttonOK.Enabled;
    }

    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();

        _ = MainHost.Current.CurrentProject;

        // The tab is dropped when the current user may not edit permissions on this folder. The
        // page check below then decides whether the control gets initialized.
        if (false == CanEditRequirementPermissions())
            testContainerEditTabControl.TabPages.Remove(permissionsTabPage);

        // The permissions control is initialized only when this check returns true. The check
        // receives the permissions page even when the line above has removed it.
        if (IncludeRequirementPermissionsPage())
        {
            permissionsEditControl.Initialize(ReqFolder);
        }

        // This hook returns nothing, so no attribute-specific setup follows it here.
        IncludeRequirementAttributesPage();

        if (IncludeRequirementInformationPage())
        {
            BindRequirementInformation();
        }
    }

    protected override void FillControlsToItem()
    {
        base.FillControlsToItem();

        // Promoted attribute input is checked before Title and DescriptionRaw are written here.
        promotedAttributesControl.ValidateControl();

        // Trimmed the same way as the empty-title check in UpdateUI.
        ReqFolder.Title = titleTextBox.Text.Trim();
        // The images path is the same one FillItemToControls passes to SetRawText, so the
        // description is saved against the folder it was loaded from.
        ReqFolder.DescriptionRaw = descriptionControl.GetRawText(
            ReadRequirementImagesPath(),
            MultiLineEditors.ImagesFolderPathPlaceHolderUsage.Use,
            MultiLineEditors.OldImagesDeletion.CanDelete);
        // If validation above throws, none of the assignments in this method run and the folder
        // keeps its earlier values.
        promotedAttributesControl.Store();
    }

    protected override void FillItemToControls()
    {
        base.FillItemToControls();

        // Computed once and reused for the title box and the OK button.
        bool controlsIsWritable = ControlsAreWritable(ReqFolder);
        // This enables OK from writability alone. UpdateUI runs after this in Load and adds the
        // title check.
        titleTextBox.Enabled = buttonOK.Enabled = controlsIsWritable;
        titleTextBox.Text = ReqFolder.Title;
        descriptionControl.SetRawText(
            ReqFolder.DescriptionRaw,
            ReadRequirementImagesPath(),
            ReadRequirementImagesUrl(),
            MultiLineEditors.ImagesFolderPathPlaceHolderUsage.Use,
            MultiLineEditors.OldImagesDeletion.CanDelete);
        // Attachments and attributes are bound here on every fill, unlike permissions, which
        // InitiallyFillLists binds only when its page check passes.
        attachmentsControl.Initialize(ReqFolder);
        // The attributes tab shares the promoted attributes control so both views stay in step.
        attributesControl.Initialize(ReqFolder, promotedAttributesControl, true);
        promotedAttributesControl.Initialize(
            promotedAttributesGroupBox, titleTextBox, panelControl1, true, ReqFolder,
            false, false, GetType().Name + ".", null);
    }

    /// <summary>
    /// Load needs ReqFolder, because every fill and permission check in the calls below reads it.
    /// </summary>
    private void ReqFolderEditForm_Load(object sender, System.EventArgs e)
    {
        // The default size is applied first, so whatever RestoreState sets afterwards takes
        // precedence. Centering happens after restoring.
        _requirementLayout.ApplyInitialSize();
        Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(this);

        CenterToParent();

        // Lists are filled before item values, and UpdateUI comes last so its enabling rules win.
        InitiallyFillLists();
        // This enables OK from writability alone, and UpdateUI below then adds the title rule.
        FillItemToControls();

        UpdateUI();
    }

    /// <summary>
    /// On success, nothing changes DialogResult, so the button's OK result closes the dialog and
    /// the caller sees OK.
    /// </summary>
    private void buttonOK_Click(object sender, System.EventArgs e)
    {
        try
        {
            FillControlsToItem();
        }
        catch (SybeNix.Runtime.Code.Sys.ValidationException)
        {
            // The OK button's DialogResult would close the dialog once this handler returns.
            // Resetting it to None keeps the dialog open with the user's input, and the exception
            // still propagates.
            DialogResult = DialogResult.None;
            throw;
        }
    }

    private void titleTextBox_EditValueChanged(object sender, System.EventArgs e)
    {
        // Each edit re-evaluates the OK rule, so typing the first non-space character into a blank
        // title enables OK and the child controls.
        UpdateUI();
    }

    /// <summary>
    /// Pairs with RestoreState in Load, so the next opening starts from the size and position saved
    /// here.
    /// </summary>
    private void ReqFolderEditForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
        // Runs on every close, including cancel.
        Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(this);
    }

    private void ReqFolderEditForm_Shown(object sender, System.EventArgs e)
    {
        // Focus is set here because controls can't take focus before the form is visible.
        titleTextBox.Focus();
    }

    private void InitializeRequirementLayout()
    {
        // The initial width equals the minimum width, so the dialog starts at 615 by 515 unless
        // RestoreState in Load changes it.
        _requirementLayout = new RequirementEditorLayout(
            this,
            typeof(ReqFolderEditForm),
            testContainerEditTabControl,
            testFolderTabPage,
            titleTextBox,
            promotedAttributesGroupBox,
            () => promotedAttributesControl,
            panelControl1,
            descriptionControl,
            formBottomPanel1,
            buttonOK,
            buttonCancel,
            (attachmentsTabPage, attachmentsControl),
            (permissionsTabPage, permissionsEditControl),
            (attributesTabPage, attributesControl),
            (informationTabPage, propertyGrid))
        {
            MinimumClientWidth = 615,
            InitialClientSize = new System.Drawing.Size(615, 515),
        };
    }

    /// <summary>
    /// Virtual hooks let derived editors change tab visibility, information binding and image
    /// locations.
    /// </summary>
    protected virtual bool CanEditRequirementPermissions()
    {
        // A new controller is built on each call from the current project and user. The answer
        // depends on ReqFolder, so the property must be set first.
        return new PermissionUserActionsController(
            MainHost.Current.CurrentProject,
            MainHost.Current.CurrentUser).CanEditPermissions(ReqFolder);
    }

    protected virtual bool IncludeRequirementPermissionsPage()
    {
        return CheckHidePermissionsTabPage(permissionsTabPage);
    }

    protected virtual void IncludeRequirementAttributesPage()
    {
        CheckHideAttributesTabPage(attributesTabPage);
    }

    protected virtual bool IncludeRequirementInformationPage()
    {
        return CheckHideInformationTabPage(informationTabPage);
    }

    protected virtual void BindRequirementInformation()
    {
        BindInformationsToPropertyGrid(ReqFolder, propertyGrid);
    }

    /// <summary>
    /// The same folder is used for loading and saving the description, so inline image references
    /// resolve in both directions.
    /// </summary>
    protected virtual string ReadRequirementImagesPath()
        => ReqFolder.HtmlEditorInlineImagesFolderPath.FullName;

    /// <summary>
    /// Only loading needs the URL, passed to SetRawText. Saving uses the path alone.
    /// </summary>
    protected virtual string ReadRequirementImagesUrl()
        => MainHost.Current.DesktopResources.GetImagesUrl(ReqFolder);

    /// <summary>
    /// Owns components registered with it, such as barManager, which is created with this
    /// container, and Dispose releases them.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private MyXtraTabControl testContainerEditTabControl;
    private MyXtraTabPage testFolderTabPage;
    private MyPanelControl panelControl1;
    private MyLabelControl label3;
    private MultiLineEditors.CombinedHtmlOrMarkdownEditorControl descriptionControl;
    private MyPanelControl promotedAttributesGroupBox;
    private LineUserControl lineUserControl1;
    private LineUserControl lineUserControl2;
    private PromotedAttributesControl promotedAttributesControl;
    private MyTextEdit titleTextBox;
    private MyXtraTabPage attachmentsTabPage;
    private AttachmentsControl attachmentsControl;
    private MyXtraTabPage permissionsTabPage;
    private ObjectPermissionsControl permissionsEditControl;
    private MyXtraTabPage attributesTabPage;
    private AttributesControl attributesControl;
    private MyXtraTabPage informationTabPage;
    private ExtendedPropertyGridControl propertyGrid;
    private MySimpleButton buttonCancel;
    private MySimpleButton buttonOK;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
    private FormBottomPanel formBottomPanel1;

    /// <summary>
    /// The container is released only on an explicit dispose. The base dispose runs in both cases.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls and reads localized text, fonts and images from the form's resources. It
    /// wires the title, OK, Load, Shown and FormClosing handlers and makes Enter and Escape trigger
    /// OK and Cancel. The Allow flags set here are overwritten by UpdateUI when the form loads.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(ReqFolderEditForm));
        testContainerEditTabControl = new MyXtraTabControl();
        testFolderTabPage = new MyXtraTabPage();
        panelControl1 = new MyPanelControl();
        label3 = new MyLabelControl();
        descriptionControl = new MultiLineEditors.CombinedHtmlOrMarkdownEditorControl();
        promotedAttributesGroupBox = new MyPanelControl();
        lineUserControl1 = new LineUserControl();
        lineUserControl2 = new LineUserControl();
        promotedAttributesControl = new PromotedAttributesControl();
        titleTextBox = new MyTextEdit();
        attachmentsTabPage = new MyXtraTabPage();
        attachmentsControl = new AttachmentsControl();
        permissionsTabPage = new MyXtraTabPage();
        permissionsEditControl = new ObjectPermissionsControl();
        attributesTabPage = new MyXtraTabPage();
        attributesControl = new AttributesControl();
        informationTabPage = new MyXtraTabPage();
        propertyGrid = new ExtendedPropertyGridControl();
        buttonCancel = new MySimpleButton();
        buttonOK = new MySimpleButton();
        barManager = new DevExpress.XtraBars.BarManager(components);
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
        buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
        formBottomPanel1 = new FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)testContainerEditTabControl).BeginInit();
        testContainerEditTabControl.SuspendLayout();
        testFolderTabPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
        panelControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)promotedAttributesGroupBox).BeginInit();
        promotedAttributesGroupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)titleTextBox.Properties).BeginInit();
        attachmentsTabPage.SuspendLayout();
        permissionsTabPage.SuspendLayout();
        attributesTabPage.SuspendLayout();
        informationTabPage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
        formBottomPanel1.SuspendLayout();
        SuspendLayout();
        // 
        // testContainerEditTabControl
        // 
        resources.ApplyResources(testContainerEditTabControl, "testContainerEditTabControl");
        testContainerEditTabControl.AppearancePage.Header.Font = (System.Drawing.Font)resources.GetObject("testContainerEditTabControl.AppearancePage.Header.Font");
        testContainerEditTabControl.AppearancePage.Header.FontSizeDelta = (int)resources.GetObject("testContainerEditTabControl.AppearancePage.Header.FontSizeDelta");
        testContainerEditTabControl.AppearancePage.Header.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("testContainerEditTabControl.AppearancePage.Header.FontStyleDelta");
        testContainerEditTabControl.AppearancePage.Header.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("testContainerEditTabControl.AppearancePage.Header.GradientMode");
        testContainerEditTabControl.AppearancePage.Header.Image = (System.Drawing.Image)resources.GetObject("testContainerEditTabControl.AppearancePage.Header.Image");
        testContainerEditTabControl.AppearancePage.Header.Options.UseFont = true;
        testContainerEditTabControl.Name = "testContainerEditTabControl";
        testContainerEditTabControl.SelectedTabPage = testFolderTabPage;
        testContainerEditTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[]
        {
            testFolderTabPage,
            attachmentsTabPage,
            permissionsTabPage,
            attributesTabPage,
            informationTabPage
        });
        // 
        // testFolderTabPage
        // 
        resources.ApplyResources(testFolderTabPage, "testFolderTabPage");
        testFolderTabPage.Controls.Add(panelControl1);
        testFolderTabPage.Controls.Add(promotedAttributesGroupBox);
        testFolderTabPage.Controls.Add(titleTextBox);
        testFolderTabPage.Name = "testFolderTabPage";
        // 
        // panelControl1
        // 
        resources.ApplyResources(panelControl1, "panelControl1");
        panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        panelControl1.Controls.Add(label3);
        panelControl1.Controls.Add(descriptionControl);
        panelControl1.Name = "panelControl1";
        // 
        // label3
        // 
        resources.ApplyResources(label3, "label3");
        label3.Appearance.Font = (System.Drawing.Font)resources.GetObject("label3.Appearance.Font");
        label3.Appearance.FontSizeDelta = (int)resources.GetObject("label3.Appearance.FontSizeDelta");
        label3.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("label3.Appearance.FontStyleDelta");
        label3.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("label3.Appearance.GradientMode");
        label3.Appearance.Image = (System.Drawing.Image)resources.GetObject("label3.Appearance.Image");
        label3.Appearance.Options.UseFont = true;
        label3.Name = "label3";
        // 
        // descriptionControl
        // 
        resources.ApplyResources(descriptionControl, "descriptionControl");
        descriptionControl.BackColor = System.Drawing.SystemColors.ControlDark;
        descriptionControl.Name = "descriptionControl";
        // 
        // promotedAttributesGroupBox
        // 
        resources.ApplyResources(promotedAttributesGroupBox, "promotedAttributesGroupBox");
        promotedAttributesGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        promotedAttributesGroupBox.Controls.Add(lineUserControl1);
        promotedAttributesGroupBox.Controls.Add(lineUserControl2);
        promotedAttributesGroupBox.Controls.Add(promotedAttributesControl);
        promotedAttributesGroupBox.Name = "promotedAttributesGroupBox";
        // 
        // lineUserControl1
        // 
        resources.ApplyResources(lineUserControl1, "lineUserControl1");
        lineUserControl1.Appearance.Font = (System.Drawing.Font)resources.GetObject("lineUserControl1.Appearance.Font");
        lineUserControl1.Appearance.FontSizeDelta = (int)resources.GetObject("lineUserControl1.Appearance.FontSizeDelta");
        lineUserControl1.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("lineUserControl1.Appearance.FontStyleDelta");
        lineUserControl1.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("lineUserControl1.Appearance.GradientMode");
        lineUserControl1.Appearance.Image = (System.Drawing.Image)resources.GetObject("lineUserControl1.Appearance.Image");
        lineUserControl1.Appearance.Options.UseFont = true;
        lineUserControl1.Name = "lineUserControl1";
        lineUserControl1.TabStop = false;
        // 
        // lineUserControl2
        // 
        resources.ApplyResources(lineUserControl2, "lineUserControl2");
        lineUserControl2.Appearance.Font = (System.Drawing.Font)resources.GetObject("lineUserControl2.Appearance.Font");
        lineUserControl2.Appearance.FontSizeDelta = (int)resources.GetObject("lineUserControl2.Appearance.FontSizeDelta");
        lineUserControl2.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("lineUserControl2.Appearance.FontStyleDelta");
        lineUserControl2.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("lineUserControl2.Appearance.GradientMode");
        lineUserControl2.Appearance.Image = (System.Drawing.Image)resources.GetObject("lineUserControl2.Appearance.Image");
        lineUserControl2.Appearance.Options.UseFont = true;
        lineUserControl2.Name = "lineUserControl2";
        lineUserControl2.TabStop = false;
        // 
        // promotedAttributesControl
        // 
        resources.ApplyResources(promotedAttributesControl, "promotedAttributesControl");
        promotedAttributesControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("promotedAttributesControl.Appearance.Font");
        promotedAttributesControl.Appearance.FontSizeDelta = (int)resources.GetObject("promotedAttributesControl.Appearance.FontSizeDelta");
        promotedAttributesControl.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("promotedAttributesControl.Appearance.FontStyleDelta");
        promotedAttributesControl.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("promotedAttributesControl.Appearance.GradientMode");
        promotedAttributesControl.Appearance.Image = (System.Drawing.Image)resources.GetObject("promotedAttributesControl.Appearance.Image");
        promotedAttributesControl.Appearance.Options.UseFont = true;
        promotedAttributesControl.ItemToEdit = null;
        promotedAttributesControl.Name = "promotedAttributesControl";
        // 
        // titleTextBox
        // 
        resources.ApplyResources(titleTextBox, "titleTextBox");
        titleTextBox.Bold = false;
        titleTextBox.Name = "titleTextBox";
        titleTextBox.Properties.AccessibleDescription = resources.GetString("titleTextBox.Properties.AccessibleDescription");
        titleTextBox.Properties.AccessibleName = resources.GetString("titleTextBox.Properties.AccessibleName");
        titleTextBox.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject("titleTextBox.Properties.Appearance.Font");
        titleTextBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("titleTextBox.Properties.Appearance.FontSizeDelta");
        titleTextBox.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("titleTextBox.Properties.Appearance.FontStyleDelta");
        titleTextBox.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("titleTextBox.Properties.Appearance.GradientMode");
        titleTextBox.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("titleTextBox.Properties.Appearance.Image");
        titleTextBox.Properties.Appearance.Options.UseFont = true;
        titleTextBox.Properties.AutoHeight = (bool)resources.GetObject("titleTextBox.Properties.AutoHeight");
        titleTextBox.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)resources.GetObject("titleTextBox.Properties.Mask.AutoComplete");
        titleTextBox.Properties.Mask.BeepOnError = (bool)resources.GetObject("titleTextBox.Properties.Mask.BeepOnError");
        titleTextBox.Properties.Mask.EditMask = resources.GetString("titleTextBox.Properties.Mask.EditMask");
        titleTextBox.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("titleTextBox.Properties.Mask.IgnoreMaskBlank");
        titleTextBox.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("titleTextBox.Properties.Mask.MaskType");
        titleTextBox.Properties.Mask.PlaceHolder = (char)resources.GetObject("titleTextBox.Properties.Mask.PlaceHolder");
        titleTextBox.Properties.Mask.SaveLiteral = (bool)resources.GetObject("titleTextBox.Properties.Mask.SaveLiteral");
        titleTextBox.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("titleTextBox.Properties.Mask.ShowPlaceHolders");
        titleTextBox.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("titleTextBox.Properties.Mask.UseMaskAsDisplayFormat");
        titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
        titleTextBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("titleTextBox.Properties.NullValuePromptShowForEmptyValue");
        titleTextBox.EditValueChanged += titleTextBox_EditValueChanged;
        // 
        // attachmentsTabPage
        // 
        resources.ApplyResources(attachmentsTabPage, "attachmentsTabPage");
        attachmentsTabPage.Controls.Add(attachmentsControl);
        attachmentsTabPage.Name = "attachmentsTabPage";
        // 
        // attachmentsControl
        // 
        resources.ApplyResources(attachmentsControl, "attachmentsControl");
        attachmentsControl.AllowEdit = false;
        attachmentsControl.AllowImport = true;
        attachmentsControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("attachmentsControl.Appearance.Font");
        attachmentsControl.Appearance.FontSizeDelta = (int)resources.GetObject("attachmentsControl.Appearance.FontSizeDelta");
        attachmentsControl.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("attachmentsControl.Appearance.FontStyleDelta");
        attachmentsControl.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("attachmentsControl.Appearance.GradientMode");
        attachmentsControl.Appearance.Image = (System.Drawing.Image)resources.GetObject("attachmentsControl.Appearance.Image");
        attachmentsControl.Appearance.Options.UseFont = true;
        attachmentsControl.Name = "attachmentsControl";
        // 
        // permissionsTabPage
        // 
        resources.ApplyResources(permissionsTabPage, "permissionsTabPage");
        permissionsTabPage.Controls.Add(permissionsEditControl);
        permissionsTabPage.Name = "permissionsTabPage";
        // 
        // permissionsEditControl
        // 
        resources.ApplyResources(permissionsEditControl, "permissionsEditControl");
        permissionsEditControl.AllowEdit = false;
        permissionsEditControl.AllowNew = false;
        permissionsEditControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("permissionsEditControl.Appearance.Font");
        permissionsEditControl.Appearance.FontSizeDelta = (int)resources.GetObject("permissionsEditControl.Appearance.FontSizeDelta");
        permissionsEditControl.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("permissionsEditControl.Appearance.FontStyleDelta");
        permissionsEditControl.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("permissionsEditControl.Appearance.GradientMode");
        permissionsEditControl.Appearance.Image = (System.Drawing.Image)resources.GetObject("permissionsEditControl.Appearance.Image");
        permissionsEditControl.Appearance.Options.UseFont = true;
        permissionsEditControl.Name = "permissionsEditControl";
        // 
        // attributesTabPage
        // 
        resources.ApplyResources(attributesTabPage, "attributesTabPage");
        attributesTabPage.Controls.Add(attributesControl);
        attributesTabPage.Name = "attributesTabPage";
        // 
        // attributesControl
        // 
        resources.ApplyResources(attributesControl, "attributesControl");
        attributesControl.AllowEdit = true;
        attributesControl.AllowNew = true;
        attributesControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("attributesControl.Appearance.Font");
        attributesControl.Appearance.FontSizeDelta = (int)resources.GetObject("attributesControl.Appearance.FontSizeDelta");
        attributesControl.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("attributesControl.Appearance.FontStyleDelta");
        attributesControl.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("attributesControl.Appearance.GradientMode");
        attributesControl.Appearance.Image = (System.Drawing.Image)resources.GetObject("attributesControl.Appearance.Image");
        attributesControl.Appearance.Options.UseFont = true;
        attributesControl.Name = "attributesControl";
        // 
        // informationTabPage
        // 
        resources.ApplyResources(informationTabPage, "informationTabPage");
        informationTabPage.Controls.Add(propertyGrid);
        informationTabPage.Name = "informationTabPage";
        // 
        // propertyGrid
        // 
        resources.ApplyResources(propertyGrid, "propertyGrid");
        propertyGrid.Appearance.Font = (System.Drawing.Font)resources.GetObject("propertyGrid.Appearance.Font");
        propertyGrid.Appearance.FontSizeDelta = (int)resources.GetObject("propertyGrid.Appearance.FontSizeDelta");
        propertyGrid.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("propertyGrid.Appearance.FontStyleDelta");
        propertyGrid.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("propertyGrid.Appearance.GradientMode");
        propertyGrid.Appearance.Image = (System.Drawing.Image)resources.GetObject("propertyGrid.Appearance.Image");
        propertyGrid.Appearance.Options.UseFont = true;
        propertyGrid.Name = "propertyGrid";
        propertyGrid.ShowCategories = true;
        // 
        // buttonCancel
        // 
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font");
        buttonCancel.Appearance.FontSizeDelta = (int)resources.GetObject("buttonCancel.Appearance.FontSizeDelta");
        buttonCancel.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonCancel.Appearance.FontStyleDelta");
        buttonCancel.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonCancel.Appearance.GradientMode");
        buttonCancel.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonCancel.Appearance.Image");
        buttonCancel.Appearance.Options.UseFont = true;
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.ImageOptions.ImageIndex = (int)resources.GetObject("buttonCancel.ImageOptions.ImageIndex");
        buttonCancel.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonCancel.ImageOptions.SvgImage");
        buttonCancel.Name = "buttonCancel";
        buttonCancel.WantDrawFocusRectangle = true;
        // 
        // buttonOK
        // 
        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonOK.Appearance.Font");
        buttonOK.Appearance.FontSizeDelta = (int)resources.GetObject("buttonOK.Appearance.FontSizeDelta");
        buttonOK.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("buttonOK.Appearance.FontStyleDelta");
        buttonOK.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonOK.Appearance.GradientMode");
        buttonOK.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonOK.Appearance.Image");
        buttonOK.Appearance.Options.UseFont = true;
        buttonOK.DialogResult = DialogResult.OK;
        buttonOK.ImageOptions.ImageIndex = (int)resources.GetObject("buttonOK.ImageOptions.ImageIndex");
        buttonOK.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonOK.ImageOptions.SvgImage");
        buttonOK.Name = "buttonOK";
        buttonOK.WantDrawFocusRectangle = true;
        buttonOK.Click += buttonOK_Click;
        // 
        // barManager
        // 
        barManager.DockControls.Add(barDockControlTop);
        barManager.DockControls.Add(barDockControlBottom);
        barManager.DockControls.Add(barDockControlLeft);
        barManager.DockControls.Add(barDockControlRight);
        barManager.Form = this;
        barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[]
        {
            buttonMenuImport,
            buttonMenuLink
        });
        barManager.MaxItemId = 2;
        // 
        // barDockControlTop
        // 
        resources.ApplyResources(barDockControlTop, "barDockControlTop");
        barDockControlTop.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlTop.Appearance.FontSizeDelta");
        barDockControlTop.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlTop.Appearance.FontStyleDelta");
        barDockControlTop.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlTop.Appearance.GradientMode");
        barDockControlTop.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlTop.Appearance.Image");
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Manager = barManager;
        // 
        // barDockControlBottom
        // 
        resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
        barDockControlBottom.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta");
        barDockControlBottom.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta");
        barDockControlBottom.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlBottom.Appearance.GradientMode");
        barDockControlBottom.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlBottom.Appearance.Image");
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Manager = barManager;
        // 
        // barDockControlLeft
        // 
        resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
        barDockControlLeft.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta");
        barDockControlLeft.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta");
        barDockControlLeft.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlLeft.Appearance.GradientMode");
        barDockControlLeft.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlLeft.Appearance.Image");
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Manager = barManager;
        // 
        // barDockControlRight
        // 
        resources.ApplyResources(barDockControlRight, "barDockControlRight");
        barDockControlRight.Appearance.FontSizeDelta = (int)resources.GetObject("barDockControlRight.Appearance.FontSizeDelta");
        barDockControlRight.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("barDockControlRight.Appearance.FontStyleDelta");
        barDockControlRight.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("barDockControlRight.Appearance.GradientMode");
        barDockControlRight.Appearance.Image = (System.Drawing.Image)resources.GetObject("barDockControlRight.Appearance.Image");
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Manager = barManager;
        // 
        // buttonMenuImport
        // 
        resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
        buttonMenuImport.Id = 0;
        buttonMenuImport.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex");
        buttonMenuImport.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuImport.ImageOptions.SvgImage");
        buttonMenuImport.Name = "buttonMenuImport";
        // 
        // buttonMenuLink
        // 
        resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
        buttonMenuLink.Id = 1;
        buttonMenuLink.ImageOptions.ImageIndex = (int)resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex");
        buttonMenuLink.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("buttonMenuLink.ImageOptions.SvgImage");
        buttonMenuLink.Name = "buttonMenuLink";
        // 
        // formBottomPanel1
        // 
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Controls.Add(buttonCancel);
        formBottomPanel1.Controls.Add(buttonOK);
        formBottomPanel1.Name = "formBottomPanel1";
        // 
        // ReqFolderEditForm
        // 
        AcceptButton = buttonOK;
        resources.ApplyResources(this, "$this");
        Appearance.FontSizeDelta = (int)resources.GetObject("ReqFolderEditForm.Appearance.FontSizeDelta");
        Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("ReqFolderEditForm.Appearance.FontStyleDelta");
        Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("ReqFolderEditForm.Appearance.GradientMode");
        Appearance.Image = (System.Drawing.Image)resources.GetObject("ReqFolderEditForm.Appearance.Image");
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        Controls.Add(testContainerEditTabControl);
        Controls.Add(formBottomPanel1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ReqFolderEditForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        FormClosing += ReqFolderEditForm_FormClosing;
        Load += ReqFolderEditForm_Load;
        Shown += ReqFolderEditForm_Shown;
        ((System.ComponentModel.ISupportInitialize)testContainerEditTabControl).EndInit();
        testContainerEditTabControl.ResumeLayout(false);
        testFolderTabPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
        panelControl1.ResumeLayout(false);
        panelControl1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)promotedAttributesGroupBox).EndInit();
        promotedAttributesGroupBox.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)titleTextBox.Properties).EndInit();
        attachmentsTabPage.ResumeLayout(false);
        permissionsTabPage.ResumeLayout(false);
        attributesTabPage.ResumeLayout(false);
        informationTabPage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }
}
