/*
 * Carries a property-grid provider and a bug-tracker API for a grid entry whose display text is
 * always the MoreSettings resource.
 */
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties
{
	public class CustomSettingsInformation
    {
        public ProjectPropertyGridProvider ProjectPropertyGridProvider { get; set; }

        public BugTrackerApi.Common.BugTrackerApi BugTrackerApi { get; set; }

        public override string ToString()
        {
            return Resources.MoreSettings;
        }
    }
}
