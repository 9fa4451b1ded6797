/*
 * Switches NLog between three states: a rotating log file under the base folder, the host's "NLog"
 * configuration section, or an empty configuration that discards everything. A small text
 * preference file decides which state applies. At startup the preference is read and applied.
 * TrySetEnabled probes write access, replaces the preference file, swaps LogManager.Configuration,
 * and restores both the old file bytes and the old NLog configuration if any step throws. Each
 * public method holds the same lock, so preference reads and writes and the global configuration
 * swaps never interleave. _lastFailure is shared state that startup, preference reads and changes
 * all update.
 */
using System.Globalization;
using System.Security;
using Microsoft.Extensions.Configuration;
using NLog;
using NLog.Config;
using NLog.Extensions.Logging;
using NLog.Targets;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.WebMvcApplication.Code.Logging
{
    public sealed class WebLoggingConfigurationManager
    {
        /// <summary>
        /// The preference file holds one of these two words; it is trimmed and compared without
        /// regard to case.
        /// </summary>
        public const string PreferenceFileName = "WebLogging.config";
        public const string EnabledPreference = "enabled";
        public const string DisabledPreference = "disabled";

        /// <summary>
        /// Must match the target key in the in-memory keys built by ApplyEnabledConfiguration,
        /// because rule 0 writes to this name.
        /// </summary>
        private const string FileTargetName = "garravio-web-file";
        private const string LogFolderName = "log";
        private const string LogFileName = "garravio-web.log";
        /// <summary>
        /// NLog replaces the # placeholder with the archive sequence number.
        /// </summary>
        private const string ArchiveFileName = "garravio-web.{#####}.log";
        private const string LogLayout =
            "${longdate} [${level:uppercase=true}] ${message} " +
            "${exception:format=Message,StackTrace,Data:maxInnerExceptionLevel=10}";
        /// <summary>
        /// 5 × 1024 × 1024 = 5,242,880 bytes; the active file is archived once it grows past this
        /// size.
        /// </summary>
        private const long ArchiveAboveSize = 5L * 1024L * 1024L;
        private const int MaxArchiveFiles = 5;

        /// <summary>
        /// Guards both the preference file and the process-wide LogManager.Configuration swaps.
        /// </summary>
        private readonly object _syncRoot = new();
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Latest error message, reported through WebLoggingStatus.LastFailure; a successful change
        /// clears it.
        /// </summary>
        private string? _lastFailure;

        public WebLoggingConfigurationManager(
            IConfiguration configuration,
            string baseFolderPath)
        {
            _configuration = configuration;
            // Resolved once, so all derived paths stay absolute even if the current directory
            // changes later.
            BaseFolderPath = Path.GetFullPath(baseFolderPath);
        }

        public string BaseFolderPath { get; }
        public string PreferenceFilePath => Path.Combine(BaseFolderPath, PreferenceFileName);
        public string LogFolderPath => Path.Combine(BaseFolderPath, LogFolderName);
        public string LogFilePath => Path.Combine(LogFolderPath, LogFileName);

        public WebLoggingStatus ApplyStartupConfiguration()
        {
            lock (_syncRoot)
            {
                // Cleared before ReadPreference, so a read error that ReadPreference records
                // survives into the check below.
                _lastFailure = null;
                var preference = ReadPreference();
                try
                {
                    ApplyPreference(preference);
                    // For an Invalid preference, the specific read error is kept when there is
                    // one; otherwise a generic message is used. Valid sources clear the failure.
                    _lastFailure = preference.Source == WebLoggingConfigurationSource.Invalid
                        ? _lastFailure ?? "The persisted web logging preference is invalid."
                        : null;
                }
                catch (Exception ex)
                {
                    _lastFailure = ex.Message;
                    // Forces the known empty state, so a half-applied or previous configuration
                    // does not stay active after the failure.
                    ApplyDisabledConfiguration();
                    LogCentral.Current.Warn(
                        ex,
                        $"Web logging startup configuration failed for '{PreferenceFilePath}'.");
                }

                return CreateStatus(preference);
            }
        }

        public WebLoggingStatus GetStatus()
        {
            lock (_syncRoot)
                return CreateStatus(ReadPreference());
        }

        public WebLoggingChangeResult TrySetEnabled(bool enabled)
        {
            lock (_syncRoot)
            {
                PreferenceFileSnapshot? previousPreferenceFile = null;
                // Captured before anything changes, so the catch block can put the exact previous
                // object back.
                var previousConfiguration = LogManager.Configuration;

                try
                {
                    // Taken inside the try; if this read throws, the snapshot stays null and the
                    // file restore is skipped.
                    previousPreferenceFile = CapturePreferenceFile();
                    // The base folder must be writable before the preference file is touched, so a
                    // permission problem fails early and leaves nothing changed.
                    VerifyDirectoryWriteAccess(new DirectoryInfo(BaseFolderPath));

                    if (enabled)
                    {
                        // When enabling, the log folder is created and probed before the
                        // preference is written, so an unwritable folder leaves the old preference
                        // in place.
                        Directory.CreateDirectory(LogFolderPath);
                        VerifyDirectoryWriteAccess(new DirectoryInfo(LogFolderPath));
                    }

                    WritePreference(enabled);

                    if (enabled)
                    {
                        // Enabled: the file configuration is applied first, so the following
                        // message is written into the new log file.
                        ApplyEnabledConfiguration();
                        LogManager.GetLogger(typeof(WebLoggingConfigurationManager).FullName!)
                            .Info("Web server logging was enabled by a server administrator.");
                        LogManager.Flush(TimeSpan.FromSeconds(2));
                    }
                    else
                    {
                        // Disabled: the message is logged and flushed while the old targets are
                        // still active; only then is the empty configuration installed.
                        LogManager.GetLogger(typeof(WebLoggingConfigurationManager).FullName!)
                            .Info("Web server logging was disabled by a server administrator.");
                        LogManager.Flush(TimeSpan.FromSeconds(2));
                        ApplyDisabledConfiguration();
                    }

                    _lastFailure = null;
                    // The status is rebuilt from the file just written, not from the requested
                    // value.
                    return WebLoggingChangeResult.Success(CreateStatus(ReadPreference()));
                }
                catch (Exception ex)
                {
                    // RestorePreferenceFile swallows expected I/O errors, so the NLog
                    // configuration is still restored after it.
                    if (previousPreferenceFile is not null)
                        RestorePreferenceFile(previousPreferenceFile);

                    RestoreNLogConfiguration(previousConfiguration);
                    _lastFailure = ex.Message;
                    LogCentral.Current.Warn(
                        ex,
                        $"Changing web logging to '{enabled}' failed. The previous state was restored.");

                    // IsSuccess stays false here; the failure kind is derived only from the
                    // exception type.
                    return WebLoggingChangeResult.Failure(
                        CreateStatus(ReadPreference()),
                        ClassifyFailure(ex));
                }
            }
        }

        /// <summary>
        /// Only a Persisted preference of true enables the file target. A Persisted false and an
        /// Invalid preference both disable logging. An unknown source throws, which the startup
        /// catch turns into the disabled state.
        /// </summary>
        private void ApplyPreference(WebLoggingPreference preference)
        {
            switch (preference.Source)
            {
                case WebLoggingConfigurationSource.Persisted:
                    if (preference.Enabled == true)
                        ApplyEnabledConfiguration();
                    else
                        ApplyDisabledConfiguration();
                    break;
                case WebLoggingConfigurationSource.AppSettings:
                    ApplyAppSettingsConfiguration();
                    break;
                case WebLoggingConfigurationSource.Invalid:
                    ApplyDisabledConfiguration();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(preference));
            }
        }

        /// <summary>
        /// Builds keys shaped like an appsettings "NLog" section: one file target plus rule 0,
        /// which sends every logger at Trace and above to it. For example, after 5,242,880 bytes
        /// the file rolls into a numbered archive, and at most 5 archives are kept.
        /// </summary>
        private void ApplyEnabledConfiguration()
        {
            Directory.CreateDirectory(LogFolderPath);
            // Throws before LogManager is touched, so a folder that cannot be written leaves the
            // current configuration active.
            VerifyDirectoryWriteAccess(new DirectoryInfo(LogFolderPath));

            var values = new Dictionary<string, string?>
            {
                ["NLog:targets:garravio-web-file:type"] = "File",
                ["NLog:targets:garravio-web-file:fileName"] = LogFilePath,
                ["NLog:targets:garravio-web-file:layout"] = LogLayout,
                ["NLog:targets:garravio-web-file:maxArchiveFiles"] =
                    MaxArchiveFiles.ToString(CultureInfo.InvariantCulture),
                ["NLog:targets:garravio-web-file:archiveFileName"] =
                    Path.Combine(LogFolderPath, ArchiveFileName),
                ["NLog:targets:garravio-web-file:archiveNumbering"] = "Sequence",
                ["NLog:targets:garravio-web-file:archiveAboveSize"] =
                    ArchiveAboveSize.ToString(CultureInfo.InvariantCulture),
                ["NLog:rules:0:logger"] = "*",
                ["NLog:rules:0:minlevel"] = "Trace",
                ["NLog:rules:0:writeTo"] = FileTargetName
            };

            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(values)
                .Build();

            var loggingConfiguration =
                new NLogLoggingConfiguration(configuration.GetSection("NLog"));

            RestoreNLogConfiguration(loggingConfiguration);
        }

        /// <summary>
        /// Re-reads the host's own NLog section each time; it is used when no preference file
        /// exists.
        /// </summary>
        private void ApplyAppSettingsConfiguration()
        {
            var loggingConfiguration =
                new NLogLoggingConfiguration(_configuration.GetSection("NLog"));

            RestoreNLogConfiguration(loggingConfiguration);
        }

        /// <summary>
        /// An empty LoggingConfiguration has no targets or rules, so all log events are dropped.
        /// </summary>
        private static void ApplyDisabledConfiguration()
        {
            RestoreNLogConfiguration(new LoggingConfiguration());
        }

        private static void RestoreNLogConfiguration(LoggingConfiguration? loggingConfiguration)
        {
            // Null becomes the empty configuration. ReconfigExistingLoggers makes loggers that
            // were already created pick up the new rules.
            LogManager.Configuration = loggingConfiguration ?? new LoggingConfiguration();
            LogManager.ReconfigExistingLoggers();
        }

        private WebLoggingStatus CreateStatus(WebLoggingPreference preference)
        {
            // IsEnabled reflects the active NLog configuration, not the preference. For example,
            // an appsettings setup with only non-file targets reports false.
            var configuration = LogManager.Configuration;
            var fileTargetActive = configuration?
                .AllTargets
                .OfType<FileTarget>()
                .Any() == true;

            return new WebLoggingStatus
            {
                IsEnabled = fileTargetActive,
                Source = preference.Source,
                PreferenceIsValid = preference.Source != WebLoggingConfigurationSource.Invalid,
                PreferenceFilePath = PreferenceFilePath,
                LogFolderPath = LogFolderPath,
                LogFilePath = LogFilePath,
                LastFailure = _lastFailure
            };
        }

        /// <summary>
        /// A missing file means AppSettings. "enabled" or "disabled" (after trimming, in any case)
        /// means Persisted. Any other text means Invalid. Expected read errors also yield Invalid
        /// and record the message. For example, a file containing "Enabled" and a newline becomes
        /// Persisted with Enabled true.
        /// </summary>
        private WebLoggingPreference ReadPreference()
        {
            if (!File.Exists(PreferenceFilePath))
            {
                // This counts targets of any type; ApplyPreference ignores Enabled for this
                // source.
                var hasAppSettingsFileTarget = HasAppSettingsFileTarget();
                return new WebLoggingPreference(
                    hasAppSettingsFileTarget,
                    WebLoggingConfigurationSource.AppSettings);
            }

            try
            {
                var text = File.ReadAllText(PreferenceFilePath).Trim();
                if (string.Equals(text, EnabledPreference, StringComparison.OrdinalIgnoreCase))
                    return new WebLoggingPreference(true, WebLoggingConfigurationSource.Persisted);

                if (string.Equals(text, DisabledPreference, StringComparison.OrdinalIgnoreCase))
                    return new WebLoggingPreference(false, WebLoggingConfigurationSource.Persisted);

                return new WebLoggingPreference(null, WebLoggingConfigurationSource.Invalid);
            }
            catch (Exception ex) when (IsExpectedConfigurationException(ex))
            {
                // A side effect: GetStatus can set _lastFailure through this path too.
                _lastFailure = ex.Message;
                LogCentral.Current.Warn(
                    ex,
                    $"The web logging preference could not be read from '{PreferenceFilePath}'.");

                return new WebLoggingPreference(
                    null,
                    WebLoggingConfigurationSource.Invalid);
            }
        }

        private bool HasAppSettingsFileTarget()
        {
            var targetsSection = _configuration.GetSection("NLog:targets");
            return targetsSection.GetChildren().Any();
        }

        private void WritePreference(bool enabled)
        {
            // A unique temporary name in the same folder, so the preference file is only replaced
            // after the full content has been written.
            var temporaryPath = $"{PreferenceFilePath}.{Guid.NewGuid():N}.tmp";
            try
            {
                File.WriteAllText(
                    temporaryPath,
                    (enabled ? EnabledPreference : DisabledPreference) + Environment.NewLine,
                    new System.Text.UTF8Encoding(false));
                File.Move(temporaryPath, PreferenceFilePath, true);
            }
            finally
            {
                // After a successful move the temporary path no longer exists, and File.Delete on
                // a missing file does not throw.
                TryDeleteTemporaryFile(temporaryPath);
            }
        }

        /// <summary>
        /// Records either the raw bytes or that no file existed, so a restore can recreate the file
        /// exactly or delete it.
        /// </summary>
        private PreferenceFileSnapshot CapturePreferenceFile()
        {
            if (!File.Exists(PreferenceFilePath))
                return new PreferenceFileSnapshot(false, null);

            return new PreferenceFileSnapshot(true, File.ReadAllBytes(PreferenceFilePath));
        }

        private void RestorePreferenceFile(PreferenceFileSnapshot snapshot)
        {
            try
            {
                if (snapshot.Existed)
                    File.WriteAllBytes(PreferenceFilePath, snapshot.Content ?? []);
                else
                    File.Delete(PreferenceFilePath);
            }
            catch (Exception ex) when (IsExpectedConfigurationException(ex))
            {
                LogCentral.Current.Warn(
                    ex,
                    $"The previous web logging preference could not be restored at '{PreferenceFilePath}'.");
            }
        }

        /// <summary>
        /// Creates a uniquely named file with CreateNew and writes one byte. DeleteOnClose removes
        /// the file on dispose, and the finally block covers any leftover. Access or I/O exceptions
        /// propagate to the caller.
        /// </summary>
        private static void VerifyDirectoryWriteAccess(DirectoryInfo directory)
        {
            var probePath = Path.Combine(
                directory.FullName,
                $".garravio-write-probe-{Guid.NewGuid():N}.tmp");

            try
            {
                using var stream = new FileStream(
                    probePath,
                    FileMode.CreateNew,
                    FileAccess.Write,
                    FileShare.None,
                    bufferSize: 1,
                    FileOptions.DeleteOnClose);
                stream.WriteByte(0);
            }
            finally
            {
                TryDeleteTemporaryFile(probePath);
            }
        }

        private static void TryDeleteTemporaryFile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception ex) when (IsExpectedConfigurationException(ex))
            {
                LogCentral.Current.Warn(ex, $"Temporary web logging file '{path}' could not be deleted.");
            }
        }

        /// <summary>
        /// These exception kinds are treated as environmental and are only logged by the callers
        /// that filter on them; other kinds propagate.
        /// </summary>
        private static bool IsExpectedConfigurationException(Exception exception)
        {
            return exception is IOException
                || exception is UnauthorizedAccessException
                || exception is InvalidDataException
                || exception is NotSupportedException
                || exception is SecurityException;
        }

        /// <summary>
        /// FileNotFoundException and DirectoryNotFoundException derive from IOException, so they
        /// map to Io. Anything not listed, such as ArgumentOutOfRangeException, maps to Unknown.
        /// </summary>
        private static WebLoggingFailureKind ClassifyFailure(Exception exception)
        {
            return exception switch
            {
                UnauthorizedAccessException => WebLoggingFailureKind.AccessDenied,
                SecurityException => WebLoggingFailureKind.AccessDenied,
                IOException => WebLoggingFailureKind.Io,
                InvalidDataException or NotSupportedException => WebLoggingFailureKind.InvalidConfiguration,
                _ => WebLoggingFailureKind.Unknown
            };
        }

        /// <summary>
        /// Enabled is null only for an Invalid preference.
        /// </summary>
        private sealed record WebLoggingPreference(
            bool? Enabled,
            WebLoggingConfigurationSource Source);

        private sealed record PreferenceFileSnapshot(bool Existed, byte[]? Content);
    }

    public sealed class WebLoggingStatus
    {
        /// <summary>
        /// True only when the active NLog configuration contains a FileTarget.
        /// </summary>
        public bool IsEnabled { get; init; }
        public bool PreferenceIsValid { get; init; }
        public WebLoggingConfigurationSource Source { get; init; }
        public required string PreferenceFilePath { get; init; }
        public required string LogFolderPath { get; init; }
        public required string LogFilePath { get; init; }
        public string? LastFailure { get; init; }
    }

    public sealed class WebLoggingChangeResult
    {
        public bool IsSuccess { get; init; }
        public WebLoggingFailureKind FailureKind { get; init; }
        public required WebLoggingStatus Status { get; init; }

        public static WebLoggingChangeResult Success(WebLoggingStatus status)
        {
            return new WebLoggingChangeResult { IsSuccess = true, Status = status };
        }

        public static WebLoggingChangeResult Failure(
            WebLoggingStatus status,
            WebLoggingFailureKind failureKind)
        {
            // IsSuccess keeps its default value of false.
            return new WebLoggingChangeResult { FailureKind = failureKind, Status = status };
        }
    }
}
