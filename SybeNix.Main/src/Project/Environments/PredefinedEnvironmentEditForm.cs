/*
 * Provides a modal dialog for editing the name and description of a PredefinedTestEnvironment. The
 * caller hands over the environment and the names it may not take through Initialize, then shows
 * the form. Load restores the saved window state, centers the form, fills the controls and sets
 * the OK button state. On OK the edited values are written back into the same environment object
 * and a rename is confirmed. Closing the form saves the window state again.
 */
using DevExpress.Utils.Layout;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using ZetaShortPaths;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Main.Project.Environments
{
	// "Main" means the program's namespace here, not its SybeNix.Main.Main part.
	using Main = global::SybeNix.Main;

    public class PredefinedEnvironmentEditForm : ExtendedFormBase
    {
        /// <summary>
        /// Edited in place: Load fills the controls from it, and OK writes the trimmed name and the
        /// description back into it.
        /// </summary>
        private PredefinedTestEnvironment _predefinedTestEnvironment;
        /// <summary>
        /// Holds the name as given to Initialize; OK compares it with the stored name to tell a new
        /// environment from a rename.
        /// </summary>
        private string _initial;

		/// <summary>
		/// Loading and storing both use the same images folder, placeholder usage and deletion
		/// option, so inline images map back consistently on save.
		/// </summary>
		protected virtual void InitializeEnvironmentDescription(PredefinedTestEnvironment environment)
		{
			// Only loading receives the images URL; storing needs just the folder path to turn the
			// editor content back into DescriptionRaw.
			descriptionControl.SetRawText(
				environment.DescriptionRaw,
				environment.HtmlEditorInlineImagesFolderPath.FullName,
				SybeNix.Main.AppHost.MainHost.Current.DesktopResources.GetImagesUrl(environment),
				Main.Helper.MultiLineEditors.ImagesFolderPathPlaceHolderUsage.Use,
				Main.Helper.MultiLineEditors.OldImagesDeletion.CanDelete);
		}

		protected virtual void StoreEnvironmentDescription(PredefinedTestEnvironment environment)
		{
			// Uses the same folder path and options as InitializeEnvironmentDescription, so a
			// description that is loaded and saved unchanged keeps its inline images.
			environment.DescriptionRaw = descriptionControl.GetRawText(
				environment.HtmlEditorInlineImagesFolderPath.FullName,
				Main.Helper.MultiLineEditors.ImagesFolderPathPlaceHolderUsage.Use,
				Main.Helper.MultiLineEditors.OldImagesDeletion.CanDelete);
		}

		public PredefinedEnvironmentEditForm()
		{
			// The form has no environment until Initialize runs, so it must not be shown before
			// then.
			InitializeComponent();
		}

        /// <summary>
        /// Must be called before the form is shown, because Load reads _predefinedTestEnvironment.
        /// Setting NameControl.Text raises EditValueChanged, which runs UpdateUI.
        /// </summary>
        public void Initialize(PredefinedTestEnvironment predefinedTestEnvironment, string[] forbiddenNames)
        {
            _predefinedTestEnvironment = predefinedTestEnvironment;
            _forbiddenNames = forbiddenNames;

            // Kept untrimmed; an initial name of " Lab " is stored as "Lab" on OK, so the two
            // differ and the rename prompt appears even without a visible edit.
            _initial = predefinedTestEnvironment.Name;
            NameControl.Text = predefinedTestEnvironment.Name;
        }

        /// <summary>
        /// Starts empty so UpdateUI works before Initialize has been called.
        /// </summary>
        private string[] _forbiddenNames = Array.Empty<string>();

        public override void UpdateUI()
        {
            base.UpdateUI();

            // A whitespace-only name such as "   " trims to empty and leaves OK disabled.
            OKButton.Enabled = !string.IsNullOrWhiteSpace(NameControl.Text.Trim());

            if (OKButton.Enabled)
            {
                // If the caller includes this environment's own name in forbiddenNames, OK stays
                // disabled until the name is changed. A null array or an empty array allows any
                // non-blank name.
                if (_forbiddenNames != null && _forbiddenNames.Length > 0 && _forbiddenNames.Any(fn => fn.EqualsNoCase(NameControl.Text.Trim())))
                {
                    OKButton.Enabled = false;
                }
            }
        }

        private void NameControl_EditValueChanged(object sender, EventArgs e)
        {
            // Each change to the name re-evaluates the OK button.
            UpdateUI();
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();

            // Setting Text here raises EditValueChanged again, so UpdateUI also runs during
            // filling.
            NameControl.Text = _predefinedTestEnvironment.Name;

            InitializeEnvironmentDescription(_predefinedTestEnvironment);
        }

        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();

            // The name is trimmed so the stored value matches the trimmed text that UpdateUI
            // checked.
            _predefinedTestEnvironment.Name = NameControl.Text.Trim();

            StoreEnvironmentDescription(_predefinedTestEnvironment);
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Runs first because the rename check below reads the trimmed name that this call
                // stores into the environment.
                FillControlsToItem();
            }
            catch (ValidationException)
            {
                // OKButton has DialogResult.OK, so without resetting it to None the dialog would
                // close even though validation failed; the exception is then rethrown to the
                // caller.
                DialogResult = DialogResult.None;
                throw;
            }

            // A blank initial name marks a new environment, which is saved without asking; only
            // renaming an existing one needs confirmation.
            if (!string.IsNullOrWhiteSpace(_initial))
            {
                // This is a case-sensitive comparison, so changing only the letter case still asks
                // for confirmation.
                if (_initial != _predefinedTestEnvironment.Name)
                {
                    // The default button is No (Button2), so pressing Enter in the prompt does not
                    // confirm the rename.
                    MyMessageBoxInformation information = new MyMessageBoxInformation();
                    information.Owner = this;
                    information.Text = Resources.ConfirmRenameEnvironment;
                    information.Caption = AppVersionInfo.AppName;
                    information.Buttons = MessageBoxButtons.YesNo;
                    information.DefaultButton = MessageBoxDefaultButton.Button2;
                    information.Icon = MessageBoxIcon.Question;

                    information.SetButtonText(DialogResult.Yes, Resources.SR_Rename);
                    information.SetButtonText(DialogResult.No, Resources.SR_Cancel);

                    // A Yes answer leaves the button's DialogResult.OK in place, so the dialog
                    // closes as accepted.
                    if (MyMessageBox.Show(information) == DialogResult.No)
                    {
                        // Declining the rename closes the dialog as cancelled rather than
                        // returning to editing.
                        DialogResult = DialogResult.Cancel;
                    }
                }
            }
        }

        private void attributeEditForm_Load(object sender, EventArgs e)
        {
            // The saved size is restored before centering, so centering uses the restored size.
            WinFormsPersistanceHelper.RestoreState(this);

            CenterToParent();

            this.InitiallyFillLists();
            // The controls are filled before UpdateUI so the OK button state reflects the loaded
            // name.
            FillItemToControls();
            // Calling UpdateUI explicitly also covers the case where setting the name raises no
            // change event.
            UpdateUI();

            // Gives the name field the keyboard focus when the dialog opens.
            ActiveControl = NameControl;
        }

        private void attributeEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, including Cancel and a declined rename, so the size is
            // remembered either way.
            WinFormsPersistanceHelper.SaveState(this);
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container owns components such as barManager; disposing it releases
            // them with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        // =====================================================================================
        #region Windows-Form-Designer-Generated Code

    
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SybeNix.Main.Project.Environments.PredefinedEnvironmentEditForm));
            panelControl1 = new MyPanelControl();
			label3 = new MyLabelControl();
			descriptionControl = new SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl();
			NameControl = new MyTextEdit();
			labelControl2 = new MyLabelControl();
			OKButton = new MySimpleButton();
			buttonCancel = new MySimpleButton();
			barManager = new DevExpress.XtraBars.BarManager(components);
			barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
			buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
			formBottomPanel1 = new FormBottomPanel();
			((System.ComponentModel.ISupportInitialize)(panelControl1)).BeginInit();
			panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(NameControl.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(barManager)).BeginInit();
			formBottomPanel1.SuspendLayout();
			this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
			((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
			this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
			((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
			this.SuspendLayout();
			// 
			// panelControl1
			// 
			resources.ApplyResources(panelControl1, "panelControl1");
			panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
			panelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panelControl1.Appearance.FontSizeDelta")));
			panelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panelControl1.Appearance.FontStyleDelta")));
			panelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panelControl1.Appearance.GradientMode")));
			panelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panelControl1.Appearance.Image")));
			panelControl1.Appearance.Options.UseBackColor = true;
			panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			panelControl1.Controls.Add(label3);
			panelControl1.Controls.Add(descriptionControl);
			panelControl1.Controls.Add(NameControl);
			panelControl1.Controls.Add(labelControl2);
			panelControl1.Name = "panelControl1";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label3.Appearance.Font")));
			label3.Appearance.FontSizeDelta = ((int)(resources.GetObject("label3.Appearance.FontSizeDelta")));
			label3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label3.Appearance.FontStyleDelta")));
			label3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label3.Appearance.GradientMode")));
			label3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label3.Appearance.Image")));
			label3.Appearance.Options.UseFont = true;
			label3.Name = "label3";
			// 
			// descriptionControl
			// 
			resources.ApplyResources(this.descriptionControl, "descriptionControl");
			this.descriptionControl.BackColor = System.Drawing.SystemColors.ControlDark;
			this.descriptionControl.Name = "descriptionControl";
			// 
			// NameControl
			// 
			resources.ApplyResources(NameControl, "NameControl");
				NameControl.Bold = false;
				NameControl.Name = "NameControl";
			NameControl.Properties.AccessibleDescription = resources.GetString("NameControl.Properties.AccessibleDescription");
			NameControl.Properties.AccessibleName = resources.GetString("NameControl.Properties.AccessibleName");
			NameControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("NameControl.Properties.Appearance.Font")));
			NameControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("NameControl.Properties.Appearance.FontSizeDelta")));
			NameControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("NameControl.Properties.Appearance.FontStyleDelta")));
			NameControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("NameControl.Properties.Appearance.GradientMode")));
			NameControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("NameControl.Properties.Appearance.Image")));
			NameControl.Properties.Appearance.Options.UseFont = true;
			NameControl.Properties.AutoHeight = ((bool)(resources.GetObject("NameControl.Properties.AutoHeight")));
			NameControl.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("NameControl.Properties.Mask.AutoComplete")));
			NameControl.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("NameControl.Properties.Mask.BeepOnError")));
			NameControl.Properties.Mask.EditMask = resources.GetString("NameControl.Properties.Mask.EditMask");
			NameControl.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("NameControl.Properties.Mask.IgnoreMaskBlank")));
			NameControl.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("NameControl.Properties.Mask.MaskType")));
			NameControl.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("NameControl.Properties.Mask.PlaceHolder")));
			NameControl.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("NameControl.Properties.Mask.SaveLiteral")));
			NameControl.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("NameControl.Properties.Mask.ShowPlaceHolders")));
			NameControl.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("NameControl.Properties.Mask.UseMaskAsDisplayFormat")));
			NameControl.Properties.NullValuePrompt = resources.GetString("NameControl.Properties.NullValuePrompt");
			NameControl.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("NameControl.Properties.NullValuePromptShowForEmptyValue")));
			NameControl.EditValueChanged += new System.EventHandler(NameControl_EditValueChanged);
			// 
			// labelControl2
			// 
			resources.ApplyResources(labelControl2, "labelControl2");
			labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
			labelControl2.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl2.Appearance.FontSizeDelta")));
			labelControl2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl2.Appearance.FontStyleDelta")));
			labelControl2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl2.Appearance.GradientMode")));
			labelControl2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl2.Appearance.Image")));
			labelControl2.Appearance.Options.UseFont = true;
			labelControl2.Name = "labelControl2";
			// 
			// OKButton
			// 
			resources.ApplyResources(OKButton, "OKButton");
			OKButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("OKButton.Appearance.Font")));
			OKButton.Appearance.FontSizeDelta = ((int)(resources.GetObject("OKButton.Appearance.FontSizeDelta")));
			OKButton.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("OKButton.Appearance.FontStyleDelta")));
			OKButton.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("OKButton.Appearance.GradientMode")));
			OKButton.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("OKButton.Appearance.Image")));
			OKButton.Appearance.Options.UseFont = true;
			OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			OKButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("OKButton.ImageOptions.ImageIndex")));
			OKButton.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("OKButton.ImageOptions.SvgImage")));
			OKButton.Name = "OKButton";
			OKButton.WantDrawFocusRectangle = true;
			OKButton.Click += new System.EventHandler(OKButton_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
			buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
			buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
			buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
			buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
			buttonCancel.Appearance.Options.UseFont = true;
			buttonCancel.CausesValidation = false;
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
			buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
			buttonCancel.Name = "buttonCancel";
			buttonCancel.WantDrawFocusRectangle = true;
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
			resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
			formBottomPanel1.Controls.Add(buttonCancel);
			formBottomPanel1.Controls.Add(OKButton);
			formBottomPanel1.Name = "formBottomPanel1";
			// 
			// this.contentTablePanel
			// 
			this.contentTablePanel.Name = "contentTablePanel";
			this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contentTablePanel.AutoSize = false;
			this.contentTablePanel.Padding = new System.Windows.Forms.Padding(12,12,12,15);
			this.contentTablePanel.TabIndex = 0;
			this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
			this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
			this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
			this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
			this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
			this.contentTablePanel.Controls.Add(labelControl2);
			this.contentTablePanel.SetRow(labelControl2, 0);
			this.contentTablePanel.SetColumn(labelControl2, 0);
			labelControl2.Dock = System.Windows.Forms.DockStyle.Top;
			labelControl2.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			labelControl2.TabIndex = 0;
			labelControl2.MinimumSize = System.Drawing.Size.Empty;
			labelControl2.MaximumSize = System.Drawing.Size.Empty;
			this.contentTablePanel.Controls.Add(NameControl);
			this.contentTablePanel.SetRow(NameControl, 1);
			this.contentTablePanel.SetColumn(NameControl, 0);
			NameControl.Dock = System.Windows.Forms.DockStyle.Top;
			NameControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 9);
			NameControl.TabIndex = 1;
			NameControl.MinimumSize = System.Drawing.Size.Empty;
			NameControl.MaximumSize = System.Drawing.Size.Empty;
			this.contentTablePanel.Controls.Add(label3);
			this.contentTablePanel.SetRow(label3, 2);
			this.contentTablePanel.SetColumn(label3, 0);
			label3.Dock = System.Windows.Forms.DockStyle.Top;
			label3.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			label3.TabIndex = 2;
			label3.MinimumSize = System.Drawing.Size.Empty;
			label3.MaximumSize = System.Drawing.Size.Empty;
			this.contentTablePanel.Controls.Add(descriptionControl);
			this.contentTablePanel.SetRow(descriptionControl, 3);
			this.contentTablePanel.SetColumn(descriptionControl, 0);
			descriptionControl.Dock = System.Windows.Forms.DockStyle.Fill;
			descriptionControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			descriptionControl.TabIndex = 3;
			descriptionControl.MinimumSize = System.Drawing.Size.Empty;
			descriptionControl.MaximumSize = System.Drawing.Size.Empty;
			this.NameControl.Properties.AutoHeight = true;
			this.labelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControl2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.label3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.label3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			panelControl1.Controls.Add(this.contentTablePanel);
			panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			panelControl1.Padding = new System.Windows.Forms.Padding(0);
			panelControl1.TabIndex = 0;
			formBottomPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			formBottomPanel1.AutoSize = true;
			formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
			formBottomPanel1.TabIndex = 1;
			formBottomPanel1.Controls.Add(this.footerTablePanel);
			this.footerTablePanel.Name = "footerTablePanel";
			this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.footerTablePanel.AutoSize = true;
			this.footerTablePanel.Padding = new System.Windows.Forms.Padding(0);
			this.footerTablePanel.TabIndex = 0;
			this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
			this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
			this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
			this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
			this.footerTablePanel.Controls.Add(OKButton);
			this.footerTablePanel.SetRow(OKButton, 0);
			this.footerTablePanel.SetColumn(OKButton, 1);
			OKButton.Dock = System.Windows.Forms.DockStyle.Fill;
			OKButton.Margin = new System.Windows.Forms.Padding(3);
			OKButton.TabIndex = 0;
			OKButton.MinimumSize = System.Drawing.Size.Empty;
			OKButton.MaximumSize = System.Drawing.Size.Empty;
			this.footerTablePanel.Controls.Add(buttonCancel);
			this.footerTablePanel.SetRow(buttonCancel, 0);
			this.footerTablePanel.SetColumn(buttonCancel, 2);
			buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
			buttonCancel.Margin = new System.Windows.Forms.Padding(3);
			buttonCancel.TabIndex = 1;
			buttonCancel.MinimumSize = System.Drawing.Size.Empty;
			buttonCancel.MaximumSize = System.Drawing.Size.Empty;
			OKButton.AutoSize = true;
			SybeNix.Main.Helper.Layout.DialogTableLayout.KeepLogicalButtonMinimum(OKButton, (System.Drawing.Size)resources.GetObject("OKButton.Size"));
			buttonCancel.AutoSize = true;
			SybeNix.Main.Helper.Layout.DialogTableLayout.KeepLogicalButtonMinimum(buttonCancel, (System.Drawing.Size)resources.GetObject("buttonCancel.Size"));
			// 
			// attributeEditForm
			// 
			this.Controls.Add(panelControl1);
			this.Controls.Add(formBottomPanel1);
			this.Controls.Add(barDockControlLeft);
			this.Controls.Add(barDockControlRight);
			this.Controls.Add(barDockControlBottom);
			this.Controls.Add(barDockControlTop);
			resources.ApplyResources(this, "$this");
			this.AcceptButton = OKButton;
			this.CancelButton = buttonCancel;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 400);
			this.ClientSize = new System.Drawing.Size(484, 361);
			this.Name = "PredefinedEnvironmentEditForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Appearance.FontSizeDelta = ((int)(resources.GetObject("PredefinedEnvironmentEditForm.Appearance.FontSizeDelta")));
			this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("PredefinedEnvironmentEditForm.Appearance.FontStyleDelta")));
			this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("PredefinedEnvironmentEditForm.Appearance.GradientMode")));
			this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("PredefinedEnvironmentEditForm.Appearance.Image")));
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.attributeEditForm_FormClosing);
			this.Load += new System.EventHandler(this.attributeEditForm_Load);
			((System.ComponentModel.ISupportInitialize)(panelControl1)).EndInit();
			panelControl1.ResumeLayout(false);
			panelControl1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(NameControl.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(barManager)).EndInit();
			formBottomPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

        #endregion
        #region Windows-Form-Designer-Generated Fields

        private MyPanelControl panelControl1;
        private MyLabelControl label3;
		/// <summary>
		/// The HTML or Markdown editor that the two description methods fill and read.
		/// </summary>
		private SybeNix.Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl descriptionControl;
        /// <summary>
        /// The name field; its EditValueChanged event drives UpdateUI.
        /// </summary>
        private MyTextEdit NameControl;
        private MyLabelControl labelControl2;
        /// <summary>
        /// Has DialogResult.OK and is the form's AcceptButton, so Enter triggers the click path
        /// whenever the button is enabled.
        /// </summary>
        private MySimpleButton OKButton;
        /// <summary>
        /// Has DialogResult.Cancel, is the CancelButton and does not cause validation, so Escape
        /// closes without writing anything back.
        /// </summary>
        private MySimpleButton buttonCancel;

        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        /// <summary>
        /// Owns the four dock controls added to the form and the two bar button items.
        /// </summary>
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private FormBottomPanel formBottomPanel1;
        private IContainer components;
        private DevExpress.Utils.Layout.TablePanel contentTablePanel;
        private DevExpress.Utils.Layout.TablePanel footerTablePanel;

        #endregion
    }
}
