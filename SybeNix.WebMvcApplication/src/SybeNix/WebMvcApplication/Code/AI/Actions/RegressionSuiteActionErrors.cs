/*
 * Maps regression-suite exceptions by their string code, and test-run creation results by enum
 * value, onto AI action error codes; both methods return the exception instead of throwing it.
 */
using RuntimeWebMain.AI.Actions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>
/// Translates regression-suite and test-run failures into the error codes the AI action layer
/// reports.
/// </summary>
internal static class RegressionSuiteActionErrors
{
	internal static AiActionException Map(RegressionSuiteException exception)
	{
		// Any unlisted code falls back to Failed; revision conflicts and revision limits are
		// reported the same way as a changed preview.
		var code = exception.Code switch
		{
			"Forbidden" => AiActionErrorCode.Forbidden,
			"NotFound" => AiActionErrorCode.NotFound,
			"PreviewChanged" or "RevisionConflict" or "RevisionLimit" => AiActionErrorCode.PreviewChanged,
			"InvalidStoredRule" => AiActionErrorCode.InvalidTarget,
			_ => AiActionErrorCode.Failed,
		};
		return new AiActionException(code, exception);
	}

	internal static AiActionException CreationFailure(TestRunCreationCode code)
	{
		// Not-found and denied outcomes all map to Forbidden, so the caller cannot tell them
		// apart.
		var mapped = code switch
		{
			TestRunCreationCode.TargetNotFoundOrDenied or
			TestRunCreationCode.CaseNotFoundOrDenied or
			TestRunCreationCode.VariantNotFoundOrDenied => AiActionErrorCode.Forbidden,
			TestRunCreationCode.ActiveRunConflict => AiActionErrorCode.PreviewChanged,
			_ => AiActionErrorCode.Failed,
		};
		// Unlike Map, no cause is passed along, because only the enum value is available.
		return new AiActionException(mapped);
	}
}
