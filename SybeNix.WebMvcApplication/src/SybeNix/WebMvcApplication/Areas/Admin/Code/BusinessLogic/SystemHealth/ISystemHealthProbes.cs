/*
 * Immutable records hold the results of two probes: whether a backend at an endpoint answered and
 * was healthy, and the storage state, meaning which log directories exist, how many are writable
 * and whether the temp directory is writable.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;

public sealed record SystemHealthBackendResult
{
    public bool IsReachable
    {
        get;
        init;
    }

    public bool IsHealthy
    {
        get;
        init;
    }

    public required Uri Endpoint
    {
        get;
        init;
    }

    public string? FailureKind
    {
        get;
        init;
    }
}

public sealed record SystemHealthStorageResult
{
    public required IReadOnlyList<string> LogDirectories
    {
        get;
        init;
    }

    public required IReadOnlyList<string> MissingLogDirectories
    {
        get;
        init;
    }

    /// <summary>
    /// This is only a count, so it cannot say which directories are the writable ones.
    /// </summary>
    public int WritableLogDirectoryCount
    {
        get;
        init;
    }

    public bool IsTemporaryDirectoryWritable
    {
        get;
        init;
    }

    public string? FailureKind
    {
        get;
        init;
    }
}
