/*
 * Bug tracker module for a project in the web host. It passes a system web proxy getter, null and
 * the project to BugTrackerModuleBase.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Http;
using SybeNix.WebMain.Code.AppHost;
using Settings = SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.WebMain.Code.Modules
{
    public class BugTrackerModule : BugTrackerModuleBase, IBugTrackerModule
    {
        public BugTrackerModule(Project project)
            : base(WebProxyHelper.SafeGetSystemWebProxy, null, project)
        {
        }

        /// <summary>
        /// Only scope elements implementing IDynamicSettingsProvider count as configurable; null
        /// gives false.
        /// </summary>
        public bool IsConfigurable(object scopeElement)
        {
            return scopeElement is Settings.IDynamicSettingsProvider;
        }
    }
}
