/*
 * Modal dialog shown while no valid license exists, telling the user how many trial days remain or
 * that the trial is over. Callers set its state with Initialize, which picks the main button's
 * text, its dialog result and the colour of a status bar. Entering a license closes the dialog
 * with OK once a valid license exists; otherwise the trial state is read again and shown.
 * ApplyOriginalLayout adjusts the designer layout.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Properties;
using SybeNix.AppVersion;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Specialized;

namespace SybeNix.Main.Licensing;

public class TrialForm : ExtendedFormBase
{
    /// <summary>
    /// These fields hold the resource texts captured in the constructor. Initialize substitutes
    /// "{0}" into these templates rather than into the current text, so it can run more than once.
    /// Both stay null in design mode.
    /// </summary>
    private readonly string _initialLabelTrialLeftText;

    private readonly string _initialButtonContinueTrialText;

    private IContainer components;
    private TablePanel panel3;
    private TablePanel footerTablePanel;
    private MySimpleButton buttonEnterLicense;
    private MySimpleButton buttonBuyNow;
    private MyLabelControl labelTrialLeft;
    private MySimpleButton buttonContinueTrial;
    private MyLargeLabelControl labelControl1;
    private LineUserControl lineUserControl1;
    private MyPanelControl myPanelControl2;
    private FormBottomPanel formBottomPanel1;

    public TrialForm()
    {
        InitializeComponent();
        ApplyOriginalLayout();

        if (!DesignModeHelper.IsDesignMode)
        {
            _initialLabelTrialLeftText = labelTrialLeft.Text;
            _initialButtonContinueTrialText = buttonContinueTrial.Text;

            if (!DesignModeHelper.IsDesignMode)
            {
                // version update
                labelControl1.Text = labelControl1.Text.Replace("{Major}",
                    AppVersionInfo.VersionMajor.ToString());
                Text = Text.Replace("{Major}", AppVersionInfo.VersionMajor.ToString());
            }
        }
    }

    public void Initialize(int trialDaysLeft)
    {
        // With positive days the main button continues with OK over a green bar: 1 gives the
        // single-day text, and 12 formats MultipleDay with 12. With zero or negative days the
        // button returns Cancel over a red bar, which callers treat as a request to quit, and the
        // message states the total trial length instead.
        if (trialDaysLeft > 0)
        {
            buttonContinueTrial.Text = _initialButtonContinueTrialText;
            buttonContinueTrial.DialogResult = DialogResult.OK;
            myPanelControl2.BackColor = Color.Green;

            var daysLeft = trialDaysLeft == 1 ? Resources.OneDay : string.Format(Resources.MultipleDay, trialDaysLeft);
            labelTrialLeft.Text = _initialLabelTrialLeftText.Replace("{0}", daysLeft);
        }
        else
        {
            buttonContinueTrial.Text = Resources.ExitNow;
            buttonContinueTrial.DialogResult = DialogResult.Cancel;
            myPanelControl2.BackColor = Color.Red;

            var daysLeft = TrialManager.TrialTotalDays == 1
                ? Resources.OneDay
                : string.Format(Resources.MultipleDays, TrialManager.TrialTotalDays);
            labelTrialLeft.Text = string.Format(Resources.TrialOver, daysLeft);
        }
    }

    private void TrialForm_Load(object sender, EventArgs e)
    {
        CenterToParent();

        UpdateUI();
    }

    private void buttonEnterLicense_Click(object sender, EventArgs e)
    {
        using (var form = new LicenseForm())
        {
            form.Initialize(true);

            if (form.ShowDialog(this) == DialogResult.OK)
            {
                // An OK from the license dialog is not enough on its own; the current key is
                // checked again before this dialog closes with OK.
                if (LicensingManager.Current.IsValidLicense())
                {
                    DialogResult = DialogResult.OK;
                    return;
                }

                Initialize(TrialManager.GetTrialDaysLeft());
                UpdateUI();
            }
        }
    }

    private void buttonBuyNow_Click(object sender, EventArgs e)
    {
        MainHost.Current.ExecuteOnlineCommand("BuyLicenseInOnlineShop");
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Footer column 2 is a relative spacer with no control in it. It pushes Buy Now to the right
    /// edge while Continue and Enter License stay on the left.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(TrialForm));
        panel3 = new TablePanel();
        footerTablePanel = new TablePanel();
        myPanelControl2 = new MyPanelControl();
        lineUserControl1 = new LineUserControl();
        labelTrialLeft = new MyLabelControl();
        labelControl1 = new MyLargeLabelControl();
        buttonContinueTrial = new MySimpleButton();
        buttonBuyNow = new MySimpleButton();
        buttonEnterLicense = new MySimpleButton();
        formBottomPanel1 = new FormBottomPanel();
        ((ISupportInitialize)panel3).BeginInit();
        ((ISupportInitialize)footerTablePanel).BeginInit();
        ((ISupportInitialize)myPanelControl2).BeginInit();
        panel3.SuspendLayout();
        footerTablePanel.SuspendLayout();
        formBottomPanel1.SuspendLayout();
        SuspendLayout();
        // 
        // panel3
        // 
        panel3.Name = "panel3";
        panel3.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
        panel3.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        panel3.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        panel3.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        panel3.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        panel3.AutoSize = true;
        panel3.Dock = DockStyle.Top;
        panel3.Padding = new Padding(16);
        panel3.Controls.Add(labelControl1);
        panel3.Controls.Add(lineUserControl1);
        panel3.Controls.Add(labelTrialLeft);
        panel3.Controls.Add(myPanelControl2);
        panel3.SetColumn(labelControl1, 0);
        panel3.SetRow(labelControl1, 0);
        panel3.SetColumn(lineUserControl1, 0);
        panel3.SetRow(lineUserControl1, 1);
        panel3.SetColumn(labelTrialLeft, 0);
        panel3.SetRow(labelTrialLeft, 2);
        panel3.SetColumn(myPanelControl2, 0);
        panel3.SetRow(myPanelControl2, 3);
        // 
        // labelControl1
        // 
        resources.ApplyResources(labelControl1, "labelControl1");
        labelControl1.Name = "labelControl1";
        labelControl1.AutoSizeMode = LabelAutoSizeMode.Vertical;
        labelControl1.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
        labelControl1.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
        labelControl1.Dock = DockStyle.Top;
        labelControl1.Margin = new Padding(0, 0, 0, 20);
        // 
        // lineUserControl1
        // 
        resources.ApplyResources(lineUserControl1, "lineUserControl1");
        lineUserControl1.Name = "lineUserControl1";
        lineUserControl1.Dock = DockStyle.Top;
        lineUserControl1.Margin = new Padding(0);
        lineUserControl1.TabStop = false;
        // 
        // labelTrialLeft
        // 
        resources.ApplyResources(labelTrialLeft, "labelTrialLeft");
        labelTrialLeft.Name = "labelTrialLeft";
        labelTrialLeft.AutoSizeMode = LabelAutoSizeMode.Vertical;
        labelTrialLeft.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
        labelTrialLeft.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
        labelTrialLeft.Dock = DockStyle.Top;
        labelTrialLeft.Margin = new Padding(0, 16, 0, 12);
        // 
        // myPanelControl2
        // 
        resources.ApplyResources(myPanelControl2, "myPanelControl2");
        myPanelControl2.Name = "myPanelControl2";
        myPanelControl2.BorderStyle = BorderStyles.NoBorder;
        myPanelControl2.Dock = DockStyle.Top;
        myPanelControl2.Height = 12;
        myPanelControl2.Margin = new Padding(0, 0, 0, 4);
        myPanelControl2.TabStop = false;
        // 
        // buttonContinueTrial
        // 
        resources.ApplyResources(buttonContinueTrial, "buttonContinueTrial");
        buttonContinueTrial.Name = "buttonContinueTrial";
        buttonContinueTrial.DialogResult = DialogResult.OK;
        buttonContinueTrial.AutoSize = true;
        buttonContinueTrial.MinimumSize = new Size(75, 28);
        buttonContinueTrial.Dock = DockStyle.Fill;
        buttonContinueTrial.Margin = new Padding(3);
        buttonContinueTrial.TabIndex = 0;
        buttonContinueTrial.WantDrawFocusRectangle = true;
        // 
        // buttonEnterLicense
        // 
        resources.ApplyResources(buttonEnterLicense, "buttonEnterLicense");
        buttonEnterLicense.Name = "buttonEnterLicense";
        buttonEnterLicense.AutoSize = true;
        buttonEnterLicense.MinimumSize = new Size(75, 28);
        buttonEnterLicense.Dock = DockStyle.Fill;
        buttonEnterLicense.Margin = new Padding(3);
        buttonEnterLicense.TabIndex = 1;
        buttonEnterLicense.WantDrawFocusRectangle = true;
        buttonEnterLicense.Click += buttonEnterLicense_Click;
        // 
        // buttonBuyNow
        // 
        resources.ApplyResources(buttonBuyNow, "buttonBuyNow");
        buttonBuyNow.Name = "buttonBuyNow";
        buttonBuyNow.AutoSize = true;
        buttonBuyNow.MinimumSize = new Size(75, 28);
        buttonBuyNow.Dock = DockStyle.Fill;
        buttonBuyNow.Margin = new Padding(3);
        buttonBuyNow.TabIndex = 2;
        buttonBuyNow.WantDrawFocusRectangle = true;
        buttonBuyNow.Click += buttonBuyNow_Click;
        // 
        // footerTablePanel
        // 
        footerTablePanel.Name = "footerTablePanel";
        footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
        footerTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        footerTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        footerTablePanel.Controls.Add(buttonContinueTrial);
        footerTablePanel.Controls.Add(buttonEnterLicense);
        footerTablePanel.Controls.Add(buttonBuyNow);
        footerTablePanel.SetColumn(buttonContinueTrial, 0);
        footerTablePanel.SetRow(buttonContinueTrial, 0);
        footerTablePanel.SetColumn(buttonEnterLicense, 1);
        footerTablePanel.SetRow(buttonEnterLicense, 0);
        footerTablePanel.SetColumn(buttonBuyNow, 3);
        footerTablePanel.SetRow(buttonBuyNow, 0);
        footerTablePanel.Appearance.BackColor = Color.Transparent;
        footerTablePanel.Appearance.Options.UseBackColor = true;
        footerTablePanel.AutoSize = true;
        footerTablePanel.Dock = DockStyle.Top;
        // 
        // formBottomPanel1
        // 
        formBottomPanel1.Name = "formBottomPanel1";
        formBottomPanel1.Controls.Add(footerTablePanel);
        formBottomPanel1.AutoSize = true;
        formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        formBottomPanel1.Padding = new Padding(12);
        formBottomPanel1.Dock = DockStyle.Bottom;
        // 
        // TrialForm
        // 
        AutoScaleDimensions = new SizeF(7f, 17f);
        AutoScaleMode = AutoScaleMode.Font;
        resources.ApplyResources(this, "$this");
        AcceptButton = buttonContinueTrial;
        Appearance.Options.UseFont = true;
        ClientSize = new Size(532, 0);
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        MinimumSize = new Size(532, 0);
        ControlBox = false;
        Controls.Add(panel3);
        Controls.Add(formBottomPanel1);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "TrialForm";
        IconOptions.ShowIcon = false;
        ShowInTaskbar = false;
        Load += TrialForm_Load;
        ((ISupportInitialize)myPanelControl2).EndInit();
        ((ISupportInitialize)panel3).EndInit();
        ((ISupportInitialize)footerTablePanel).EndInit();
        panel3.ResumeLayout(false);
        footerTablePanel.ResumeLayout(false);
        formBottomPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// This runs after InitializeComponent, so these DPI-scaled values replace the designer's
    /// padding and margins. For example, at 200% the trial text gets a 142-pixel top margin.
    /// </summary>
    private void ApplyOriginalLayout()
    {
        panel3.Padding = Padding.Empty;
        labelControl1.MinimumSize = new Size(0, LogicalToDeviceUnits(92));
        labelControl1.Margin = Padding.Empty;
        labelTrialLeft.Margin = LicensingLayout.P(this, 15, 71, 15, 10);
        myPanelControl2.Margin = LicensingLayout.P(this, 15, 0, 15, 0);
        LicensingLayout.KeepOriginalClient(this, typeof(TrialForm));
    }
}
