/*
 * Writes log entries to the console and, once a path is known, to a log file, and offers helpers
 * for exception text. Every level method, the LogX aliases included, ends in write. write has
 * LogCentral.Current configure itself, drops entries below the central's minimum type, builds the
 * text from message, arguments and exception, lets the central add to it, masks password values
 * and prefixes timestamp, thread id and level name. All loggers share the central's SyncRoot for
 * output, as well as the static regex and masking switch. LoggerExtensions forwards to LogCentral
 * and finds the meaningful message inside wrapped exceptions.
 */
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Ralvenor.VoyagerLibrary.Core.Logging
{
    /// <summary>
    /// A writer of log entries; LogCentral.Current is the application's logger,
    /// LogCentral.Current["name"] a named one.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Matches "password" or "pwd" in any case, optional spaces, "=" and the value up to ";" or
        /// whitespace; "Server=x;Pwd = abc;User=y" becomes "Server=x;Pwd=*****;User=y", keeping the
        /// key's casing but not its spaces.
        /// </summary>
        private static readonly Regex PasswordRegex = new(@"(password|pwd)\s*=\s*[^;\s]*", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        internal Logger(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Null until LogFilePath first asks LogCentral for this logger's path; the answer is
        /// cached from then on.
        /// </summary>
        internal string FilePath { get; set; }

        internal LogType MinimumType { get; set; } = LogType.Trace;

        /// <summary>
        /// When false (the default), password values in log entries are masked.
        /// </summary>
        public static bool GloballyDisablePasswordProtection { get; set; }

        /// <summary>
        /// The full report of an exception: type, message and stack trace of it and of every inner
        /// exception, outermost first.
        /// </summary>
        public static string MakeTraceMessage(Exception exception)
        {
            var sb = new StringBuilder();
            var level = 0;
            // level counts the depth so that the separator goes only before inner exceptions; a
            // null exception gives an empty string.
            for (var e = exception; e != null; e = e.InnerException, level++)
            {
                if (level > 0) sb.AppendLine().AppendLine("--- Inner exception ---");
                sb.AppendLine($"{e.GetType().FullName}: {e.Message}");
                // An exception that was never thrown has no stack trace, so only its type and
                // message line is written.
                if (!string.IsNullOrEmpty(e.StackTrace)) sb.AppendLine(e.StackTrace);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Puts the indent in front of every line of the text.
        /// </summary>
        public static string IndentText(string text, string indent)
        {
            // Null or empty text comes back unchanged, without an indent.
            if (string.IsNullOrEmpty(text)) return text;
            // Splitting after turning CRLF into LF treats both line endings alike; "a\r\nb" with
            // indent "  " gives "  a" and "  b" joined by Environment.NewLine.
            var lines = text.Replace("\r\n", "\n").Split('\n');
            return string.Join(Environment.NewLine, lines.Select(l => indent + l));
        }

        /// <summary>
        /// The log file entries are written to, once configured.
        /// </summary>
        public string LogFilePath => FilePath ??= LogCentral.Current.FilePathOf(Name);

        /// <summary>
        /// Compares against LogCentral.Current's minimum type, not this logger's own.
        /// </summary>
        public bool IsLoggingEnabled(LogType type) => type >= LogCentral.Current.MinimumType;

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
        /// <summary>
        /// Aliases that forward to Info, Warn and Error; LogFatal writes the Critical type, shown
        /// as FATAL.
        /// </summary>
        public void LogInfo(string message, params object[] args) => Info(message, args);
        public void LogInfo(Exception exception, string message = null, params object[] args) => Info(exception, message, args);
        public void LogWarn(string message, params object[] args) => Warn(message, args);
        public void LogWarn(Exception exception, string message = null, params object[] args) => Warn(exception, message, args);
        public void LogError(string message, params object[] args) => Error(message, args);
        public void LogError(Exception exception, string message = null, params object[] args) => Error(exception, message, args);
        public void LogFatal(string message, params object[] args) => write(LogType.Critical, null, message, args);
        public void LogFatal(Exception exception, string message = null, params object[] args) => write(LogType.Critical, exception, message, args);


        private void write(LogType type, Exception exception, string message, object[] args)
        {
            var central = LogCentral.Current;
            // Runs before the level check, which reads the central's MinimumType.
            central.EnsureConfigured();
            if (!IsLoggingEnabled(type)) return;

            // LogWarn("text", exception) passes the exception as the only argument.
            if (exception == null && args is [Exception onlyArgument])
            {
                exception = onlyArgument;
                // Clearing args keeps the exception from being fed to string.Format as {0}.
                args = null;
            }
            // Formats only when there are arguments, so a plain message with braces such as "{x}"
            // is written as is; Info("a {0}", 5) gives "a 5".
            var text = args is { Length: > 0 } && message != null ? string.Format(CultureInfo.InvariantCulture, message, args) : message;
            // An exception without text is written alone; otherwise it follows the text on a new
            // line.
            if (exception != null) text = string.IsNullOrEmpty(text) ? exception.ToString() : text + Environment.NewLine + exception;
            // Added before masking, so password values in the added text are masked too.
            text = central.AddMoreInformation(type, text);
            // text is null when the message is null and there is no exception; the line then ends
            // after the dash.
            if (!GloballyDisablePasswordProtection && text != null)
                text = PasswordRegex.Replace(text, "$1=*****");
            // Local time with milliseconds after a comma; the level is left-aligned in five
            // characters, so "WARN" and "INFO" line up with "DEBUG".
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss,fff} [{1}] {2,-5} - {3}",
                DateTime.Now, Environment.CurrentManagedThreadId, levelName(type), text);

            // One lock for console and file, so lines from concurrent threads and from other
            // loggers using this central don't interleave.
            lock (central.SyncRoot)
            {
                Console.WriteLine(line);
                var path = LogFilePath;
                // Without a path the entry goes to the console only.
                if (string.IsNullOrEmpty(path)) return;
                try
                {
                    // Created on every write; the call does nothing when the folder exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                    File.AppendAllText(path, line + Environment.NewLine, Encoding.UTF8);
                }
                catch (Exception x) when (x is IOException or UnauthorizedAccessException)
                {
                    Console.WriteLine($"Cannot write to log file '{path}': {x.Message}");
                }
            }
        }

        /// <summary>
        /// Trace and Debug share "DEBUG"; Info and any other value give "INFO".
        /// </summary>
        private static string levelName(LogType type) => type switch
        {
            LogType.Trace or LogType.Debug => "DEBUG",
            LogType.Warning => "WARN",
            LogType.Error => "ERROR",
            LogType.Critical => "FATAL",
            _ => "INFO"
        };
    }

    public static class LoggerExtensions
    {
        public static void Info(LogCentral logCentral, string message) => logCentral.Info(message);
        public static void Warn(LogCentral logCentral, Exception exception, string message) => logCentral.Warn(exception, message);
        public static void Error(LogCentral logCentral, Exception exception) => logCentral.Error(exception);

        /// <summary>
        /// The message that says what went wrong: wrappers without their own text (reflection
        /// calls, single-exception aggregates) are skipped.
        /// </summary>
        public static string GetMessageIntelligent(this Exception exception)
        {
            // Repeats for nested wrappers: a TargetInvocationException around a one-item
            // AggregateException around InvalidOperationException("x") gives "x". An aggregate of
            // two stops the loop and its own message is returned.
            while (exception is TargetInvocationException { InnerException: not null } ||
                   exception is AggregateException { InnerExceptions.Count: 1 })
            {
                exception = exception.InnerException;
            }
            // A null exception gives null.
            return exception?.Message;
        }
    }
}
