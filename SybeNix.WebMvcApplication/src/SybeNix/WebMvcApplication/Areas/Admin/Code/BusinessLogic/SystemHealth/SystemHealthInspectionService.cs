/*
 * Runs every system-health check in a fixed order and collects the results into a report whose
 * fingerprint covers the pending repairs. Each Inspect helper catches its own exceptions and adds
 * a NeedsAttention check instead, so one broken area does not hide the others. Storage and AI
 * inspection also add repair actions. ApplySafeRepairsAsync re-inspects and compares the new
 * fingerprint with the one the administrator saw; it applies repairs only if they match, then
 * returns a fresh report.
 */
using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Users;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.Services;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;

public sealed class SystemHealthInspectionService
{
    private readonly SystemHealthStorageProbe _storageProbe;
    private readonly SystemHealthBackendProbe _backendProbe;
    private readonly AiConfigurationHealthService _aiConfigurationHealthService;
    private readonly ILogger<SystemHealthInspectionService> _logger;

    /// <summary>
    /// Both counts are read synchronously; any failure becomes a "database-read-failed" check
    /// rather than aborting the report.
    /// </summary>
    private void InspectAdministrationDatabase(System.Collections.Generic.ICollection<SystemHealthCheck> checks)
    {
        try
        {
            checks.Add(SystemHealthCheckFactory.Database(
                AdminDatabaseUsersManager.CountAllUsers(),
                AdminDatabaseUsersManager.CountActiveUsers()));
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Administration database system health check failed.");
            checks.Add(SystemHealthCheckFactory.DatabaseFailure("database-read-failed"));
        }
    }

