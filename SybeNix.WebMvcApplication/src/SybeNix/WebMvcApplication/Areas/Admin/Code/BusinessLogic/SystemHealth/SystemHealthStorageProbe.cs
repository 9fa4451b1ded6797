/*
 * Checks whether the application's log directories exist and can be written, and whether the temp
 * directory can be written, by creating and deleting a one-byte probe file in each. Inspect
 * gathers the results into a SystemHealthStorageResult whose FailureKind names only the first
 * problem found, checking log directories before temp. EnsureLogDirectory creates a directory only
 * when its full path equals one of the allowed paths. IO and access errors from probing and
 * cleanup are logged as warnings, not thrown.
 */
#nullable enable
using System;
using System.Security;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Code.Services;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;

public sealed class SystemHealthStorageProbe {
    /// <summary>
    /// Subfolder names under the base folder that are treated as log directories.
    /// </summary>
    private static readonly string[] LogDirectoryNames = { "log", "LogFiles" };

    private readonly ILogger<SystemHealthStorageProbe> _logger;

    public SystemHealthStorageProbe(ILogger<SystemHealthStorageProbe> logger) {
        _logger = logger;
    }

    public SystemHealthStorageResult Inspect() {
        string baseDirectory = SettingsHelper.GetBaseFolderPath();
        string temporaryDirectory = Path.GetTempPath();
        return Inspect(baseDirectory, temporaryDirectory);
    }

    public SystemHealthStorageResult Inspect(string baseDirectory, string temporaryDirectory) {
        IReadOnlyList<string> logDirectories = GetLogDirectories(baseDirectory);
        List<string> missingLogDirectories = new List<string>();
        int writableLogDirectoryCount = 0;
        string? failureKind = null;
        foreach (string logDirectory in logDirectories) {
            // A missing directory is listed but not probed, and it sets no FailureKind.
            if (!Directory.Exists(logDirectory)) {
                missingLogDirectories.Add(logDirectory);
                continue;
            }

            if (CanWrite(logDirectory)) {
                writableLogDirectoryCount++;
            }
            else if (failureKind == null) {
                failureKind = "log-directory-not-writable";
            }
        }

        // Probed even after a log directory failed, so the result reports temp writability on
        // every call.
        bool isTemporaryDirectoryWritable = CanWrite(temporaryDirectory);
        if (isTemporaryDirectoryWritable == false && failureKind == null) {
            failureKind = "temporary-directory-not-writable";
        }

        return new SystemHealthStorageResult {
            LogDirectories = logDirectories,
            MissingLogDirectories = missingLogDirectories,
            WritableLogDirectoryCount = writableLogDirectoryCount,
            IsTemporaryDirectoryWritable = isTemporaryDirectoryWritable,
            FailureKind = failureKind,
        };
    }

    public static IReadOnlyList<string> GetLogDirectories(string baseDirectory) {
        // Resolves each name against the base folder to an absolute path; the case-insensitive
        // Distinct drops paths that differ only by letter case.
        return LogDirectoryNames
            .Select(name => Path.GetFullPath(Path.Combine(baseDirectory, name)))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    public void EnsureLogDirectory(string targetDirectory, IReadOnlyCollection<string> allowedDirectories) {
        string fullTargetDirectory = Path.GetFullPath(targetDirectory);
        // Compares full paths case-insensitively, so a relative or differently cased form of an
        // allowed directory passes, while a subfolder of one does not.
        bool isAllowed = allowedDirectories
            .Select(Path.GetFullPath)
            .Any(allowedDirectory => string.Equals(allowedDirectory, fullTargetDirectory, StringComparison.OrdinalIgnoreCase));
        if (isAllowed == false) {
            throw new SecurityException("System health repair target is outside the allowed log directories.");
        }

        try {
            // CreateDirectory does nothing when the folder already exists, so repeating the repair
            // is harmless.
            Directory.CreateDirectory(fullTargetDirectory);
            _logger.LogInformation("System health repair ensured local log directory {DirectoryPath}.", fullTargetDirectory);
        } catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException) {
            _logger.LogError(exception, "System health repair could not create local log directory {DirectoryPath}.", fullTargetDirectory);
            // Rethrows after logging so the caller still sees the failure.
            throw;
        }
    }

    private bool CanWrite(string directory) {
        // A GUID in the name keeps concurrent probes apart, and CreateNew fails rather than
        // opening an existing file.
        string probePath = Path.Combine(directory, $".garravio-write-probe-{Guid.NewGuid():N}.tmp");
        try {
            // Write-through with a one-byte buffer makes the probe test an actual write to the
            // device, not just the file creation.
            using (FileStream stream = new FileStream(
                       probePath,
                       FileMode.CreateNew,
                       FileAccess.Write,
                       FileShare.None,
                       bufferSize: 1,
                       FileOptions.WriteThrough)) {
                stream.WriteByte(0);
            }

            return true;
        } catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException) {
            _logger.LogWarning(exception, "Write probe failed for system health directory {DirectoryPath}.", directory);
            return false;
        } finally {
            // Runs after success or failure; a probe that was never created is skipped by the
            // existence check.
            TryDeleteProbe(probePath);
        }
    }

    private void TryDeleteProbe(string probePath) {
        try {
            if (File.Exists(probePath)) {
                File.Delete(probePath);
            }
        } catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException) {
            _logger.LogWarning(exception, "System health write probe file {ProbePath} could not be removed.", probePath);
        }
    }
}
