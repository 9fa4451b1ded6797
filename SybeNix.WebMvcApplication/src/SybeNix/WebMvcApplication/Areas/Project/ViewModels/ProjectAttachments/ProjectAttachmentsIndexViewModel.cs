/*
 * Data for a project's attachments page: project ID and name, its attachment list, and flags for
 * managing attachments and for allowing attachment linking.
 */
using System.Collections.Generic;

using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAttachments;

public sealed class ProjectAttachmentsIndexViewModel
{
   public int ProjectId { get; set; }

   public string ProjectName { get; set; } = string.Empty;

   public List<AttachmentViewModel> Attachments { get; set; } = new();

   public bool CanManageProjectAttachments { get; set; }

   public bool AllowAttachmentLinking { get; set; }
}
