/*
 * Pairs a bug-tracker module with a piece of text; both are set once in the constructor and cannot
 * change afterwards.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties
{
	public class AdvancedSettingsDescription
	{
        public AdvancedSettingsDescription(IBugTrackerModuleBase module, string text)
        {
            Module = module;
            Text = text;
        }

        public IBugTrackerModuleBase Module { get; }

        public string Text { get; }
    }
}
