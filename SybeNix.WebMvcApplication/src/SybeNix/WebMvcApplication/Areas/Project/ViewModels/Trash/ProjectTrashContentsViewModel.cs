using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Trash;

/// <summary>Represents one lazily loaded folder content response.</summary>
/// <param name="Items">Loaded child rows.</param>
/// <param name="LimitReached">Whether the row limit truncated the loaded response.</param>
/// <param name="DescendantsRestricted">Whether a container was included without its descendants.</param>
public sealed record ProjectTrashContentsViewModel(
    IReadOnlyList<ProjectTrashContentItem> Items,
    bool LimitReached,
    bool DescendantsRestricted);
