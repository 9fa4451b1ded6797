/*
 * Records for a failure group's triage state and for a requested change to it, which names an
 * ExpectedRevision alongside nullable replacement fields.
 */
namespace SybeNix.RuntimeClientServerShared.QualityReports;

public sealed record FailureGroupTriage(
    int Revision,
    int? AssigneeId,
    string Status,
    string? TicketUrl,
    DateTime? ExceptionUntilUtc,
    string? ExceptionReason,
    DateTime UpdatedUtc,
    int UpdatedByUserId);

public sealed record FailureGroupTriageChange(
    int ExpectedRevision,
    int? AssigneeId,
    string? Status,
    string? TicketUrl,
    DateTime? ExceptionUntilUtc,
    string? ExceptionReason);
