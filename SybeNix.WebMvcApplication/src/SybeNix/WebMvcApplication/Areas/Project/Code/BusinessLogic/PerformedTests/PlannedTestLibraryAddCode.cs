
/*
 * Result codes for adding test library items to a plan. Success and Prepared equal Succeeded,
 * NothingWasAdded equals NothingCopied, and VariantNotVisible equals VariantNotFoundOrDenied.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum PlannedTestLibraryAddCode
{
	Succeeded,
	TargetNotFoundOrDenied,
	InvalidRequest,
	SelectionRequired,
	BatchLimitExceeded,
	SourceNotFoundOrDenied,
	VariantRequired,
	VariantNotFoundOrDenied,
	NothingCopied,
	Success = Succeeded,
	Prepared = Succeeded,
	NothingWasAdded = NothingCopied,
	VariantNotVisible = VariantNotFoundOrDenied
}
