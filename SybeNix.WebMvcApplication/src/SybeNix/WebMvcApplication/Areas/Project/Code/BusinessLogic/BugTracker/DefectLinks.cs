/*
 * Result codes and operations for linking and unlinking defects. Ok shares value 0 with Succeeded,
 * and ObjectNotFound shares value 1 with OwnerNotFound.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

public enum DefectLinkCode
{
	Succeeded,
	OwnerNotFound,
	LinkNotFound,
	Denied,
	InvalidReference,
	ProviderDisabled,
	ProviderNotConfigured,
	ProviderProjectNotConfigured,
	IssueNotFound,
	IssueAmbiguous,
	IssueIdUnsupported,
	MultipleLinksDenied,
	Ok = Succeeded,
	ObjectNotFound = OwnerNotFound
}

public enum DefectLinkOperation
{
	Link,
	Unlink
}
