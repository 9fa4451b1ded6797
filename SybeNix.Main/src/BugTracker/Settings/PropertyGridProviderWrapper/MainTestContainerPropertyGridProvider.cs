/*
 * Test container version of the project provider wrapper. It forwards project ID, advanced
 * settings and bug-entering fields to the runtime base and attaches this assembly's converters and
 * editors. Custom settings and description text are not overridden, so they keep whatever the base
 * declares.
 */
using System.ComponentModel;
using System.Drawing.Design;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Main.BugTracker.Settings.PropertyGridProviderWrapper
{
    public class MainTestContainerPropertyGridProvider : SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.TestContainerPropertyGridProvider
    {
        /// <summary>
        /// No state here; both arguments pass straight to the base.
        /// </summary>
        public MainTestContainerPropertyGridProvider(IBugTrackerModuleBase module,IDynamicSettingsProvider settings) : base(module,settings)
        {
        }

        /// <summary>
        /// The setter receives the new copy returned by ProjectIDEditor and stores it through the
        /// base.
        /// </summary>
        [TypeConverter(typeof(ProjectIDConverter))]
        [Editor(typeof(ProjectIDEditor), typeof(UITypeEditor))]
        public override ProjectIDInformation BugTrackerProjectID
        {
            get => base.BugTrackerProjectID;
            set => base.BugTrackerProjectID = value;
        }

        /// <summary>
        /// Advanced settings get their converter and editor, with storage left to the base.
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
