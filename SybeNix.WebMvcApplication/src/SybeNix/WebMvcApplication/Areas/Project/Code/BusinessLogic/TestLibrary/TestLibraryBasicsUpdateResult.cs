namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Outcome for edits of test information in the test library.
/// </summary>
public sealed record TestLibraryBasicsUpdateResult<T>(TestLibraryBasicsUpdateCode Code, T? Item) where T : class
{
	/// <summary>
	/// Creates a successful update result.
	/// </summary>
	public static TestLibraryBasicsUpdateResult<T> Updated(T item) => new(TestLibraryBasicsUpdateCode.Updated, item);

	/// <summary>
	/// Creates a denied result.
	/// </summary>
	public static TestLibraryBasicsUpdateResult<T> Denied() => new(TestLibraryBasicsUpdateCode.Denied, null);
}
