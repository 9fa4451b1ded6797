/*
 * Immutable records for guest tester invitations: a request carries the invitee details, case ids
 * and expiry, and the stored invitation adds project, run, creator and creation time. Creation
 * returns the invitation paired with a secret string, and two small records describe a selectable
 * result and an edit of one.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance
{
    public sealed record GuestTesterInvitationRequest(
        Guid RequestId,
        string Name,
        string Email,
        string Greeting,
        DateTime ExpiresUtc,
        IReadOnlyList<int> CaseIds,
        bool AllUnassigned,
        bool Coordinated = false);

    /// <summary>
    /// Newtonsoft.Json leaves Coordinated out of the output when it is false, its default, so only
    /// true is written.
    /// </summary>
    public sealed record GuestTesterInvitation(
        Guid Id,
        Guid ProjectId,
        int RunId,
        string Name,
        string Email,
        string Greeting,
        DateTime CreatedUtc,
        DateTime ExpiresUtc,
        Guid CreatedBy,
        int CreatedById,
        IReadOnlyList<int> CaseIds,
        DateTime? RevokedUtc = null,
        [property: Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore)]
        bool Coordinated = false);

    public sealed record GuestTesterInvitationCreated(
        GuestTesterInvitation Invitation,
        string Secret);

    public sealed record GuestTesterResultOption(
        int Id,
        string Name);

    public sealed record GuestTesterResultEdit(
        int Revision,
        int? ResultId,
        string Notes);
}
