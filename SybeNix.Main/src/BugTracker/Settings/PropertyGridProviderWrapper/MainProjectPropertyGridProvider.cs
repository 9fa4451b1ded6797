/*
 * Adapts the runtime project-level provider for the property grid in this assembly. Each override
 * only forwards to the base member and adds TypeConverter and Editor attributes, so the grid
 * formats the value with that converter and edits it with the matching editor. Three properties
 * can be read and written; the custom settings and the description text have no setter here.
 */
using System.ComponentModel;
using System.Drawing.Design;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Main.BugTracker.Settings.PropertyGridProviderWrapper
{
    public class MainProjectPropertyGridProvider : SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider
    {
        /// <summary>
        /// This class keeps no state of its own; module and settings pass straight to the base.
        /// </summary>
        public MainProjectPropertyGridProvider(IBugTrackerModuleBase module,IDynamicSettingsProvider settings) : base(module,settings)
        {
        }

        /// <summary>
        /// ProjectIDEditor returns a new ProjectIDInformation, which this setter hands to the base.
        /// </summary>
        [TypeConverter(typeof(ProjectIDConverter))]
        [Editor(typeof(ProjectIDEditor), typeof(UITypeEditor))]
        public override ProjectIDInformation BugTrackerProjectID
        {
            get => base.BugTrackerProjectID;
            set => base.BugTrackerProjectID = value;
        }

        /// <summary>
        /// Get-only; CustomSettingsEditor works on the provider it opens in a dialog rather than
        /// assigning to this property.
        /// </summary>
        [TypeConverter(typeof(CustomSettingsConverter))]
        [Editor(typeof(CustomSettingsEditor), typeof(UITypeEditor))]
        public override CustomSettingsInformation BugTrackerCustomSettings => base.BugTrackerCustomSettings;

        [TypeConverter(typeof(AdvancedSettingsConverter))]
        [Editor(typeof(AdvancedSettingsEditor), typeof(UITypeEditor))]
        public override AdvancedSettingsInformation BugTrackerAdvancedSettings
        {
            get => base.BugTrackerAdvancedSettings;
            set => base.BugTrackerAdvancedSettings = value;
        }

        /// <summary>
        /// Read-only description; its editor only displays the text and returns the value
        /// unchanged.
        /// </summary>
        [TypeConverter(typeof(ReadOnlyDescriptionTextConverter))]
        [Editor(typeof(ReadOnlyDescriptionTextEditor), typeof(UITypeEditor))]
        public override AdvancedSettingsDescription BugTrackerInformation => base.BugTrackerInformation;

        /// <summary>
        /// Bug-entering field configuration, read and written through the base.
        /// </summary>
        [TypeConverter(typeof(ConfigureBugEnteringConverter))]
        [Editor(typeof(ConfigureBugEnteringEditor), typeof(UITypeEditor))]
        public override ConfigureBugEnteringFieldInfoCollection BugEnteringFieldInfos
        {
            get => base.BugEnteringFieldInfos;
            set => base.BugEnteringFieldInfos = value;
        }

    }

}
