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
        Critical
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

    /// <summary>
    /// Answers a <see cref="LogCentralFindConfigurationFilePathResult"/> or the path itself as a string.
    /// </summary>
    public delegate object LogCentralFindConfigurationFilePathEventHandler(object sender);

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
    public sealed class LogCentral : Logger
    {
        private static readonly Lazy<LogCentral> _current = new(() => new LogCentral());
        private static readonly Regex MacroRegex = new(@"\$[\{\(]([^\}\)]+)[\}\)]", RegexOptions.Compiled);
        private readonly object _sync = new();
        private readonly Dictionary<string, Logger> _loggers = new(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> _namedLoggerFiles = new(StringComparer.OrdinalIgnoreCase);

        private LogCentral() : base(null)
        {
        }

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
        /// ones, ${Environment.&lt;property&gt;} among them) and %VARIABLE% environment variables; unknown
        /// macros stay as they are.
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
            // ${Environment.UserName}, ${Environment.MachineName} …: a static property of System.Environment.
            if (name.StartsWith("Environment.", StringComparison.OrdinalIgnoreCase))
                return typeof(Environment).GetProperty(name.Substring("Environment.".Length),
                    BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null)?.ToString();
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
                    var answer = handler(this);
                    var p = answer as string ?? (answer as LogCentralFindConfigurationFilePathResult)?.LogFileConfigurationPath;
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
            var namedFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (configurationFile is { Exists: true })
            {
                var doc = new XmlDocument();
                doc.Load(configurationFile.FullName);
                string appenderFile(string appenderName) =>
                    (doc.SelectSingleNode($"//log4net/appender[@name='{appenderName}']/param[@name='File']/@value") ??
                     doc.SelectSingleNode($"//log4net/appender[@name='{appenderName}']/file/@value"))?.Value;
                var rootAppender = doc.SelectSingleNode("//log4net/root/appender-ref/@ref")?.Value ??
                                   doc.SelectSingleNode("//log4net/appender/@name")?.Value;
                file = rootAppender == null ? null : appenderFile(rootAppender);
                minimum = levelOf(doc.SelectSingleNode("//log4net/root/level/@value")?.Value);
                foreach (XmlElement logger in doc.SelectNodes("//log4net/logger")!)
                {
                    var appender = logger.SelectSingleNode("appender-ref/@ref")?.Value;
                    var loggerFile = appender == null ? null : appenderFile(appender);
                    if (loggerFile != null) namedFiles[logger.GetAttribute("name")] = expand(loggerFile);
                }
            }
            file ??= Path.Combine("${SpecialFolder.LocalApplicationData}", applicationName, "LogFiles", applicationName + ".log");
            lock (_sync)
            {
                FilePath = expand(file);
                MinimumType = minimum;
                _namedLoggerFiles = namedFiles;
                foreach (var logger in _loggers.Values) logger.FilePath = null;
                IsConfigured = true;
            }
        }

        /// <summary>
        /// The file a named logger writes to.
        /// </summary>
        internal string FilePathOf(string loggerName) =>
            loggerName != null && _namedLoggerFiles.TryGetValue(loggerName, out var f) ? f : FilePath;

        internal object SyncRoot => _sync;

        private static string applicationName =>
            (Assembly.GetEntryAssembly()?.GetName().Name ?? AppDomain.CurrentDomain.FriendlyName).Replace(Path.DirectorySeparatorChar, '_');

        private static string expand(string file) => ExpandFilePathMacros(file.Replace('\\', Path.DirectorySeparatorChar));

        private static LogType levelOf(string level) => (level ?? "ALL").ToUpperInvariant() switch
        {
            "DEBUG" => LogType.Debug,
            "INFO" => LogType.Info,
            "WARN" => LogType.Warning,
            "ERROR" => LogType.Error,
            "FATAL" => LogType.Critical,
            "OFF" => (LogType)int.MaxValue,
            _ => LogType.Trace
        };

        /// <summary>
        /// The logger of the given name: a logger the configuration names (log4net "logger"
        /// element) writes to the file of its appender, any other to the application's log file.
        /// </summary>
        public Logger this[string name]
        {
            get
            {
                lock (_sync)
                {
                    if (!_loggers.TryGetValue(name, out var logger))
                    {
                        logger = new Logger(name);
                        _loggers[name] = logger;
                    }
                    return logger;
                }
            }
        }

        internal void EnsureConfigured()
        {
            if (IsConfigured) return;
            lock (_sync)
            {
                if (!IsConfigured) ConfigureLogging();
            }
        }

        internal string AddMoreInformation(LogType type, string text)
        {
            if (!EnableMoreInformationEvents || RequestMoreInformation == null) return text;
            var e = new LogCentralRequestMoreInformationEventArgs(type);
            RequestMoreInformation(this, e);
            return text + e.MoreInformationMessage;
        }
    }
}
