/*
 * Runs a caller-supplied action. When it fails with an exception that looks like a transient lock
 * or access problem, it logs the error, sleeps two seconds and runs the action again. Both
 * retrying overloads share the same loop shape and the isRetryable classification. The file paths
 * are used only in log text and exception data. Passing enable as false runs the action once, with
 * no catching.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.RuntimeBase.Properties;

namespace SybeNix.RuntimeBase.Code.Files
{
	public static class FileLockCopyProtector
	{
		private const int TryCount = 3;

		private static readonly TimeSpan WaitDelay = TimeSpan.FromSeconds(2.0);

		public static void Protect(FileInfo? sourceFilePath, FileInfo destinationFilePath, Action actionToProtect, bool enable = true)
		{
			if (!enable)
			{
				actionToProtect.Invoke();
				return;
			}
			// The bound is 3 inclusive, so the action can run up to four times, with three
			// 2-second waits between attempts. A success breaks out at once.
			for (int i = 0; i <= 3; i++)
			{
				try
				{
					actionToProtect.Invoke();
					break;
				}
				catch (Exception ex)
				{
					LogCentral.Current.Info(ex, "Caught exception while protecting file access. Source file '{0}', destination file '{1}'. Loop count: {2} of {3}.", sourceFilePath, destinationFilePath, i, 3);
					// Non-retryable errors are rethrown with a bare throw, so the original stack
					// trace is kept.
					if (!isRetryable(ex))
					{
						throw;
					}
					// On the last pass (i == 3), the failure is wrapped in a new exception with
					// the resource message and the last error as its inner exception.
					if (i >= 3)
					{
						Exception ex2 = new Exception(Resources.TriedFileOpTooOften, ex);
						ex.Data["Try count"] = i;
						ex.Data["Source file path"] = sourceFilePath?.FullName;
						ex.Data["Destination file path"] = destinationFilePath?.FullName;
						throw ex2;
					}
					LogCentral.Current.Info(ex, "Waiting {0} until trying again.", WaitDelay);
					Thread.Sleep(WaitDelay);
				}
			}
		}

		public static void Protect(Action actionToProtect, bool enable = true)
		{
			Protect(null, actionToProtect, enable);
		}

		public static void Protect(FileInfo? sourceFilePath, Action actionToProtect, bool enable = true)
		{
			if (!enable)
			{
				actionToProtect.Invoke();
				return;
			}
			for (int i = 0; i <= 3; i++)
			{
				try
				{
					actionToProtect.Invoke();
					break;
				}
				catch (Exception ex)
				{
					LogCentral.Current.Info(ex, "Caught exception while protecting file access. Source file '{0}'. Loop count: {1} of {2}.", sourceFilePath, i, 3);
					if (!isRetryable(ex))
					{
						throw;
					}
					if (i >= 3)
					{
						Exception ex2 = new Exception(Resources.TriedFileOpTooOften, ex);
						ex.Data["Try count"] = i;
						ex.Data["Source file path"] = sourceFilePath?.FullName;
						throw ex2;
					}
					LogCentral.Current.Info(ex, "Waiting {0} until trying again.", WaitDelay);
					Thread.Sleep(WaitDelay);
				}
			}
		}

		/// <summary>
		/// Three cases count as retryable: a Win32Exception with code 5 or 32 in either ErrorCode
		/// or NativeErrorCode, any IOException except file-not-found and directory-not-found, and
		/// UnauthorizedAccessException. Null and everything else are not retryable.
		/// </summary>
		private static bool isRetryable(Exception? exception)
		{
			if (exception == null)
			{
				return false;
			}
			if (exception is Win32Exception ex && (ex.ErrorCode == 5 || ex.ErrorCode == 32 || ex.NativeErrorCode == 5 || ex.NativeErrorCode == 32))
			{
				return true;
			}
			if ((exception is IOException && !(exception is FileNotFoundException) && !(exception is DirectoryNotFoundException)) || exception is UnauthorizedAccessException)
			{
				return true;
			}
			return false;
		}
	}
}
