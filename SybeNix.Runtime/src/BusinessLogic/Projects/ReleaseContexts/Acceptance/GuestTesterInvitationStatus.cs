namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

/// <summary>
/// Stored by name: an invitation is Revoked, Expired, Active while its run is open, else RunClosed.
/// </summary>
public enum GuestTesterInvitationStatus
{
    Active,
    Expired,
    Revoked,
    RunClosed,
}
