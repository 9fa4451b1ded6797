/*
 * Runs the DoWork handler from the parameters, either directly on the calling thread or, when
 * CallAsynchronWithGui is set, on a BackgroundWorkerLongProgress while a modal progress window is
 * shown. All of this happens in the constructor. start wires the worker's events, starts it, and
 * may wait up to ShowIfWorksLongerThan in 100 ms steps before showing the dialog. It then calls
 * handlePostCompleted, which rethrows a captured exception or runs the completion handler. The
 * completion event only stores its sender and arguments in fields for handlePostCompleted to read.
 * Any exception out of start disposes the window first and is then rethrown.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.Helper.Progress
{
	public class BackgroundWorkerLongProgressGui : IDisposable
	{
		/// <summary>
		/// Set only by coreDoShowForm. It stays null when no dialog was shown, and becomes null
		/// again after Dispose.
		/// </summary>
		private BackgroundWorkerLongProgressForm _progressWindow;
		/// <summary>
		/// Static because the static defaultRunWorkerCompleted reads it; each instance sets it
		/// from its own parameters right before that call.
		/// </summary>
		private static bool _wantForwardCancelExceptions;

		public BackgroundWorkerLongProgressGui(BackgroundWorkerLongProgressGuiParameters information)
		{
			start(information);
		}

		/// <summary>
		/// Exists only in asynchronous mode. It is also stored in the parameters as RunningWorker
		/// so the work can check for cancellation.
		/// </summary>
		private BackgroundWorkerLongProgress _centralBackgroundWorker;

		public void Dispose()
		{
			if(_progressWindow != null)
			{
				_progressWindow.Hide();
				_progressWindow.Close();
				_progressWindow.Dispose();
				_progressWindow = null;
			}
			GC.SuppressFinalize(this);
		}

		public string ProgressText
		{
			set
			{
				_progressWindow?.SetProgressText(value);
			}
		}

		public void DisableCancelButton()
		{
			_progressWindow?.DisableCancelButton();
		}

		/// <summary>
		/// Set by the completion handler and polled by the delay loop, which pumps messages so that
		/// handler can run.
		/// </summary>
		private bool _finished;
		private object _rwcSender;
		private RunWorkerCompletedEventArgs _rwcE;
		/// <summary>
		/// Holds an exception from the work when forwarding is on, so it can be rethrown on the
		/// calling thread with its original stack trace.
		/// </summary>
		private ExceptionDispatchInfo _exception;

		private void start(BackgroundWorkerLongProgressGuiParameters information)
		{
			// Command routing updates are suspended only for the asynchronous run, and the wait
			// cursor is used only when UseWaitCursor is set. Both end when start returns or
			// throws.
			using(information.CallAsynchronWithGui ? UICommandRoutingEngine.Current.SuspendUpdates() : null)
			using(var immediateWaitCursor = information.UseWaitCursor ? new WaitCursor(information.OwnerForm, information.WaitCursorOption) : null)
			{
				try
				{
					// Stored for the static defaultRunWorkerCompleted.
					_wantForwardCancelExceptions = information.WantForwardCancelExceptions;
					if(information.CallAsynchronWithGui)
					{
						_centralBackgroundWorker = new BackgroundWorkerLongProgress
						{
							WorkerReportsProgress = true,
							WorkerSupportsCancellation = true
						};
						information.RunningWorker = _centralBackgroundWorker;
						_centralBackgroundWorker.DoWork += (sender, e) =>
						{
							try
							{
								information.Worker(sender, e);
							}
							catch(Exception ex)
							{
								// With forwarding on, the exception is captured and swallowed, so
								// the worker completes without an error and handlePostCompleted
								// rethrows it. Otherwise it is rethrown and reaches the completion
								// handler as e.Error.
								LogCentral.Current.Warn(ex, "Exception during background processing.");
								if(information.WantForwardCancelExceptions)
									_exception = ExceptionDispatchInfo.Capture(ex);
								else
									throw;
							}
						};
						if(information.ProgressChanged != null)
							_centralBackgroundWorker.ProgressChanged += information.ProgressChanged;
						_centralBackgroundWorker.RunWorkerCompleted += (sender, e) =>
						{
							_finished = true;
							_rwcSender = sender;
							_rwcE = e;
						};

						// Example: with 2 seconds, the loop sleeps up to 20 times for 100 ms each,
						// calling DoEvents each time. It stops early once the work has finished,
						// is no longer busy, or has cancellation pending. Only work still running
						// after that gets the dialog.
						if(information.ShowIfWorksLongerThan > TimeSpan.Zero)
						{
							doStart();
							for(var ms = information.ShowIfWorksLongerThan.TotalMilliseconds; ms > 0; ms -= 100)
							{
								Thread.Sleep(100);
								Application.DoEvents();
								if(_finished || !_centralBackgroundWorker.IsBusy || _centralBackgroundWorker.CancellationPending)
									break;
							}
							if(_finished || !_centralBackgroundWorker.IsBusy || _centralBackgroundWorker.CancellationPending)
								handlePostCompleted(information);
							else
							{
								try
								{
									doShowForm(information);
								}
								finally
								{
									// Runs even if showing the dialog throws, so completion
									// handling is not skipped.
									handlePostCompleted(information);
								}
							}
						}
						else
						{
							// With a zero or negative delay, the dialog is shown at once on the
							// calling thread, without the invoke step that doShowForm uses.
							doStart();
							coreDoShowForm(information);
							handlePostCompleted(information);
						}
					}
					else
					{
						// Synchronous path: the work gets a null argument, no progress or
						// completion handler is called, and exceptions propagate directly to the
						// catch below.
						information.Worker(null, new DoWorkEventArgs(null));
					}
				}
				catch
				{
					Dispose();
					throw;
				}
			}
		}

		private void doStart()
		{
			_centralBackgroundWorker.RunWorkerAsync();
		}

		private void handlePostCompleted(BackgroundWorkerLongProgressGuiParameters information)
		{
			if(information.WantForwardCancelExceptions)
			{
				// A captured exception is rethrown here, so the completion handler is not called
				// in that case.
				_exception?.Throw();
			}

			// Set again because the static may have been changed by another instance since start
			// set it.
			_wantForwardCancelExceptions = information.WantForwardCancelExceptions;
			if(information.RunWorkerCompleted == null)
				defaultRunWorkerCompleted(_rwcE);
			else
				information.RunWorkerCompleted(_rwcSender, _rwcE);
		}

		private void doShowForm(BackgroundWorkerLongProgressGuiParameters information)
		{
			// The owner is OwnerForm if it is a Form, else the active form, else MainHost's pick.
			// When that form has a handle, the dialog is shown through it on the UI thread;
			// otherwise it is shown directly.
			var invokee = information.OwnerForm is Form form ? form : Form.ActiveForm ?? MainHost.GetIntelligentActiveForm(null);
			if(invokee != null && invokee.IsHandleCreated)
				FormHelper.InvokeBlockingOnUiThread(invokee, new Action(() => coreDoShowForm(information)));
			else
				coreDoShowForm(information);
		}

		private void coreDoShowForm(BackgroundWorkerLongProgressGuiParameters information)
		{
			_progressWindow = new BackgroundWorkerLongProgressForm(_centralBackgroundWorker, information)
			{
				IsCancelable = information.CancellationMode == ProgressCancellationMode.Cancelable
			};
			if(information.Text != null)
				_progressWindow.SetProgressText(information.Text);
			if(!information.TextVisible)
				_progressWindow.HideText();
			_progressWindow.CancelButtonClicked = information.CancelButtonClicked;
			_progressWindow.CenterMode = information.CenterMode;
			_progressWindow.NeedCenterWindow = information.NeedCenterWindow;
			_progressWindow.TopMode = information.TopMode;
			// ShowDialog blocks until the progress window closes; without an OwnerForm it has no
			// explicit owner.
			if(information.OwnerForm == null)
				_progressWindow.ShowDialog();
			else
				_progressWindow.ShowDialog(information.OwnerForm);
		}

		/// <summary>
		/// Does nothing when e or e.Error is null. Errors other than cancellations are wrapped in
		/// BackgroundProcessingException. A cancellation error is rethrown as it is only when
		/// forwarding is on, and is dropped otherwise.
		/// </summary>
		private static void defaultRunWorkerCompleted(AsyncCompletedEventArgs e)
		{
			if(e?.Error != null)
			{
				if(!CancelHelper.IsOperationCanceledException(e.Error))
				{
					throw new BackgroundProcessingException(Resources.SR_BackgroundWorkerLongProgressGui_DefaultRunWorkerCompleted_ErrorDuringProcessing, e.Error);
				}

				if(_wantForwardCancelExceptions)
				{
					throw e.Error;
				}
			}
		}
	}
}
