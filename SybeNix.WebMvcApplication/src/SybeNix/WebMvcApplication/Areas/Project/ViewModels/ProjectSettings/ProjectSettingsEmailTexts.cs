/*
 * Supplies the email texts settings page with a permission flag and the existing texts as id and
 * name pairs.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectEmailTextsIndexViewModel
{
    public bool CanManageEmailTexts { get; set; }
    public List<ProjectEmailTextNameViewModel> ExistingEmailTexts { get; set; } = [];
}

public sealed class ProjectEmailTextNameViewModel
{
    public int Id { get; set; }
    public string Name { get; set; }
}