    /// <summary>
    /// Failing to read the setting is kept apart from a missing or invalid license: it yields
    /// "license-read-failed" and points to log files instead of Settings.
    /// </summary>
    private void InspectLicense(System.Collections.Generic.ICollection<SystemHealthCheck> checks)
    {
        try
        {
            var licenseNumber = AdminDatabaseSettingsManager
                .GetValue("LicenseNumber");
            checks.Add(SystemHealthCheckFactory.License(licenseNumber));
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "License system health check failed.");
            checks.Add(new SystemHealthCheck
            {
                Kind = SystemHealthCheckKind.License,
                State = SystemHealthCheckState.NeedsAttention,
                Value = "license-read-failed",
                ActionKind = SystemHealthActionKind.LogFiles
            });
        }
    }

    private void InspectLoadedProjects(System.Collections.Generic.ICollection<SystemHealthCheck> checks)
    {
        try
        {
            checks.Add(SystemHealthCheckFactory.LoadedProjects(
                AdminDatabaseLoadedProjectsManager.CountAll()));
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Loaded projects system health check failed.");
            checks.Add(SystemHealthCheckFactory.LoadedProjectsFailure("project-read-failed"));
        }
    }

    /// <summary>
    /// Each missing log directory becomes one CreateLogDirectory repair targeting its path. If the
    /// probe throws, no storage repairs are offered.
    /// </summary>
    private void InspectStorage(System.Collections.Generic.ICollection<SystemHealthCheck> checks,
        System.Collections.Generic.ICollection<SystemHealthRepairAction> repairs)
    {
        try
        {
            var result = _storageProbe.Inspect();
            checks.Add(SystemHealthCheckFactory.Storage(result));
            foreach (var directoryPath in result.MissingLogDirectories)
            {
                repairs.Add(new SystemHealthRepairAction
                {
                    Kind = SystemHealthRepairKind.CreateLogDirectory,
                    Target = directoryPath
                });
            }
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Storage system health check failed.");
            checks.Add(new SystemHealthCheck
            {
                Kind = SystemHealthCheckKind.Storage,
                State = SystemHealthCheckState.NeedsAttention,
                Value = "storage-check-failed",
                ActionKind = SystemHealthActionKind.LogFiles
            });
        }
    }

    /// <summary>
    /// Returns the AI report's fingerprint so the report can hand it to the AI repair step later;
    /// returns null when the check fails. A single aggregate repair carrying the repair count is
    /// added only while AI is enabled.
    /// </summary>
    private async Task<string?> InspectAiAsync(System.Collections.Generic.ICollection<SystemHealthCheck> checks,
        System.Collections.Generic.ICollection<SystemHealthRepairAction> repairs,
        CancellationToken cancellationToken)
    {
        try
        {
            var report = await _aiConfigurationHealthService.InspectAsync(null, cancellationToken);
            checks.Add(SystemHealthCheckFactory.Ai(report));
            if (report.IsAiEnabled && report.Repairs.Count > 0)
            {
                repairs.Add(new SystemHealthRepairAction
                {
                    Kind = SystemHealthRepairKind.RepairAiAssignments,
                    Count = report.Repairs.Count
                });
            }
            return report.Fingerprint;
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "AI configuration system health check failed.");
            checks.Add(SystemHealthCheckFactory.AiFailure("ai-check-failed"));
            return null;
        }
    }

    public SystemHealthInspectionService(SystemHealthStorageProbe storageProbe,
        SystemHealthBackendProbe backendProbe,
        AiConfigurationHealthService aiConfigurationHealthService,
        ILogger<SystemHealthInspectionService> logger)
    {
        _storageProbe = storageProbe;
        _backendProbe = backendProbe;
        _aiConfigurationHealthService = aiConfigurationHealthService;
        _logger = logger;
    }

    /// <summary>
    /// Checks are appended in a fixed order: database, license, loaded projects, storage, backend,
    /// AI. Each step adds exactly one check, and the probes run one after another.
    /// </summary>
    public async Task<SystemHealthReport> InspectAsync(CancellationToken cancellationToken)
    {
        var checks = new System.Collections.Generic.List<SystemHealthCheck>();
        var repairs = new System.Collections.Generic.List<SystemHealthRepairAction>();
        InspectAdministrationDatabase(checks);
        InspectLicense(checks);
        InspectLoadedProjects(checks);
        InspectStorage(checks, repairs);
        checks.Add(SystemHealthCheckFactory.Backend(
            await _backendProbe.InspectAsync(cancellationToken)));
        var aiFingerprint = await InspectAiAsync(checks, repairs, cancellationToken);
        return SystemHealthInspectionService.CreateReport(checks, repairs, aiFingerprint);
    }

    /// <summary>
    /// When checkedAtUtc is omitted, the current UTC time is stamped on the report.
    /// </summary>
    public static SystemHealthReport CreateReport(
        System.Collections.Generic.IReadOnlyList<SystemHealthCheck> checks,
        System.Collections.Generic.IReadOnlyList<SystemHealthRepairAction> repairs,
        string? aiFingerprint,
        DateTime? checkedAtUtc = null)
    {
        return new SystemHealthReport
        {
            Fingerprint = CreateFingerprint(repairs, aiFingerprint),
            CheckedAtUtc = checkedAtUtc ?? DateTime.UtcNow,
            Checks = checks,
            Repairs = repairs,
            AiFingerprint = aiFingerprint,
        };
    }

    /// <summary>
    /// Builds a canonical string and hashes it with SHA-256 into 64 uppercase hex characters. It
    /// starts with the AI fingerprint (empty if null), then adds "|Kind:TARGET:Count" per repair,
    /// sorted by kind and then target ignoring case. Targets are trimmed and upper-cased, so order,
    /// case or padding differences do not change the hash. Example: AI fingerprint "A" plus one
    /// RepairAiAssignments repair with no target and Count 2 gives "A|RepairAiAssignments::2".
    /// </summary>
    public static string CreateFingerprint(
        System.Collections.Generic.IReadOnlyList<SystemHealthRepairAction> repairs,
        string? aiFingerprint)
    {
        var canonical = new StringBuilder(aiFingerprint ?? string.Empty);
        foreach (var item in repairs.OrderBy(item => item.Kind).ThenBy(item => item.Target,
            StringComparer.OrdinalIgnoreCase))
        {
            canonical.Append('|')
                .Append(item.Kind).Append(':')
                .Append(item.Target?.Trim().ToUpperInvariant()).Append(':')
                .Append(item.Count);
        }
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(canonical.ToString())));
    }

    public async Task<SystemHealthReport> ApplySafeRepairsAsync(string fingerprint, string? userName,
        CancellationToken cancellationToken)
    {
        // Re-inspects first so the fingerprint comparison reflects the current state, not the one
        // shown to the administrator. A mismatch throws SystemHealthChangedException before
        // anything is changed.
        var report = await InspectAsync(cancellationToken);
        SystemHealthInspectionService.EnsureRepairFingerprintMatches(fingerprint, report.Fingerprint);
        // The allowed directory list is derived from the configured base folder and passed to
        // EnsureLogDirectory with each target.
        var allowedLogDirectories = SystemHealthStorageProbe.GetLogDirectories(SettingsHelper.GetBaseFolderPath());
        foreach (var repair in report.Repairs.Where(item =>
            item.Kind == SystemHealthRepairKind.CreateLogDirectory))
        {
            // A null target throws and stops the remaining repairs; directories created earlier in
            // this loop are kept.
            if (repair.Target is null)
            {
                var exception = new SecurityException("System health repair target is outside the allowed log directories.");
                _logger.LogError(exception, "Rejected unsafe system health repair target.");
                throw exception;
            }
            _storageProbe.EnsureLogDirectory(repair.Target, allowedLogDirectories);
            _logger.LogInformation("System health repair confirmed local log directory {DirectoryPath} for administrator {UserName}.",
                repair.Target, userName ?? "(unknown)");
        }
        if (report.Repairs.Any(item => item.Kind == SystemHealthRepairKind.RepairAiAssignments))
        {
            // An AI repair entry exists only when the AI inspection succeeded, but the repair
            // still needs a non-blank AI fingerprint to be passed on.
            if (string.IsNullOrWhiteSpace(report.AiFingerprint))
            {
                var exception = new InvalidOperationException("AI repair fingerprint is unavailable.");
                _logger.LogError(exception, "System health AI repair was rejected because its fingerprint is missing.");
                throw exception;
            }
            await _aiConfigurationHealthService.ApplySafeRepairsAsync(
                report.AiFingerprint, userName, cancellationToken);
        }
        // Inspects again so the caller gets the post-repair state and a new fingerprint for any
        // later repair.
        return await InspectAsync(cancellationToken);
    }

    /// <summary>
    /// Uses ordinal comparison, so the expected value must match the uppercase hex produced by
    /// CreateFingerprint exactly.
    /// </summary>
    public static void EnsureRepairFingerprintMatches(string expectedFingerprint,
        string currentFingerprint)
    {
        if (!string.Equals(currentFingerprint, expectedFingerprint, StringComparison.Ordinal))
            throw new SystemHealthChangedException();
    }
}
