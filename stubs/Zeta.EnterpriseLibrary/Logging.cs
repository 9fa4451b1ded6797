// Stand-in for Zeta.EnterpriseLibrary.Logging, written from the callers in this repository.
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Zeta.EnterpriseLibrary.Logging;

public static class LoggingInformation
{
    /// <summary>
    /// A text describing the machine, the user and the process, to go along with a log message.
    /// </summary>
    public static string All
    {
        get
        {
            var process = Process.GetCurrentProcess();
            return new StringBuilder()
                .AppendLine($"Date: {DateTime.Now:O}")
                .AppendLine($"Machine: {Environment.MachineName}")
                .AppendLine($"User: {Environment.UserDomainName}\\{Environment.UserName}")
                .AppendLine($"Operating system: {RuntimeInformation.OSDescription} ({RuntimeInformation.OSArchitecture})")
                .AppendLine($"Runtime: {RuntimeInformation.FrameworkDescription}")
                .AppendLine($"Process: {process.ProcessName} ({process.Id}), {(Environment.Is64BitProcess ? 64 : 32)} bit")
                .AppendLine($"Command line: {Environment.CommandLine}")
                .AppendLine($"Current directory: {Environment.CurrentDirectory}")
                .AppendLine($"Working set: {process.WorkingSet64 / 1024 / 1024} MB")
                .ToString();
        }
    }
}
