/*
 * Test unit version of the provider wrapper, public unlike the test plan, result and run wrappers.
 * It forwards project ID, advanced settings and bug-entering fields to the runtime base and
 * attaches this assembly's converters and editors. Nothing else is changed.
 */
using System.ComponentModel;
using System.Drawing.Design;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Main.BugTracker.Settings.PropertyGridProviderWrapper
{
    public class MainTestUnitPropertyGridProvider : SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.TestUnitPropertyGridProvider
    {
        /// <summary>
        /// No state here; module and settings go straight to the base.
        /// </summary>
        public MainTestUnitPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings) : base(module,settings)
        {
        }

        /// <summary>
        /// The setter takes the new copy that ProjectIDEditor returns.
        /// </summary>
        [TypeConverter(typeof(ProjectIDConverter))]
        [Editor(typeof(ProjectIDEditor), typeof(UITypeEditor))]
        public override ProjectIDInformation BugTrackerProjectID
        {
            get => base.BugTrackerProjectID;
            set => base.BugTrackerProjectID = value;
        }

        /// <summary>
        /// Advanced settings use the shared converter and editor; the value lives in the base.
        /// </summary>
        [TypeConverter(typeof(AdvancedSettingsConverter))]
        [Editor(typeof(AdvancedSettingsEditor), typeof(UITypeEditor))]
        public override AdvancedSettingsInformation BugTrackerAdvancedSettings
        {
            get => base.BugTrackerAdvancedSettings;
            set => base.BugTrackerAdvancedSettings = value;
        }

        /// <summary>
        /// Bug-entering fields use the same converter and editor as the other wrappers.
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
