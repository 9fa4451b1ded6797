using System.Threading;
using Microsoft.Win32.SafeHandles;
using System;

namespace SybeNix.Runtime.Code.ThreadPooling
{
	public static class ThreadingHelper
	{
		public static void SafeWaitOne(this WaitHandle waitHandle)
		{
			SafeWaitHandle safeWaitHandle = waitHandle?.SafeWaitHandle;

			// if it's null, closed, or invalid, let's skip it.
			if (safeWaitHandle == null || safeWaitHandle.IsClosed || safeWaitHandle.IsInvalid)
			{
				return;
			}

			// at this point, it pretty safe to assume we can do WaitOne()
			try
			{
				// The handle can be disposed after the check above. The resulting
				// ObjectDisposedException is swallowed, so the call just returns.
				waitHandle.WaitOne();
			}
			catch (ObjectDisposedException) { }
		}
	}
}
