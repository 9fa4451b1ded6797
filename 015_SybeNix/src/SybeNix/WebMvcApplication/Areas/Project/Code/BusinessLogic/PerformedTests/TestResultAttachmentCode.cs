using Microsoft.AspNetCore.Http;
using SybeNix.Runtime.Code.Managers.Managed;
using SybeNix.Runtime.Code.Managers.Model;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Denied is kept separate from the combined not-found-or-denied code.
/// </summary>
public enum TestResultAttachmentCode
{
	Succeeded,
	TargetNotFoundOrDenied,
	Denied,
	ResultItemNotFound,
	AttachmentNotFound,
	InvalidInput,
	InvalidFile
}
