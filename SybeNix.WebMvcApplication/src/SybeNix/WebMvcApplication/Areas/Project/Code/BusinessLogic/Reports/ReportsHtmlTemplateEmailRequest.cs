/*
 * Email request with the receiver addresses as one string, plus a subject and a body.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;

public sealed class ReportsHtmlTemplateEmailRequest
{
    public string ReceiverEMailAddresses { get; set; }
    public string MessageSubject { get; set; }
    public string MessageBody { get; set; }
}
