/*
 * Dialog that edits a requirement chapter held in the ReqChapter property: Load restores the
 * window, fills the tabs, copies the chapter into the controls and then sets which controls are
 * editable. FillControlsToItem validates, copies the title and description back, stores reviews,
 * promoted attributes and the chapter, then runs the after-store review step. The OK button uses
 * it, and so do the attachment, permission, attribute and bug tracker controls, which call it
 * before creating child entries so the chapter exists first. _beforeStoreResult is set in
 * FillItemToControls and read in FillControlsToItem. Project settings, permissions and store
 * handling are reached through virtual hooks that subclasses can replace.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Specialized;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Main.Attachments;
using SybeNix.Main.AppHost;
using SybeNix.Main.Attributes;
using SybeNix.Main.BugTracker.BugTrackerItemEditing;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Main.Permissions;
using SybeNix.Main.Properties;
using SybeNix.Main.Reviews;
using SybeNix.Main.Requirements.Folder;

namespace SybeNix.Main.Requirements.Chapter
{
    /// <summary>
    /// Each override below (UpdateUI, InitiallyFillLists, FillControlsToItem, FillItemToControls)
    /// calls the ExtendedFormBase version first and then does its own work.
    /// </summary>
    public class ReqChapterEditForm : ExtendedFormBase
    {
        #region Private Fields

        /// <summary>
        /// Stays null until FillItemToControls assigns it. Whatever it holds at that point is what
        /// AfterRequirementStore receives.
        /// </summary>
        private ReviewBeforeStoreResult _beforeStoreResult;
        /// <summary>
        /// Assigned only in the constructor. It stays false in the designer or when
        /// IncludeRequirementBugPage returns false, and then bugTrackerItemsControl is never
        /// initialized.
        /// </summary>
        private readonly bool _hasBugTracker;
        /// <summary>
        /// Built in the constructor and used in Load to apply the initial client size before the
        /// saved state is restored.
        /// </summary>
        private RequirementEditorLayout _requirementLayout;

        #endregion
        #region Constructors

        public ReqChapterEditForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent because the layout receives the designer-created
            // controls.
            InitializeRequirementLayout();

            // These calls are skipped in the designer. The review check reads the current project
            // through MainHost.Current.
            if (!DesignModeHelper.IsDesignMode)
            {
                attachmentsControl.BeforeImport += attachmentsControl_BeforeImport;
                permissionsEditControl.BeforeAdd += permissionsEditControl_BeforeAdd;
                attributesControl.BeforeNew += attributesControl_BeforeNew;
                // InitiallyFillLists repeats this same reviews check and removes the review page
                // again when reviews are off.
                if (!ReadRequirementReviewsEnabled())
                {
                    testCaseEditTabControl.TabPages.Remove(reviewTabPage);
                }
                // When this returns false, none of the three bug tracker handlers is attached.
                // Count and item notifications from that control then have no effect on the form.
                if (IncludeRequirementBugPage())
                {
                    bugTrackerItemsControl.BeforeNew += bugTrackerItemsControl_BeforeNew;
                    bugTrackerItemsControl.NeedUpdateItemCount += bugTrackerItemsControl_NeedUpdateItemCount;
                    bugTrackerItemsControl.NeedUpdateItem += bugTrackerItemsControl_NeedUpdateItem;
                    // The bug tracker control is initialized in FillItemToControls only when this
                    // flag is set.
                    _hasBugTracker = true;
                }
            }
        }

        #endregion
        #region Bug Tracker Handling

        /// <summary>
        /// Child items need a stored parent chapter, so the form's values are written and stored
        /// before the control creates one. The same pattern is used for attachments, permissions
        /// and attributes.
        /// </summary>
        private void bugTrackerItemsControl_BeforeNew(object sender, EventArgs e)
        {
            FillControlsToItem();
            ReqChapter.StoreIfEmpty();
        }

        /// <summary>
        /// Attached only when the bug tracker page is included. It runs again on every count
        /// notification, so the caption always shows the latest count.
        /// </summary>
        private void bugTrackerItemsControl_NeedUpdateItemCount(
            object sender, EventArgs e)
        {
            // For example, a count of 3 is formatted into the BugTrackerCount resource for the tab
            // caption.
            bugTrackerTabPage.Text =
                string.Format(Resources.BugTrackerCount, bugTrackerItemsControl.BugTrackerItemCount);
        }

        /// <summary>
        /// Writes the form into the chapter and stores it. Unlike the BeforeNew handlers, it does
        /// not call StoreIfEmpty afterwards, because FillControlsToItem already ends with
        /// ReqChapter.Store and AfterRequirementStore.
        /// </summary>
        private void bugTrackerItemsControl_NeedUpdateItem(
            object sender, EventArgs e)
        {
            FillControlsToItem();
        }

        #endregion
        #region Public properties

        /// <summary>
        /// Must be set before the form loads. Nearly every method dereferences it without a null
        /// check.
        /// </summary>
        public ReqChapter ReqChapter { private get; set; }

        #endregion
        #region Event handling

        /// <summary>
        /// Runs before the permissions control adds an entry. Title, description, reviews and
        /// promoted attributes are all written and stored first through FillControlsToItem.
        /// </summary>
        private void permissionsEditControl_BeforeAdd(object sender, EventArgs e)
        {
            FillControlsToItem();
            ReqChapter.StoreIfEmpty();
        }

        private void attachmentsControl_BeforeImport(object sender, EventArgs e)
        {
            FillControlsToItem();
            ReqChapter.StoreIfEmpty();
        }

        private void attributesControl_BeforeNew(object sender, EventArgs e)
        {
            FillControlsToItem();
            ReqChapter.StoreIfEmpty();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Called at the end of Load and again on every title edit.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            // A title of only spaces trims to length zero and keeps OK disabled. Every child
            // control below follows the same flag, so an empty title also locks the attachment,
            // bug tracker, permission, attribute and review tabs.
            buttonOK.Enabled = ControlsAreWritable(ReqChapter) && titleTextBox.Text.Trim().Length > 0;
            // Chained assignment: the bug tracker and attachment controls and 'allow' all get
            // buttonOK.Enabled.
            bool allow = bugTrackerItemsControl.AllowEdit =
                attachmentsControl.AllowEdit = buttonOK.Enabled;

            // The designer sets AllowImport to true; this line overrides that, so import follows
            // OK's enabled state.
            attachmentsControl.AllowImport = allow;
            testCaseReviewControl.AllowEdit = buttonOK.Enabled;
            // allow is reassigned to the same flag each time. For example, with a writable chapter
            // and the title "Intro", OK is true and every AllowEdit and AllowNew below becomes
            // true.
            permissionsEditControl.AllowEdit = allow = buttonOK.Enabled;
            permissionsEditControl.AllowNew = allow;
            attributesControl.AllowEdit = allow = buttonOK.Enabled;
            attributesControl.AllowNew = allow;
        }

        /// <summary>
        /// Runs in Load before FillItemToControls, so pages are removed or initialized before any
        /// values are filled in.
        /// </summary>
        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();
            var currentProject = MainHost.Current.CurrentProject;

            // The permissions tab is removed when the current user cannot edit permissions on this
            // chapter. IncludeRequirementPermissionsPage is still asked whether the control gets
            // initialized.
            if (!CanEditRequirementPermissions())
            {
                testCaseEditTabControl.TabPages.Remove(permissionsTabPage);
            }

            if (IncludeRequirementPermissionsPage())
            {
                permissionsEditControl.Initialize(ReqChapter);
            }

            // This hook returns nothing, so the attributes control is not initialized here.
            // FillItemToControls initializes it together with the promoted attributes.
            IncludeRequirementAttributesPage();

            // The same check gates testCaseReviewControl.Store in FillControlsToItem, so Store is
            // only reached on a review control that was initialized here.
            if (ReadRequirementReviewsEnabled())
            {
                testCaseReviewControl.Initialize(ReqChapter);
            }
            else
            {
                testCaseEditTabControl.TabPages.Remove(reviewTabPage);
            }

            // When the information page is included, the chapter's information is bound to
            // propertyGrid through the BindRequirementInformation hook.
            if (IncludeRequirementInformationPage())
            {
                BindRequirementInformation();
            }
        }

        /// <inheritdoc />
        protected override void FillControlsToItem()
        {
            // Steps run in a fixed order. Promoted attributes are validated before any value is
            // copied, and reviews and promoted attributes are stored before the chapter itself.
            // This also runs from child controls, not only from OK.
            base.FillControlsToItem();
            promotedAttributesControl.ValidateControl();
            // The title is trimmed on the way back as well. For example, "  Intro " is stored as
            // "Intro", matching the trimmed length that UpdateUI checks.
            ReqChapter.Title = titleTextBox.Text.Trim();
            // The images path comes from the same hook that FillItemToControls passes to
            // SetRawText, so reading and writing use one folder.
            ReqChapter.DescriptionRaw = descriptionControl.GetRawText(
                ReadRequirementImagesPath(),
                ImagesFolderPathPlaceHolderUsage.Use,
                OldImagesDeletion.CanDelete);

            // Reads the project setting again rather than caching it, like the constructor and
            // InitiallyFillLists.
            if (ReadRequirementReviewsEnabled())
            {
                testCaseReviewControl.Store();
            }

            promotedAttributesControl.Store();
            ReqChapter.Store();
            // This must follow ReqChapter.Store so it pairs the stored state with the result
            // captured at load time.
            AfterRequirementStore(_beforeStoreResult);
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            // Controls that are not writable disable the bug tracker control, the title box and
            // OK. UpdateUI runs after this in Load and recomputes OK from the same flag plus the
            // title.
            bool allow = ControlsAreWritable(ReqChapter);
            bugTrackerItemsControl.Enabled = titleTextBox.Enabled
                                   = buttonOK.Enabled = allow;

            titleTextBox.Text = ReqChapter.Title;
            // Same images folder path and placeholder setting as GetRawText in FillControlsToItem,
            // so the text is read and written against one folder.
            descriptionControl.SetRawText(
                ReqChapter.DescriptionRaw,
                ReadRequirementImagesPath(),
                ReadRequirementImagesUrl(),
                ImagesFolderPathPlaceHolderUsage.Use,
                OldImagesDeletion.CanDelete);
            // Initialized on every load, whether or not the attachments page is still shown.
            attachmentsControl.Initialize(ReqChapter);
            // Receives promotedAttributesControl, which is initialized only after this call.
            attributesControl.Initialize(ReqChapter, promotedAttributesControl, true);
            if (_hasBugTracker)
            {
                bugTrackerItemsControl.Initialize(ReqChapter);
            }
            // The string argument is built from the runtime type name. For this form it is
            // "ReqChapterEditForm.", and a subclass passes its own name instead.
            promotedAttributesControl.Initialize(promotedAttributesGroupBox,
                titleTextBox, panelControl1,
                true, ReqChapter, false, false, GetType().Name + ".", null);
            // Captured once per load, after the controls are filled. Every later
            // FillControlsToItem call, including those from child controls, hands this same result
            // to AfterRequirementStore.
            _beforeStoreResult = BeforeRequirementStore();
        }

        #endregion
        #region Event handling

        private void ReqChapterEditForm_Load(object sender, EventArgs e)
        {
            // The initial size is applied first so that a restored saved state can override it.
            // Centering comes after both.
            _requirementLayout.ApplyInitialSize();

            // Paired with SaveState in FormClosing, which runs on Cancel as well as OK.
            WinFormsPersistanceHelper.RestoreState(this);
            CenterToParent();

            // Lists are filled before item values, and UpdateUI runs last because it reads the
            // title that FillItemToControls sets.
            InitiallyFillLists();
            FillItemToControls();
            UpdateUI();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // On success, the button's DialogResult of OK closes the dialog, and FormClosing then
            // saves the window state.
            try
            {
                FillControlsToItem();
            }
            catch (Runtime.Code.Sys.ValidationException)
            {
                // The button's DialogResult is OK, so without this reset a failed validation would
                // still close the dialog. The exception is rethrown so the error still surfaces.
                DialogResult = DialogResult.None;
                throw;
            }
        }

        private void titleTextBox_EditValueChanged(object sender, EventArgs e)
        {
            // OK's enabled state depends on the title, so it is recomputed on every edit.
            UpdateUI();
        }

        private void ReqChapterEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            WinFormsPersistanceHelper.SaveState(this);
        }

        private void ReqChapterEditForm_Shown(object sender, EventArgs e)
        {
            // Focus is set in Shown because the form is not yet visible during Load.
            titleTextBox.Focus();
        }
        #endregion
        #region Windows Forms Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // components owns the BarManager created in InitializeComponent, so disposing it
            // releases the bar manager too.
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReqChapterEditForm));
            this.testCaseEditTabControl = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.testFolderTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.descriptionControl = new SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl();
            this.promotedAttributesGroupBox = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.lineUserControl1 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.lineUserControl2 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.promotedAttributesControl = new SybeNix.Main.Attributes.PromotedAttributesControl();
            this.titleTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.attachmentsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.attachmentsControl = new SybeNix.Main.Attachments.AttachmentsControl();
            this.bugTrackerTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.bugTrackerItemsControl = new SybeNix.Main.BugTracker.BugTrackerItemEditing.MultipleBugTrackerItemControl();
            this.permissionsTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.permissionsEditControl = new SybeNix.Main.Permissions.ObjectPermissionsControl();
            this.attributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.attributesControl = new SybeNix.Main.Attributes.AttributesControl();
            this.reviewTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.testCaseReviewControl = new SybeNix.Main.Reviews.ItemReviewControl();
            this.informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.propertyGrid = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.testCaseEditTabControl)).BeginInit();
            this.testCaseEditTabControl.SuspendLayout();
            this.testFolderTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.promotedAttributesGroupBox)).BeginInit();
            this.promotedAttributesGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).BeginInit();
            this.attachmentsTabPage.SuspendLayout();
            this.bugTrackerTabPage.SuspendLayout();
            this.permissionsTabPage.SuspendLayout();
            this.attributesTabPage.SuspendLayout();
            this.reviewTabPage.SuspendLayout();
            this.informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // testCaseEditTabControl
            // 
            resources.ApplyResources(this.testCaseEditTabControl, "testCaseEditTabControl");
            this.testCaseEditTabControl.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("testCaseEditTabControl.AppearancePage.Header.Font")));
            this.testCaseEditTabControl.AppearancePage.Header.FontSizeDelta = ((int)(resources.GetObject("testCaseEditTabControl.AppearancePage.Header.FontSizeDelta")));
            this.testCaseEditTabControl.AppearancePage.Header.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("testCaseEditTabControl.AppearancePage.Header.FontStyleDelta")));
            this.testCaseEditTabControl.AppearancePage.Header.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("testCaseEditTabControl.AppearancePage.Header.GradientMode")));
            this.testCaseEditTabControl.AppearancePage.Header.Image = ((System.Drawing.Image)(resources.GetObject("testCaseEditTabControl.AppearancePage.Header.Image")));
            this.testCaseEditTabControl.AppearancePage.Header.Options.UseFont = true;
            this.testCaseEditTabControl.Name = "testCaseEditTabControl";
            this.testCaseEditTabControl.SelectedTabPage = this.testFolderTabPage;
            this.testCaseEditTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.testFolderTabPage,
            this.attachmentsTabPage,
            this.bugTrackerTabPage,
            this.permissionsTabPage,
            this.attributesTabPage,
            this.reviewTabPage,
            this.informationTabPage});
            // 
            // testFolderTabPage
            // 
            resources.ApplyResources(this.testFolderTabPage, "testFolderTabPage");
            this.testFolderTabPage.Controls.Add(this.panelControl1);
            this.testFolderTabPage.Controls.Add(this.promotedAttributesGroupBox);
            this.testFolderTabPage.Controls.Add(this.titleTextBox);
            this.testFolderTabPage.Name = "testFolderTabPage";
            // 
            // panelControl1
            // 
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.descriptionControl);
            this.panelControl1.Name = "panelControl1";
            // 
            // descriptionControl
            // 
            resources.ApplyResources(this.descriptionControl, "descriptionControl");
            this.descriptionControl.BackColor = System.Drawing.SystemColors.ControlDark;
            this.descriptionControl.Name = "descriptionControl";
            // 
            // promotedAttributesGroupBox
            // 
            resources.ApplyResources(this.promotedAttributesGroupBox, "promotedAttributesGroupBox");
            this.promotedAttributesGroupBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.promotedAttributesGroupBox.Controls.Add(this.lineUserControl1);
            this.promotedAttributesGroupBox.Controls.Add(this.lineUserControl2);
            this.promotedAttributesGroupBox.Controls.Add(this.promotedAttributesControl);
            this.promotedAttributesGroupBox.Name = "promotedAttributesGroupBox";
            // 
            // lineUserControl1
            // 
            resources.ApplyResources(this.lineUserControl1, "lineUserControl1");
            this.lineUserControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl1.Appearance.Font")));
            this.lineUserControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("lineUserControl1.Appearance.FontSizeDelta")));
            this.lineUserControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("lineUserControl1.Appearance.FontStyleDelta")));
            this.lineUserControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("lineUserControl1.Appearance.GradientMode")));
            this.lineUserControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("lineUserControl1.Appearance.Image")));
            this.lineUserControl1.Appearance.Options.UseFont = true;
            this.lineUserControl1.Name = "lineUserControl1";
            this.lineUserControl1.TabStop = false;
            // 
            // lineUserControl2
            // 
            resources.ApplyResources(this.lineUserControl2, "lineUserControl2");
            this.lineUserControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl2.Appearance.Font")));
            this.lineUserControl2.Appearance.FontSizeDelta = ((int)(resources.GetObject("lineUserControl2.Appearance.FontSizeDelta")));
            this.lineUserControl2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("lineUserControl2.Appearance.FontStyleDelta")));
            this.lineUserControl2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("lineUserControl2.Appearance.GradientMode")));
            this.lineUserControl2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("lineUserControl2.Appearance.Image")));
            this.lineUserControl2.Appearance.Options.UseFont = true;
            this.lineUserControl2.Name = "lineUserControl2";
            this.lineUserControl2.TabStop = false;
            // 
            // promotedAttributesControl
            // 
            resources.ApplyResources(this.promotedAttributesControl, "promotedAttributesControl");
            this.promotedAttributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("promotedAttributesControl.Appearance.Font")));
            this.promotedAttributesControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("promotedAttributesControl.Appearance.FontSizeDelta")));
            this.promotedAttributesControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("promotedAttributesControl.Appearance.FontStyleDelta")));
            this.promotedAttributesControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("promotedAttributesControl.Appearance.GradientMode")));
            this.promotedAttributesControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("promotedAttributesControl.Appearance.Image")));
            this.promotedAttributesControl.Appearance.Options.UseFont = true;
            this.promotedAttributesControl.ItemToEdit = null;
            this.promotedAttributesControl.Name = "promotedAttributesControl";
            // 
            // titleTextBox
            // 
            resources.ApplyResources(this.titleTextBox, "titleTextBox");
            this.titleTextBox.Bold = false;
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Properties.AccessibleDescription = resources.GetString("titleTextBox.Properties.AccessibleDescription");
            this.titleTextBox.Properties.AccessibleName = resources.GetString("titleTextBox.Properties.AccessibleName");
            this.titleTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("titleTextBox.Properties.Appearance.Font")));
            this.titleTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("titleTextBox.Properties.Appearance.FontSizeDelta")));
            this.titleTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("titleTextBox.Properties.Appearance.FontStyleDelta")));
            this.titleTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("titleTextBox.Properties.Appearance.GradientMode")));
            this.titleTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("titleTextBox.Properties.Appearance.Image")));
            this.titleTextBox.Properties.Appearance.Options.UseFont = true;
            this.titleTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("titleTextBox.Properties.AutoHeight")));
            this.titleTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("titleTextBox.Properties.Mask.AutoComplete")));
            this.titleTextBox.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.BeepOnError")));
            this.titleTextBox.Properties.Mask.EditMask = resources.GetString("titleTextBox.Properties.Mask.EditMask");
            this.titleTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.IgnoreMaskBlank")));
            this.titleTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("titleTextBox.Properties.Mask.MaskType")));
            this.titleTextBox.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("titleTextBox.Properties.Mask.PlaceHolder")));
            this.titleTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.SaveLiteral")));
            this.titleTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.ShowPlaceHolders")));
            this.titleTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("titleTextBox.Properties.Mask.UseMaskAsDisplayFormat")));
            this.titleTextBox.Properties.NullValuePrompt = resources.GetString("titleTextBox.Properties.NullValuePrompt");
            this.titleTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("titleTextBox.Properties.NullValuePromptShowForEmptyValue")));
            this.titleTextBox.EditValueChanged += new System.EventHandler(this.titleTextBox_EditValueChanged);
            // 
            // attachmentsTabPage
            // 
            resources.ApplyResources(this.attachmentsTabPage, "attachmentsTabPage");
            this.attachmentsTabPage.Controls.Add(this.attachmentsControl);
            this.attachmentsTabPage.Name = "attachmentsTabPage";
            // 
            // attachmentsControl
            // 
            resources.ApplyResources(this.attachmentsControl, "attachmentsControl");
            this.attachmentsControl.AllowEdit = false;
            this.attachmentsControl.AllowImport = true;
            this.attachmentsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attachmentsControl.Appearance.Font")));
            this.attachmentsControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("attachmentsControl.Appearance.FontSizeDelta")));
            this.attachmentsControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("attachmentsControl.Appearance.FontStyleDelta")));
            this.attachmentsControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("attachmentsControl.Appearance.GradientMode")));
            this.attachmentsControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("attachmentsControl.Appearance.Image")));
            this.attachmentsControl.Appearance.Options.UseFont = true;
            this.attachmentsControl.Name = "attachmentsControl";
            // 
            // bugTrackerTabPage
            // 
            resources.ApplyResources(this.bugTrackerTabPage, "bugTrackerTabPage");
            this.bugTrackerTabPage.Controls.Add(this.bugTrackerItemsControl);
            this.bugTrackerTabPage.Name = "bugTrackerTabPage";
            // 
            // bugTrackerItemsControl
            // 
            resources.ApplyResources(this.bugTrackerItemsControl, "bugTrackerItemsControl");
            this.bugTrackerItemsControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("bugTrackerItemsControl.Appearance.Font")));
            this.bugTrackerItemsControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("bugTrackerItemsControl.Appearance.FontSizeDelta")));
            this.bugTrackerItemsControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("bugTrackerItemsControl.Appearance.FontStyleDelta")));
            this.bugTrackerItemsControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("bugTrackerItemsControl.Appearance.GradientMode")));
            this.bugTrackerItemsControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("bugTrackerItemsControl.Appearance.Image")));
            this.bugTrackerItemsControl.Appearance.Options.UseFont = true;
            this.bugTrackerItemsControl.Name = "bugTrackerItemsControl";
            // 
            // permissionsTabPage
            // 
            resources.ApplyResources(this.permissionsTabPage, "permissionsTabPage");
            this.permissionsTabPage.Controls.Add(this.permissionsEditControl);
            this.permissionsTabPage.Name = "permissionsTabPage";
            // 
            // permissionsEditControl
            // 
            resources.ApplyResources(this.permissionsEditControl, "permissionsEditControl");
            this.permissionsEditControl.AllowEdit = false;
            this.permissionsEditControl.AllowNew = false;
            this.permissionsEditControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("permissionsEditControl.Appearance.Font")));
            this.permissionsEditControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("permissionsEditControl.Appearance.FontSizeDelta")));
            this.permissionsEditControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("permissionsEditControl.Appearance.FontStyleDelta")));
            this.permissionsEditControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("permissionsEditControl.Appearance.GradientMode")));
            this.permissionsEditControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("permissionsEditControl.Appearance.Image")));
            this.permissionsEditControl.Appearance.Options.UseFont = true;
            this.permissionsEditControl.Name = "permissionsEditControl";
            // 
            // attributesTabPage
            // 
            resources.ApplyResources(this.attributesTabPage, "attributesTabPage");
            this.attributesTabPage.Controls.Add(this.attributesControl);
            this.attributesTabPage.Name = "attributesTabPage";
            // 
            // attributesControl
            // 
            resources.ApplyResources(this.attributesControl, "attributesControl");
            this.attributesControl.AllowEdit = true;
            this.attributesControl.AllowNew = true;
            this.attributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attributesControl.Appearance.Font")));
            this.attributesControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("attributesControl.Appearance.FontSizeDelta")));
            this.attributesControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("attributesControl.Appearance.FontStyleDelta")));
            this.attributesControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("attributesControl.Appearance.GradientMode")));
            this.attributesControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("attributesControl.Appearance.Image")));
            this.attributesControl.Appearance.Options.UseFont = true;
            this.attributesControl.Name = "attributesControl";
            // 
            // reviewTabPage
            // 
            resources.ApplyResources(this.reviewTabPage, "reviewTabPage");
            this.reviewTabPage.Controls.Add(this.testCaseReviewControl);
            this.reviewTabPage.Name = "reviewTabPage";
            // 
            // testCaseReviewControl
            // 
            resources.ApplyResources(this.testCaseReviewControl, "testCaseReviewControl");
            this.testCaseReviewControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCaseReviewControl.Appearance.Font")));
            this.testCaseReviewControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("testCaseReviewControl.Appearance.FontSizeDelta")));
            this.testCaseReviewControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("testCaseReviewControl.Appearance.FontStyleDelta")));
            this.testCaseReviewControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("testCaseReviewControl.Appearance.GradientMode")));
            this.testCaseReviewControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("testCaseReviewControl.Appearance.Image")));
            this.testCaseReviewControl.Appearance.Options.UseFont = true;
            this.testCaseReviewControl.Name = "testCaseReviewControl";
            // 
            // informationTabPage
            // 
            resources.ApplyResources(this.informationTabPage, "informationTabPage");
            this.informationTabPage.Controls.Add(this.propertyGrid);
            this.informationTabPage.Name = "informationTabPage";
            // 
            // propertyGrid
            // 
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Appearance.Font")));
            this.propertyGrid.Appearance.FontSizeDelta = ((int)(resources.GetObject("propertyGrid.Appearance.FontSizeDelta")));
            this.propertyGrid.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("propertyGrid.Appearance.FontStyleDelta")));
            this.propertyGrid.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("propertyGrid.Appearance.GradientMode")));
            this.propertyGrid.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("propertyGrid.Appearance.Image")));
            this.propertyGrid.Appearance.Options.UseFont = true;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.ShowCategories = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
            this.buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
            this.buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
            this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
            this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            this.buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
            this.buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
            this.buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
            this.buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
            this.buttonOK.Appearance.Options.UseFont = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
            this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.WantDrawFocusRectangle = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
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
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
            this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
            this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
            this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
            this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
            this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
            this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
            this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
            this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
            this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
            this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
            this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
            this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Manager = this.barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
            this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
            this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
            this.buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // ReqChapterEditForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("ReqChapterEditForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("ReqChapterEditForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("ReqChapterEditForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("ReqChapterEditForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.testCaseEditTabControl);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReqChapterEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ReqChapterEditForm_FormClosing);
            this.Load += new System.EventHandler(this.ReqChapterEditForm_Load);
            this.Shown += new System.EventHandler(this.ReqChapterEditForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.testCaseEditTabControl)).EndInit();
            this.testCaseEditTabControl.ResumeLayout(false);
            this.testFolderTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.promotedAttributesGroupBox)).EndInit();
            this.promotedAttributesGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.titleTextBox.Properties)).EndInit();
            this.attachmentsTabPage.ResumeLayout(false);
            this.bugTrackerTabPage.ResumeLayout(false);
            this.permissionsTabPage.ResumeLayout(false);
            this.attributesTabPage.ResumeLayout(false);
            this.reviewTabPage.ResumeLayout(false);
            this.informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Pages are removed from this control at runtime, so a page field can still refer to a
        /// page that is no longer in TabPages.
        /// </summary>
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl testCaseEditTabControl;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage testFolderTabPage;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl descriptionControl;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl promotedAttributesGroupBox;
        private SybeNix.Main.Helper.ExtendedControl.LineUserControl lineUserControl1;
        private SybeNix.Main.Helper.ExtendedControl.LineUserControl lineUserControl2;
        private SybeNix.Main.Attributes.PromotedAttributesControl promotedAttributesControl;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit titleTextBox;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attachmentsTabPage;
        private SybeNix.Main.Attachments.AttachmentsControl attachmentsControl;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage permissionsTabPage;
        private SybeNix.Main.Permissions.ObjectPermissionsControl permissionsEditControl;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attributesTabPage;
        private SybeNix.Main.Attributes.AttributesControl attributesControl;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
        private SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        /// <summary>
        /// This is the form's AcceptButton with a DialogResult of OK. Its Enabled state is set in
        /// both FillItemToControls and UpdateUI.
        /// </summary>
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage reviewTabPage;
        private SybeNix.Main.Reviews.ItemReviewControl testCaseReviewControl;
        /// <summary>
        /// Its caption is rewritten by bugTrackerItemsControl_NeedUpdateItemCount, which replaces
        /// the text set from resources.
        /// </summary>
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage bugTrackerTabPage;
        private SybeNix.Main.BugTracker.BugTrackerItemEditing.MultipleBugTrackerItemControl bugTrackerItemsControl;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;

        private void InitializeRequirementLayout()
        {
            // Each optional tab page is passed as a pair with the control it hosts.
            // promotedAttributesControl is passed as a lambda, so the layout reads the field
            // whenever it calls it rather than once here. With the initial client size of 494 by
            // 481 and a minimum width of 494, the starting window is exactly the minimum width.
            _requirementLayout = new RequirementEditorLayout(
                this,
                typeof(ReqChapterEditForm),
                testCaseEditTabControl,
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
                (informationTabPage, propertyGrid),
                (reviewTabPage, testCaseReviewControl),
                (bugTrackerTabPage, bugTrackerItemsControl))
            {
                MinimumClientWidth = 494,
                InitialClientSize = new Size(494, 481)
            };
        }

        /// <summary>
        /// Overridable hooks. A subclass can change where permissions, pages, images, review
        /// settings and store handling come from without touching the form flow.
        /// </summary>
        protected virtual bool CanEditRequirementPermissions()
        {
            // A new controller is built from the current project and user on each call. The result
            // decides only whether the permissions page is removed.
            return new PermissionUserActionsController(
                    MainHost.Current.CurrentProject,
                    MainHost.Current.CurrentUser)
                .CanEditPermissions(ReqChapter);
        }

        /// <summary>
        /// A true result is what lets InitiallyFillLists initialize permissionsEditControl with the
        /// chapter.
        /// </summary>
        protected virtual bool IncludeRequirementPermissionsPage()
        {
            return CheckHidePermissionsTabPage(permissionsTabPage);
        }

        /// <summary>
        /// Calls the base-class check for the attributes page and passes no result back to the
        /// caller.
        /// </summary>
        protected virtual void IncludeRequirementAttributesPage()
        {
            CheckHideAttributesTabPage(attributesTabPage);
        }

        /// <summary>
        /// A true result makes InitiallyFillLists bind the chapter's information into propertyGrid.
        /// </summary>
        protected virtual bool IncludeRequirementInformationPage()
        {
            return CheckHideInformationTabPage(informationTabPage);
        }

        /// <summary>
        /// Binds ReqChapter into propertyGrid, which sits on the information page.
        /// </summary>
        protected virtual void BindRequirementInformation()
        {
            BindInformationsToPropertyGrid(ReqChapter, propertyGrid);
        }

        /// <summary>
        /// Uses the full path of the chapter's inline images folder. This value goes to both
        /// GetRawText and SetRawText.
        /// </summary>
        protected virtual string ReadRequirementImagesPath()
        {
            return ReqChapter.HtmlEditorInlineImagesFolderPath.FullName;
        }

        /// <summary>
        /// Used only when loading the description, alongside the folder path from
        /// ReadRequirementImagesPath.
        /// </summary>
        protected virtual string ReadRequirementImagesUrl()
        {
            return MainHost.Current.DesktopResources.GetImagesUrl(ReqChapter);
        }

        /// <summary>
        /// Read anew on every call. It is used in the constructor, in InitiallyFillLists and in
        /// FillControlsToItem.
        /// </summary>
        protected virtual bool ReadRequirementReviewsEnabled()
        {
            return MainHost.Current.CurrentProject.Settings.ReviewSettings.EnableReview;
        }

        /// <summary>
        /// Called only from the constructor. Its result also sets _hasBugTracker.
        /// </summary>
        protected virtual bool IncludeRequirementBugPage()
        {
            return CheckHideBugTrackerOnlyTabPage(bugTrackerTabPage);
        }

        /// <summary>
        /// Called once per FillItemToControls, after all controls are filled. Its result is kept in
        /// _beforeStoreResult.
        /// </summary>
        protected virtual ReviewBeforeStoreResult BeforeRequirementStore()
        {
            return ReviewStoreHelper.HandleBeforeStore(ReqChapter);
        }

        /// <summary>
        /// Receives the stored _beforeStoreResult and runs at the end of every FillControlsToItem,
        /// after ReqChapter.Store.
        /// </summary>
        protected virtual void AfterRequirementStore(ReviewBeforeStoreResult before)
        {
            ReviewStoreHelper.HandleAfterStore(ReqChapter, before);
        }

        #endregion
    }
}
