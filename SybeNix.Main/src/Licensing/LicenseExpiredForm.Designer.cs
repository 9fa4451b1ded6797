using System;
using DevExpress.Utils.Layout;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using System.Drawing;
using System.Windows.Forms;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.Licensing;

public class LicenseExpiredForm : ExtendedFormBase
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private DevExpress.Utils.Layout.TablePanel panel3;
    private MySimpleButton buttonBuyNow;
    private MySimpleButton buttonEnterLicense;
    private MyLargeLabelControl labelMessage;
    private MySimpleButton buttonQuit;
    private DevExpress.Utils.Layout.TablePanel footerTablePanel;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    private string _messageFormat;

    public LicenseExpiredForm()
    {
        InitializeComponent();
        ApplyOriginalLayout();
    }

    public void Initialize(DateTime licenseExipredAt)
    {
        if (_messageFormat == null)
        {
            _messageFormat = labelMessage.Text;
        }
        labelMessage.Text = string.Format(_messageFormat, licenseExipredAt.ToString("d"));
    }

    private void buttonEnterLicense_Click(object sender, System.EventArgs e)
    {
        using (var form = new LicenseForm())
        {
            form.Initialize(true);
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                if (LicensingManager.Current.IsValidLicense())
                {
                    DialogResult = DialogResult.OK;
                    return;
                }
                var licenseExpiryDate = LicensingManager.Current.GetExpirationDate();
                if (licenseExpiryDate != null)
                {
                    Initialize(licenseExpiryDate.Value);
                    UpdateUI();
                }
            }
        }
    }

    private void buttonBuyNow_Click(object sender, System.EventArgs e)
    {
        MainHost.Current.ExecuteOnlineCommand("BuyLicenseInOnlineShop");
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseExpiredForm));
        panel3 = new DevExpress.Utils.Layout.TablePanel();
        labelMessage = new MyLargeLabelControl();
        buttonQuit = new MySimpleButton();
        buttonBuyNow = new MySimpleButton();
        buttonEnterLicense = new MySimpleButton();
        formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        ((System.ComponentModel.ISupportInitialize)panel3).BeginInit();
        panel3.SuspendLayout();
        formBottomPanel1.SuspendLayout();
        footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
        ((System.ComponentModel.ISupportInitialize)footerTablePanel).BeginInit();

        SuspendLayout();
        // 
        // panel3
        // 
        panel3.Appearance.BackColor = System.Drawing.Color.Transparent;
        panel3.Appearance.Options.UseBackColor = true;
        resources.ApplyResources(panel3, "panel3");
        panel3.Name = "panel3";
        // 
        // labelMessage
        // 
        labelMessage.Appearance.Font = (Font)resources.GetObject("labelMessage.Appearance.Font");
        labelMessage.Appearance.Options.UseFont = true;
        labelMessage.Appearance.Options.UseTextOptions = true;
        labelMessage.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        resources.ApplyResources(labelMessage, "labelMessage");
        labelMessage.Name = "labelMessage";
        // 
        // buttonQuit
        // 
        resources.ApplyResources(buttonQuit, "buttonQuit");
        buttonQuit.Appearance.Font = (Font)resources.GetObject("buttonQuit.Appearance.Font");
        buttonQuit.Appearance.Options.UseFont = true;
        buttonQuit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        buttonQuit.Name = "buttonQuit";
        buttonQuit.WantDrawFocusRectangle = true;
        // 
        // buttonBuyNow
        // 
        resources.ApplyResources(buttonBuyNow, "buttonBuyNow");
        buttonBuyNow.Appearance.Font = (Font)resources.GetObject("buttonBuyNow.Appearance.Font");
        buttonBuyNow.Appearance.Options.UseFont = true;
        buttonBuyNow.Name = "buttonBuyNow";
        buttonBuyNow.WantDrawFocusRectangle = true;
        buttonBuyNow.Click += buttonBuyNow_Click;
        // 
        // buttonEnterLicense
        // 
        resources.ApplyResources(buttonEnterLicense, "buttonEnterLicense");
        buttonEnterLicense.Appearance.Font = (Font)resources.GetObject("buttonEnterLicense.Appearance.Font");
        buttonEnterLicense.Appearance.Options.UseFont = true;
        buttonEnterLicense.Name = "buttonEnterLicense";
        buttonEnterLicense.WantDrawFocusRectangle = true;
        buttonEnterLicense.Click += buttonEnterLicense_Click;
        // 
        // formBottomPanel1
        // 
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Name = "formBottomPanel1";
        // 
        // LicenseExpiredForm
        // 
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(7F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        resources.ApplyResources(this, "$this");

        Controls.Add(panel3);
        Controls.Add(formBottomPanel1);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        IconOptions.ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "LicenseExpiredForm";
        ShowInTaskbar = false;
        ((System.ComponentModel.ISupportInitialize)panel3).EndInit();
        panel3.ResumeLayout(performLayout: false);
        formBottomPanel1.ResumeLayout(performLayout: false);

        // 
        // TablePanel #3
        // 
        panel3.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        panel3.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        panel3.Controls.Add(labelMessage);

        panel3.SetRow(labelMessage, 0);
        panel3.SetColumn(labelMessage, 0);

        labelMessage.Dock = DockStyle.Top;
        labelMessage.Margin = new Padding(0, 0, 0, 8);
        labelMessage.MinimumSize = Size.Empty;
        labelMessage.MaximumSize = Size.Empty;
        labelMessage.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        labelMessage.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;

        panel3.AutoSize = true;
        panel3.Dock = DockStyle.Top;
        panel3.Padding = new Padding(16);

        // 
        // FormBottomPanel1
        // 
        formBottomPanel1.Controls.Add(footerTablePanel);
        formBottomPanel1.AutoSize = true;
        formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        formBottomPanel1.Padding = new Padding(12);

        // 
        // buttonEnterLicense
        // 
        footerTablePanel.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
        footerTablePanel.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        footerTablePanel.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        footerTablePanel.Controls.Add(buttonEnterLicense);
        footerTablePanel.SetRow(buttonEnterLicense, 0);
        footerTablePanel.SetColumn(buttonEnterLicense, 1);
        buttonEnterLicense.AutoSize = true;
        buttonEnterLicense.Dock = DockStyle.Fill;
        buttonEnterLicense.Margin = new Padding(3);
        buttonEnterLicense.MinimumSize = new Size(75, 28);
        buttonEnterLicense.TabIndex = 0;

        // 
        // buttonBuyNow
        // 
        footerTablePanel.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        footerTablePanel.Controls.Add(buttonBuyNow);
        footerTablePanel.SetRow(buttonBuyNow, 0);
        footerTablePanel.SetColumn(buttonBuyNow, 2);
        buttonBuyNow.AutoSize = true;
        buttonBuyNow.Dock = DockStyle.Fill;
        buttonBuyNow.Margin = new Padding(3);
        buttonBuyNow.MinimumSize = new Size(75, 28);
        buttonBuyNow.TabIndex = 1;

        // 
        // buttonQuit
        // 
        footerTablePanel.Columns.Add(new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
        footerTablePanel.Controls.Add(buttonQuit);
        footerTablePanel.SetRow(buttonQuit, 0);
        footerTablePanel.SetColumn(buttonQuit, 3);
        buttonQuit.AutoSize = true;
        buttonQuit.Dock = DockStyle.Fill;
        buttonQuit.Margin = new Padding(3);
        buttonQuit.MinimumSize = new Size(75, 28);
        buttonQuit.TabIndex = 2;

        // 
        // footerTablePanel
        // 
        footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
        footerTablePanel.Appearance.Options.UseBackColor = true;
        footerTablePanel.AutoSize = true;
        footerTablePanel.Dock = DockStyle.Top;
        footerTablePanel.Name = "footerTablePanel";

        // 
        // LicenseExpiredForm
        // 
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        MinimumSize = new Size(480, 0);
        CancelButton = buttonQuit;

        ((System.ComponentModel.ISupportInitialize)footerTablePanel).EndInit();
        ResumeLayout(performLayout: false);
        PerformLayout();
    }

    private void ApplyOriginalLayout()
    {
        panel3.Padding = Padding.Empty;
        labelMessage.Margin = Padding.Empty;
        labelMessage.MinimumSize = new Size(0, LogicalToDeviceUnits(173));
        labelMessage.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        labelMessage.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
        labelMessage.Appearance.Options.UseTextOptions = true;
        LicensingLayout.KeepOriginalClient(this, typeof(LicenseExpiredForm));
    }
    #endregion
}
