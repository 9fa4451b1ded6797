using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Trash;

/// <summary>Represents loaded Trash state and action availability.</summary>
public sealed class ProjectTrashViewModel
{
	/// <summary>Gets loaded Trash rows.</summary>
	public IReadOnlyList<ProjectTrashRow> Entries { get; init; } = [];

	/// <summary>Gets a value indicating whether the current user may restore rows.</summary>
	public bool CanWrite { get; init; }

	/// <summary>Gets a value indicating whether the current user may purge rows.</summary>
	public bool CanPurge { get; init; }

	/// <summary>Gets the current UTC time.</summary>
	public DateTime UtcNow { get; init; }

	/// <summary>Gets whether the filtered query can return another page.</summary>
	public bool HasCursor { get; init; }

	/// <summary>Gets the next delete-time cursor value.</summary>
	public DateTime? NextDeletedUtc { get; init; }

	/// <summary>Gets the next identifier cursor value.</summary>
	public Guid? NextId { get; init; }

	/// <summary>Gets optional status text.</summary>
	public string Message { get; init; }

	/// <summary>Gets a value indicating that Message contains an error.</summary>
	public bool IsError { get; init; }
}
