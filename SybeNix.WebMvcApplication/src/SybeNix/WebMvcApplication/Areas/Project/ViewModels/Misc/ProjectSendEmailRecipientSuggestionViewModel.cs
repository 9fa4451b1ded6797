/*
 * A single suggested recipient address for the send-email page, empty by default.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;

public sealed class ProjectSendEmailRecipientSuggestionViewModel
{
    public string Address { get; set; } = string.Empty;
}
