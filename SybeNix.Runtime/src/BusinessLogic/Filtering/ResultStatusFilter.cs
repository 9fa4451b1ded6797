/*
 * Describes which result definitions a tree filter keeps, and decides whether a user may filter at
 * all. The record normalizes its ID list once on init so Matches can binary search it, and CanUse
 * weighs the user's active state, the project action controller and the configured GUI role.
 */
using System;
using System.Linq;

using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Filtering;

/// <summary>
/// Immutable result filter. Definition ids are normalized for binary search.
/// </summary>
public sealed record ResultStatusFilter
{
	public const int MaximumDefinitionCount = 128;
	private readonly bool includeNoResult;
	private readonly bool hasInvalidSelection;
	private readonly int[] definitionIds = [];
	/// <summary>
	/// Null becomes empty, and IDs at or below zero are dropped, duplicates removed and the rest
	/// sorted, so [5, 0, 3, 5] is stored as [3, 5]. The getter hands out a copy, which keeps the
	/// sorted array intact for BinarySearch.
	/// </summary>
	public int[] ResultDefinitionIds { get => definitionIds.ToArray(); init => definitionIds = (value ?? []).Where(static id => id > 0).Distinct().Order().ToArray(); }
	public bool IncludeNoResult { get => includeNoResult; init => includeNoResult = value; }
	public bool HasInvalidSelection { get => hasInvalidSelection; init => hasInvalidSelection = value; }
	public bool IsActive => this.HasInvalidSelection || this.IncludeNoResult || this.definitionIds.Length > 0;
	public bool Matches(int? actualDefinitionId)
	{
		if (this.HasInvalidSelection) return false;
		if (!this.IsActive) return true;
		// A null or non-positive ID skips this branch. With IDs [3, 5] and IncludeNoResult false,
		// 5 matches while 4 and null do not; with an empty list and IncludeNoResult true, only a
		// missing result matches.
		if (actualDefinitionId > 0) return Array.BinarySearch(this.definitionIds, actualDefinitionId.Value) >= 0;
		return this.IncludeNoResult;
	}
}

public static class ResultStatusFilterPermissions
{
	public static bool CanUse(Project project, User user)
	{
		if (user.IsActive is false || new ProjectUserActionsController(project, user).CanFilter() is false) return false;
		// A missing setting falls back to the default role for GuiElement.Filter, and even
		// GuiUserRole.All cannot override an inactive user or a failed CanFilter check, since
		// those return first.
		var setting = project.Settings.GuiSettings.FirstOrDefault(static setting => setting.Element == GuiElement.Filter);
		var role = setting is null ? GuiElementDefaultRoleAttribute.GetDefaultRole(GuiElement.Filter) : setting.Role;
		var userRole = role.MapRole();
		// When the role does not map to a user role, only All grants access.
		return role is GuiUserRole.All || userRole.HasValue && user.HasRoleOrGreater(userRole.Value);
	}
}
