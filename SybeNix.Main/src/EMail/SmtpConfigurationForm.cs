/*
 * Edits a project's default sender, SMTP server, port, SSL flag and credentials in a resizable
 * dialog whose designer-made controls are rearranged into nested table panels. The constructor
 * creates the controls and then the tables. Load copies the settings into the controls, sets
 * _initialized, and then validates the input and fits the height. The change event of each text
 * edit, and of the default-credentials check box, goes through UpdateUI. Toggling that check box
 * also shows or hides the credential rows and refits the height. On OK the values are copied back
 * into the settings object and the project is stored, while Cancel writes nothing.
 */
using System;
using System.Linq;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Main.EMail
{
    /// <summary>
    /// Dialog that edits the SMTP and default-sender settings of the open project. OK is enabled
    /// only while the input passes UpdateUI's check, and the credential rows are shown only when
    /// default credentials are off.
    /// </summary>
    public class SmtpConfigurationForm:
        ExtendedFormBase
    {
        /// <summary>
        /// Stays false until Load has filled the controls, so change events raised while filling
        /// neither enable OK nor resize the form.
        /// </summary>
        bool _initialized = false;

        /// <summary>
        /// Handed to the BarManager constructor, so the bar manager is registered here and released
        /// when Dispose disposes this container.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.Utils.Layout.TablePanel smtpSettingsTablePanel;
        private MyPanelControl panelControl1;
        private MyLabelControl labelControl3;
        private MyLabelControl labelControl1;
        private MySimpleButton buttonOK;
        private MyTextEdit defaultEMailTextEdit;
        private MyLabelControl labelControl2;
        private MyTextEdit defaultNameTextEdit;
        private MySimpleButton buttonCancel;
        private MyTextEdit smtpServerTextEdit;
        private MyLabelControl SubjectLabel;
        private MyCheckEdit useDefaultCredentialsCheckEdit;
        private MyTextEdit portTextEdit;
        private MyLabelControl myLabelControl4;
        private MyTextEdit domainTextEdit;
        private MyLabelControl label3;
        private MyTextEdit passwordTextEdit;
        private MyLabelControl label2;
        private MyTextEdit userTextEdit;
        private MyLabelControl label1;
        private MyLabelControl myLabelControl5;
        private MyLabelControl myLabelControl6;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private MyCheckEdit enableSslCheckEdit;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        /// <summary>
        /// These three panels are built in InitializeSmtpLayout, not InitializeComponent, so they
        /// are null until the constructor's second call has run.
        /// </summary>
        private DevExpress.XtraEditors.XtraScrollableControl smtpContentScrollPanel;
        private DevExpress.Utils.Layout.TablePanel smtpCredentialsTablePanel;
        private DevExpress.Utils.Layout.TablePanel smtpPortTablePanel;

        /// <summary>
        /// Disposes the container's components only on an explicit dispose, then lets the base form
        /// release the controls themselves.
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
        /// Creates every control and applies its localized text, font, mask and position from the
        /// form's resources. It wires the text and check box change events to handlers that call
        /// UpdateUI, the OK button's Click to FillControlsToItem, and Load to the fill-and-size
        /// sequence.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmtpConfigurationForm));
            this.panelControl1 = new MyPanelControl();
            this.enableSslCheckEdit = new MyCheckEdit();
            this.myLabelControl6 = new MyLabelControl();
            this.useDefaultCredentialsCheckEdit = new MyCheckEdit();
            this.labelControl3 = new MyLabelControl();
            this.myLabelControl4 = new MyLabelControl();
            this.labelControl1 = new MyLabelControl();
            this.defaultEMailTextEdit = new MyTextEdit();
            this.labelControl2 = new MyLabelControl();
            this.domainTextEdit = new MyTextEdit();
            this.label3 = new MyLabelControl();
            this.defaultNameTextEdit = new MyTextEdit();
            this.passwordTextEdit = new MyTextEdit();
            this.label2 = new MyLabelControl();
            this.portTextEdit = new MyTextEdit();
            this.userTextEdit = new MyTextEdit();
            this.label1 = new MyLabelControl();
            this.smtpServerTextEdit = new MyTextEdit();
            this.myLabelControl5 = new MyLabelControl();
            this.SubjectLabel = new MyLabelControl();
            this.buttonOK = new MySimpleButton();
            this.buttonCancel = new MySimpleButton();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.enableSslCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.useDefaultCredentialsCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.defaultEMailTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.domainTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.defaultNameTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.portTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.userTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smtpServerTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
            this.panelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panelControl1.Appearance.FontSizeDelta")));
            this.panelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panelControl1.Appearance.FontStyleDelta")));
            this.panelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panelControl1.Appearance.GradientMode")));
            this.panelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panelControl1.Appearance.Image")));
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.enableSslCheckEdit);
            this.panelControl1.Controls.Add(this.myLabelControl6);
            this.panelControl1.Controls.Add(this.useDefaultCredentialsCheckEdit);
            this.panelControl1.Controls.Add(this.labelControl3);
            this.panelControl1.Controls.Add(this.myLabelControl4);
            this.panelControl1.Controls.Add(this.labelControl1);
            this.panelControl1.Controls.Add(this.defaultEMailTextEdit);
            this.panelControl1.Controls.Add(this.labelControl2);
            this.panelControl1.Controls.Add(this.domainTextEdit);
            this.panelControl1.Controls.Add(this.label3);
            this.panelControl1.Controls.Add(this.defaultNameTextEdit);
            this.panelControl1.Controls.Add(this.passwordTextEdit);
            this.panelControl1.Controls.Add(this.label2);
            this.panelControl1.Controls.Add(this.portTextEdit);
            this.panelControl1.Controls.Add(this.userTextEdit);
            this.panelControl1.Controls.Add(this.label1);
            this.panelControl1.Controls.Add(this.smtpServerTextEdit);
            this.panelControl1.Controls.Add(this.myLabelControl5);
            this.panelControl1.Controls.Add(this.SubjectLabel);
            this.panelControl1.Name = "panelControl1";
            // 
            // enableSslCheckEdit
            // 
            resources.ApplyResources(this.enableSslCheckEdit, "enableSslCheckEdit");
            this.enableSslCheckEdit.Name = "enableSslCheckEdit";
            this.enableSslCheckEdit.Properties.AccessibleDescription = resources.GetString("enableSslCheckEdit.Properties.AccessibleDescription");
            this.enableSslCheckEdit.Properties.AccessibleName = resources.GetString("enableSslCheckEdit.Properties.AccessibleName");
            this.enableSslCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("enableSslCheckEdit.Properties.Appearance.Font")));
            this.enableSslCheckEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("enableSslCheckEdit.Properties.Appearance.FontSizeDelta")));
            this.enableSslCheckEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("enableSslCheckEdit.Properties.Appearance.FontStyleDelta")));
            this.enableSslCheckEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("enableSslCheckEdit.Properties.Appearance.GradientMode")));
            this.enableSslCheckEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("enableSslCheckEdit.Properties.Appearance.Image")));
            this.enableSslCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.enableSslCheckEdit.Properties.AutoHeight = ((bool)(resources.GetObject("enableSslCheckEdit.Properties.AutoHeight")));
            this.enableSslCheckEdit.Properties.AutoWidth = true;
            this.enableSslCheckEdit.Properties.Caption = resources.GetString("enableSslCheckEdit.Properties.Caption");
            this.enableSslCheckEdit.Properties.DisplayValueChecked = resources.GetString("enableSslCheckEdit.Properties.DisplayValueChecked");
            this.enableSslCheckEdit.Properties.DisplayValueGrayed = resources.GetString("enableSslCheckEdit.Properties.DisplayValueGrayed");
            this.enableSslCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("enableSslCheckEdit.Properties.DisplayValueUnchecked");
            this.enableSslCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("enableSslCheckEdit.Properties.GlyphVerticalAlignment")));
            // 
            // myLabelControl6
            // 
            resources.ApplyResources(this.myLabelControl6, "myLabelControl6");
            this.myLabelControl6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl6.Appearance.Font")));
            this.myLabelControl6.Appearance.FontSizeDelta = ((int)(resources.GetObject("myLabelControl6.Appearance.FontSizeDelta")));
            this.myLabelControl6.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("myLabelControl6.Appearance.FontStyleDelta")));
            this.myLabelControl6.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("myLabelControl6.Appearance.ForeColor")));
            this.myLabelControl6.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myLabelControl6.Appearance.GradientMode")));
            this.myLabelControl6.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myLabelControl6.Appearance.Image")));
            this.myLabelControl6.Appearance.Options.UseFont = true;
            this.myLabelControl6.Appearance.Options.UseForeColor = true;
            this.myLabelControl6.Name = "myLabelControl6";
            // 
            // useDefaultCredentialsCheckEdit
            // 
            resources.ApplyResources(this.useDefaultCredentialsCheckEdit, "useDefaultCredentialsCheckEdit");
            this.useDefaultCredentialsCheckEdit.Name = "useDefaultCredentialsCheckEdit";
            this.useDefaultCredentialsCheckEdit.Properties.AccessibleDescription = resources.GetString("useDefaultCredentialsCheckEdit.Properties.AccessibleDescription");
            this.useDefaultCredentialsCheckEdit.Properties.AccessibleName = resources.GetString("useDefaultCredentialsCheckEdit.Properties.AccessibleName");
            this.useDefaultCredentialsCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("useDefaultCredentialsCheckEdit.Properties.Appearance.Font")));
            this.useDefaultCredentialsCheckEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("useDefaultCredentialsCheckEdit.Properties.Appearance.FontSizeDelta")));
            this.useDefaultCredentialsCheckEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("useDefaultCredentialsCheckEdit.Properties.Appearance.FontStyleDelta")));
            this.useDefaultCredentialsCheckEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("useDefaultCredentialsCheckEdit.Properties.Appearance.GradientMode")));
            this.useDefaultCredentialsCheckEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("useDefaultCredentialsCheckEdit.Properties.Appearance.Image")));
            this.useDefaultCredentialsCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.useDefaultCredentialsCheckEdit.Properties.AutoHeight = ((bool)(resources.GetObject("useDefaultCredentialsCheckEdit.Properties.AutoHeight")));
            this.useDefaultCredentialsCheckEdit.Properties.AutoWidth = true;
            this.useDefaultCredentialsCheckEdit.Properties.Caption = resources.GetString("useDefaultCredentialsCheckEdit.Properties.Caption");
            this.useDefaultCredentialsCheckEdit.Properties.DisplayValueChecked = resources.GetString("useDefaultCredentialsCheckEdit.Properties.DisplayValueChecked");
            this.useDefaultCredentialsCheckEdit.Properties.DisplayValueGrayed = resources.GetString("useDefaultCredentialsCheckEdit.Properties.DisplayValueGrayed");
            this.useDefaultCredentialsCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("useDefaultCredentialsCheckEdit.Properties.DisplayValueUnchecked");
            this.useDefaultCredentialsCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("useDefaultCredentialsCheckEdit.Properties.GlyphVerticalAlignment")));
            this.useDefaultCredentialsCheckEdit.CheckedChanged += new System.EventHandler(this.useDefaultCredentialsCheckEdit_CheckedChanged);
            // 
            // labelControl3
            // 
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl3.Appearance.Font")));
            this.labelControl3.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl3.Appearance.FontSizeDelta")));
            this.labelControl3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl3.Appearance.FontStyleDelta")));
            this.labelControl3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl3.Appearance.GradientMode")));
            this.labelControl3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl3.Appearance.Image")));
            this.labelControl3.Appearance.Options.UseFont = true;
            this.labelControl3.Name = "labelControl3";
            // 
            // myLabelControl4
            // 
            resources.ApplyResources(this.myLabelControl4, "myLabelControl4");
            this.myLabelControl4.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl4.Appearance.Font")));
            this.myLabelControl4.Appearance.FontSizeDelta = ((int)(resources.GetObject("myLabelControl4.Appearance.FontSizeDelta")));
            this.myLabelControl4.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("myLabelControl4.Appearance.FontStyleDelta")));
            this.myLabelControl4.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myLabelControl4.Appearance.GradientMode")));
            this.myLabelControl4.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myLabelControl4.Appearance.Image")));
            this.myLabelControl4.Appearance.Options.UseFont = true;
            this.myLabelControl4.Name = "myLabelControl4";
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            this.labelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl1.Appearance.FontSizeDelta")));
            this.labelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl1.Appearance.FontStyleDelta")));
            this.labelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl1.Appearance.GradientMode")));
            this.labelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl1.Appearance.Image")));
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Name = "labelControl1";
            // 
            // defaultEMailTextEdit
            // 
            resources.ApplyResources(this.defaultEMailTextEdit, "defaultEMailTextEdit");
            this.defaultEMailTextEdit.Bold = false;
            this.defaultEMailTextEdit.Name = "defaultEMailTextEdit";
            this.defaultEMailTextEdit.Properties.AccessibleDescription = resources.GetString("defaultEMailTextEdit.Properties.AccessibleDescription");
            this.defaultEMailTextEdit.Properties.AccessibleName = resources.GetString("defaultEMailTextEdit.Properties.AccessibleName");
            this.defaultEMailTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("defaultEMailTextEdit.Properties.Appearance.Font")));
            this.defaultEMailTextEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("defaultEMailTextEdit.Properties.Appearance.FontSizeDelta")));
            this.defaultEMailTextEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("defaultEMailTextEdit.Properties.Appearance.FontStyleDelta")));
            this.defaultEMailTextEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("defaultEMailTextEdit.Properties.Appearance.GradientMode")));
            this.defaultEMailTextEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("defaultEMailTextEdit.Properties.Appearance.Image")));
            this.defaultEMailTextEdit.Properties.Appearance.Options.UseFont = true;
            this.defaultEMailTextEdit.Properties.AutoHeight = ((bool)(resources.GetObject("defaultEMailTextEdit.Properties.AutoHeight")));
            this.defaultEMailTextEdit.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("defaultEMailTextEdit.Properties.Mask.AutoComplete")));
            this.defaultEMailTextEdit.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("defaultEMailTextEdit.Properties.Mask.BeepOnError")));
            this.defaultEMailTextEdit.Properties.Mask.EditMask = resources.GetString("defaultEMailTextEdit.Properties.Mask.EditMask");
            this.defaultEMailTextEdit.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("defaultEMailTextEdit.Properties.Mask.IgnoreMaskBlank")));
            this.defaultEMailTextEdit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("defaultEMailTextEdit.Properties.Mask.MaskType")));
            this.defaultEMailTextEdit.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("defaultEMailTextEdit.Properties.Mask.PlaceHolder")));
            this.defaultEMailTextEdit.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("defaultEMailTextEdit.Properties.Mask.SaveLiteral")));
            this.defaultEMailTextEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("defaultEMailTextEdit.Properties.Mask.ShowPlaceHolders")));
            this.defaultEMailTextEdit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("defaultEMailTextEdit.Properties.Mask.UseMaskAsDisplayFormat")));
            this.defaultEMailTextEdit.Properties.NullValuePrompt = resources.GetString("defaultEMailTextEdit.Properties.NullValuePrompt");
            this.defaultEMailTextEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("defaultEMailTextEdit.Properties.NullValuePromptShowForEmptyValue")));
            this.defaultEMailTextEdit.EditValueChanged += new System.EventHandler(this.defaultEMailTextEdit_EditValueChanged);
            // 
            // labelControl2
            // 
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
            this.labelControl2.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl2.Appearance.FontSizeDelta")));
            this.labelControl2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl2.Appearance.FontStyleDelta")));
            this.labelControl2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl2.Appearance.GradientMode")));
            this.labelControl2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl2.Appearance.Image")));
            this.labelControl2.Appearance.Options.UseFont = true;
            this.labelControl2.Name = "labelControl2";
            // 
            // domainTextEdit
            // 
            resources.ApplyResources(this.domainTextEdit, "domainTextEdit");
            this.domainTextEdit.Bold = false;
            this.domainTextEdit.Name = "domainTextEdit";
            this.domainTextEdit.Properties.AccessibleDescription = resources.GetString("domainTextEdit.Properties.AccessibleDescription");
            this.domainTextEdit.Properties.AccessibleName = resources.GetString("domainTextEdit.Properties.AccessibleName");
            this.domainTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("domainTextEdit.Properties.Appearance.Font")));
            this.domainTextEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("domainTextEdit.Properties.Appearance.FontSizeDelta")));
            this.domainTextEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("domainTextEdit.Properties.Appearance.FontStyleDelta")));
            this.domainTextEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("domainTextEdit.Properties.Appearance.GradientMode")));
            this.domainTextEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("domainTextEdit.Properties.Appearance.Image")));
            this.domainTextEdit.Properties.Appearance.Options.UseFont = true;
            this.domainTextEdit.Properties.AutoHeight = ((bool)(resources.GetObject("domainTextEdit.Properties.AutoHeight")));
            this.domainTextEdit.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("domainTextEdit.Properties.Mask.AutoComplete")));
            this.domainTextEdit.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("domainTextEdit.Properties.Mask.BeepOnError")));
            this.domainTextEdit.Properties.Mask.EditMask = resources.GetString("domainTextEdit.Properties.Mask.EditMask");
            this.domainTextEdit.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("domainTextEdit.Properties.Mask.IgnoreMaskBlank")));
            this.domainTextEdit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("domainTextEdit.Properties.Mask.MaskType")));
            this.domainTextEdit.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("domainTextEdit.Properties.Mask.PlaceHolder")));
            this.domainTextEdit.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("domainTextEdit.Properties.Mask.SaveLiteral")));
            this.domainTextEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("domainTextEdit.Properties.Mask.ShowPlaceHolders")));
            this.domainTextEdit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("domainTextEdit.Properties.Mask.UseMaskAsDisplayFormat")));
            this.domainTextEdit.Properties.NullValuePrompt = resources.GetString("domainTextEdit.Properties.NullValuePrompt");
            this.domainTextEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("domainTextEdit.Properties.NullValuePromptShowForEmptyValue")));
            this.domainTextEdit.EditValueChanged += new System.EventHandler(this.domainTextEdit_EditValueChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label3.Appearance.Font")));
            this.label3.Appearance.FontSizeDelta = ((int)(resources.GetObject("label3.Appearance.FontSizeDelta")));
            this.label3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label3.Appearance.FontStyleDelta")));
            this.label3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label3.Appearance.GradientMode")));
            this.label3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label3.Appearance.Image")));
            this.label3.Appearance.Options.UseFont = true;
            this.label3.Name = "label3";
            // 
            // defaultNameTextEdit
            // 
            resources.ApplyResources(this.defaultNameTextEdit, "defaultNameTextEdit");
            this.defaultNameTextEdit.Bold = false;
            this.defaultNameTextEdit.Name = "defaultNameTextEdit";
            this.defaultNameTextEdit.Properties.AccessibleDescription = resources.GetString("defaultNameTextEdit.Properties.AccessibleDescription");
            this.defaultNameTextEdit.Properties.AccessibleName = resources.GetString("defaultNameTextEdit.Properties.AccessibleName");
            this.defaultNameTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("defaultNameTextEdit.Properties.Appearance.Font")));
            this.defaultNameTextEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("defaultNameTextEdit.Properties.Appearance.FontSizeDelta")));
            this.defaultNameTextEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("defaultNameTextEdit.Properties.Appearance.FontStyleDelta")));
            this.defaultNameTextEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("defaultNameTextEdit.Properties.Appearance.GradientMode")));
            this.defaultNameTextEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("defaultNameTextEdit.Properties.Appearance.Image")));
            this.defaultNameTextEdit.Properties.Appearance.Options.UseFont = true;
            this.defaultNameTextEdit.Properties.AutoHeight = ((bool)(resources.GetObject("defaultNameTextEdit.Properties.AutoHeight")));
            this.defaultNameTextEdit.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("defaultNameTextEdit.Properties.Mask.AutoComplete")));
            this.defaultNameTextEdit.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("defaultNameTextEdit.Properties.Mask.BeepOnError")));
            this.defaultNameTextEdit.Properties.Mask.EditMask = resources.GetString("defaultNameTextEdit.Properties.Mask.EditMask");
            this.defaultNameTextEdit.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("defaultNameTextEdit.Properties.Mask.IgnoreMaskBlank")));
            this.defaultNameTextEdit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("defaultNameTextEdit.Properties.Mask.MaskType")));
            this.defaultNameTextEdit.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("defaultNameTextEdit.Properties.Mask.PlaceHolder")));
            this.defaultNameTextEdit.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("defaultNameTextEdit.Properties.Mask.SaveLiteral")));
            this.defaultNameTextEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("defaultNameTextEdit.Properties.Mask.ShowPlaceHolders")));
            this.defaultNameTextEdit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("defaultNameTextEdit.Properties.Mask.UseMaskAsDisplayFormat")));
            this.defaultNameTextEdit.Properties.NullValuePrompt = resources.GetString("defaultNameTextEdit.Properties.NullValuePrompt");
            this.defaultNameTextEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("defaultNameTextEdit.Properties.NullValuePromptShowForEmptyValue")));
            this.defaultNameTextEdit.EditValueChanged += new System.EventHandler(this.defaultNameTextEdit_EditValueChanged);
            // 
            // passwordTextEdit
            // 
            resources.ApplyResources(this.passwordTextEdit, "passwordTextEdit");
            this.passwordTextEdit.Bold = false;
            this.passwordTextEdit.Name = "passwordTextEdit";
            this.passwordTextEdit.Properties.AccessibleDescription = resources.GetString("passwordTextEdit.Properties.AccessibleDescription");
            this.passwordTextEdit.Properties.AccessibleName = resources.GetString("passwordTextEdit.Properties.AccessibleName");
            this.passwordTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("passwordTextEdit.Properties.Appearance.Font")));
            this.passwordTextEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("passwordTextEdit.Properties.Appearance.FontSizeDelta")));
            this.passwordTextEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("passwordTextEdit.Properties.Appearance.FontStyleDelta")));
            this.passwordTextEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("passwordTextEdit.Properties.Appearance.GradientMode")));
            this.passwordTextEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("passwordTextEdit.Properties.Appearance.Image")));
            this.passwordTextEdit.Properties.Appearance.Options.UseFont = true;
            this.passwordTextEdit.Properties.AutoHeight = ((bool)(resources.GetObject("passwordTextEdit.Properties.AutoHeight")));
            this.passwordTextEdit.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("passwordTextEdit.Properties.Mask.AutoComplete")));
            this.passwordTextEdit.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("passwordTextEdit.Properties.Mask.BeepOnError")));
            this.passwordTextEdit.Properties.Mask.EditMask = resources.GetString("passwordTextEdit.Properties.Mask.EditMask");
            this.passwordTextEdit.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("passwordTextEdit.Properties.Mask.IgnoreMaskBlank")));
            this.passwordTextEdit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("passwordTextEdit.Properties.Mask.MaskType")));
            this.passwordTextEdit.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("passwordTextEdit.Properties.Mask.PlaceHolder")));
            this.passwordTextEdit.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("passwordTextEdit.Properties.Mask.SaveLiteral")));
            this.passwordTextEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("passwordTextEdit.Properties.Mask.ShowPlaceHolders")));
            this.passwordTextEdit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("passwordTextEdit.Properties.Mask.UseMaskAsDisplayFormat")));
            this.passwordTextEdit.Properties.NullValuePrompt = resources.GetString("passwordTextEdit.Properties.NullValuePrompt");
            this.passwordTextEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("passwordTextEdit.Properties.NullValuePromptShowForEmptyValue")));
            this.passwordTextEdit.Properties.UseSystemPasswordChar = true;
            this.passwordTextEdit.EditValueChanged += new System.EventHandler(this.passwordTextEdit_EditValueChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            this.label2.Appearance.FontSizeDelta = ((int)(resources.GetObject("label2.Appearance.FontSizeDelta")));
            this.label2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label2.Appearance.FontStyleDelta")));
            this.label2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label2.Appearance.GradientMode")));
            this.label2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label2.Appearance.Image")));
            this.label2.Appearance.Options.UseFont = true;
            this.label2.Name = "label2";
            // 
            // portTextEdit
            // 
            resources.ApplyResources(this.portTextEdit, "portTextEdit");
            this.portTextEdit.Bold = false;
            this.portTextEdit.Name = "portTextEdit";
            this.portTextEdit.Properties.AccessibleDescription = resources.GetString("portTextEdit.Properties.AccessibleDescription");
            this.portTextEdit.Properties.AccessibleName = resources.GetString("portTextEdit.Properties.AccessibleName");
            this.portTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("portTextEdit.Properties.Appearance.Font")));
            this.portTextEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("portTextEdit.Properties.Appearance.FontSizeDelta")));
            this.portTextEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("portTextEdit.Properties.Appearance.FontStyleDelta")));
            this.portTextEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("portTextEdit.Properties.Appearance.GradientMode")));
            this.portTextEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("portTextEdit.Properties.Appearance.Image")));
            this.portTextEdit.Properties.Appearance.Options.UseFont = true;
            this.portTextEdit.Properties.AutoHeight = ((bool)(resources.GetObject("portTextEdit.Properties.AutoHeight")));
            this.portTextEdit.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("portTextEdit.Properties.Mask.AutoComplete")));
            this.portTextEdit.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("portTextEdit.Properties.Mask.BeepOnError")));
            this.portTextEdit.Properties.Mask.EditMask = resources.GetString("portTextEdit.Properties.Mask.EditMask");
            this.portTextEdit.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("portTextEdit.Properties.Mask.IgnoreMaskBlank")));
            this.portTextEdit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("portTextEdit.Properties.Mask.MaskType")));
            this.portTextEdit.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("portTextEdit.Properties.Mask.PlaceHolder")));
            this.portTextEdit.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("portTextEdit.Properties.Mask.SaveLiteral")));
            this.portTextEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("portTextEdit.Properties.Mask.ShowPlaceHolders")));
            this.portTextEdit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("portTextEdit.Properties.Mask.UseMaskAsDisplayFormat")));
            this.portTextEdit.Properties.MaxLength = 5;
            this.portTextEdit.Properties.NullValuePrompt = resources.GetString("portTextEdit.Properties.NullValuePrompt");
            this.portTextEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("portTextEdit.Properties.NullValuePromptShowForEmptyValue")));
            this.portTextEdit.EditValueChanged += new System.EventHandler(this.portTextEdit_EditValueChanged);
            // 
            // userTextEdit
            // 
            resources.ApplyResources(this.userTextEdit, "userTextEdit");
            this.userTextEdit.Bold = false;
            this.userTextEdit.Name = "userTextEdit";
            this.userTextEdit.Properties.AccessibleDescription = resources.GetString("userTextEdit.Properties.AccessibleDescription");
            this.userTextEdit.Properties.AccessibleName = resources.GetString("userTextEdit.Properties.AccessibleName");
            this.userTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userTextEdit.Properties.Appearance.Font")));
            this.userTextEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("userTextEdit.Properties.Appearance.FontSizeDelta")));
            this.userTextEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("userTextEdit.Properties.Appearance.FontStyleDelta")));
            this.userTextEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("userTextEdit.Properties.Appearance.GradientMode")));
            this.userTextEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("userTextEdit.Properties.Appearance.Image")));
            this.userTextEdit.Properties.Appearance.Options.UseFont = true;
            this.userTextEdit.Properties.AutoHeight = ((bool)(resources.GetObject("userTextEdit.Properties.AutoHeight")));
            this.userTextEdit.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("userTextEdit.Properties.Mask.AutoComplete")));
            this.userTextEdit.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("userTextEdit.Properties.Mask.BeepOnError")));
            this.userTextEdit.Properties.Mask.EditMask = resources.GetString("userTextEdit.Properties.Mask.EditMask");
            this.userTextEdit.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("userTextEdit.Properties.Mask.IgnoreMaskBlank")));
            this.userTextEdit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("userTextEdit.Properties.Mask.MaskType")));
            this.userTextEdit.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("userTextEdit.Properties.Mask.PlaceHolder")));
            this.userTextEdit.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("userTextEdit.Properties.Mask.SaveLiteral")));
            this.userTextEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("userTextEdit.Properties.Mask.ShowPlaceHolders")));
            this.userTextEdit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("userTextEdit.Properties.Mask.UseMaskAsDisplayFormat")));
            this.userTextEdit.Properties.NullValuePrompt = resources.GetString("userTextEdit.Properties.NullValuePrompt");
            this.userTextEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("userTextEdit.Properties.NullValuePromptShowForEmptyValue")));
            this.userTextEdit.EditValueChanged += new System.EventHandler(this.userTextEdit_EditValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
            this.label1.Appearance.FontSizeDelta = ((int)(resources.GetObject("label1.Appearance.FontSizeDelta")));
            this.label1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label1.Appearance.FontStyleDelta")));
            this.label1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label1.Appearance.GradientMode")));
            this.label1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label1.Appearance.Image")));
            this.label1.Appearance.Options.UseFont = true;
            this.label1.Name = "label1";
            // 
            // smtpServerTextEdit
            // 
            resources.ApplyResources(this.smtpServerTextEdit, "smtpServerTextEdit");
            this.smtpServerTextEdit.Bold = false;
            this.smtpServerTextEdit.Name = "smtpServerTextEdit";
            this.smtpServerTextEdit.Properties.AccessibleDescription = resources.GetString("smtpServerTextEdit.Properties.AccessibleDescription");
            this.smtpServerTextEdit.Properties.AccessibleName = resources.GetString("smtpServerTextEdit.Properties.AccessibleName");
            this.smtpServerTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("smtpServerTextEdit.Properties.Appearance.Font")));
            this.smtpServerTextEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("smtpServerTextEdit.Properties.Appearance.FontSizeDelta")));
            this.smtpServerTextEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("smtpServerTextEdit.Properties.Appearance.FontStyleDelta")));
            this.smtpServerTextEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("smtpServerTextEdit.Properties.Appearance.GradientMode")));
            this.smtpServerTextEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("smtpServerTextEdit.Properties.Appearance.Image")));
            this.smtpServerTextEdit.Properties.Appearance.Options.UseFont = true;
            this.smtpServerTextEdit.Properties.AutoHeight = ((bool)(resources.GetObject("smtpServerTextEdit.Properties.AutoHeight")));
            this.smtpServerTextEdit.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("smtpServerTextEdit.Properties.Mask.AutoComplete")));
            this.smtpServerTextEdit.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("smtpServerTextEdit.Properties.Mask.BeepOnError")));
            this.smtpServerTextEdit.Properties.Mask.EditMask = resources.GetString("smtpServerTextEdit.Properties.Mask.EditMask");
            this.smtpServerTextEdit.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("smtpServerTextEdit.Properties.Mask.IgnoreMaskBlank")));
            this.smtpServerTextEdit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("smtpServerTextEdit.Properties.Mask.MaskType")));
            this.smtpServerTextEdit.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("smtpServerTextEdit.Properties.Mask.PlaceHolder")));
            this.smtpServerTextEdit.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("smtpServerTextEdit.Properties.Mask.SaveLiteral")));
            this.smtpServerTextEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("smtpServerTextEdit.Properties.Mask.ShowPlaceHolders")));
            this.smtpServerTextEdit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("smtpServerTextEdit.Properties.Mask.UseMaskAsDisplayFormat")));
            this.smtpServerTextEdit.Properties.NullValuePrompt = resources.GetString("smtpServerTextEdit.Properties.NullValuePrompt");
            this.smtpServerTextEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("smtpServerTextEdit.Properties.NullValuePromptShowForEmptyValue")));
            this.smtpServerTextEdit.EditValueChanged += new System.EventHandler(this.smtpServerTextEdit_EditValueChanged);
            // 
            // myLabelControl5
            // 
            resources.ApplyResources(this.myLabelControl5, "myLabelControl5");
            this.myLabelControl5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl5.Appearance.Font")));
            this.myLabelControl5.Appearance.FontSizeDelta = ((int)(resources.GetObject("myLabelControl5.Appearance.FontSizeDelta")));
            this.myLabelControl5.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("myLabelControl5.Appearance.FontStyleDelta")));
            this.myLabelControl5.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myLabelControl5.Appearance.GradientMode")));
            this.myLabelControl5.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myLabelControl5.Appearance.Image")));
            this.myLabelControl5.Appearance.Options.UseFont = true;
            this.myLabelControl5.Name = "myLabelControl5";
            // 
            // SubjectLabel
            // 
            resources.ApplyResources(this.SubjectLabel, "SubjectLabel");
            this.SubjectLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("SubjectLabel.Appearance.Font")));
            this.SubjectLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("SubjectLabel.Appearance.FontSizeDelta")));
            this.SubjectLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("SubjectLabel.Appearance.FontStyleDelta")));
            this.SubjectLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("SubjectLabel.Appearance.GradientMode")));
            this.SubjectLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("SubjectLabel.Appearance.Image")));
            this.SubjectLabel.Appearance.Options.UseFont = true;
            this.SubjectLabel.Name = "SubjectLabel";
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
            // SmtpConfigurationForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("SmtpConfigurationForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("SmtpConfigurationForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("SmtpConfigurationForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("SmtpConfigurationForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmtpConfigurationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SmtpConfigurationForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.enableSslCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.useDefaultCredentialsCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.defaultEMailTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.domainTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.defaultNameTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.portTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smtpServerTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Builds the final layout: a scrolling panel that fills panelControl1 holds a two-column
        /// settings table, and that table holds a nested port table and a nested credentials table.
        /// Each designer control is placed at a fixed row and column, so the row indices here must
        /// agree with the row count and with adjustExpandCollapse's use of row 8.
        /// </summary>
        private void InitializeSmtpLayout()
        {
            panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            panelControl1.Padding = System.Windows.Forms.Padding.Empty;
            panelControl1.TabIndex = 0;

            // Docked to fill, so when the content is taller than the capped window height the
            // settings scroll while the footer stays in view.
            smtpContentScrollPanel = new DevExpress.XtraEditors.XtraScrollableControl
            {
                Name = "smtpContentScrollPanel",
                Dock = System.Windows.Forms.DockStyle.Fill,
                AutoScroll = true,
                Padding = System.Windows.Forms.Padding.Empty
            };

            // Docked to the top and auto-sized, so its preferred height is the content height that
            // ResizeSmtpToContent measures.
            smtpSettingsTablePanel = new DevExpress.Utils.Layout.TablePanel
            {
                Name = "smtpSettingsTablePanel",
                Dock = System.Windows.Forms.DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink,
                Padding = new System.Windows.Forms.Padding(16),
                Margin = System.Windows.Forms.Padding.Empty
            };
            // The label column is a fixed 124 and the editor column takes the rest.
            // ResizeSmtpToContent sets the 124 again in device units after a DPI change.
            smtpSettingsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 124F));
            smtpSettingsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));

            // Nine rows: headings at 0 and 3, fields at 1, 2, 4 and 5, the two check boxes at 6
            // and 7, and the credentials table at 8. Adding a row index needs a matching row here.
            for (int row = 0; row < 9; row++)
                smtpSettingsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));

            // The tables are nested inside the scroll panel so the whole column scrolls as one
            // block.
            panelControl1.Controls.Add(smtpContentScrollPanel);
            smtpContentScrollPanel.Controls.Add(smtpSettingsTablePanel);
            smtpContentScrollPanel.BringToFront();

            AddSmtpHeading(myLabelControl4, 0);
            AddSmtpField(smtpSettingsTablePanel, labelControl1, defaultEMailTextEdit, 1);
            AddSmtpField(smtpSettingsTablePanel, labelControl2, defaultNameTextEdit, 2);
            AddSmtpHeading(myLabelControl5, 3);
            AddSmtpField(smtpSettingsTablePanel, SubjectLabel, smtpServerTextEdit, 4);

            // The port editor sits in a fixed column, and the hint label beside it wraps in the
            // remaining width.
            var portTable = smtpPortTablePanel = new DevExpress.Utils.Layout.TablePanel
            {
                Name = "smtpPortTablePanel",
                Dock = System.Windows.Forms.DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink,
                Padding = System.Windows.Forms.Padding.Empty
            };
            portTable.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 57F));
            portTable.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            portTable.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            // The port table is passed as the editor of row 5, so it sits in the wide column
            // beside the port label and inherits the usual bottom gap.
            AddSmtpField(smtpSettingsTablePanel, labelControl3, portTable, 5);
            DialogTableLayout.AddCell(portTable, portTextEdit, 0, 0, System.Windows.Forms.Padding.Empty);
            DialogTableLayout.AddCell(portTable, myLabelControl6, 0, 1, new System.Windows.Forms.Padding(8, 3, 0, 0));
            // Wrapping plus vertical auto-size lets the hint label grow taller instead of being
            // cut off when the width is narrow.
            myLabelControl6.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            myLabelControl6.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;

            // Both check boxes span the two columns, so their captions are not squeezed into the
            // 124 label column.
            AddSmtpSpanningControl(enableSslCheckEdit, 6);
            AddSmtpSpanningControl(useDefaultCredentialsCheckEdit, 7);

            // Its first column is also 124, so the credential labels line up with the labels in
            // the outer table.
            smtpCredentialsTablePanel = new DevExpress.Utils.Layout.TablePanel
            {
                Name = "smtpCredentialsTablePanel",
                Dock = System.Windows.Forms.DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink,
                Padding = System.Windows.Forms.Padding.Empty
            };
            smtpCredentialsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 124F));
            smtpCredentialsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));

            for (int row = 0; row < 3; row++)
                smtpCredentialsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));

            // User, password and domain take rows 0 to 2 of the inner table, matching the three
            // rows added above.
            AddSmtpField(smtpCredentialsTablePanel, label1, userTextEdit, 0);
            AddSmtpField(smtpCredentialsTablePanel, label2, passwordTextEdit, 1);
            AddSmtpField(smtpCredentialsTablePanel, label3, domainTextEdit, 2);
            // The whole credentials table fills row 8 of the outer table, and this is the row
            // adjustExpandCollapse hides.
            AddSmtpSpanningControl(smtpCredentialsTablePanel, 8);

            DialogTableLayout.AddFooter(this, formBottomPanel1, buttonOK, buttonCancel, true, typeof(SmtpConfigurationForm));
            // Labels that wrap change height with width, so each table keeps its labels' heights
            // current.
            DialogTableLayout.KeepLabelHeightsCurrent(smtpSettingsTablePanel, [labelControl1, labelControl2, SubjectLabel, labelControl3, myLabelControl4, myLabelControl5]);
            DialogTableLayout.KeepLabelHeightsCurrent(smtpPortTablePanel, [myLabelControl6]);
            DialogTableLayout.KeepLabelHeightsCurrent(smtpCredentialsTablePanel, [label1, label2, label3]);

            // The minimum width depends on the check box captions, so it is recomputed when their
            // text or font changes.
            foreach (var check in new[] { enableSslCheckEdit, useDefaultCredentialsCheckEdit })
            {
                check.TextChanged += (_, _) => UpdateSmtpMinimumSize();
                check.FontChanged += (_, _) => UpdateSmtpMinimumSize();
            }
        }

        /// <summary>
        /// Each text edit handler only re-evaluates the OK button. While Load is still filling the
        /// controls, UpdateUI leaves OK as it is.
        /// </summary>
        private void defaultEMailTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void defaultNameTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void smtpServerTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void portTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// While Load fills the controls, setting Checked raises this event with _initialized still
        /// false, so the layout is not refitted then. Load calls adjustExpandCollapse itself
        /// afterwards.
        /// </summary>
        private void useDefaultCredentialsCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
            if (_initialized)
                adjustExpandCollapse();
        }

        private void userTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void passwordTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void domainTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Virtual so a derived class can supply settings and storage other than the current
        /// project.
        /// </summary>
        protected virtual ProjectSettings GetSmtpProjectSettings() =>
            MainHost.Current.CurrentProject.Settings;

        /// <summary>
        /// Called at the end of FillControlsToItem. A derived class that overrides
        /// GetSmtpProjectSettings would override this too, so the edited object is the one that
        /// gets stored.
        /// </summary>
        protected virtual void StoreSmtpProject() =>
            MainHost.Current.CurrentProject.Store();

        /// <summary>
        /// The layout step moves the designer-created controls into tables, so it must run after
        /// InitializeComponent.
        /// </summary>
        public SmtpConfigurationForm()
        {
            InitializeComponent();
            InitializeSmtpLayout();
        }

        /// <summary>
        /// Only the port text, the sender address and the server decide the OK state. User,
        /// password and domain do not enter this check. For example, port text "abc" disables OK
        /// whatever the other fields hold, and "587" leaves the decision to
        /// CheckIsSmtpClientConfigured.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            // Before Load finishes, the fields may still be empty, so OK would be judged on
            // partial input.
            if (_initialized)
            {
                // An empty port is accepted, and a non-empty port must parse as an integer. The
                // sender address and server are then checked by ProjectSettings.
                buttonOK.Enabled =
                    (string.IsNullOrWhiteSpace(portTextEdit.Text.Trim()) ||
                        ConvertHelper.IsInt32(portTextEdit.Text.Trim()))
                    &&
                    ProjectSettings.CheckIsSmtpClientConfigured(
                        defaultEMailTextEdit.Text.Trim(),
                        smtpServerTextEdit.Text.Trim());
            }
        }

        /// <summary>
        /// fills the fields of this item into the controls.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();

            // Read once here. The same call in FillControlsToItem must return the same object for
            // the edits to reach what was shown.
            var settings = GetSmtpProjectSettings();

            // Each assignment raises EditValueChanged and so calls UpdateUI, which does nothing
            // yet because _initialized is still false.
            defaultEMailTextEdit.Text = settings.EMailDefaultSenderAddress;
            defaultNameTextEdit.Text = settings.EMailDefaultSenderDisplayName;
            smtpServerTextEdit.Text = settings.SmtpServer;
            enableSslCheckEdit.Checked = settings.SmtpEnableSsl;
            // A stored port of 25, zero or below shows as an empty field, and FillControlsToItem
            // saves 25 back as 0.
            portTextEdit.Text = settings.SmtpPort <= 0 || settings.SmtpPort == 25
                ? string.Empty
                : settings.SmtpPort.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Assigned before the credential fields. With default credentials on, those fields
            // keep whatever text the designer gave them.
            useDefaultCredentialsCheckEdit.Checked = settings.SmtpUseDefaultCredentials;
            // Credential fields are filled only when explicit credentials are in use.
            if (!settings.SmtpUseDefaultCredentials)
            {
                userTextEdit.Text = settings.SmtpUserName;
                domainTextEdit.Text = settings.SmtpUserDomain;
                passwordTextEdit.Text = settings.SmtpUserPassword;
            }
        }

        /// <summary>
        /// Copies trimmed text and check states back into the settings object, then stores the
        /// project. It runs from the OK button's Click handler.
        /// </summary>
        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();

            var settings = GetSmtpProjectSettings();
            settings.EMailDefaultSenderAddress = defaultEMailTextEdit.Text.Trim();
            settings.EMailDefaultSenderDisplayName = defaultNameTextEdit.Text.Trim();
            settings.SmtpServer = smtpServerTextEdit.Text.Trim();
            settings.SmtpEnableSsl = enableSslCheckEdit.Checked;
            // The text was already accepted by UpdateUI as empty or an integer before OK could be
            // pressed.
            var port = ConvertHelper.ToInt32(portTextEdit.Text.Trim());
            // Port 25 and 0 are both stored as 0, so 25 never reaches the settings.
            settings.SmtpPort = port == 0 || port == 25 ? 0 : port;
            settings.SmtpUseDefaultCredentials = useDefaultCredentialsCheckEdit.Checked;
            // With default credentials, the stored user name, domain and password are left as they
            // were.
            if (!settings.SmtpUseDefaultCredentials)
            {
                settings.SmtpUserName = userTextEdit.Text.Trim();
                settings.SmtpUserDomain = domainTextEdit.Text.Trim();
                // Unlike the other fields, the password is stored without trimming, so leading or
                // trailing spaces are kept.
                settings.SmtpUserPassword = passwordTextEdit.Text;
            }

            // Saves the whole project as soon as the values are copied, which happens on OK.
            StoreSmtpProject();
        }

        /// <summary>
        /// The order is fixed: size, center, fill the controls, mark as initialized, validate, fit
        /// the height, then center again.
        /// </summary>
        private void SmtpConfigurationForm_Load(object sender, EventArgs e)
        {
            // Sizes the form from its resource size first, then centers it, so it opens near the
            // parent.
            DialogTableLayout.LoadWithOriginalSize(this, typeof(SmtpConfigurationForm), new System.Drawing.Size(389, 409), () => { });

            CenterToParent();

            InitiallyFillLists();
            FillItemToControls();

            // Set only after filling, so the UpdateUI and adjustExpandCollapse calls below are the
            // first to act on the loaded values.
            _initialized = true;
            UpdateUI();
            adjustExpandCollapse();

            // Centered again because adjustExpandCollapse may have changed the height.
            CenterToParent();
        }

        /// <summary>
        /// The button's DialogResult is OK, so the dialog closes after this handler has written and
        /// stored the settings. Enter reaches it through AcceptButton only while UpdateUI keeps it
        /// enabled.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            FillControlsToItem();
        }

        /// <summary>
        /// Shows the credential rows only when default credentials are off, then refits the form
        /// height to the new content.
        /// </summary>
        private void adjustExpandCollapse()
        {
            bool credentialsVisible = !useDefaultCredentialsCheckEdit.Checked;

            smtpCredentialsTablePanel.Visible = credentialsVisible;
            // Row 8 is hidden with the panel so its padding leaves no gap.
            smtpSettingsTablePanel.Rows[8].Visible = credentialsVisible;

            ResizeSmtpToContent();
        }

        /// <summary>
        /// Column widths and height depend on DPI. Before Load has finished, the sizing in Load
        /// handles this instead.
        /// </summary>
        protected override void OnDpiChanged(System.Windows.Forms.DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            if (_initialized)
                ResizeSmtpToContent();
        }

        /// <summary>
        /// Must stay equal to the 57 used when the port table's first column is created.
        /// </summary>
        const int SmtpPortColumnLogicalWidth = 57;

        /// <summary>
        /// Places a label in column 0 and its editor in column 1 of the given row. Both get a
        /// bottom gap of 10, so the rows stay evenly spaced. The indent test compares designer Name
        /// strings, so renaming those labels changes their indent.
        /// </summary>
        static void AddSmtpField(
            DevExpress.Utils.Layout.TablePanel table,
            System.Windows.Forms.Control label,
            System.Windows.Forms.Control editor,
            int row)
        {
            // The credential labels sit in their own table and get no left indent. All other
            // labels are indented by 20.
            DialogTableLayout.AddCell(
                table,
                label,
                row,
                0,
                new System.Windows.Forms.Padding(
                    label.Name is "label1" or "label2" or "label3" ? 0 : 20,
                    3,
                    12,
                    10));
            DialogTableLayout.AddCell(
                table,
                editor,
                row,
                1,
                new System.Windows.Forms.Padding(0, 0, 0, 10));
        }

        /// <summary>
        /// Heading rows span both columns. Row 0 gets padding (0, 0, 0, 8) and row 3 gets (0, 10,
        /// 0, 8).
        /// </summary>
        void AddSmtpHeading(System.Windows.Forms.Control label, int row)
        {
            // The first heading gets no top gap, and later headings get 10 above them.
            DialogTableLayout.AddCell(
                smtpSettingsTablePanel,
                label,
                row,
                0,
                new System.Windows.Forms.Padding(0, row == 0 ? 0 : 10, 0, 8));
            smtpSettingsTablePanel.SetColumnSpan(label, 2);
        }

        /// <summary>
        /// Places a control across both columns of the outer table with an 8 bottom gap. It is used
        /// for the check boxes and for the credentials table.
        /// </summary>
        void AddSmtpSpanningControl(System.Windows.Forms.Control control, int row)
        {
            DialogTableLayout.AddCell(
                smtpSettingsTablePanel,
                control,
                row,
                0,
                new System.Windows.Forms.Padding(0, 0, 0, 8));
            smtpSettingsTablePanel.SetColumnSpan(control, 2);
        }

        /// <summary>
        /// Keeps the current width and changes only the client height, so that the content plus
        /// footer fit without scrolling where the screen allows it.
        /// </summary>
        void ResizeSmtpToContent()
        {
            UpdateSmtpMinimumSize();
            // Fixed columns are set again in device units because the DPI may have changed. For
            // example, 124 logical is 186 at 150 %.
            smtpSettingsTablePanel.Columns[0].Width =
                LogicalToDeviceUnits(124);
            smtpCredentialsTablePanel.Columns[0].Width =
                LogicalToDeviceUnits(124);
            smtpPortTablePanel.Columns[0].Width =
                LogicalToDeviceUnits(SmtpPortColumnLogicalWidth);
            // Scrolled to the top so the preferred height is measured from the table's origin.
            smtpContentScrollPanel.AutoScrollPosition = System.Drawing.Point.Empty;

            // Uses the working area of the screen that holds the form, so the cap follows the
            // monitor the dialog is on.
            var bounds =
                System.Windows.Forms.Screen.FromControl(this).WorkingArea;
            // Chrome is the title bar plus borders. Subtracting it keeps the client height inside
            // the screen's working area. For example, 1040 − 39 gives at most 1001.
            int chrome = Height - ClientSize.Height;
            // Changing the height can add or remove the scroll bar, which changes the width and
            // the label wrapping. Up to three passes let the size settle, and the loop stops early
            // once the height holds.
            for (int pass = 0; pass < 3; pass++)
            {
                PerformLayout();
                smtpSettingsTablePanel.PerformLayout();
                // The scroll panel's client width is passed so that the wrapping labels are
                // measured at the width they will really have. The zero height leaves the height
                // unconstrained.
                var preferred = smtpSettingsTablePanel.GetPreferredSize(
                    new System.Drawing.Size(
                        smtpContentScrollPanel.ClientSize.Width,
                        0));
                // Content height plus the footer, capped at the screen height. Content taller than
                // the cap scrolls.
                int height = Math.Min(
                    preferred.Height + formBottomPanel1.Height,
                    bounds.Height - chrome);
                // For example, a preferred height of 520 plus a 50 footer gives 570, which is
                // under a 1001 cap. Once the client height is already 570, the loop ends.
                if (ClientSize.Height == height)
                    break;
                ClientSize =
                    new System.Drawing.Size(ClientSize.Width, height);
            }
        }

        /// <summary>
        /// Sets the form's minimum size from the resource minimum and the widest check box caption.
        /// It runs from ResizeSmtpToContent and whenever a check box's text or font changes.
        /// </summary>
        void UpdateSmtpMinimumSize()
        {
            // The same resource size as in Load is passed here, so changing one of them without
            // the other makes the two disagree.
            var resourceMinimum = DialogTableLayout.ResourceMinimumOuter(this, typeof(SmtpConfigurationForm), new System.Drawing.Size(389, 409));
            // The widest check box caption, measured without the '&' mnemonic marker.
            int checkLogicalWidth = new[] { enableSslCheckEdit, useDefaultCredentialsCheckEdit }.Max(check =>
                System.Windows.Forms.TextRenderer.MeasureText(check.Text.Replace("&", string.Empty),
                    check.Font, System.Drawing.Size.Empty,
                    System.Windows.Forms.TextFormatFlags.SingleLine | System.Windows.Forms.TextFormatFlags.NoPadding).Width);
            // The difference between the resource outer size and client size.
            int logicalMinimumWidth = resourceMinimum.Width -
                DialogTableLayout.ResourceClientDevice(this, typeof(SmtpConfigurationForm), new System.Drawing.Size(389, 409)).Width;
            // For example, a caption width of 300 gives ceil(300 × 1.15 / 3) = 115. At 100 % that
            // adds 79 and the width difference above.
            int checkboxNaturalLogicalWidth = (int)Math.Ceiling(checkLogicalWidth * 1.15 / 3d) + LogicalToDeviceUnits(79) +
                logicalMinimumWidth;
            // The width is never below the resource minimum, and the height minimum is always 320
            // logical units.
            var minimum = new System.Drawing.Size(
                Math.Max(resourceMinimum.Width, checkboxNaturalLogicalWidth),
                LogicalToDeviceUnits(320));
            // Assigned only when it differs, so an unchanged value does not set MinimumSize again.
            if (MinimumSize != minimum)
                MinimumSize = minimum;
        }
    }
}
