using System;
using System.Diagnostics;
using System.IO;

namespace SybeNixSetupHelperLibrary.Helper
{
    /// <summary>
    /// The setup's log: each line, with its time, goes to the trace and is appended to
    /// "SybeNix Client Setup.log" in the temporary folder.
    /// </summary>
    public static class QuickLogger
    {
        private static readonly object _sync = new object();

        public static string LogFilePath => Path.Combine(Path.GetTempPath(), "SybeNix Client Setup.log");

        /// <summary>
        /// Without arguments the message is written as it is, so braces in an error text need no escaping.
        /// </summary>
        public static void Log(string format, params object[] args)
        {
            var message = args == null || args.Length == 0 ? format : string.Format(format, args);
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}";
            Trace.WriteLine(line);

            // Logging never stops the setup.
            try
            {
                lock (_sync) File.AppendAllText(LogFilePath, line + Environment.NewLine);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
