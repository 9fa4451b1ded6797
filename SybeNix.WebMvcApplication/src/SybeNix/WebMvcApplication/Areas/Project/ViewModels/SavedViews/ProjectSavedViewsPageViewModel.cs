/*
 * Describes which view states a page offers for saving, and the stored document of named saved
 * views grouped by page id, where each view maps state keys to raw JSON tokens and records when it
 * was last updated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.SavedViews
{
	public sealed class ProjectSavedViewsPageViewModel
	{
		public string PageId { get; set; } = string.Empty;
		public string Title { get; set; } = string.Empty;
		public List<ProjectSavedViewStateDescriptorViewModel> States { get; set; } = [];
	}

	public sealed class ProjectSavedViewStateDescriptorViewModel
	{
		public string Key { get; set; } = string.Empty;
		/// <summary>
		/// Kept so older browser-local states can be migrated.
		/// </summary>
		public string LegacyStorageKey { get; set; } = string.Empty;
	}

	public sealed class ProjectSavedViewsDocument
	{
		/// <summary>
		/// New documents start at version 1.
		/// </summary>
		public int Version { get; set; } = 1;
		public List<ProjectSavedViewsPageDocument> Pages { get; set; } = [];
	}

	public sealed class ProjectSavedViewsPageDocument
	{
		public string PageId { get; set; } = string.Empty;
		public List<ProjectSavedViewDocument> Views { get; set; } = [];
	}

	public sealed class ProjectSavedViewDocument
	{
		public Guid Id { get; set; }
		public string Name { get; set; } = string.Empty;
		public DateTimeOffset UpdatedAtUtc { get; set; }
		/// <summary>
		/// Each state is kept as an unparsed Newtonsoft JSON token, so this document does not fix
		/// the shape of any single state.
		/// </summary>
		public Dictionary<string, Newtonsoft.Json.Linq.JToken> States { get; set; } = [];
	}
}
