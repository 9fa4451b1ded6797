/*
 * Configures LogCentral from a log4net file in a temporary folder and checks what reaches the log.
 * The root level of INFO drops Debug entries, a Warn entry carries its formatted text with the
 * password masked plus the exception, and IsLoggingEnabled reports Debug as off.
 */
using Ralvenor.VoyagerLibrary.Core.Logging;
using Xunit;

namespace SybeNix.Tests.VoyagerCore;

public class LogCentralTests
{
    [Fact]
    public void Entries_go_to_the_file_the_logging_configuration_names()
    {
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "logcentral-" + Guid.NewGuid().ToString("N")));
        try
        {
            var logFile = Path.Combine(folder.FullName, "app.log");
            var config = Path.Combine(folder.FullName, "app.logging.config");
            File.WriteAllText(config, $@"<configuration><log4net>
  <appender name=""RollingLogFileAppender""><param name=""File"" value=""{logFile}"" /></appender>
  <root><level value=""INFO"" /><appender-ref ref=""RollingLogFileAppender"" /></root>
</log4net></configuration>");

            LogCentral.Current.ConfigureLogging(new FileInfo(config));
            // Debug is below the INFO level of the root, so this entry must not appear in the
            // file.
            LogCentral.Current.Debug("not written below INFO");
            LogCentral.Current.Warn(new InvalidOperationException("boom"), "Copying {0} failed, password=secret", "a.txt");

            var text = File.ReadAllText(logFile);
            // Both the {0} argument and the password masking are applied to the written entry.
            Assert.Contains("WARN  - Copying a.txt failed, password=*****", text);
            Assert.Contains("System.InvalidOperationException: boom", text);
            Assert.DoesNotContain("not written", text);
            Assert.False(LogCentral.Current.IsLoggingEnabled(LogType.Debug));
        }
        finally
        {
            // Passing null resets the logging configuration before the folder holding the log file
            // is deleted.
            LogCentral.Current.ConfigureLogging(null);
            folder.Delete(true);
        }
    }
}
