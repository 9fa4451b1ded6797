using SybeNix.Runtime.Code.Managers.Imports;
using SybeNix.Runtime.Code.Managers.Module;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;
using SybeNix.Runtime.Code.Managers.Security;
using SybeNix.Runtime.Code.Json;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

/// <summary>
/// ChangedSincePreview rejects saving when the settings changed after the preview was shown.
/// </summary>
public enum ProjectPresentationSettingsCode
{
	Succeeded,
	Denied,
	ChangedSincePreview,
	InvalidValue
}

/// <summary>
/// The explicit values are stable numbers, so do not renumber them.
/// </summary>
public enum ProjectChangeEntityKind
{
	Manifest = 1,
	Mapping = 2
}
