/*
 * Holds the settings for BackgroundWorkerLongProgressGui: the work delegate, optional progress,
 * completion and cancel callbacks, and options for how the progress dialog looks and where it is
 * placed. The constructor's defaults depend on the creating thread, so the asynchronous dialog
 * mode is on only when the object is created on a foreground thread. It also exposes the running
 * worker so the work can poll for cancellation.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

namespace SybeNix.Main.Helper.Progress
{
	public class BackgroundWorkerLongProgressGuiParameters
	{
		/// <summary>
		/// When true, exceptions from the work are captured and rethrown after completion, and the
		/// default completion handling rethrows cancellation errors instead of dropping them.
		/// </summary>
		public bool WantForwardCancelExceptions { get; set; } = true;

		public BackgroundWorkerLongProgressGuiParameters()
		{
			// When created on a background thread, this defaults to false, so the work then runs
			// synchronously without any dialog.
			CallAsynchronWithGui = !Thread.CurrentThread.IsBackground;
			ImmediateWaitCursor = !Thread.CurrentThread.IsBackground;
			CancellationMode = ProgressCancellationMode.Cancelable;
			CenterMode = CenterMode.Auto;
			TextVisible = true;
			UseWaitCursor = true;
			WaitCursorOption = WaitCursorOption.WaitIfOnUiThread;
			WindowIsMovable = true;
			WindowHasCloseButton = true;
		}

		public DoWorkEventHandler Worker { get; set; }
		public ProgressChangedEventHandler ProgressChanged { get; set; }
		public RunWorkerCompletedEventHandler RunWorkerCompleted { get; set; }
		public CancelButtonClickedHandler CancelButtonClicked { get; set; }
		public string Text { get; set; }
		public bool TextVisible { get; set; }
		public bool CallAsynchronWithGui { get; set; }
		private bool ImmediateWaitCursor { get; set; }
		public ProgressCancellationMode CancellationMode { get; set; }
		public CenterMode CenterMode { get; set; }
		public NeedCenterWindowDelegate NeedCenterWindow { get; set; }
		public TopMode TopMode { get; set; }
		public IWin32Window OwnerForm { get; set; }
		public bool WindowIsMovable { get; set; }
		public bool WindowHasCloseButton { get; set; }
		public bool UseWaitCursor { get; set; }
		public WaitCursorOption WaitCursorOption { get; set; }
		/// <summary>
		/// Not set in the constructor, so it stays zero and the dialog appears at once. A positive
		/// value first waits for the work in 100 ms steps.
		/// </summary>
		public TimeSpan ShowIfWorksLongerThan { get; set; }

		/// <summary>
		/// The constructor does not apply this value; a caller has to assign it to
		/// ShowIfWorksLongerThan.
		/// </summary>
		public static TimeSpan DefaultShowDelay = TimeSpan.FromSeconds(2);

		/// <summary>
		/// The worker running these parameters' work, while it runs with the progress dialog.
		/// </summary>
		internal BackgroundWorker RunningWorker { get; set; }

		/// <summary>
		/// For the work itself: throws OperationCanceledException once the user has cancelled the progress dialog.
		/// </summary>
		public void ThrowIfCancellationPending()
		{
			// RunningWorker is set only in asynchronous mode, so this never throws when the work
			// runs synchronously.
			if (RunningWorker?.CancellationPending == true) throw new OperationCanceledException();
		}
	}
}
