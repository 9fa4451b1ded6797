/*
 * Bundles what is needed to describe a bug tracker module's advanced settings: the property grid
 * provider, the bug tracker API, the module and the names of the settings it supports. All four
 * are fixed by the constructor, alongside a settable dictionary of current settings. ToString
 * renders a count-based summary from resource texts.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.SynchronizerHelpers;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Common.Helpers;
using BugTrackerApi.Common;

namespace SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker
{
    public class AdvancedSettingsInformation
    {
        private readonly global::BugTrackerApi.Common.BugTrackerApi _bugTrackerApi;
        private readonly IBugTrackerModuleBase _module;
        private readonly ProjectPropertyGridProvider _projectPropertyGridProvider;
        /// <summary>
        /// The array reference is kept as passed and is returned by SupportedAdvancedSettingNames,
        /// so later changes to the caller's array show through.
        /// </summary>
        private readonly string[] _supportedAdvancedSettingNames;

        public AdvancedSettingsInformation(ProjectPropertyGridProvider projectPropertyGridProvider, global::BugTrackerApi.Common.BugTrackerApi bugTrackerApi, IBugTrackerModuleBase module, string[] supportedAdvancedSettingNames)
        {
            _projectPropertyGridProvider = projectPropertyGridProvider;
            _bugTrackerApi = bugTrackerApi;
            _module = module;
            _supportedAdvancedSettingNames = supportedAdvancedSettingNames;
        }

        public global::BugTrackerApi.Common.BugTrackerApi BugTrackerApi
        {
            get { return _bugTrackerApi; }
        }

        public ProjectPropertyGridProvider ProjectPropertyGridProvider
        {
            get { return _projectPropertyGridProvider; }
        }

        /// <summary>
        /// May be null; ToString treats null as zero settings.
        /// </summary>
        public Dictionary<string, string> AdvancedSettings { get; set; }

        public IBugTrackerModuleBase Module
        {
            get { return _module; }
        }

        public string[] SupportedAdvancedSettingNames
        {
            get { return _supportedAdvancedSettingNames; }
        }

        /// <summary>
        /// Exactly one entry selects a separate resource text. Zero, null, or two or more entries
        /// fill the count into a format string, for example 3 for three entries.
        /// </summary>
        public override string ToString()
        {
            if (AdvancedSettings != null && AdvancedSettings.Count == 1)
            {
                return Resources.AdvancedSettingsInformation_ToString_Advanced_settings2;
            }

            return string.Format(Resources.AdvancedSettingsInformation_ToString_Advanced_settings, AdvancedSettings == null ? 0 : AdvancedSettings.Count);
        }
    }
}
