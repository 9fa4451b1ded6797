/*
 * Carries the submitted review settings and email texts; it holds no option lists, only the values
 * chosen.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectReviewSettingsSaveRequest
{
    public bool EnableReview { get; set; }
    public int DefaultReviewUserGroupId { get; set; }
    public int ReviewCommentMinCharacters { get; set; }
    public bool AllowUsageOfUnreviewedItems { get; set; }

    public List<ProjectReviewEmailTextSaveRequest> EmailTexts { get; set; } = new();
}
