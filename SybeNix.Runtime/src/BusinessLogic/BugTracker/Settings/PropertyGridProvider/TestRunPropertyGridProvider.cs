/*
 * Adds nothing of its own; its grid shows only what BugTrackerPropertyGridProviderBase defines.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider
{
	public class TestRunPropertyGridProvider : BugTrackerPropertyGridProviderBase
	{
		public TestRunPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
			: base(module, settings)
		{
		}
	}
}
