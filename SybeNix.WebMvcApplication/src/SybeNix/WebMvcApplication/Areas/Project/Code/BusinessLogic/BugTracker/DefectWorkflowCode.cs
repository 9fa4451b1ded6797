/*
 * Result codes, operations and issue outcomes for the defect workflow.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

public enum DefectWorkflowCode
{
	Succeeded,
	OwnerNotFound,
	LinkNotFound,
	Denied,
	ProviderDisabled,
	ProviderNotConfigured,
	ProviderProjectNotConfigured,
	MultipleLinksDenied,
	InvalidFields,
	RequiredFieldMissing,
	InvalidFieldValue,
	InvalidAttachments,
	EmptyComment,
	ExternalIssueInvalid,
	ExternalIssueChanged,
	/// <summary>
	/// ValidationFailed equals InvalidFields (8) and DefectNotConfigured equals
	/// ProviderNotConfigured (5). A switch cannot use both names of a pair as case labels.
	/// </summary>
	Success = Succeeded,
	ValidationFailed = InvalidFields,
	DefectNotConfigured = ProviderNotConfigured
}

public enum DefectWorkflowOperation
{
	Create,
	Comment,
	RefreshStatus
}

public enum ResultIssueOutcome
{
	Succeeded,
	Retryable,
	Unknown,
	LinkPending,
	Invalid,
	/// <summary>
	/// CreatedLinkPending is the same value as LinkPending (3).
	/// </summary>
	CreatedLinkPending = LinkPending
}
