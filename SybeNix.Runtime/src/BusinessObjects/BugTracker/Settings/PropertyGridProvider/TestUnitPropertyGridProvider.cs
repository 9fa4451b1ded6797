/*
 * Exposes a test unit's bug tracker settings as property-grid properties whose raw values live in
 * the inherited Settings.DynamicSettings store under base-class key constants. Only the resource
 * keys differ from the test plan provider: the project ID uses the TestContainer display strings.
 * Each getter builds a new ProjectPropertyGridProvider over the root settings provider and wraps
 * the stored int, serialized dictionary or XML string in an editor object together with API
 * instances. Each setter unwraps that object and writes the raw value back under the same key.
 */
using SybeNix.Runtime.Code.Localization;

using Localization = SybeNix.Runtime.Properties.Resources;

using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider
{
    /// <summary>
    /// The BugTracker-setting provider for a test unit.
    /// </summary>
    public class TestUnitPropertyGridProvider : BugTrackerPropertyGridProviderBase
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="module">The BugTracker module that this settings belongs to.</param>
        /// <param name="settings">The settings data that should be managed by the property grid provider.</param>
        public TestUnitPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
            : base(module, settings)
        { }

        /// <summary>
        /// Gets/sets the bug tracker project ID selection.
        /// </summary>
        [LocalizableDescription("SR_TestContainerBugTrackerProjectID_Description", typeof(Localization))]
        [LocalizableDisplayName("SR_TestContainerBugTrackerProjectID_DisplayName", typeof(Localization))]
        [LocalizableCategory("SR_General_Category", typeof(Localization))]
        public virtual ProjectIDInformation BugTrackerProjectID
        {
            get
            {
                // The provider wraps RootSettingsProvider, so the API settings come from the root
                // level rather than from this test unit.
                ProjectPropertyGridProvider ppgp = new ProjectPropertyGridProvider(this.Module, this.Settings.RootSettingsProvider);

                // The editor receives an API built from TryToGetRealisticBtas settings, the same
                // source as realApi in the other getters.
                BugTrackerApi.Common.BugTrackerApi dummyApi = new BugTrackerApi.Common.BugTrackerApi(tryToGetRealisticBtas(ppgp));

                // The setter stores a plain int under this key; ConvertHelper.ToInt32 reads it
                // back.
                int projectID = ConvertHelper.ToInt32(this.Settings.DynamicSettings[SettingsKeyProjectID]);
                return new ProjectIDInformation { BugTrackerApi = dummyApi, ProjectID = projectID, ProjectPropertyGridProvider = ppgp };
            }
            set
            {
                // A null selection stores 0 rather than clearing the key.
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

                // One API comes from dummy settings for listing names, and one comes from
                // realistic settings for the editor.
                BugTrackerApi.Common.BugTrackerApi dummyApi = new BugTrackerApi.Common.BugTrackerApi(createDummyBtas(ppgp));
                BugTrackerApi.Common.BugTrackerApi realApi = new BugTrackerApi.Common.BugTrackerApi(tryToGetRealisticBtas(ppgp));

                // The supported names come from the dummy-settings API.
                AdvancedSettingsNamesResult ass = dummyApi.GetSupportedAdvancedSettingsNames(new AdvancedSettingsNamesInformation());

                // If the stored entry is not a string, DeserializeDictionary receives null.
                AdvancedSettingsInformation asi = new AdvancedSettingsInformation(ppgp, realApi, this.Module, ass.Names)
                {
                    AdvancedSettings = DeserializeDictionary(this.Settings.DynamicSettings[SettingsKeyAdvancedSettings] as string),
                };
                return asi;
            }
            set
            {
                // Pairs with DeserializeDictionary in the getter; a null value sends null to
                // SerializeDictionary.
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

                // The raw stored value is read first and loaded only after the collection exists.
                object val = this.Settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos];

                // The collection receives this provider, the root-level provider, realApi and the
                // supported advanced setting names.
                ConfigureBugEnteringFieldInfoCollection coll =
                    new ConfigureBugEnteringFieldInfoCollection(this, ppgp, realApi, this.Module, ass.Names, true);

                // A missing or non-string value reaches LoadFromXml as null.
                coll.LoadFromXml(val as string);

                return coll;
            }
            set
            {
                // Stores the SaveToXml output that LoadFromXml in the getter reads back; a null
                // value stores null.
                this.Settings.DynamicSettings[SettingsKeyBugEnteringFieldInfos] = (value == null) ? null : value.SaveToXml();
            }
        }

        /// <summary>
        /// Forwards to the project-level provider so that both getters obtain dummy settings the
        /// same way.
        /// </summary>
        private static BugTrackerApiSettings createDummyBtas(ProjectPropertyGridProvider ppgp)
        {
            return ppgp.CreateDummyBtas();
        }

        private static BugTrackerApiSettings tryToGetRealisticBtas(ProjectPropertyGridProvider ppgp)
        {
            // Returns whatever the project-level provider produces; any failure case is handled
            // there.
            return ppgp.TryToGetRealisticBtas();
        }
    }
}
