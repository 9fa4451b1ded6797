/*
 * Builds a plain-text block of "Label: value" lines about the machine, user, operating system,
 * process, runtime and culture, plus the current time. The text is built anew at each read of All,
 * so it shows the state at that moment.
 */
using System.Text;

namespace Ralvenor.VoyagerLibrary.Core.Logging
{
    /// <summary>
    /// The environment a log was written in, as plain text for support archives.
    /// </summary>
    public static partial class LoggingInformation
    {
        public static string All
        {
            get
            {
                var builder = new StringBuilder();
                builder.AppendLine($"Machine: {Environment.MachineName}");
                builder.AppendLine($"User: {Environment.UserDomainName}\\{Environment.UserName}");
                builder.AppendLine($"Operating system: {Environment.OSVersion}");
                builder.AppendLine($"64-bit process: {Environment.Is64BitProcess}");
                builder.AppendLine($"Runtime: {Environment.Version}");
                builder.AppendLine($"Processors: {Environment.ProcessorCount}");
                // The process's working set in bytes.
                builder.AppendLine($"Working set: {Environment.WorkingSet}");
                builder.AppendLine($"Current directory: {Environment.CurrentDirectory}");
                builder.AppendLine($"Culture: {System.Globalization.CultureInfo.CurrentCulture.Name}");
                // Round-trip format, local time with its UTC offset.
                builder.AppendLine($"Time: {DateTime.Now:O}");
                return builder.ToString();
            }
        }
    }
}
