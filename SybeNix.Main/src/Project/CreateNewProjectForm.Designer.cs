using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;

namespace SybeNix.Main.Project;

partial class CreateNewProjectForm
{
	/// <summary>
	///  Required designer variable.
	/// </summary>
	private IContainer components = null;

	/// <summary>
	///  Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose( bool disposing )
	{
		if( disposing && ( components != null ) )
		{
			components.Dispose();
		}
		base.Dispose( disposing );
	}

	#region Windows Form Designer generated code

	/// <summary>
	///  Required method for Designer support - do not modify
	///  the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateNewProjectForm));
			nameTextBox = new MyTextEdit();
			label1 = new MyLabelControl();
			buttonOK = new MySimpleButton();
			buttonCancel = new MySimpleButton();
			panelControl1 = new TablePanel();
			checkEditFillWithExampleValues = new MyCheckEdit();
			components = new System.ComponentModel.Container();
			barManager = new BarManager(components);
			barDockControlTop = new BarDockControl();
			barDockControlBottom = new BarDockControl();
			barDockControlLeft = new BarDockControl();
			barDockControlRight = new BarDockControl();
			buttonMenuImport = new BarButtonItem();
			buttonMenuLink = new BarButtonItem();
			formBottomPanel1 = new FormBottomPanel();
			((System.ComponentModel.ISupportInitialize)(nameTextBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
			panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(checkEditFillWithExampleValues.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
			formBottomPanel1.SuspendLayout();
			footerTablePanel = new TablePanel();
			((System.ComponentModel.ISupportInitialize)footerTablePanel).BeginInit();
			SuspendLayout();
			// 
			// nameTextBox
			// 
			resources.ApplyResources(nameTextBox, "nameTextBox");
			nameTextBox.Bold = false;
			nameTextBox.Name = "nameTextBox";
			nameTextBox.Properties.Appearance.Font = (Font)resources.GetObject("nameTextBox.Properties.Appearance.Font");
			nameTextBox.Properties.Appearance.Options.UseFont = true;
			nameTextBox.Properties.AutoHeight = (bool)resources.GetObject("nameTextBox.Properties.AutoHeight");
			nameTextBox.Properties.Mask.EditMask = resources.GetString("nameTextBox.Properties.Mask.EditMask");
			nameTextBox.Properties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("nameTextBox.Properties.Mask.IgnoreMaskBlank");
			nameTextBox.Properties.Mask.SaveLiteral = (bool)resources.GetObject("nameTextBox.Properties.Mask.SaveLiteral");
			nameTextBox.Properties.Mask.ShowPlaceHolders = (bool)resources.GetObject("nameTextBox.Properties.Mask.ShowPlaceHolders");
			nameTextBox.Properties.MaxLength = 100;
			nameTextBox.Properties.NullValuePrompt = resources.GetString("nameTextBox.Properties.NullValuePrompt");
			nameTextBox.TextChanged += new System.EventHandler(nameTextBox_TextChanged);
			// 
			// label1
			// 
			label1.Appearance.Font = (Font)resources.GetObject("label1.Appearance.Font");
			label1.Appearance.Options.UseFont = true;
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// buttonOK
			// 
			resources.ApplyResources(buttonOK, "buttonOK");
			buttonOK.Appearance.Font = (Font)resources.GetObject("buttonOK.Appearance.Font");
			buttonOK.Appearance.Options.UseFont = true;
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Name = "buttonOK";
			buttonOK.WantDrawFocusRectangle = true;
			buttonOK.Click += new System.EventHandler(buttonOK_Click);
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
			// panelControl1
			// 
			panelControl1.Appearance.BackColor = (Color)resources.GetObject("panelControl1.Appearance.BackColor");
			panelControl1.Appearance.Options.UseBackColor = true;
			resources.ApplyResources(panelControl1, "panelControl1");
			panelControl1.Name = "panelControl1";
			// 
			// panelControl1.Columns
			// 
			panelControl1.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
			// 
			// panelControl1.Rows
			// 
			panelControl1.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
			panelControl1.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
			panelControl1.Controls.Add(label1);
			panelControl1.SetRow(label1, 0);
			panelControl1.SetColumn(label1, 0);
			label1.Dock = DockStyle.Top;
			label1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			label1.MinimumSize = new Size(0, 0);
			label1.MaximumSize = new Size(0, 0);
			label1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			label1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			panelControl1.Controls.Add(nameTextBox);
			panelControl1.SetRow(nameTextBox, 1);
			panelControl1.SetColumn(nameTextBox, 0);
			nameTextBox.Dock = DockStyle.Top;
			nameTextBox.Margin = System.Windows.Forms.Padding.Empty;
			nameTextBox.MinimumSize = new Size(0, 0);
			nameTextBox.MaximumSize = new Size(0, 0);
			nameTextBox.Properties.AutoHeight = true;
			panelControl1.AutoSize = true;
			panelControl1.Dock = DockStyle.Top;
			panelControl1.Padding = new System.Windows.Forms.Padding(12, 12, 12, 16);
			// 
			// checkEditFillWithExampleValues
			// 
			resources.ApplyResources(checkEditFillWithExampleValues, "checkEditFillWithExampleValues");
			checkEditFillWithExampleValues.Name = "checkEditFillWithExampleValues";
			checkEditFillWithExampleValues.Properties.Appearance.Font = (Font)resources.GetObject("checkEditFillWithExampleValues.Properties.Appearance.Font");
			checkEditFillWithExampleValues.Properties.Appearance.Options.UseFont = true;
			checkEditFillWithExampleValues.Properties.AutoWidth = true;
			checkEditFillWithExampleValues.Properties.Caption = resources.GetString("checkEditFillWithExampleValues.Properties.Caption");
			// 
			// formBottomPanel1
			// 
			resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
			formBottomPanel1.Name = "formBottomPanel1";
			// 
			// footerTablePanel
			// 
			formBottomPanel1.Controls.Add(footerTablePanel);
			formBottomPanel1.AutoSize = true;
			formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			formBottomPanel1.Padding = new System.Windows.Forms.Padding(12, 15, 12, 15);
			footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
			footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
			footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
			footerTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
			footerTablePanel.Controls.Add(checkEditFillWithExampleValues);
			footerTablePanel.SetRow(checkEditFillWithExampleValues, 0);
			footerTablePanel.SetColumn(checkEditFillWithExampleValues, 0);
			checkEditFillWithExampleValues.Dock = DockStyle.Fill;
			checkEditFillWithExampleValues.Margin = new System.Windows.Forms.Padding(0, 4, 12, 0);
			checkEditFillWithExampleValues.MinimumSize = new Size(0, 0);
			checkEditFillWithExampleValues.MaximumSize = new Size(0, 0);
			checkEditFillWithExampleValues.AutoSize = true;
			footerTablePanel.Controls.Add(buttonOK);
			footerTablePanel.SetRow(buttonOK, 0);
			footerTablePanel.SetColumn(buttonOK, 1);
			buttonOK.Dock = DockStyle.Fill;
			buttonOK.Margin = new System.Windows.Forms.Padding(0, 0, 6, 0);
			buttonOK.TabIndex = 0;
			footerTablePanel.Controls.Add(buttonCancel);
			footerTablePanel.SetRow(buttonCancel, 0);
			footerTablePanel.SetColumn(buttonCancel, 2);
			buttonCancel.Dock = DockStyle.Fill;
			buttonCancel.Margin = System.Windows.Forms.Padding.Empty;
			buttonCancel.TabIndex = 1;
			footerTablePanel.Appearance.BackColor = Color.Transparent;
			footerTablePanel.Appearance.Options.UseBackColor = true;
			footerTablePanel.AutoSize = true;
			footerTablePanel.Dock = DockStyle.Top;
			footerTablePanel.Margin = System.Windows.Forms.Padding.Empty;
			footerTablePanel.Padding = System.Windows.Forms.Padding.Empty;
			footerTablePanel.Name = "footerTablePanel";
			((System.ComponentModel.ISupportInitialize)footerTablePanel).EndInit();
			// 
			// barManager
			// 
			barManager.DockControls.Add(barDockControlTop);
			barManager.DockControls.Add(barDockControlBottom);
			barManager.DockControls.Add(barDockControlLeft);
			barManager.DockControls.Add(barDockControlRight);
			barManager.Form = this;
			barManager.Items.AddRange(new BarItem[] { buttonMenuImport, buttonMenuLink });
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
			// CreateNewProjectForm
			// 
			AcceptButton = buttonOK;
			Appearance.Options.UseFont = true;
			AutoScaleDimensions = new SizeF(7F, 17F);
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
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CreateNewProjectForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosing += new FormClosingEventHandler(createNewProjectForm_FormClosing);
			Load += new System.EventHandler(createNewProjectForm_Load);
			Shown += new System.EventHandler(CreateNewProjectForm_Shown);
			((System.ComponentModel.ISupportInitialize)(nameTextBox.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
			panelControl1.ResumeLayout(false);
			panelControl1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(checkEditFillWithExampleValues.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)barManager).EndInit();
			formBottomPanel1.ResumeLayout(false);
			formBottomPanel1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
			PerformLayout();
	}

	#endregion

	private MyTextEdit nameTextBox;
	private MyLabelControl label1;
	private MySimpleButton buttonOK;
	private MySimpleButton buttonCancel;
	private TablePanel panelControl1;
	private MyCheckEdit checkEditFillWithExampleValues;
	private BarManager barManager;
	private BarDockControl barDockControlTop;
	private BarDockControl barDockControlBottom;
	private BarDockControl barDockControlLeft;
	private BarDockControl barDockControlRight;
	private BarButtonItem buttonMenuImport;
	private BarButtonItem buttonMenuLink;
	private TablePanel footerTablePanel;
	private FormBottomPanel formBottomPanel1;
}
