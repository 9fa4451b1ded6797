using System;
using System.Drawing;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;

namespace SybeNix.Main.ExternalTools
{
	#region Class Definition

	public partial class CannedExternalToolEditControl
	{
		#region Members

		private System.ComponentModel.IContainer components = null;
		private MyTextEdit nameControl;
		private MyLabelControl SubjectLabel;
		private MyLabelControl myLabelControl1;
		private FenviTec.Runtime.Editor.ScintillaSyntaxColoringEditorControl startCodeControl;
		private MyCheckEdit cancellableCheckEdit;
		private MyCheckEdit killExternalOnCancelCheckEdit;
		private PictureEdit pictureEdit1;
		private TablePanel contentTablePanel;

		#endregion Members

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region InitializeComponent

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CannedExternalToolEditControl));
			this.nameControl = new MyTextEdit();
			this.SubjectLabel = new MyLabelControl();
			this.myLabelControl1 = new MyLabelControl();
			this.startCodeControl = new FenviTec.Runtime.Editor.ScintillaSyntaxColoringEditorControl();
			this.cancellableCheckEdit = new MyCheckEdit();
			this.killExternalOnCancelCheckEdit = new MyCheckEdit();
			this.pictureEdit1 = new PictureEdit();
			((System.ComponentModel.ISupportInitialize)(this.nameControl.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.startCodeControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cancellableCheckEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.killExternalOnCancelCheckEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
			this.contentTablePanel = new TablePanel();
			((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
			this.SuspendLayout();
			// 
			// nameControl
			// 
			resources.ApplyResources(this.nameControl, "nameControl");
			this.nameControl.Bold = false;
			this.nameControl.Name = "nameControl";
			this.nameControl.Properties.AccessibleDescription = resources.GetString("nameControl.Properties.AccessibleDescription");
			this.nameControl.Properties.AccessibleName = resources.GetString("nameControl.Properties.AccessibleName");
			this.nameControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nameControl.Properties.Appearance.Font")));
			this.nameControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("nameControl.Properties.Appearance.FontSizeDelta")));
			this.nameControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("nameControl.Properties.Appearance.FontStyleDelta")));
			this.nameControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("nameControl.Properties.Appearance.GradientMode")));
			this.nameControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("nameControl.Properties.Appearance.Image")));
			this.nameControl.Properties.Appearance.Options.UseFont = true;
			this.nameControl.Properties.AutoHeight = ((bool)(resources.GetObject("nameControl.Properties.AutoHeight")));
			this.nameControl.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("nameControl.Properties.Mask.AutoComplete")));
			this.nameControl.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("nameControl.Properties.Mask.BeepOnError")));
			this.nameControl.Properties.Mask.EditMask = resources.GetString("nameControl.Properties.Mask.EditMask");
			this.nameControl.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("nameControl.Properties.Mask.IgnoreMaskBlank")));
			this.nameControl.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("nameControl.Properties.Mask.MaskType")));
			this.nameControl.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("nameControl.Properties.Mask.PlaceHolder")));
			this.nameControl.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("nameControl.Properties.Mask.SaveLiteral")));
			this.nameControl.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("nameControl.Properties.Mask.ShowPlaceHolders")));
			this.nameControl.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("nameControl.Properties.Mask.UseMaskAsDisplayFormat")));
			this.nameControl.Properties.NullValuePrompt = resources.GetString("nameControl.Properties.NullValuePrompt");
			this.nameControl.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("nameControl.Properties.NullValuePromptShowForEmptyValue")));
			this.nameControl.EditValueChanged += new System.EventHandler(this.nameControl_EditValueChanged);
			this.nameControl.Validating += new System.ComponentModel.CancelEventHandler(this.nameControl_Validating);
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
			// myLabelControl1
			// 
			resources.ApplyResources(this.myLabelControl1, "myLabelControl1");
			this.myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
			this.myLabelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("myLabelControl1.Appearance.FontSizeDelta")));
			this.myLabelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("myLabelControl1.Appearance.FontStyleDelta")));
			this.myLabelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myLabelControl1.Appearance.GradientMode")));
			this.myLabelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myLabelControl1.Appearance.Image")));
			this.myLabelControl1.Appearance.Options.UseFont = true;
			this.myLabelControl1.Name = "myLabelControl1";
			// 
			// startCodeControl
			// 
			resources.ApplyResources(this.startCodeControl, "startCodeControl");
			this.startCodeControl.Name = "startCodeControl";
			this.startCodeControl.ContentTextChanged += new System.EventHandler(this.startCodeControl_ContentTextChanged);
			// 
			// cancellableCheckEdit
			// 
			resources.ApplyResources(this.cancellableCheckEdit, "cancellableCheckEdit");
			this.cancellableCheckEdit.Name = "cancellableCheckEdit";
			this.cancellableCheckEdit.Properties.AccessibleDescription = resources.GetString("cancellableCheckEdit.Properties.AccessibleDescription");
			this.cancellableCheckEdit.Properties.AccessibleName = resources.GetString("cancellableCheckEdit.Properties.AccessibleName");
			this.cancellableCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("cancellableCheckEdit.Properties.Appearance.Font")));
			this.cancellableCheckEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("cancellableCheckEdit.Properties.Appearance.FontSizeDelta")));
			this.cancellableCheckEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("cancellableCheckEdit.Properties.Appearance.FontStyleDelta")));
			this.cancellableCheckEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("cancellableCheckEdit.Properties.Appearance.GradientMode")));
			this.cancellableCheckEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("cancellableCheckEdit.Properties.Appearance.Image")));
			this.cancellableCheckEdit.Properties.Appearance.Options.UseFont = true;
			this.cancellableCheckEdit.Properties.AutoHeight = ((bool)(resources.GetObject("cancellableCheckEdit.Properties.AutoHeight")));
			this.cancellableCheckEdit.Properties.AutoWidth = true;
			this.cancellableCheckEdit.Properties.Caption = resources.GetString("cancellableCheckEdit.Properties.Caption");
			this.cancellableCheckEdit.Properties.DisplayValueChecked = resources.GetString("cancellableCheckEdit.Properties.DisplayValueChecked");
			this.cancellableCheckEdit.Properties.DisplayValueGrayed = resources.GetString("cancellableCheckEdit.Properties.DisplayValueGrayed");
			this.cancellableCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("cancellableCheckEdit.Properties.DisplayValueUnchecked");
			this.cancellableCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("cancellableCheckEdit.Properties.GlyphVerticalAlignment")));
			this.cancellableCheckEdit.CheckedChanged += new System.EventHandler(this.cancellableCheckEdit_CheckedChanged);
			// 
			// killExternalOnCancelCheckEdit
			// 
			resources.ApplyResources(this.killExternalOnCancelCheckEdit, "killExternalOnCancelCheckEdit");
			this.killExternalOnCancelCheckEdit.Name = "killExternalOnCancelCheckEdit";
			this.killExternalOnCancelCheckEdit.Properties.AccessibleDescription = resources.GetString("killExternalOnCancelCheckEdit.Properties.AccessibleDescription");
			this.killExternalOnCancelCheckEdit.Properties.AccessibleName = resources.GetString("killExternalOnCancelCheckEdit.Properties.AccessibleName");
			this.killExternalOnCancelCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("killExternalOnCancelCheckEdit.Properties.Appearance.Font")));
			this.killExternalOnCancelCheckEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("killExternalOnCancelCheckEdit.Properties.Appearance.FontSizeDelta")));
			this.killExternalOnCancelCheckEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("killExternalOnCancelCheckEdit.Properties.Appearance.FontStyleDelta")));
			this.killExternalOnCancelCheckEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("killExternalOnCancelCheckEdit.Properties.Appearance.GradientMode")));
			this.killExternalOnCancelCheckEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("killExternalOnCancelCheckEdit.Properties.Appearance.Image")));
			this.killExternalOnCancelCheckEdit.Properties.Appearance.Options.UseFont = true;
			this.killExternalOnCancelCheckEdit.Properties.AutoHeight = ((bool)(resources.GetObject("killExternalOnCancelCheckEdit.Properties.AutoHeight")));
			this.killExternalOnCancelCheckEdit.Properties.AutoWidth = true;
			this.killExternalOnCancelCheckEdit.Properties.Caption = resources.GetString("killExternalOnCancelCheckEdit.Properties.Caption");
			this.killExternalOnCancelCheckEdit.Properties.DisplayValueChecked = resources.GetString("killExternalOnCancelCheckEdit.Properties.DisplayValueChecked");
			this.killExternalOnCancelCheckEdit.Properties.DisplayValueGrayed = resources.GetString("killExternalOnCancelCheckEdit.Properties.DisplayValueGrayed");
			this.killExternalOnCancelCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("killExternalOnCancelCheckEdit.Properties.DisplayValueUnchecked");
			this.killExternalOnCancelCheckEdit.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("killExternalOnCancelCheckEdit.Properties.GlyphVerticalAlignment")));
			// 
			// pictureEdit1
			// 
			resources.ApplyResources(this.pictureEdit1, "pictureEdit1");
			ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(this.pictureEdit1, "information", 16);
			this.pictureEdit1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureEdit1.Name = "pictureEdit1";
			this.pictureEdit1.Properties.AccessibleDescription = resources.GetString("pictureEdit1.Properties.AccessibleDescription");
			this.pictureEdit1.Properties.AccessibleName = resources.GetString("pictureEdit1.Properties.AccessibleName");
			this.pictureEdit1.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pictureEdit1.Properties.Appearance.BackColor")));
			this.pictureEdit1.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("pictureEdit1.Properties.Appearance.FontSizeDelta")));
			this.pictureEdit1.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("pictureEdit1.Properties.Appearance.FontStyleDelta")));
			this.pictureEdit1.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("pictureEdit1.Properties.Appearance.GradientMode")));
			this.pictureEdit1.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("pictureEdit1.Properties.Appearance.Image")));
			this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
			this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pictureEdit1.Click += new System.EventHandler(this.pictureEdit1_EditValueChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("CannedExternalToolEditControl.Appearance.Font")));
			this.Appearance.FontSizeDelta = ((int)(resources.GetObject("CannedExternalToolEditControl.Appearance.FontSizeDelta")));
			this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("CannedExternalToolEditControl.Appearance.FontStyleDelta")));
			this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("CannedExternalToolEditControl.Appearance.GradientMode")));
			this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("CannedExternalToolEditControl.Appearance.Image")));
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pictureEdit1);
			this.Controls.Add(this.cancellableCheckEdit);
			this.Controls.Add(this.killExternalOnCancelCheckEdit);
			this.Controls.Add(this.startCodeControl);
			this.Controls.Add(this.nameControl);
			this.Controls.Add(this.myLabelControl1);
			this.Controls.Add(this.SubjectLabel);
			this.Name = "CannedExternalToolEditControl";
			this.Controls.Add(this.contentTablePanel);
			this.contentTablePanel.Name = "contentTablePanel";
			this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contentTablePanel.Padding = new System.Windows.Forms.Padding(16);
			this.contentTablePanel.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
			this.contentTablePanel.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
			this.contentTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
			this.contentTablePanel.Controls.Add(this.SubjectLabel);
			this.contentTablePanel.SetRow(this.SubjectLabel, 0);
			this.contentTablePanel.SetColumn(this.SubjectLabel, 0);
			this.SubjectLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SubjectLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.SubjectLabel.MinimumSize = System.Drawing.Size.Empty;
			this.SubjectLabel.MaximumSize = System.Drawing.Size.Empty;
			this.SubjectLabel.TabIndex = 0;
			this.contentTablePanel.SetColumnSpan(this.SubjectLabel, 2);
			this.SubjectLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.SubjectLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.contentTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
			this.contentTablePanel.Controls.Add(this.nameControl);
			this.contentTablePanel.SetRow(this.nameControl, 1);
			this.contentTablePanel.SetColumn(this.nameControl, 0);
			this.nameControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.nameControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.nameControl.MinimumSize = System.Drawing.Size.Empty;
			this.nameControl.MaximumSize = System.Drawing.Size.Empty;
			this.nameControl.TabIndex = 1;
			this.contentTablePanel.SetColumnSpan(this.nameControl, 2);
			this.contentTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
			this.contentTablePanel.Controls.Add(this.myLabelControl1);
			this.contentTablePanel.SetRow(this.myLabelControl1, 2);
			this.contentTablePanel.SetColumn(this.myLabelControl1, 0);
			this.myLabelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.myLabelControl1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.myLabelControl1.MinimumSize = System.Drawing.Size.Empty;
			this.myLabelControl1.MaximumSize = System.Drawing.Size.Empty;
			this.myLabelControl1.TabIndex = 2;
			this.myLabelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.myLabelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.contentTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
			this.contentTablePanel.Controls.Add(this.startCodeControl);
			this.contentTablePanel.SetRow(this.startCodeControl, 3);
			this.contentTablePanel.SetColumn(this.startCodeControl, 0);
			this.startCodeControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.startCodeControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.startCodeControl.MinimumSize = System.Drawing.Size.Empty;
			this.startCodeControl.MaximumSize = System.Drawing.Size.Empty;
			this.startCodeControl.TabIndex = 3;
			this.contentTablePanel.SetColumnSpan(this.startCodeControl, 2);
			this.contentTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
			this.contentTablePanel.Controls.Add(this.cancellableCheckEdit);
			this.contentTablePanel.SetRow(this.cancellableCheckEdit, 4);
			this.contentTablePanel.SetColumn(this.cancellableCheckEdit, 0);
			this.cancellableCheckEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cancellableCheckEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.cancellableCheckEdit.MinimumSize = System.Drawing.Size.Empty;
			this.cancellableCheckEdit.MaximumSize = System.Drawing.Size.Empty;
			this.cancellableCheckEdit.TabIndex = 4;
			this.contentTablePanel.SetColumnSpan(this.cancellableCheckEdit, 2);
			this.cancellableCheckEdit.AutoSize = true;
			this.cancellableCheckEdit.Properties.AutoWidth = false;
			this.cancellableCheckEdit.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.contentTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
			this.contentTablePanel.Controls.Add(this.killExternalOnCancelCheckEdit);
			this.contentTablePanel.SetRow(this.killExternalOnCancelCheckEdit, 5);
			this.contentTablePanel.SetColumn(this.killExternalOnCancelCheckEdit, 0);
			this.killExternalOnCancelCheckEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.killExternalOnCancelCheckEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.killExternalOnCancelCheckEdit.MinimumSize = System.Drawing.Size.Empty;
			this.killExternalOnCancelCheckEdit.MaximumSize = System.Drawing.Size.Empty;
			this.killExternalOnCancelCheckEdit.TabIndex = 5;
			this.contentTablePanel.SetColumnSpan(this.killExternalOnCancelCheckEdit, 2);
			this.killExternalOnCancelCheckEdit.AutoSize = true;
			this.killExternalOnCancelCheckEdit.Properties.AutoWidth = false;
			this.killExternalOnCancelCheckEdit.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.nameControl.Properties.AutoHeight = true;
			this.startCodeControl.MinimumSize = new System.Drawing.Size(0, 120);
			this.contentTablePanel.Controls.Add(this.pictureEdit1);
			this.contentTablePanel.SetRow(this.pictureEdit1, 2);
			this.contentTablePanel.SetColumn(this.pictureEdit1, 1);
			this.pictureEdit1.Dock = System.Windows.Forms.DockStyle.None;
			this.pictureEdit1.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.pictureEdit1.Size = new System.Drawing.Size(20, 20);
			this.pictureEdit1.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
			this.pictureEdit1.Properties.SizeMode = PictureSizeMode.Zoom;
			this.pictureEdit1.TabStop = false;

			((System.ComponentModel.ISupportInitialize)(this.nameControl.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.startCodeControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cancellableCheckEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.killExternalOnCancelCheckEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#region EditorAccessor
		
		internal TablePanel ContentTable => this.contentTablePanel;
		internal System.Windows.Forms.Control CodeEditor => this.startCodeControl;

		private void ApplyOriginalLayout()
		{
			TablePanel table = this.contentTablePanel;
			table.Padding = new System.Windows.Forms.Padding(8);
			table.Columns.Clear();
			table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 60f));
			table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
			table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
			ExternalToolLayout.Caption(table, new LabelControl[] { this.SubjectLabel, this.myLabelControl1 });
			ExternalToolLayout.Place(table, this.SubjectLabel, 0, 0, 1, new System.Windows.Forms.Padding(0, 4, 8, 6));
			ExternalToolLayout.Place(table, this.nameControl, 0, 1, 2, new System.Windows.Forms.Padding(0, 0, 0, 6));
			ExternalToolLayout.Place(table, this.myLabelControl1, 3, 0, 1, new System.Windows.Forms.Padding(0, 4, 8, 6));
			ExternalToolLayout.Place(table, this.startCodeControl, 3, 1, 2, new System.Windows.Forms.Padding(0, 0, 0, 6));
			ExternalToolLayout.Place(table, this.cancellableCheckEdit, 4, 1, 1, new System.Windows.Forms.Padding(0, 0, 0, 2));
			ExternalToolLayout.Place(table, this.pictureEdit1, 4, 2, 1, new System.Windows.Forms.Padding(8, 0, 0, 2));
			ExternalToolLayout.Place(table, this.killExternalOnCancelCheckEdit, 5, 1, 2, new System.Windows.Forms.Padding(0));
			this.pictureEdit1.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top;
			foreach (int row in new[] { 1, 2 })
			{
				table.Rows[row].Style = TablePanelEntityStyle.Absolute;
				table.Rows[row].Height = 0f;
			}
		}

		#endregion

		#endregion InitializeComponent
	}

	#endregion Class Definition
}
