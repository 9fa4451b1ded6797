/*
 * Models the test environments settings page. The index data holds two project-wide flags and an
 * optional focused environment id. Detailed list rows carry reorder permissions and information
 * items. Requests update the flags, or save, move or delete one environment.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectEnvironmentsIndexViewModel
{
    public bool CanManageProjectSettings { get; set; }
    public bool AllowOnlyOneActiveTestRunPerTestEnvironment { get; set; }
    public bool AllowDisablingTestEnvironments { get; set; }
    public int DescriptionEditorHeight { get; set; }
    public int? FocusedEnvironmentId { get; set; }
    public List<ProjectEnvironmentNameViewModel> ExistingEnvironments { get; set; } = [];
}

public sealed class ProjectEnvironmentNameViewModel
{
    public int Id { get; set; }
    public string Name { get; set; }
}

public sealed class ProjectEnvironmentInListViewModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string DescriptionHtml { get; set; }
    public int OrderPosition { get; set; }
    /// <summary>
    /// Each of the four reorder actions has its own flag, and this class sets each one
    /// independently of the others.
    /// </summary>
    public bool CanMoveUp { get; set; }
    public bool CanMoveDown { get; set; }
    public bool CanMoveFirst { get; set; }
    public bool CanMoveLast { get; set; }
    public List<ProjectEnvironmentInformationItemViewModel> InformationItems { get; set; } = [];
}

public sealed class ProjectEnvironmentSettingsUpdateRequest
{
    public bool AllowOnlyOneActiveTestRunPerTestEnvironment { get; set; }
    public bool AllowDisablingTestEnvironments { get; set; }
}

public sealed class ProjectEnvironmentSaveRequest
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string DescriptionHtml { get; set; }
}

public sealed class ProjectEnvironmentMoveRequest
{
    /// <summary>
    /// These are the expected values for Direction. The request carries both this string and a
    /// MoveUp bool, and nothing in this class ties one to the other.
    /// </summary>
    public const string UpDirection = "up";
    public const string DownDirection = "down";
    public const string FirstDirection = "first";
    public const string LastDirection = "last";

    public int Id { get; set; }
    public bool MoveUp { get; set; }
    public string Direction { get; set; }
}

public sealed class ProjectEnvironmentDeleteRequest
{
    public int Id { get; set; }
}
