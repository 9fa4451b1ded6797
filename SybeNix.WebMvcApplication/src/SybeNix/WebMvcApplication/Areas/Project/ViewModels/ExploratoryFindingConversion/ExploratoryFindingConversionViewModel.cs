/*
 * Holds the form state for converting an exploratory testing finding: the conversion context, an
 * editable draft, an optional preview with its token and any error. The draft converts to and from
 * ExploratoryFindingConversionRequest, so a request can be shown again in the form.
 */
using System.ComponentModel.DataAnnotations;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ExploratoryFindingConversion;

public sealed class ExploratoryFindingConversionViewModel
{
	public ExploratoryFindingConversionContext? Context { get; set; }
	public ExploratoryFindingConversionDraft Draft { get; set; } = new();
	public ExploratoryFindingConversionPreview? Preview { get; set; }
	public string? PreviewToken { get; set; }
	public string? Error { get; set; }
	public bool SharedVisitor { get; set; }
	public string? SelectedDestination { get; set; }
}

public sealed class ExploratoryFindingConversionDraft
{
	public Guid SessionId { get; set; }
	public Guid EntryId { get; set; }
	/// <summary>
	/// A new id per instance; From copies the request's id so a round trip keeps it.
	/// </summary>
	public Guid RequestId { get; set; } = Guid.NewGuid();
	[Required, StringLength(500)] public string Title { get; set; } = "";
	[StringLength(8_000)] public string Description { get; set; } = "";
	[StringLength(8_000)] public string Prerequisites { get; set; } = "";
	[StringLength(8_000)] public string Steps { get; set; } = "";
	[StringLength(8_000)] public string ExpectedResults { get; set; } = "";
	/// <summary>
	/// The default 0 fails the range check, so a target unit must be chosen.
	/// </summary>
	[Range(1, int.MaxValue)] public int TargetTestUnitId { get; set; }

	/// <summary>
	/// Model binding can set the text fields to null despite their initializers, so they are passed
	/// on as empty strings.
	/// </summary>
	public ExploratoryFindingConversionRequest Request() =>
		new(SessionId, EntryId, RequestId, TargetTestUnitId, Title, Description ?? "",
			Prerequisites ?? "", Steps ?? "", ExpectedResults ?? "");

	public static ExploratoryFindingConversionDraft From(ExploratoryFindingConversionRequest request) => new()
	{
		SessionId = request.SessionId, EntryId = request.EntryId, RequestId = request.RequestId,
		TargetTestUnitId = request.TargetTestUnitId, Title = request.Title, Description = request.Description,
		Prerequisites = request.Prerequisites, Steps = request.Steps, ExpectedResults = request.ExpectedResults
	};
}
