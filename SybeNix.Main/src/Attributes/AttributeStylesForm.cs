/*
 * Hosts a two-tab dialog: one tab holds the attribute style list, the other the default-style
 * editor, with an OK button that also serves as the cancel button. On load it restores the saved
 * window state, fills the lists and pushes the edited item into both controls. On closing it
 * writes the controls back before saving the window state. Each new, edit or delete in the style
 * list runs a store, refill, fill cycle so dependent drop-downs match. On every layout the OK
 * button's minimum size is rescaled from its resource size to the current DPI.
 */
using DevExpress.Utils.Layout;

namespace SybeNix.Main.Attributes;


public class AttributeStylesForm:Helper.Base.ExtendedFormBase
{
	private System.ComponentModel.IContainer components;
	private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
	private SybeNix.Main.Attributes.AttributeStylesControl attributeStylesControl1;
	private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1;
	private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
	private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage2;
	private DevExpress.XtraBars.BarManager barManager;
	private DevExpress.XtraBars.BarDockControl barDockControlTop;
	private DevExpress.XtraBars.BarDockControl barDockControlBottom;
	private DevExpress.XtraBars.BarDockControl barDockControlLeft;
	private DevExpress.XtraBars.BarDockControl barDockControlRight;
	private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
	private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
	private SybeNix.Main.Attributes.AttributeDefaultStylesEditUserControl attributeDefaultStylesEditUserControl1;
	private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
	private DevExpress.Utils.Layout.TablePanel footerTablePanel;

	/// <summary>
	/// Each control paired with its unscaled minimum size. It stays null while InitializeComponent
	/// runs, so layout and font callbacks during construction skip the scaling.
	/// </summary>
	private readonly (System.Windows.Forms.Control Control, System.Drawing.Size LogicalMinimumSize)[]	_attributeButtonMetrics;
	/// <summary>
	/// Re-entrancy guard, because setting MinimumSize can raise another layout pass and so another
	/// OnLayout call.
	/// </summary>
	private bool																						_updatingAttributeButtonMetrics;

	public AttributeStylesForm()
	{
		InitializeComponent();
		// Must run after InitializeComponent, since it reads buttonOK. The following PerformLayout
		// applies the first scaled minimum.
		_attributeButtonMetrics=ReadAttributeButtonMetrics();
		PerformLayout();
		// On first show, focus moves to the first tab stop inside the style list rather than the
		// tab header.
		Shown+=(_, _)=>attributeStylesControl1.SelectNextControl(null, true, true, true, false);
	}

	protected override void FillItemToControls()
	{
		base.FillItemToControls();
		attributeDefaultStylesEditUserControl1.Fill();
	}

	protected override void FillControlsToItem()
	{
		base.FillControlsToItem();
		attributeDefaultStylesEditUserControl1.Store();
	}

