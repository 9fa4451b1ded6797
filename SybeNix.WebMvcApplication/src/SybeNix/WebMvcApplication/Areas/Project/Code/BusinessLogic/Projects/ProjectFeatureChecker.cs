/*
 * Keeps the project given at construction; its check reads the project's loaded flag, yielding
 * nothing when the project is null, and discards the value.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects
{
    public sealed class ProjectFeatureChecker
    {
        private readonly SybeNix.Runtime.Code.BusinessLogic.Projects.Project _project;
        public ProjectFeatureChecker(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
        {
            _project = project;
        }

        public void CheckForNonSupportedWebFeatures()
        {
            _ = _project?.IsLoaded;
        }
    }
}
