/*
 * One permission entry as listed for an item: user group with its category, the integer
 * permissions with their text, Entail, a source text and an inherited flag, and whether the row
 * may be edited or deleted.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsPermissionViewModel
{
	public int PermissionId { get; set; }

	public int UserGroupId { get; set; }

	public string UserGroupName { get; set; } = string.Empty;

	public string UserGroupCategoryName { get; set; } = string.Empty;

	public int AllowedPermissions { get; set; }

	public string AllowedPermissionsText { get; set; } = string.Empty;

	public bool Entail { get; set; }

	public string SourceText { get; set; } = string.Empty;

	public bool IsInherited { get; set; }

	public bool CanEdit { get; set; }

	public bool CanDelete { get; set; }
}
