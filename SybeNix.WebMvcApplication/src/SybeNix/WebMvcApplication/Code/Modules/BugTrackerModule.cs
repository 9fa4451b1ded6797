using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.Http;

namespace SybeNix.WebMvcApplication.Code.Modules
{
    public class BugTrackerModule : Runtime.Code.BusinessLogic.BugTracker.BugTrackerModuleBase, 
        IBugTrackerModule
    {
        public BugTrackerModule(Runtime.Code.BusinessLogic.Projects.Project project) : base(
            WebProxyHelper.SafeGetSystemWebProxy,
            null,
            project)
        {
            // just passing all up the ctor here...
        }

        /// <summary>
        /// Only scope elements that provide dynamic settings are configurable
        /// </summary>
        public bool IsConfigurable(object scopeElement)
        {
            if (scopeElement is IDynamicSettingsProvider)
                return true;

            return false;
        }
    }
}
