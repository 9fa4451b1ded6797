/*
 * Immutable records describing a status share: who created it, for whom, what it covers, when it
 * expires or was revoked, plus a token.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

/// <summary>
/// The revocation fields default to null, so a share that has not been revoked can be built without
/// them.
/// </summary>
public sealed record StatusShareSummary(
    Guid Id,
    string TargetKind,
    string TargetId,
    bool IncludeErrors,
    bool IncludeFindings,
    string RecipientEmail,
    DateTime CreatedUtc,
    DateTime ExpiresUtc,
    int CreatedById,
    string CreatedByName,
    DateTime? RevokedUtc = null,
    int? RevokedById = null,
    string RevokedByName = null);

/// <summary>
/// The token is held beside the summary rather than inside it.
/// </summary>
public sealed record StatusShareCreated(StatusShareSummary Summary, string Token);
