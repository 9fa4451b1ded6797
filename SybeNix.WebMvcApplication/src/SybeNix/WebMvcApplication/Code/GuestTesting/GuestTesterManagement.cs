using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.WebMvcApplication.Code.GuestTesting;

/// <summary>Carries an isolated admin run used to invite one bounded anonymous guest.</summary>
public sealed record GuestTesterManagement(GuestTesterManagementRun Run)
{
    public string? Name { get; init; }
    public string? Email { get; init; }
    public string? Greeting { get; init; }
    /// <summary>
    /// Defaults to a seven-day invitation; the slot ledger refuses expiries beyond 30 days.
    /// </summary>
    public int Days { get; init; } = 7;
    public bool AllUnassigned { get; init; }
    /// <summary>
    /// Starts empty rather than null so views can enumerate it without a check.
    /// </summary>
    public IReadOnlyList<int> CaseIds { get; init; } = Array.Empty<int>();
    public string? CreatedLink { get; init; }
    public string? Notice { get; init; }
    public GuestTesterSnapshotStatus? Snapshot { get; init; }
}

/// <summary>Exposes only the editable-copy freshness evidence needed by the management view.</summary>
public sealed record GuestTesterSnapshotStatus(Guid SnapshotId, DateTime CapturedUtc, string Status);

/// <summary>Represents result exchange and unavailable branches before ordinary list translation.</summary>
public sealed record GuestTesterPage(
    bool Exchange = false,
    bool Unavailable = false,
    GuestTesterRun? Run = null,
    string? ResultNotice = null,
    int? AdvanceFrom = null);
