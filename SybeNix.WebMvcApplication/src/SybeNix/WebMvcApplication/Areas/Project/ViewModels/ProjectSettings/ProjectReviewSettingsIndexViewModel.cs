/*
 * Holds the review settings shown on the project settings page, together with the option lists
 * used to pick a user group, review states and email texts.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectReviewSettingsIndexViewModel
{
    public bool CanManageProjectSettings { get; set; }
    public bool EnableReview { get; set; }
    /// <summary>
    /// An int, matching the Id type of the user group options, so the saved default can be matched
    /// against UserGroupOptions.
    /// </summary>
    public int DefaultReviewUserGroupId { get; set; }
    public int ReviewCommentMinCharacters { get; set; }
    public bool AllowUsageOfUnreviewedItems { get; set; }

    /// <summary>
    /// Each list starts empty, so a view can enumerate it even when nothing was filled in.
    /// </summary>
    public List<ProjectReviewUserGroupOptionViewModel> UserGroupOptions { get; set; } = new();
    public List<ProjectReviewStateOptionViewModel> ReviewStateOptions { get; set; } = new();
    public List<ProjectReviewEmailTextViewModel> EmailTexts { get; set; } = new();
}
