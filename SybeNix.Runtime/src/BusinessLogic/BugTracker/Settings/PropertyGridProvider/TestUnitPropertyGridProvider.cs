/*
 * An empty subclass; every setting and lookup comes from BugTrackerPropertyGridProviderBase.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider
{
	public class TestUnitPropertyGridProvider : BugTrackerPropertyGridProviderBase
	{
		public TestUnitPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
			: base(module, settings)
		{
		}
	}
}
