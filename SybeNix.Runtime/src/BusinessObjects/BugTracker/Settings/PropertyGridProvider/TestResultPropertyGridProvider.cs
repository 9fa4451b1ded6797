/*
 * Exposes a test result's bug tracker settings as property-grid properties backed by the inherited
 * Settings.DynamicSettings store. The checkbox default flag is stored under a literal key string,
 * while the advanced settings use the base-class key constant. The advanced settings getter builds
 * a new ProjectPropertyGridProvider over the root settings provider on every access. It takes the
 * supported names from an API built on dummy settings and hands an API built on realistic settings
 * to the editor. The setter serializes the dictionary back.
 */
using System.ComponentModel;

using SybeNix.Runtime.Code.Localization;

using Localization = SybeNix.Runtime.Properties.Resources;

using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider
{
    /// <summary>
    /// The BugTracker-setting provider for a test result.
    /// </summary>
    public class TestResultPropertyGridProvider : BugTrackerPropertyGridProviderBase
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="module">The BugTracker module that this settings belongs to.</param>
        /// <param name="settings">The settings data that should be managed by the property grid provider.</param>
        public TestResultPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
            : base(module, settings)
        { }

        /// <summary>
        /// Gets/sets the IsAddToBugTrackingCheckBoxCheckedByDefault.
        /// </summary>
        [LocalizableDisplayName("SR_IsAddToBugTrackingCheckBoxCheckedByDefault_DisplayName", typeof(Localization))]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [LocalizableDescription("SR_IsAddToBugTrackingCheckBoxCheckedByDefault_Description", typeof(Localization))]
        [DefaultValue(false)]
        [LocalizableCategory("SR_General_Category", typeof(Localization))]
        public bool IsAddToBugTrackingCheckBoxCheckedByDefault
        {
            get
            {
                // The key string here must match the one in the setter exactly, since it is not
                // shared through a constant.
                return ConvertHelper.ToBoolean(this.Settings.DynamicSettings["BugTracker-IsAddToBugTrackingCheckBoxCheckedByDefault"]);
            }
            set
            {
                // The bool is stored as is, and the getter reads it back through
                // ConvertHelper.ToBoolean.
                this.Settings.DynamicSettings["BugTracker-IsAddToBugTrackingCheckBoxCheckedByDefault"] = value;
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
                // Built anew on every get over RootSettingsProvider, so project-level changes show
                // up without any caching.
                ProjectPropertyGridProvider ppgp = new ProjectPropertyGridProvider(this.Module, this.Settings.RootSettingsProvider);

                // The dummy-settings API serves only to list the supported advanced setting names.
                BugTrackerApi.Common.BugTrackerApi dummyApi = new BugTrackerApi.Common.BugTrackerApi(createDummyBtas(ppgp));
                // The realistic-settings API is the one the editor receives.
                BugTrackerApi.Common.BugTrackerApi realApi = new BugTrackerApi.Common.BugTrackerApi(tryToGetRealisticBtas(ppgp));

                // The names come from the dummy-settings API, not from realApi.
                AdvancedSettingsNamesResult ass = dummyApi.GetSupportedAdvancedSettingsNames(new AdvancedSettingsNamesInformation());

                // The "as string" cast passes null to DeserializeDictionary when the stored value
                // is missing or not a string.
                AdvancedSettingsInformation asi = new AdvancedSettingsInformation(ppgp, realApi, this.Module, ass.Names)
                {
                    AdvancedSettings = DeserializeDictionary(this.Settings.DynamicSettings[SettingsKeyAdvancedSettings] as string),
                };
                return asi;
            }
            set
            {
                // A null value sends null to SerializeDictionary; the result overwrites the stored
                // entry.
                this.Settings.DynamicSettings[SettingsKeyAdvancedSettings] = SerializeDictionary((value == null) ? null : value.AdvancedSettings);
            }
        }

        /// <summary>
        /// Forwards to the project-level provider for the settings behind the names-only API.
        /// </summary>
        private static BugTrackerApiSettings createDummyBtas(ProjectPropertyGridProvider ppgp)
        {
            return ppgp.CreateDummyBtas();
        }

        /// <summary>
        /// Forwards to the project-level provider for the settings behind the API handed to the
        /// editor.
        /// </summary>
        private static BugTrackerApiSettings tryToGetRealisticBtas(ProjectPropertyGridProvider ppgp)
        {
            return ppgp.TryToGetRealisticBtas();
        }
    }
}
