using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Ralvenor.VoyagerLibrary.Core.Logging
{
    public enum LogType
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Critical,
        Information = Info,
        Normal = Info,
        Colored = Info,
        HyperLink = Info
    }

    /// <summary>
    /// Gives the value of one file path macro; a resolver leaves the value untouched for macros
    /// it does not know.
    /// </summary>
    public delegate void ExpandFilePathMacrosResolver(string macroName, ref string macroValueToReplaceWith);

    public sealed class ExpandFilePathMacrosResolverWrapper
    {
        public ExpandFilePathMacrosResolverWrapper(ExpandFilePathMacrosResolver resolver)
        {
            Resolver = resolver;
        }

        internal ExpandFilePathMacrosResolver Resolver { get; }
    }

    public class LogCentralFindConfigurationFilePathResult
    {
        /// <summary>
        /// The logging configuration file; an empty path means: use no configuration file.
        /// </summary>
        public string LogFileConfigurationPath { get; set; }
    }

    public delegate LogCentralFindConfigurationFilePathResult LogCentralFindConfigurationFilePathEventHandler(object sender);

    public class LogCentralRequestMoreInformationEventArgs : EventArgs
    {
        public LogCentralRequestMoreInformationEventArgs(LogType type)
        {
            Type = type;
        }

        public LogType Type { get; }
        public StringBuilder MoreInformationMessage { get; } = new();
    }

    /// <summary>
    /// The application's log: every entry goes to the console and, once configured, to the log
    /// file. The configuration is a log4net-style XML file (the first appender's "File" parameter
    /// names the log file, the root level the lowest level written); without one the log file is
    /// LogFiles\&lt;application&gt;.log under the user's local application data folder. The first entry
    /// configures logging if nobody did.
    /// </summary>
    public sealed class LogCentral
    {
        private static readonly Lazy<LogCentral> _current = new(() => new LogCentral());
        private static readonly Regex MacroRegex = new(@"\$[\{\(]([^\}\)]+)[\}\)]", RegexOptions.Compiled);
        private readonly object _sync = new();
        private LogType _minimumType = LogType.Trace;
        private string _logFilePath;

        public static LogCentral Current => _current.Value;

        public static bool IsConfigured { get; private set; }

        public static ExpandFilePathMacrosResolverWrapper MacroResolver { get; set; }

        public static event LogCentralFindConfigurationFilePathEventHandler FindConfigurationFilePath;

        public event EventHandler<LogCentralRequestMoreInformationEventArgs> RequestMoreInformation;

        public bool EnableMoreInformationEvents { get; set; }

        /// <summary>
        /// The built-in macro names, e.g. "SpecialFolder.AppData" for ${SpecialFolder.AppData}.
        /// </summary>
        public static string[] FilePathMacroNames =>
            Enum.GetNames(typeof(Environment.SpecialFolder)).Select(n => "SpecialFolder." + n)
                .Concat(["ApplicationFolder", "TempFolder"]).ToArray();

        /// <summary>
        /// Replaces ${Name} and $(Name) macros (the host's MacroResolver first, then the built-in
        /// ones) and %VARIABLE% environment variables; unknown macros stay as they are.
        /// </summary>
        public static string ExpandFilePathMacros(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return filePath;
            var result = MacroRegex.Replace(filePath, m =>
            {
                var name = m.Groups[1].Value;
                string value = null;
                MacroResolver?.Resolver?.Invoke(name, ref value);
                return value ?? builtInMacro(name) ?? m.Value;
            });
            return Environment.ExpandEnvironmentVariables(result);
        }

        private static string builtInMacro(string name)
        {
            if (name.StartsWith("SpecialFolder.", StringComparison.OrdinalIgnoreCase) &&
                Enum.TryParse(name.Substring("SpecialFolder.".Length), true, out Environment.SpecialFolder folder))
                return Environment.GetFolderPath(folder);
            if (string.Equals(name, "ApplicationFolder", StringComparison.OrdinalIgnoreCase))
                return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            if (string.Equals(name, "TempFolder", StringComparison.OrdinalIgnoreCase))
                return Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar);
            return null;
        }

        /// <summary>
        /// Asks the FindConfigurationFilePath handlers for the configuration file; without a
        /// handler the file &lt;application&gt;.logging.config beside the program is used if present.
        /// </summary>
        public void ConfigureLogging()
        {
            string path = null;
            var handlers = FindConfigurationFilePath;
            if (handlers != null)
            {
                foreach (LogCentralFindConfigurationFilePathEventHandler handler in handlers.GetInvocationList())
                {
                    var p = handler(this)?.LogFileConfigurationPath;
                    if (p != null)
                    {
                        path = p;
                        break;
                    }
                }
            }
            else
            {
                path = Path.Combine(AppContext.BaseDirectory, applicationName + ".logging.config");
            }
            ConfigureLogging(!string.IsNullOrEmpty(path) && File.Exists(path) ? new FileInfo(path) : null);
        }

        public void ConfigureLogging(FileInfo configurationFile)
        {
            string file = null;
            var minimum = LogType.Trace;
            if (configurationFile is { Exists: true })
            {
                var doc = new XmlDocument();
                doc.Load(configurationFile.FullName);
                var fileNode = doc.SelectSingleNode("//log4net/appender/param[@name='File']/@value") ??
                               doc.SelectSingleNode("//log4net/appender/file/@value");
                file = fileNode?.Value;
                minimum = (doc.SelectSingleNode("//log4net/root/level/@value")?.Value ?? "ALL").ToUpperInvariant() switch
                {
                    "DEBUG" => LogType.Debug,
                    "INFO" => LogType.Info,
                    "WARN" => LogType.Warning,
                    "ERROR" => LogType.Error,
                    "FATAL" => LogType.Critical,
                    "OFF" => (LogType)int.MaxValue,
                    _ => LogType.Trace
                };
            }
            file ??= Path.Combine("${SpecialFolder.LocalApplicationData}", applicationName, "LogFiles", applicationName + ".log");
            lock (_sync)
            {
                _logFilePath = ExpandFilePathMacros(file.Replace('\\', Path.DirectorySeparatorChar));
                _minimumType = minimum;
                IsConfigured = true;
            }
        }

        /// <summary>
        /// The log file entries are written to, once configured.
        /// </summary>
        public string LogFilePath => _logFilePath;

        public bool IsLoggingEnabled(LogType type) => type >= _minimumType;

        /// <summary>
        /// Entries are written through at once, so there is nothing left to flush but the console.
        /// </summary>
        public void Flush() => Console.Out.Flush();

        public void Trace(string message, params object[] args) => write(LogType.Trace, null, message, args);
        public void Debug(string message, params object[] args) => write(LogType.Debug, null, message, args);
        public void Debug(Exception exception, string message = null, params object[] args) => write(LogType.Debug, exception, message, args);
        public void Info(string message, params object[] args) => write(LogType.Info, null, message, args);
        public void Info(Exception exception, string message = null, params object[] args) => write(LogType.Info, exception, message, args);
        public void Warn(string message, params object[] args) => write(LogType.Warning, null, message, args);
        public void Warn(Exception exception, string message = null, params object[] args) => write(LogType.Warning, exception, message, args);
        public void Error(string message, params object[] args) => write(LogType.Error, null, message, args);
        public void Error(Exception exception, string message = null, params object[] args) => write(LogType.Error, exception, message, args);
        public void LogInfo(string message, params object[] args) => Info(message, args);
        public void LogInfo(Exception exception, string message = null, params object[] args) => Info(exception, message, args);
        public void LogWarn(string message, params object[] args) => Warn(message, args);
        public void LogWarn(Exception exception, string message = null, params object[] args) => Warn(exception, message, args);
        public void LogError(string message, params object[] args) => Error(message, args);
        public void LogError(Exception exception, string message = null, params object[] args) => Error(exception, message, args);
        public void LogFatal(string message, params object[] args) => write(LogType.Critical, null, message, args);
        public void LogFatal(Exception exception, string message = null, params object[] args) => write(LogType.Critical, exception, message, args);

        private static string applicationName =>
            (Assembly.GetEntryAssembly()?.GetName().Name ?? AppDomain.CurrentDomain.FriendlyName).Replace(Path.DirectorySeparatorChar, '_');

        private void write(LogType type, Exception exception, string message, object[] args)
        {
            if (!IsConfigured)
            {
                lock (_sync)
                {
                    if (!IsConfigured) ConfigureLogging();
                }
            }
            if (!IsLoggingEnabled(type)) return;

            var text = args is { Length: > 0 } && message != null ? string.Format(CultureInfo.InvariantCulture, message, args) : message;
            if (exception != null) text = string.IsNullOrEmpty(text) ? exception.ToString() : text + Environment.NewLine + exception;
            if (EnableMoreInformationEvents && RequestMoreInformation != null)
            {
                var e = new LogCentralRequestMoreInformationEventArgs(type);
                RequestMoreInformation(this, e);
                text += e.MoreInformationMessage;
            }
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss,fff} [{1}] {2,-5} - {3}",
                DateTime.Now, Environment.CurrentManagedThreadId, levelName(type), text);

            lock (_sync)
            {
                Console.WriteLine(line);
                if (string.IsNullOrEmpty(_logFilePath)) return;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_logFilePath)!);
                    File.AppendAllText(_logFilePath, line + Environment.NewLine, Encoding.UTF8);
                }
                catch (Exception x) when (x is IOException or UnauthorizedAccessException)
                {
                    Console.WriteLine($"Cannot write to log file '{_logFilePath}': {x.Message}");
                }
            }
        }

        private static string levelName(LogType type) => type switch
        {
            LogType.Trace or LogType.Debug => "DEBUG",
            LogType.Warning => "WARN",
            LogType.Error => "ERROR",
            LogType.Critical => "FATAL",
            _ => "INFO"
        };
    }
}
