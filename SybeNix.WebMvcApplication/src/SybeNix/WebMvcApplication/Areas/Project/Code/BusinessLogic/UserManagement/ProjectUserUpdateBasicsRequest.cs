/*
 * Settable fields for updating a project user's basics: identity, active state, Windows login, an
 * optional new password, group ids, and dynamic and object attribute changes. The collections
 * default to empty; the nullable strings and ImportConfigurationId default to null.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

public sealed class ProjectUserUpdateBasicsRequest
{
    public int Id { get; set; }
    public string? SamName { get; set; }
    public string? Name { get; set; }
    public string? EMail { get; set; }
    public string? UICategoryName { get; set; }
    public bool IsActive { get; set; }
    public bool AllowImplicitWindowsUserLogin { get; set; }
    public string? NewPassword { get; set; }
    public IEnumerable<int> UserGroupIds { get; set; } = [];
    public IReadOnlyCollection<ProjectUserDynamicAttributeSaveValue> DynamicAttributes { get; set; } = [];
    public string ImportConfigurationId { get; set; }
    public IReadOnlyCollection<ProjectUserObjectAttributeSaveValue> ObjectAttributes { get; set; } = [];
    public IReadOnlyCollection<int> DeletedObjectAttributeIds { get; set; } = [];
}
