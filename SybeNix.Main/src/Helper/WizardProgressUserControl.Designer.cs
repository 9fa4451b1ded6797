using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SybeNix.Runtime.Code.Sys.Logging;

namespace SybeNix.Main.Helper
{
	partial class WizardProgressUserControl
	{
		private IContainer components;
		private Label statusLabel;
		private ProgressBar progressBar;
		private LoggingRichEditUserControl logTextBox;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardProgressUserControl));
			this.statusLabel = new Label();
			this.progressBar = new ProgressBar();
			this.logTextBox = new LoggingRichEditUserControl();
			this.SuspendLayout();
			// 
			// statusLabel
			// 
			resources.ApplyResources(this.statusLabel, "statusLabel");
			this.statusLabel.Name = "statusLabel";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			this.progressBar.Step = 1;
			// 
			// logTextBox
			// 
			resources.ApplyResources(this.logTextBox, "logTextBox");
			this.logTextBox.BackColor = SystemColors.Window;
			this.logTextBox.LoggingControl.MinimumLogLevel = LogLevel.Debug;
			this.logTextBox.Name = "logTextBox";
			// 
			// WizardProgressUserControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.None;
			this.Controls.Add(this.logTextBox);
			this.Controls.Add(this.statusLabel);
			this.Controls.Add(this.progressBar);
			this.Name = "WizardProgressUserControl";
			this.ResumeLayout(false);
		}
	}
}
