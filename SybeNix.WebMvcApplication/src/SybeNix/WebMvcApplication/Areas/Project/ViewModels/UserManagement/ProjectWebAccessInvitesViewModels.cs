/*
 * Carries the data for sending web access invites in a project. The index model tells the page
 * which options are configured and lists the access items. The send request brings back the
 * receivers, the message and the chosen container and plan ids.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

public sealed class ProjectWebAccessInvitesIndexViewModel
{
    public string ProjectDraftStorageKey { get; set; } = string.Empty;
    public bool IsSmtpClientConfigured { get; set; }
    public bool CanIncludePassword { get; set; }
    public bool IsWebAccessBaseUrlConfigured { get; set; }
    public string WebAccessBaseUrl { get; set; } = string.Empty;
    public string MessageSubject { get; set; } = string.Empty;
    public string MessageBody { get; set; } = string.Empty;
    public List<ProjectWebAccessInviteAccessItemViewModel> AccessItems { get; set; } = [];
}

public sealed class ProjectWebAccessInviteSendRequest
{
    /// <summary>
    /// Receivers arrive as one nullable string, not a list. Both id arrays are nullable, so either
    /// may be null when nothing is selected.
    /// </summary>
    public string? ReceiverEMailAddresses { get; set; }
    public string? MessageSubject { get; set; }
    public string? MessageBody { get; set; }
    public int[]? TestContainerIds { get; set; }
    public int[]? TestPlanIds { get; set; }
}
