/*
 * A BackgroundWorker subclass forwards progress text, show and hide requests and cancel-button
 * changes to an attached progress form, and closes that form when the work finishes. While no form
 * is attached, each forwarding call does nothing. On completion the form is notified and closed
 * synchronously on its UI thread before the base completion event is raised.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

namespace SybeNix.Main.Helper.Progress
{
	public class BackgroundWorkerLongProgress
		: BackgroundWorker
	{
		/// <summary>
		/// Only this class can read the form, because the getter is private.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal BackgroundWorkerLongProgressForm OwningForm
		{
			private get;
			set;
		}

		public void SetProgressText(string text)
		{
			OwningForm?.SetProgressText(text);
		}

		public void ForceShowOwningForm()
		{
			OwningForm?.ForceShow();
		}

		public void ForceHideOwningForm()
		{
			OwningForm?.ForceHide();
		}

		public void EnableCancelButton()
		{
			OwningForm?.EnableCancelButton();
		}

		public void DisableCancelButton()
		{
			OwningForm?.DisableCancelButton();
		}

		/// <summary>A cancel token that reports a cancel once the user pressed the progress window's cancel button.</summary>
		public Ralvenor.VoyagerLibrary.Core.Common.IO.Cancelable GetCancelable()
		{
			return new Ralvenor.VoyagerLibrary.Core.Common.IO.Cancelable(_ => CancellationPending
				? Ralvenor.VoyagerLibrary.Core.Common.IO.CancelMode.UserAborts
				: Ralvenor.VoyagerLibrary.Core.Common.IO.CancelMode.None);
		}

		protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
		{
			// The form is copied into a local so the UI-thread callback uses the same instance
			// checked here, and a disposed form is skipped.
			BackgroundWorkerLongProgressForm tmpOwningForm = this.OwningForm;
			if (tmpOwningForm != null && !tmpOwningForm.IsDisposed)
			{
				FormHelper.InvokeOnUiThread(tmpOwningForm, InvokeMode.Synchronous, () =>
				{
					tmpOwningForm.NotifyWorkerCompleted();
					tmpOwningForm.CloseWhenPossible();
				});
			}
			base.OnRunWorkerCompleted(e);
		}
	}
}
