/*
 * A user control combines a status label, a progress bar and a log box, and acts as a simple log
 * target. Log calls first make the log box visible, then pass the text to the embedded logging
 * control, which also supplies the warning and error counts. Progress can be stepped directly, or
 * by a timed loop that advances at most every two seconds and wraps back to the minimum.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SybeNix.Main.Helper.Base;
using SybeNix.Runtime.Code.Sys.Logging;

namespace SybeNix.Main.Helper
{
	public partial class WizardProgressUserControl
		: ExtendedUserControlBase,
		ILogTargetSimple
	{
		/// <summary>
		/// MinValue makes the first StepProgressLoopTimed call step at once.
		/// </summary>
		private DateTime _lastStep = DateTime.MinValue;

		public WizardProgressUserControl()
		{
			InitializeComponent();
		}

		[Localizable(true)]
		public string StatusMessage
		{
			get { return this.statusLabel.Text; }
			set { this.statusLabel.Text = value; }
		}

		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public bool AutoBreak
		{
			get
			{
				return this.logTextBox.LoggingControl.AutoBreak;
			}

			set
			{
				this.logTextBox.LoggingControl.AutoBreak = value;
			}
		}

		public int MaximumProgressValue
		{
			get
			{
				return this.progressBar.Maximum;
			}

			set
			{
				this.progressBar.Maximum = value;
			}
		}

		public int MinimumProgressValue
		{
			get
			{
				return this.progressBar.Minimum;
			}

			set
			{
				this.progressBar.Minimum = value;
			}
		}

		public int ProgressValue
		{
			get
			{
				return this.progressBar.Value;
			}

			// The value is wrapped into the bar's range: with Minimum 0 and Maximum 100, 250
			// becomes 50, and with Minimum 10 and Maximum 20, 25 becomes 10 % ... that is 25 % 10
			// = 5 plus 10, so 15; a value equal to the span maps back to Minimum, so Maximum
			// itself is never reached through this setter.
			set
			{
				// "%" = rest bei division - der modulo operator
				this.progressBar.Value = (value % (MaximumProgressValue - MinimumProgressValue)) + MinimumProgressValue;

			}
		}

		public bool UseProgressBarMarquee
		{
			get
			{
				return (this.progressBar.Style == ProgressBarStyle.Marquee);
			}

			set
			{
				this.progressBar.Style = (value ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks);
			}
		}

		public int WarningCount { get { return this.logTextBox.LoggingControl.WarningCount; } }
		public int ErrorCount { get { return this.logTextBox.LoggingControl.ErrorCount; } }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool HasErrors { get { return logTextBox.LoggingControl.HasErrors; } }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool HasWarnings { get { return logTextBox.LoggingControl.HasWarnings; } }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool HasErrorsOrWarnings { get { return logTextBox.LoggingControl.HasErrorsOrWarnings; } }

		public void Log(string text)
		{
			this.setTextboxVisible();
			this.logTextBox.LoggingControl.Log(text);
		}

		public void LogError(string text)
		{
			this.setTextboxVisible();
			this.logTextBox.LoggingControl.LogError(text);
		}

		public void LogWarning(string text)
		{
			this.setTextboxVisible();
			this.logTextBox.LoggingControl.LogWarning(text);
		}

		public void ClearLog()
		{
			this.logTextBox.LoggingControl.ClearLog();
		}

		public void StepProgress()
		{
			this.progressBar.Increment(this.progressBar.Step);
		}
		public void StepProgressLoopTimed()
		{
			// Steps only when more than two seconds have passed since the last step, and once the
			// bar reaches its maximum it restarts at the minimum, so repeated calls loop forever.
			if (this._lastStep.AddSeconds(2) < DateTime.Now)
			{
				this._lastStep = DateTime.Now;
				this.StepProgress();

				if (this.ProgressValue >= this.MaximumProgressValue)
				{
					this.progressBar.Value = this.MinimumProgressValue;
				}
			}
		}

		private void setTextboxVisible()
		{
			// The box is shown once and repainted at once so the first message appears before the
			// caller continues.
			if (!this.logTextBox.Visible)
			{
				this.logTextBox.Visible = true;
				this.logTextBox.Update();
			}
		}
	}
}
