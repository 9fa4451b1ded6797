/*
 * Edits a ReqDocument in a dialog: the constructor builds the controls and layout, and at run time
 * hooks the attachments, permissions and attributes controls so that each copies the edited values
 * into the document and calls StoreIfEmpty before adding a child item. On Load the form restores
 * its saved window state, prepares the tabs, copies the document into the controls and then sets
 * the enabled state. OK copies the controls back into the document, and closing saves the window
 * state again.
 */
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Attachments;
using SybeNix.Main.Attributes;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Main.Permissions;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Main.Requirements.Document;

public partial class ReqDocumentEditForm : ExtendedFormBase
{
    /// <summary>
    /// Assigned in the constructor by InitializeRequirementLayout, so the null-forgiving default is
    /// never read.
    /// </summary>
    private RequirementEditorLayout _requirementLayout = null!;

    public ReqDocumentEditForm()
    {
        InitializeComponent();
        InitializeRequirementLayout();
        // The three before-handlers are hooked only at run time, not in the designer.
        if (!DesignModeHelper.IsDesignMode)
        {
            attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;
            permissionsEditControl.BeforeAdd += permissionsEditControl_BeforeAdd;
            attributesControl.BeforeNew += attributesControl_BeforeNew;
        }
    }

    /// <summary>
    /// Must be set before the form loads, because the Load path and every handler dereference it.
    /// </summary>
    public ReqDocument ReqDocument { private get; set; } = null!;

    /// <summary>
    /// Copies the control values into the document before calling StoreIfEmpty, so the document
    /// holds the current edits when a permission is added; the other two before-handlers follow the
    /// same order.
    /// </summary>
    private void permissionsEditControl_BeforeAdd(object? sender, EventArgs e)
    {
        FillControlsToItem();
        ReqDocument.StoreIfEmpty(null);
    }

    private void attachmentsControl_BeforeImport(object? sender, EventArgs e)
    {
        FillControlsToItem();
        ReqDocument.StoreIfEmpty(null);
    }

    private void attributesControl_BeforeNew(object? sender, EventArgs e)
    {
        FillControlsToItem();
        ReqDocument.StoreIfEmpty(null);
    }

    /// <summary>
    /// OK is enabled only when the document is writable and the trimmed title is non-empty; a title
    /// of "   " trims to length 0 and disables it. The child controls' new, import and edit flags
    /// mirror OK, so an empty title also locks those tabs.
    /// </summary>
    public override void UpdateUI()
    {
        base.UpdateUI();
        buttonOK.Enabled = ControlsAreWritable(ReqDocument) && titleTextBox.Text.Trim().Length > 0;

        attachmentsControl.AllowImport = attachmentsControl.AllowEdit = buttonOK.Enabled;
        permissionsEditControl.AllowNew = permissionsEditControl.AllowEdit = buttonOK.Enabled;
        attributesControl.AllowNew = attributesControl.AllowEdit = buttonOK.Enabled;
    }

    protected override void InitiallyFillLists()
    {
        base.InitiallyFillLists();

        var project = AppHost.MainHost.Current.CurrentProject;

        // The permissions tab is removed when the user may not edit permissions. Otherwise the
        // control is initialized only when IncludeRequirementPermissionsPage returns true.
        if (!CanEditRequirementPermissions())
        {
            testContainerEditTabControl.TabPages.Remove(permissionsTabPage);
        }

        else if (IncludeRequirementPermissionsPage())
        {
            permissionsEditControl.Initialize(ReqDocument);
        }

        // Runs in every case, whatever the permissions result.
        IncludeRequirementAttributesPage();

        if (IncludeRequirementInformationPage())
        {
            BindRequirementInformation();
        }
    }

    /// <summary>
    /// ValidateControl runs before any document field is written. The title is stored trimmed,
    /// matching the check in UpdateUI.
    /// </summary>
    protected override void FillControlsToItem()
    {
        base.FillControlsToItem();
        
        //Control-Item
        promotedAttributesControl.ValidateControl();
        ((ITitle)ReqDocument).Title = titleTextBox.Text.Trim();
        ReqDocument.DescriptionRaw = descriptionControl.GetRawText(
            ReadRequirementImagesPath(),
            ImagesFolderPathPlaceHolderUsage.Use,
            OldImagesDeletion.CanDelete);
        promotedAttributesControl.Store();
    }

