/*
 * Holds an advanced-settings text together with the bug tracker module it belongs to; both values
 * are fixed by the constructor and only exposed through read-only properties.
 */
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Common.Helpers;

namespace SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker
{
    public class AdvancedSettingsDescription
    {
        private readonly IBugTrackerModuleBase _module;
        private readonly string _text;

        /// <summary>
        /// Stores both arguments as given, without null checks.
        /// </summary>
        public AdvancedSettingsDescription(IBugTrackerModuleBase module, string text)
        {
            _module = module;
            _text = text;
        }

        public IBugTrackerModuleBase Module
        {
            get { return _module; }
        }

        public string Text
        {
            get { return _text; }
        }
    }
}
