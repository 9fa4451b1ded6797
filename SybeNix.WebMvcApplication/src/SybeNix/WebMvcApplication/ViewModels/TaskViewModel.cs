/*
 * Models for the acceptance-invitation pages: the page model with snapshot, projection, guest
 * review and existing invitations, the form that creates an invitation, and the form holding a
 * guest's response. Validation limits come from data-annotation attributes and apply when model
 * validation runs.
 */
namespace SybeNix.WebMvcApplication.ViewModels;

public sealed class AcceptanceInvitationViewModel
{
    public Guid SnapshotId { get; set; }

    public Guid ProjectId { get; set; }

    public Guid InvitationId { get; set; }

    public SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseAcceptanceGuestProjection? Projection
    { get; set; }

    public SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseAcceptanceGuestReview? Guest { get; set; }

    public string? CreatedLink { get; set; }

    public string? Error { get; set; }

    /// <summary>
    /// Each new instance gets a fresh random id unless the caller assigns one.
    /// </summary>
    public Guid RequestId { get; set; } = Guid.NewGuid();

    public AcceptanceInvitationCreateRequest? Draft { get; set; }

    public bool Exchange { get; set; }

    public IReadOnlyList<SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseAcceptanceInvitationSummary> Invitations { get; set; } = [];
}

public sealed class AcceptanceInvitationCreateRequest
{
    public Guid SnapshotId { get; set; }
    public bool ConfirmProjection { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.StringLength(200)]
    public string RecipientName { get; set; } = "";

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.EmailAddress]
    [System.ComponentModel.DataAnnotations.StringLength(254)]
    public string RecipientEmail { get; set; } = "";

    /// <summary>
    /// Accepts 1 to 30 days, and a form that omits the field keeps the default of 7.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Range(1, 30)]
    public int Days { get; set; } = 7;
    public Guid RequestId { get; set; }
}

public sealed class AcceptanceInvitationResponseRequest
{
    public Guid RequestId { get; set; }

    /// <summary>
    /// Nullable, so a response with no outcome chosen binds as null.
    /// </summary>
    public SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance.ReleaseAcceptanceOutcome? Outcome { get; set; }

    /// <summary>
    /// Comment and OpenPoints default to empty strings rather than null.
    /// </summary>
    [System.ComponentModel.DataAnnotations.StringLength(4000)]
    public string Comment { get; set; } = "";

    [System.ComponentModel.DataAnnotations.StringLength(20000)]
    public string OpenPoints { get; set; } = "";

    public bool Confirm { get; set; }
}
