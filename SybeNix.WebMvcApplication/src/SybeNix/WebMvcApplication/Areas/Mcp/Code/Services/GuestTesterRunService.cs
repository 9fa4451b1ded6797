/*
 * Immutable records shaping guest-tester run data, where a run nests one progress record per
 * invitation beside its cases, assignments and snapshot status.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

internal sealed record GuestTesterApiRun(
    int RunId,
    string Title,
    bool Open,
    IReadOnlyList<SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.GuestTesterSelectionCase> Cases,
    IReadOnlyList<GuestTesterApiProgress> Invitations,
    IReadOnlyList<SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.GuestTesterCaseAssignment> Assignments,
    SybeNix.WebMvcApplication.Code.GuestTesting.GuestTesterSnapshotStatus Snapshot);

/// <summary>
/// RevokedUtc is nullable, and nothing here ties CompletedCases or TotalCases to the length of
/// CaseIds.
/// </summary>
internal sealed record GuestTesterApiProgress(
    Guid InvitationId,
    string? Name,
    string Email,
    DateTime ExpiresUtc,
    DateTime? RevokedUtc,
    int CompletedCases,
    int TotalCases,
    IReadOnlyList<int> CaseIds,
    string Status);

/// <summary>
/// MailStatus is plain text rather than an enum, so callers compare strings.
/// </summary>
internal sealed record GuestTesterApiReceipt(
    Guid InvitationId,
    string Url,
    DateTime ExpiresUtc,
    IReadOnlyList<int> CaseIds,
    string MailStatus);
