namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Result of a normalization step in the library editor.
/// </summary>
internal sealed record TestLibraryAttributeNormalization(TestLibraryAttributeCode Code, string? Value, string? StoredComparableValue, string Message)
{
	/// <summary>
	/// Only the Succeeded code counts as success; every other code is a failure.
	/// </summary>
	public bool IsSuccess => Code == TestLibraryAttributeCode.Succeeded;

	/// <summary>
	/// Creates a successful normalization result.
	/// </summary>
	public static TestLibraryAttributeNormalization Succeeded(string? value) => new(TestLibraryAttributeCode.Succeeded, value, value, string.Empty);

	/// <summary>
	/// Creates a failed normalization result.
	/// </summary>
	public static TestLibraryAttributeNormalization Failed(TestLibraryAttributeCode code, string message) => new(code, string.Empty, string.Empty, message);
}
