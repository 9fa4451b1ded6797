/*
 * Result codes for test result attachments. ObjectNotFound and TestRunNotFound equal
 * TargetNotFoundOrDenied (1), while RecordNotFound and VariantNotFound equal ResultItemNotFound
 * (3).
 */
using Microsoft.AspNetCore.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum TestResultAttachmentCode
{
	Succeeded,
	TargetNotFoundOrDenied,
	Denied,
	ResultItemNotFound,
	AttachmentNotFound,
	InvalidInput,
	InvalidFile,
	Locked,
	Concurrent,
	Success = Succeeded,
	RecordNotFound = ResultItemNotFound,
	ObjectNotFound = TargetNotFoundOrDenied,
	TestRunNotFound = TargetNotFoundOrDenied,
	VariantNotFound = ResultItemNotFound
}
