/*
 * Lets long-running work poll for cancellation from two sources: the WantCancel flag of an
 * IAsynchronousCancel object, and the canceled state of the SmartThreadPool work item running on
 * the current thread, which is read by reflection. Check combines both sources, and
 * CheckThrowCancel turns a positive answer into an OperationCanceledException. The two wrapper
 * classes report WantCancel after an explicit Cancel call, or when a deadline passes or a caller
 * delegate says so.
 */
using System;
using System.Reflection;
using System.Threading;
using Amib.Threading.Internal;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Runtime.Code.ThreadPooling
{
	public static class AsynchronousCancelHelper
	{
		public static Cancelable ToCancelable(this IAsynchronousCancel cancel)
		{
			// The null check runs on every call of the delegate, so a null cancel gives a
			// Cancelable that always reports None.
			return new Cancelable((_) => (cancel != null && cancel.WantCancel
				? CancelMode.UserCanceled
				: CancelMode.None));
		}

		public static bool IsWorkItemCanceled()
		{
			// use reflection to get SmartThreadPool.CurrentThreadEntry property
			var currentThreadEntry =
				typeof(Amib.Threading.SmartThreadPool).GetProperty("CurrentThreadEntry",
					BindingFlags.Static | BindingFlags.NonPublic)
					?.GetValue(null);
			// get CurrentWorkItem property for current thread entry using reflection
			var currentWorkItemProperty = currentThreadEntry?.GetType().GetProperty("CurrentWorkItem");
			// Every step uses ?., so on a thread without a pool entry, or if a property is not
			// found, the value is null and the method returns false instead of throwing.
			var currentWorkItem = currentWorkItemProperty?.GetValue(currentThreadEntry);
			// check if current work item is not null and IsCanceled property is true
			return currentWorkItem is WorkItem workItem && workItem.IsCanceled;
		}
		public static bool Check(this IAsynchronousCancel cancel)
		{
			// Sleep(0) gives the rest of the time slice to other ready threads before the check.
			Thread.Sleep(0);
			// && binds tighter than ||, so a null cancel still falls through to the work item
			// check.
			return cancel != null && cancel.WantCancel || IsWorkItemCanceled();
		}

		public static void ThrowCancel()
		{
			throw new OperationCanceledException();
		}

		public static void CheckThrowCancel(this IAsynchronousCancel cancel)
		{
			if (Check(cancel)) ThrowCancel();
		}

		/// <summary>
		/// Asks the work to stop: a cancel object of this library reports WantCancel from now on; others stay as they are.
		/// </summary>
		public static void Cancel(this IAsynchronousCancel cancel)
		{
			switch (cancel)
			{
				case AsynchronousCancelTimeOutWrapper timeOut: timeOut.Cancel(); break;
				case AsynchronousCancelWrapper wrapper: wrapper.Cancel(); break;
			}
		}
	}

	public sealed class AsynchronousCancelTimeOutWrapper : IAsynchronousCancel
	{
		private readonly DateTime _deadline;
		public AsynchronousCancelTimeOutWrapper(TimeSpan timeOut)
		{
			// The deadline is fixed when the wrapper is built, so a wrapper built with Normal
			// reports WantCancel once more than 10 seconds have passed since construction.
			_deadline = DateTime.Now.Add(timeOut);
		}

		/// <summary>
		/// The field is volatile so that a Cancel call on one thread is seen by WantCancel reads on
		/// other threads.
		/// </summary>
		private volatile bool _cancelled;

		bool IAsynchronousCancel.WantCancel => _cancelled || DateTime.Now > _deadline;

		public void Cancel() => _cancelled = true;

		public static readonly TimeSpan Short = TimeSpan.FromSeconds(5);
		public static readonly TimeSpan Normal = TimeSpan.FromSeconds(10);
		public static readonly TimeSpan Long = TimeSpan.FromSeconds(20);
	}

	public sealed class AsynchronousCancelWrapper : IAsynchronousCancel
	{
		public AsynchronousCancelWrapper(WantCancelDelegate cd)
		{
			_wantCancel = cd;
		}

		/// <summary>
		/// The delegate is called on every read until Cancel is called; if it is null, Cancel is
		/// the only trigger.
		/// </summary>
		bool IAsynchronousCancel.WantCancel => _cancelled || _wantCancel != null && _wantCancel();

		private volatile bool _cancelled;

		public void Cancel() => _cancelled = true;

		private WantCancelDelegate _wantCancel;
	}
}
