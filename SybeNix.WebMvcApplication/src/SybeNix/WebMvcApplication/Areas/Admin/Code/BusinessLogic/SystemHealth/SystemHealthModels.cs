/*
 * Immutable records make up a health report: checks with a kind, a state and optional counts, date
 * and text, plus a list of repair actions. The report works out its overall state and per-state
 * counts from these lists on every read and stores neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;

public sealed record SystemHealthCheck
{
    public required SystemHealthCheckKind Kind
    {
        get;
        init;
    }

    public required SystemHealthCheckState State
    {
        get;
        init;
    }

    public SystemHealthActionKind ActionKind
    {
        get;
        init;
    }

    public int? Count
    {
        get;
        init;
    }

    public int? SecondaryCount
    {
        get;
        init;
    }

    public int? ProblemCount
    {
        get;
        init;
    }

    public DateTime? Date
    {
        get;
        init;
    }

    public string? Value
    {
        get;
        init;
    }

    public string? TechnicalDetail
    {
        get;
        init;
    }
}

public sealed record SystemHealthRepairAction
{
    public required SystemHealthRepairKind Kind
    {
        get;
        init;
    }

    public string? Target
    {
        get;
        init;
    }

    public int? Count
    {
        get;
        init;
    }
}

public sealed record SystemHealthReport
{
    public required string Fingerprint
    {
        get;
        init;
    }

    public required DateTime CheckedAtUtc
    {
        get;
        init;
    }

    public required IReadOnlyList<SystemHealthCheck> Checks
    {
        get;
        init;
    }

    public required IReadOnlyList<SystemHealthRepairAction> Repairs
    {
        get;
        init;
    }

    public string? AiFingerprint
    {
        get;
        init;
    }

    public SystemHealthOverallState State
    {
        get
        {
            // Any repair action takes priority over check states: one repair gives Repairable even
            // if every check is Ready, and a NeedsAttention check only decides the result when
            // Repairs is empty.
            if (Repairs.Count > 0)
            {
                return SystemHealthOverallState.Repairable;
            }

            if (Checks.Any(item => item.State == SystemHealthCheckState.NeedsAttention))
            {
                return SystemHealthOverallState.NeedsAttention;
            }

            // This is also the result when Checks is empty.
            return SystemHealthOverallState.Ready;
        }
    }

    public int ReadyCount => Checks.Count(item => item.State == SystemHealthCheckState.Ready);

    public int InformationCount => Checks.Count(item => item.State == SystemHealthCheckState.Information);

    public int AttentionCount => Checks.Count(item => item.State == SystemHealthCheckState.NeedsAttention);

    /// <summary>
    /// Counts checks in the Repairable state, which is separate from the Repairs list that drives
    /// State.
    /// </summary>
    public int RepairableCount => Checks.Count(item => item.State == SystemHealthCheckState.Repairable);

    public SystemHealthCheck GetCheck(SystemHealthCheckKind kind)
    {
        // Single throws InvalidOperationException when no check or more than one check has this
        // kind, so each kind must appear exactly once in Checks.
        return Checks.Single(item => item.Kind == kind);
    }
}

public sealed class SystemHealthChangedException : InvalidOperationException;
