/*
 * Test run version of the provider wrapper, internal to this assembly. It forwards project ID,
 * advanced settings and bug-entering fields to the runtime base. It adds only the TypeConverter
 * and Editor attributes that connect each value to this assembly's converters and editors.
 */
using System.ComponentModel;
using System.Drawing.Design;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using MainProperties = SybeNix.Main.Properties;

namespace SybeNix.Main.BugTracker.Settings.PropertyGridProviderWrapper;

internal class MainTestRunPropertyGridProvider : SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.TestRunPropertyGridProvider
{

    /// <summary>
    /// No state here; both arguments pass straight to the base.
    /// </summary>
    public MainTestRunPropertyGridProvider(IBugTrackerModuleBase module,IDynamicSettingsProvider settings) : base(module,settings)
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
