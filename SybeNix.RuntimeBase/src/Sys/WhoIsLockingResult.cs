/*
 * Wraps a list of processes and formats them as one comma-separated line. Each entry is the main
 * module's file path, or the bare process name when reading the module throws. A null or empty
 * list gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace SybeNix.RuntimeBase.Code.Sys
{
	public sealed class WhoIsLockingResult
	{
		public List<Process> Processes { get; }

		internal WhoIsLockingResult(List<Process> processes)
		{
			Processes = processes;
		}

		public string Message
		{
			get
			{
				if (Processes == null || Processes.Count <= 0)
				{
					return string.Empty;
				}
				StringBuilder names = new StringBuilder();
				foreach (Process item in Processes)
				{
					if (names.Length > 0)
					{
						names.Append(", ");
					}
					string name;
					try
					{
						name = item.MainModule.FileName;
					}
					catch (Exception)
					{
						name = item.ProcessName;
					}
					names.Append(name);
				}
				return names.ToString();
			}
		}
	}
}
