using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;

/// <summary>
/// Request for reviewed result feedback.
/// </summary>
public sealed class ResultFeedbackRequest
{
	/// <summary>
	/// Test run that owns the selected result evidence.
	/// </summary>
	public int TestRunId { get; set; }

	/// <summary>
	/// Selected result item ids.
	/// </summary>
	public int[] ResultItemIds { get; set; } = [];

	/// <summary>
	/// Visible recipient entered by the reviewer.
	/// </summary>
	public string Recipient { get; set; } = "";

	/// <summary>
	/// Reviewed message subject.
	/// </summary>
	public string Subject { get; set; } = "";

	/// <summary>
	/// Reviewed message body.
	/// </summary>
	public string Message { get; set; } = "";

	/// <summary>
	/// Optional external support issue, complaint, or review reference.
	/// </summary>
	public string ExternalReference { get; set; } = "";

	/// <summary>
	/// Whether this explicit review includes result free text.
	/// </summary>
	public bool IncludeResultText { get; set; }

	/// <summary>
	/// Fingerprint from <see cref="ResultFeedbackPreview.Fingerprint"/> that the
	/// caller expects.
	/// </summary>
	public string ExpectedFingerprint { get; set; } = "";
}

/// <summary>
/// One transportable result row.
/// </summary>
public sealed record ResultFeedbackRow(
	int ResultItemId,
	string TestCase,
	string Variant,
	string Result,
	string ResultText,
	DateTime? FinishedUtc,
	bool IsQuick);

/// <summary>
/// Selected rows of a test run.
/// </summary>
public sealed record ResultFeedbackSelection(
	int TestRunId,
	string TestRunTitle,
	IReadOnlyList<ResultFeedbackRow> Results);

/// <summary>
/// Content shown for review before transport.
/// </summary>
public sealed record ResultFeedbackPreview(
	int TestRunId,
	string TestRunTitle,
	string Recipient,
	string Subject,
	string Message,
	string ExternalReference,
	bool IncludeResultText,
	IReadOnlyList<ResultFeedbackRow> Results,
	string Fingerprint);

/// <summary>
/// Exported feedback file.
/// </summary>
public sealed record ResultFeedbackExport(
	string FileName,
	string ContentType,
	string ContentBase64);
