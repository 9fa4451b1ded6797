/*
 * Adds a machine-level code group granting full trust to every file under the given folder by
 * running the caspol tool from the runtime directory, logging each step through QuickLogger. When
 * the runtime reports code access security off or the tool is missing, it only logs and returns; a
 * nonzero exit code from the tool becomes an InvalidOperationException carrying its output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using SybeNixSetupHelperLibrary.Helper;

namespace SybeNixSetupHelperLibrary.Work
{
    /// <summary>
    /// Grants the applications folder full trust in the machine's .NET security policy (needed where
    /// the client runs from a network share), through the runtime's own caspol tool.
    /// </summary>
    public static class CasPolController
    {
        public static void PerformActionAdjustCasPol(string applicationsFolderPath)
        {
            if (!SecurityManager.SecurityEnabled)
            {
                QuickLogger.Log("Code access security is off in this runtime; no policy to adjust.");
                return;
            }

            var casPolFilePath = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "caspol.exe");
            if (!File.Exists(casPolFilePath))
            {
                QuickLogger.Log("No caspol tool at '{0}'; no policy to adjust.", casPolFilePath);
                return;
            }

            var url = "file://" + applicationsFolderPath.TrimEnd('\\') + "\\*";
            var arguments = $"-quiet -machine -addgroup All_Code -url \"{url}\" FullTrust -name \"SybeNix Management\"";
            QuickLogger.Log("Running '{0}' {1}.", casPolFilePath, arguments);

            var startInfo = new ProcessStartInfo(casPolFilePath, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(startInfo))
            {
                // Reading all output before waiting keeps the tool from blocking on a full output
                // pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                QuickLogger.Log("caspol: {0}", output.Trim());
                if (process.ExitCode != 0)
                    throw new InvalidOperationException($"caspol exited with code {process.ExitCode}: {output.Trim()}");
            }
        }
    }
}
