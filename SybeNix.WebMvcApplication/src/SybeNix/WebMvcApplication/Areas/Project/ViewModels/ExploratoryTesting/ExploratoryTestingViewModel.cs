/*
 * Carries the exploratory testing page state: sessions, plans, the selected session's detail and
 * one form per kind of change, namely drafting a session, adding an entry and changing its state.
 * All three requests derive from ExploratoryMutationRequest with session, request id and expected
 * revision, so RejectedRequest can hold any of them.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ExploratoryTesting;

public sealed class ExploratoryTestingViewModel
{
	public ExploratorySessionList Sessions { get; set; } = new([], false);
	public IReadOnlyList<ExploratoryPlan> Plans { get; set; } = [];
	public ExploratorySessionDetail? Detail { get; set; }
	public ExploratoryDraftRequest Draft { get; set; } = new();
	public ExploratoryEntryRequest Entry { get; set; } = new();
	public ExploratoryTransitionRequest Transition { get; set; } = new();
	public string? Error { get; set; }
	public bool SharedVisitor { get; set; }
	public bool HasConflict { get; set; }
	public ExploratoryMutationRequest? RejectedRequest { get; set; }
}

public abstract class ExploratoryMutationRequest
{
	public Guid SessionId { get; set; }
	/// <summary>
	/// Each new instance gets a fresh id; binding replaces it when the form posts one.
	/// </summary>
	public Guid RequestId { get; set; } = Guid.NewGuid();
	public long ExpectedRevision { get; set; }
}

public sealed class ExploratoryDraftRequest : ExploratoryMutationRequest
{
	public int TestPlanId { get; set; }
	/// <summary>
	/// ValidateNever keeps model validation, including the implicit required check on non-nullable
	/// strings, off these text fields, so empty values reach the handler.
	/// </summary>
	[ValidateNever] public string Title { get; set; } = "";
	[ValidateNever] public string Charter { get; set; } = "";
	/// <summary>
	/// Sixty minutes is the timebox a new form starts with.
	/// </summary>
	public int TimeboxMinutes { get; set; } = 60;
}

public sealed class ExploratoryEntryRequest : ExploratoryMutationRequest
{
	public ExploratoryEntryKind Kind { get; set; }
	[ValidateNever] public string Text { get; set; } = "";
	public Microsoft.AspNetCore.Http.IFormFile? Evidence { get; set; }
}

public sealed class ExploratoryTransitionRequest : ExploratoryMutationRequest
{
	public ExploratoryTransition Transition { get; set; }
	/// <summary>
	/// Start, pause and resume post an empty summary; it is kept as an empty string, which the
	/// service takes, instead of being bound as null, which it refuses.
	/// </summary>
	[ValidateNever, DisplayFormat(ConvertEmptyStringToNull = false)] public string Summary { get; set; } = "";
}
