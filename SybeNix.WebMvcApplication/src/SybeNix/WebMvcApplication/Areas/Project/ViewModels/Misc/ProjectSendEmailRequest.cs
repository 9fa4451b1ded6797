/*
 * Posted send-email form fields; any of them may be null when omitted.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;

public sealed class ProjectSendEmailRequest
{
    public string? ReceiverEMailAddresses { get; set; }

    public string? MessageSubject { get; set; }

    public string? MessageBody { get; set; }
}
