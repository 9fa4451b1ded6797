/*
 * Extension methods turn a BackgroundWorker's pending-cancel flag into a CancelMode, either
 * directly or wrapped in a Cancelable whose callback reads the flag when invoked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Main.Helper.Progress
{
	public static class BackgroundWorkerExtensions
	{
		public static Cancelable GetCancelable(this BackgroundWorker bw)
		{
			Cancelable result = new Cancelable(o => bw.DecideCancelMode());
			return result;
		}

		public static CancelMode DecideCancelMode(this BackgroundWorker bw)
		{
			// A null worker yields NoCancel rather than throwing.
			if (bw == null)
			{
				return CancelMode.NoCancel;
			}

			if (bw.CancellationPending)
			{
				return CancelMode.Cancel;
			}

			return CancelMode.NoCancel;
		}
	}
}
