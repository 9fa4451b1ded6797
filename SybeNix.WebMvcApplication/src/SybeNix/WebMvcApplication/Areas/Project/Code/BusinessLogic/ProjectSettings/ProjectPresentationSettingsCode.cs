
/*
 * Presentation settings result codes, with Success and Saved aliasing Succeeded. Change entity
 * kinds start at 1, so a default 0 matches no member.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public enum ProjectPresentationSettingsCode
{
	Succeeded,
	Denied,
	ChangedSincePreview,
	InvalidValue,
	Success = Succeeded,
	Saved = Succeeded
}

public enum ProjectChangeEntityKind
{
	Manifest = 1,
	Mapping = 2
}
