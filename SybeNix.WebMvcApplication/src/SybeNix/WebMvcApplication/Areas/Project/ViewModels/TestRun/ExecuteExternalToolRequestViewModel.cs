/*
 * Carries the request to run an external tool for one test case in a test run, and the completion
 * that repeats both identifiers alongside the tool's outcome.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class ExecuteExternalToolRequest
{
	public int TestRunId { get; set; }

	public int TestCaseId { get; set; }
}

public sealed class CompleteExternalToolRequest
{
	public int TestRunId { get; set; }

	public int TestCaseId { get; set; }

	public ExecuteExternalToolBridgeResult Result { get; set; }
}

public sealed class ExecuteExternalToolBridgeResult
{
	/// <summary>
	/// The string members default to empty rather than null, so a result built without them still
	/// holds empty text.
	/// </summary>
	public string ActionId { get; set; } = string.Empty;

	public int ExitCode { get; set; }

	public string Output { get; set; } = string.Empty;

	public string Error { get; set; } = string.Empty;

	public bool WasSuccessful { get; set; }

	public bool TimedOut { get; set; }

	public long DurationMilliseconds { get; set; }

	public int ArtifactCount { get; set; }

	public bool HasCompletionManifest { get; set; }

	public bool CompletionManifestHasResult { get; set; }
}
