/*
 * Edits one HTML text module in a dialog: Initialize must hand in the module before Load, which
 * fills the category list and then loads the module's category, name and HTML into the controls.
 * Clicking OK writes the controls back into that same object; the caller owns it and any saving.
 * Leaving the name box looks up stored modules by trimmed name and blocks a name used by a module
 * with a different ID. UpdateUI enables OK only while the name is valid and not blank. Window
 * state is restored on load and saved on closing.
 */
using DevExpress.Utils;

using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;

using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.DevExpress;
using ExtendedControlsLibrary.Specialized.MessageBox;

using System;
using System.ComponentModel;
using System.Windows.Forms;

using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.MultiLineEditors;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;

namespace SybeNix.Main.Project.HtmlEditorTextModules
{
    public partial class HtmlEditorTextModuleEditForm : ExtendedFormBase
    {
        /// <summary>
        /// Set by Initialize and used without a null check by FillItemToControls,
        /// FillControlsToItem and NameControl_Validating.
        /// </summary>
        private HtmlEditorTextModule _htmlEditorTextModule;

        /// <summary>
        /// False until Load sets it, so OK stays disabled before the first fill.
        /// </summary>
        private bool _nameIsValid;

        /// <summary>
        /// Virtual so a subclass can change where duplicate names are looked up; here it asks a
        /// controller for the current project.
        /// </summary>
        protected virtual HtmlEditorTextModule FindStoredTextModuleByName(string name)
        {
            return new HtmlEditorTextModuleController(MainHost.Current.CurrentProject)
                .GetHtmlEditorTextModuleByName(name);
        }

        /// <summary>
        /// The placeholder and deletion options match StoreModuleDescription; keep them in step so
        /// loading and saving treat the images folder path the same way.
        /// </summary>
        protected virtual void InitializeModuleDescription(HtmlEditorTextModule module)
        {
            descriptionControl.SetRawText(
                module.Html,
                module.HtmlEditorInlineImagesFolderPath.FullName,
                MainHost.Current.DesktopResources.GetImagesUrl(module),
                SybeNix.Main.Helper.MultiLineEditors.ImagesFolderPathPlaceHolderUsage.Use,
                SybeNix.Main.Helper.MultiLineEditors.OldImagesDeletion.CanDelete);
        }

        /// <summary>
        /// Replaces module.Html with the editor content, resolved against the same inline images
        /// folder used when loading.
        /// </summary>
        protected virtual void StoreModuleDescription(HtmlEditorTextModule module)
        {
            module.Html = descriptionControl.GetRawText(
                module.HtmlEditorInlineImagesFolderPath.FullName,
                SybeNix.Main.Helper.MultiLineEditors.ImagesFolderPathPlaceHolderUsage.Use,
                SybeNix.Main.Helper.MultiLineEditors.OldImagesDeletion.CanDelete);
        }

        public HtmlEditorTextModuleEditForm()
            : this(true)
        {
        }

        /// <summary>
        /// A subclass can pass false to skip descriptionControl.Initialize; design mode skips it as
        /// well.
        /// </summary>
        protected HtmlEditorTextModuleEditForm(bool initializeEditor)
        {
            this.InitializeComponent();

            if (!DesignModeHelper.IsDesignMode && initializeEditor)
            {
                this.descriptionControl.Initialize();
            }
        }

        public void Initialize(HtmlEditorTextModule htmlEditorTextModule)
        {
            this._htmlEditorTextModule = htmlEditorTextModule;
        }

        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            this.CategoryControl.Initialize(typeof(TextModuleCategory));
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            this.CategoryControl.SelectedValue = this._htmlEditorTextModule.Category;
            this.NameControl.Text = this._htmlEditorTextModule.Name;
            this.InitializeModuleDescription(this._htmlEditorTextModule);
        }

        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();
            // The cast expects SelectedValue to hold a TextModuleCategory. The name is trimmed so
            // the stored name matches the value that validation compared.
            this._htmlEditorTextModule.Category = (TextModuleCategory)this.CategoryControl.SelectedValue;
            this._htmlEditorTextModule.Name = this.NameControl.Text.Trim();
            this.StoreModuleDescription(this._htmlEditorTextModule);
        }

        public override void UpdateUI()
        {
            base.UpdateUI();
            // Example: a name of three spaces trims to length 0, so OK stays disabled even when
            // _nameIsValid is true.
            this.OKButton.Enabled = this._nameIsValid
                                    && this.NameControl.Text.Trim().Length > 0;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // In this form, the module is changed only on this path, before OKButton's
            // DialogResult closes the dialog; Cancel leaves it unchanged.
            this.FillControlsToItem();
        }
        private void HtmlEditorTextModuleEditForm_Load(object sender, EventArgs e)
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                WinFormsPersistanceHelper.RestoreState((Control)this);
                this.CenterToParent();
                // Lists are filled before FillItemToControls because setting
                // CategoryControl.SelectedValue needs the enum items loaded.
                this.InitiallyFillLists();
                this.FillItemToControls();
                // The loaded name counts as valid until the first Validating check.
                this._nameIsValid = true;
                this.UpdateUI();
            }
        }

        private void HtmlEditorTextModuleEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            WinFormsPersistanceHelper.SaveState((Control)this);
        }

        private void HtmlEditorTextModuleEditForm_Shown(object sender, EventArgs e)
        {
            this.NameControl.Focus();
        }

        private void NameControl_EditValueChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        private void NameControl_Validating(object sender, CancelEventArgs e)
        {
            // Example: stored "Intro" with ID 2 while editing ID 5, and the user types " Intro ".
            // The trimmed text matches, the IDs differ, so the name is rejected.
            HtmlEditorTextModule otherTextModule = this.FindStoredTextModuleByName(this.NameControl.Text.Trim());

            // The string == check is ordinal and case-sensitive, so a lookup that matched on other
            // terms is not counted as a duplicate.
            if (otherTextModule != null && otherTextModule.ID != this._htmlEditorTextModule.ID
                && otherTextModule.Name == this.NameControl.Text.Trim())
            {
                this.NameControl.ErrorIconAlignment = ErrorIconAlignment.MiddleRight;
                this.NameControl.ErrorText = Resources.SR_EMailTextEditForm_NameAlreadExist;
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Resources.SR_EMailTextEditForm_NameAlreadExist,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Error
                });
                this._nameIsValid = false;
                // Cancelling keeps focus in NameControl; buttonCancel has CausesValidation off, so
                // the dialog can still be cancelled.
                e.Cancel = true;
            }
            else
            {
                this._nameIsValid = true;
            }
            this.UpdateUI();
        }

        private void CategoryControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        private void CategoryControl_ComboBoxValidating(object sender, CancelEventArgs e)
        {
        }
    }
}