	private void attributeStylesForm_Load(object sender, System.EventArgs e)
	{
		if(ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
		{
			return;
		}

		// Window state is restored before the lists are filled and the item is copied into the
		// controls.
		Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(this);
		CenterToParent();
		InitiallyFillLists();
		FillItemToControls();
		UpdateUI();
	}

	private void attributeStylesForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
	{
		// Edits are stored before the window state is saved, so closing by any route keeps them.
		FillControlsToItem();
		Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(this);
	}

	/// <summary>
	/// Current edits are stored first; otherwise refilling the lists and re-filling the controls
	/// would discard them.
	/// </summary>
	private void refillDropDowns()
	{
		FillControlsToItem();
		InitiallyFillLists();
		FillItemToControls();
	}

	private void attributeStylesControl1_AfterNew(object sender, System.EventArgs e)
	{
		refillDropDowns();
	}

	private void attributeStylesControl1_AfterEdit(object sender, System.EventArgs e)
	{
		refillDropDowns();
	}

	private void attributeStylesControl1_AfterDelete(object sender, System.EventArgs e)
	{
		refillDropDowns();
	}

	protected override void Dispose(bool disposing)
	{
		if(disposing&&components!=null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Vom Designer generierter Code

	private void InitializeComponent()
	{
		this.components=new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof(SybeNix.Main.Attributes.AttributeStylesForm));
		buttonOK=new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
		attributeStylesControl1=new SybeNix.Main.Attributes.AttributeStylesControl();
		xtraTabControl1=new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
		xtraTabPage1=new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
		xtraTabPage2=new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
		attributeDefaultStylesEditUserControl1=new SybeNix.Main.Attributes.AttributeDefaultStylesEditUserControl();
		barManager=new DevExpress.XtraBars.BarManager(this.components);
		barDockControlTop=new DevExpress.XtraBars.BarDockControl();
		barDockControlBottom=new DevExpress.XtraBars.BarDockControl();
		barDockControlLeft=new DevExpress.XtraBars.BarDockControl();
		barDockControlRight=new DevExpress.XtraBars.BarDockControl();
		buttonMenuImport=new DevExpress.XtraBars.BarButtonItem();
		buttonMenuLink=new DevExpress.XtraBars.BarButtonItem();
		formBottomPanel1=new ExtendedControlsLibrary.Specialized.FormBottomPanel();
		((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
		this.xtraTabControl1.SuspendLayout();
		this.xtraTabPage1.SuspendLayout();
		this.xtraTabPage2.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
		this.formBottomPanel1.SuspendLayout();
		footerTablePanel=new DevExpress.Utils.Layout.TablePanel();
		((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
		this.SuspendLayout();
		//
		// buttonOK
		//
		resources.ApplyResources(this.buttonOK, "buttonOK");
		this.buttonOK.Appearance.Font=((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
		this.buttonOK.Appearance.FontSizeDelta=((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
		this.buttonOK.Appearance.FontStyleDelta=((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
		this.buttonOK.Appearance.GradientMode=((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
		this.buttonOK.Appearance.Image=((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
		this.buttonOK.Appearance.Options.UseFont=true;
		this.buttonOK.DialogResult=System.Windows.Forms.DialogResult.OK;
		((DevExpress.Utils.ImageCollectionImageOptions)(this.buttonOK.ImageOptions)).ImageIndex=((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(this.buttonOK.ImageOptions)).SvgImage=((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
		this.buttonOK.Name="buttonOK";
		this.buttonOK.WantDrawFocusRectangle=true;
		//
		// attributeStylesControl1
		//
		resources.ApplyResources(this.attributeStylesControl1, "attributeStylesControl1");
		this.attributeStylesControl1.Appearance.Font=((System.Drawing.Font)(resources.GetObject("attributeStylesControl1.Appearance.Font")));
		this.attributeStylesControl1.Appearance.FontSizeDelta=((int)(resources.GetObject("attributeStylesControl1.Appearance.FontSizeDelta")));
		this.attributeStylesControl1.Appearance.FontStyleDelta=((System.Drawing.FontStyle)(resources.GetObject("attributeStylesControl1.Appearance.FontStyleDelta")));
		this.attributeStylesControl1.Appearance.GradientMode=((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("attributeStylesControl1.Appearance.GradientMode")));
		this.attributeStylesControl1.Appearance.Image=((System.Drawing.Image)(resources.GetObject("attributeStylesControl1.Appearance.Image")));
		this.attributeStylesControl1.Appearance.Options.UseFont=true;
		this.attributeStylesControl1.Name="attributeStylesControl1";
		this.attributeStylesControl1.AfterNew+=new System.EventHandler(this.attributeStylesControl1_AfterNew);
		this.attributeStylesControl1.AfterDelete+=new System.EventHandler(this.attributeStylesControl1_AfterDelete);
		this.attributeStylesControl1.AfterEdit+=new System.EventHandler(this.attributeStylesControl1_AfterEdit);
		//
		// xtraTabControl1
		//
		resources.ApplyResources(this.xtraTabControl1, "xtraTabControl1");
		this.xtraTabControl1.AppearancePage.Header.Font=((System.Drawing.Font)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Font")));
		this.xtraTabControl1.AppearancePage.Header.FontSizeDelta=((int)(resources.GetObject("xtraTabControl1.AppearancePage.Header.FontSizeDelta")));
		this.xtraTabControl1.AppearancePage.Header.FontStyleDelta=((System.Drawing.FontStyle)(resources.GetObject("xtraTabControl1.AppearancePage.Header.FontStyleDelta")));
		this.xtraTabControl1.AppearancePage.Header.GradientMode=((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("xtraTabControl1.AppearancePage.Header.GradientMode")));
		this.xtraTabControl1.AppearancePage.Header.Image=((System.Drawing.Image)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Image")));
		this.xtraTabControl1.AppearancePage.Header.Options.UseFont=true;
		this.xtraTabControl1.Name="xtraTabControl1";
		this.xtraTabControl1.SelectedTabPage=this.xtraTabPage1;
		this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { this.xtraTabPage1, this.xtraTabPage2 });
		//
		// xtraTabPage1
		//
		resources.ApplyResources(this.xtraTabPage1, "xtraTabPage1");
		this.xtraTabPage1.Controls.Add(this.attributeStylesControl1);
		this.xtraTabPage1.Name="xtraTabPage1";
		//
		// xtraTabPage2
		//
		resources.ApplyResources(this.xtraTabPage2, "xtraTabPage2");
		this.xtraTabPage2.Controls.Add(this.attributeDefaultStylesEditUserControl1);
		this.xtraTabPage2.Name="xtraTabPage2";
		//
		// attributeDefaultStylesEditUserControl1
		//
		resources.ApplyResources(this.attributeDefaultStylesEditUserControl1, "attributeDefaultStylesEditUserControl1");
		this.attributeDefaultStylesEditUserControl1.Appearance.Font=((System.Drawing.Font)(resources.GetObject("attributeDefaultStylesEditUserControl1.Appearance.Font")));
		this.attributeDefaultStylesEditUserControl1.Appearance.FontSizeDelta=((int)(resources.GetObject("attributeDefaultStylesEditUserControl1.Appearance.FontSizeDelta")));
		this.attributeDefaultStylesEditUserControl1.Appearance.FontStyleDelta=((System.Drawing.FontStyle)(resources.GetObject("attributeDefaultStylesEditUserControl1.Appearance.FontStyleDelta")));
		this.attributeDefaultStylesEditUserControl1.Appearance.GradientMode=((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("attributeDefaultStylesEditUserControl1.Appearance.GradientMode")));
		this.attributeDefaultStylesEditUserControl1.Appearance.Image=((System.Drawing.Image)(resources.GetObject("attributeDefaultStylesEditUserControl1.Appearance.Image")));
		this.attributeDefaultStylesEditUserControl1.Appearance.Options.UseFont=true;
		this.attributeDefaultStylesEditUserControl1.Name="attributeDefaultStylesEditUserControl1";
		//
		// barManager
		//
		this.barManager.DockControls.Add(this.barDockControlTop);
		this.barManager.DockControls.Add(this.barDockControlBottom);
		this.barManager.DockControls.Add(this.barDockControlLeft);
		this.barManager.DockControls.Add(this.barDockControlRight);
		this.barManager.Form=this;
		this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { this.buttonMenuImport, this.buttonMenuLink });
		this.barManager.MaxItemId=2;
		//
		// barDockControlTop
		//
		resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
		this.barDockControlTop.Appearance.FontSizeDelta=((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
		this.barDockControlTop.Appearance.FontStyleDelta=((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
		this.barDockControlTop.Appearance.GradientMode=((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
		this.barDockControlTop.Appearance.Image=((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
		this.barDockControlTop.CausesValidation=false;
		this.barDockControlTop.Manager=this.barManager;
		//
		// barDockControlBottom
		//
		resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
		this.barDockControlBottom.Appearance.FontSizeDelta=((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
		this.barDockControlBottom.Appearance.FontStyleDelta=((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
		this.barDockControlBottom.Appearance.GradientMode=((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
		this.barDockControlBottom.Appearance.Image=((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
		this.barDockControlBottom.CausesValidation=false;
		this.barDockControlBottom.Manager=this.barManager;
		//
		// barDockControlLeft
		//
		resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
		this.barDockControlLeft.Appearance.FontSizeDelta=((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
		this.barDockControlLeft.Appearance.FontStyleDelta=((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
		this.barDockControlLeft.Appearance.GradientMode=((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
		this.barDockControlLeft.Appearance.Image=((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
		this.barDockControlLeft.CausesValidation=false;
		this.barDockControlLeft.Manager=this.barManager;
		//
		// barDockControlRight
		//
		resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
		this.barDockControlRight.Appearance.FontSizeDelta=((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
		this.barDockControlRight.Appearance.FontStyleDelta=((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
		this.barDockControlRight.Appearance.GradientMode=((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
		this.barDockControlRight.Appearance.Image=((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
		this.barDockControlRight.CausesValidation=false;
		this.barDockControlRight.Manager=this.barManager;
		//
		// buttonMenuImport
		//
		resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
		this.buttonMenuImport.Id=0;
		((DevExpress.Utils.ImageCollectionImageOptions)(this.buttonMenuImport.ImageOptions)).ImageIndex=((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(this.buttonMenuImport.ImageOptions)).SvgImage=((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
		this.buttonMenuImport.Name="buttonMenuImport";
		//
		// buttonMenuLink
		//
		resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
		this.buttonMenuLink.Id=1;
		((DevExpress.Utils.ImageCollectionImageOptions)(this.buttonMenuLink.ImageOptions)).ImageIndex=((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
		((DevExpress.Utils.ImageOptions)(this.buttonMenuLink.ImageOptions)).SvgImage=((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
		this.buttonMenuLink.Name="buttonMenuLink";
		//
		// formBottomPanel1
		//
		resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
		this.formBottomPanel1.Controls.Add(this.buttonOK);
		this.formBottomPanel1.Name="formBottomPanel1";
		//
		// AttributeStylesForm
		//
		this.AcceptButton=this.buttonOK;
		resources.ApplyResources(this, "$this");
		this.Appearance.FontSizeDelta=((int)(resources.GetObject("AttributeStylesForm.Appearance.FontSizeDelta")));
		this.Appearance.FontStyleDelta=((System.Drawing.FontStyle)(resources.GetObject("AttributeStylesForm.Appearance.FontStyleDelta")));
		this.Appearance.GradientMode=((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("AttributeStylesForm.Appearance.GradientMode")));
		this.Appearance.Image=((System.Drawing.Image)(resources.GetObject("AttributeStylesForm.Appearance.Image")));
		this.Appearance.Options.UseFont=true;
		this.AutoScaleDimensions=new System.Drawing.SizeF(7F, 17F);
		this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton=this.buttonOK;
		this.Controls.Add(this.xtraTabControl1);
		this.Controls.Add(this.formBottomPanel1);
		this.Controls.Add(this.barDockControlLeft);
		this.Controls.Add(this.barDockControlRight);
		this.Controls.Add(this.barDockControlBottom);
		this.Controls.Add(this.barDockControlTop);
		this.MaximizeBox=false;
		this.MinimizeBox=false;
		this.Name="AttributeStylesForm";
		this.ShowIcon=false;
		this.ShowInTaskbar=false;
		this.FormClosing+=new System.Windows.Forms.FormClosingEventHandler(this.attributeStylesForm_FormClosing);
		this.Load+=new System.EventHandler(this.attributeStylesForm_Load);
		//
		// xtraTabControl1
		//
		this.xtraTabControl1.Dock=System.Windows.Forms.DockStyle.Fill;
		this.xtraTabControl1.TabIndex=0;
		//
		// xtraTabPage1
		//
		this.xtraTabPage1.Padding=new System.Windows.Forms.Padding(0);
		//
		// xtraTabPage2
		//
		this.xtraTabPage2.Padding=new System.Windows.Forms.Padding(0);
		//
		// attributeStylesControl1
		//
		this.attributeStylesControl1.Dock=System.Windows.Forms.DockStyle.Fill;
		//
		// attributeDefaultStylesEditUserControl1
		//
		this.attributeDefaultStylesEditUserControl1.Dock=System.Windows.Forms.DockStyle.Fill;
		//
		// formBottomPanel1
		//
		this.formBottomPanel1.Dock=System.Windows.Forms.DockStyle.Bottom;
		this.formBottomPanel1.AutoSize=true;
		this.formBottomPanel1.AutoSizeMode=System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this.formBottomPanel1.Padding=new System.Windows.Forms.Padding(12);
		this.formBottomPanel1.TabIndex=1;
		this.formBottomPanel1.Controls.Add(this.footerTablePanel);
		//
		// footerTablePanel
		//
		this.footerTablePanel.Name="footerTablePanel";
		this.footerTablePanel.Dock=System.Windows.Forms.DockStyle.Top;
		this.footerTablePanel.AutoSize=true;
		this.footerTablePanel.Padding=System.Windows.Forms.Padding.Empty;
		this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 100F));
		this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
		this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F));
		this.footerTablePanel.Controls.Add(this.buttonOK);
		this.footerTablePanel.SetRow(this.buttonOK, 0);
		this.footerTablePanel.SetColumn(this.buttonOK, 1);
		//
		// buttonOK
		//
		this.buttonOK.AutoSize=true;
		this.buttonOK.Dock=System.Windows.Forms.DockStyle.Fill;
		this.buttonOK.MinimumSize=((System.Drawing.Size)(resources.GetObject("buttonOK.Size")));
		this.buttonOK.MaximumSize=System.Drawing.Size.Empty;
		this.buttonOK.Margin=new System.Windows.Forms.Padding(3);
		//
		// AttributeStylesForm
		//
		MinimumSize=new System.Drawing.Size(640, 500);
		ClientSize=new System.Drawing.Size(800, 620);
		AcceptButton=buttonOK;
		CancelButton=buttonOK;
		((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
		this.xtraTabControl1.ResumeLayout(false);
		this.xtraTabPage1.ResumeLayout(false);
		this.xtraTabPage2.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
		this.formBottomPanel1.ResumeLayout(false);
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private (System.Windows.Forms.Control Control, System.Drawing.Size LogicalMinimumSize)[] ReadAttributeButtonMetrics()
	{
		System.ComponentModel.ComponentResourceManager resources=new(typeof(SybeNix.Main.Attributes.AttributeStylesForm));

		return(
		[
			(buttonOK, (System.Drawing.Size)resources.GetObject("buttonOK.Size")),
		]);
	}

	protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
	{
		UpdateAttributeButtonMinimums();

		base.OnLayout(e);
	}

	protected override void OnFontChanged(System.EventArgs e)
	{
		base.OnFontChanged(e);

		if(_attributeButtonMetrics!=null)
		{
			PerformLayout();
		}
	}

	protected override void OnDpiChanged(System.Windows.Forms.DpiChangedEventArgs e)
	{
		base.OnDpiChanged(e);

		if(_attributeButtonMetrics!=null)
		{
			PerformLayout();
		}
	}

	private void UpdateAttributeButtonMinimums()
	{
		if(_attributeButtonMetrics==null||_updatingAttributeButtonMetrics||IsDisposed||Disposing)
		{
			return;
		}

		_updatingAttributeButtonMetrics=true;
		try
		{
			foreach((System.Windows.Forms.Control control,System.Drawing.Size logicalMinimumSize) in _attributeButtonMetrics)
			{
				// Scales by the form's DPI, e.g. a logical 80×24 at 144 DPI (150%) becomes 120×36.
				System.Drawing.Size deviceMinimumSize=LogicalToDeviceUnits(logicalMinimumSize);

				// Assigning only on change avoids a needless extra layout pass.
				if(control.MinimumSize!=deviceMinimumSize)
				{
					control.MinimumSize=deviceMinimumSize;
				}
			}
		}
		finally
		{
			_updatingAttributeButtonMetrics=false;
		}
	}

  #endregion
}
