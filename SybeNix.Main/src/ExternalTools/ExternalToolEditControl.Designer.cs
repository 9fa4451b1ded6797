using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomUserControl;
using FenviTec.Runtime.Editor;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.ExternalTools
{
    partial class ExternalToolEditControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be
        /// disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ExternalToolEditControl));
            startCodeControl = new ScintillaSyntaxColoringEditorControl();
            myLabelControl1 = new MyLabelControl();
            cannedControl = new MyComboBoxEdit();
            labelControl2 = new MyLabelControl();
            killExternalOnCancelCheckEdit = new MyCheckEdit();
            cancellableCheckEdit = new MyCheckEdit();
            pictureEdit1 = new PictureEdit();
            ((System.ComponentModel.ISupportInitialize)(startCodeControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cannedControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(killExternalOnCancelCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cancellableCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureEdit1.Properties)).BeginInit();
            contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)contentTablePanel).BeginInit();
            SuspendLayout();
            // 
            // startCodeControl
            // 
            resources.ApplyResources(startCodeControl, "startCodeControl");
            startCodeControl.Name = "startCodeControl";
            startCodeControl.ContentTextChanged += startCodeControl_ContentTextChanged;
            // 
            // myLabelControl1
            // 
            myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
            myLabelControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(myLabelControl1, "myLabelControl1");
            myLabelControl1.Name = "myLabelControl1";
            // 
            // cannedControl
            // 
            resources.ApplyResources(cannedControl, "cannedControl");
            cannedControl.Name = "cannedControl";
            cannedControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("cannedControl.Properties.Appearance.Font")));
            cannedControl.Properties.Appearance.Options.UseFont = true;
            var imageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            imageOptions1.Image = null;
            imageOptions1.SvgImage = SybeNix.Main.Main.ModernActionIcons.Vector("edit", false);
            imageOptions1.SvgImageSize = new System.Drawing.Size(16, 16);
            imageOptions1.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.None;
            var serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            var serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            var serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            var serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            cannedControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cannedControl.Properties.Buttons")))), new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cannedControl.Properties.Buttons1"))), resources.GetString("cannedControl.Properties.Buttons2"), (int)(resources.GetObject("cannedControl.Properties.Buttons3")), (bool)(resources.GetObject("cannedControl.Properties.Buttons4")), (bool)(resources.GetObject("cannedControl.Properties.Buttons5")), (bool)(resources.GetObject("cannedControl.Properties.Buttons6")), imageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, resources.GetString("cannedControl.Properties.Buttons7"), resources.GetObject("cannedControl.Properties.Buttons8"), (DevExpress.Utils.SuperToolTip)(resources.GetObject("cannedControl.Properties.Buttons9")), (DevExpress.Utils.ToolTipAnchor)(resources.GetObject("cannedControl.Properties.Buttons10")))});
            cannedControl.Properties.NullValuePrompt = resources.GetString("cannedControl.Properties.NullValuePrompt");
            cannedControl.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cannedControl.SelectedValueChanged += cannedControl_SelectedValueChanged;
            cannedControl.ButtonClick += cannedControl_ButtonClick;
            // 
            // labelControl2
            // 
            labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
            labelControl2.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl2, "labelControl2");
            labelControl2.Name = "labelControl2";
            // 
            // killExternalOnCancelCheckEdit
            // 
            resources.ApplyResources(killExternalOnCancelCheckEdit, "killExternalOnCancelCheckEdit");
            killExternalOnCancelCheckEdit.Name = "killExternalOnCancelCheckEdit";
            killExternalOnCancelCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("killExternalOnCancelCheckEdit.Properties.Appearance.Font")));
            killExternalOnCancelCheckEdit.Properties.Appearance.Options.UseFont = true;
            killExternalOnCancelCheckEdit.Properties.AutoWidth = true;
            killExternalOnCancelCheckEdit.Properties.Caption = resources.GetString("killExternalOnCancelCheckEdit.Properties.Caption");
            // 
            // cancellableCheckEdit
            // 
            resources.ApplyResources(cancellableCheckEdit, "cancellableCheckEdit");
            cancellableCheckEdit.Name = "cancellableCheckEdit";
            cancellableCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("cancellableCheckEdit.Properties.Appearance.Font")));
            cancellableCheckEdit.Properties.Appearance.Options.UseFont = true;
            cancellableCheckEdit.Properties.AutoWidth = true;
            cancellableCheckEdit.Properties.Caption = resources.GetString("cancellableCheckEdit.Properties.Caption");
            cancellableCheckEdit.CheckedChanged += cancellableCheckEdit_CheckedChanged;
            // 
            // pictureEdit1
            // 
            resources.ApplyResources(pictureEdit1, "pictureEdit1");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit1, "information", 16);
            pictureEdit1.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureEdit1.Name = "pictureEdit1";
            pictureEdit1.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pictureEdit1.Properties.Appearance.BackColor")));
            pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pictureEdit1.Click += pictureEdit1_EditValueChanged;
            // 
            // ExternalToolEditControl
            // 
            Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ExternalToolEditControl.Appearance.Font")));
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(pictureEdit1);
            Controls.Add(cancellableCheckEdit);
            Controls.Add(killExternalOnCancelCheckEdit);
            Controls.Add(cannedControl);
            Controls.Add(labelControl2);
            Controls.Add(startCodeControl);
            Controls.Add(myLabelControl1);
            Name = "ExternalToolEditControl";
            resources.ApplyResources(this, "$this");
            VisibleChanged += ExternalToolEditControl_VisibleChanged;
            ((System.ComponentModel.ISupportInitialize)(startCodeControl)).EndInit();
            // 
            // contentTablePanel
            // 
            Controls.Add(contentTablePanel);
            contentTablePanel.Name = "contentTablePanel";
            contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            contentTablePanel.Padding = new System.Windows.Forms.Padding(16);
            contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 100F));
            contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
            contentTablePanel.Controls.Add(labelControl2);
            contentTablePanel.SetRow(labelControl2, 0);
            contentTablePanel.SetColumn(labelControl2, 0);
            labelControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            labelControl2.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            labelControl2.MinimumSize = System.Drawing.Size.Empty;
            labelControl2.MaximumSize = System.Drawing.Size.Empty;
            labelControl2.TabIndex = 0;
            contentTablePanel.SetColumnSpan(labelControl2, 2);
            labelControl2.AutoSizeMode = LabelAutoSizeMode.Vertical;
            labelControl2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
            contentTablePanel.Controls.Add(cannedControl);
            contentTablePanel.SetRow(cannedControl, 1);
            contentTablePanel.SetColumn(cannedControl, 0);
            cannedControl.Dock = System.Windows.Forms.DockStyle.Fill;
            cannedControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            cannedControl.MinimumSize = System.Drawing.Size.Empty;
            cannedControl.MaximumSize = System.Drawing.Size.Empty;
            cannedControl.TabIndex = 1;
            contentTablePanel.SetColumnSpan(cannedControl, 2);
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
            contentTablePanel.Controls.Add(myLabelControl1);
            contentTablePanel.SetRow(myLabelControl1, 2);
            contentTablePanel.SetColumn(myLabelControl1, 0);
            myLabelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            myLabelControl1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            myLabelControl1.MinimumSize = System.Drawing.Size.Empty;
            myLabelControl1.MaximumSize = System.Drawing.Size.Empty;
            myLabelControl1.TabIndex = 2;
            myLabelControl1.AutoSizeMode = LabelAutoSizeMode.Vertical;
            myLabelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 100F));
            contentTablePanel.Controls.Add(startCodeControl);
            contentTablePanel.SetRow(startCodeControl, 3);
            contentTablePanel.SetColumn(startCodeControl, 0);
            startCodeControl.Dock = System.Windows.Forms.DockStyle.Fill;
            startCodeControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            startCodeControl.MinimumSize = System.Drawing.Size.Empty;
            startCodeControl.MaximumSize = System.Drawing.Size.Empty;
            startCodeControl.TabIndex = 3;
            contentTablePanel.SetColumnSpan(startCodeControl, 2);
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
            contentTablePanel.Controls.Add(cancellableCheckEdit);
            contentTablePanel.SetRow(cancellableCheckEdit, 4);
            contentTablePanel.SetColumn(cancellableCheckEdit, 0);
            cancellableCheckEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            cancellableCheckEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            cancellableCheckEdit.MinimumSize = System.Drawing.Size.Empty;
            cancellableCheckEdit.MaximumSize = System.Drawing.Size.Empty;
            cancellableCheckEdit.TabIndex = 4;
            contentTablePanel.SetColumnSpan(cancellableCheckEdit, 2);
            cancellableCheckEdit.AutoSize = true;
            cancellableCheckEdit.Properties.AutoWidth = false;
            cancellableCheckEdit.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
            contentTablePanel.Controls.Add(killExternalOnCancelCheckEdit);
            contentTablePanel.SetRow(killExternalOnCancelCheckEdit, 5);
            contentTablePanel.SetColumn(killExternalOnCancelCheckEdit, 0);
            killExternalOnCancelCheckEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            killExternalOnCancelCheckEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            killExternalOnCancelCheckEdit.MinimumSize = System.Drawing.Size.Empty;
            killExternalOnCancelCheckEdit.MaximumSize = System.Drawing.Size.Empty;
            killExternalOnCancelCheckEdit.TabIndex = 5;
            contentTablePanel.SetColumnSpan(killExternalOnCancelCheckEdit, 2);
            killExternalOnCancelCheckEdit.AutoSize = true;
            killExternalOnCancelCheckEdit.Properties.AutoWidth = false;
            killExternalOnCancelCheckEdit.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            cannedControl.Properties.AutoHeight = true;
            startCodeControl.MinimumSize = new System.Drawing.Size(0, 120);
            contentTablePanel.Controls.Add(pictureEdit1);
            contentTablePanel.SetRow(pictureEdit1, 2);
            contentTablePanel.SetColumn(pictureEdit1, 1);
            pictureEdit1.Dock = System.Windows.Forms.DockStyle.None;
            pictureEdit1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            pictureEdit1.Size = new System.Drawing.Size(20, 20);
            pictureEdit1.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
            pictureEdit1.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
            pictureEdit1.TabStop = false;
            ((System.ComponentModel.ISupportInitialize)(cannedControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(killExternalOnCancelCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cancellableCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)contentTablePanel).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private ScintillaSyntaxColoringEditorControl startCodeControl;
        private MyLabelControl myLabelControl1;
        private MyComboBoxEdit cannedControl;
        private MyLabelControl labelControl2;
        private MyCheckEdit killExternalOnCancelCheckEdit;
        private MyCheckEdit cancellableCheckEdit;
        private PictureEdit pictureEdit1;
        private DevExpress.Utils.Layout.TablePanel contentTablePanel;

        internal DevExpress.Utils.Layout.TablePanel ContentTable => contentTablePanel;
        internal System.Windows.Forms.Control CodeEditor => startCodeControl;

        private void SetCannedSelectorVisible(bool visible)
        {
            cannedControl.Visible = labelControl2.Visible = visible;
            contentTablePanel.Rows[0].Visible = visible;
            contentTablePanel.Rows[1].Visible = visible;
        }

        private void ApplyOriginalLayout()
        {
            var panel = contentTablePanel;
            panel.Padding = new System.Windows.Forms.Padding(8);
            panel.Columns.Clear();
            panel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 60F));
            panel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 100F));
            panel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
            ExternalToolLayout.Caption(panel, labelControl2, myLabelControl1);
            ExternalToolLayout.Place(panel, labelControl2, 0, 0, 1, new System.Windows.Forms.Padding(0, 4, 8, 6));
            ExternalToolLayout.Place(panel, cannedControl, 0, 1, 2, new System.Windows.Forms.Padding(0, 0, 0, 6));
            ExternalToolLayout.Place(panel, myLabelControl1, 3, 0, 1, new System.Windows.Forms.Padding(0, 4, 8, 6));
            ExternalToolLayout.Place(panel, startCodeControl, 3, 1, 2, new System.Windows.Forms.Padding(0, 0, 0, 6));
            ExternalToolLayout.Place(panel, cancellableCheckEdit, 4, 1, 1, new System.Windows.Forms.Padding(0, 0, 0, 2));
            ExternalToolLayout.Place(panel, pictureEdit1, 4, 2, 1, new System.Windows.Forms.Padding(8, 0, 0, 2));
            ExternalToolLayout.Place(panel, killExternalOnCancelCheckEdit, 5, 1, 2, new System.Windows.Forms.Padding(0));
            pictureEdit1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            foreach (int row in new[] { 1, 2 })
            {
                panel.Rows[row].Style = DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize;
                panel.Rows[row].Height = 0F;
            }
        }
    }
}
