using SybeNix.LocalBridge.Execution;
using SybeNix.LocalBridge.Protocol;

namespace SybeNix.LocalBridge;

/// <summary>What a caller sees of a job: Status is running, completed, canceled or failed.</summary>
public sealed record ConfiguredProcessJobSnapshot(
    string JobId,
    string ActionId,
    string Status,
    bool SupportsCancellation,
    bool CancellationRequested,
    DateTimeOffset StartedAtUtc,
    long DurationMilliseconds,
    ConfiguredProcessRunResult? Result,
    NativeMessageError? Error);
