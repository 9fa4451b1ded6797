using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SybeNix.RuntimeBase.Code.Sys
{
	/// <summary>
	/// Finds the processes that hold a file open, so that a failed copy can name them. The open
	/// files of a process are read from /proc/&lt;pid&gt;/fd; where there is no /proc, no process
	/// is found.
	/// </summary>
	public static class FileLockingHelper
	{
		/// <summary>
		/// With limitToKnownDestructiveLockers only other processes are listed: the calling
		/// process's own handles do not count as a lock that blocks it.
		/// </summary>
		public static WhoIsLockingResult WhoIsLocking(string filePath, bool limitToKnownDestructiveLockers)
		{
			var processes = new List<Process>();
			if (string.IsNullOrEmpty(filePath) || !Directory.Exists("/proc"))
			{
				return new WhoIsLockingResult(processes);
			}

			var fullPath = Path.GetFullPath(filePath);
			var ownId = Process.GetCurrentProcess().Id;
			foreach (var process in Process.GetProcesses())
			{
				if (limitToKnownDestructiveLockers && process.Id == ownId)
				{
					continue;
				}
				if (hasOpen(process.Id, fullPath))
				{
					processes.Add(process);
				}
			}
			return new WhoIsLockingResult(processes);
		}

		private static bool hasOpen(int processId, string fullPath)
		{
			try
			{
				var buffer = new byte[4096];
				foreach (var fd in Directory.GetFiles("/proc/" + processId + "/fd"))
				{
					var length = readlink(fd, buffer, buffer.Length);
					if (length > 0 && Encoding.UTF8.GetString(buffer, 0, length) == fullPath)
					{
						return true;
					}
				}
			}
			catch (Exception)
			{
				// Processes of other users or ones that ended meanwhile cannot be read.
			}
			return false;
		}

		[DllImport("libc", SetLastError = true)]
		private static extern int readlink(string path, byte[] buffer, int bufferSize);
	}
}
