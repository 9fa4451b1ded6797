using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Result
{
	/// <summary>
	/// View model of a single search result row.
	/// </summary>
	public sealed class SearchResultItemViewModel
	{
		/// <summary>
		/// Identifies the row in the results grid, separately from Id, which is only unique within
		/// TableName.
		/// </summary>
		public string Key { get; set; } = string.Empty;
		public string TableName { get; set; } = string.Empty;
		public int Id { get; set; }
		public string Name { get; set; } = string.Empty;
		public string Path { get; set; } = string.Empty;
		public string UserReadableType { get; set; } = string.Empty;
		public string ImageKey { get; set; } = string.Empty;
		/// <summary>
		/// Null when the result has no page to navigate to.
		/// </summary>
		public string? Url { get; set; }
		public List<SearchResultAttributeViewModel> DynamicAttributes { get; set; } = [];
	}

	/// <summary>
	/// View model of a single dynamic result attribute.
	/// </summary>
	public sealed class SearchResultAttributeViewModel
	{
		public string Name { get; set; } = string.Empty;
		public string Value { get; set; } = string.Empty;
	}
}
