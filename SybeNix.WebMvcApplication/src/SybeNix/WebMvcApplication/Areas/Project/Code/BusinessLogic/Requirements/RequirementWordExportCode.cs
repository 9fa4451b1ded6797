
/*
 * Result codes for exporting requirements to Word, with no alias members.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

public enum RequirementWordExportCode
{
	Succeeded,
	RequirementsDisabled,
	NotFound,
	Forbidden,
	RestrictedSubtree,
	UnsupportedFormat,
	GenerationFailed
}
