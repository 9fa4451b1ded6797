using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Properties;

namespace SybeNix.Main.Attributes
{
	partial class AttributeEditForm
	{
		readonly (Control Control, Size MinimumSize)[] _attributeButtonMetrics;

		bool _updatingAttributeButtonMetrics;

		protected virtual System.Collections.Generic.IEnumerable<string> GetAttributeCategoryNames()
		{
			return AppHost.MainHost.Current.CurrentProject.AttributeManager.GetAllDistinctAttributeCategoryNames();
		}

		protected virtual AttributeValueDynamicControl CreateAttributeValueControl(SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute attribute)
		{
			return new AttributeValueDynamicControl();
		}

		protected virtual void InitializeAttributeInformation(SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute attribute)
		{
			if (CheckHideInformationTabPage(informationTabPage))
			{
				BindInformationsToPropertyGrid(attribute, propertyGrid1);
			}
		}

		(Control Control, Size MinimumSize)[] ReadAttributeButtonMetrics()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeEditForm));

			return new[]
			{
				(Control: (Control)buttonOK, MinimumSize: (Size)resources.GetObject("buttonOK.Size")),
				(Control: (Control)buttonCancel, MinimumSize: (Size)resources.GetObject("buttonCancel.Size"))
			};
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			UpdateAttributeButtonMinimums();
			base.OnLayout(e);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);

			if (_attributeButtonMetrics != null)
			{
				PerformLayout();
			}
		}

		protected override void OnDpiChanged(DpiChangedEventArgs e)
		{
			base.OnDpiChanged(e);

			if (_attributeButtonMetrics != null)
			{
				PerformLayout();
			}
		}

		void UpdateAttributeButtonMinimums()
		{
			if (_attributeButtonMetrics == null || _updatingAttributeButtonMetrics || IsDisposed || Disposing)
			{
				return;
			}

			_updatingAttributeButtonMetrics = true;

			try
			{
				foreach (var metric in _attributeButtonMetrics)
				{
					var logicalSize = metric.MinimumSize;
					var suggestedSize = LogicalToDeviceUnits(logicalSize);

					if (metric.Control.MinimumSize != suggestedSize)
					{
						metric.Control.MinimumSize = suggestedSize;
					}
				}
			}
			finally
			{
				_updatingAttributeButtonMetrics = false;
			}
		}

		System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		void InitializeComponent()
		{
			contentTablePanel = new TablePanel();
			footerTablePanel = new TablePanel();
			((System.ComponentModel.ISupportInitialize)(contentTablePanel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(footerTablePanel)).BeginInit();
			components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeEditForm));
			buttonCancel = new MySimpleButton();
			buttonOK = new MySimpleButton();
			valueControl = new AttributeValueDynamicControl();
			label11 = new MyLabelControl();
			entailCheckBox = new MyCheckEdit();
			textBoxName = new MyTextEdit();
			label3 = new MyLabelControl();
			label2 = new MyLabelControl();
			xtraTabControl1 = new MyXtraTabControl();
			xtraTabPage1 = new MyXtraTabPage();
			categoryComboBox = new MyComboBoxEdit();
			informationTabPage = new MyXtraTabPage();
			propertyGrid1 = new ExtendedPropertyGridControl();
			barManager = new BarManager(components);
			barDockControlTop = new BarDockControl();
			barDockControlBottom = new BarDockControl();
			barDockControlLeft = new BarDockControl();
			barDockControlRight = new BarDockControl();
			buttonMenuImport = new BarButtonItem();
			buttonMenuLink = new BarButtonItem();
			formBottomPanel1 = new FormBottomPanel();
			((System.ComponentModel.ISupportInitialize)(entailCheckBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(textBoxName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(xtraTabControl1)).BeginInit();
			xtraTabControl1.SuspendLayout();
			xtraTabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(categoryComboBox.Properties)).BeginInit();
			informationTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(barManager)).BeginInit();
			formBottomPanel1.SuspendLayout();
			SuspendLayout();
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
			buttonOK.Click += new EventHandler(buttonOK_Click);
			// 
			// valueControl
			// 
			resources.ApplyResources(valueControl, "valueControl");
			valueControl.Appearance.Font = (Font)resources.GetObject("valueControl.Appearance.Font");
			valueControl.Appearance.Options.UseFont = true;
			valueControl.Name = "valueControl";
			valueControl.ValueChanged += new EventHandler<PromotedAttributeValueChangedEventArgs>(textBoxValue_TextChanged);
			// 
			// label11
			// 
			label11.Appearance.Font = (Font)resources.GetObject("label11.Appearance.Font");
			label11.Appearance.Options.UseFont = true;
			resources.ApplyResources(label11, "label11");
			label11.Name = "label11";
			// 
			// entailCheckBox
			// 
			resources.ApplyResources(entailCheckBox, "entailCheckBox");
			entailCheckBox.Name = "entailCheckBox";
			entailCheckBox.Properties.Appearance.Font = (Font)resources.GetObject("entailCheckBox.Properties.Appearance.Font");
			entailCheckBox.Properties.Appearance.Options.UseFont = true;
			entailCheckBox.Properties.AutoWidth = true;
			entailCheckBox.Properties.Caption = resources.GetString("entailCheckBox.Properties.Caption");
			// 
			// textBoxName
			// 
			resources.ApplyResources(textBoxName, "textBoxName");
			textBoxName.Bold = false;
			textBoxName.Name = "textBoxName";
			textBoxName.Properties.Appearance.Font = (Font)resources.GetObject("textBoxName.Properties.Appearance.Font");
			textBoxName.Properties.Appearance.Options.UseFont = true;
			textBoxName.Properties.NullValuePrompt = resources.GetString("textBoxName.Properties.NullValuePrompt");
			textBoxName.TextChanged += new EventHandler(textBoxName_TextChanged);
			// 
			// label3
			// 
			label3.Appearance.Font = (Font)resources.GetObject("label3.Appearance.Font");
			label3.Appearance.Options.UseFont = true;
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// label2
			// 
			label2.Appearance.Font = (Font)resources.GetObject("label2.Appearance.Font");
			label2.Appearance.Options.UseFont = true;
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// xtraTabControl1
			// 
			xtraTabControl1.AppearancePage.Header.Font = (Font)resources.GetObject("xtraTabControl1.AppearancePage.Header.Font");
			xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
			resources.ApplyResources(xtraTabControl1, "xtraTabControl1");
			xtraTabControl1.Name = "xtraTabControl1";
			xtraTabControl1.SelectedTabPage = xtraTabPage1;
			xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
				xtraTabPage1,
				informationTabPage});
			// 
			// xtraTabPage1
			// 
			xtraTabPage1.Controls.Add(categoryComboBox);
			xtraTabPage1.Controls.Add(valueControl);
			xtraTabPage1.Controls.Add(label11);
			xtraTabPage1.Controls.Add(label2);
			xtraTabPage1.Controls.Add(label3);
			xtraTabPage1.Controls.Add(entailCheckBox);
			xtraTabPage1.Controls.Add(textBoxName);
			xtraTabPage1.Name = "xtraTabPage1";
			resources.ApplyResources(xtraTabPage1, "xtraTabPage1");
			// 
			// categoryComboBox
			// 
			resources.ApplyResources(categoryComboBox, "categoryComboBox");
			categoryComboBox.Name = "categoryComboBox";
			categoryComboBox.Properties.Appearance.Font = (Font)resources.GetObject("categoryComboBox.Properties.Appearance.Font");
			categoryComboBox.Properties.Appearance.Options.UseFont = true;
			categoryComboBox.Properties.Buttons.AddRange(new EditorButton[] {
				new EditorButton((ButtonPredefines)resources.GetObject("categoryComboBox.Properties.Buttons"))});
			categoryComboBox.Properties.DropDownRows = 20;
			categoryComboBox.Properties.NullValuePrompt = resources.GetString("categoryComboBox.Properties.NullValuePrompt");
			categoryComboBox.SelectedIndexChanged += new EventHandler(categoryComboBox_SelectedIndexChanged);
			categoryComboBox.EditValueChanged += new EventHandler(categoryComboBox_TextChanged);
			// 
			// informationTabPage
			// 
			informationTabPage.Controls.Add(propertyGrid1);
			informationTabPage.Name = "informationTabPage";
			resources.ApplyResources(informationTabPage, "informationTabPage");
			// 
			// propertyGrid1
			// 
			propertyGrid1.Appearance.Font = (Font)resources.GetObject("propertyGrid1.Appearance.Font");
			propertyGrid1.Appearance.Options.UseFont = true;
			resources.ApplyResources(propertyGrid1, "propertyGrid1");
			propertyGrid1.Name = "propertyGrid1";
			propertyGrid1.ShowCategories = true;
			// 
			// barManager
			// 
			barManager.DockControls.Add(barDockControlTop);
			barManager.DockControls.Add(barDockControlBottom);
			barManager.DockControls.Add(barDockControlLeft);
			barManager.DockControls.Add(barDockControlRight);
			barManager.Form = this;
			barManager.Items.AddRange(new BarItem[] {
				buttonMenuImport,
				buttonMenuLink});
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
			formBottomPanel1.Controls.Add(buttonCancel);
			formBottomPanel1.Controls.Add(buttonOK);
			resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
			formBottomPanel1.Name = "formBottomPanel1";
			// 
			// AttributeEditForm
			// 
			AcceptButton = buttonOK;
			Appearance.Options.UseFont = true;
			AutoScaleDimensions = new SizeF(7F, 17F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = buttonCancel;
			resources.ApplyResources(this, "$this");
			Controls.Add(xtraTabControl1);
			Controls.Add(formBottomPanel1);
			Controls.Add(barDockControlLeft);
			Controls.Add(barDockControlRight);
			Controls.Add(barDockControlBottom);
			Controls.Add(barDockControlTop);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "AttributeEditForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosing += new FormClosingEventHandler(attributeEditForm_FormClosing);
			Load += new EventHandler(attributeEditForm_Load);
			Shown += new EventHandler(AttributeEditForm_Shown);
			Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
			Padding = Padding.Empty;
			xtraTabControl1.Dock = DockStyle.Fill;
			xtraTabControl1.TabIndex = 0;
			xtraTabPage1.AutoScroll = true;
			xtraTabPage1.Padding = Padding.Empty;
			xtraTabPage1.Controls.Add(contentTablePanel);
			xtraTabPage1.SizeChanged += new EventHandler(AttributePage_SizeChanged);
			// 
			// contentTablePanel
			// 
			contentTablePanel.Name = "contentTablePanel";
			contentTablePanel.SizeChanged += new EventHandler(QueueAttributePageLayout);
			contentTablePanel.Dock = DockStyle.Top;
			contentTablePanel.AutoSize = true;
			contentTablePanel.Padding = new Padding(12);
			contentTablePanel.Margin = Padding.Empty;
			contentTablePanel.TabIndex = 0;
			contentTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 25F));
			contentTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 75F));
			contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
			contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
			contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
			contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
			contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
			contentTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 1F));
			contentTablePanel.Controls.Add(label11);
			contentTablePanel.SetRow(label11, 0);
			contentTablePanel.SetColumn(label11, 0);
			contentTablePanel.SetColumnSpan(label11, 1);
			label11.Dock = DockStyle.Top;
			label11.Margin = new Padding(0, 3, 12, 10);
			label11.MinimumSize = Size.Empty;
			label11.MaximumSize = Size.Empty;
			label11.TabIndex = 0;
			contentTablePanel.Controls.Add(categoryComboBox);
			contentTablePanel.SetRow(categoryComboBox, 0);
			contentTablePanel.SetColumn(categoryComboBox, 1);
			contentTablePanel.SetColumnSpan(categoryComboBox, 1);
			categoryComboBox.Dock = DockStyle.Top;
			categoryComboBox.Margin = new Padding(0, 0, 0, 10);
			categoryComboBox.MinimumSize = Size.Empty;
			categoryComboBox.MaximumSize = Size.Empty;
			categoryComboBox.TabIndex = 1;
			contentTablePanel.Controls.Add(label2);
			contentTablePanel.SetRow(label2, 1);
			contentTablePanel.SetColumn(label2, 0);
			contentTablePanel.SetColumnSpan(label2, 1);
			label2.Dock = DockStyle.Top;
			label2.Margin = new Padding(0, 3, 12, 10);
			label2.MinimumSize = Size.Empty;
			label2.MaximumSize = Size.Empty;
			label2.TabIndex = 2;
			contentTablePanel.Controls.Add(textBoxName);
			contentTablePanel.SetRow(textBoxName, 1);
			contentTablePanel.SetColumn(textBoxName, 1);
			contentTablePanel.SetColumnSpan(textBoxName, 1);
			textBoxName.Dock = DockStyle.Top;
			textBoxName.Margin = new Padding(0, 0, 0, 10);
			textBoxName.MinimumSize = Size.Empty;
			textBoxName.MaximumSize = Size.Empty;
			textBoxName.TabIndex = 3;
			contentTablePanel.Controls.Add(label3);
			contentTablePanel.SetRow(label3, 2);
			contentTablePanel.SetColumn(label3, 0);
			contentTablePanel.SetColumnSpan(label3, 2);
			label3.Dock = DockStyle.Top;
			label3.Margin = new Padding(0, 0, 0, 4);
			label3.MinimumSize = Size.Empty;
			label3.MaximumSize = Size.Empty;
			label3.TabIndex = 4;
			contentTablePanel.Controls.Add(valueControl);
			contentTablePanel.SetRow(valueControl, 3);
			contentTablePanel.SetColumn(valueControl, 0);
			contentTablePanel.SetColumnSpan(valueControl, 2);
			valueControl.Dock = DockStyle.Top;
			valueControl.Margin = new Padding(0, 0, 0, 12);
			valueControl.MinimumSize = Size.Empty;
			valueControl.MaximumSize = Size.Empty;
			valueControl.TabIndex = 5;
			contentTablePanel.Controls.Add(entailCheckBox);
			contentTablePanel.SetRow(entailCheckBox, 4);
			contentTablePanel.SetColumn(entailCheckBox, 0);
			contentTablePanel.SetColumnSpan(entailCheckBox, 2);
			entailCheckBox.Dock = DockStyle.Top;
			entailCheckBox.Margin = new Padding(0);
			entailCheckBox.MinimumSize = Size.Empty;
			entailCheckBox.MaximumSize = Size.Empty;
			entailCheckBox.TabIndex = 6;
			label11.AutoSizeMode = LabelAutoSizeMode.Vertical;
			label11.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
			label2.AutoSizeMode = LabelAutoSizeMode.Vertical;
			label2.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
			label3.AutoSizeMode = LabelAutoSizeMode.Vertical;
			label3.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
			categoryComboBox.Properties.AutoHeight = true;
			textBoxName.Properties.AutoHeight = true;
			entailCheckBox.Properties.AutoWidth = false;
			entailCheckBox.AutoSizeInLayoutControl = true;
			entailCheckBox.Properties.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
			entailCheckBox.Properties.GlyphVerticalAlignment = VertAlignment.Top;
			propertyGrid1.Dock = DockStyle.Fill;
			formBottomPanel1.Dock = DockStyle.Bottom;
			formBottomPanel1.AutoSize = true;
			formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			formBottomPanel1.Padding = new Padding(12);
			formBottomPanel1.TabIndex = 1;
			formBottomPanel1.Controls.Add(footerTablePanel);
			// 
			// footerTablePanel
			// 
			footerTablePanel.Name = "footerTablePanel";
			footerTablePanel.Dock = DockStyle.Top;
			footerTablePanel.AutoSize = true;
			footerTablePanel.Padding = Padding.Empty;
			footerTablePanel.TabIndex = 0;
			footerTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
			footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
			footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
			footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
			footerTablePanel.Controls.Add(buttonOK);
			footerTablePanel.SetRow(buttonOK, 0);
			footerTablePanel.SetColumn(buttonOK, 1);
			buttonOK.Dock = DockStyle.Fill;
			buttonOK.AutoSize = true;
			buttonOK.Margin = new Padding(3);
			buttonOK.MinimumSize = (Size)resources.GetObject("buttonOK.Size");
			buttonOK.MaximumSize = Size.Empty;
			buttonOK.TabIndex = 0;
			footerTablePanel.Controls.Add(buttonCancel);
			footerTablePanel.SetRow(buttonCancel, 0);
			footerTablePanel.SetColumn(buttonCancel, 2);
			buttonCancel.Dock = DockStyle.Fill;
			buttonCancel.AutoSize = true;
			buttonCancel.Margin = new Padding(3);
			buttonCancel.MinimumSize = (Size)resources.GetObject("buttonCancel.Size");
			buttonCancel.MaximumSize = Size.Empty;
			buttonCancel.TabIndex = 1;
			MinimumSize = new Size(640, 500);
			ClientSize = new Size(760, 560);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			((System.ComponentModel.ISupportInitialize)(contentTablePanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(footerTablePanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(entailCheckBox.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(textBoxName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(xtraTabControl1)).EndInit();
			xtraTabControl1.ResumeLayout(false);
			xtraTabPage1.ResumeLayout(false);
			xtraTabPage1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(categoryComboBox.Properties)).EndInit();
			informationTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(barManager)).EndInit();
			formBottomPanel1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		MySimpleButton buttonCancel;
		MySimpleButton buttonOK;
		MyCheckEdit entailCheckBox;
		MyTextEdit textBoxName;
		MyLabelControl label3;
		MyLabelControl label2;
		MyLabelControl label11;
		AttributeValueDynamicControl valueControl;
		MyXtraTabControl xtraTabControl1;
		MyXtraTabPage xtraTabPage1;
		MyXtraTabPage informationTabPage;
		MyComboBoxEdit categoryComboBox;
		ExtendedPropertyGridControl propertyGrid1;
		BarManager barManager;
		BarDockControl barDockControlTop;
		BarDockControl barDockControlBottom;
		BarDockControl barDockControlLeft;
		BarDockControl barDockControlRight;
		BarButtonItem buttonMenuImport;
		BarButtonItem buttonMenuLink;
		FormBottomPanel formBottomPanel1;
		TablePanel contentTablePanel;
		TablePanel footerTablePanel;
	}
}