    protected override void FillItemToControls()
    {
        base.FillItemToControls();
        //Item-Control
        var writable = ControlsAreWritable(ReqDocument);

        // Sets OK from writability alone; UpdateUI, called after this on Load, adds the title
        // condition.
        titleTextBox.Enabled = buttonOK.Enabled = writable;

        titleTextBox.Text = ((ITitle)ReqDocument).Title;
        descriptionControl.SetRawText(
            ReqDocument.DescriptionRaw,
            ReadRequirementImagesPath(),
            ReadRequirementImagesUrl(),
            ImagesFolderPathPlaceHolderUsage.Use,
            OldImagesDeletion.CanDelete);
        attachmentsControl.Initialize(ReqDocument);
        // The attributes control receives the promoted-attributes control, which is initialized
        // next with the group box, title box and description panel it works with.
        attributesControl.Initialize(ReqDocument, promotedAttributesControl, true);
        promotedAttributesControl.Initialize(
            promotedAttributesGroupBox,
            titleTextBox,
            panelControl1,
            true,
            ReqDocument,
            false,
            false,
            GetType().Name + ".",
            null);
    }

    /// <summary>
    /// Lists are filled before the item is copied into the controls, and UpdateUI runs last so the
    /// enabled state reflects the loaded values.
    /// </summary>
    private void ReqDocumentEditForm_Load(object sender, EventArgs e)
    {
        _requirementLayout.ApplyInitialSize();
        WinFormsPersistanceHelper.RestoreState(this);

        CenterToParent();

        InitiallyFillLists();

        FillItemToControls();

        UpdateUI();
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
        try
        {
            FillControlsToItem();
        }
        catch (ValidationException)
        {
            // The button's DialogResult is OK, so resetting it to None keeps the dialog open when
            // validation fails; the exception is then rethrown.
            DialogResult = DialogResult.None;
            throw;
        }
    }

    private void titleTextBox_EditValueChanged(object sender, EventArgs e)
    {
        // Re-evaluates OK on every title change.
        UpdateUI();
    }

    private void ReqDocumentEditForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        WinFormsPersistanceHelper.SaveState(this);
    }

    private void ReqDocumentEditForm_Shown(object sender, EventArgs e)
    {
        titleTextBox.Focus();
    }

    private void InitializeRequirementLayout()
    {
        _requirementLayout = new RequirementEditorLayout(
            this,
            typeof(ReqDocumentEditForm),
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
            new (Control, Control)[]
            {
                (attachmentsTabPage, attachmentsControl),
                (permissionsTabPage, permissionsEditControl),
                (attributesTabPage, attributesControl),
                (informationTabPage, propertyGrid)
            })
        {
            // Minimum client width is 620, and the initial client size is 638 by 512. Each tuple
            // above pairs a tab page with the control it hosts.
            MinimumClientWidth = 620,
            InitialClientSize = new Size(638, 512)
        };
    }

    protected virtual bool CanEditRequirementPermissions()
    {
        // Asks the permission controller, built for the current project and user, whether this
        // document's permissions may be edited.
        return new PermissionUserActionsController(
                AppHost.MainHost.Current.CurrentProject,
                AppHost.MainHost.Current.CurrentUser)
            .CanEditPermissions(ReqDocument);
    }

    /// <summary>
    /// Overridable hooks; each forwards to the base helper for its tab page or grid.
    /// </summary>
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
        BindInformationsToPropertyGrid(ReqDocument, propertyGrid);
    }

    protected virtual string ReadRequirementImagesPath()
    {
        // Uses the full path of the document's inline-images folder, and the same path is passed
        // when loading and saving the description.
        return ReqDocument.HtmlEditorInlineImagesFolderPath.FullName;
    }

    protected virtual string ReadRequirementImagesUrl()
    {
        return AppHost.MainHost.Current.DesktopResources.GetImagesUrl(ReqDocument);
    }
}
