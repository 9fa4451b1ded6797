/*
 * Bundles what an advanced-settings editor works with: the project property-grid provider, the
 * bug-tracker API, the module and the supported setting names. These are all fixed at
 * construction, while the settings dictionary itself can be replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties
{
	public class AdvancedSettingsInformation
    {
        public AdvancedSettingsInformation(ProjectPropertyGridProvider projectPropertyGridProvider, BugTrackerApi.Common.BugTrackerApi bugTrackerApi, IBugTrackerModuleBase module, string[] supportedAdvancedSettingNames)
        {
            this.ProjectPropertyGridProvider = projectPropertyGridProvider;
            this.BugTrackerApi = bugTrackerApi;
            this.Module = module;
            this.SupportedAdvancedSettingNames = supportedAdvancedSettingNames;
        }

        public BugTrackerApi.Common.BugTrackerApi BugTrackerApi { get; }

        public ProjectPropertyGridProvider ProjectPropertyGridProvider { get; }

        public Dictionary<string, string> AdvancedSettings { get; set; }

        public IBugTrackerModuleBase Module { get; }

        public string[] SupportedAdvancedSettingNames { get; }

        /// <summary>
        /// Picks the singular resource text for exactly one setting and otherwise formats the
        /// plural text with the count, which is 0 when the dictionary is null; e.g. 3 settings give
        /// the plural text filled with 3.
        /// </summary>
        public override string ToString()
        {
            return AdvancedSettings?.Count > 0 && AdvancedSettings.Count <= 1 ?
                Resources.AdvancedSettingsInformation_ToString_Advanced_settings2 : string.Format(Resources.AdvancedSettingsInformation_ToString_Advanced_settings, AdvancedSettings?.Count ?? 0);
        }
    }
}
