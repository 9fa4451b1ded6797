/*
 * Repeater item for a project, adding nothing to the base class's Item and ID.
 */
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMain.Code.RepeaterItems.Project
{
    public class ProjectRepeaterItem : RepeaterItemBase<ProjectRepeaterItem, global::SybeNix.Runtime.Code.BusinessLogic.Projects.Project>
    {
    }
}
