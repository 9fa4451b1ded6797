// Left out of the build (README): second copies of constants that build in McpToolCatalog.cs, kept beside McpToolCatalog.LibraryMyWorkAndNotificationTools.cs.
	/// <summary>
	/// This name is held in a constant while the other tools use inline literals, so other code can
	/// refer to the merge tool by this name.
	/// </summary>
	internal const string LibraryMergeTool = "garravio_library_merge_cases";
