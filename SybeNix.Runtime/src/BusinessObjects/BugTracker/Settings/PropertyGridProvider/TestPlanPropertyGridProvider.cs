/*
 * Exposes a test plan's bug tracker settings as property-grid properties, storing their raw values
 * in the inherited Settings.DynamicSettings store under key constants from the base class. Every
 * getter builds a new ProjectPropertyGridProvider over the root settings provider, so
 * project-level bug tracker configuration is read again on each access and nothing is cached. Each
 * getter wraps the stored raw value (an int, a serialized dictionary or an XML string) in an
 * editor object together with API instances. Each setter unwraps that object and writes the raw
 * value back under the same key.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.Helper;

using Localization = SybeNix.Runtime.Properties.Resources;

using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider
{
    /// <summary>
    /// The BugTracker-setting provider for a test plan.
    /// </summary>
    public class TestPlanPropertyGridProvider : BugTrackerPropertyGridProviderBase
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="module">The BugTracker module that this settings belongs to.</param>
        /// <param name="settings">The settings data that should be managed by the property grid provider.</param>
        public TestPlanPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
            : base(module, settings)
        { }

        /// <summary>
        /// Gets/sets the bug tracker project ID selection.
        /// </summary>
        [LocalizableDescription("SR_TestPlanBugTrackerProjectID_Description", typeof(Localization))]
        [LocalizableDisplayName("SR_TestPlanBugTrackerProjectID_DisplayName", typeof(Localization))]
        [LocalizableCategory("SR_General_Category", typeof(Localization))]
        public virtual ProjectIDInformation BugTrackerProjectID
        {
            get
            {
                // Wrapping RootSettingsProvider rather than this.Settings means the API settings
                // come from the root level of the settings hierarchy, not from the test plan
                // itself.
                ProjectPropertyGridProvider ppgp = new ProjectPropertyGridProvider(this.Module, this.Settings.RootSettingsProvider);

                // The API passed to the editor is built from TryToGetRealisticBtas settings, the
                // same source used for realApi in the other getters.
                BugTrackerApi.Common.BugTrackerApi dummyApi = new BugTrackerApi.Common.BugTrackerApi(tryToGetRealisticBtas(ppgp));

                // The setter below writes a plain int under this key, so the getter reads it back
                // through ConvertHelper.ToInt32.
                int projectID = ConvertHelper.ToInt32(this.Settings.DynamicSettings[SettingsKeyProjectID]);
                return new ProjectIDInformation { BugTrackerApi = dummyApi, ProjectID = projectID, ProjectPropertyGridProvider = ppgp };
            }
            set
            {
                // A null selection is stored as 0 instead of removing the key, so the next get
                // yields a ProjectIDInformation whose ProjectID comes from 0.
                this.Settings.DynamicSettings[SettingsKeyProjectID] = (value == null) ? 0 : value.ProjectID;
            }
        }

        /// <summary>
        /// Gets/sets the advanced settings.
        /// </summary>
        [LocalizableDescription("SR_AdvancedSettings_Description", typeof(Localization))]
        [LocalizableCategory("SR_General_Category", typeof(Localization))]
        [LocalizableDisplayName("SR_AdvancedSettings_DisplayName", typeof(Localization))]
        public virtual AdvancedSettingsInformation BugTrackerAdvancedSettings
        {
            get
            {
                ProjectPropertyGridProvider ppgp = new ProjectPropertyGridProvider(this.Module, this.Settings.RootSettingsProvider);

                // Two API instances are built: one from CreateDummyBtas settings, used only to
                // list the supported names, and one from TryToGetRealisticBtas settings, which is
                // handed to the editor.
                BugTrackerApi.Common.BugTrackerApi dummyApi = new BugTrackerApi.Common.BugTrackerApi(createDummyBtas(ppgp));
                BugTrackerApi.Common.BugTrackerApi realApi = new BugTrackerApi.Common.BugTrackerApi(tryToGetRealisticBtas(ppgp));

                // The list of advanced setting names comes from the dummy-settings API, not from
                // realApi.
                AdvancedSettingsNamesResult ass = dummyApi.GetSupportedAdvancedSettingsNames(new AdvancedSettingsNamesInformation());

                // The "as string" cast passes null to DeserializeDictionary when the key holds no
                // string; this getter pairs with SerializeDictionary in the setter.
                AdvancedSettingsInformation asi = new AdvancedSettingsInformation(ppgp, realApi, this.Module, ass.Names)
                {
                    AdvancedSettings = DeserializeDictionary(this.Settings.DynamicSettings[SettingsKeyAdvancedSettings] as string),
                };
                return asi;
            }
            set
            {
                // A null value passes null to SerializeDictionary, and whatever that returns
                // overwrites the stored entry.
                this.Settings.DynamicSettings[SettingsKeyAdvancedSettings] = SerializeDictionary((value == null) ? null : value.AdvancedSettings);
            }
        }

        /// <summary>
        /// The configuration for the bug entering screen.
        /// </summary>
        [LocalizableDescription("SR_BugEnteringFieldInfos_Description", typeof(Localization))]
        [LocalizableCategory("SR_General_Category", typeof(Localization))]
        [LocalizableDisplayName("SR_BugEnteringFieldInfos_DisplayName", typeof(Localization))]
        public virtual ConfigureBugEnteringFieldInfoCollection BugEnteringFieldInfos
        {
            get
            {
                ProjectPropertyGridProvider ppgp = new ProjectPropertyGridProvider(this.Module, this.Settings.RootSettingsProvider);

                BugTrackerApi.Common.BugTrackerApi dummyApi = new BugTrackerApi.Common.BugTrackerApi(createDummyBtas(ppgp));
                BugTrackerApi.Common.BugTrackerApi realApi = new BugTrackerApi.Common.BugTrackerApi(tryToGetRealisticBtas(ppgp));

                AdvancedSettingsNamesResult ass = dummyApi.GetSupportedAdvancedSettingsNames(new AdvancedSettingsNamesInformation());

                // The raw value is read before the collection is built, but it is loaded into the
                // collection only after construction.
                object val = this.Settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos];

                // The collection receives this provider, the root-level provider, realApi and the
                // supported advanced setting names.
                ConfigureBugEnteringFieldInfoCollection coll =
                    new ConfigureBugEnteringFieldInfoCollection(this, ppgp, realApi, this.Module, ass.Names, true);

                // If the stored value is not a string, LoadFromXml receives null.
                coll.LoadFromXml(val as string);

                return coll;
            }
            set
            {
                // Writing null when the value is null leaves LoadFromXml with null on the next
                // get.
                this.Settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos] = (value == null) ? null : value.SaveToXml();
            }
        }

        /// <summary>
        /// Forwards to the project-level provider so that every getter obtains its dummy settings
        /// the same way.
        /// </summary>
        private static BugTrackerApiSettings createDummyBtas(ProjectPropertyGridProvider ppgp)
        {
            return ppgp.CreateDummyBtas();
        }

        /// <summary>
        /// Forwards to the project-level provider; the name of ProjectPropertyGridProvider's method
        /// suggests that it may fail to produce realistic settings, and that case is left to that
        /// method.
        /// </summary>
        private static BugTrackerApiSettings tryToGetRealisticBtas(ProjectPropertyGridProvider ppgp)
        {
            return ppgp.TryToGetRealisticBtas();
        }
    }
}
