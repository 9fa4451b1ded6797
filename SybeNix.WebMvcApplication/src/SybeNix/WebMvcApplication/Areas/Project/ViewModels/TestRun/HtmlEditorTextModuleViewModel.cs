namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

/// <summary>
/// Represents the edited name and HTML content of a text module in
/// the test run details rich-text editor.
/// </summary>
public sealed class HtmlEditorTextModuleViewModel
{
	/// <summary>Gets the database identifier of the text module.</summary>
	public int ID { get; init; }

	/// <summary>Gets the text module name displayed as a component heading.</summary>
	public required string Name { get; init; }

	/// <summary>Gets the HTML body of the text module.</summary>
	public required string Html { get; init; }
}
