using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;

/// <summary>
/// Holds the project, user, attachment, linked file path and requested action of a local Bridge linked-file request.
/// </summary>
public sealed record LocalBridgeLinkedFileTicket(Runtime.Code.BusinessLogic.Projects.Project Project, int UserId, int AttachmentId, string LinkedFilePath, string Action);
