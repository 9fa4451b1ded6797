using System;
using System.Collections.Generic;

using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

/// <summary>Internal management view of an invitation; never contains the bearer secret or its hash.</summary>
public sealed record ReleaseAcceptanceInvitationSummary(
    Guid Id,
    Guid SnapshotId,
    string RecipientName,
    string RecipientEmail,
    DateTime CreatedUtc,
    DateTime ExpiresUtc,
    DateTime? RevokedUtc,
    bool Superseded,
    int CreatedByUserId,
    string CreatedByName,
    ReleaseAcceptanceInvitationResponse Response = null);

/// <summary>One-time management result; the full secret is present here and only here.</summary>
public sealed record ReleaseAcceptanceInvitationCreated(ReleaseAcceptanceInvitationSummary Invitation, string Secret);

/// <summary>Redacted guest review returned after a valid token resolves to the right client and project.</summary>
public sealed record ReleaseAcceptanceGuestReview(
    string RecipientName,
    string RecipientEmail,
    DateTime ExpiresUtc,
    ReleaseAcceptanceInvitationResponse Response,
    ReleaseAcceptanceGuestProjection Review);

/// <summary>Durable user projection for one frozen prepared comparison snapshot.</summary>
public sealed record ReleaseAcceptanceGuestProjection(
    int Version,
    string SnapshotName,
    string BaseName,
    string TargetName,
    DateTime CapturedUtc,
    ProjectReleaseComparisonCounts Counts,
    ReleaseAcceptanceGuestSide Base,
    ReleaseAcceptanceGuestSide Target,
    IReadOnlyList<ReleaseAcceptanceGuestRow> Rows);
