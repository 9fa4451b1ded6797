/*
 * Turns raw probe outcomes into SystemHealthCheck rows for the admin health view, one builder per
 * check kind. Success builders derive State and counts from their input. Failure builders store a
 * short failure-kind string in Value and point ActionKind at log files. Every builder is
 * stateless; License also reads today's date to decide whether the license has expired. The chosen
 * ActionKind tells the page where the administrator should act: settings, log files, opened
 * projects, the AI health page or nowhere.
 */
using System;
using System.Linq;
using SybeNix.LicensingV05;
using SybeNix.WebMvcApplication.Code.AI.Administration;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;

public static class SystemHealthCheckFactory
{
    /// <summary>
    /// Always Ready, since callers build it only after both counts were read; Count holds all users
    /// and SecondaryCount the active ones.
    /// </summary>
    public static SystemHealthCheck Database(int allUsers, int activeUsers)
    {
        return new SystemHealthCheck
        {
            Kind = SystemHealthCheckKind.AdministrationDatabase,
            State = SystemHealthCheckState.Ready,
            Count = allUsers,
            SecondaryCount = activeUsers,
            ActionKind = SystemHealthActionKind.Settings
        };
    }

    public static SystemHealthCheck DatabaseFailure(string failureKind)
    {
        return new SystemHealthCheck
        {
            Kind = SystemHealthCheckKind.AdministrationDatabase,
            State = SystemHealthCheckState.NeedsAttention,
            Value = failureKind,
            ActionKind = SystemHealthActionKind.LogFiles
        };
    }

    /// <summary>
    /// Produces one of four values: "missing" for a blank number, "invalid" when no key can be
    /// extracted, otherwise "valid" or "expired".
    /// </summary>
    public static SystemHealthCheck License(string licenseNumber)
    {
        if (string.IsNullOrWhiteSpace(licenseNumber))
        {
            return new SystemHealthCheck
            {
                Kind = SystemHealthCheckKind.License,
                State = SystemHealthCheckState.NeedsAttention,
                Value = "missing",
                ActionKind = SystemHealthActionKind.Settings
            };
        }
        var key = LicensingManager.ExtractLicenseKey(licenseNumber, false);
        // A null key from extraction is treated as an unreadable license number and sends the
        // admin to Settings.
        if (key is null)
        {
            return new SystemHealthCheck
            {
                Kind = SystemHealthCheckKind.License,
                State = SystemHealthCheckState.NeedsAttention,
                Value = "invalid",
                ActionKind = SystemHealthActionKind.Settings
            };
        }
        // DateTime.MinValue and MaxValue both mean "no expiry", so such a license never expires
        // and Date stays null. The comparison uses whole days: a license whose expiry date is
        // today is still valid, and one that expired yesterday is not.
        var expires = key.LicenseExpireDate > DateTime.MinValue && key.LicenseExpireDate < DateTime.MaxValue;
        var expired = expires && key.LicenseExpireDate.Date < DateTime.Today;
        return new SystemHealthCheck
        {
            Kind = SystemHealthCheckKind.License,
            State = expired ? SystemHealthCheckState.NeedsAttention : SystemHealthCheckState.Ready,
            Value = expired ? "expired" : "valid",
            Count = key.MaxUsers,
            Date = expires ? key.LicenseExpireDate : null,
            ActionKind = SystemHealthActionKind.Settings
        };
    }

    public static SystemHealthCheck Storage(SystemHealthStorageResult result)
    {
        // A failure kind takes precedence over missing directories. For example, three directories
        // with one missing and no failure give Repairable with ProblemCount 1.
        var state = result.FailureKind is not null
            ? SystemHealthCheckState.NeedsAttention
            : result.MissingLogDirectories.Count > 0
                ? SystemHealthCheckState.Repairable
                : SystemHealthCheckState.Ready;
        return new SystemHealthCheck
        {
            Kind = SystemHealthCheckKind.Storage,
            State = state,
            Count = result.WritableLogDirectoryCount,
            SecondaryCount = result.LogDirectories.Count,
            ProblemCount = result.MissingLogDirectories.Count,
            Value = result.FailureKind,
            TechnicalDetail = string.Join(Environment.NewLine, result.LogDirectories),
            ActionKind = SystemHealthActionKind.LogFiles
        };
    }

    /// <summary>
    /// Information state only: a project count carries no judgement of health.
    /// </summary>
    public static SystemHealthCheck LoadedProjects(int count)
    {
        return new SystemHealthCheck
        {
            Kind = SystemHealthCheckKind.LoadedProjects,
            State = SystemHealthCheckState.Information,
            Count = count,
            ActionKind = SystemHealthActionKind.OpenedProjects
        };
    }

    public static SystemHealthCheck LoadedProjectsFailure(string failureKind)
    {
        return new SystemHealthCheck
        {
            Kind = SystemHealthCheckKind.LoadedProjects,
            State = SystemHealthCheckState.NeedsAttention,
            Value = failureKind,
            ActionKind = SystemHealthActionKind.LogFiles
        };
    }

    /// <summary>
    /// Health follows IsHealthy alone. TechnicalDetail keeps only scheme, host and port from the
    /// endpoint, and there is no follow-up action for the admin.
    /// </summary>
    public static SystemHealthCheck Backend(SystemHealthBackendResult result)
    {
        return new SystemHealthCheck
        {
            Kind = SystemHealthCheckKind.Backend,
            State = result.IsHealthy ? SystemHealthCheckState.Ready : SystemHealthCheckState.NeedsAttention,
            Value = result.FailureKind,
            TechnicalDetail = result.Endpoint.GetLeftPart(UriPartial.Authority),
            ActionKind = SystemHealthActionKind.None
        };
    }

    public static SystemHealthCheck Ai(AiConfigurationHealthReport report)
    {
        // When AI is disabled the check is Information whatever the report's state. When enabled,
        // Ready and Repairable carry over and every other state becomes NeedsAttention.
        var state = report.IsAiEnabled
            ? report.State switch
            {
                AiConfigurationHealthState.Ready => SystemHealthCheckState.Ready,
                AiConfigurationHealthState.Repairable => SystemHealthCheckState.Repairable,
                _ => SystemHealthCheckState.NeedsAttention
            }
            : SystemHealthCheckState.Information;
        // Count and SecondaryCount read as "ready scenarios out of all scenarios"; ProblemCount is
        // the number of reported issues.
        return new SystemHealthCheck
        {
            Kind = SystemHealthCheckKind.AiConfiguration,
            State = state,
            Count = report.ReadyScenarioCount,
            SecondaryCount = report.Scenarios.Count,
            ProblemCount = report.Issues.Count,
            Value = report.IsAiEnabled ? "enabled" : "disabled",
            ActionKind = SystemHealthActionKind.AiHealth
        };
    }

    public static SystemHealthCheck AiFailure(string failureKind)
    {
        return new SystemHealthCheck
        {
            Kind = SystemHealthCheckKind.AiConfiguration,
            State = SystemHealthCheckState.NeedsAttention,
            Value = failureKind,
            ActionKind = SystemHealthActionKind.LogFiles
        };
    }
}
