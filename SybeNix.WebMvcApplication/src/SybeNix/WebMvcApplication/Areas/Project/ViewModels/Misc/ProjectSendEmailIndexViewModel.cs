/*
 * Data for the project send-email page: the storage key, project name, SMTP state, recipient
 * suggestions both as a list and as one text, and email templates.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;

public sealed class ProjectSendEmailIndexViewModel
{
    public string ProjectStateStorageKey { get; set; } = string.Empty;

    public string ProjectName { get; set; } = string.Empty;

    public bool IsSmtpClientConfigured { get; set; }

    public List<ProjectSendEmailRecipientSuggestionViewModel> ReceiverSuggestions { get; set; } = [];

    public string ReceiverSuggestionsText { get; set; } = string.Empty;

    public List<ProjectSendEmailTemplateViewModel> Templates { get; set; } = [];
}
