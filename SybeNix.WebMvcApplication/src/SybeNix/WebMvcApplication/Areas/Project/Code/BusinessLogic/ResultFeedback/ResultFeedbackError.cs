
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;

/// <summary>
/// Validation errors for the values a script offers as feedback.
/// </summary>
public enum ResultFeedbackError
{
	/// <summary>Selection missing, out of range or not offered by the script.</summary>
	InvalidSelection,

	/// <summary>Text longer than the allowed maximum.</summary>
	TooLong,

	/// <summary>Text does not match the required pattern.</summary>
	InvalidFormat,

	/// <summary>The stored requirement text no longer matches what the script was analysed against.</summary>
	StalePreview
}
