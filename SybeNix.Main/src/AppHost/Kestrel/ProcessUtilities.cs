using System;
using System.Diagnostics;
using System.Management;
using System.Text;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Main.AppHost.Kestrel
{
    /// <summary>
    /// Process class extension methods
    /// </summary>
    public static class ProcessUtilities
    {
        /// <summary>
        /// Get process command line
        /// </summary>
        public static string GetCommandLine(this Process process)
        {
            // Returns an empty string rather than throwing when there is no process or it has
            // already exited, so callers can log the result without a null check.
            if (process == null || process.HasExited)
            {
                return string.Empty;
            }
            // Reading MainModule can throw for processes of another bitness or with higher rights;
            // nothing here catches that.
            StringBuilder sb = new StringBuilder(process.MainModule.FileName);

            // do not forget do put a space between your file name and variables
            // naive approach of just adding all of the arguments one after another
            // will result in: “C:\Windows\System32\svchost.exeLocalSystemNetworkServiceNoNetwork”
            sb.Append(" ");

            // The WMI query is keyed by the process id, so it matches at most one Win32_Process
            // entry.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT CommandLine FROM Win32_Process WHERE ProcessId = {process.Id}"))
            {
                //wmi returns a list of all the things you can query for at this moment
                foreach (ManagementObject obj in searcher.Get())
                {
                    // WMI's CommandLine normally starts with the executable path too, so the
                    // result usually holds the path twice, for example "C:\a.exe C:\a.exe -x ".
                    sb.Append(obj["CommandLine"]);
                    sb.Append(" ");
                }
            }
            // The result always ends with a trailing space.
            return sb.ToString();
        }

        /// <summary>
        /// Kill process and every process it started
        /// </summary>
        public static void KillProcessTree(this Process root)
        {
            // Start with the main process and work our way down the branches
            // of the process tree killing each orphaned process along the way:
            killProcessAndChildren(root.Id);
        }

        /// <summary>
        /// Kill process and every process spawned by it
        /// </summary>
        private static void killProcessAndChildren(int pid)
        {
            // Cannot close 'system idle process'.
            if (pid <= 0)
            {
                // Ids of zero or below are skipped, so the idle process and invalid ids never
                // reach WMI.
                return;
            }

            try
            {
                // Finds direct children by ParentProcessID; with recursion this walks the whole
                // tree depth first.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher($"Select * From Win32_Process Where ParentProcessID={pid}"))
                using (ManagementObjectCollection children = searcher.Get())
                {
                    foreach (ManagementObject mo in children)
                    {
                        // Recursing before the kill below means children die before their parent,
                        // deepest level first.
                        killProcessAndChildren(ConvertHelper.ToInt32(mo["ProcessID"]));
                    }
                }

                // We must kill child processes first!
                try
                {
                    // A child may exit between the WMI query and this call; GetProcessById then
                    // throws, and the inner catch swallows it.
                    LogCentral.Current.Info($"About to kill process {pid}.");
                    Process proc = Process.GetProcessById(pid);
                    proc.Kill();
                }
                catch (Exception) { /* process already exited */ }
            }
            catch (Exception exception)
            {
                // Any failure in the WMI query is logged and ends this branch only; sibling
                // branches keep going in the caller's loop.
                LogCentral.Current.Warn(exception, "Fehler beim Beenden des Prozesses.");
            }
        }

        /// <summary>
        /// Get parent of this process, null if failed
        /// </summary>
        /// <param name="p">Process</param>
        /// <returns>parent Process or null if failed</returns>
        public static Process GetParent(this Process p)
        {
            try
            {
                // Windows reuses ids, so the id found here may belong to a newer process that is
                // not the real parent.
                int parentId = GetParentProcessId(p);
                // Zero signals failure or no parent, and this method turns it into null.
                if (parentId <= 0)
                {
                    return null;
                }
                return Process.GetProcessById(parentId);
            }
            catch (Exception exception)
            {
                LogCentral.Current.Warn(exception, "Fehler beim Ermitteln des Parent-Prozesses.");
                // Failures are logged and become null, so callers never see an exception from this
                // method.
                return null;
            }
        }

        /// <summary>
        /// Get parent process ID, 0 if failed
        /// </summary>
        private static int GetParentProcessId(Process p)
        {
            try
            {
                // Win32_Process is keyed by Handle, which holds the process id as a string.
                ManagementObject mo = new ManagementObject("win32_process.handle='" + p.Id + "'");
                mo.Get();
                // Convert.ToInt32 turns a missing value into zero, which callers read as no
                // parent.
                return Convert.ToInt32(mo["ParentProcessId"]);
            }
            catch (Exception exception)
            {
                LogCentral.Current.Warn(exception, "Fehler beim Ermitteln des Parent-Prozesses.");
                // Zero doubles as both failure and no parent.
                return 0;
            }
        }

        /// <summary>
        /// Get child and parent processes of this process
        /// </summary>
        private static void getProcessAndChildren(Process[] plist,
          Process parent, List<Process> output, int indent)
        {
            // Add all children
            foreach (Process child in plist)
            {
                // This makes one WMI query per process in plist at every level, so the cost grows
                // with list size times tree depth.
                if (GetParentProcessId(child) == parent.Id)
                {
                    // The recursion appends the children before their parent, so the list ends up
                    // ordered bottom first.
                    getProcessAndChildren(plist, child, output, indent + 1);
                }
            }

            // Add parent - will be bottom first
            output.Add(parent);
        }
    }
}
