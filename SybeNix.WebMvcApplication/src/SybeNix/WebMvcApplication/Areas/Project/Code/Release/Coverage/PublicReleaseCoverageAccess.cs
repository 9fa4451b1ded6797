using Microsoft.AspNetCore.Http;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Coverage;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.Release.Coverage;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Whether the coverage report of a release can be opened by a user, as the coverage page reads it.
/// </summary>
public static class PublicReleaseCoverageAccess
{
    public enum PublicCoverageReportAvailability
    {
        Available,
        // The project's stored release contexts cannot be read, so no release can be resolved.
        Incompatible,
        Unavailable
    }

    public static PublicCoverageReportAvailability ReportAvailability(HttpContext context, Project project, User user, Guid releaseId)
    {
        if (new CoverageMatrixService().Read(project, user, releaseId, CoverageFilter.All, context.RequestAborted, false) != null)
            return PublicCoverageReportAvailability.Available;
        return new ProjectReleaseContextSettingsStore().Load(project).IsValid
            ? PublicCoverageReportAvailability.Unavailable
            : PublicCoverageReportAvailability.Incompatible;
    }
}
